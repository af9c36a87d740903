using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;
using StatementType = EvdeFen.Sql.StatementType;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// The cache store reached through an ADO.NET connection: metadata from the driver's schema
    /// collections, statements built in the store's dialect, rows written with INSERT commands.
    /// Its callers know its members under two sets of names (SchemaProvider the readable ones,
    /// EvdeFenConnection and SqliteConnection the short ones); both name the same state.
    /// </summary>
    internal abstract class BaseProvider : IDataAccess {
        internal const int LOG_ERROR = 1;
        internal const int LOG_INFO = 2;
        internal const int LOG_TRACE = 3;
        /// <summary>
        /// Short names with the same values as LOG_ERROR, LOG_INFO and LOG_TRACE.
        /// </summary>
        internal const int P = LOG_ERROR;
        internal const int ako = LOG_INFO;
        internal const int akp = LOG_TRACE;

        protected internal DbConnection adoDbConnection;
        protected internal IDataConnection adoDbConnectionFactory;
        protected internal DataProvider2 dialect;
        protected internal RebuildOptions rebuildOptions;
        protected internal bool connected;
        protected internal DbOption dataTypeOption;
        protected internal bool storesGMTDateTime;
        protected internal ExecutionOptions k;
        private DbTransaction transaction;
        private bool autoCommit = true;
        private int isolationLevel;

        /// <summary>
        /// Each short property reads and writes the field named beside it, so setting either name
        /// changes both.
        /// </summary>
        protected internal DbConnection aky { get { return adoDbConnection; } set { adoDbConnection = value; } }
        protected internal IDataConnection akr { get { return adoDbConnectionFactory; } set { adoDbConnectionFactory = value; } }
        protected internal DataProvider2 akx { get { return dialect; } set { dialect = value; } }
        protected internal RebuildOptions akw { get { return rebuildOptions; } set { rebuildOptions = value; } }
        protected internal bool akt { get { return connected; } set { connected = value; } }
        protected internal DbOption akq { get { return dataTypeOption; } set { dataTypeOption = value; } }
        protected internal bool aks { get { return storesGMTDateTime; } set { storesGMTDateTime = value; } }

        #region Connection

        public void SetConnection(IDataConnection connection) {
            adoDbConnectionFactory = connection;
        }

        /// <summary>
        /// Opens the store named by the dialect the provider configures, with the connection string it builds
        /// from the "cacheconnection" (or "connectionstring") property.
        /// </summary>
        public virtual void Connect() {
            // An open connection is kept as is; changed properties only take effect after
            // Disconnect.
            if (adoDbConnection != null) {
                return;
            }
            if (adoDbConnectionFactory == null) {
                throw createException("IDataConnection must be set.");
            }
            KeyValueMap<string, string> props = new KeyValueMap<string, string>();
            // cacheconnection wins; connectionstring is read only when cacheconnection is empty.
            string text = getConnectionProperty("cacheconnection");
            if (StringUtil.isEmpty(text)) {
                text = getConnectionProperty("connectionstring");
            }
            DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
            // A missing string parses as empty; a malformed one makes the builder throw.
            parsed.ConnectionString = text ?? "";
            foreach (string key in parsed.Keys) {
                // Keys are stored without spaces and in lower case, so "Data Source" becomes
                // "datasource".
                props.put(key.Replace(" ", "").ToLower(), Convert.ToString(parsed[key]));
            }
            dialect = ConfigureProvider(getConnectionProperty("cacheprovider"), null, props);
            string connectionString = GetConnectionOption(props);
            // When the provider builds no connection string, the text as given is opened.
            adoDbConnection = dialect.OpenConnection(connectionString ?? text);
            adoDbConnection.Open();
            // The time zone command needs the open connection and runs before connected is set; if
            // it throws, adoDbConnection stays set with connected false, so Connect returns at
            // once until Disconnect is called.
            changePrvSessionTimeZone();
            connected = true;
            rebuildOptions = dialect.GetRebuildOptions();
            // GetDbOption keeps the first option it built, so one made before Connect, with no
            // dialect, is kept here.
            dataTypeOption = GetDbOption();
            // This flag drives date conversion for every store, while the session switch above
            // applies only to PostgreSQL.
            storesGMTDateTime = StringUtil.parseBoolean(getConnectionProperty("storegmtdatetime"), false);
        }

        public virtual void Disconnect() {
            if (adoDbConnection != null) {
                adoDbConnection.Close();
                adoDbConnection = null;
            }
            // connected is cleared even when no connection was open.
            connected = false;
        }

        public virtual void TestConnection() {
            // Opens the connection and leaves it open.
            Connect();
        }

        public IDataAccess GetNext() {
            // The cache store ends the chain.
            return null;
        }

        public virtual DbOption GetDbOption() {
            if (dataTypeOption == null) {
                dataTypeOption = new DbOption(new DbOptionBuilder());
                // With no dialect yet, transactions are reported as supported.
                dataTypeOption.SupportTransaction = dialect == null || dialect.SupportsTransactions();
            }
            return dataTypeOption;
        }

        protected internal DbConnection B() {
            checkConnected();
            return adoDbConnection;
        }

        protected internal DataProvider2 getDialect() {
            return dialect;
        }

        protected internal RebuildOptions ns() {
            return dialect.GetRebuildOptions();
        }

        protected internal ExecutionOptions nH() {
            // Without k, a fresh default is returned on each call and is not stored.
            return k ?? new ExecutionOptions();
        }

        protected internal void checkConnected() {
            // Both are needed: the flag is set only at the end of Connect, and Disconnect clears
            // the reference.
            if (!connected || adoDbConnection == null) {
                throw createException("The connection is not open.");
            }
        }

        protected internal void o() {
            checkConnected();
        }

        protected internal string getConnectionProperty(string name) {
            return adoDbConnectionFactory == null ? null : adoDbConnectionFactory.GetConnectionProperty(name);
        }

        protected internal Exception createException(string message) {
            return new ExcelException(GetProviderName(), message);
        }

        protected internal Exception i(string message) {
            return createException(message);
        }

        /// <summary>
        /// With "storegmtdatetime" set, the session of a store that has one is switched to UTC, so the
        /// values written are GMT as the property says.
        /// </summary>
        protected internal void changePrvSessionTimeZone() {
            // Runs only for a PostgresProvider dialect.
            if (!StringUtil.parseBoolean(getConnectionProperty("storegmtdatetime"), false) || !(dialect is PostgresProvider)) {
                return;
            }
            using (DbCommand command = adoDbConnection.CreateCommand()) {
                command.CommandText = "SET TIME ZONE 'UTC'";
                command.ExecuteNonQuery();
            }
        }

        protected internal void K() {
            changePrvSessionTimeZone();
        }

        #endregion

        #region Logging

        protected internal void log(int level, string format, string[] args) {
            // Without a factory or a logger, the message is dropped.
            ILogger logger = adoDbConnectionFactory == null ? null : adoDbConnectionFactory.GetLogger();
            if (logger != null) {
                logger.Log(level, GetProviderName(), format, args);
            }
        }

        protected internal void d(int level, string format, string[] args) {
            log(level, format, args);
        }

        /// <summary>
        /// The message comes before the level here, the reverse of log.
        /// </summary>
        protected internal void J(string message, int level) {
            log(level, message, null);
        }

        #endregion

        #region Virtuals known under two names

        protected internal abstract string GetProviderName();

        /// <summary>
        /// Connect calls this name; the base passes on to CreateConnectionFactory, so overriding
        /// either works, but overriding this one bypasses the other.
        /// </summary>
        protected internal virtual DataProvider2 ConfigureProvider(string providerName, string versionKey, KeyValueMap<string, string> props) {
            return CreateConnectionFactory(providerName, versionKey, props);
        }

        protected internal virtual DataProvider2 CreateConnectionFactory(string providerName, string versionKey, KeyValueMap<string, string> props) {
            // The store is chosen by providerName alone.
            return DataProvider2.Create(providerName);
        }

        protected internal virtual SchemaOptions GetSchemaOptions() {
            return GetConnectionFactoryOptions();
        }

        protected internal virtual SchemaOptions GetConnectionFactoryOptions() {
            return null;
        }

        protected internal virtual string GetConnectionOption(KeyValueMap<string, string> props) {
            return BuildConnectionString(props);
        }

        protected internal virtual string BuildConnectionString(KeyValueMap<string, string> props) {
            // Null makes Connect open the connection text as given.
            return null;
        }

        protected internal virtual object ConvertValue(object value, int dataType, int size) {
            return ConvertParameterValue(value, dataType, size);
        }

        protected internal virtual object ConvertParameterValue(object value, int dataType, int size) {
            // Only a WrappedValue is unwrapped; other values pass through whatever the type and
            // size.
            return value is WrappedValue ? z((WrappedValue)value, storesGMTDateTime) : value;
        }

        #endregion

        #region Metadata

        public virtual string[] GetCatalogs() {
            checkConnected();
            // The one catalog is the connection's current Database.
            return new string[] { adoDbConnection.Database };
        }

        public virtual SchemaInfo[] GetSchemas(string catalogName) {
            checkConnected();
            return new SchemaInfo[0];
        }

        public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
            return Filter(GetTables(catalogName, schemaName, true), tableName);
        }

        public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) {
            return Filter(GetTables(catalogName, schemaName, false), tableName);
        }

        /// <summary>Tables (or views) from the driver's "Tables"/"Views" schema collection.</summary>
        protected internal virtual TableInfo[] GetTables(string catalogName, string schemaName, bool tables) {
            checkConnected();
            DataTable table;
            try {
                table = adoDbConnection.GetSchema(tables ? "Tables" : "Views");
            } catch (Exception) {
                return new TableInfo[0];
            }
            return x(new SchemaReader(table), catalogName, schemaName, tables);
        }

        /// <summary>The tables of a "Tables"/"Views" schema collection, of the schema given (all when none).</summary>
        protected internal TableInfo[] x(SchemaReader reader, string catalogName, string schemaName, bool tables) {
            List<TableInfo> result = new List<TableInfo>();
            while (reader.u()) {
                string name = reader.B("table_name") ?? reader.B("name");
                string schema = reader.B("table_schema");
                // Rows with no schema are kept whatever schemaName asks for.
                if (!StringUtil.isEmpty(schemaName) && schema != null && !StringUtil.lu(schema, schemaName)) {
                    continue;
                }
                // PostgreSQL's system schemas are left out; the match is exact and case-sensitive.
                if (schema != null && (schema == "pg_catalog" || schema == "information_schema")) {
                    continue;
                }
                result.Add(new TableInfo(reader.e("table_catalog", catalogName), schema, name, tables ? "TABLE" : "VIEW", null, null, false, null));
            }
            return result.ToArray();
        }

        private static TableInfo[] Filter(TableInfo[] tables, string tableName) {
            // No name returns every table.
            if (StringUtil.isEmpty(tableName)) {
                return tables;
            }
            return Array.FindAll(tables, t => StringUtil.lu(t.GetTableName(), tableName));
        }

        /// <summary>
        /// The columns as the store returns them for a query of the table that reads no row.
        /// </summary>
        public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
            checkConnected();
            SqlTable table = new SqlTable(null, schemaName, tableName);
            List<ColumnInfo> columns = new List<ColumnInfo>();
            using (DbCommand command = adoDbConnection.CreateCommand()) {
                // WHERE 1=0 reads no row but still yields the column schema; KeyInfo asks the
                // driver to fill key details such as IsKey.
                command.CommandText = "SELECT * FROM " + buildTableName(table) + " WHERE 1=0";
                // On providers such as SqlClient, a command on a connection with a pending
                // transaction has to carry that transaction.
                command.Transaction = transaction;
                using (IDataReader reader = command.ExecuteReader(CommandBehavior.KeyInfo)) {
                    DataTable schema = reader.GetSchemaTable();
                    for (int n = 0; schema != null && n < schema.Rows.Count; n++) {
                        columns.Add(BuildColumnInfoFromSchema(reader, schema, n, table));
                    }
                }
            }
            return columns.ToArray();
        }

        public virtual IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) {
            checkConnected();
            return new IndexInfo[0];
        }

        public virtual SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) {
            checkConnected();
            return new SpInfo[0];
        }

        public virtual SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) {
            checkConnected();
            return new SpParameterInfo[0];
        }

        protected internal virtual string GetCatalogName(SchemaReader schemaReader) {
            return schemaReader.B("table_catalog");
        }

        protected internal virtual string GetSchemaName(SchemaReader schemaReader) {
            return schemaReader.B("table_schema");
        }

        /// <summary>The columns of a schema collection, one ColumnInfo a row.</summary>
        protected internal ColumnInfo[] B(SchemaReader schemaReader, ElementList<string> names, string catalogName, string schemaName, string tableName) {
            ElementList<ColumnInfo> columns = new ElementList<ColumnInfo>();
            while (schemaReader.u()) {
                columns.Add(BuildColumnInfo(schemaReader, names, catalogName, schemaName, tableName));
            }
            schemaReader.K();
            // The result is in ordinal order, whatever order the rows came in.
            columns.Sort((a, b) => a.GetOrdinal().CompareTo(b.GetOrdinal()));
            return columns.ToArray();
        }

        protected internal virtual ColumnInfo BuildColumnInfo(SchemaReader schemaReader, ElementList<string> names, string catalogName, string schemaName, string tableName) {
            string column = schemaReader.B("column_name");
            int type = nZ(schemaReader.B("data_type"));
            return new ColumnInfo(schemaReader.F("ordinal_position"), column, catalogName, schemaName, tableName, null, column, null, type,
                schemaReader.J("character_maximum_length", 0), 0, 0, g(type), false, true, false, true, false, false, false, null, null, null);
        }

        /// <summary>A column from a row of the reader's schema table.</summary>
        protected internal virtual ColumnInfo BuildColumnInfoFromSchema(IDataReader reader, DataTable dt, int id, SqlTable table) {
            DataRow row = dt.Rows[id];
            string name = row["ColumnName"] as string;
            int type = nZ(row["DataType"] as Type);
            // Without an IsKey column, no column is a key; nullability defaults to "not a key"
            // when AllowDBNull is missing or DBNull.
            bool key = dt.Columns.IndexOf("IsKey") > -1 && i(row["IsKey"], false);
            // The ordinal is the schema row index; BaseTableName is used only when no table is
            // given, which ExecuteQuery and GetColumns never do.
            return new ColumnInfo(id, name, null, table == null ? null : table.GetSchema(), table == null ? row["BaseTableName"] as string : table.GetName(), null, name, null, type,
                dt.Columns.IndexOf("ColumnSize") > -1 ? W(row["ColumnSize"], 0) : 0,
                dt.Columns.IndexOf("NumericPrecision") > -1 ? W(row["NumericPrecision"], 0) : 0,
                dt.Columns.IndexOf("NumericScale") > -1 ? W(row["NumericScale"], 0) : 0,
                g(type), false, false, false, dt.Columns.IndexOf("AllowDBNull") > -1 ? i(row["AllowDBNull"], !key) : !key, false, key,
                dt.Columns.IndexOf("IsAutoIncrement") > -1 && i(row["IsAutoIncrement"], false), null, null, null);
        }

        #endregion

        #region Queries

        public IResultSet PrepareQuery(SQLQuery query) {
            // Runs the statement in full with no parameters and no row cap.
            return ExecuteQuery(query, new QueryParameterCollection(), 0);
        }

        /// <summary>Runs the statement in the store's dialect; a SELECT gives its rows, others the count.</summary>
        public virtual IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
            checkConnected();
            SqlParser parser = query.GetQuery();
            // Text that did not parse is sent to the store unchanged.
            string sql = parser.GetStatement() == null ? parser.GetOriginal() : dialect.BuildSql(parser);
            J(sql, LOG_TRACE);
            using (DbCommand command = adoDbConnection.CreateCommand()) {
                command.CommandText = sql;
                command.Transaction = transaction;
                if (parameters != null) {
                    foreach (QueryParameter parameter in parameters) {
                        DbParameter p = command.CreateParameter();
                        // Names get the dialect prefix, "@" by default, so "id" becomes "@id".
                        p.ParameterName = PrefixIdentifier(parameter.GetName());
                        // A null value is sent as DBNull.Value, which ADO.NET takes as SQL NULL.
                        p.Value = ConvertValue(parameter.GetOriginalValue(), parameter.GetDataType(), 0) ?? DBNull.Value;
                        command.Parameters.Add(p);
                    }
                }
                using (IDataReader reader = command.ExecuteReader()) {
                    // A statement with no result columns reports the records affected.
                    if (reader.FieldCount == 0) {
                        return new RowsResultSet(new ColumnInfo[0], new List<object[]>(), reader.RecordsAffected);
                    }
                    DataTable schema = reader.GetSchemaTable();
                    ColumnInfo[] columns = new ColumnInfo[reader.FieldCount];
                    // The table read names the columns' table (none for a statement such as PRAGMA).
                    SqlTable table = (parser.GetSelect() == null ? null : parser.GetSelect().GetTable()) ?? new SqlTable("");
                    for (int n = 0; n < columns.Length; n++) {
                        columns[n] = BuildColumnInfoFromSchema(reader, schema, n, table);
                    }
                    List<object[]> rows = new List<object[]>();
                    // A maxRows of 0 or less reads every row; 100 stops after 100 rows and leaves
                    // the rest unread.
                    while ((maxRows <= 0 || rows.Count < maxRows) && reader.Read()) {
                        object[] row = new object[columns.Length];
                        for (int n = 0; n < row.Length; n++) {
                            // Store nulls come back as null, not DBNull.
                            row[n] = reader.IsDBNull(n) ? null : ReadValue(reader, n, columns[n].GetDataType());
                        }
                        rows.Add(row);
                    }
                    // -1: a row-returning statement reports no affected count.
                    return new RowsResultSet(columns, rows, -1);
                }
            }
        }

        /// <summary>Runs a SQL text.</summary>
        protected internal IResultSet S(string sql, QueryParameterCollection parameters) {
            // Null parameters become an empty collection; there is no row cap.
            return ExecuteQuery(new SQLQuery(new SqlParser(sql, null, StatementType.UNKNOWN), 1), parameters ?? new QueryParameterCollection(), 0);
        }

        /// <summary>The first column of every row.</summary>
        protected internal string[] T(IResultSet resultSet) {
            List<string> values = new List<string>();
            while (resultSet.Next()) {
                values.Add(Convert.ToString(resultSet.GetValue(0)));
            }
            // The result set is closed once read.
            resultSet.Close();
            return values.ToArray();
        }

        /// <summary>Schemas from TABLE_SCHEMA/TABLE_CATALOG rows, of the catalog given (all when none).</summary>
        protected internal SchemaInfo[] y(IResultSet resultSet, string catalogName) {
            MetadataReader metadata = new MetadataReader(resultSet.GetMetadata());
            int schema = metadata.o("TABLE_SCHEMA", null);
            int catalog = metadata.o("TABLE_CATALOG", null);
            List<SchemaInfo> result = new List<SchemaInfo>();
            while (resultSet.Next()) {
                // With no TABLE_CATALOG column, the index is negative and the catalog is null.
                string c = catalog < 0 ? null : Convert.ToString(resultSet.GetValue(catalog));
                if (StringUtil.isEmpty(catalogName) || StringUtil.lu(c, catalogName)) {
                    result.Add(new SchemaInfo(c, Convert.ToString(resultSet.GetValue(schema)), null));
                }
            }
            resultSet.Close();
            return result.ToArray();
        }

        protected internal virtual object ReadValue(IDataReader reader, int ordinal, int dataType) {
            return reader.GetValue(ordinal);
        }

        protected internal virtual string PrefixIdentifier(string identifier) {
            return "@" + identifier;
        }

        protected internal virtual DbType MapDbType(DbType dbType) {
            return dialect == null ? dbType : dialect.MapDbType(dbType);
        }

        protected internal virtual string BuildMaxIdentityQuery(string column, string alias, string catalog, string table) {
            // Column, alias and table go into the text as given, unquoted.
            return "SELECT MAX(" + column + ") AS " + alias + " FROM " + table;
        }

        /// <summary>The table name quoted in the store's dialect (schema.table).</summary>
        protected internal string buildTableName(SqlTable table) {
            RebuildOptions options = dialect.GetRebuildOptions();
            string name = options.QuoteIdentifier(table.GetName());
            // Schema and table are quoted separately; an empty schema leaves the table name on its
            // own.
            return StringUtil.isEmpty(table.GetSchema()) ? name : options.QuoteIdentifier(table.GetSchema()) + "." + name;
        }

        protected internal string sn(SqlTable table) {
            return buildTableName(table);
        }

        #endregion

        #region Writing

        public virtual SqlTable CreateTempTable(SqlTable srcTable, SqlTable tmpTable, bool dropOldIfExists) {
            throw createException("Temp tables are not supported by " + GetProviderName() + ".");
        }

        public virtual void MergeTempTable(SqlTable tmpTable, SqlTable targetTable) {
            throw createException("Merging is not supported by " + GetProviderName() + ".");
        }

        protected internal virtual ISynchronizer CreateSynchronizer() {
            return null;
        }

        /// <summary>Copies the rows of a result into a cache table, with the synchronizer the provider creates.</summary>
        public virtual SyncResult SynchronizeTable(IResultSet resultSet, SqlTable table, QueryOptions options) {
            ISynchronizer synchronizer = CreateSynchronizer();
            if (synchronizer == null) {
                throw createException("Table synchronization is not supported by " + GetProviderName() + ".");
            }
            return synchronizer.SynchronizeTable(resultSet, table, options);
        }

        /// <summary>An INSERT of every column with one parameter a column, and a table of the columns to fill.</summary>
        public virtual DbCommand BuildInsertCommand(SqlTable table, ColumnInfo[] columns, out DataTable dataTable) {
            StringBuilder names = new StringBuilder();
            StringBuilder values = new StringBuilder();
            // B checks that the connection is open; rebuildOptions is set by Connect.
            DbCommand command = B().CreateCommand();
            dataTable = new DataTable();
            for (int n = 0; n < columns.Length; n++) {
                if (n > 0) {
                    names.Append(", ");
                    values.Append(", ");
                }
                names.Append(rebuildOptions.QuoteIdentifier(columns[n].GetColumnAlias()));
                DbParameter parameter = command.CreateParameter();
                // With columns a, b and c, the text is INSERT INTO t (a, b, c) VALUES (@p1, @p2,
                // @p3), with the names quoted in the dialect.
                parameter.ParameterName = PrefixIdentifier("p" + (n + 1));
                // SourceColumn ties each parameter to the DataTable column of the same alias, from
                // which a data adapter fills it.
                parameter.SourceColumn = columns[n].GetColumnAlias();
                values.Append(parameter.ParameterName);
                command.Parameters.Add(parameter);
                dataTable.Columns.Add(new DataColumn(columns[n].GetColumnAlias(), typeof(object)));
            }
            command.CommandText = "INSERT INTO " + buildTableName(table) + " (" + names + ") VALUES (" + values + ")";
            return command;
        }

        /// <summary>An UPDATE of every column of the row the key columns match, one parameter a column; null without keys.</summary>
        public virtual DbCommand BuildUpdateCommand(SqlTable table, ColumnInfo[] columns) {
            StringBuilder sets = new StringBuilder();
            StringBuilder keys = new StringBuilder();
            DbCommand command = B().CreateCommand();
            for (int n = 0; n < columns.Length; n++) {
                // Every column is set, keys included.
                sets.Append(n > 0 ? ", " : "").Append(Assignment(command, columns[n], "p" + (n + 1)));
            }
            for (int n = 0; n < columns.Length; n++) {
                if (columns[n].GetIsKey()) {
                    // Keys get a second parameter named after their position: with key id first
                    // and name second, this gives SET id = @p1, name = @p2 WHERE id = @k1.
                    keys.Append(keys.Length > 0 ? " AND " : "").Append(Assignment(command, columns[n], "k" + (n + 1)));
                }
            }
            // Without a key there is no WHERE to build, so the command is disposed and null is
            // returned; callers must check for null.
            if (keys.Length == 0) {
                command.Dispose();
                return null;
            }
            command.CommandText = "UPDATE " + buildTableName(table) + " SET " + sets + " WHERE " + keys;
            return command;
        }

        /// <summary>"column = parameter", the parameter added to the command and filled from the column's value.</summary>
        private string Assignment(DbCommand command, ColumnInfo column, string name) {
            DbParameter parameter = command.CreateParameter();
            parameter.ParameterName = PrefixIdentifier(name);
            parameter.SourceColumn = column.GetColumnAlias();
            command.Parameters.Add(parameter);
            return rebuildOptions.QuoteIdentifier(column.GetColumnAlias()) + " = " + parameter.ParameterName;
        }

        public virtual void AddRow(DataTable dt, ColumnInfo[] columns, object[] values) {
            object[] converted = new object[values.Length];
            for (int n = 0; n < values.Length; n++) {
                // Values and columns pair by index, so values must not outnumber columns.
                converted[n] = ConvertValue(values[n], columns[n].GetDataType(), columns[n].GetColumnSize());
            }
            dt.Rows.Add(converted);
        }

        #endregion

        #region Transactions

        public bool GetAutoCommit() {
            return autoCommit;
        }

        public void SetAutoCommit(bool value) {
            autoCommit = value;
        }

        public void BeginTransaction() {
            // B checks the connection; a transaction already held is replaced without a commit or
            // rollback.
            transaction = B().BeginTransaction();
        }

        public void CommitTransaction() {
            if (transaction != null) {
                transaction.Commit();
                // Clearing it lets later commands run outside a transaction; with none held, this
                // does nothing.
                transaction = null;
            }
        }

        public void RollbackTransaction() {
            if (transaction != null) {
                transaction.Rollback();
                transaction = null;
            }
        }

        protected internal DbTransaction GetTransaction() {
            return transaction;
        }

        public int GetIsolationLevel() {
            return isolationLevel;
        }

        public void SetIsolationLevel(int value) {
            isolationLevel = value;
        }

        #endregion

        #region Values and types

        /// <summary>A wrapped date value; stores holding GMT get it as universal time.</summary>
        protected internal static object z(WrappedValue value, bool storesGMT) {
            object inner = value.u().AB();
            if (storesGMT && inner is DateTime) {
                // ToUniversalTime treats an Unspecified date as local time.
                return ((DateTime)inner).ToUniversalTime();
            }
            return inner;
        }

        protected internal object convertDateTimeToLocalTime(WrappedValue value, bool storesGMT) {
            return z(value, storesGMT);
        }

        /// <summary>A date read from a store that holds GMT comes back as local time.</summary>
        protected internal static object T(IDataReader reader, int ordinal, bool storesGMT) {
            object value = reader.GetValue(ordinal);
            if (!(value is DateTime) && value is string) {
                // Text dates are parsed with the invariant culture; unparsable text throws
                // FormatException.
                value = DateTime.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
            }
            if (storesGMT && value is DateTime) {
                // The stored value is taken as UTC and turned into local time.
                return DateTime.SpecifyKind((DateTime)value, DateTimeKind.Utc).ToLocalTime();
            }
            return value;
        }

        /// <summary>The type name of a DbType code.</summary>
        protected internal static string g(int dataType) {
            return TypeNameResolver.o(dataType);
        }

        protected internal static bool i(object value, bool defaultValue) {
            // Null or DBNull gives the default; other values go through Convert.ToBoolean, which
            // can throw.
            return value == null || value is DBNull ? defaultValue : Convert.ToBoolean(value);
        }

        protected internal static int W(object value, int defaultValue) {
            return value == null || value is DBNull ? defaultValue : Convert.ToInt32(value);
        }

        /// <summary>The DbType code of a store type name (e.g. "character varying", "INTEGER").</summary>
        protected internal static int Q(string typeName) {
            string name = (typeName ?? "").ToLower();
            // Order matters: "int" is inside "bigint" and "smallint", so those are checked first,
            // and "timestamp" is checked before the "time" prefix. "INTEGER" gives Int32,
            // "character varying" gives String, and "double precision" gives Double.
            if (name.Contains("bigint") || name == "int8") return (int)DbType.Int64;
            if (name.Contains("smallint") || name == "int2") return (int)DbType.Int16;
            if (name.Contains("int")) return (int)DbType.Int32;
            if (name.Contains("bool") || name == "bit") return (int)DbType.Boolean;
            if (name.Contains("timestamp") || name.Contains("datetime")) return (int)DbType.DateTime;
            // Only the exact name "date" is Date; "datetime" is matched above.
            if (name == "date") return (int)DbType.Date;
            if (name.StartsWith("time")) return (int)DbType.Time;
            if (name.Contains("double") || name.Contains("float") || name.Contains("real")) return (int)DbType.Double;
            if (name.Contains("dec") || name.Contains("numeric") || name.Contains("money")) return (int)DbType.Decimal;
            if (name.Contains("uuid") || name.Contains("guid")) return (int)DbType.Guid;
            if (name.Contains("blob") || name.Contains("binary") || name.Contains("bytea")) return (int)DbType.Binary;
            // Any type name not matched above is String.
            return (int)DbType.String;
        }

        protected internal int nZ(string typeName) {
            return Q(typeName);
        }

        /// <summary>The DbType code of a CLR type.</summary>
        protected internal int nZ(Type type) {
            // A null type has TypeCode.Empty and ends as String.
            switch (Type.GetTypeCode(type)) {
                case TypeCode.Boolean: return (int)DbType.Boolean;
                case TypeCode.Byte: return (int)DbType.Byte;
                case TypeCode.Int16: return (int)DbType.Int16;
                case TypeCode.Int32: return (int)DbType.Int32;
                case TypeCode.Int64: return (int)DbType.Int64;
                case TypeCode.Single: return (int)DbType.Single;
                case TypeCode.Double: return (int)DbType.Double;
                case TypeCode.Decimal: return (int)DbType.Decimal;
                case TypeCode.DateTime: return (int)DbType.DateTime;
            }
            if (type == typeof(byte[])) return (int)DbType.Binary;
            if (type == typeof(Guid)) return (int)DbType.Guid;
            if (type == typeof(TimeSpan)) return (int)DbType.Time;
            return (int)DbType.String;
        }

        /// <summary>Whether a column of the type can be searched: "true", except for binary and long text.</summary>
        protected internal string Dn(int dataType, string typeName) {
            // A dataType of -99 is replaced by the code Q gives for typeName.
            int type = dataType == -99 ? Q(typeName) : dataType;
            // Binary columns and the type name "text", in any case, give "false".
            return type == (int)DbType.Binary || (typeName ?? "").ToLower() == "text" ? "false" : "true";
        }

        #endregion
    }
}
