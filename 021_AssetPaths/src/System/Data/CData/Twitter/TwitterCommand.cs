using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;

namespace System.Data.CData.Twitter {
  /// <summary>
  /// A statement run on a TwitterConnection (licence checked first): SELECT on the tables, INSERT
  /// (retweet) and DELETE on Tweets, EXEC or CommandType.StoredProcedure for the procedures, CACHE
  /// into the cache database.
  /// </summary>
  public sealed class TwitterCommand : DbCommand {
    TwitterConnection connection;
    TwitterTransaction transaction;
    readonly TwitterParameterCollection parameters = new TwitterParameterCollection();

    /// <summary>
    /// With no connection, every Execute call throws until Connection is set.
    /// </summary>
    public TwitterCommand() : this("", null) { }
    public TwitterCommand(string commandText) : this(commandText, null) { }
    public TwitterCommand(string commandText, TwitterConnection connection) {
      CommandText = commandText;
      this.connection = connection;
      CommandType = CommandType.Text;
    }

    public override string CommandText { get; set; }
    public override int CommandTimeout { get; set; }
    public override CommandType CommandType { get; set; }
    public override bool DesignTimeVisible { get; set; }
    public override UpdateRowSource UpdatedRowSource { get; set; }
    public new TwitterParameterCollection Parameters { get { return parameters; } }
    protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
    /// <summary>
    /// Only a TwitterConnection can be assigned; any other connection type fails the cast.
    /// </summary>
    protected override DbConnection DbConnection {
      get { return connection; }
      set { connection = (TwitterConnection)value; }
    }
    protected override DbTransaction DbTransaction {
      get { return transaction; }
      set { transaction = (TwitterTransaction)value; }
    }

    /// <summary>
    /// Cancel and Prepare do nothing, so a running statement cannot be stopped through this
    /// command.
    /// </summary>
    public override void Cancel() { }
    public override void Prepare() { }
    protected override DbParameter CreateDbParameter() { return new TwitterParameter(); }

    DataTable Run(out int rowsAffected) {
      if (connection == null)
        throw new InvalidOperationException("The command has no connection.");
      // The licence is checked before any parameter is copied or any statement runs, so a refused
      // licence fails before the source is touched.
      connection.CheckLicense();
      QueryParameterCollection values = new QueryParameterCollection();
      foreach (TwitterParameter parameter in parameters)
        values.Add(new QueryParameter(parameter.ParameterName.TrimStart('@'), (int)parameter.DbType, parameter.Value == DBNull.Value ? null : parameter.Value));
      try {
        return connection.core.Execute(CommandText, values, CommandType, out rowsAffected);
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw AssetPaths.ProviderErrors.Wrap(ex);
      }
    }

    protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) {
      int rowsAffected;
      // A null result gives a reader over an empty table with no columns. The behavior flags have
      // no effect, because the whole result is already in memory.
      DataTable table = Run(out rowsAffected) ?? new DataTable();
      return table.CreateDataReader();
    }

    public override int ExecuteNonQuery() {
      int rowsAffected;
      Run(out rowsAffected);
      return rowsAffected;
    }

    public override object ExecuteScalar() {
      int rowsAffected;
      DataTable table = Run(out rowsAffected);
      // Returns null, not DBNull, when there is no table, no row or no column. Otherwise it
      // returns the first cell, which may itself be DBNull.
      return table == null || table.Rows.Count == 0 || table.Columns.Count == 0 ? null : table.Rows[0][0];
    }
  }

  public sealed class TwitterParameter : DbParameter {
    public TwitterParameter() { ParameterName = ""; Direction = ParameterDirection.Input; }
    public TwitterParameter(string name, object value) : this() { ParameterName = name; Value = value; }

    public override DbType DbType { get; set; }
    public override ParameterDirection Direction { get; set; }
    public override bool IsNullable { get; set; }
    public override string ParameterName { get; set; }
    public override int Size { get; set; }
    public override string SourceColumn { get; set; }
    public override bool SourceColumnNullMapping { get; set; }
    public override DataRowVersion SourceVersion { get; set; }
    public override object Value { get; set; }
    /// <summary>
    /// The constructor never sets DbType, so a new parameter starts at the enum's zero value
    /// (AnsiString) until ResetDbType sets String.
    /// </summary>
    public override void ResetDbType() { DbType = DbType.String; }
  }

  public sealed class TwitterParameterCollection : DbParameterCollection {
    readonly List<TwitterParameter> items = new List<TwitterParameter>();

    public TwitterParameter AddWithValue(string name, object value) {
      TwitterParameter parameter = new TwitterParameter(name, value);
      items.Add(parameter);
      return parameter;
    }

    public override int Count { get { return items.Count; } }
    public override object SyncRoot { get { return items; } }
    /// <summary>
    /// Any object that is not a TwitterParameter throws InvalidCastException. The return value is
    /// the new item's index.
    /// </summary>
    public override int Add(object value) { items.Add((TwitterParameter)value); return items.Count - 1; }
    public override void AddRange(Array values) { foreach (object value in values) Add(value); }
    public override void Clear() { items.Clear(); }
    public override bool Contains(object value) { return items.Contains(value as TwitterParameter); }
    public override bool Contains(string value) { return IndexOf(value) >= 0; }
    public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
    public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    public override int IndexOf(object value) { return items.IndexOf(value as TwitterParameter); }
    /// <summary>
    /// Name lookups ignore case and return the first match. Duplicate names can be added, but only
    /// the first is found by name.
    /// </summary>
    public override int IndexOf(string parameterName) { return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
    public override void Insert(int index, object value) { items.Insert(index, (TwitterParameter)value); }
    public override void Remove(object value) { items.Remove(value as TwitterParameter); }
    public override void RemoveAt(int index) { items.RemoveAt(index); }
    /// <summary>
    /// An unknown name gives IndexOf -1, so these name-based members throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
    protected override DbParameter GetParameter(int index) { return items[index]; }
    protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
    protected override void SetParameter(int index, DbParameter value) { items[index] = (TwitterParameter)value; }
    protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (TwitterParameter)value; }
  }

  /// <summary>A transaction of the connection; commit and rollback go to the connection.</summary>
  public sealed class TwitterTransaction : DbTransaction {
    readonly TwitterConnection connection;
    readonly IsolationLevel isolationLevel;

    public TwitterTransaction(TwitterConnection connection) : this(connection, IsolationLevel.Unspecified) { }
    public TwitterTransaction(TwitterConnection connection, IsolationLevel isolationLevel) {
      this.connection = connection;
      this.isolationLevel = isolationLevel;
    }

    protected override DbConnection DbConnection { get { return connection; } }
    public override IsolationLevel IsolationLevel { get { return isolationLevel; } }
    /// <summary>
    /// The transaction keeps no state beyond its isolation level; commit and rollback act on the
    /// connection.
    /// </summary>
    public override void Commit() { connection.CommitTransaction(); }
    public override void Rollback() { connection.RollbackTransaction(); }
  }

  public sealed class TwitterProviderFactory : DbProviderFactory {
    public static readonly TwitterProviderFactory Instance = new TwitterProviderFactory();

    public override DbConnection CreateConnection() { return new TwitterConnection(); }
    public override DbCommand CreateCommand() { return new TwitterCommand(); }
    public override DbParameter CreateParameter() { return new TwitterParameter(); }
    public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new TwitterConnectionStringBuilder(); }
  }
}
