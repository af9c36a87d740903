using System;
using EvdeFen.Sql;

namespace dcp170D {
    
    
    /// <summary>
    /// This type implements the <see cref="EvdeFen.Sql.IDataConnection" /> interface on top of an MDB database file
    /// in order to satisfy API calls dispatched from the EvdeFen.Sql framework layer.
    /// </summary>
    /// 
    /// <remarks>Calls that concern the connection itself are passed through to an optional underlying connection.</remarks>
    internal class GXE : IDataConnection, GXN {
        /// <summary>
        /// The optional connection that provides connectivity to the underlying data source.
        /// </summary>
        private IDataConnection innerConnection;
        
        private GXl tableReader;
        
        /// <summary>
        /// The message of the last failure to open the database file.
        /// </summary>
        private string lastFailure;
        
        private Gk logger;
        
        private TB valueFormat;
        
        /// <summary>
        /// The synthesized id>value mapping of connection properties.
        /// </summary>
        private NGN<string, string> properties = new NGN<string, string>();
        
        private GNN database = null;
        
        /// <summary>
        /// The table-to-column-metadata mapping.
        /// </summary>
        /// 
        /// <remarks>This mapping caches the result of <see cref="GetColumns(string, string, string)" /> invocations.</remarks>
        private NGN<string, ColumnInfo[]> columnCache = new NGN<string, ColumnInfo[]>();
        
        
        /// <summary>
        /// Constructs an instance of <see cref="GXE" />.
        /// </summary>
        /// 
        /// <param name="connection">The optional connection that provides connectivity to the underlying data source.</param>
        /// <param name="reader">Reads the metadata of tables and views.</param>
        /// 
        /// <remarks>The specified connection may be <B>null</B>. In that event, no connection properties will be made available.</remarks>
        public GXE(IDataConnection connection, GXl reader) : 
                base() {
            // Store both collaborators before the init calls, because InitFormat, InitLogger and
            // CacheConnectionProperties all read innerConnection or properties.
            this.innerConnection = connection;
            this.tableReader = reader;
            // The order matters. InitLogger runs while properties is still empty, so its lookups
            // fall through to the inner connection. CacheConnectionProperties comes last and
            // throws "Data source is unknown" if the inner connection supplies no DATASOURCE. With
            // a null connection, the constructor completes and properties stays empty.
            InitFormat(connection);
            this.InitLogger();
            this.CacheConnectionProperties();
        }
        
        private void InitFormat(IDataConnection connection) {
            // The format is set only once. Later calls keep the first value.
            if ((this.valueFormat != null)) {
                return;
            }
            // An AX connection supplies its own format, so the culture and the two flags below are
            // left as it set them.
            if ((connection is AX)) {
                this.valueFormat = ((AX)(connection)).VH();
                return;
            }
            System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
            this.valueFormat = TB.k.L();
            this.valueFormat.B(false);
            this.valueFormat.yG(culture);
            // Both flags fall back to false when the property is missing, unparsable or
            // unreadable. This includes a null connection, whose call throws and is caught below.
            this.valueFormat.H(GetBooleanProperty(connection, "replaceinvaliddateswithnull"));
            this.valueFormat.v(GetBooleanProperty(connection, "convertdatetimetogmt"));
        }
        
        private static bool GetBooleanProperty(IDataConnection connection, string name) {
            try {
                // A value Xz.NV cannot interpret yields the false default passed here.
                return Xz.NV(connection.GetConnectionProperty(name), false);
            }
            catch (System.Exception) {
                // Any failure while reading the property counts as false, so format setup never
                // aborts construction.
                return false;
            }
        }
        
        private static bool NamesEqual(string first, string second) {
            // Two nulls match. A null never matches a non-null. Only two non-null names reach
            // NHk.X.
            return (((first == null) 
                        && (second == null)) 
                        || ((first != null) 
                        && ((second != null) 
                        && NHk.X(first, second))));
        }
        
