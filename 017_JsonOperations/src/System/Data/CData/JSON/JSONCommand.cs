using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using EvdeFen.Sql;
using JsonOperations;

namespace System.Data.CData.JSON {
  /// <summary>
  /// A SQL statement (SELECT on a table, sys_tables or sys_tablecolumns) or a stored procedure
  /// (CreateSchema, GetOAuthAccessToken, GetOAuthAuthorizationURL; CommandType.StoredProcedure
  /// or "EXEC name a='x', b='y'") run on a JSONConnection.
  /// </summary>
  public class JSONCommand : DbCommand, ICloneable {
    /// <summary>
    /// Lookup ignores case; any name not listed fails in RunProcedure with "not found".
    /// </summary>
    private static readonly Dictionary<string, string> Procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
      { "CreateSchema", "MELMETRO.JSONPROVIDEROPS.CREATESCHEMA" },
      { "GetOAuthAccessToken", "MELMETRO.OAUTHOPS.GETACCESSTOKEN" },
      { "GetOAuthAuthorizationURL", "MELMETRO.OAUTHOPS.GETUSERAUTHORIZATIONURL" },
    };
    /// <summary>
    /// Accepts EXEC or EXECUTE. The name may hold dots and brackets, and everything after it is the
    /// argument text; Singleline lets the arguments span lines.
    /// </summary>
    private static readonly Regex Exec = new Regex(@"^\s*EXEC(?:UTE)?\s+(?<name>[\w\.\[\]]+)\s*(?<args>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    /// <summary>
    /// An argument is name=value, with an optional @. A quoted value doubles its quotes, and a bare
    /// value stops at a comma or a space. For example, "a='it''s', b=5" gives a = it''s (unescaped
    /// later) and b = 5.
    /// </summary>
    private static readonly Regex Arg = new Regex(@"\s*@?(?<name>[\w:]+)\s*=\s*(?:'(?<value>(?:[^']|'')*)'|(?<value>[^,\s]+))\s*(?:,|$)");

    private JSONConnection connection;
    private string commandText;
    private readonly JSONParameterCollection parameters = new JSONParameterCollection();

    public JSONCommand() : this("", null) {
    }

    public JSONCommand(string commandText) : this(commandText, null) {
    }

    public JSONCommand(string commandText, JSONConnection connection) {
      this.commandText = commandText;
      this.connection = connection;
      CommandType = CommandType.Text;
      CommandTimeout = 60;
      UpdatedRowSource = UpdateRowSource.None;
    }

    public override string CommandText {
      get { return commandText; }
      set { commandText = value; }
    }

    public override int CommandTimeout { get; set; }
    public override CommandType CommandType { get; set; }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }

    public new JSONConnection Connection {
      get { return connection; }
      set { connection = value; }
    }

    protected override System.Data.Common.DbConnection DbConnection {
      get { return connection; }
      set { connection = (JSONConnection)value; }
    }

    public new JSONParameterCollection Parameters {
      get { return parameters; }
    }

    protected override DbParameterCollection DbParameterCollection {
      get { return parameters; }
    }

    protected override DbTransaction DbTransaction { get; set; }

    public override void Cancel() {
    }

    public override void Prepare() {
    }

    protected override DbParameter CreateDbParameter() {
      return new JSONParameter();
    }

    /// <summary>
    /// Only the text, connection, command type and each parameter's name and value are copied;
    /// timeout, DbType and Direction take their defaults.
    /// </summary>
    public object Clone() {
      JSONCommand copy = new JSONCommand(commandText, connection);
      copy.CommandType = CommandType;
      foreach (JSONParameter p in parameters)
        copy.Parameters.Add(new JSONParameter(p.ParameterName, p.Value));
      return copy;
    }

    public new JSONDataReader ExecuteReader() {
      return (JSONDataReader)ExecuteDbDataReader(CommandBehavior.Default);
    }

    public new JSONDataReader ExecuteReader(CommandBehavior behavior) {
      return (JSONDataReader)ExecuteDbDataReader(behavior);
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      // An open connection is required before anything is parsed.
      if (connection == null || connection.State != ConnectionState.Open)
        throw global::JsonOperations.ErrorFactory.k(201);
      connection.CheckLicense();
      IResultSet results;
      string table;
      try {
        // EXEC text is only recognized for CommandType.Text; StoredProcedure uses the whole text
        // as the name.
        Match exec = CommandType == CommandType.Text ? Exec.Match(commandText ?? "") : null;
        if (CommandType == CommandType.StoredProcedure || (exec != null && exec.Success)) {
          // Only outer brackets are trimmed, so "[CreateSchema]" becomes CreateSchema, while
          // "dbo.[X]" keeps its inner brackets.
          table = CommandType == CommandType.StoredProcedure ? commandText.Trim() : exec.Groups["name"].Value.Trim('[', ']');
          results = RunProcedure(table, exec != null && exec.Success ? exec.Groups["args"].Value : "");
        } else {
          SqlParser parser = SqlParser.Parse(commandText);
          table = parser.GetStatement() != null && parser.GetStatement().GetTable() != null ? parser.GetStatement().GetTable().GetName() : null;
          QueryParameterCollection values = new QueryParameterCollection();
          foreach (JSONParameter p in parameters)
            values.Add(new QueryParameter(p.ParameterName.TrimStart('@'), (int)p.DbType, p.Value == DBNull.Value ? null : p.Value));
          results = connection.ajw.CreateDataAccess().ExecuteQuery(new SQLQuery(parser), values, -1);
        }
      }
      catch (Exception e) {
        // Every failure while parsing or running is rethrown through ErrorFactory.c, so callers
        // see one exception form.
        throw global::JsonOperations.ErrorFactory.c(e);
      }
      JSONDataReader reader = new JSONDataReader(results, table);
      if ((behavior & CommandBehavior.CloseConnection) != 0) {
        // The connection is captured now, so reassigning Connection later does not change which
        // connection the reader closes.
        JSONConnection owner = connection;
        reader.Closed += delegate { owner.Close(); };
      }
      return reader;
    }

