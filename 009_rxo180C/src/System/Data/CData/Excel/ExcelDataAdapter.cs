using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Excel {
  public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
  public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);
  public delegate void SyncTransformEventHandler(object sender, EventArgs e);

  /// <summary>
  /// Fills a DataSet from an ExcelCommand and sends its changes back through the insert, update and
  /// delete commands.
  /// </summary>
  public class ExcelDataAdapter : DbDataAdapter, IDbDataAdapter {
    /// <summary>
    /// These keys into Events are distinct objects, so updating and updated handlers stay in
    /// separate lists.
    /// </summary>
    private static readonly object EventRowUpdated = new object();
    private static readonly object EventRowUpdating = new object();

    public ExcelDataAdapter() : base() {
    }

    public ExcelDataAdapter(ExcelCommand command) : base() {
      SelectCommand = command;
    }

    /// <summary>
    /// The adapter builds its own command around the given connection.
    /// </summary>
    public ExcelDataAdapter(string commandText, ExcelConnection connection) {
      SelectCommand = new ExcelCommand(commandText, connection);
    }

    public ExcelDataAdapter(string commandText, string connectionString) {
      // Each adapter built this way gets a new connection of its own.
      SelectCommand = new ExcelCommand(commandText, new ExcelConnection(connectionString));
    }

    /// <summary>
    /// The cast throws if the base property was given another DbCommand type through the base
    /// class; null stays null.
    /// </summary>
    public new ExcelCommand SelectCommand {
      get { return (ExcelCommand)base.SelectCommand; }
      set { base.SelectCommand = value; }
    }

    public new ExcelCommand InsertCommand {
      get { return (ExcelCommand)base.InsertCommand; }
      set { base.InsertCommand = value; }
    }

    public new ExcelCommand UpdateCommand {
      get { return (ExcelCommand)base.UpdateCommand; }
      set { base.UpdateCommand = value; }
    }

    public new ExcelCommand DeleteCommand {
      get { return (ExcelCommand)base.DeleteCommand; }
      set { base.DeleteCommand = value; }
    }

    /// <summary>
    /// Only handlers added through RowUpdating run, and a null argument is not passed on.
    /// </summary>
    protected override void OnRowUpdating(RowUpdatingEventArgs value) {
      RowUpdatingEventHandler handler = (RowUpdatingEventHandler)(Events[EventRowUpdating]);
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    /// <summary>
    /// Only handlers added through RowUpdated run, and a null argument is not passed on.
    /// </summary>
    protected override void OnRowUpdated(RowUpdatedEventArgs value) {
      RowUpdatedEventHandler handler = (RowUpdatedEventHandler)(Events[EventRowUpdated]);
      if ((null != handler) && (null != value)) {
        handler(this, value);
      }
    }

    public event RowUpdatingEventHandler RowUpdating {
      add { Events.AddHandler(EventRowUpdating, value); }
      remove { Events.RemoveHandler(EventRowUpdating, value); }
    }

    public event RowUpdatedEventHandler RowUpdated {
      add { Events.AddHandler(EventRowUpdated, value); }
      remove { Events.RemoveHandler(EventRowUpdated, value); }
    }
  }

  /// <summary>
  /// Creates the provider's ADO.NET objects.
  /// </summary>
  public sealed class ExcelProviderFactory : DbProviderFactory {
    public static readonly ExcelProviderFactory Instance = new ExcelProviderFactory();

    private ExcelProviderFactory() { }

    public override DbCommand CreateCommand() { return new ExcelCommand(); }
    public override DbCommandBuilder CreateCommandBuilder() { return new ExcelCommandBuilder(); }
    public override DbConnection CreateConnection() { return new ExcelConnection(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new ExcelConnectionStringBuilder(); }
    public override DbDataAdapter CreateDataAdapter() { return new ExcelDataAdapter(); }
    public override DbParameter CreateParameter() { return new ExcelParameter(); }
  }
}
