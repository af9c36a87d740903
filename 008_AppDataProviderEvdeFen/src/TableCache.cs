/*
 * Keeps copies of queried tables in a SQLite connection and answers SELECTs from them. Caches are
 * named and shared through a static map. Query and Invalidate both go through Execute, which holds
 * one lock shared by every cache. EnsureCached either reuses a fresh copy, or opens the SQLite
 * connection and has PopulateCache run a CACHE statement through the request's ResultSetFactory,
 * recording a CacheEntry per lowered table name. RunCachedQuery then rebuilds the SELECT for
 * SQLite and reads it back. Dropping the last entry, or a connection failure, calls Reset, which
 * discards the connection, stops the expiry monitor and clears the entries.
 */
using EvdeFen.Sql;
using System;
using System.Data;
using System.Runtime.CompilerServices;

namespace App.DataProvider.EvdeFen
{
    internal class TableCache
    {
        /// <summary>
        /// Holds one TableCache per name for the process. Access to this map is locked on the map
        /// object itself, separately from syncRoot.
        /// </summary>
        private static KeyValueMap<string, TableCache> instances = new KeyValueMap<string, TableCache>();

        private bool useDefaultExpiry = true;

        /// <summary>
        /// Stays -1 until SetExpiry is called. While useDefaultExpiry is true, EnsureCached takes
        /// the expiry from the factory's C() instead.
        /// </summary>
        private int expirySeconds = -1;

        /// <summary>
        /// Static, so Execute and GetEntryNames serialize across every TableCache, not just this
        /// one.
        /// </summary>
        private static object syncRoot = new object();

        /// <summary>
        /// Keyed by lower-cased table name. For example, 'Orders' is stored and looked up as
        /// 'orders' by AddEntry, GetEntry, ContainsEntry and DropTable.
        /// </summary>
        private KeyValueMap<string, CacheEntry> entries = new KeyValueMap<string, CacheEntry>();

        private CacheExpiryMonitor monitor = null;

        private DatabaseConnection connection = null;

        /// <summary>
        /// Private, so instances come only from GetOrCreate. The monitor holds a reference back to
        /// this cache.
        /// </summary>
        private TableCache()
        {
            this.monitor = new CacheExpiryMonitor(this);
        }

        public static TableCache Find(string name)
        {
            TableCache cache;
            lock (TableCache.instances)
            {
                cache = TableCache.instances.d(name);
            }
            return cache;
        }

        public void SetExpiry(int seconds)
        {
            this.expirySeconds = seconds;
            this.useDefaultExpiry = false;
        }

        public static TableCache GetOrCreate(string name)
        {
            TableCache existing;
            lock (TableCache.instances)
            {
                // The check and the insert happen under one lock, so two callers with the same
                // name get the same instance.
                bool flag = TableCache.instances.ContainsKey(name);
                if (flag)
                {
                    existing = TableCache.instances.d(name);
                }
                else
                {
                    TableCache cache = new TableCache();
                    TableCache.instances.o(name, cache);
                    existing = cache;
                }
            }
            return existing;
        }

        public void Invalidate(string tableName)
        {
            try
            {
                // Goes through Execute to take the syncRoot lock. Any failure while dropping is
                // swallowed, so no exception leaves this method, including when the monitor's
                // timer calls it.
                this.Execute(1, tableName);
            }
            catch (Exception)
            {
            }
        }

        public string[] GetEntryNames()
        {
            ItemList<string> list = new ItemList<string>();
            lock (TableCache.syncRoot)
            {
                // The names are copied out under syncRoot, so the monitor iterates its own array
                // while Execute changes entries.
                ItemEnumerator enumerator = this.entries.Q();
                while (enumerator.AY())
                {
                    list.Add((string)enumerator.AV());
                }
            }
            return list.u(typeof(string));
        }

        public CacheEntry GetEntry(string tableName)
        {
            return this.entries.d(tableName.ToLower());
        }

        public IResultSet Query(QueryRequest request)
        {
            return this.ExecuteQuery(0, request);
        }

        public IResultSet ExecuteQuery(int mode, QueryRequest request)
        {
            IResultSet result;
            // Requests that use a server-side function return null without touching the cache.
            if (this.UsesServerSideFunctions(request))
            {
                result = null;
            }
            else
            {
                object obj = this.Execute(mode, request);
                bool flag = obj == null;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = (IResultSet)obj;
                }
            }
            return result;
        }

