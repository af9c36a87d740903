using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using EvdeFen.Sql;

namespace rxo180C {
  /// <summary>
  /// The engine connection of ExcelConnection (created by EvdeFen.Sql.DbConnection): the
  /// connection properties, open state, statements, schema tables, and the Excel operations
  /// (CuH) it runs for table listings, column listings, queries and changes.
  /// </summary>
  public class ul : App.Markup.ExcelDataConnection {
    private readonly EvdeFen.Sql.DbConnection owner;
    /// <summary>
    /// Property names match case-insensitively: "excelfile" and "ExcelFile" are the same property.
    /// </summary>
    private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ColumnInfo[]> columnCache = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);
    private TableInfo[] tableCache;
    private bool open;
    private object logListener;
    private Hashtable lastResult = new Hashtable();
    /// <summary>Whether a statement on this connection has changed the workbook.</summary>
    internal bool Changed;
    /// <summary>The cache store the caching options name (CacheProvider, CacheConnection); open while this connection is.</summary>
    private App.DataProvider.EvdeFen.EvdeFenConnection cacheStore;
    /// <summary>The sync results of the cache store (sys_syncstatus), made on first use.</summary>
    private SyncStatusTable syncStatus;
    /// <summary>The last INSERT (sys_identity).</summary>
    internal App.Markup.LastOperationStatus LastInsert;
    private static int connections;

    /// <summary>
    /// Runs before any instance exists, so the metadata tables have the option builder before the
    /// first connection is used.
    /// </summary>
    static ul() {
      // The metadata tables (015) read the provider's options through their ExcelOperations holder.
      App.Markup.ExcelOperations.OptionBuilder = CuH.q;
    }

    public ul(EvdeFen.Sql.DbConnection owner) {
      this.owner = owner;
    }

    public int AlertLevel { get; set; }

    // ---- properties ----

    /// <summary>The raw value of a property (a Stream for a stream ExcelFile), or null.</summary>
    internal object b(string name) {
      object value;
      return properties.TryGetValue(name, out value) ? value : null;
    }

    public override string GetConnectionProperty(string name) {
      object value = b(name);
      // Non-string values are reported by their type name, so a stream ExcelFile reads as, for
      // example, "FileStream".
      return value == null ? null : value as string ?? value.GetType().Name;
    }

    public override void SetConnectionProperty(string name, string value) { SetPropertyValue(name, value); }

    public void SetPropertyValue(string name, object value) {
      // Any property can change which workbook is read, so both listings are dropped on every set.
      properties[name] = value;
      tableCache = null;
      columnCache.Clear();
    }

    internal override App.Markup.ItemList<string> ListConnectionPropertyNames() { return new App.Markup.ItemList<string>(properties.Keys); }

    internal override DbOptionBuilder GetOptions() { return CuH.q; }

    public override ILogger GetLogger() { return null; }

    /// <summary>Writes a message to the log listener.</summary>
    internal void cx(string message, int level) {
      EvdeFen.Sql.DbConnection listener = logListener as EvdeFen.Sql.DbConnection;
      if (listener != null) listener.OnLog(level, message);
    }

    public void SetLogListener(object listener) { logListener = listener; }
    public void EnableSyncEvents(object connection) { }
    public int GetConnectionTimeout() { int timeout; return int.TryParse(GetConnectionProperty("Timeout"), out timeout) ? timeout : 0; }
    public void SetIsolationLevel(int level) { }
    public void BeginTransaction() { }
    public void CommitTransaction() { }
    public void RollbackTransaction() { }

    /// <summary>Sets a property from "name=value" and returns the value now held.</summary>
    public string Config(ConfigMessage message) {
      string text = message.GetText() ?? "";
      int eq = text.IndexOf('=');
      // Text with no '=' only reads the property.
      if (eq < 0) return GetConnectionProperty(text.Trim());
      SetConnectionProperty(text.Substring(0, eq).Trim(), text.Substring(eq + 1).Trim());
      return GetConnectionProperty(text.Substring(0, eq).Trim());
    }

    public Hashtable GetLastResult() { return lastResult; }

    /// <summary>The cache store (h), the connection string of the set properties (G) and the cache location (qI), for the replication status store.</summary>
    internal IDataAccess h(bool enhanced) { return new StatusStoreAccess(cacheStore); }