    /// <summary>Runs a stored procedure's operation with the connection's settings and the arguments; its outputs are the rows.</summary>
    private IResultSet RunProcedure(string name, string args) {
      string operation;
      if (!Procedures.TryGetValue(name, out operation))
        throw new ProviderException("The stored procedure " + name + " was not found.");
      ConnectionCore core = connection.ajw;
      DataRow2 inputs = core.CreateInputs(null);
      foreach (Match m in Arg.Matches(args))
        inputs.Wj(m.Groups["name"].Value, m.Groups["value"].Value.Replace("''", "'"));
      foreach (JSONParameter p in parameters)
        inputs.Wj(p.ParameterName.TrimStart('@'), Convert.ToString(p.Value));
      List<DataRow2> rows = core.RunCommand(operation, inputs, new SQLQueryInfo(null, name));
      List<string> names = new List<string>();
      // Columns are the union of names over all rows, in first-seen order, ignoring case; no rows
      // gives no columns.
      foreach (DataRow2 row in rows) {
        foreach (string column in row.GetNames()) {
          if (!names.Exists(n => string.Equals(n, column, StringComparison.OrdinalIgnoreCase)))
            names.Add(column);
        }
      }
      ColumnInfo[] columns = new ColumnInfo[names.Count];
      for (int i = 0; i < columns.Length; i++)
        columns[i] = new ColumnInfo(i, new ColumnInfo(names[i], (int)DbType.String, 2000));
      List<object[]> values = new List<object[]>();
      foreach (DataRow2 row in rows) {
        object[] value = new object[columns.Length];
        for (int i = 0; i < columns.Length; i++)
          value[i] = (object)row.PG(names[i]) ?? DBNull.Value;
        values.Add(value);
      }
      return new RowResultSet(columns, values);
    }

    public override int ExecuteNonQuery() {
      using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default)) {
        return reader.RecordsAffected;
      }
    }

    public override object ExecuteScalar() {
      using (DbDataReader reader = ExecuteDbDataReader(CommandBehavior.Default)) {
        // Returns null when there is no row or no column, and the first column of the first row
        // otherwise.
        return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
      }
    }
  }

  /// <summary>A parameter of a JSONCommand (@name in the SQL text, or a stored procedure input).</summary>
  public class JSONParameter : DbParameter {
    public JSONParameter() {
      DbType = DbType.String;
      Direction = ParameterDirection.Input;
      SourceVersion = DataRowVersion.Current;
    }

    public JSONParameter(string name, object value) : this() {
      ParameterName = name;
      Value = value;
    }

    public override DbType DbType { get; set; }
    public override ParameterDirection Direction { get; set; }
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; }
    public override int Size { get; set; }
    public override string SourceColumn { get; set; }
    public override bool SourceColumnNullMapping { get; set; }
    public override DataRowVersion SourceVersion { get; set; }
    public override object Value { get; set; }

    public override void ResetDbType() {
      DbType = DbType.String;
    }
  }

  /// <summary>The parameters of a JSONCommand.</summary>
  public class JSONParameterCollection : DbParameterCollection {
    private readonly List<JSONParameter> items = new List<JSONParameter>();

    public override int Count { get { return items.Count; } }
    public override object SyncRoot { get { return items; } }

    public override int Add(object value) {
      items.Add((JSONParameter)value);
      // Returns the new item's index, which is always the last position.
      return items.Count - 1;
    }

    public JSONParameter AddWithValue(string name, object value) {
      JSONParameter p = new JSONParameter(name, value);
      items.Add(p);
      return p;
    }

    public override void AddRange(Array values) {
      foreach (object value in values)
        Add(value);
    }

    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as JSONParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override int IndexOf(object value) { return items.IndexOf(value as JSONParameter); }

    public override int IndexOf(string parameterName) {
      return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
    }

    public override void Insert(int index, object value) { items.Insert(index, (JSONParameter)value); }
    public override void Remove(object value) { items.Remove(value as JSONParameter); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    /// <summary>
    /// An unknown name gives an index of -1, so the List throws ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
    protected override void SetParameter(int index, DbParameter value) { items[index] = (JSONParameter)value; }
    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (JSONParameter)value; }
  }

  /// <summary>The factory of the provider's ADO.NET objects.</summary>
  public sealed class JSONProviderFactory : DbProviderFactory {
    public static readonly JSONProviderFactory Instance = new JSONProviderFactory();

    public override DbCommand CreateCommand() { return new JSONCommand(); }
    public override System.Data.Common.DbConnection CreateConnection() { return new JSONConnection(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new JSONConnectionStringBuilder(); }
    public override DbDataAdapter CreateDataAdapter() { return new JSONDataAdapter(); }
    public override DbParameter CreateParameter() { return new JSONParameter(); }
  }

  public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
  public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);
}
