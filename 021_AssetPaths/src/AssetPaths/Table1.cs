/*
 * Copies whole tables or single query results from a data connection into a SQLite database and
 * answers later SELECTs from that copy. Named QueryCache instances live in a static map guarded by
 * its own lock, while each instance serialises its reads and drops on syncRoot through Dispatch. A
 * read goes Fetch, then Dispatch, then ReadFromCache, then EnsureCached, which opens the SQLite
 * client on first use and loads data through LoadTable. RegisterTable records a TableCacheEntry
 * and starts a CacheExpiryTimer whose ticks invalidate entries past their lifetime. Reset tears
 * everything down when SQLite fails or g() reports no tables.
 */
using System;
using EvdeFen.Sql;

namespace AssetPaths {
  internal class QueryCache {
    /// <summary>
    /// Shared by every caller and locked on itself in GetInstance and GetOrCreate; syncRoot guards
    /// each instance's tables and SQLite client instead.
    /// </summary>
    private static AliasDictionary<string, QueryCache> instances = new AliasDictionary<string, QueryCache>();
    private static object syncRoot = new object();

    /// <summary>
    /// While true, EnsureCached takes the expiry from the connection's provider on every call.
    /// SetExpiry switches to expirySeconds, where -1 means an entry never goes stale.
    /// </summary>
    private bool useDefaultExpiry = true;
    private int expirySeconds = -1;
    /// <summary>
    /// Keys are lower-cased table names.
    /// </summary>
    private AliasDictionary<string, TableCacheEntry> tables = new AliasDictionary<string, TableCacheEntry>();
    private CacheExpiryTimer timer = null;
    private SqliteClient sqlite = null;

    private QueryCache() {
      timer = new CacheExpiryTimer(this);
    }

    /// <summary>
    /// Returns whatever the map holds for name without creating anything; since the constructor is
    /// private, GetOrCreate is the only creator.
    /// </summary>
    public static QueryCache GetInstance(string name) {
      lock (instances) {
        return instances.U(name);
      }
    }

    public void SetExpiry(int seconds) {
      this.expirySeconds = seconds;
      useDefaultExpiry = false;
    }

    public static QueryCache GetOrCreate(string name) {
      lock (instances) {
        if (instances.ContainsKey(name)) {
          return instances.U(name);
        }
        QueryCache cache = new QueryCache();
        instances.L(name, cache);
        return cache;
      }
    }

    /// <summary>
    /// Runs mode 1 of Dispatch, a drop under syncRoot. Exceptions are swallowed, so nothing
    /// propagates out of the timer callback that calls this.
    /// </summary>
    public void Invalidate(string tableName) {
      try {
        Dispatch(1, tableName);
      } catch (Exception) {
      }
    }

    public string[] GetKeys() {
      lock (syncRoot) {
        ItemList<string> keys = new ItemList<string>();
        Cursor cursor = tables.H();
        while (cursor.Op()) {
          keys.Add((string)cursor.Ou());
        }
        return keys.I(typeof(string));
      }
    }

    public TableCacheEntry GetEntry(string tableName) {
      lock (syncRoot) {
        return tables.U(tableName.ToLower());
      }
    }

    public IResultSet ExecuteQuery(CacheCommand command) {
      return Fetch(0, command);
    }

    /// <summary>
    /// Mode 0 can reuse an already cached table; modes 2 and 3 cache the statement itself through
    /// LoadTable on every call. A SELECT using a server-side function returns null before any
    /// locking or SQLite work.
    /// </summary>
    public IResultSet Fetch(int mode, CacheCommand command) {
      if (UsesServerSideFunction(command)) {
        return null;
      }
      object result = Dispatch(mode, command);
      if (result == null) {
        return null;
      }
      return (IResultSet)result;
    }

    /// <summary>
    /// Asks the SELECT for columns using each function name the connection reports, and a single
    /// non-empty hit is enough. A query without a SELECT never counts.
    /// </summary>
    private bool UsesServerSideFunction(CacheCommand command) {
      SqlQueryStatement select = command.GetQuery().GetSelect();
      if (select != null) {
        string[] functions = command.I().XX().GetServerSideFunctions();
        foreach (string function in functions) {
          SqlCollection<SqlColumn> columns = select.GetColumns(function, (string)null);
          if (columns != null && columns.Size() > 0) {
            return true;
          }
        }
      }
      return false;
    }

    public bool IsCached(string tableName) {
      return tables.ContainsKey(tableName.ToLower());
    }