        private bool UsesServerSideFunctions(QueryRequest request)
        {
            SqlQueryStatement select = request.GetQuery().GetSelect();
            bool result;
            if (select != null)
            {
                // A request counts as using one if the SELECT's GetColumns returns a non-empty
                // collection for any name in this list; the first hit returns true.
                string[] serverSideFunctions = request.e().xk().GetServerSideFunctions();
                foreach (string column_name in serverSideFunctions)
                {
                    SqlCollection<SqlColumn> columns = select.GetColumns(column_name, null);
                    bool flag = columns != null && columns.Size() > 0;
                    if (flag)
                    {
                        result = true;
                        return result;
                    }
                }
            }
            result = false;
            return result;
        }

        public bool ContainsEntry(string tableName)
        {
            return this.entries.ContainsKey(tableName.ToLower());
        }

        private bool PopulateCache(int mode, QueryRequest request, int expiry)
        {
            bool result;
            if (this.connection == null)
            {
                result = false;
            }
            else
            {
                SqlParser query = request.GetQuery();
                if (query.GetSelect() == null)
                {
                    result = false;
                }
                else
                {
                    try
                    {
                        this.connection.v();
                        string name = query.GetSelect().GetTable().GetName();
                        string schema = query.GetSelect().GetTable().GetSchema();
                        SqlParser sqlParser = null;
                        QueryParameterCollection queryParameterCollection = null;
                        // Modes 2 and 3 cache the request's own statement, rebuilt by SqlBuilder
                        // and sent with the request's parameters. Other modes select every column
                        // of the table.
                        if (mode == 2 || mode == 3)
                        {
                            sqlParser = SqlParser.Parse("CACHE " + SqlBuilder.CreateBuilder().Build(query.GetStatement()));
                            queryParameterCollection = request.GetCommandParameters();
                        }
                        else
                        {
                            // Brackets quote the names and any ']' is doubled, so a name a]b
                            // becomes [a]]b]. The schema part is added only when fx is false for
                            // it.
                            sqlParser = SqlParser.Parse("CACHE WITH TRUNCATE SELECT * FROM " + ((!StringUtil.fx(schema)) ? ("[" + schema.Replace("]", "]]") + "]") : "") + "[" + name.Replace("]", "]]") + "]");
                        }
                        IResultSet resultSet = null;
                        int num = 0;
                        try
                        {
                            ResultSetFactory factory = request.e().xd();
                            // Mode 3 uses the factory's X and other modes use its d. Each receives
                            // the CACHE statement and the parameters, which are null outside modes
                            // 2 and 3.
                            bool flag = mode == 3;
                            if (flag)
                            {
                                resultSet = factory.X(null, this.connection, sqlParser.GetCache(), queryParameterCollection);
                            }
                            else
                            {
                                resultSet = factory.d(null, this.connection, sqlParser.GetCache(), queryParameterCollection);
                            }
                            num = resultSet.GetRowsAffected();
                        }
                        finally
                        {
                            // Closing is guarded and its errors ignored, so a close failure cannot
                            // replace the row count or an exception already in flight.
                            bool flag2 = resultSet != null;
                            if (flag2)
                            {
                                try
                                {
                                    resultSet.Close();
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        // A count of 0 or less drops the table name from the cache and returns
                        // false, which makes RunCachedQuery return null.
                        bool flag3 = num <= 0;
                        if (flag3)
                        {
                            this.DropTable(name);
                            result = false;
                        }
                        else
                        {
                            // The entry stores the expiry that EnsureCached chose, and
                            // StartMonitor creates the timer only if none exists.
                            this.AddEntry(name, expiry);
                            result = true;
                        }
                    }
                    finally
                    {
                        try
                        {
                            this.connection.X();
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return result;
        }

        private void AddEntry(string tableName, int expiry)
        {
            this.entries.o(tableName.ToLower(), new CacheEntry(expiry));
            this.monitor.StartMonitor();
        }

        private object Execute(int mode, object state)
        {
            object t = TableCache.syncRoot;
            object result;
            lock (t)
            {
                // Mode 1 only drops the named table; every other mode runs a query. Both paths run
                // under syncRoot.
                if (mode != 1)
                {
                    result = this.RunCachedQuery(mode, state);
                }
                else
                {
                    string tableName = (string)state;
                    this.DropTable(tableName);
                    result = null;
                }
            }
            return result;
        }

        private object RunCachedQuery(int mode, object state)
        {
            QueryRequest request = (QueryRequest)state;
            SqlParser query = request.GetQuery();
            string tableName = query.GetSelect().GetTableName();
            ConnectionContext context = request.e();
            object result;
            // EnsureCached either confirms a fresh copy or populates one. False means no copy is
            // available, and null is returned.
            if (!this.EnsureCached(request, mode))
            {
                result = null;
            }
            else
            {
                try
                {
                    try
                    {
                        this.connection.v();
                        // The SELECT is rebuilt with the Sqlite builder because it now runs
                        // against the SQLite connection.
                        string sql = SqlBuilder.CreateBuilder("Sqlite").Build(query.GetStatement());
                        IDataReader dataReader = this.connection.Q(sql, request.GetBehavior(), request.GetCommandParameters());
                        ItemList<AKw> rows = ResultSetFactory.W(dataReader, context);
                        SchemaCollector collector = new SchemaCollector(context, dataReader, tableName);
                        query.GetStatement().Accept(collector);
                        bool flag = rows != null;
                        if (flag)
                        {
                            // Only a non-null row list produces a result; otherwise execution
                            // falls through to return null.
                            result = new CachedResultSet(rows, query.GetStatement(), context, request);
                            return result;
                        }
                    }
                    catch (Exception)
                    {
                        // A failed read drops the copy, so the next query finds no entry and
                        // repopulates it.
                        this.DropTable(tableName);
                    }
                }
                finally
                {
                    // DropTable may have called Reset, which sets connection to null, so the
                    // connection is checked before use.
                    bool flag2 = this.connection != null;
                    if (flag2)
                    {
                        this.connection.X();
                    }
                }
                result = null;
            }
            return result;
        }

        private void DropTable(string tableName)
        {
            // Without a connection there is nothing to drop, and entries are left untouched.
            bool flag = this.connection == null;
            if (!flag)
            {
                bool flag2 = this.entries.ContainsKey(tableName.ToLower());
                if (flag2)
                {
                    try
                    {
                        string query = "DROP TABLE [" + tableName.Replace("]", "]]") + "]";
                        this.connection.C(query, null);
                    }
                    catch (Exception)
                    {
                        // A failed DROP resets the whole cache. The entry key is still passed to
                        // entries.S afterwards.
                        this.Reset();
                    }
                    this.entries.S(tableName.ToLower());
                }
                // When entries.e() is 0 or less, Reset discards the connection and stops the
                // monitor, so the next query opens a new connection.
                bool flag3 = this.entries.e() <= 0;
                if (flag3)
                {
                    this.Reset();
                }
            }
        }

        private bool EnsureCached(QueryRequest request, int mode)
        {
            SqlQueryStatement select = request.GetQuery().GetSelect();
            ConnectionContext context = request.e();
            ResultSetFactory factory = context.xd();
            // For example, after SetExpiry(120) the value 120 is used, and it is passed to both
            // IsStale and the new CacheEntry.
            int num = this.useDefaultExpiry ? factory.C() : this.expirySeconds;
            bool result;
            // Only mode 0 reuses a copy: a fresh one returns true at once, and a stale one is
            // dropped and rebuilt. Every other mode goes on to repopulate.
            if (mode == 0 && this.ContainsEntry(select.GetTableName()))
            {
                CacheEntry entry = this.GetEntry(select.GetTableName());
                bool flag = entry.IsStale(num);
                if (!flag)
                {
                    result = true;
                    return result;
                }
                this.DropTable(select.GetTableName());
            }
            string text = context.GetConnectionProperty("QueryCacheLocation");
            // A missing or empty QueryCacheLocation property falls back to :memory:, which gives
            // the data source file::memory:.
            bool flag2 = text == null || text.Length <= 0;
            if (flag2)
            {
                text = ":memory:";
            }
            try
            {
                // The connection is created once and kept until Reset clears it.
                bool flag3 = this.connection == null;
                if (flag3)
                {
                    this.connection = new DatabaseConnection("Community.CsharpSqlite.SQLiteClient.SqliteConnection", "data source=file:" + text);
                    this.connection.SetConnection(context);
                    this.connection.v();
                    this.connection.bbg = context;
                }
            }
            catch (Exception)
            {
                // On failure the cache is reset before throwing, so a later call retries the
                // connection from scratch.
                this.Reset();
                string text2 = "ConnectionException";
                string text3 = "Unable to establish a connection. The following drivers are supported with QueryCache: [{0}].";
                object[] array = new object[1];
                array[0] = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                throw MessageFormatter.y(text2, text3, array);
            }
            result = this.PopulateCache(mode, request, num);
            return result;
        }

        private void Reset()
        {
            try
            {
                bool flag = this.connection != null;
                if (flag)
                {
                    // Errors from p are ignored, so the fields below are cleared in every case.
                    this.connection.p();
                }
            }
            catch (Exception)
            {
            }
            this.connection = null;
            this.monitor.StopMonitor();
            this.entries.Clear();
        }
    }
}
