namespace System.Data.CData.Salesforce {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using global::EvdeFen.Sql;

  /// <summary>
  /// A SQL statement (or a stored procedure) run on a SalesforceConnection. The licence check of
  /// the connection runs first.
  /// </summary>
  public class SalesforceCommand : DbCommand, ICloneable {
    private SalesforceConnection connection;
    private SalesforceTransaction transaction;
    private readonly SalesforceParameterCollection parameters = new SalesforceParameterCollection();
    private string commandText = "";
    private CommandType commandType = CommandType.Text;

    public SalesforceCommand() : this("", null) {}
    public SalesforceCommand(string commandText) : this(commandText, null) {}
    public SalesforceCommand(string commandText, SalesforceConnection connection) {
      this.commandText = commandText;
      this.connection = connection;
    }

    public override string CommandText { get { return commandText; } set { commandText = value; } }
    public override int CommandTimeout { get; set; }
    public override CommandType CommandType { get { return commandType; } set { commandType = value; } }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public new SalesforceConnection Connection { get { return connection; } set { connection = value; } }
    protected override System.Data.Common.DbConnection DbConnection { get { return connection; } set { connection = (SalesforceConnection)value; } }
    public new SalesforceParameterCollection Parameters { get { return parameters; } }
    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
    protected override DbTransaction DbTransaction { get { return transaction; } set { transaction = (SalesforceTransaction)value; } }
    public override void Cancel() {}
    public override void Prepare() {}
    protected override DbParameter CreateDbParameter() { return new SalesforceParameter(); }
    public new SalesforceParameter CreateParameter() { return new SalesforceParameter(); }
    public object Clone() {
      SalesforceCommand copy = new SalesforceCommand(commandText, connection);
      copy.commandType = commandType;
      // Only name and value are copied, so DbType, direction and size fall back to their defaults
      // in the copy; the transaction is not copied.
      foreach (SalesforceParameter p in parameters) copy.parameters.Add(new SalesforceParameter(p.ParameterName, p.Value));
      return copy;
    }

    private IResultSet Run(int maxRows) {
      if (connection == null) throw new InvalidOperationException("The command has no connection.");
      // The licence check runs before any parameter is converted or text is sent, so a failed
      // check reaches no engine.
      connection.CheckLicense();
      QueryParameterCollection values = new QueryParameterCollection();
      foreach (SalesforceParameter p in parameters)
        values.Add(new QueryParameter(p.ParameterName.TrimStart('@', ':'), (int)p.DbType, p.Value == DBNull.Value ? null : p.Value));
      // A stored procedure name gets an EXEC prefix, which Execute lets through even when the
      // parser rejects it.
      string text = commandType == CommandType.StoredProcedure ? "EXEC " + commandText : commandText;
      try {
        return connection.Execute(text, values, maxRows);
      } catch (DbException) {
        throw;
      } catch (Exception e) {
        throw ProviderExceptions.Wrap(e);
      }
    }

    public override int ExecuteNonQuery() { return Run(-1).GetRowsAffected(); }

    public override object ExecuteScalar() {
      using (DbDataReader reader = ExecuteReader()) {
        // Null when there is no row or no column; a null first cell comes back as DBNull.Value,
        // because GetValue maps null to it.
        return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
      }
    }

