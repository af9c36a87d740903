using System;
using EvdeFen.Sql;

namespace rxo180C {
  /// <summary>
  /// Settings of the replication status store (Me): its own provider (L) and connection (aua),
  /// which the provider has no properties for, and the replication destination's (U, d), the cache store.
  /// </summary>
  internal sealed class tH {
    public string L, aua, U, d;
  }

  /// <summary>The cache store as the status store (Me) uses it: dates go in as DateTime and come back as Oz, counts as int.</summary>
  internal sealed class StatusStoreAccess : ProxyIDataAccess {
    internal StatusStoreAccess(IDataAccess store) : base(store) { }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      QueryParameterCollection plain = new QueryParameterCollection();
      if (parameters != null)
        foreach (QueryParameter p in parameters) plain.Add(new QueryParameter(p.GetName(), p.GetDataType(), p.GetOriginalValue() is Oz ? ((Oz)p.GetOriginalValue()).Value : p.GetOriginalValue()));
      // Rows are read in full first, so each value can be replaced in place.
      RowsResult rows = RowsResult.Read(base.ExecuteQuery(query, plain, maxRows));
      foreach (object[] row in rows.Rows)
        for (int i = 0; i < row.Length; i++) row[i] = row[i] is DateTime ? new Oz((DateTime)row[i]) : row[i] is long ? (object)Convert.ToInt32(row[i]) : row[i];
      return rows;
    }
  }

  /// <summary>sys_syncstatus: the sync results the status store (Me) keeps in the cache store, one per replicate statement.</summary>
  internal sealed class SyncStatusTable : App.Markup.ReplicateStatisticsTable {
    internal readonly Me Store;

    internal SyncStatusTable(Me store) { Store = store; }

    /// <summary>The key a sync of a query into a cache table is kept under: the REPLICATE statement doing the same.</summary>
    internal static string Key(SqlTable table, SqlQueryStatement query) {
      // Closing brackets are doubled inside the brackets, so table a]b becomes [a]]b]. The key is
      // rebuilt by the same builder that Open uses, so the key and the opened statement share one
      // text form.
      return SqlBuilder.CreateBuilder().Build(SqlParser.Parse("REPLICATE [" + table.GetName().Replace("]", "]]") + "] " + SqlBuilder.CreateBuilder().Build(query)).GetStatement());
    }

    /// <summary>
    /// A null statement passes null on to o.
    /// </summary>
    public override void Open(SqlReplicateStatement statement) { Store.o(statement == null ? null : SqlBuilder.CreateBuilder().Build(statement)); }
    public override bool Next() { return Store.C(); }
    /// <summary>The cache table of the record's REPLICATE statement.</summary>
    public override string GetReplicateId() { SqlReplicateStatement replicate = SqlParser.Parse(Store.S()).GetReplicate(); return replicate == null || replicate.GetTable() == null ? null : replicate.GetTable().GetName(); }
    public override string GetQuery() { return Store.S(); }
    public override string GetSource() { return Store.P(); }
    public override string GetDestination() { return Store.o(); }
    public override string GetOther() { return Store.X(); }
    public override App.Markup.StatisticsTime GetLastModTime() { return Time(Store.D()); }
    public override App.Markup.StatisticsTime GetLastRunTime() { return Time(Store.j()); }
    public override int GetAffectedRows() { return Store.i(); }
    public override string GetInfo() { return Store.V(); }
    public override string GetStatus() { return Store.E(); }

    /// <summary>
    /// Null stays null. Any other value must hold a DateTime, as StatusStoreAccess wraps it.
    /// </summary>
    private static App.Markup.StatisticsTime Time(Oz time) { return time == null ? null : new App.Markup.StatisticsTime((DateTime)time.Value); }
  }
}
