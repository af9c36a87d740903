/*
 * Holds a SQL text, command type, timeout, transaction and parameter collection, and runs them
 * through the connection as a non-query, a scalar or a data reader, either directly or through
 * delegate BeginInvoke. Each execution checks the connection and opens it when needed, gets a
 * statement from providerexcelConnection.K, converts Parameters into a QueryParameterCollection
 * through DeriveParameters, and rethrows any failure as a code-500 exception. Parsed SQL is cached
 * per exact command text in _sqlParsers, which the CommandText setter and GetSqlParser share. A
 * reader copies output values back into Parameters through OnSPOutputResultFetched. With
 * CommandBehavior.CloseConnection, closing the reader also closes the connection, and only one
 * Begin call may be pending until its End call.
 */
namespace System.Data.CData.Excel {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.Data;
  using System.Data.Common;
  using System.Security.Permissions;
  using rxo180C;
  using global::EvdeFen.Sql;
  using ParameterDirection = System.Data.ParameterDirection;

  // <summary>
  // Represents a SQL statement or stored procedure to execute against an Excel data source.
  // </summary>
  [Designer("System.Data.CData.Excel.ExcelCommandDesigner, System.Data.CData.Excel.Designer, Version=18.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class ExcelCommand : Ik, IDbCommand, IDisposable, ICloneable {
    /// <summary>
    /// Set by both Connection and DbConnection; it may stay null until a command runs, and
    /// VerifyConnectionPresentAndOpen rejects it at that point.
    /// </summary>
    private ExcelConnection providerexcelConnection;
    /// <summary>
    /// Holds the statement from the latest execution; each run replaces it, and OnDataReaderClosed
    /// reads it.
    /// </summary>
    private Rz _adoStatement;
    /// <summary>
    /// Kept from the Begin call to the matching End call so that EndInvoke runs on the same
    /// delegate instance; each new Begin call replaces it.
    /// </summary>
    private ExcelCommand.NonQueryEventHandler _nonQueryEvent;
    private ExcelCommand.ReaderQueryEventHandler _readerQueryEvent;
    /// <summary>
    /// Parse cache keyed by the exact command text; the CommandText setter and GetSqlParser both
    /// fill it.
    /// </summary>
    private NCD<string, global::EvdeFen.Sql.SqlParser> _sqlParsers;

#region CData Extensions

    [ParenthesizePropertyName(true),
    Description("Information about the component. Click to visit the product web page."),
    DefaultValue("CData ADO.NET Provider for Excel 2018 - www.vendor.example"),
    Editor(typeof(AboutExcelConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string About {
      // The setter discards any value, so the property always reads this fixed text.
      get { return "CData ADO.NET Provider for Excel 2018 [Build 6705]"; }
      set { /** No value to set **/ }
    }

    // <summary>
    // new SqlCommand(). Initializes a new instance of the ExcelCommand class.
    // </summary>
    public ExcelCommand()
      : this(null, null) {
    }

    // <summary>
    // new SqlCommand(commandText). Initializes a new instance of the ExcelCommand class with the text
    //   of the query.
    // </summary>
    public ExcelCommand(string commandText)
      : this(commandText, null) {
    }

    // <summary>
    // Initializes a new instance of the ExcelCommand class as a copy of another command.
    // </summary>
    public ExcelCommand(ExcelCommand cmd)
      : this(cmd.CommandText, cmd.Connection) {
      // Settings are copied through the property setters; the connection and transaction are the
      // same objects the source uses.
      CommandTimeout = cmd.CommandTimeout;
      CommandType = cmd.CommandType;
      DesignTimeVisible = cmd.DesignTimeVisible;
      Transaction = cmd.Transaction;
      UpdatedRowSource = cmd.UpdatedRowSource;

      // Each parameter is added as the result of its Clone call rather than as the source's
      // instance.
      foreach (ExcelParameter parameter in cmd.Parameters)
        Parameters.Add((ExcelParameter)parameter.Clone());
    }

    // <summary>
    // new SqlCommand(commandText, connection). Initializes a new instance of the ExcelCommand class with the
    //    text of the query and a ExcelConnection.
    // </summary>
    public ExcelCommand(string commandText, ExcelConnection connection)
      : this(commandText, connection, null) {
    }
    /// <summary>
    /// Field initializers run before any constructor body, so parameters and the defaults
    /// (60-second timeout, Text type, empty text) already exist when the constructors use them.
    /// </summary>
    internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
    private ExcelTransaction transaction = null;
    private ExcelParameterCollection parameters = new ExcelParameterCollection();
    private bool _designTimeVisible = true;
    private string _commandText = "";
    private int _commandTimeout = 60;
    private int _commandType = (int)CommandType.Text;
    private object SyncObject = new object();
    /// <summary>
    /// Both asynchronous paths share this flag, and SyncObject guards it; it is true from a Begin
    /// call until the matching End call.
    /// </summary>
    private bool _pendingAsyncRequest = false;

    public ExcelCommand(string commandText, ExcelConnection connection, ExcelTransaction transaction) {
      // The cache must be created before CommandText is assigned, because the setter writes into
      // it.
      _sqlParsers = new NCD<string, global::EvdeFen.Sql.SqlParser>();

      // Goes through the setter; a null connection is accepted here and is only rejected when a
      // command runs.
      Connection = connection;
      CommandText = commandText;
      Transaction = transaction;
    }

    public override string CommandText {
      get { return _commandText; }
      set {
        String keyText;
        // A text for which WY.Ac returns true is stored without being parsed or cached.
        if (!WY.Ac(value)) {
          // The cache key is the exact text, so texts that differ only in letter case are parsed
          // separately.
          keyText = value;
          // Each distinct text is parsed once; an exception from SqlParser.Parse leaves the setter
          // before the assignment, so _commandText keeps its old value.
          if (!_sqlParsers.ContainsKey(keyText)) {
            global::EvdeFen.Sql.SqlParser parser = global::EvdeFen.Sql.SqlParser.Parse(value);
            _sqlParsers.o(keyText, parser);
          }
        }
        _commandText = value;
      }
    }

    protected override System.Data.Common.DbConnection DbConnection {
      get { return (this.providerexcelConnection as System.Data.Common.DbConnection); }
      set {
        // The cast throws InvalidCastException for a DbConnection of any other type, while null
        // passes through.
        providerexcelConnection = (ExcelConnection)value;
        UpdateConnection();
      }
    }

    public ExcelConnection Connection {
      get { return this.providerexcelConnection; }
      set {
        providerexcelConnection = value;
        UpdateConnection();
      }
    }

    public override int CommandTimeout {
      get { return _commandTimeout; }
      set { _commandTimeout = value; }
    }

    public override CommandType CommandType {
      get { return (CommandType)_commandType; }
      set { _commandType = (int)value; }
    }

    protected override DbParameterCollection DbParameterCollection {
      get { return this.Parameters; }
    }

    public ExcelParameterCollection Parameters {
      get { return parameters; }
    }

    [DefaultValue(true),
    Browsable(false),
    EditorBrowsable(EditorBrowsableState.Never),
    DesignOnly(true)]
    public override bool DesignTimeVisible {
      get { return _designTimeVisible; }
      set { _designTimeVisible = value; }
    }

    protected override DbTransaction DbTransaction {
      get { return this.Transaction as DbTransaction; }
      set { this.Transaction = (ExcelTransaction)value; }
    }

    public ExcelTransaction Transaction {
      get { return transaction; }
      set {
        transaction = value;
      }
    }

    public override UpdateRowSource UpdatedRowSource {
      get { return updatedRowSource; }
      set { updatedRowSource = value; }
    }

    public override void Cancel() {
    }

    protected override DbParameter CreateDbParameter() {
      return new ExcelParameter();
    }

    public new ExcelParameter CreateParameter() {
      return new ExcelParameter();
    }

    public override int ExecuteNonQuery() {
      return ExecuteNonQuery(CommandBehavior.Default);
    }

    /// <summary>
    /// Opens the connection before ExecuteReader decides again; returns the first column of the
    /// first row, or null when there is no row, and disposes the reader before returning.
    /// </summary>
    public override Object ExecuteScalar() {
      VerifyConnectionPresentAndOpen(true);
      using(ExcelDataReader reader = ExecuteReader()) {
        if (reader.Read())
          return reader.GetValue(0);
      }

      return null;
    }

    public IAsyncResult BeginExecuteNonQuery() {
      return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
    }

    public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
      return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
    }

    /// <summary>
    /// The flag is cleared before EndInvoke, so it is cleared even when the execution failed;
    /// EndInvoke then rethrows that failure.
    /// </summary>
    public int EndExecuteNonQuery(IAsyncResult asyncResult) {
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }

      return _nonQueryEvent.EndInvoke(asyncResult);
    }
    
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      return (DbDataReader)ExecuteDataReader(behavior);
    }

    /// <summary>
    /// Checks the connection, gets a statement from K with the command type and text, passes the
    /// behavior mapped by Rl.h to j, runs nx with the converted parameters, and returns
    /// GetRowsAffected, or 0 when nx returns null.
    /// </summary>
    private int ExecuteNonQuery(CommandBehavior behavior) {
      VerifyConnectionPresentAndOpen(true);

      try {
        _adoStatement = providerexcelConnection.K((int)_commandType, _commandText);
        _adoStatement.j(Rl.h(behavior));
        IResultSet resultSet = _adoStatement.nx(DeriveParameters());
        return (resultSet == null) ? 0 : resultSet.GetRowsAffected();
      }
      catch (Exception ex) {
        // Any failure is rethrown with code 500; only the message of the original exception is
        // carried, not the exception object.
        throw OxG.w(500, Yt.T( "Could not execute the specified command: {0}", ex.Message));
      }
    }

    private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
      lock (SyncObject) {
        // The flag is tested and set under one lock, so two concurrent Begin calls cannot both
        // start; because BeginExecuteReader shares the flag, a pending reader also blocks a
        // non-query.
        if (_pendingAsyncRequest)
          throw OxG.w(500, Yt.T("The command execution cannot proceed due to a pending asynchronous operation already in progress."
            , ""));

        _pendingAsyncRequest = true;
      }

      _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
      return _nonQueryEvent.BeginInvoke(behavior, callback, state);
    }

    private ExcelDataReader ExecuteDataReader(CommandBehavior behavior) {
      // The statement is created before the connection check because its query decides whether the
      // connection must be opened.
      _adoStatement = providerexcelConnection.K(_commandType, _commandText);
      bool openConnection = true;
      if (_adoStatement is VO) {
        SqlParser sqlParser = _adoStatement.GetQuery();
        if (sqlParser != null && sqlParser.GetSelect() is SqlSelectStatement) {
          SqlSelectStatement sqlSelect = sqlParser.GetSelect() as SqlSelectStatement;
          // Example: for a VO statement whose select reads only sys_sqlinfo (as matched by WY.MM),
          // openConnection is false, so the connection must still exist and pass the license check
          // but is not opened.
          if (sqlSelect.GetTables().Size() == 1 && WY.MM("sys_sqlinfo", sqlSelect.GetTableName()))
            openConnection = false;
        }
      }
      
      VerifyConnectionPresentAndOpen(openConnection);
      ExcelDataReader _result = null;

      try {
         // With CloseConnection in behavior, closing the reader runs OnDataReaderClosed; otherwise
         // the handler is null and the Closed subscription adds nothing.
         EventHandler closeConnectionEvent = ((behavior & CommandBehavior.CloseConnection) != 0)
          ? new EventHandler(OnDataReaderClosed)
          : null;
        _adoStatement.j(Rl.h(behavior));
        // The reader is named with the alias from S(), or with uC.g when S() returns null.
        String tableName = _adoStatement.S() == null ? uC.g : _adoStatement.S().GetAlias();
        _result = (ExcelDataReader)new ExcelDataReader(_adoStatement.nx(DeriveParameters()), tableName);
        _result.w(new EventHandler(this.OnSPOutputResultFetched));
        _result.Closed += closeConnectionEvent;
        _result.q();
        return _result;
      }
      catch (Exception ex) {
        throw OxG.w(500, Yt.T("Could not execute the specified command: {0}", ex.Message));
      }
    }

    /// <summary>
    /// Closes any reader this command returned earlier that is still open; base.ExecuteReader
    /// reaches ExecuteDataReader through ExecuteDbDataReader, and the result is kept in U for the
    /// next call.
    /// </summary>
    public new ExcelDataReader ExecuteReader() {
      if (U != null && U.IsClosed == false) {
        U.Close();
      }

      U = base.ExecuteReader();
      return (ExcelDataReader)U;
    }

    public new ExcelDataReader ExecuteReader(CommandBehavior behavior) {
      if (U != null && U.IsClosed == false) {
        U.Close();
      }

      U = base.ExecuteReader(behavior);
      return (ExcelDataReader)U;
    }

    public IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
      return BeginExecuteReader(null, null, behavior);
    }