    public new SalesforceDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
    public new SalesforceDataReader ExecuteReader(CommandBehavior behavior) { return new SalesforceDataReader(Run(-1)); }
    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) { return ExecuteReader(behavior); }
  }

  /// <summary>A parameter of a SalesforceCommand (@name in the text).</summary>
  public class SalesforceParameter : DbParameter {
    public SalesforceParameter() {}
    public SalesforceParameter(string name, object value) { ParameterName = name; Value = value; }
    /// <summary>
    /// Parameters default to String input, and ResetDbType returns to String.
    /// </summary>
    public override DbType DbType { get; set; } = DbType.String;
    public override System.Data.ParameterDirection Direction { get; set; } = System.Data.ParameterDirection.Input;
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; } = "";
    public override int Size { get; set; }
    public override string SourceColumn { get; set; } = "";
    public override bool SourceColumnNullMapping { get; set; }
    public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
    public override object Value { get; set; }
    public override void ResetDbType() { DbType = DbType.String; }
  }

  /// <summary>The parameters of a SalesforceCommand.</summary>
  public sealed class SalesforceParameterCollection : DbParameterCollection {
    private readonly List<SalesforceParameter> items = new List<SalesforceParameter>();
    public SalesforceParameter Add(SalesforceParameter parameter) { items.Add(parameter); return parameter; }
    public SalesforceParameter Add(string name, object value) { return Add(new SalesforceParameter(name, value)); }
    /// <summary>
    /// The cast means an object of another type throws InvalidCastException.
    /// </summary>
    public override int Add(object value) { items.Add((SalesforceParameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object value in values) Add(value); }
    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as SalesforceParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    public override int Count { get { return items.Count; } }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override int IndexOf(object value) { return items.IndexOf(value as SalesforceParameter); }
    public override int IndexOf(string parameterName) { return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
    public override void Insert(int index, object value) { items.Insert(index, (SalesforceParameter)value); }
    public override bool IsFixedSize { get { return false; } }
    public override bool IsReadOnly { get { return false; } }
    public override bool IsSynchronized { get { return false; } }
    public override void Remove(object value) { items.Remove(value as SalesforceParameter); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    /// <summary>
    /// A name not in the collection gives index -1, which List rejects with
    /// ArgumentOutOfRangeException; the same holds for the name overloads below.
    /// </summary>
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    public override object SyncRoot { get { return items; } }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
    protected override void SetParameter(int index, DbParameter value) { items[index] = (SalesforceParameter)value; }
    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (SalesforceParameter)value; }
  }

  /// <summary>Reads the rows of a command forward only; values are strings (null for a missing value).</summary>
  public class SalesforceDataReader : DbDataReader {
    private readonly IResultSet results;
    private readonly ColumnInfo[] columns;
    private bool closed;
    private bool hasRow;

    internal SalesforceDataReader(IResultSet results) {
      this.results = results;
      // Column metadata is read once, when the reader is created.
      columns = results.GetMetadata();
    }
    public override object this[int ordinal] { get { return GetValue(ordinal); } }
    public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }
    public override int Depth { get { return 0; } }
    public override int FieldCount { get { return columns.Length; } }
    public override bool HasRows { get { return results.GetColumnCount() > 0; } }
    public override bool IsClosed { get { return closed; } }
    public override int RecordsAffected { get { return results.GetRowsAffected(); } }
    public override bool Read() { hasRow = results.Next(); return hasRow; }
    /// <summary>
    /// One result set per reader: NextResult always answers false.
    /// </summary>
    public override bool NextResult() { return false; }
    public override void Close() { closed = true; results.Close(); }
    public override string GetName(int ordinal) { return columns[ordinal].GetColumnName(); }
    public override int GetOrdinal(string name) {
      for (int i = 0; i < columns.Length; i++)
        if (string.Equals(columns[i].GetColumnName(), name, StringComparison.OrdinalIgnoreCase)) return i;
      throw new IndexOutOfRangeException("The column " + name + " is not in the result.");
    }
    /// <summary>
    /// A null from the result set comes back as DBNull.Value, which IsDBNull tests.
    /// </summary>
    public override object GetValue(int ordinal) { object value = results.GetValue(ordinal); return value ?? DBNull.Value; }
    public override int GetValues(object[] values) {
      int count = Math.Min(values.Length, columns.Length);
      for (int i = 0; i < count; i++) values[i] = GetValue(i);
      return count;
    }
    public override bool IsDBNull(int ordinal) { return GetValue(ordinal) == DBNull.Value; }
    /// <summary>
    /// Every column is typed as string, matching DataType in GetSchemaTable.
    /// </summary>
    public override Type GetFieldType(int ordinal) { return typeof(string); }
    public override string GetDataTypeName(int ordinal) { return "string"; }
    /// <summary>
    /// On a null cell the cast of DBNull.Value throws InvalidCastException.
    /// </summary>
    public override string GetString(int ordinal) { return (string)GetValue(ordinal); }
    /// <summary>
    /// These conversions use the current culture, while GetDateTime, GetDecimal, GetDouble and
    /// GetFloat use the invariant one.
    /// </summary>
    public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
    public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
    public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
    /// <summary>
    /// Takes the first character only; an empty string throws IndexOutOfRangeException.
    /// </summary>
    public override char GetChar(int ordinal) { return GetString(ordinal)[0]; }
    public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) { throw new NotSupportedException(); }
    /// <summary>
    /// Parsed with the invariant culture, so a given text reads the same on every machine.
    /// </summary>
    public override DateTime GetDateTime(int ordinal) { return Convert.ToDateTime(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture); }
    public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture); }
    public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture); }
    public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal), System.Globalization.CultureInfo.InvariantCulture); }
    public override Guid GetGuid(int ordinal) { return new Guid(GetString(ordinal)); }
    public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
    public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
    public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
    public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }
    /// <summary>The columns of the result (name, ordinal, type string) as DataTable.Load reads them.</summary>
    public override DataTable GetSchemaTable() {
      DataTable schema = new DataTable("SchemaTable");
      schema.Columns.Add("ColumnName", typeof(string));
      schema.Columns.Add("ColumnOrdinal", typeof(int));
      schema.Columns.Add("ColumnSize", typeof(int));
      schema.Columns.Add("DataType", typeof(Type));
      schema.Columns.Add("AllowDBNull", typeof(bool));
      schema.Columns.Add("IsKey", typeof(bool));
      schema.Columns.Add("IsReadOnly", typeof(bool));
      for (int i = 0; i < columns.Length; i++)
        schema.Rows.Add(columns[i].GetColumnName(), i, columns[i].GetColumnSize(), typeof(string), true, false, true);
      return schema;
    }
  }

  /// <summary>Fills DataSets from a SalesforceCommand.</summary>
  public class SalesforceDataAdapter : DbDataAdapter {
    public SalesforceDataAdapter() {}
    public SalesforceDataAdapter(SalesforceCommand command) { SelectCommand = command; }
    public SalesforceDataAdapter(string commandText, SalesforceConnection connection) { SelectCommand = new SalesforceCommand(commandText, connection); }
    /// <summary>
    /// Reads the base command through a cast, so a command of another type set through the base
    /// class throws InvalidCastException here.
    /// </summary>
    public new SalesforceCommand SelectCommand { get { return (SalesforceCommand)base.SelectCommand; } set { base.SelectCommand = value; } }
  }

  /// <summary>A transaction of a SalesforceConnection (effective only when the options support transactions).</summary>
  public class SalesforceTransaction : DbTransaction {
    private readonly SalesforceConnection connection;
    private readonly IsolationLevel isolationLevel;
    public SalesforceTransaction(SalesforceConnection connection) : this(connection, IsolationLevel.Unspecified) {}
    public SalesforceTransaction(SalesforceConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.isolationLevel = isolationLevel;
    }
    public override IsolationLevel IsolationLevel { get { return isolationLevel; } }
    protected override System.Data.Common.DbConnection DbConnection { get { return connection; } }
    public new SalesforceConnection Connection { get { return connection; } }
    /// <summary>
    /// Commit and Rollback both act through the connection.
    /// </summary>
    public override void Commit() { connection.CommitTransaction(); }
    public override void Rollback() { connection.RollbackTransaction(); }
  }

  /// <summary>Creates the provider's ADO.NET objects.</summary>
  public sealed class SalesforceProviderFactory : DbProviderFactory {
    /// <summary>
    /// One shared factory instance.
    /// </summary>
    public static readonly SalesforceProviderFactory Instance = new SalesforceProviderFactory();
    public override System.Data.Common.DbConnection CreateConnection() { return new SalesforceConnection(); }
    public override DbCommand CreateCommand() { return new SalesforceCommand(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new SalesforceConnectionStringBuilder(); }
    public override DbParameter CreateParameter() { return new SalesforceParameter(); }
    public override DbDataAdapter CreateDataAdapter() { return new SalesforceDataAdapter(); }
  }

  /// <summary>Runtime licence context used while validating at run time; this build holds no saved licence keys.</summary>
  internal sealed class RuntimeLicenseContext : LicenseContext {
    public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
    /// <summary>
    /// Answers null for every type, so no saved key is ever found.
    /// </summary>
    public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) { return null; }
  }
}