        /// <summary>
        /// Caches the connection property values of <see cref="GXE.innerConnection" />.
        /// </summary>
        private void CacheConnectionProperties() {
            if ((this.innerConnection != null)) {
                // Of all the inner properties, only DATASOURCE is copied. It is stored under the
                // upper-case key so that GetConnectionProperty, which upper-cases its argument,
                // finds it.
                NNI<string> names = ((AX)this.innerConnection).ListConnectionPropertyNames();
                using (NHH<string> enumerator = names.A()) {
                    for (; enumerator.MoveNext(); ) {
                        string name = enumerator.Current;
                        string value = this.innerConnection.GetConnectionProperty(name);
                        if (NamesEqual(name, "DATASOURCE")) {
                            this.properties.H("DATASOURCE", value);
                        }
                    }
                }
                // Called only for its check: it throws if no DATASOURCE was found, which rejects
                // the connection during construction.
                this.GetDataSource();
            }
        }
        
        private string GetDataSource() {
            // A DATASOURCE entry whose value is null is treated the same as a missing one.
            string dataSource = (this.properties.ContainsKey("DATASOURCE") 
                        ? this.properties.T("DATASOURCE")
                        : null);
            if ((dataSource == null)) {
                throw new System.Exception("Data source is unknown");
            }
            return dataSource;
        }
        
        /// <summary>
        /// Returns the database manager for the underlying MDB file.
        /// </summary>
        /// 
        /// <param name="reset">If <B>true</B> and the open database manager reports so, the manager is released and the last failure is thrown.</param>
        /// 
        /// <returns>The <see cref="GNN" /> that represents the database file against which to operate.</returns>
        /// 
        /// <remarks>The method either returns or throws an exception.</remarks>
        internal GNN A(bool reset) {
            try {
                // Release and throw only when the caller asks for reset and the open manager's
                // am() reports true. The thrown System.Exception is not a GNB, so the catch below
                // does not retry it and it reaches the caller.
                if ((reset && database != null && database.am())) {
                    q();
                    throw new System.Exception(lastFailure);
                }
                // The first attempt reuses any open manager as is.
                return OpenDatabase(false);
            }
            catch (GNB e) {
                // The message is kept so that a later A(true) can rethrow it once am() reports
                // true.
                lastFailure = e.Message;
                // A single retry with reopen set. A failure here is not caught again and
                // propagates.
                return OpenDatabase(true);
            }
        }
        
        /// <summary>
        /// Caches <see cref="GXE.logger" /> in accordance with the value of connection property "LOGFILE".
        /// </summary>
        private void InitLogger() {
            if ((this.logger == null)) {
                // These lookups run before CacheConnectionProperties, so they read only the inner
                // connection. The names need not be upper case, because they are forwarded
                // unchanged.
                string logFile = this.GetConnectionProperty("Logfile");
                string verbosity = this.GetConnectionProperty("Verbosity");
                string maxLogFileSize = this.GetConnectionProperty("maxlogfilesize");
                // Verbosity must be an integer string when present. Int32.Parse throws on
                // non-numeric text, which fails construction. Without it, no logger is created.
                if ((verbosity != null)) {
                    this.logger = Gk.g(logFile, System.Int32.Parse(verbosity), maxLogFileSize);
                }
            }
        }
        
        /// <summary>
        /// Causes the specified message to be recorded in the protocol log.
        /// </summary>
        /// 
        /// <param name="level">The effective log level to use for output.</param>
        /// <param name="message">The text to record in the protocol log.</param>
        /// 
        /// <remarks>The message might not be recorded, because logging is not enabled.</remarks>
        public void Nh(int level, string message) {
            // Logging is skipped once no logger was created.
            if ((this.logger != null)) {
                string text = "Connection [{0}]: {1}";
                // Each entry is prefixed with the "_userconnection" property so that lines from
                // several connections can be told apart. For example, the value "u1" and the
                // message "File format: X" give "Connection [u1]: File format: X".
                text = String.Format(text, this.GetConnectionProperty("_userconnection"), message);
                this.logger.T(level, text);
            }
        }
        
