using System;
using System.Collections.Generic;
using System.Globalization;
using EvdeFen.Sql;

namespace App.Markup {
  /// <summary>A time of the statistics tables; Format takes a .NET date pattern.</summary>
  internal sealed class StatisticsTime {
    private readonly DateTime value;
    public StatisticsTime(DateTime value) { this.value = value; }
    /// <summary>
    /// Invariant culture keeps digits and separators fixed whatever the thread culture.
    /// </summary>
    public string Format(string pattern) { return value.ToString(pattern, CultureInfo.InvariantCulture); }
  }

  /// <summary>A statement run on a connection (sys_querystats).</summary>
  internal sealed class QueryStatisticsEntry {
    public string Id;
    public string ConnectionId;
    public string Sql;
    public bool IsRunning;
    public StatisticsTime StartTime;
    public int AffectedRows;
  }

  /// <summary>The statements run on the open connections, kept until their connection closes.</summary>
  internal static class QueryStatisticsTable {
    /// <summary>
    /// Shared by every connection; every access locks this list.
    /// </summary>
    private static readonly List<QueryStatisticsEntry> entries = new List<QueryStatisticsEntry>();
    private static int lastId;

    /// <summary>The entries of a connection id and entry id; a null filter matches every entry.</summary>
    public static QueryStatisticsEntry[] Get(string connectionId, string id) {
      // Returns a copy of the list, but the entries in it are the live objects.
      lock (entries) return entries.FindAll(e => (connectionId == null || e.ConnectionId == connectionId) && (id == null || e.Id == id)).ToArray();
    }

    /// <summary>Records a statement as running.</summary>
    public static QueryStatisticsEntry Start(string connectionId, string sql) {
      // StartTime is local time.
      QueryStatisticsEntry entry = new QueryStatisticsEntry { ConnectionId = connectionId, Sql = sql, IsRunning = true, StartTime = new StatisticsTime(DateTime.Now) };
      lock (entries) {
        // Ids count up from "1" across all connections and are not reused after Forget. The id is
        // set before the add, so Get never sees an entry without one.
        entry.Id = (++lastId).ToString(CultureInfo.InvariantCulture);
        entries.Add(entry);
      }
      return entry;
    }

    public static void Forget(string connectionId) {
      // Drops every entry of the connection, running or not.
      lock (entries) entries.RemoveAll(e => e.ConnectionId == connectionId);
    }
  }

  /// <summary>
  /// The sync results of a connection's cache (sys_syncstatus). This one has none; the provider's
  /// status store (its GetReplicationStore) derives from it.
  /// </summary>
  internal class ReplicateStatisticsTable {
    public static ReplicateStatisticsTable GetInstance(ExcelDataConnection connection, object store) {
      // A null store or one of another type gives this empty table, whose Next is false at once.
      return store as ReplicateStatisticsTable ?? new ReplicateStatisticsTable();
    }

    /// <summary>Loads the results of a replicate statement; null loads all.</summary>
    public virtual void Open(SqlReplicateStatement statement) { }
    public virtual bool Next() { return false; }
    public virtual string GetReplicateId() { return null; }
    public virtual string GetQuery() { return null; }
    public virtual string GetSource() { return null; }
    public virtual string GetDestination() { return null; }
    public virtual string GetOther() { return null; }
    public virtual StatisticsTime GetLastModTime() { return null; }
    public virtual StatisticsTime GetLastRunTime() { return null; }
    public virtual int GetAffectedRows() { return 0; }
    public virtual string GetInfo() { return null; }
    public virtual string GetStatus() { return null; }
  }

  /// <summary>The last INSERT on a connection (sys_identity): its statement and a row per inserted row (its key and Success).</summary>
  internal sealed class LastOperationStatus {
    private readonly SqlParser parser;
    private readonly ItemList<IRow> results;

    public LastOperationStatus(SqlParser parser, ItemList<IRow> results) {
      this.parser = parser;
      this.results = results;
    }

    public SqlParser GetParser() { return parser; }
    /// <summary>
    /// Both read through the parser, so they need a non-null one.
    /// </summary>
    public SqlTable GetTable() { return parser.GetStatement().GetTable(); }
    public string GetBatchName() { return parser.GetStatement().GetTableName(); }
    public ItemList<IRow> GetResults() { return results; }
  }
}
