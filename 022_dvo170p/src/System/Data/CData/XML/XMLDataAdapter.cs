/*
 * Implements the provider's data adapter. It holds the select, insert, update and delete commands
 * and exposes each both as an XMLCommand and through IDbDataAdapter. It raises RowUpdating and
 * RowUpdated around each row applied during Update, keeping their handlers in the component's
 * Events list under two static keys. The connection handed to the base class comes from the first
 * of the four commands that has one.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.CData.XML;
using System.Drawing.Design;

namespace System.Data.CData.XML {
  [ComponentModel.Designer("System.Data.CData.XML.XMLDataAdapterDesigner, System.Data.CData.XML.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [System.ComponentModel.ToolboxItem("System.Data.CData.XML.XMLDataAdapterToolboxItem, System.Data.CData.XML.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class XMLDataAdapter : dvo170p.UR, IDbDataAdapter, IDataAdapter {
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ADO.NET Provider for XML 2017 - www.xmlprovider.example")]
    [Editor(typeof(AboutXMLConnectionTypeEditor) , typeof(UITypeEditor))]
    [ParenthesizePropertyName(true)]
    public string About {
      // The getter always returns a fixed build description and the setter discards any value, so
      // the property is display-only in the designer.
      get { return "CData ADO.NET Provider for XML 2017 [Build 6634]"; }
      set {;}
    }
    private XMLCommand selectCommand, insertCommand, updateCommand, deleteCommand;
    public XMLDataAdapter() {}
    /// <summary>
    /// These convenience constructors set only the select command, and the insert, update and
    /// delete commands stay null until assigned.
    /// </summary>
    public XMLDataAdapter(XMLCommand command) {
      selectCommand = command;
    }
    public XMLDataAdapter(string commandText, XMLConnection connection) {
      selectCommand = new XMLCommand(commandText, connection);
    }
    public XMLDataAdapter(string commandText, string connectionString) {
      selectCommand = new XMLCommand(commandText, new XMLConnection(connectionString));
    }
    public override int UpdateBatchSize {
      get { return X(); }
      set { D(value); }
    } // public Int32 UpdateBatchSize
    public XMLCommand SelectCommand {
      get { return selectCommand; }
      set { selectCommand = value; }
    }
    IDbCommand IDbDataAdapter.SelectCommand {
      get { return selectCommand; }
      // Assigning through the interface casts to XMLCommand, so a command from another provider
      // throws InvalidCastException, while null passes through.
      set { selectCommand = (XMLCommand)value; }
    }
    public XMLCommand InsertCommand {
      get { return insertCommand; }
      set { insertCommand = value; }
    }
    IDbCommand IDbDataAdapter.InsertCommand {
      get { return insertCommand; }
      set { insertCommand = (XMLCommand)value; }
    }
    public XMLCommand UpdateCommand {
      get { return updateCommand; }
      set { updateCommand = value; }
    }
    IDbCommand IDbDataAdapter.UpdateCommand {
      get { return updateCommand; }
      set { updateCommand = (XMLCommand)value; }
    }
    public XMLCommand DeleteCommand {
      get { return deleteCommand; }
      set { deleteCommand = value; }
    }
    IDbCommand IDbDataAdapter.DeleteCommand {
      get { return deleteCommand; }
      set { deleteCommand = (XMLCommand)value; }
    }
    /// <summary>
    /// These factories return the provider's own event argument types, which the base DbDataAdapter
    /// hands to OnRowUpdating and OnRowUpdated during Update.
    /// </summary>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // The handler is looked up by key each time the event is raised, so handlers added or
      // removed between rows take effect. Nothing is raised when no handler is registered or the
      // args are null.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    } // private void OnRowUpdating( RowUpdatingEventArgs value ) {
    /// <summary>
    /// Raised during an Update operation, immediately before the command is applied to a row.
    /// </summary>
    public event RowUpdatingEventHandler RowUpdating {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    } // public event RowUpdatingEventHandler RowUpdating 
    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    } // private void OnRowUpdated( RowUpdatedEventArgs value ) {
    /// <summary>
    /// Raised during an Update operation, after the command is applied to a row.
    /// </summary>
    public event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    } // public event RowUpdatedEventHandler RowUpdated 
    /// <summary>
    /// These keys are static, so every adapter uses the same two keys while each instance keeps its
    /// own handlers.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    /// <summary>
    /// Checks the select, insert, update and delete commands in that order and returns the first
    /// connection that is not null. For example, an adapter whose only command with a connection is
    /// UpdateCommand returns that connection. It returns null when no command has a connection.
    /// </summary>
    protected override dvo170p.UU GetConnection() {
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
  }
}