        /// <summary>
        /// Returns the database manager for the underlying MDB file.
        /// </summary>
        /// 
        /// <param name="reopen">If <B>true</B>, an open database manager is released first unless it reports so.</param>
        /// 
        /// <returns>The <see cref="GNN" /> that represents the database file against which to operate.</returns>
        /// 
        /// <remarks>The method either returns or throws an exception.</remarks>
        private GNN OpenDatabase(bool reopen) {
            // On reopen, the current manager is freed only if am() reports false. When it reports
            // true, the existing manager is kept and returned.
            if (((database != null) 
                        && (reopen && !database.am()))) {
                q();
            }
            if ((database == null)) {
                // Executes only after the release above or when nothing is open. The reopen flag
                // is also passed on to GNG.T.
                database = GNG.T(this, new NHG(this.GetDataSource()), reopen);
                if ((logger != null)) {
                    // Log the file format once per newly opened manager, at level 2.
                    string format = database.xu().ToString();
                    this.Nh(2, ("File format: " + format));
                }
            }
            // GNG.T may return null. That case is reported as a missing file, naming the data
            // source.
            if ((database == null)) {
                throw new System.Exception("Database file does not exist: " + this.GetDataSource());
            }
            return database;
        }
        
        /// <summary>
        /// Causes the cached database manager to be freed.
        /// </summary>
        internal void q() {
            // aF is called before the field is cleared, so the next OpenDatabase creates a fresh
            // manager.
            if ((database != null)) {
                database.aF();
            }
            database = null;
        }
        
        /// <summary>
        /// Retrieves the connection catalog for the current connection.
        /// </summary>
        /// 
        /// <returns>Always <B>null</B>.</returns>
        public string GetCatalogName() {
            string catalog = null;
            return catalog;
        }
        
        /// <summary>
        /// Retrieves the connection schema for the current connection.
        /// </summary>
        /// 
        /// <returns>Always <B>null</B>.</returns>
        public string GetSchemaName() {
            string schema = null;
            return schema;
        }
        
        /// <summary>
        /// Retrieves the names of the connection properties.
        /// </summary>
        /// 
        /// <returns>The connection property names.</returns>
        /// 
        /// <remarks>This method is a combination of a passthrough and a fallback. That is, if a connection
        /// does not exist, the names of the locally cached properties are returned.</remarks>
        public NNI<string> ListConnectionPropertyNames() {
            // Without an inner connection, only locally cached names are listed. With one, the
            // inner list is returned as is and the local cache is not merged in.
            NNI<string> names = ((this.innerConnection == null) 
                        ? ((NNI<string>)(this.properties.P()))
                        : (((AX)this.innerConnection).ListConnectionPropertyNames()));
            return names;
        }
        
        /// <summary>
        /// Retrieves the value of the specified connection property.
        /// </summary>
        /// 
        /// <returns>The value of the <paramref name="name" /> connection property.</returns>
        /// 
        /// <param name="name">The name of the connection property.</param>
        /// 
        /// <remarks>Locally cached values take precedence over those of the underlying connection. If no value
        /// is found for the <paramref name="name" /> connection property, <B>null</B> is returned.</remarks>
        public string GetConnectionProperty(string name) {
            string value;
            if (((name == null) 
                        || (name.Length == 0))) {
                return null;
            }
            // Local keys are upper case, so the local lookup ignores the caller's casing. The
            // inner connection receives the original name.
            string key = name.ToUpper();
            value = (this.properties.ContainsKey(key) 
                        ? this.properties.T(key)
                        : ((this.innerConnection == null) ? null : this.innerConnection.GetConnectionProperty(name)));
            return value;
        }
        
        /// <summary>
        /// Sets the value of the specified connection property.
        /// </summary>
        /// 
        /// <param name="name">The name of the connection property.</param>
        /// <param name="value">The value of the connection property.</param>
        /// 
        /// <remarks>This method is a passthrough. That is, it merely invokes a like-named method on the
        /// underlying data connection, if one exists.</remarks>
        public void SetConnectionProperty(string name, string value) {
            // Without an inner connection the value is dropped, and the local cache is never
            // updated here either.
            if ((this.innerConnection != null)) {
                this.innerConnection.SetConnectionProperty(name, value);
            }
        }
        
