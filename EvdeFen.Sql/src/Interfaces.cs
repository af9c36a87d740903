using System;
using System.Collections.Generic;

namespace EvdeFen.Sql {

  /// <summary>Rows of a query result, read forward (or by position) with typed getters.</summary>
  public interface IResultSet {
    void AddNextPageWatcher(INextPageWatcher watcher);
    bool Previous();
    bool Next();
    bool Absolute(int row);
    void Close();
    ColumnInfo[] GetMetadata();
    object GetValue(int columnIndex);
    object GetValue(int columnIndex, int sqlType);
    int GetColumnCount();
    int GetRowsAffected();
  }

  /// <summary>The result of a stored procedure, with its output parameter values.</summary>
  public interface ISPResultSet : IResultSet {
    object GetOutputValue(string parameterName, int sqlType);
  }

  /// <summary>Told when a paged result set fetches its next page.</summary>
  public interface INextPageWatcher {
  }

  /// <summary>One layer of a provider's data access chain (metadata, queries, transactions).</summary>
  public interface IDataAccess {
    DbOption GetDbOption();
    void SetConnection(IDataConnection connection);
    bool GetAutoCommit();
    void SetAutoCommit(bool autoCommit);
    void BeginTransaction();
    void CommitTransaction();
    void RollbackTransaction();
    int GetIsolationLevel();
    void SetIsolationLevel(int isolationLevel);
    string[] GetCatalogs();
    SchemaInfo[] GetSchemas(string catalogName);
    TableInfo[] GetTables(string catalogName, string schemaName, string tableName);
    TableInfo[] GetViews(string catalogName, string schemaName, string tableName);
    ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName);
    IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName);
    SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName);
    SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName);
    IResultSet PrepareQuery(SQLQuery query);
    IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows);
    void TestConnection();
    void Connect();
    void Disconnect();
    IDataAccess GetNext();
  }

  /// <summary>A node of the data access tree that knows its parent.</summary>
  public interface IDataNode {
    void SetParent(IDataNode parent);
    IDataNode GetParent();
  }

  /// <summary>A statement node that builds the data access chain for a query.</summary>
  public interface IDataStatement : IDataNode {
    IDataAccess CreateDataContextChain(DataAccessOptions options);
    void Normalize(SqlParser parser);
  }

  /// <summary>A provider connection: its properties, metadata and functions.</summary>
  public interface IDataConnection {
    string GetCatalogName();
    string GetSchemaName();
    string GetConnectionProperty(string name);
    void SetConnectionProperty(string name, string value);
    TableInfo[] GetTables(string catalogName, string schemaName, string tableName);
    TableInfo[] GetViews(string catalogName, string schemaName, string tableName);
    ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName);
    SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName);
    SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName);
    void RegisterFunction(IFunction function);
    IFunction ResolveFunction(string name);
    IFunctionResolver GetFunctionResolver();
    ILogger GetLogger();
  }

  /// <summary>Writes the data type name of a column for a provider.</summary>
  public interface IDataTypeExtension {
    string GetDataTypeName(ColumnInfo column);
  }

  /// <summary>A scalar or aggregate SQL function a provider adds.</summary>
  public interface IFunction {
    string GetName();
    int GetReturnDataType();
    bool IsAggregateFunction();
    bool IsServerSideFunction();
  }

  /// <summary>Finds the function a formula column calls.</summary>
  public interface IFunctionResolver {
    bool IsServerSideFunction(string tableName, SqlFormulaColumn column);
    IFunction ResolveFunction(SqlFormulaColumn column);
    IFunction GetRegisteredFunction(string name, int mode);
    void Register(IFunction function);
  }

  /// <summary>Decides which parts of a query the source can run.</summary>
  public interface IQueryEvaluation {
    IQueryEvaluationResult CanExecute(SQLQuery query);
    IDataConnection GetConnection();
    void SetConnection(IDataConnection connection);
  }

  /// <summary>How much of a query the source runs, and the query it runs.</summary>
  public interface IQueryEvaluationResult {
    SQLQuery GetExecutableQuery();
    ResultInfo GetResultInfo();
  }

  /// <summary>How much of a query's result the source returns.</summary>
  public enum ResultInfo {
    None,
    Partial,
    Full
  }

  /// <summary>Log sink of a connection.</summary>
  public interface ILogger {
    void Log(int level, string category, string message);
    void Log(int level, string category, string message, string[] arguments);
  }

  /// <summary>Functions registered for every connection.</summary>
  public static class FunctionRegistry {
    /// <summary>
    /// The registry is shared by all connections, so every access takes the lock. Names compare
    /// ignoring case, so "Upper" and "UPPER" are one entry.
    /// </summary>
    private static readonly Dictionary<string, IFunction> _functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);

    public static void Register(IFunction function) {
      lock (_functions) {
        // Registering a name already held replaces the earlier function rather than throwing. A
        // null name makes the indexer throw ArgumentNullException.
        _functions[function.GetName()] = function;
      }
    }

    /// <summary>
    /// This is the same as Register, so unlike Dictionary.Add a duplicate name replaces the old
    /// entry.
    /// </summary>
    public static void Add(IFunction function) {
      Register(function);
    }

    /// <summary>The registered function of that name, or null.</summary>
    public static IFunction GetFunction(string name) {
      lock (_functions) {
        IFunction function;
        // The null check comes first because TryGetValue throws on a null key.
        return name != null && _functions.TryGetValue(name, out function) ? function : null;
      }
    }
  }

  /// <summary>Which data access chain a statement asks for.</summary>
  public class DataAccessOptions {
    /// <summary>
    /// The three presets differ only in OptionType (0, 1 and 2), and all leave DataAccessType null.
    /// </summary>
    public static readonly DataAccessOptions Default = new DataAccessOptions(0, null);
    public static readonly DataAccessOptions EnhancedQuery = new DataAccessOptions(1, null);
    public static readonly DataAccessOptions CacheQuery = new DataAccessOptions(2, null);

    private readonly int _optionType;
    private readonly Type _dataAccessType;

    /// <summary>
    /// Any optionType is kept as given, and only the presets name 0, 1 and 2.
    /// </summary>
    public DataAccessOptions(int optionType, Type dataAccessType) {
      _optionType = optionType;
      _dataAccessType = dataAccessType;
    }

    public int OptionType {
      get { return _optionType; }
    }

    /// <summary>The data access class the chain should end in, or null.</summary>
    public Type DataAccessType {
      get { return _dataAccessType; }
    }
  }

  /// <summary>A data access layer that hands every call on to the next layer.</summary>
  public class ProxyIDataAccess : IDataAccess {
    /// <summary>
    /// Every method not overridden goes to this layer. When it is null, those calls throw
    /// NullReferenceException.
    /// </summary>
    protected IDataAccess _next;
    protected IDataConnection _connection;

    /// <summary>
    /// With this constructor _connection stays null.
    /// </summary>
    public ProxyIDataAccess(IDataAccess next) {
      _next = next;
    }

    /// <summary>A layer for a connection, in front of <paramref name="next"/> (which may be null).</summary>
    public ProxyIDataAccess(IDataConnection connection, IDataAccess next) {
      _connection = connection;
      _next = next;
    }

    public virtual DbOption GetDbOption() { return _next.GetDbOption(); }
    /// <summary>
    /// This only forwards, and this layer's own _connection is left as it was.
    /// </summary>
    public virtual void SetConnection(IDataConnection connection) { _next.SetConnection(connection); }
    public virtual bool GetAutoCommit() { return _next.GetAutoCommit(); }
    public virtual void SetAutoCommit(bool autoCommit) { _next.SetAutoCommit(autoCommit); }
    public virtual void BeginTransaction() { _next.BeginTransaction(); }
    public virtual void CommitTransaction() { _next.CommitTransaction(); }
    public virtual void RollbackTransaction() { _next.RollbackTransaction(); }
    public virtual int GetIsolationLevel() { return _next.GetIsolationLevel(); }
    public virtual void SetIsolationLevel(int isolationLevel) { _next.SetIsolationLevel(isolationLevel); }
    public virtual string[] GetCatalogs() { return _next.GetCatalogs(); }
    public virtual SchemaInfo[] GetSchemas(string catalogName) { return _next.GetSchemas(catalogName); }
    public virtual TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return _next.GetTables(catalogName, schemaName, tableName); }
    public virtual TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return _next.GetViews(catalogName, schemaName, tableName); }
    public virtual ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return _next.GetColumns(catalogName, schemaName, tableName); }
    public virtual IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return _next.GetIndexes(catalogName, schemaName, tableName); }
    public virtual SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return _next.GetProcedures(catalogName, schemaName, procedureName); }
    public virtual SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return _next.GetProcedureParameters(catalogName, schemaName, procedureName); }
    public virtual IResultSet PrepareQuery(SQLQuery query) { return _next.PrepareQuery(query); }
    public virtual IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) { return _next.ExecuteQuery(query, parameters, maxRows); }
    public virtual void TestConnection() { _next.TestConnection(); }
    public virtual void Connect() { _next.Connect(); }
    public virtual void Disconnect() { _next.Disconnect(); }
    /// <summary>
    /// Returns the next layer itself rather than asking it, so callers can walk the chain to its
    /// end.
    /// </summary>
    public virtual IDataAccess GetNext() { return _next; }
  }

  /// <summary>The shorter call forms some providers use on the interfaces.</summary>
  public static class DataAccessExtensions {

    /// <summary>
    /// Instance methods are picked before extensions, so these bind only when called with fewer
    /// arguments than the interface method. Each one fills in the rest.
    /// </summary>
    public static IResultSet ExecuteQuery(this IDataAccess access, SQLQuery query) {
      // Passes null parameters and -1 as maxRows. The two-argument form uses the same -1.
      return access.ExecuteQuery(query, null, -1);
    }

    public static IResultSet ExecuteQuery(this IDataAccess access, SQLQuery query, QueryParameterCollection parameters) {
      return access.ExecuteQuery(query, parameters, -1);
    }

    public static TableInfo[] GetTables(this IDataAccess access, string catalogName, string schemaName) {
      // The table name is passed as null, as in the views and procedures forms below.
      return access.GetTables(catalogName, schemaName, null);
    }

    public static TableInfo[] GetViews(this IDataAccess access, string catalogName, string schemaName) {
      return access.GetViews(catalogName, schemaName, null);
    }

    public static SpInfo[] GetProcedures(this IDataAccess access, string catalogName, string schemaName) {
      return access.GetProcedures(catalogName, schemaName, null);
    }

    public static TableInfo[] GetTables(this IDataConnection connection, string catalogName, string schemaName) {
      return connection.GetTables(catalogName, schemaName, null);
    }

    public static TableInfo[] GetViews(this IDataConnection connection, string catalogName, string schemaName) {
      return connection.GetViews(catalogName, schemaName, null);
    }

    public static SpInfo[] GetProcedures(this IDataConnection connection, string catalogName, string schemaName) {
      return connection.GetProcedures(catalogName, schemaName, null);
    }

    /// <summary>Whether the function a column calls runs at the source, by table and function name.</summary>
    public static bool IsServerSideFunction(this IFunctionResolver resolver, string tableName, string functionName) {
      // The resolver sees only the function name, because the formula column is built with nulls
      // for everything else.
      return resolver.IsServerSideFunction(tableName, new SqlFormulaColumn(functionName, null, null));
    }

    public static IFunction ResolveFunction(this IFunctionResolver resolver, string functionName) {
      return resolver.ResolveFunction(new SqlFormulaColumn(functionName, null, null));
    }
  }
}