    internal string G(bool includeDefaults, bool includeSecrets) {
      System.Text.StringBuilder text = new System.Text.StringBuilder();
      foreach (KeyValuePair<string, object> property in properties) {
        // Skips properties whose names start with "_", such as _userconnection, and non-string
        // values such as a stream ExcelFile.
        if (property.Key.StartsWith("_") || !(property.Value is string)) continue;
        if (text.Length > 0) text.Append(';');
        text.Append(property.Key).Append('=').Append((string)property.Value);
      }
      return text.ToString();
    }

    internal CacheLocation qI() { return new CacheLocation(GetConnectionProperty("CacheLocation")); }

    internal sealed class CacheLocation {
      private readonly string path;
      internal CacheLocation(string path) { this.path = path; }
      /// <summary>
      /// A missing CacheLocation becomes "", and environment variables are expanded, for example
      /// "%TEMP%\cache".
      /// </summary>
      public string r() { return Environment.ExpandEnvironmentVariables(path ?? ""); }
    }

    // ---- open and close ----

    public bool IsOpen() { return open; }

    public void Open() {
      object file = b("ExcelFile");
      // A Stream is accepted as it is; a path must be a non-empty string.
      if (!(file is Stream) && string.IsNullOrEmpty(file as string)) {
        throw CWV.E("ExecuteOperationException", "You must specify an Excel file: Set the ExcelFile property to an .xlsx file.");
      }
      // Set once and kept across Close and Open, so one connection keeps one id ("excel1",
      // "excel2", ...). Interlocked gives concurrent opens distinct numbers. The id keys the query
      // statistics and the connection item of every operation run.
      if (GetConnectionProperty("_userconnection") == null) {
        properties["_userconnection"] = "excel" + System.Threading.Interlocked.Increment(ref connections);
      }
      // The cache store is only opened when both caching properties are set.
      if (!string.IsNullOrEmpty(GetConnectionProperty("CacheProvider")) && !string.IsNullOrEmpty(GetConnectionProperty("CacheConnection"))) {
        cacheStore = new App.DataProvider.EvdeFen.EvdeFenConnection();
        cacheStore.SetConnection(this);
        cacheStore.Connect();
      }
      open = true;
    }

    /// <summary>Closes the connection; a workbook kept open under a handle is closed by the CLOSECONNECTION operation.</summary>
    public void Close() {
      if (!open) return;
      // Only a workbook kept under a handle or given as a stream needs the close operation; the
      // handle is then forgotten so the next Open starts fresh.
      if (GetConnectionProperty("_excelFileHandle") != null || b("ExcelFile") is Stream) {
        Run(Operation("MELMETRO.EXCELADOOPS.CLOSECONNECTION"), new NYt(), null);
        properties.Remove("_excelFileHandle");
      }
      tableCache = null;
      columnCache.Clear();
      Changed = false;
      LastInsert = null;
      App.Markup.QueryStatisticsTable.Forget(GetConnectionProperty("_userconnection"));
      syncStatus = null;
      if (cacheStore != null) {
        cacheStore.Disconnect();
        cacheStore = null;
      }
      open = false;
    }

    /// <summary>
    /// Copies a query's rows into a table of the cache store (created or altered to fit, emptied first on truncate); gives the
    /// rows written. The result goes to the status store: S with the rows written, or F with the error.
    /// </summary>
    internal int Cache(IResultSet rows, SqlTable table, bool truncate, SqlQueryStatement query) {
      // Checked before any row is read, so a missing cache store fails before the query's rows are
      // consumed.
      if (cacheStore == null) throw new Ol("ExcelException", "Caching needs the CacheProvider and CacheConnection properties.");
      string key = SyncStatusTable.Key(table, query);
      // Taken before the copy, so the status records when the run started.
      Oz runTime = new Oz(DateTime.UtcNow);
      int count;
      try {
        count = cacheStore.SynchronizeTable(rows, table, new App.DataProvider.EvdeFen.QueryOptions(0, truncate ? 1 : 0)).RowsAffected;
      } catch (Exception ex) {
        // A failure to record the error is swallowed so that `throw;` rethrows the original
        // exception with its stack.
        try { ((SyncStatusTable)GetReplicationStore()).Store.d(key, null, runTime, "F", ex.Message, 0, null); } catch (Exception) { }
        throw;
      }
      ((SyncStatusTable)GetReplicationStore()).Store.d(key, null, runTime, "S", "", count, null);
      return count;
    }

