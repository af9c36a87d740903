/*
 * Data adapter that fills and updates DataSets through four Email commands, with the fill and
 * update work left to the CommonDataAdapter base class. The overrides here supply that base with
 * row event arguments, raise RowUpdating and RowUpdated, and find a connection, taken from the
 * first of the select, insert, update and delete commands that has one. Handlers for both events
 * live in the component's Events list under two static keys, so adding, removing and raising them
 * all go through the same keys.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Security.Permissions;
using System.CodeDom.Compiler;
using System.ComponentModel.Design;
using System.Data.CData;

namespace System.Data.CData.Email {
  /// <summary>
  /// Argument types handed to the row update events; they add nothing to the standard RowUpdating
  /// and RowUpdated arguments.
  /// </summary>
  internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
    public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) {
    }
  }
  
  internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
    public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) {
    }
  }

  [
  ToolboxItem("System.Data.CData.Email.EmailDataAdapterToolboxItem, System.Data.CData.Email.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"),
  Designer("System.Data.CData.Email.EmailDataAdapterDesigner, System.Data.CData.Email.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")
  ]
  public class EmailDataAdapter : CommonDataAdapter, IDbDataAdapter {
    /// <summary>
    /// Any of the four commands may be null; GetConnection checks them in this order.
    /// </summary>
    private EmailCommand selectCommand;
    private EmailCommand insertCommand;
    private EmailCommand updateCommand;
    private EmailCommand deleteCommand;
    
    /// <summary>
    /// Identity-only keys for the Events list; the same objects must be used to add, remove and
    /// look up handlers.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    [
    Editor(typeof(AboutEmailConnectionTypeEditor), typeof(Drawing.Design.UITypeEditor)),
    ParenthesizePropertyName(true),
    DefaultValue("CData ADO.NET Provider for Email 2017 - www.provider.example"),
    Description("Information about the component. Click to visit the product web page.")
    ]
    public string About {
      // Returns a fixed text; the setter discards any assigned value, so the property always reads
      // the same.
      get { return "CData ADO.NET Provider for Email 2017 [Build 6634]"; }
      set { }
    }
    
    #region "Constructors"
    
    public EmailDataAdapter() : base() {
    }

    public EmailDataAdapter(EmailCommand command) : base() {
      selectCommand = command;
    }

    public EmailDataAdapter(string commandText, EmailConnection connection) {
      selectCommand = new EmailCommand(commandText, connection);
    }

    /// <summary>
    /// Builds a new connection from the string for the select command only; the other commands stay
    /// null.
    /// </summary>
    public EmailDataAdapter(string commandText, string connectionString) {
      selectCommand = new EmailCommand(commandText, new EmailConnection(connectionString));
    }

    #endregion
    
    #region "Batch methods"
    
    /// <summary>
    /// Batch size is stored and read through base-class helpers rather than a field in this class.
    /// </summary>
    public override int UpdateBatchSize {
      get { return GetBatchSize(); }
      set { SetBatchSize(value); }
    }
    
    #endregion

    #region "Command properties"
    
    public EmailCommand SelectCommand {
      get { return selectCommand; }
      set { selectCommand = value; }
    }
    
    IDbCommand IDbDataAdapter.SelectCommand {
      get { return selectCommand; }
      // Interface setters cast to EmailCommand, so assigning another provider's command throws
      // InvalidCastException, while null passes through.
      set { selectCommand = (EmailCommand)value; }
    }
    
    public EmailCommand InsertCommand {
      get { return insertCommand; }
      set { insertCommand = value; }
    }
    
    IDbCommand IDbDataAdapter.InsertCommand {
      get { return insertCommand; }
      set { insertCommand = (EmailCommand)value; }
    }
    
    public EmailCommand UpdateCommand {
      get { return updateCommand; }
      set { updateCommand = value; }
    }
    
    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return updateCommand; }
      set { updateCommand = (EmailCommand)value; }
    }
    
    public EmailCommand DeleteCommand {
      get { return deleteCommand; }
      set { deleteCommand = value; }
    }
    
    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return deleteCommand; }
      set { deleteCommand = (EmailCommand)value; }
    }
    #endregion
    
    #region "CommonDataAdapter Members"
    
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Raises the event only when a handler is registered and the arguments are non-null; otherwise
    /// the call does nothing.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)(Events[EventRowUpdating]);
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)(Events[EventRowUpdated]);
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    /// <summary>
    /// Returns the connection of the first command, in select, insert, update, delete order, whose
    /// Connection is set. For example, with no select command and an insert command lacking a
    /// connection, an update command's connection is returned; with none set, null.
    /// </summary>
    protected override CommonConnection GetConnection() {
      if (selectCommand != null && selectCommand.Connection != null) {
        return selectCommand.Connection;
      } else if (insertCommand != null && insertCommand.Connection != null) {
        return insertCommand.Connection;
      } else if (updateCommand != null && updateCommand.Connection != null) {
        return updateCommand.Connection;
      } else if (deleteCommand != null && deleteCommand.Connection != null) {
        return deleteCommand.Connection;
      }
      return null;
    }

    #endregion
    
    #region "Events"
    
    /// <summary>
    /// Handlers go into the inherited Events list rather than a delegate field, which is why
    /// OnRowUpdating reads them back by the same key.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add {
        Events.AddHandler(EventRowUpdating, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdating, value);
      }
    }

    public event RowUpdatedEventHandler RowUpdated {
      add {
        Events.AddHandler(EventRowUpdated, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdated, value);
      }
    }
    
    #endregion
  }
}