        /// <summary>
        /// Retrieves the metadata of the tables defined in the underlying MDB database file.
        /// 
        /// <p>If the file defines views, a pseudo-table for them is added.</p>
        /// </summary>
        /// 
        /// <returns>An array of metadata of tables.</returns>
        /// 
        /// <param name="catalog">The catalog at which to inspect for tables.</param>
        /// <param name="schema">The schema at which to inspect for tables.</param>
        /// 
        /// <remarks>No request is dispatched to any underlying data connection.</remarks>
        public TableInfo[] GetTables(string catalog, string schema) {
            // Opening goes through A(false), so a GNB failure gets one reopen attempt before this
            // call fails.
            GNN db = this.A(false);
            NNI<TableInfo> tables = new NNI<TableInfo>();
            System.Collections.Generic.IEnumerator<string> names = db.aS().GetEnumerator();
            try {
                for (; names.MoveNext(); ) {
                    string tableName = names.Current;
                    // The file format string is placed in the description slot of each table.
                    tables.Add(new TableInfo("EvdeFen", "Access", tableName, "TABLE", null, db.xu().ToString(), false, null));
                }
            }
            finally {
                if ((names != null)) {
                    // The enumerator is disposed even when building a TableInfo throws.
                    names.Dispose();
                }
            }
            // GetViews opens its own reader over the same manager. The pseudo-table is appended
            // only when at least one view exists, so an empty or null result adds nothing.
            TableInfo[] views = this.GetViews(catalog, schema);
            if (((views != null) 
                        && (views.Length > 0))) {
                // A single entry, "mdbDefinedViews", stands for all views. It is the only row
                // whose boolean argument is true.
                tables.Add(new TableInfo("EvdeFen", "Access", "mdbDefinedViews", "TABLE", null, "pseudo-table", true, null));
            }
            TableInfo[] result = tables.X();
            return result;
        }
        
        /// <summary>
        /// Retrieves the metadata of the views defined in the underlying MDB database file.
        /// </summary>
        /// 
        /// <returns>An array of metadata of views.</returns>
        /// 
        /// <param name="catalog">The catalog at which to inspect for views.</param>
        /// <param name="schema">The schema at which to inspect for views.</param>
        /// 
        /// <remarks>No request is dispatched to any underlying data connection. The specified catalog
        /// and schema are ignored.</remarks>
        public TableInfo[] GetViews(string catalog, string schema) {
            NNI<string[]> columns;
            IResultSet results = null;
            GNN db = this.A(false);
            try {
                columns = new NNI<string[]>();
                {
                    // The "*", "*" pair requests every column. It is the same pattern that
                    // GetColumns uses.
                    string[] column = new string[2];
                    column[0] = "*";
                    column[1] = "*";
                    columns.Add(column);
                }
                NNI<TableInfo> views = new NNI<TableInfo>();
                results = new GXo(db, columns);
                for (; results.Next(); ) {
                    string viewName = ((string)(results.GetValue(GXo.H)));
                    string description = ((string)(results.GetValue(GXo.R)));
                    views.Add(new TableInfo("EvdeFen", "Access", viewName, "VIEW", "Query", description, false, null));
                }
                TableInfo[] result = views.X();
                return result;
            }
            finally {
                if ((results != null)) {
                    // The result set is closed whether or not iteration throws.
                    results.Close();
                }
            }
        }
        
        /// <summary>
        /// Retrieves the metadata of the columns defined within the specified catalog, schema, and table.
        /// 
        /// <p>The given table might be a table or view.</p>
        /// </summary>
        /// 
        /// <returns>An array of metadata of columns.</returns>
        /// 
        /// <param name="catalog">The catalog at which to inspect for columns.</param>
        /// <param name="schema">The schema at which to inspect for columns.</param>
        /// <param name="table">The table or view at which to inspect for columns.</param>
        /// 
        /// <remarks>The result is cached per table name.</remarks>
        public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
            NNI<string[]> columns;
            IResultSet results;
            ColumnInfo[] metadata;
            // table must be non-null, because ToUpper throws on null. The cache key ignores
            // catalog and schema, so the same table name under another schema returns the first
            // cached result.
            string key = table.ToUpper();
            // Cache entries are never removed by this class. Later changes to the file are not
            // seen for tables already queried.
            if (this.columnCache.ContainsKey(key)) {
                return this.columnCache.T(key);
            }
            columns = new NNI<string[]>();
            {
                string[] column = new string[2];
                column[0] = "*";
                column[1] = "*";
                columns.Add(column);
            }
            // Only the metadata is used from this result set.
            results = this.tableReader.k(catalog, schema, table, columns);
            try {
                metadata = results.GetMetadata();
            }
            finally {
                results.Close();
            }
            // A failure in k or GetMetadata propagates before this line, so nothing is cached for
            // that table.
            this.columnCache.H(key, metadata);
            return metadata;
        }
        