    internal override object GetReplicationStore() {
      // Built on first use; this stays null while there is no cache store.
      if (syncStatus == null && cacheStore != null) syncStatus = new SyncStatusTable(Me.N(this, new tH { U = GetConnectionProperty("CacheProvider"), d = GetConnectionProperty("CacheConnection") }));
      return syncStatus;
    }

    internal override App.Markup.LastOperationStatus GetLastOperationStatus() { return LastInsert; }

    // ---- statements ----

    /// <summary>A statement for the command text: VO for a query, Rz for anything else.</summary>
    public object CreateStatement(int commandType, string text) {
      SqlParser parser = SqlParser.Parse(text);
      // Only a SELECT becomes a query statement; every other statement goes to Rz.
      if (parser.GetStatement() is SqlSelectStatement) return new VO(this, parser);
      return new Rz(this, parser);
    }

    /// <summary>The data-access chain of this connection.</summary>
    public override IDataAccess GetDataAccess() {
      IDataAccess access = CuH.P(DataAccessOptions.Default);
      access.SetConnection(this);
      return access;
    }

    // ---- operations ----

    /// <summary>A new instance of the operation registered under a name.</summary>
    internal static NO Operation(string name) {
      return (NO)Activator.CreateInstance(CuH.E.w(name));
    }

    /// <summary>Runs an operation on this connection and returns the items it emits.</summary>
    internal List<NYt> Run(NO operation, NYt input, SqlParser query) {
      // Each call gets its own id, so only callers that pass an id explicitly share one across
      // pages.
      return Run(operation, input, query, Guid.NewGuid().ToString("N"));
    }

    /// <summary>Runs an operation under a query id (the pages of one query share it).</summary>
    internal List<NYt> Run(NO operation, NYt input, SqlParser query, string queryId) {
      Dictionary<string, object> objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      objects["connection"] = this;
      if (query != null) objects["query"] = query;
      objects["queryid"] = queryId;
      NuR language = new NuR();
      NYt connectionItem = new NYt();
      connectionItem.fz("connectionobject", GetConnectionProperty("_userconnection"));
      language.Put("_connection", connectionItem);
      Dictionary<string, object> services = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
      services["language.service"] = language;
      services["log"] = new List<string>();
      Collector collector = new Collector();
      NRa context = new NRa(NRa.Defaults(operation, input), objects, services, collector);
      operation.k(context);
      // lastResult is only replaced after k returns; if the operation throws, the previous run's
      // result stays.
      lastResult = new Hashtable();
      lastResult["log"] = services["log"];
      return collector.Items;
    }

    private sealed class Collector : JR {
      internal readonly List<NYt> Items = new List<NYt>();
      public void fn(NYt item) { Items.Add(item); }
    }

    public void TestConnection() {
      Run(Operation("MELMETRO.EXCELADOOPS.TESTCONNECTION"), new NYt(), null);
    }

    // ---- metadata ----

