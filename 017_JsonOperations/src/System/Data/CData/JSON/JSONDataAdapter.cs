using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using JsonOperations;

namespace System.Data.CData.JSON {
  /// <summary>
  /// Represents a set of data commands and a database connection that are used to fill the <see cref="DataSet"/> and update the data source.
  /// </summary>
  /// <remarks>
  /// <para>
  /// The JSONDataAdapter acts as the interaction model between a <see cref="DataSet"/> and a JSON data source.
  /// </para>
  /// </remarks>
  [ToolboxItem("System.Data.CData.JSON.JSONDataAdapterToolboxItem, System.Data.CData.JSON.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [Designer("System.Data.CData.JSON.JSONDataAdapterDesigner, System.Data.CData.JSON.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class JSONDataAdapter : ProviderDataAdapter, IDbDataAdapter, IDataAdapter {
    /// <summary>
    /// Keys into the Events handler list; being static, they are shared by all adapters.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    private JSONCommand selectCommand;
    private JSONCommand insertCommand;
    private JSONCommand updateCommand;
    private JSONCommand deleteCommand;

    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor(typeof(AboutJSONConnectionTypeEditor),typeof(UITypeEditor))]
    [DefaultValue("CData ADO.NET Provider for JSON 2017 - www.cdata.example")]
    public string About {
      get {
        // Fixed text; the setter ignores assignments so the designer can show the property without
        // it changing.
        return "CData ADO.NET Provider for JSON 2017 [Build 6634]";
      }
      set {
        //no-op
      }
    }

    /// <summary>
    /// Initializes a new instance of the JSONDataAdapter class.
    /// </summary>
    public JSONDataAdapter() : base() {
    }

    /// <summary>
    /// Initializes a new instance of the JSONDataAdapter class with the specified <see cref="JSONCommand"/> as the SelectCommand property.
    /// </summary>
    /// <param name="command">
    /// A <see cref="JSONCommand"/> to use as the <see cref="JSONDataAdapter.SelectCommand"/> property of the new <see cref="JSONDataAdapter"/> instance.
    /// </param>
    public JSONDataAdapter(JSONCommand command) {
      selectCommand = command;
    }

    /// <summary>
    /// Initializes a new instance of the JSONDataAdapter class with a selectCommandText and a connection object.
    /// </summary>
    /// <param name="commandText">Command text</param>
    /// <param name="connection">The connection to use with the adapter.</param>
    public JSONDataAdapter(string commandText, JSONConnection connection) {
      selectCommand = new JSONCommand(commandText, connection);
    }

    /// <summary>
    /// Initializes a new instance of the JSONDataAdapter class with a selectCommandText and a connection string.
    /// </summary>
    /// <param name="commandText">Command Text.</param>
    /// <param name="connectionString">Connection string.</param>
    public JSONDataAdapter(string commandText, string connectionString) {
      // Creates a new connection from the string each time; the adapter keeps no other reference
      // to it.
      selectCommand = new JSONCommand(commandText, new JSONConnection(connectionString));
    }

    /// <summary>
    /// Gets or sets the number of rows that are processed in each round-trip to the location specified by the command property.
    /// </summary>
    /// <value>
    /// The number of rows processed per-round trip.
    /// </value>
    public override int UpdateBatchSize {
      get {
        return GetBatchSize();
      }
      
      set {
        SetBatchSize(value);
      }
    }
    
    /// <summary>
    /// Gets or sets an SQL statement or stored proceduure used to  select records in the data source.
    /// </summary>
    /// <value>
    /// The select command to run against the database
    /// </value>
    new public JSONCommand SelectCommand {
      get {
        return selectCommand;
      }

      set {
        this.selectCommand = value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement or stored proceduure used to  select records in the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.SelectCommand {
      get {
        return selectCommand;
      }
      set {
        // A direct cast: assigning a command of another provider through IDbDataAdapter throws
        // InvalidCastException.
        selectCommand = (JSONCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement or stored procedure used to insert new records into the data source.
    /// </summary>
    /// <value>
    /// The insert command to run against the database
    /// </value>
    public new JSONCommand InsertCommand {
      get {
        return insertCommand;
      }

      set {
        this.insertCommand = value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement or stored procedure used to insert new records into the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.InsertCommand {
      get {
        return insertCommand;
      }

      set {
        insertCommand = (JSONCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement used to update records in the data source.
    /// </summary>
    /// <value>
    /// The update command to run against the database
    /// </value>
    public new JSONCommand UpdateCommand {
      get {
        return updateCommand;
      }

      set {
        this.updateCommand = value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement used to update records in the data source.
    /// </summary>
    IDbCommand IDbDataAdapter.UpdateCommand {
      get {
        return updateCommand;
      }

      set {
        updateCommand = (JSONCommand)value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement or stored procedure used to delete records from the data set.
    /// </summary>
    /// <value>
    /// The delete command to run against the database
    /// </value>
    public new JSONCommand DeleteCommand {
      get {
        return deleteCommand;
      }

      set {
        this.deleteCommand = value;
      }
    }

    /// <summary>
    /// Gets or sets an SQL statement or stored procedure used to delete records from the data set.
    /// </summary>
    IDbCommand IDbDataAdapter.DeleteCommand {
      get {
        return deleteCommand;
      }

      set {
        deleteCommand = (JSONCommand)value;
      }
    }

    /// <summary>
    /// Initializes a new instance of the RowUpdatedEventArgs class.
    /// </summary>
    /// <param name="dataRow">The DataRow sent through an Update.</param>
    /// <param name="command">The IDbCommand executed during Update.</param>
    /// <param name="statementType">
    /// Whether the command executed is an INSERT, UPDATE, DELETE or SELECT type of statement.
    /// </param>
    /// <param name="tableMapping">The DataTableMapping sent through an Update.</param>
    protected override RowUpdatedEventArgs CreateRowUpdatedEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatedEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Initializes a new instance of the RowUpdatingEventArgs class.
    /// </summary>
    /// <param name="dataRow">The DataRow sent through an Update.</param>
    /// <param name="command">The IDbCommand to execute during Update.</param>
    /// <param name="statementType">
    /// Whether the command to execute is an INSERT, UPDATE, DELETE or SELECT type of statement.
    /// </param>
    /// <param name="tableMapping">The DataTableMapping sent through an Update.</param>
    protected override RowUpdatingEventArgs CreateRowUpdatingEvent(DataRow dataRow, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) {
      return new TemplateRowUpdatingEventArgs(dataRow, command, statementType, tableMapping);
    }

    /// <summary>
    /// Raises the RowUpdating event.
    /// </summary>
    /// <param name="value">Indicates the event arguments for the event being raised.</param>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      // Handlers come from this class's own Events keys, so handlers added to the base RowUpdating
      // event are not called here.
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)Events[EventRowUpdating];
      // A null argument is skipped silently instead of being passed to handlers.
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    /// <summary>
    /// Raises the RowUpdated event.
    /// </summary>
    /// <param name="value">Indicates the event arguments for the event being raised.</param>
    protected override void OnRowUpdated(RowUpdatedEventArgs value) { 
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)Events[EventRowUpdated];
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    protected override global::JsonOperations.ProviderBase GetConnection() {
      // The first command with a connection wins, in the order select, insert, update, delete.
      // Null means no command has one.
      if(this.selectCommand != null && this.selectCommand.Connection != null) {
        return this.selectCommand.Connection;
      } else if(this.insertCommand != null && this.insertCommand.Connection != null) {
        return this.insertCommand.Connection;
      } else if(this.updateCommand != null && this.updateCommand.Connection != null) {
        return this.updateCommand.Connection;
      } else if(this.deleteCommand != null && this.deleteCommand.Connection != null) {
        return this.deleteCommand.Connection;
      } else {
        return null;
      }
    }

    /// <summary>
    /// Occurs during <see cref="DataAdapter.Update(DataSet)"/> before a command is executed against the data source.
    /// </summary>
    /// <remarks>
    /// An attempt to update is made, so the corresponding Insert, Update or Delete command is executed
    /// </remarks>
    public new event RowUpdatingEventHandler RowUpdating {
      // Hides the base event so that the handler is stored under the key OnRowUpdating reads.
      add {
        Events.AddHandler(EventRowUpdating, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdating, value);
      }
    }

    /// <summary>
    /// Occurs during <see cref="DataAdapter.Update(DataSet)"/> after a command is executed against the data source.
    /// </summary>
    /// <remarks>
    /// An attempt to update is made, so the corresponding Insert, Update or Delete command is executed
    /// </remarks>
    public new event RowUpdatedEventHandler RowUpdated {
      add {
        Events.AddHandler(EventRowUpdated, value);
      }
      remove {
        Events.RemoveHandler(EventRowUpdated, value);
      }
    }
  }

  /// <summary>
  /// Constructor-only subclass, used so the adapter hands out its own event argument type.
  /// </summary>
  internal sealed class TemplateRowUpdatingEventArgs : RowUpdatingEventArgs {
    public TemplateRowUpdatingEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) :base(row, command, statementType, tableMapping) {
    }
  }

  internal sealed class TemplateRowUpdatedEventArgs : RowUpdatedEventArgs {
    public TemplateRowUpdatedEventArgs(DataRow row, IDbCommand command, StatementType statementType, DataTableMapping tableMapping) : base(row, command, statementType, tableMapping) {
    }
  }
}
