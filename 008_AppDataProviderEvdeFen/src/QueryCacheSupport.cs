using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// What a provider connection hands the query cache and the query-engine hooks: its properties, the head of its
    /// data-access chain (the source the cache copies from) and the factory of its result sets.
    /// </summary>
    internal class ConnectionContext : IDataConnection {
        private IDataConnection connection;
        private IDataAccess source;
        private ResultSetFactory factory;
        /// <summary>The columns of the last result read from the cache (set by SchemaCollector).</summary>
        internal ColumnInfo[] ResultColumns;

        public ConnectionContext(IDataConnection connection, IDataAccess source, ResultSetFactory factory) {
            this.connection = connection;
            this.source = source;
            this.factory = factory;
        }

        /// <summary>The head of the data-access chain.</summary>
        public IDataAccess z() { return source; }

        public ResultSetFactory xd() { return factory; }

        /// <summary>The functions the source runs itself (their results cannot come from a copy).</summary>
        public ResultSetFactory xk() { return factory; }

        /// <summary>The evaluation of what the source can run (the head of the chain, when it evaluates).</summary>
        public IQueryEvaluation xy() { return source as IQueryEvaluation; }

        /// <summary>A flag property (its default when not set).</summary>
        public bool C(string name, bool defaultValue) { return StringUtil.parseBoolean(GetConnectionProperty(name), defaultValue); }

        public void DV(string message, int level) {
            // Without a logger the message is dropped.
            ILogger logger = GetLogger();
            if (logger != null) {
                logger.Log(level, "Batch", message);
            }
        }

        /// <summary>Rolls back the source's transaction.</summary>
        public void i() { source.RollbackTransaction(); }

        /// <summary>Commits the source's transaction.</summary>
        public void W() { source.CommitTransaction(); }

        public string GetConnectionProperty(string name) { return connection.GetConnectionProperty(name); }
        public void SetConnectionProperty(string name, string value) { connection.SetConnectionProperty(name, value); }
        public string GetCatalogName() { return connection.GetCatalogName(); }
        public string GetSchemaName() { return connection.GetSchemaName(); }
        public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return connection.GetTables(catalogName, schemaName, tableName); }
        public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return connection.GetViews(catalogName, schemaName, tableName); }
        public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return connection.GetColumns(catalogName, schemaName, tableName); }
        public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return connection.GetProcedures(catalogName, schemaName, procedureName); }
        public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return connection.GetProcedureParameters(catalogName, schemaName, procedureName); }
        public void RegisterFunction(IFunction function) { connection.RegisterFunction(function); }
        public IFunction ResolveFunction(string name) { return connection.ResolveFunction(name); }
        public IFunctionResolver GetFunctionResolver() { return connection.GetFunctionResolver(); }
        public ILogger GetLogger() { return connection.GetLogger(); }
    }

    /// <summary>A query for the query cache: the statement, the connection context, its parameters and reader behaviour.</summary>
    internal class QueryRequest {
        private SqlParser query;
        private ConnectionContext context;
        private QueryParameterCollection parameters;
        private CommandBehavior behavior;

        public QueryRequest(SqlParser query, ConnectionContext context, QueryParameterCollection parameters, CommandBehavior behavior) {
            this.query = query;
            this.context = context;
            // A null collection becomes an empty one, so GetCommandParameters never returns null.
            this.parameters = parameters ?? new QueryParameterCollection();
            this.behavior = behavior;
        }

        public SqlParser GetQuery() { return query; }

        public ConnectionContext e() { return context; }

        public QueryParameterCollection GetCommandParameters() { return parameters; }

        public CommandBehavior GetBehavior() { return behavior; }
    }

    /// <summary>
    /// A record: a row read from the cache (its values by position), or an output item of a script operation (its
    /// attributes by name, set one by one or from a row through a column map).
    /// </summary>
    internal class AKw {
        internal object[] values;
        internal KeyValueMap<string, string> attributes = new KeyValueMap<string, string>();
        private bool mapped;
        private ColumnProperties columnMap;

        public AKw() { }

        public AKw(object[] values) { this.values = values; }

        /// <summary>The names of the attributes matching a pattern ("*" for all, "map:*" for a prefix).</summary>
        public string[] If(string pattern) {
            // A trailing '*' is removed and the rest is matched as a prefix, ignoring case. "*"
            // leaves an empty prefix and so matches every name.
            string prefix = pattern.EndsWith("*") ? pattern.Substring(0, pattern.Length - 1) : pattern;
            List<string> names = new List<string>();
            foreach (string name in attributes.Keys) {
                if (pattern.EndsWith("*") ? name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) : StringUtil.lu(name, pattern)) {
                    names.Add(name);
                }
            }
            return names.ToArray();
        }

        /// <summary>Whether rows are given through a column map.</summary>
        public void AH(bool value) { mapped = value; }

        /// <summary>The column map: attribute name to the row slot holding its value.</summary>
        public void AD(ColumnProperties map) { columnMap = map; }

        /// <summary>Sets the attributes from a row through the column map (slots left empty are left out).</summary>
        public void An(RowBuffer row) {
            // Clearing first keeps the previous row's values from surviving into this one.
            attributes.Clear();
            // AD must have been called first; a null map throws here.
            foreach (DictionaryEntry entry in columnMap) {
                int slot = (int)entry.Value;
                // When AH has set false, nothing is copied and the attributes stay empty. Slots
                // past the row's end, or holding null, are skipped.
                if (mapped && slot < row.Count && row[slot] != null) {
                    attributes.put((string)entry.Key, Convert.ToString(row[slot]));
                }
            }
        }
    }

    /// <summary>The inputs and outputs of a script operation run by the host.</summary>
    internal interface IQueryContext {
        /// <summary>The input item (its attributes are the inputs).</summary>
        AKw Ic();
        /// <summary>Sets the index-th value of a multi-valued output attribute.</summary>
        void DY(string name, string value, int index);
        /// <summary>An input value (an object such as the connection or the parsed query).</summary>
        object Ic(string name);
        /// <summary>An input as text.</summary>
        string II(string name);
        /// <summary>The output item being filled.</summary>
        AKw IE();
        /// <summary>Sets an attribute of the output item.</summary>
        void lk(string name, string value);
        /// <summary>Pushes the output item and starts the next.</summary>
        void Ib();
    }

    /// <summary>A script operation (rsb:info): its description and its run.</summary>
    internal interface IExcelCommand {
        string Describe();
        void Execute(IQueryContext inputs);
    }

    /// <summary>What the sheet operations share: the version check, the settings of the inputs, sheets, columns.</summary>
    internal abstract class ExcelCommandBase {
        /// <summary>Whether the workbook version asked for is read (the .xlsx format: AUTO or 2007).</summary>
        public static bool y(IQueryContext inputs) {
            string version = inputs.II("version");
            // A missing or empty version counts as the .xlsx format.
            return StringUtil.isEmpty(version) || StringUtil.lu(version, "AUTO") || StringUtil.lu(version, "2007");
        }

        /// <summary>The settings the inputs give.</summary>
        public static ExcelSettings C(IQueryContext inputs) {
            ExcelSettings settings = new ExcelSettings();
            // "file" is read twice: as an object, in case it is a stream, and as text, in case it
            // is a path.
            settings.dataSource = inputs.Ic("file");
            settings.fileName = inputs.II("file");
            settings.sheetName = inputs.II("sheet");
            // An absent header input means the first row is a header.
            settings.HasHeader = StringUtil.parseBoolean(inputs.II("header"), true);
            settings.headerNames = inputs.II("headernames");
            settings.dimension = inputs.II("Dimension");
            settings.version = inputs.II("version");
            return settings;
        }

        /// <summary>A sheet of the workbook (an unknown sheet is an error).</summary>
        public static uwM T(uwL workbook, string sheet) {
            // A negative id marks an unknown sheet.
            if (workbook.workbook.GetSheetIdByName(sheet) < 0) {
                throw ExcelMessages.CreateException("QueryException", "Sheet is invalid: {0}", sheet);
            }
            return new uwM(workbook, sheet);
        }

        /// <summary>The row id of a sheet row (its row number).</summary>
        public static int T(int row) { return row; }

        /// <summary>The columns to output: the sheet's, named by the "headernames" input where it gives names.</summary>
        public static ItemList<SheetColumn> d(IQueryContext inputs, SheetColumn[] columns) {
            // Names apply by position, and the passed columns are changed in place. "Id,Name" over
            // three columns renames the first two and leaves the third alone.
            string[] names = StringUtil.li(inputs.II("headernames"), ",");
            ItemList<SheetColumn> result = new ItemList<SheetColumn>();
            for (int i = 0; i < columns.Length; i++) {
                if (i < names.Length) {
                    columns[i].Q = names[i];
                }
                result.Add(columns[i]);
            }
            return result;
        }

        /// <summary>
        /// For each column, the attribute its rich text (RTF) goes to: the column itself when it is listed in rtfcolumns,
        /// the target of a "column=attribute" pair in rtfmappingcolumns, else null.
        /// </summary>
        public static string[] L(string[] columnNames, string rtfColumns, string rtfMappingColumns) {
            string[] result = new string[columnNames.Length];
            string[] listed = StringUtil.li(rtfColumns, ";");
            string[] mapped = StringUtil.li(rtfMappingColumns, ";");
            for (int i = 0; i < columnNames.Length; i++) {
                // A column listed in rtfcolumns maps to itself.
                if (Array.Exists(listed, c => StringUtil.lu(c, columnNames[i]))) {
                    result[i] = columnNames[i];
                }
                // A matching pair overrides the rtfcolumns entry, and a later pair overrides an
                // earlier one. "Notes=NotesRtf" sends Notes to NotesRtf.
                foreach (string pair in mapped) {
                    // eq > 0 skips pairs with no '=' or with an empty column name.
                    int eq = pair.IndexOf('=');
                    if (eq > 0 && StringUtil.lu(pair.Substring(0, eq).Trim(), columnNames[i])) {
                        result[i] = pair.Substring(eq + 1).Trim();
                    }
                }
            }
            return result;
        }
    }

    /// <summary>The value providers of the script operations, by user connection.</summary>
    internal static class dbb {
        private static readonly ProviderRegistry registry = new ProviderRegistry();

        public static ValueProvider d(string key, IQueryContext context) { return registry.GetProvider(key, context); }
    }

    /// <summary>
    /// Makes the result sets of a connection: runs a CACHE statement by copying the source's rows into a cache table
    /// (d, X), reads cache rows (W), and tells the default expiry (C) and the source's own functions.
    /// </summary>
    internal class ResultSetFactory {
        private int expirySeconds;
        private string[] serverSideFunctions;
        private IDataAccess source;

        public ResultSetFactory(IDataAccess source, int expirySeconds, string[] serverSideFunctions) {
            this.source = source;
            this.expirySeconds = expirySeconds;
            // A null list becomes an empty array, so GetServerSideFunctions never returns null.
            this.serverSideFunctions = serverSideFunctions ?? new string[0];
        }

        /// <summary>The default age of a copy, in seconds (-1: no expiry).</summary>
        public int C() { return expirySeconds; }

        public string[] GetServerSideFunctions() { return serverSideFunctions; }

        /// <summary>Runs the CACHE statement's query at the source and writes its rows into the cache table.</summary>
        public IResultSet d(object owner, DatabaseConnection cache, SqlCacheStatement statement, QueryParameterCollection parameters) {
            // The statement's query is rebuilt as text and parsed again before it is run at the
            // source.
            SqlParser query = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement.GetQuery()));
            IResultSet rows = source.ExecuteQuery(new SQLQuery(query, 1), parameters ?? new QueryParameterCollection(), -1);
            ColumnInfo[] columns = rows.GetMetadata();
            string table = Quote(statement.GetCacheTable().GetName());
            StringBuilder create = new StringBuilder();
            StringBuilder insert = new StringBuilder();
            for (int n = 0; n < columns.Length; n++) {
                // Cache columns take the result's aliases and declare no types.
                create.Append(n > 0 ? ", " : "").Append(Quote(columns[n].GetColumnAlias()));
                // The values are positional parameters, so three columns give "@p0, @p1, @p2".
                insert.Append(n > 0 ? ", " : "").Append("@p").Append(n);
            }
            // An existing cache table is kept as it is. Without truncation, new rows are appended
            // after the old ones.
            cache.C("CREATE TABLE IF NOT EXISTS " + table + " (" + create + ")", null);
            if (statement.IsTruncate()) {
                cache.C("DELETE FROM " + table, null);
            }
            int count = 0;
            // All inserts run in one transaction. If anything throws before Commit, disposing the
            // transaction rolls every insert back.
            using (DbTransaction transaction = cache.GetConnection().BeginTransaction())
            using (DbCommand command = cache.GetConnection().CreateCommand()) {
                // The command joins the transaction explicitly, because it is created separately
                // from the transaction.
                command.Transaction = transaction;
                command.CommandText = "INSERT INTO " + table + " VALUES (" + insert + ")";
                for (int n = 0; n < columns.Length; n++) {
                    DbParameter parameter = command.CreateParameter();
                    parameter.ParameterName = "@p" + n;
                    command.Parameters.Add(parameter);
                }
                while (rows.Next()) {
                    for (int n = 0; n < columns.Length; n++) {
                        // A null value is passed as DBNull.Value, which is how ADO.NET parameters
                        // carry SQL NULL.
                        command.Parameters[n].Value = rows.GetValue(n) ?? DBNull.Value;
                    }
                    // count adds up the rows each insert reports.
                    count += command.ExecuteNonQuery();
                }
                transaction.Commit();
            }
            rows.Close();
            // No rows come back from the copy, only the number written.
            return new RowsResultSet(columns, new List<object[]>(), count);
        }

        /// <summary>The same copy, for a statement cached exactly as the request gives it.</summary>
        public IResultSet X(object owner, DatabaseConnection cache, SqlCacheStatement statement, QueryParameterCollection parameters) {
            return d(owner, cache, statement, parameters);
        }

        /// <summary>Reads every row of a cache reader.</summary>
        public static ItemList<AKw> W(IDataReader reader, ConnectionContext context) {
            ItemList<AKw> rows = new ItemList<AKw>();
            while (reader.Read()) {
                object[] values = new object[reader.FieldCount];
                reader.GetValues(values);
                for (int n = 0; n < values.Length; n++) {
                    // DBNull is turned into null, so readers of AKw.values test only for null.
                    if (values[n] is DBNull) {
                        values[n] = null;
                    }
                }
                rows.Add(new AKw(values));
            }
            return rows;
        }

        private static string Quote(string name) {
            // A ']' inside the name is doubled, so "a]b" becomes "[a]]b]".
            return "[" + name.Replace("]", "]]") + "]";
        }
    }

    /// <summary>Attaches the columns of a cache reader to the context, then closes the reader.</summary>
    internal class SchemaCollector : ISqlQueryVisitor {
        private ConnectionContext context;
        private IDataReader reader;
        private string tableName;

        public SchemaCollector(ConnectionContext context, IDataReader reader, string tableName) {
            this.context = context;
            this.reader = reader;
            this.tableName = tableName;
        }

        public void Visit(SqlStatement statement) {
            ColumnInfo[] columns = new ColumnInfo[reader.FieldCount];
            for (int n = 0; n < columns.Length; n++) {
                Type type = reader.GetFieldType(n);
                // Only int and long map to Int64 and only double maps to Double. Dates, booleans
                // and everything else become String.
                int dataType = type == typeof(long) || type == typeof(int) ? (int)DbType.Int64 : type == typeof(double) ? (int)DbType.Double : (int)DbType.String;
                columns[n] = new ColumnInfo(n, reader.GetName(n), null, null, tableName, null, reader.GetName(n), null, dataType, 0, 0, 0,
                    TypeNameResolver.o(dataType), false, false, false, true, true, false, false, null, null, null);
            }
            // CachedResultSet reads ResultColumns, so this must run before that object is built.
            context.ResultColumns = columns;
            reader.Close();
        }

        public void Visit(SqlColumn column) {
        }
    }

    /// <summary>The rows of a query answered from the cache.</summary>
    internal class CachedResultSet : RowsResultSet {
        /// <summary>
        /// The columns come from context.ResultColumns and the rows from each record's values. The
        /// affected count is -1.
        /// </summary>
        public CachedResultSet(ItemList<AKw> rows, SqlStatement statement, ConnectionContext context, QueryRequest request)
            : base(context.ResultColumns, rows.ConvertAll(r => r.values), -1) {
        }
    }

    /// <summary>The query cache's own database connection, opened through the dialect of its driver name.</summary>
    internal class DatabaseConnection {
        internal ConnectionContext bbg;
        private string providerName;
        private string connectionString;
        private IDataConnection owner;
        private DbConnection connection;

        public DatabaseConnection(string providerName, string connectionString) {
            this.providerName = providerName;
            this.connectionString = connectionString;
        }

        public void SetConnection(IDataConnection owner) { this.owner = owner; }

        /// <summary>Opens the connection when it is not open.</summary>
        public void v() {
            // The connection opens once, and later calls reuse it.
            if (connection == null) {
                connection = DataProvider2.Create(providerName).OpenConnection(connectionString);
                connection.Open();
            }
        }

        /// <summary>Ends a use of the connection; it stays open, since an in-memory cache lives only while it is.</summary>
        public void X() {
        }

        /// <summary>Closes the connection.</summary>
        public void p() {
            if (connection != null) {
                connection.Close();
                connection = null;
            }
        }

        public DbConnection GetConnection() { return connection; }

        public IDataReader Q(string sql, CommandBehavior behavior, QueryParameterCollection parameters) {
            // CloseConnection is stripped, so closing the reader leaves the cache connection open.
            return Command(sql, parameters).ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
        }

        public int C(string sql, QueryParameterCollection parameters) {
            using (DbCommand command = Command(sql, parameters)) {
                return command.ExecuteNonQuery();
            }
        }

        private DbCommand Command(string sql, QueryParameterCollection parameters) {
            // The connection exists only after v() has run; before that, connection is null here.
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            if (parameters != null) {
                foreach (QueryParameter parameter in parameters) {
                    DbParameter p = command.CreateParameter();
                    // Names get the '@' prefix that the SQL text uses for its parameters.
                    p.ParameterName = "@" + parameter.GetName();
                    // A null value is sent as DBNull.Value.
                    p.Value = parameter.GetOriginalValue() ?? DBNull.Value;
                    command.Parameters.Add(p);
                }
            }
            return command;
        }
    }
}