    /// <summary>
    /// Modes 2 and 3 cache the command's own statement, re-rendered and prefixed with CACHE,
    /// together with its parameters. Other modes copy the whole table: schema "dbo" and table
    /// "Orders" give CACHE WITH TRUNCATE SELECT * FROM [dbo].[Orders]. Mode 3 goes through
    /// provider.e and the rest through provider.U.
    /// </summary>
    private bool LoadTable(int mode, CacheCommand command, int expiry) {
      if (sqlite == null) {
        return false;
      }
      SqlParser query = command.GetQuery();
      if (query.GetSelect() == null) {
        return false;
      }
      try {
        sqlite.v();
        string tableName = query.GetSelect().GetTable().GetName();
        string schemaName = query.GetSelect().GetTable().GetSchema();
        SqlParser cacheQuery = null;
        QueryParameterCollection parameters = null;
        if (mode == 2 || mode == 3) {
          cacheQuery = SqlParser.Parse("CACHE " + SqlBuilder.CreateBuilder().Build(query.GetStatement()));
          parameters = command.GetCommandParameters();
        } else {
          cacheQuery = SqlParser.Parse("CACHE WITH TRUNCATE SELECT * FROM "
              + (!TextHelper.lV(schemaName) ? "[" + schemaName + "]." : "")
              + "[" + tableName + "]");
        }
        IResultSet result = null;
        int rowsAffected = 0;
        try {
          CacheProvider provider = command.I().Qm();
          if (mode == 3) {
            result = provider.e(null, sqlite, cacheQuery.GetCache(), parameters);
          } else {
            result = provider.U((string)null, sqlite, cacheQuery.GetCache(), parameters);
          }
          rowsAffected = result.GetRowsAffected();
        } finally {
          // The result is closed whether or not execution succeeded, and close errors are dropped
          // so they cannot replace an earlier exception.
          if (result != null) {
            try {
              result.Close();
            } catch (Exception) {
            }
          }
        }
        // When no rows were affected, any earlier registration is discarded through DropTable and
        // the caller gets false.
        if (rowsAffected <= 0) {
          DropTable(tableName);
          return false;
        }
        RegisterTable(tableName, expiry);
        return true;
      } finally {
        try {
          // Pairs with the sqlite.v() above and runs on every exit path, including exceptions.
          sqlite.r();
        } catch (Exception) {
        }
      }
    }

    /// <summary>
    /// The key is lower-cased to match GetEntry and IsCached. StartTimer does nothing if a timer
    /// already exists.
    /// </summary>
    private void RegisterTable(string tableName, int expiry) {
      tables.L(tableName.ToLower(), new TableCacheEntry(expiry));
      timer.StartTimer();
    }

    /// <summary>
    /// All table state changes pass through here under syncRoot, so drops from the timer and query
    /// reads never interleave.
    /// </summary>
    private object Dispatch(int mode, object argument) {
      lock (syncRoot) {
        if (mode == 1) {
          DropTable((string)argument);
          return null;
        }
        return ReadFromCache(mode, argument);
      }
    }

    /// <summary>
    /// The table name is read before EnsureCached so the catch can drop it. The statement is
    /// rendered in the Sqlite dialect and run with the command's behavior and parameters, and any
    /// failure drops the table and falls through to null. sqlite is checked in finally because that
    /// DropTable can call Reset, which sets sqlite to null.
    /// </summary>
    private object ReadFromCache(int mode, object argument) {
      CacheCommand command = (CacheCommand)argument;
      SqlParser query = command.GetQuery();
      string tableName = query.GetSelect().GetTableName();
      DataConnection connection = command.I();
      if (!EnsureCached(command, mode)) {
        return null;
      }
      try {
        try {
          sqlite.v();
          string sql = SqlBuilder.CreateBuilder("Sqlite").Build(query.GetStatement());
          System.Data.IDataReader reader = sqlite.U(sql, (System.Data.CommandBehavior)command.GetBehavior(), command.GetCommandParameters());
          ItemList<CachedRow> rows = CacheProvider.t(reader, connection);
          StatementVisitor visitor = new StatementVisitor(connection, reader, tableName);
          query.GetStatement().Accept(visitor);
          if (rows != null) {
            return new CachedReader(rows, query.GetStatement(), connection, command);
          }
        } catch (Exception) {
          DropTable(tableName);
        }
      } finally {
        if (sqlite != null) {
          sqlite.r();
        }
      }
      return null;
    }

