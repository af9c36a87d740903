/*
 * Implements an ADO.NET command for the XML provider that holds command text, parameters,
 * connection and transaction, and runs them through a statement obtained from the connection.
 * Before each run the connection is checked and opened if needed. The parameter collection is then
 * turned into a QueryParameterCollection and the result is either wrapped in an XMLDataReader or
 * reduced to a rows-affected count. Parsed SQL is cached per exact command text, in both the
 * CommandText setter and GetSqlParser. One lock-guarded pending flag covers the asynchronous
 * reader and non-query calls, so each Begin must be matched by its End before another Begin of
 * either kind. Output parameter values are copied back when the reader raises its output-fetched
 * event.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.CData.XML;
using System.Drawing.Design;
using System.Threading;
using dvo170p;
using EvdeFen.Sql;

namespace System.Data.CData.XML {
    /// <summary>
    /// Command class exposed both as a DbCommand and through the typed XML-specific members that
    /// hide the base ones.
    /// </summary>
    [Designer("System.Data.CData.XML.XMLCommandDesigner, System.Data.CData.XML.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    public class XMLCommand : Ul, IDbCommand, IDisposable, ICloneable {
        private XMLConnection providerxmlConnection = null;
        /// <summary>
        /// Statement from the most recent execution, replaced on every run; OnDataReaderClosed acts
        /// on whichever statement is current when a reader closes.
        /// </summary>
        private RM _adoStatement = null;
        /// <summary>
        /// Kept so EndExecuteNonQuery can call EndInvoke on the same delegate instance that
        /// BeginExecuteNonQuery started.
        /// </summary>
        private NonQueryEventHandler _nonQueryEvent = null;
        private ReaderQueryEventHandler _readerQueryEvent = null;
        /// <summary>
        /// Parsed SQL cached under the exact command text, so texts differing only in case
        /// each keep their own parse.
        /// </summary>
        private PPf<string, SqlParser> _sqlParsers = new PPf<string, SqlParser>();
        /// <summary>
        /// Guards every read and write of _pendingAsyncRequest.
        /// </summary>
        private object SyncObject = new object();
        /// <summary>
        /// Set by either Begin method and cleared by either End method, so a pending reader call
        /// also blocks a non-query Begin and vice versa.
        /// </summary>
        private bool _pendingAsyncRequest = false;
        
        /// <summary>
        /// Signatures match the private ExecuteNonQuery(CommandBehavior) and the public
        /// ExecuteReader(CommandBehavior), so those methods can be run through BeginInvoke.
        /// </summary>
        delegate int NonQueryEventHandler(CommandBehavior behavior);
        delegate XMLDataReader ReaderQueryEventHandler(CommandBehavior behavior);

        /// <summary>
        /// The getter returns a fixed string and the setter discards its value, so assignments
        /// never change what is read.
        /// </summary>
        [DefaultValue("CData ADO.NET Provider for XML 2017 - www.provider.example")]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutXMLConnectionTypeEditor), typeof(UITypeEditor))]
        [ParenthesizePropertyName(true)]
        public string About {
            get {
                return "CData ADO.NET Provider for XML 2017 [Build 6634]";
            }
            set { }
        }

        #region Constructors

        public XMLCommand()
            : this( null, null) {
        }

        public XMLCommand(string commandText)
            : this( commandText, null) {
        }

        /// <summary>
        /// The new command gets the Clone() of each parameter rather than the source's own
        /// parameter instances.
        /// </summary>
        public XMLCommand(XMLCommand cmd)
            : this( cmd.CommandText, cmd.Connection) {
            this.CommandTimeout = cmd.CommandTimeout;
            this.CommandType = cmd.CommandType;
            this.DesignTimeVisible = cmd.DesignTimeVisible;
            this.Transaction = cmd.Transaction;
            this.UpdatedRowSource = cmd.UpdatedRowSource;
            foreach (XMLParameter p in cmd.Parameters) {
                this.Parameters.Add((XMLParameter)p.Clone());
            }
        }

        public XMLCommand(string commandText, XMLConnection connection)
            : this( commandText, connection, null) {
        }

        /// <summary>
        /// Connection is assigned before CommandText, so UpdateConnection runs before the text is
        /// parsed and cached.
        /// </summary>
        public XMLCommand(string commandText, XMLConnection connection, XMLTransaction transaction) {
            this.Connection = connection;
            this.CommandText = commandText;
            this.Transaction = transaction;
        }

        #endregion

        #region Properties

        XMLTransaction transaction = null;
        XMLParameterCollection parameters = new XMLParameterCollection();
        internal UpdateRowSource updatedRowSource = UpdateRowSource.None;
        bool _designTimeVisible = true;
        string _commandText = "";
        /// <summary>
        /// Default timeout is 60.
        /// </summary>
        int _commandTimeout = 60;
        /// <summary>
        /// Kept as an int because it is passed to the connection as an int when a statement is
        /// created.
        /// </summary>
        int _commandType = (int)CommandType.Text;

        public override string CommandText {
            get {
                return this._commandText;
            }
            set {
                // Unless oU.Pd(value) holds, a text not yet cached is parsed once and stored. If
                // SqlParser.Parse throws, the exception escapes before _commandText is assigned,
                // so the old text stays.
                if (!oU.Pd(value)) {
                    string key = value;
                    if (!this._sqlParsers.ContainsKey(key))
                        this._sqlParsers.D(key, SqlParser.Parse(value));
                }
                this._commandText = value;
            }
        }

        protected override System.Data.Common.DbConnection DbConnection {
            get {
                return this.providerxmlConnection;
            }
            // The cast means assigning a connection of another type through DbCommand throws
            // InvalidCastException; null passes.
            set {
                this.providerxmlConnection = (XMLConnection)value;
                UpdateConnection();
            }
        }

        public XMLConnection Connection {
            get  {
                return this.providerxmlConnection;
            }
            // Both connection setters write the same field and call UpdateConnection.
            set {
                this.providerxmlConnection = value;
                UpdateConnection();
            }
        }

        public override int CommandTimeout {
            get {
                return _commandTimeout;
            }
            set {
                _commandTimeout = value;
            }
        }

        public override System.Data.CommandType CommandType {
            get {
                return (CommandType) _commandType;
            }
            set {
                _commandType = (int)value;
            }
        }

        /// <summary>
        /// The base class sees the same XMLParameterCollection that Parameters returns, so
        /// parameters added either way end up in one list.
        /// </summary>
        protected override System.Data.Common.DbParameterCollection DbParameterCollection {
            get {
                return this.Parameters;
            }
        }


        public XMLParameterCollection Parameters {
            get {
                return parameters;
            }
        }

        [Browsable(false),
        DesignOnly(true),
        DefaultValue(true),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override bool DesignTimeVisible {
            get {
                return _designTimeVisible;
            }
            set {
                _designTimeVisible = value;
            }
        }

        protected override System.Data.Common.DbTransaction DbTransaction {
            get {
                return this.Transaction;
            }
            // A transaction that isn't an XMLTransaction fails the cast here.
            set {
                Transaction = (XMLTransaction) value;
            }
        }
        public XMLTransaction Transaction {
            get {
                return transaction;
            }
            set {
                transaction = value;
            }
        }

        public override UpdateRowSource UpdatedRowSource {
            get {
                return updatedRowSource;
            }
            set {
                updatedRowSource = value;
            }
        }

        #endregion

        #region Methods

        public override void Cancel() {
        }

        protected override DbParameter CreateDbParameter() {
            return new XMLParameter();
        }

        public XMLParameter CreateParameter() {
            return new XMLParameter();
        }

        #endregion

        #region ExecuteMethods

        public override System.Int32 ExecuteNonQuery() {
            return ExecuteNonQuery( CommandBehavior.Default);
        }

        /// <summary>
        /// Returns the first column of the first row, or null when the reader has no rows; the
        /// using block closes the reader in both cases.
        /// </summary>
        public override object ExecuteScalar() {
            // ExecuteReader repeats this check through ExecuteDataReader, so the connection is
            // checked twice on this path.
            VerifyConnectionPresentAndOpen();
            using (DbDataReader r = ExecuteReader()) {
                if (r.Read())
                    return r.GetValue(0);
                return null;
            }
        }

        public IAsyncResult BeginExecuteNonQuery() {
            return BeginExecuteNonQuery( CommandBehavior.Default, null, null);
        }

        public IAsyncResult BeginExecuteNonQuery(AsyncCallback callback, object state) {
            return BeginExecuteNonQuery( CommandBehavior.Default, callback, state);
        }

        /// <summary>
        /// Clears the pending flag before EndInvoke, which blocks until the background run finishes
        /// and rethrows any exception it raised. The IAsyncResult must come from
        /// BeginExecuteNonQuery.
        /// </summary>
        public Int32 EndExecuteNonQuery(IAsyncResult asyncResult) {
            bool lockTaken = false;
            try {
                Monitor.Enter(this.SyncObject, ref lockTaken);
                this._pendingAsyncRequest = false;
            } finally {
                if (lockTaken)
                    Monitor.Exit(this.SyncObject);
            }
            return this._nonQueryEvent.EndInvoke(asyncResult);
        }

        #region Internal methods

		/// <summary>
		/// Every DbCommand.ExecuteReader overload ends here, which routes to ExecuteDataReader.
		/// </summary>
		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
            return this.ExecuteDataReader( behavior);
		}

        private XMLDataReader ExecuteDataReader(CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            try {
                XMLDataReader rdr = null;
                // Only with CommandBehavior.CloseConnection does closing the reader also close the
                // connection; otherwise null is added to Closed, which adds no handler.
                EventHandler handler = (0 != (behavior & CommandBehavior.CloseConnection)) ? new EventHandler(this.OnDataReaderClosed) : null;
                // A new statement is built from the current type and text on each execution, so
                // changing CommandText takes effect on the next run.
                _adoStatement = providerxmlConnection.I(_commandType, _commandText);
                _adoStatement.s(RN.F(behavior));
                // The reader's table alias comes from the statement's n() result when that is
                // non-null, else UE.E.
                string tableAlias = _adoStatement.n() == null ? UE.E : _adoStatement.n().GetAlias();
                // Parameters are converted at execution time, so values set after CommandText
                // still reach the statement.
                rdr = new XMLDataReader(_adoStatement.Ol(this.DeriveParameters()), tableAlias);
                // Hooks output-parameter capture so Output, InputOutput and ReturnValue parameters
                // get their values from this reader's result.
                rdr.L(new EventHandler(this.OnSPOutputResultFetched));
                rdr.Closed += handler;
                rdr.b();
                return rdr;
            } catch (System.Exception ex) {
                throw YEW.M(500, gC.T("Could not execute the specified command: {0}", new object[] { ex.Message}));
            }
        }
        
        /// <summary>
        /// Runs the same statement path as ExecuteDataReader without a reader; the rows-affected
        /// count comes from the result set, or 0 when there is none.
        /// </summary>
        private int ExecuteNonQuery( CommandBehavior behavior) {
            VerifyConnectionPresentAndOpen();
            try {
                _adoStatement = providerxmlConnection.I(_commandType, _commandText);
                _adoStatement.s(RN.F(behavior));
                IResultSet resultSet = _adoStatement.Ol(this.DeriveParameters());
                if (resultSet != null) {
                    return resultSet.GetRowsAffected();
                }
                return 0;
            } catch (System.Exception ex) {
                throw YEW.M(500, gC.T("Could not execute the specified command: {0}", new object[] { ex.Message}));
            }
        }

        /// <summary>
        /// The check and set of the pending flag happen together under the lock, so two threads
        /// can't both start. A second Begin before End throws.
        /// </summary>
        private IAsyncResult BeginExecuteNonQuery(CommandBehavior behavior, AsyncCallback callback, object state) {
            bool lockTaken = false;
            try {
                Monitor.Enter(this.SyncObject, ref lockTaken);
                if (this._pendingAsyncRequest)
                    throw YEW.M(500, gC.T("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
                this._pendingAsyncRequest = true;
            } finally {
                if (lockTaken)
                    Monitor.Exit(this.SyncObject);
            }
            this._nonQueryEvent = new NonQueryEventHandler(this.ExecuteNonQuery);
            return this._nonQueryEvent.BeginInvoke(behavior, callback, state);
        }
        #endregion

        #region Reader methods
        /// <summary>
        /// Executes the command text against the connection.
        /// </summary>
        /// <returns>An XMLDataReader object</returns>
        public new XMLDataReader ExecuteReader() {
            // Closes the reader this command returned last if it is still open, so calling
            // ExecuteReader again leaves at most one reader from these methods open.
            if (r != null && !r.IsClosed)
                r.Close();
            r = base.ExecuteReader();
            // The cast holds because ExecuteDbDataReader always returns an XMLDataReader.
            return (XMLDataReader)r;
        }

        /// <summary>
        /// Executes the command text against the connection.
        /// </summary>
        /// <param name="behavior">The command behavior</param>
        /// <returns></returns>
        public new XMLDataReader ExecuteReader(CommandBehavior behavior) {
            if (r != null && !r.IsClosed)
                r.Close();
            r = base.ExecuteReader(behavior);
            return (XMLDataReader)r;
        }

        public IAsyncResult BeginExecuteReader( CommandBehavior behavior) {
            return BeginExecuteReader( null, null, behavior);
        }

        public IAsyncResult BeginExecuteReader() {
            return BeginExecuteReader( null, null, CommandBehavior.Default);
        }

        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state) {
            return BeginExecuteReader( callback, state, CommandBehavior.Default);
        }

        /// <summary>
        /// Follows the same lock-and-flag pattern as BeginExecuteNonQuery and shares its flag.
        /// </summary>
        public IAsyncResult BeginExecuteReader(AsyncCallback callback, object state, CommandBehavior behavior) {
            bool lockTaken = false;
            try {
                Monitor.Enter(this.SyncObject, ref lockTaken);
                if (this._pendingAsyncRequest)
                    throw YEW.M(500, gC.T("The command execution cannot proceed due to a pending asynchronous operation already in progress.", new object[] { "" }));
                this._pendingAsyncRequest = true;
            } finally {
                if (lockTaken)
                    Monitor.Exit(this.SyncObject);
            }
            // Binds to the public ExecuteReader(CommandBehavior), so an async run also closes the
            // previous open reader first.
            this._readerQueryEvent = new ReaderQueryEventHandler(this.ExecuteReader);
            return this._readerQueryEvent.BeginInvoke(behavior, callback, state);
        }

        /// <summary>
        /// Clears the shared flag, then EndInvoke waits for the reader and rethrows any exception
        /// from the background run.
        /// </summary>
        public XMLDataReader EndExecuteReder(IAsyncResult asyncResult) {
            bool lockTaken = false;
            try {
                Monitor.Enter(this.SyncObject, ref lockTaken);
                this._pendingAsyncRequest = false;
            } finally {
                if (lockTaken)
                    Monitor.Exit(this.SyncObject);
            }
            return this._readerQueryEvent.EndInvoke(asyncResult);
        }
        #endregion

        public override void Prepare() {

        }

        #endregion

        public void BuildParameters() {
        }

        /// <summary>
        /// Shares _sqlParsers with the CommandText setter, so a text already parsed there is not
        /// parsed again. Unlike the setter, it doesn't check oU.Pd first.
        /// </summary>
        internal override SqlParser GetSqlParser(string commandText) {
            // Lookups use the exact text as key; a miss parses and caches the text before
            // returning it.
            string key = commandText;
            if (this._sqlParsers.ContainsKey(key))
                return this._sqlParsers.R(key);
            this._sqlParsers.D(key, SqlParser.Parse(commandText));
            return this._sqlParsers.R(key);
        }

        /// <summary>
        /// Replaces the parameter collection with one parameter per row of the schema that the
        /// connection returns for the command text.
        /// </summary>
        internal void FillDeriveParameters() {
            var cmd_text = this.CommandText;
            if (string.IsNullOrEmpty(cmd_text)) {
                throw YEW.M(500, gC.T("{0} property has not been initialized", new object[] {"CommandText"}));
            }
            try {
                // Clearing happens before the schema call, so if GetSchema fails the collection is
                // left empty rather than unchanged.
                parameters.Clear();
                DataTable schema = this.Connection.GetSchema(Uj.y, new string[] { cmd_text });
                foreach (DataRow row in schema.Rows) {
                    string fname = (row["PARAMETER_NAME"] as string);
                    DbType dataType = RN.j(row["DATA_TYPE"] as Type);
                    XMLParameter p = new XMLParameter(fname, dataType);
                    string fmode = (row["PARAMETER_MODE"] as string);
                    ParameterDirection direction = ParameterDirection.Input;                    
                    // PARAMETER_MODE is compared case-insensitively, so "inout" gives InputOutput,
                    // "OUT" gives Output, and a null or any other mode stays Input.
                    if (fmode != null) {
                        StringComparison ic = StringComparison.InvariantCultureIgnoreCase;
                        if (fmode.Equals("OUT", ic)) {
                            direction = ParameterDirection.Output;
                        } else if (fmode.Equals("INOUT", ic)) {
                            direction = ParameterDirection.InputOutput;
                        }
                    }
                    p.Direction = direction;
                    parameters.Add(p);
                }
            } catch (System.Exception ex) {
                // Every failure inside the loop, including a null Connection, is passed through
                // YEW.c before it is rethrown.
                throw YEW.c(ex);
            }
        }

        /// <summary>
        /// Builds one QueryParameter per parameter, in collection order. Direction codes are Input
        /// 0, Output 1, InputOutput 2, and 1 for any other direction, ReturnValue included.
        /// </summary>
        internal override QueryParameterCollection DeriveParameters() {
            QueryParameterCollection qpc = new QueryParameterCollection();
            foreach (XMLParameter p in this.Parameters) {
                int direction = 1;
                switch (p.Direction) {
                    case ParameterDirection.Input:
                        direction = 0;
                        break;
                    case ParameterDirection.InputOutput:
                        direction = 2;
                        break;
                    case ParameterDirection.Output:
                        direction = 1;
                        break;
                    default:
                        direction = 1;
                        break;
                }
                object qpValue = p.Value;
                if (p.Value is DateTime) {
                    qpValue = new IX((DateTime)p.Value);
                } else if (p.Value is TimeSpan) {
                    TimeSpan ts = (TimeSpan)p.Value;
                    // A TimeSpan goes in as its tick count; for example, 1.5 seconds becomes
                    // IX(15000000).
                    qpValue = new IX(ts.Ticks);
                } else if (p.Value == DBNull.Value) {
                    // DBNull becomes null, which keeps pType at 13 whatever the parameter's
                    // DbType.
                    qpValue = null;
                }

                int pType = 13;
                if (qpValue != null) {
                    // With DbType.Object the type is derived from the converted value, so for
                    // DateTime and TimeSpan RN.j sees the IX wrapper's type and not the original.
                    pType = (int)((p.DbType == DbType.Object) ? RN.j(qpValue.GetType()) : p.DbType);
                }
                QueryParameter qp = new QueryParameter(p.M(), pType, direction, qpValue);
                // Every parameter receives the configured preferred date formats, or an empty
                // array when none are configured.
                qp.SetPreferredDateFormats(YQd.i.GetConfigAsStringArray(DbOptions.PreferredDateFormats, new string[0]));
                qpc.Add(qp);
            }
            return qpc;
        }

        #region ICloneable Members

        /// <summary>
        /// Cloning goes through the copy constructor, so the clone gets cloned parameters and the
        /// same connection and transaction.
        /// </summary>
        object ICloneable.Clone() {
            return new XMLCommand(this);
        }

        #endregion

        private void UpdateConnection() {
            vg conn = null;
            if (this.providerxmlConnection != null) {
                conn = this.providerxmlConnection.Q;
            }
        }

        /// <summary>
        /// Runs before every execution. A null connection throws YEW.I(240), and a connection that
        /// isn't open is opened here and left open. CheckLicense runs on each call.
        /// </summary>
        private void VerifyConnectionPresentAndOpen() {
            if (this.Connection == null)
                throw YEW.I(240);
            if (this.Connection.State != ConnectionState.Open) {
                this.Connection.Open();
            }
            this.Connection.CheckLicense();
        }

        /// <summary>
        /// Attached only for CloseConnection readers; it calls OK() on the current statement, then
        /// closes the connection.
        /// </summary>
        private void OnDataReaderClosed(object sender, EventArgs e) {
            if (this._adoStatement != null)
                this._adoStatement.OK();
            if (this.Connection != null)
                this.Connection.Close();
        }

        /// <summary>
        /// Capture Out and InOut and RetVal Parameters
        /// </summary>
        /// <param name="sender">SPResult</param>
        /// <param name="e"></param>
        private void OnSPOutputResultFetched(object sender, EventArgs e) {
            // The sender must be an ISPResultSet, or the cast throws.
            ISPResultSet SPResult = (ISPResultSet)sender;
            if (this.parameters != null) {
                foreach (XMLParameter parameter in this.parameters) {
                    if ((parameter.Direction == ParameterDirection.Output) || (parameter.Direction == ParameterDirection.InputOutput) || (parameter.Direction == ParameterDirection.ReturnValue)) {
                        try {
                            // A failed lookup skips only that parameter and leaves its earlier
                            // Value as it was; Input parameters are never overwritten.
                            parameter.Value = SPResult.GetOutputValue(parameter.M(), -99);
                        } catch (System.Exception) {
                            continue;
                        }
                    }
                }
            }
        }
    }
}