        /// <summary>
        /// Retrieves the metadata of the procedures defined within the specified catalog and schema.
        /// </summary>
        /// 
        /// <returns>Always <B>null</B>.</returns>
        /// 
        /// <param name="catalog">The catalog at which to inspect for procedures.</param>
        /// <param name="schema">The schema at which to inspect for procedures.</param>
        public SpInfo[] GetProcedures(string catalog, string schema) {
            SpInfo[] procedures = null;
            return procedures;
        }
        
        // Three-argument forms of the interface: the name mask is left to the caller.
        public TableInfo[] GetTables(string catalog, string schema, string table) { return GetTables(catalog, schema); }
        public TableInfo[] GetViews(string catalog, string schema, string table) { return GetViews(catalog, schema); }
        public SpInfo[] GetProcedures(string catalog, string schema, string procedure) { return GetProcedures(catalog, schema); }
        
        /// <summary>
        /// Retrieves the metadata of the parameters defined for the designated procedure within the specified catalog and schema.
        /// </summary>
        /// 
        /// <returns>Always <B>null</B>.</returns>
        /// 
        /// <param name="catalog">The catalog at which to inspect for procedures.</param>
        /// <param name="schema">The schema at which to inspect for procedures.</param>
        /// <param name="procedure">The name of the procedure.</param>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure) {
            SpParameterInfo[] parameters = null;
            return parameters;
        }
        
        /// <summary>
        /// Registers the specified function with this connection.
        /// </summary>
        /// 
        /// <param name="function">The function to register with this connection.</param>
        /// 
        /// <remarks>This method is a passthrough. That is, it merely invokes a like-named method on the
        /// underlying data connection, if one exists.</remarks>
        public void RegisterFunction(IFunction function) {
            if ((this.innerConnection != null)) {
                this.innerConnection.RegisterFunction(function);
            }
        }
        
        /// <summary>
        /// Resolves the specified function name against this connection.
        /// </summary>
        /// 
        /// <returns>The resulting function.</returns>
        /// 
        /// <param name="name">The name of the function to resolve.</param>
        /// 
        /// <remarks>This method is a passthrough. That is, it merely invokes a like-named method on the
        /// underlying data connection, if one exists. If no underlying data connection exists, this
        /// implementation immediately returns <B>null</B>.</remarks>
        public IFunction ResolveFunction(string name) {
            IFunction function;
            function = ((this.innerConnection == null) 
                        ? null
                        : this.innerConnection.ResolveFunction(name));
            return function;
        }
        
        /// <summary>
        /// Retrieves the function resolver for this connection.
        /// </summary>
        /// 
        /// <returns>The resulting function resolver.</returns>
        /// 
        /// <remarks>This method is a passthrough. That is, it merely invokes a like-named method on the
        /// underlying data connection, if one exists. If no underlying data connection exists, this
        /// implementation immediately returns <B>null</B>.</remarks>
        public IFunctionResolver GetFunctionResolver() {
            IFunctionResolver resolver;
            resolver = ((this.innerConnection == null) 
                        ? null
                        : this.innerConnection.GetFunctionResolver());
            return resolver;
        }
        
        /// <summary>
        /// Retrieves the logger that will be used.
        /// </summary>
        /// 
        /// <returns>Always <B>null</B>.</returns>
        public ILogger GetLogger() {
            ILogger result = null;
            return result;
        }
        
        /// <summary>
        /// Returns the optional underlying connection.
        /// </summary>
        public IDataConnection U() {
            // May be null, as the constructor allows.
            IDataConnection connection = this.innerConnection;
            return connection;
        }
        
        /// <summary>
        /// Returns the format fixed during construction, which may come from an AX connection.
        /// </summary>
        public TB Y() {
            TB format = this.valueFormat;
            return format;
        }
    }
}