    /// <summary>
    /// Only a table this instance registered gets a DROP. Embedded double quotes are doubled, so
    /// the name my"t becomes "my""t". A failed DROP resets the whole instance.
    /// </summary>
    private void DropTable(string tableName) {
      if (sqlite == null) {
        return;
      }
      if (tables.ContainsKey(tableName.ToLower())) {
        try {
          string sql = "DROP TABLE \"" + tableName.Replace("\"", "\"\"") + "\"";
          sqlite.b(sql, (QueryParameterCollection)null);
        } catch (Exception) {
          Reset();
        }
        tables.L(tableName.ToLower());
      }
      // This check also runs when the name was not registered, so once g() reports zero, Reset
      // closes SQLite and stops the timer.
      if (tables.g() <= 0) {
        Reset();
      }
    }

    /// <summary>
    /// In mode 0, a registered table that is not stale for the current expiry answers without
    /// reloading, while a stale one is dropped and reloaded. Any other mode reloads on every call.
    /// </summary>
    private bool EnsureCached(CacheCommand command, int mode) {
      SqlQueryStatement select = command.GetQuery().GetSelect();
      DataConnection connection = command.I();
      CacheProvider provider = connection.Qm();
      int expiry = useDefaultExpiry ? provider.q() : this.expirySeconds;
      if (mode == 0 && IsCached(select.GetTableName())) {
        TableCacheEntry entry = this.GetEntry(select.GetTableName());
        if (!entry.IsStale(expiry)) {
          return true;
        }
        DropTable(select.GetTableName());
      }
      // A missing or empty QueryCacheLocation gives an in-memory database with data
      // source=file::memory:.
      string location = connection.GetConnectionProperty("QueryCacheLocation");
      if (location == null || location.Length <= 0) {
        location = ":memory:";
      }
      try {
        if (sqlite == null) {
          sqlite = new SqliteClient("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + location);
          sqlite.SetConnection(connection);
          sqlite.v();
          sqlite.aua = connection;
        }
      } catch (Exception) {
        // A failed open resets state first, then throws what ErrorFactory.n returns, naming the
        // one supported driver.
        Reset();
        throw ErrorFactory.n("ConnectionException", "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].", new object[] { "Community.CsharpSqlite.SQLiteClient.SqliteConnection" });
      }
      return LoadTable(mode, command, expiry);
    }

    /// <summary>
    /// After Reset, the next EnsureCached opens a new SQLite client; the expiry settings are kept.
    /// </summary>
    private void Reset() {
      try {
        if (sqlite != null) {
          sqlite.f();
        }
      } catch (Exception) {
      }
      sqlite = null;
      timer.StopTimer();
      tables.Clear();
    }
  }

  /// <summary>
  /// Runs RemoveExpired on a thread-pool thread: System.Threading.Timer fires it at once, then
  /// every 15000 ms.
  /// </summary>
  internal sealed class CacheExpiryTimer {
    private QueryCache cache;
    private System.Threading.Timer timer = null;

    public CacheExpiryTimer(QueryCache cache) {
      this.cache = cache;
    }

    public void StartTimer() {
      if (timer == null) {
        timer = new System.Threading.Timer(new System.Threading.TimerCallback(OnTick), null, 0, 15000);
      }
    }

    /// <summary>
    /// GetKeys returns a copy taken under syncRoot, so a table dropped before GetEntry runs is
    /// skipped by the null check.
    /// </summary>
    private void RemoveExpired() {
      string[] keys = cache.GetKeys();
      foreach (string key in keys) {
        TableCacheEntry entry = cache.GetEntry(key);
        if (entry != null && entry.IsExpired()) {
          cache.Invalidate(key);
        }
      }
    }

    public void StopTimer() {
      if (timer != null) {
        timer.Dispose();
      }
      // Setting timer to null lets a later StartTimer create a new one.
      timer = null;
    }

    private void OnTick(object state) {
      RemoveExpired();
    }
  }

  /// <summary>
  /// Keeps its own lifetime for the timer through IsExpired, and can also be judged against a
  /// caller-supplied age through IsStale. In both, -1 means never, and a lifetime of 60 expires
  /// once the Clock.A() difference exceeds 60000.
  /// </summary>
  internal class TableCacheEntry {
    private long createdAt;
    private int lifetimeSeconds;

    public TableCacheEntry(int lifetimeSeconds) {
      createdAt = Clock.A();
      this.lifetimeSeconds = lifetimeSeconds;
    }

    public bool IsExpired() {
      if (lifetimeSeconds == -1) {
        return false;
      }
      long now = Clock.A();
      return now - createdAt > lifetimeSeconds * 1000;
    }

    public bool IsStale(int maxAge) {
      if (maxAge == -1) {
        return false;
      }
      long now = Clock.A();
      return now - createdAt > maxAge * 1000;
    }
  }
}
