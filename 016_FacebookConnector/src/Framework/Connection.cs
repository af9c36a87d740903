using System;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// The connection of the operations: its connection string properties (OAuthAccessToken,
  /// OAuthClientId, OAuthClientSecret, Version, GraphURL, Pagesize, AuthenticateAsPage, ...) and
  /// the tables and procedures of the schema.
  /// </summary>
  internal class ApiConnection : IDataConnection {
    private KeyValueStore<string, string> properties = new KeyValueStore<string, string>();

    /// <summary>
    /// Each key of the connection string becomes one property. A null string is parsed as empty, so
    /// the connection then starts with no properties.
    /// </summary>
    public ApiConnection(string connectionString) {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder.ConnectionString = connectionString ?? "";
      foreach (string key in builder.Keys) {
        properties.P(key, Convert.ToString(builder[key]));
      }
    }

    public string GetConnectionProperty(string name) { return properties.d(name); }

    public void SetConnectionProperty(string name, string value) { properties.P(name, value); }

    /// <summary>
    /// A missing or non-numeric value gives defaultValue. For example, "250" gives 250, while "abc"
    /// or no entry gives defaultValue.
    /// </summary>
    public int K(string name, int defaultValue) {
      int value;
      return int.TryParse(GetConnectionProperty(name), out value) ? value : defaultValue;
    }

    public bool L(string name, bool defaultValue) { return StringUtil.s(GetConnectionProperty(name), defaultValue); }

    /// <summary>The key of the account the connection works as (its token).</summary>
    public string WB() { return GetConnectionProperty("OAuthAccessToken") ?? ""; }

    public string GetCatalogName() { return "Facebook"; }
    public string GetSchemaName() { return "Facebook"; }

    /// <summary>
    /// The catalog and schema arguments are ignored. Only the table name selects from
    /// SchemaScripts.
    /// </summary>
    public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return SchemaScripts.GetTables(tableName); }
    /// <summary>
    /// This schema has no views and no procedure parameters. Both return empty arrays, not null.
    /// </summary>
    public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
    public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return SchemaScripts.GetColumns(tableName); }
    public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return SchemaScripts.GetProcedures(procedureName); }
    public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }

    public void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
    public IFunction ResolveFunction(string name) { return FunctionRegistry.GetFunction(name); }
    /// <summary>
    /// There is no resolver and no logger. Callers get null from both.
    /// </summary>
    public IFunctionResolver GetFunctionResolver() { return null; }
    public ILogger GetLogger() { return null; }
  }

  /// <summary>Carries the connection's settings into the inputs of the operations.</summary>
  internal static class ConnectionHelper {
    /// <summary>
    /// Each ApiConnection object gets its own page token cache. The store is shared by all threads,
    /// so every access to it goes through the lock.
    /// </summary>
    private static KeyValueStore<ApiConnection, AccessTokenCache> pageTokens = new KeyValueStore<ApiConnection, AccessTokenCache>();

    /// <summary>Sets the inputs every request reads from the connection.</summary>
    public static void FillInputs(ApiConnection connection, EntityRecord inputs) {
      SetIfGiven(inputs, "AccessToken", connection.GetConnectionProperty("OAuthAccessToken"));
      SetIfGiven(inputs, "client_id", connection.GetConnectionProperty("OAuthClientId"));
      SetIfGiven(inputs, "client_secret", connection.GetConnectionProperty("OAuthClientSecret"));
      SetIfGiven(inputs, "GraphURL", connection.GetConnectionProperty("GraphURL"));
      SetIfGiven(inputs, "timeout", connection.GetConnectionProperty("Timeout"));
      // Unlike the inputs above, Version is written on every call, not only when the connection
      // gives one.
      inputs.rB("Version", StringUtil.ia(connection.GetConnectionProperty("Version"), "2.2"));
    }

    /// <summary>
    /// The input is written only when StringUtil.wb(value) is false. Otherwise any value the record
    /// already holds stays.
    /// </summary>
    private static void SetIfGiven(EntityRecord inputs, string name, string value) {
      if (!StringUtil.wb(value)) {
        inputs.rB(name, value);
      }
    }

    public static void E(ParamSource context, EntityRecord parameters) {
      FillInputs((ApiConnection)context.ex("connection"), parameters);
    }

    /// <summary>Whether requests go out as a page (AuthenticateAsPage).</summary>
    public static bool E(ApiConnection connection) { return !StringUtil.wb(connection.GetConnectionProperty("AuthenticateAsPage")); }

    /// <summary>Replaces the access token with the token of the AuthenticateAsPage page.</summary>
    public static void q(ParamSource context, ApiConnection connection, EntityRecord parameters) {
      AccessTokenCache cache;
      // Lookup and insert happen under one lock. Two threads on the same connection therefore end
      // up with the same cache.
      lock (pageTokens) {
        cache = pageTokens.d(connection);
        if (cache == null) {
          cache = new AccessTokenCache();
          pageTokens.P(connection, cache);
        }
      }
      EntityRecord record = new EntityRecord(parameters);
      // target is set on record only. parameters gets back just the resolved AccessToken.
      record.rB("target", connection.GetConnectionProperty("AuthenticateAsPage"));
      cache.ResolveAccessToken(context, record);
      // A resolved token equal to the one already on the request counts as a failure: the page
      // token was not found. Only a different token replaces it.
      if (!StringUtil.id(record.eZ("AccessToken"), parameters.eZ("AccessToken"))) {
        parameters.rB("AccessToken", record.eZ("AccessToken"));
      } else {
        throw LocalizedMessages.CreateException("OperationException", "Unable to authenticate as {0}. It is not authorized for use by the current account or Facebook app.", connection.GetConnectionProperty("AuthenticateAsPage"));
      }
    }

    /// <summary>Makes sure the request carries an access token.</summary>
    public static void C(ParamSource context, ApiConnection connection, EntityRecord parameters) {
      // An AccessToken already on the request is kept. The connection's OAuthAccessToken fills it
      // only when the wb check holds for the request's token and not for the connection's.
      if (StringUtil.wb(parameters.eZ("AccessToken")) && !StringUtil.wb(s(connection))) {
        parameters.rB("AccessToken", s(connection));
      }
    }

    public static string s(ApiConnection connection) { return connection.GetConnectionProperty("OAuthAccessToken"); }

    public static string t(ParamSource context, ApiConnection connection) { return context.eo("searchterms"); }

    /// <summary>The target of the request: target, accountid or pageid of the context.</summary>
    public static string n(ParamSource context, ApiConnection connection) {
      // The order is fixed: target, then accountid, then pageid. The first one that passes the wb
      // check is returned, and "" is returned when none does.
      foreach (string name in new string[] { "target", "accountid", "pageid" }) {
        if (!StringUtil.wb(context.eo(name))) {
          return context.eo(name);
        }
      }
      return "";
    }
  }

  internal static class ColumnMetadata {
    public static ColumnInfo[] f(ApiConnection connection, string catalog, string schema, string table) {
      return connection.GetColumns(catalog, schema, table);
    }

    /// <summary>Collects the values compared to a column with = or IN, through AND and OR.</summary>
    public static void yS(SqlConditionNode criteria, ValueList<string> values, string column) {
      // AND and OR nodes are walked the same way, so both sides always contribute. For example,
      // "Id = '1' OR Id IN ('2','3')" adds 1, 2 and 3.
      SqlCondition condition = criteria as SqlCondition;
      if (condition != null) {
        yS(condition.GetLeft(), values, column);
        yS(condition.GetRight(), values, column);
        return;
      }
      SqlCriteria item = criteria as SqlCriteria;
      // Criteria on other columns are skipped. The column name is compared with StringUtil.id.
      if (item == null || !StringUtil.id(item.GetResolvedLeftName(), column)) {
        return;
      }
      if (item.GetOperator() == ComparisonType.EQUAL) {
        values.Add(item.GetRight().Evaluate().GetValueAsString(null));
      } else if (item.GetOperator() == ComparisonType.IN && item.GetRight() is SqlExpressionList) {
        foreach (SqlExpression value in ((SqlExpressionList)item.GetRight()).GetExprList()) {
          values.Add(value.Evaluate().GetValueAsString(null));
        }
      }
    }
  }

  /// <summary>The columns of a table with their extra info (other:internalcolumnname, ...).</summary>
  internal class ColumnSet {
    private ColumnInfo[] columns;

    /// <summary>
    /// A null array becomes an empty one, so s() returns 0 instead of throwing.
    /// </summary>
    public ColumnSet(ColumnInfo[] columns) { this.columns = columns ?? new ColumnInfo[0]; }

    public int s() { return columns.Length; }
    public string G(int index) { return columns[index].GetColumnName(); }
    public bool lV(int index) { return columns[index].GetIsReadonly(); }
    public string yh(int index, string key) { return columns[index].GetExtraInfo(key); }
    public int n(int index) { return columns[index].GetDataType(); }
    public string I(int index) { return columns[index].GetTableName(); }
  }
}