    public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
      // Cached until a property is set, Forget() runs, or the connection closes.
      if (tableCache == null) {
        List<TableInfo> tables = new List<TableInfo>();
        foreach (NYt item in Run(Operation("MELMETRO.EXCELADOOPS.LISTTABLES"), new NYt(), null)) {
          string name = item.et("tablename");
          // Items without a table name are skipped.
          if (!string.IsNullOrEmpty(name)) tables.Add(new TableInfo(GetCatalogName(), GetSchemaName(), name, "TABLE", null, null, false, null));
        }
        tableCache = tables.ToArray();
      }
      if (string.IsNullOrEmpty(tableName)) return tableCache;
      return Array.FindAll(tableCache, t => string.Equals(t.GetTableName(), tableName, StringComparison.OrdinalIgnoreCase));
    }

    public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
      // sys_ tables are answered by the metadata tables and are not cached here.
      if (tableName != null && tableName.StartsWith("sys_", StringComparison.OrdinalIgnoreCase)) {
        return new App.Markup.MetadataDataAccess(this).GetColumns(catalogName, schemaName, tableName);
      }
      ColumnInfo[] columns;
      if (string.IsNullOrEmpty(tableName)) {
        // No table named: the columns of every table.
        List<ColumnInfo> all = new List<ColumnInfo>();
        // With no table named, each table's columns are fetched and cached one by one.
        foreach (TableInfo table in GetTables(catalogName, schemaName, null)) all.AddRange(GetColumns(catalogName, schemaName, table.GetTableName()));
        return all.ToArray();
      }
      if (columnCache.TryGetValue(tableName, out columns)) return columns;
      NYt input = new NYt();
      input.fz("TableName", tableName);
      List<ColumnInfo> list = new List<ColumnInfo>();
      foreach (NYt item in Run(Operation("MELMETRO.EXCELADOOPS.LISTCOLUMNS"), input, null)) {
        string name = item.et("ColumnName");
        string systemType = item.et("SystemDataType");
        Dictionary<string, string> extra = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        extra["internalcolumnname"] = item.et("InternalColumnName");
        extra["systemdatatype"] = systemType;
        // Ordinals start at 0 because list.Count is read before the add. Every column reports a
        // size of 4000.
        list.Add(new ColumnInfo(list.Count, name, GetCatalogName(), GetSchemaName(), tableName, null, name, null, Rl.T(systemType), 4000, 0, 0,
          systemType, false, true, false, true, WY.F(item.et("IsReadOnly"), false), WY.F(item.et("IsKey"), false), false, item.et("Description"), null, extra));
      }
      columns = list.ToArray();
      columnCache[tableName] = columns;
      return columns;
    }

    /// <summary>Forgets the listings after a change to the workbook's sheets.</summary>
    internal void Forget() {
      tableCache = null;
      columnCache.Clear();
    }

    // ---- schema collections ----

    public DataTable GetSchema(string collection, string[] restrictions) {
      // An empty restriction counts as none, and so does a missing one.
      string catalog = Restriction(restrictions, 0), schema = Restriction(restrictions, 1), table = Restriction(restrictions, 2), column = Restriction(restrictions, 3);
      DataTable result;
      // Collection names match case-insensitively; a null name reaches the default case and
      // throws.
      switch ((collection ?? "").ToLowerInvariant()) {
        case "metadatacollections":
          result = Table("MetaDataCollections", "CollectionName", "NumberOfRestrictions", "NumberOfIdentifierParts");
          result.Rows.Add("MetaDataCollections", 0, 0);
          result.Rows.Add("Tables", 3, 3);
          result.Rows.Add("Views", 3, 3);
          result.Rows.Add("Columns", 4, 4);
          result.Rows.Add("Procedures", 3, 3);
          result.Rows.Add("ProcedureParameters", 4, 4);
          return result;
        case "tables":
          result = Table("Tables", "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "TABLE_TYPE", "DESCRIPTION");
          foreach (TableInfo info in GetTables(catalog, schema, table))
            result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType(), info.GetRemark());
          return result;
        case "views":
          return Table("Views", "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "DESCRIPTION");
        case "columns":
          result = Table("Columns", "TABLE_CATALOG", "TABLE_SCHEMA", "TABLE_NAME", "COLUMN_NAME", "ORDINAL_POSITION", "DATA_TYPE", "IS_NULLABLE", "IS_KEY", "IS_READONLY", "DESCRIPTION");
          result.Columns["ORDINAL_POSITION"].DataType = typeof(int);
          result.Columns["DATA_TYPE"].DataType = typeof(Type);
          foreach (TableInfo info in GetTables(catalog, schema, table)) {
            int ordinal = 0;
            foreach (ColumnInfo c in GetColumns(catalog, schema, info.GetTableName())) {
              // The ordinal counts every column before the name filter, so a filtered third column
              // still reports 3.
              ordinal++;
              if (column != null && !string.Equals(column, c.GetColumnName(), StringComparison.OrdinalIgnoreCase)) continue;
              result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), c.GetColumnName(), ordinal, Rl.C(c.GetDataType()),
                c.GetIsNullable() ? "YES" : "NO", c.GetIsKey(), c.GetIsReadonly(), c.GetDescription());
            }
          }
          return result;
        case "procedures":
          return Table("Procedures", "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "ROUTINE_TYPE", "DESCRIPTION");
        case "procedureparameters":
          result = Table("ProcedureParameters", "SPECIFIC_CATALOG", "SPECIFIC_SCHEMA", "SPECIFIC_NAME", "PARAMETER_NAME", "PARAMETER_MODE", "DATA_TYPE");
          result.Columns["DATA_TYPE"].DataType = typeof(Type);
          return result;
        default:
          throw new ArgumentException("The requested collection (" + collection + ") is not defined.");
      }
    }

    private static string Restriction(string[] restrictions, int index) {
      return restrictions != null && index < restrictions.Length && !string.IsNullOrEmpty(restrictions[index]) ? restrictions[index] : null;
    }

    private static DataTable Table(string name, params string[] columns) {
      DataTable table = new DataTable(name);
      // The invariant locale keeps the schema tables independent of the current culture.
      table.Locale = CultureInfo.InvariantCulture;
      foreach (string column in columns) table.Columns.Add(column, typeof(string));
      return table;
    }
  }

  /// <summary>A statement of the engine: j sets the command behaviour, nx runs it, S gives its table, nk closes it.</summary>
  internal class Rz {
    protected readonly ul connection;
    protected readonly SqlParser parser;
    private int behavior;

    internal Rz(ul connection, SqlParser parser) {
      this.connection = connection;
      this.parser = parser;
    }

    public void j(int value) { behavior = value; }

    public SqlTable S() { return parser.GetStatement() == null ? null : parser.GetStatement().GetTable(); }

    public SqlParser GetQuery() { return parser; }

    /// <summary>Runs the statement, kept in the query statistics (sys_querystats) with its rows affected.</summary>
    public IResultSet nx(QueryParameterCollection parameters) {
      // The statistics entry is kept in sys_querystats under the connection's _userconnection id.
      App.Markup.QueryStatisticsEntry entry = App.Markup.QueryStatisticsTable.Start(connection.GetConnectionProperty("_userconnection"), parser.GetOriginal());
      try {
        IResultSet result = Run(parameters);
        // AffectedRows is only set on success, while IsRunning is cleared even when the run
        // throws.
        entry.AffectedRows = result.GetRowsAffected();
        return result;
      } finally {
        entry.IsRunning = false;
      }
    }

    private IResultSet Run(QueryParameterCollection parameters) {
      // A null statement means the text could not be mapped to a supported statement.
      if (parser.GetStatement() == null) {
        throw new Ol("ExcelException", "The statement is not supported: " + parser.GetOriginal());
      }
      SqlCacheStatement cache = parser.GetCache();
      if (cache != null) {
        // CACHE [WITH TRUNCATE] [table] SELECT ...: the query's rows go into the cache store's table.
        IResultSet rows = connection.GetDataAccess().ExecuteQuery(new SQLQuery(SqlParser.Parse(SqlBuilder.CreateBuilder().Build(cache.GetQuery()))), parameters ?? new QueryParameterCollection(), -1);
        // The query is rebuilt and reparsed on its own; the caller gets no rows, only the count
        // that was cached as rows affected.
        return new RowsResult(new ColumnInfo[0], new List<object[]>(), connection.Cache(rows, new SqlTable(cache.GetCacheTable().GetName()), cache.IsTruncate(), cache.GetQuery()));
      }
      IResultSet result = connection.GetDataAccess().ExecuteQuery(new SQLQuery(parser), parameters ?? new QueryParameterCollection(), -1);
      // Only SELECTs on sheets are auto-cached; sys_ tables never are.
      if (parser.GetStatement() is SqlSelectStatement && WY.F(connection.GetConnectionProperty("AutoCache"), false) && !S().GetName().StartsWith("sys_", StringComparison.OrdinalIgnoreCase)) {
        // AutoCache: with CacheQueryResult the rows this query read are cached, else the whole table (sheets only, not the sys_* tables).
        SqlTable table = new SqlTable(S().GetName());
        if (WY.F(connection.GetConnectionProperty("CacheQueryResult"), false)) {
          // The rows are read fully into memory so they can both be cached and returned. The
          // cached copy passes -1 as rows affected, and the caller gets the original count.
          RowsResult rows = RowsResult.Read(result);
          connection.Cache(new RowsResult(rows.Columns, rows.Rows, -1), table, true, parser.GetSelect());
          result = new RowsResult(rows.Columns, rows.Rows, rows.GetRowsAffected());
        } else {
          // A ']' in the name is doubled inside the brackets: "a]b" becomes "[a]]b]". The whole
          // table is read a second time, and the caller's result is returned unchanged.
          SqlParser all = SqlParser.Parse("SELECT * FROM [" + table.GetName().Replace("]", "]]") + "]");
          connection.Cache(connection.GetDataAccess().ExecuteQuery(new SQLQuery(all), new QueryParameterCollection(), -1), table, true, all.GetSelect());
        }
      }
      return result;
    }

    public void nk() { }
  }

  /// <summary>A query statement.</summary>
  internal class VO : Rz {
    internal VO(ul connection, SqlParser parser) : base(connection, parser) { }
  }
}