    public IAsyncResult BeginExecuteReader() {
      return BeginExecuteReader(null, null, CommandBehavior.Default);
    }

    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
      return BeginExecuteReader(callback, state, CommandBehavior.Default);
    }

    /// <summary>
    /// Runs ExecuteReader(behavior) through the stored delegate and is guarded by the same single
    /// pending flag as BeginExecuteNonQuery.
    /// </summary>
    public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
      lock (SyncObject) {
        if (_pendingAsyncRequest)
          throw OxG.w(500, Yt.T("The command execution cannot proceed due to a pending asynchronous operation already in progress."
            , ""));

        _pendingAsyncRequest = true;
      }

      _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
      return _readerQueryEvent.BeginInvoke(behavior, callback, state);
    }

    /// <summary>
    /// The flag is cleared before EndInvoke, which rethrows any exception from the execution.
    /// </summary>
    public ExcelDataReader EndExecuteReader(IAsyncResult asyncResult) {
      lock (SyncObject) {
        _pendingAsyncRequest = false;
      }

      return _readerQueryEvent.EndInvoke(asyncResult);
    }

    public override void Prepare() {
    }

    public void BuildParameters() {
    }

    #endregion

    /// <summary>
    /// Uses the same cache as the CommandText setter, so a text set earlier is not
    /// parsed again.
    /// </summary>
    internal override SqlParser GetSqlParser(string commandText) {
      // Parses on a cache miss and stores the result, without the WY.Ac test that the setter
      // applies.
      string keyText = commandText;

      if (_sqlParsers.ContainsKey(keyText)) {
        return _sqlParsers.w(keyText);
      }
      else {
        _sqlParsers.o(keyText,SqlParser.Parse(commandText));
        return _sqlParsers.w(keyText);
      }
    }    

    #region private members
    delegate int NonQueryEventHandler(CommandBehavior behavior);
    delegate ExcelDataReader ReaderQueryEventHandler(CommandBehavior behavior);

    /// <summary>
    /// Replaces Parameters with the parameters that the connection's schema reports for
    /// CommandText, which must not be empty.
    /// </summary>
    internal void FillDeriveParameters() {
      string commandText = CommandText;
      if (string.IsNullOrEmpty(commandText)) {
        throw OxG.w(500,Yt.T("{0} property has not been initialized","CommandText"));
      }
      try {
        // The collection is cleared before the schema lookup, so if GetSchema fails it is left
        // empty and the error is rethrown through OxG.E.
        parameters.Clear();
        DataTable procedureInformation = Connection.GetSchema(Iz.h, new string[]{commandText});

        foreach (DataRow dataRow in procedureInformation.Rows) {
          string name = dataRow["PARAMETER_NAME"] as string;
          // DATA_TYPE is read as a Type and mapped to a DbType by Rl.w.
          DbType dbType = Rl.w(dataRow["DATA_TYPE"] as Type);
          ExcelParameter param = new ExcelParameter(name, dbType);
          string direction = dataRow["PARAMETER_MODE"] as string;
          // PARAMETER_MODE "OUT" or "INOUT" in any letter case gives Output or InputOutput; any
          // other value, including "IN" or a missing one, stays Input.
          ParameterDirection parameterDirection = ParameterDirection.Input;
          if (direction != null) {
            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;
            if (direction.Equals("OUT", comparison)) {
              parameterDirection = ParameterDirection.Output;
            }
            else if (direction.Equals("INOUT", comparison)) {
              parameterDirection = ParameterDirection.InputOutput;
            }
          }
          param.Direction = parameterDirection;
          parameters.Add(param);
        }
      }
      catch (Exception ex) {
        throw OxG.E(ex);
      }
    }

    /// <summary>
    /// Builds the collection passed to nx, one QueryParameter per entry in Parameters order, each
    /// with the name from Ai(), a numeric type, a numeric direction and a converted value.
    /// </summary>
    internal override global::EvdeFen.Sql.QueryParameterCollection DeriveParameters() {
      global::EvdeFen.Sql.QueryParameterCollection queryParameters = new QueryParameterCollection();
      foreach (ExcelParameter parameter in Parameters) {
        // Direction codes are Input 0, Output 1 and InputOutput 2; ReturnValue falls to the
        // default and is sent as 1, the same as Output.
        int direction = 1;
        switch (parameter.Direction) {
          case System.Data.ParameterDirection.Input:
            direction = 0;
            break;
          case System.Data.ParameterDirection.InputOutput:
            direction = 2;
            break;
          case System.Data.ParameterDirection.Output:
            direction = 1;
            break;
          default:
            direction = 1;
            break;
        }

        object value = parameter.Value;

        // A DateTime is wrapped in Oz, a TimeSpan is wrapped as its tick count (1.5 seconds gives
        // 15000000), and DBNull becomes null; any other value passes unchanged.
        if (parameter.Value is System.DateTime) {
          value = new Oz((DateTime)parameter.Value);
        }
        else if (parameter.Value is System.TimeSpan) {
          TimeSpan timeSpan = (TimeSpan)parameter.Value;
          value = new Oz(timeSpan.Ticks);
        }
        else  if (parameter.Value == System.DBNull.Value) {
          value = null;
        }

        // A null value gives DbType.Object; otherwise the declared DbType is used, unless it is
        // Object, in which case Rl.w maps the runtime type. Example: DbType.String with DBNull
        // gives Object, and DbType.Object with a DateTime maps the Oz type.
        int parameterType = (int)DbType.Object;
        if (value != null) {
          parameterType = (int)(parameter.DbType == DbType.Object ? Rl.w(value.GetType()) : parameter.DbType);
        }

        global::EvdeFen.Sql.QueryParameter queryParameter = new global::EvdeFen.Sql.QueryParameter(parameter.Ai(), parameterType, direction, value);      
        // Every parameter gets the PreferredDateFormats option from CuH.q, with an empty array as
        // the default.
        queryParameter.SetPreferredDateFormats(CuH.q.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[] { }));
        queryParameters.Add(queryParameter);
      }

      return queryParameters;
    }

    private void UpdateConnection() {
      ul connectionOptions = null;

      if (providerexcelConnection != null) {
        connectionOptions = providerexcelConnection.J;
      }
    }

    /// <summary>
    /// A clone shares the connection and transaction but gets cloned parameters, through the copy
    /// constructor.
    /// </summary>
    object ICloneable.Clone() {
      return new ExcelCommand(this);
    }

    /// <summary>
    /// Every execution calls this. A null Connection throws OxG.P(240), and with ensureOpen any
    /// state other than Open triggers Open. CheckLicense runs in either case.
    /// </summary>
    private void VerifyConnectionPresentAndOpen(bool ensureOpen) {
      if (Connection == null) {
        throw OxG.P(240);
      }

      if (ensureOpen) {
        if (Connection.State != System.Data.ConnectionState.Open) {
          Connection.Open();
        }
      }

      Connection.CheckLicense();
    }

    /// <summary>
    /// Event handler for DataReader Close event. Used to close the associated Connection when CommandBehavior.CloseConnection is specified.
    /// </summary>
    private void OnDataReaderClosed(object sender, EventArgs e) {
      // Calls nk on the statement from the latest execution before closing the connection.
      if (_adoStatement != null) {
        _adoStatement.nk();
      }

      if (Connection != null) {
        Connection.Close();
      }
    }

    private void OnSPOutputResultFetched(object sender, EventArgs e) {
      // A sender of any other type throws InvalidCastException at this cast.
      global::EvdeFen.Sql.ISPResultSet result = (global::EvdeFen.Sql.ISPResultSet)sender;
      if (parameters != null) {
        foreach (ExcelParameter parameter in parameters) {
          // Only Output, InputOutput and ReturnValue parameters are updated; Input parameters keep
          // their values.
          if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == System.Data.ParameterDirection.ReturnValue)
            try  {
              // The value is looked up by the name from Ai(), with -99 as the second argument; any
              // exception is swallowed, which leaves that parameter unchanged and lets the loop
              // continue.
              parameter.Value = result.GetOutputValue(parameter.Ai(), -99);
            }
            catch (Exception)  {
            }
        }
      }
    }

    #endregion

  }
}
