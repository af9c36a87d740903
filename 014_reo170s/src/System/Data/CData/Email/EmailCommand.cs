using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace System.Data.CData.Email
{
    /// <summary>
    /// An SQL statement or stored procedure to execute against a CData ADO.NET Provider for Email data source.
    /// </summary>
    [System.ComponentModel.Designer("System.Data.CData.Email.EmailCommandDesigner, System.Data.CData.Email.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    public class EmailCommand : ProviderDbCommand, IDbCommand, ICloneable {

        [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
        [System.ComponentModel.ParenthesizePropertyName(true)]
        [System.ComponentModel.Editor(typeof(AboutEmailConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [System.ComponentModel.DefaultValue("CData ADO.NET Provider for Email 2017 - www.adoprovider.example")]
        public String About {
          get { return "CData ADO.NET Provider for Email 2017 [Build 6634]"; }
          set { }
        }

        private EmailConnection provideremailConnection;
        private bool _designTimeVisible = true;
        private String  _commandText = "";
        private int     _commandTimeout = 60;
        private int     _commandType = (int)CommandType.Text;

        private DAdoStatement _adoStatement;

        private object SyncObject = new object();
        private bool   _pendingAsyncRequest = false;

        private NonQueryEventHandler    _nonQueryEvent;
        private ReaderQueryEventHandler _readerQueryEvent;

        internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
        private EmailTransaction transaction = null;

        private IDictionary<string, SqlParser> _sqlParsers;

        private EmailParameterCollection parameters = new EmailParameterCollection();

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommand"/> class.
        /// </summary>
        public EmailCommand()
          : this((String)null, (EmailConnection)null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommand"/> class with the SQL string.
        /// </summary>
        /// <param name="commandText">The SQL query to execute.</param>
        public EmailCommand(String commandText)
          : this(commandText, (EmailConnection)null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommand"/> class using the specified command.
        /// </summary>
        /// <param name="cmd">An existing <see cref="EmailCommand"/> to copy.</param>
        public EmailCommand(EmailCommand cmd)
          : this(cmd.CommandText, cmd.Connection) {
          this.CommandTimeout = cmd.CommandTimeout;
          this.CommandType = cmd.CommandType;
          this.DesignTimeVisible = cmd.DesignTimeVisible;
          this.Transaction = cmd.Transaction;
          this.UpdatedRowSource = cmd.UpdatedRowSource;

          foreach (EmailParameter parameter in cmd.Parameters) {
            Parameters.Add((EmailParameter)((ICloneable)parameter).Clone());
          }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailCommand"/> class with the SQL string.
        /// </summary>
        /// <param name="commandText">The SQL query to exectue.</param>
        /// <param name="connection">An <see cref="EmailConnection"/> that represents the connection to a CData ADO.NET Provider for Email data source.</param>
        public EmailCommand(string commandText, EmailConnection connection)
          : this(commandText, connection, null) { }

        public EmailCommand(string commandText, EmailConnection connection, EmailTransaction transaction) {
          _sqlParsers = new Dictionary<string, SqlParser>();
          Connection = connection;
          CommandText = commandText;
          Transaction = transaction;
        }

        public override string CommandText {
          get { return _commandText; }
          set {
            // Empty or null text is stored as is and never parsed; anything else is parsed once
            // and cached under its exact text.
            if (!StringUtils.IsNullOrEmpty(value)) {
              String commandTextLower = value;
              // Keys are the exact texts, so texts that differ only in letter case each get their
              // own parse.
              if (!_sqlParsers.ContainsKey(commandTextLower)) {
                _sqlParsers[commandTextLower] = SqlParser.Parse(value);
              }
            }

            _commandText = value;

          }
        }

        protected override DbConnection DbConnection {
          get { return provideremailConnection; }
          set {
            provideremailConnection = (EmailConnection)value;
            UpdateConnection();
          }
        }

        public new EmailConnection Connection {
          get { return provideremailConnection; }
          set {
            provideremailConnection = value;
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
          get { return Parameters; }
        }

        public new EmailParameterCollection Parameters {
          get { return parameters; }
        }

        [System.ComponentModel.DefaultValue(true)]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.DesignOnly(true)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public override bool DesignTimeVisible {
          get { return _designTimeVisible; }
          set { _designTimeVisible = value; }
        }

        protected override DbTransaction DbTransaction {
          get { return Transaction; }
          set { Transaction = (EmailTransaction)value; }
        }

        public new EmailTransaction Transaction {
          get { return transaction; }
          set { transaction = value; }
        }

        public override UpdateRowSource UpdatedRowSource {
          get { return updatedRowSource; }
          set { updatedRowSource = value; }
        }

        public override void Cancel() { }

        protected override DbParameter CreateDbParameter() {
          DbParameter newParam = new EmailParameter();
          return newParam;
        }

        /// <summary>
        /// Creates a new instance of an <see cref="EmailParameter"/> object.
        /// </summary>
        /// <returns>An <see cref="EmailParameter"/> object.</returns>
        public new EmailParameter CreateParameter() {
          return new EmailParameter();
        }

        /// <summary>
        /// Executes the statement against the connection and returns the number of affected rows.
        /// </summary>
        /// <returns>The number of rows affected.</returns>
        public override int ExecuteNonQuery() {
          return ExecuteNonQuery(CommandBehavior.Default);
        }

        /// <summary>
        /// Executes the statement against the connection and returns the result as an object.
        /// </summary>
        /// <returns>The first column of the first row of the result set.</returns>
        public override object ExecuteScalar() {
          VerifyConnectionPresentAndOpen();
          using (EmailDataReader reader = ExecuteReader()) {
            return reader.Read() ? reader.GetValue(0) : null;
          }
        }

        /// <summary>
        /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this <see cref="EmailCommand"/> against the connection.
        /// </summary>
        /// <returns>An <see cref="IAsyncResult"/> that can be used to poll or wait for results, or both; this value is also needed when invoking <see cref="EndExecuteNonQuery"/>, which returns the number of affected rows.</returns>
        public IAsyncResult BeginExecuteNonQuery() {
          return BeginExecuteNonQuery(CommandBehavior.Default, null, null);
        }

        /// <summary>
        /// Initiates the asynchronous execution of the SQL statement or stored procedure that is described by this <see cref="EmailCommand"/> against the connection.
        /// </summary>
        /// <param name="callback">The <see cref="AsyncCallback"/> delegate.</param>
        /// <param name="state">A user-defined state object that is passed to the callback procedure. Retrieve this object from within the callback procedure using the <see cref="IAsyncResult.AsyncState"/> property.</param>
        /// <returns>An <see cref="IAsyncResult"/> that can be used to poll or wait for results, or both; this value is also needed when invoking <see cref="EndExecuteNonQuery"/>, which returns the number of affected rows.</returns>
        public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
          return BeginExecuteNonQuery(CommandBehavior.Default, callback, state);
        }

        /// <summary>
        /// Finishes asynchronous execution of the query .
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResult"/> returned from the call to <see cref="BeginExecuteNonQuery(System.AsyncCallback,System.object)"/>. </param>
        /// <returns>The number of rows affected by the query.</returns>
        public int EndExecuteNonQuery(IAsyncResult asyncResult) {

          // The flag is cleared before EndInvoke, so a new asynchronous call is allowed even if
          // the pending one then throws.
          lock (SyncObject) {
            _pendingAsyncRequest = false;
          }

          return _nonQueryEvent.EndInvoke(asyncResult);
        }

        /// <summary>
        /// Executes the statement against the connection and returns the results as an IDataReader.
        /// </summary>
        /// <returns>An <see cref="IDataReader"/>.</returns>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
          return ExecuteDataReader(behavior);
        }

        private EmailDataReader ExecuteDataReader(CommandBehavior behavior) {
          VerifyConnectionPresentAndOpen();
          try {

            EmailDataReader reader = null;
            // The close handler is attached only under CloseConnection, so closing the reader
            // closes the connection only when the caller asked for it.
            EventHandler closeHandler = (behavior & CommandBehavior.CloseConnection) != 0 ?
                                       new EventHandler(OnDataReaderClosed) : null;

            // A new statement replaces the previous one on every execution; only this latest one
            // is released when a reader closes.
            _adoStatement = provideremailConnection.CreateAdoStmt(_commandType, _commandText);
            _adoStatement.AttachAdoConnection(ADOAttributes.ConvertCommandBehavior(behavior));
            // With no parser the reader gets the provider's not-applicable alias instead of a
            // table alias.
            string tableAlias = _adoStatement.GetSqlParser() == null ? ProviderStrings.NotApplicable : _adoStatement.GetSqlParser().GetAlias();
            reader = new EmailDataReader(_adoStatement.ExecuteAdoStatement(DeriveParameters()), tableAlias);
            // Output and InputOutput parameters are filled only when the reader raises this event,
            // not when execution returns.
            reader.SPOutputResultFetched += new EventHandler(OnSPOutputResultFetched);
            reader.Closed += closeHandler;
            reader.Initialize();

            return reader;
          } catch (Exception ex) {
            throw EmailException.getInstance(500, EString.formatSimple("Could not execute the specified command: {0}", ex.Message));
          }
        }

        private int ExecuteNonQuery(CommandBehavior behavior) {
          VerifyConnectionPresentAndOpen();

          try {
            _adoStatement = provideremailConnection.CreateAdoStmt(_commandType, _commandText);
            _adoStatement.AttachAdoConnection(ADOAttributes.ConvertCommandBehavior(behavior));
            global::EvdeFen.Sql.IResultSet resultSet = _adoStatement.ExecuteAdoStatement(DeriveParameters());
            // A null result set counts as zero affected rows.
            return resultSet != null ? resultSet.GetRowsAffected() : 0;
          } catch (Exception ex) {
            throw EmailException.getInstance(500, EString.formatSimple("Could not execute the specified command: {0}", ex.Message));
          }
        }

        private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
          // The flag is checked and set under one lock so that two Begin calls cannot both start;
          // a second one throws until End is called.
          lock (SyncObject) {
            if (_pendingAsyncRequest) {
              throw EmailException.getInstance(500, EString.formatSimple("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
            }
            else {
              _pendingAsyncRequest = true;
            }
          }
          
          // The delegate is kept in a field because EndExecuteNonQuery needs the same instance to
          // call EndInvoke.
          _nonQueryEvent = new NonQueryEventHandler(ExecuteNonQuery);
          return _nonQueryEvent.BeginInvoke(behavior, callback, state);
        }

        public new EmailDataReader ExecuteReader() {
          // An earlier reader from this command is closed first, so at most one reader from it is
          // open at a time.
          if (_nativeReader != null && !_nativeReader.IsClosed) {
            _nativeReader.Close();
          }

          _nativeReader = base.ExecuteReader();
          return (EmailDataReader)_nativeReader;
        }

        public new EmailDataReader ExecuteReader(CommandBehavior behavior) {
          if (_nativeReader != null && !_nativeReader.IsClosed) {
            _nativeReader.Close();
          }

          _nativeReader = base.ExecuteReader(behavior);
          return (EmailDataReader)_nativeReader;
        }

        public new IAsyncResult BeginExecuteReader(CommandBehavior behavior) {
          return BeginExecuteReader(null, null, behavior);
        }

        public new IAsyncResult BeginExecuteReader() {
          return BeginExecuteReader(null, null, CommandBehavior.Default);
        }

        public new IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
          return BeginExecuteReader(callback, state, CommandBehavior.Default);
        }

        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
          // Reader and non-query calls share one flag, so only one asynchronous operation of
          // either kind can be pending.
          lock (SyncObject) {
            if (_pendingAsyncRequest) {
              throw EmailException.getInstance(500, EString.formatSimple("The command execution cannot proceed due to a pending asynchronous operation already in progress.", ""));
            }
            else {
              _pendingAsyncRequest = true;
            }
          }

          // The lambda-free delegate binds to ExecuteReader(CommandBehavior), which closes any
          // reader still open from this command.
          _readerQueryEvent = new ReaderQueryEventHandler(ExecuteReader);
          return _readerQueryEvent.BeginInvoke(behavior, callback, state);
        }

        public EmailDataReader EndExecuteReder(IAsyncResult asyncResult) {
          lock (SyncObject) {
            _pendingAsyncRequest = false;
          }

          return _readerQueryEvent.EndInvoke(asyncResult);
        }

        public override void Prepare() { }

        /// <summary>
        /// Builds the prepared statement for execution against a CData for Email data source.
        /// </summary>
        public void BuildParameters() {
        }

        /// <summary>
        /// Same case-sensitive cache as the CommandText setter, so a parse done there is reused
        /// here.
        /// </summary>
        internal override SqlParser GetSqlParser(string commandText)
        {
          string commandTextLower = commandText;
          if (_sqlParsers.ContainsKey(commandTextLower)) {
            return _sqlParsers[commandTextLower];
          }
          _sqlParsers[commandTextLower] = SqlParser.Parse(commandText);
          return _sqlParsers[commandTextLower];
        }

        internal void FillDeriveParameters() {
          // For stored procedures the command text is taken to be the procedure name when looking
          // up its parameters.
          String tableName = CommandText;

          if (String.IsNullOrEmpty(tableName)) {
            throw EmailException.getInstance(500, EString.formatSimple("{0} property has not been initialized", "CommandText"));
          }
          try {
            // Existing parameters are dropped first, so calling this twice does not add
            // duplicates.
            parameters.Clear();

            DataTable metaTable = Connection.GetSchema(ConnectionSchema.ProcedureParameters, new[] { tableName });
            foreach (DataRow row in metaTable.Rows) {
              string paramName = row["PARAMETER_NAME"] as string;
              DbType type = ADOAttributes.GetDbType(row["DATA_TYPE"] as Type);

              EmailParameter newParam = new EmailParameter(paramName, type);

              string paramMode = row["PARAMETER_MODE"] as string;
              // A missing or unrecognised mode becomes Input; only OUT and INOUT, in any case,
              // change it.
              ParameterDirection parameterDirection = ParameterDirection.Input;
              if (paramMode != null) {
                StringComparison comparisonType = StringComparison.InvariantCultureIgnoreCase;

                if (paramMode.Equals("OUT", comparisonType)) {
                  parameterDirection = ParameterDirection.Output;
                }
                else if (paramMode.Equals("INOUT", comparisonType)) {
                  parameterDirection = ParameterDirection.InputOutput;                  
                }
              }

              newParam.Direction = parameterDirection;

              parameters.Add(newParam);
            }
          } catch (Exception ex) {
            // Any failure here, including a failed schema lookup, surfaces as an EmailException
            // wrapping the original one.
            throw EmailException.getInstance(ex);
          }
        }

        internal override QueryParameterCollection DeriveParameters() {
          QueryParameterCollection query = new QueryParameterCollection();
          foreach (EmailParameter parameter in Parameters) {
            int direction;

            switch (parameter.Direction) {
              case ParameterDirection.Input:
                direction = (int)global::EvdeFen.Sql.ParameterDirection.Input;
                break;
              case ParameterDirection.InputOutput:
                direction = (int)global::EvdeFen.Sql.ParameterDirection.InputOutput;
                break;
              case ParameterDirection.Output:
                direction = (int)global::EvdeFen.Sql.ParameterDirection.Output;
                break;
              // Any other direction, such as ReturnValue, is passed on as Output.
              default:
                direction = (int)global::EvdeFen.Sql.ParameterDirection.Output;
                break;
            }

            object value = parameter.Value;

            // DateTime and TimeSpan values are wrapped for the statement layer; a TimeSpan travels
            // as its tick count.
            if (parameter.Value is DateTime) {
              value = new DateTimeEx((DateTime)parameter.Value);
            }
            else if (parameter.Value is TimeSpan) {
              TimeSpan ts = (TimeSpan)parameter.Value;
              value = new DateTimeEx(ts.Ticks);
            }
            else if (parameter.Value == DBNull.Value) {
              value = null;
            }

            int dbType = (int)DbType.Object;
            if (value != null) {
              // An explicit DbType wins; with Object the type is inferred from the value, e.g. an
              // int value gives Int32.
              dbType = (int)(parameter.DbType == DbType.Object ? ADOAttributes.GetDbType(value.GetType()) : parameter.DbType);
            }

            global::EvdeFen.Sql.QueryParameter qParam = new global::EvdeFen.Sql.QueryParameter(parameter.GetQueryName(), dbType, direction, value);
            qParam.SetPreferredDateFormats(DbOptionsConfig.Instance.GetConfigAsStringArray(global::EvdeFen.Sql.DbOptions.PreferredDateFormats, new string[0]));

            query.Add(qParam);
          }

          return query;
        }
 
        private void UpdateConnection() {
          ProviderReader r = null;

          if (provideremailConnection != null) {
            r = provideremailConnection._Provider;
          }
        }

        object ICloneable.Clone() {
          return new EmailCommand(this);
        }

        /// <summary>
        /// A closed connection is opened here rather than rejected, so callers need not open it
        /// first; a null one is error 240.
        /// </summary>
        void VerifyConnectionPresentAndOpen() {
          if(Connection == null) {
            throw EmailException.getInstance(240);
          }

          if(Connection.State != ConnectionState.Open) {
            Connection.Open();
          }

          Connection.CheckLicense();
        }

        /// <summary>
        /// Runs only for readers opened with CloseConnection: it releases the last statement and
        /// then closes the connection.
        /// </summary>
        void OnDataReaderClosed(object sender, EventArgs e) {
          if(_adoStatement != null) {
            _adoStatement.ReleaseAdoResources();
          }

          if(Connection != null) {
            Connection.Close();
          }
        }

        void OnSPOutputResultFetched(object sender, EventArgs e) {
          global::EvdeFen.Sql.ISPResultSet adoRes = (global::EvdeFen.Sql.ISPResultSet)sender;

          if(parameters != null) {
            foreach (EmailParameter outputParameter in parameters) {
              if (outputParameter.Direction == ParameterDirection.Output ||
                  outputParameter.Direction == ParameterDirection.InputOutput ||
                  outputParameter.Direction == ParameterDirection.ReturnValue) {
                try {
                  // Each output value is looked up by its query name; a failed lookup leaves that
                  // parameter's value unchanged.
                  outputParameter.Value = adoRes.GetOutputValue(outputParameter.GetQueryName(), -99);
                } catch (Exception) {
                }
              }
            }
          }
        }

        delegate int NonQueryEventHandler(CommandBehavior behavior);
        delegate EmailDataReader ReaderQueryEventHandler(CommandBehavior behavior);
    }
}
