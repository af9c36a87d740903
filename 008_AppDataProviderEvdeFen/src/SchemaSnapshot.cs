/*
 * Holds the cached tables, views and procedures of one schema. Each kind has its own map keyed by
 * upper-cased name, its own load time, its own state number, and a map of names that were asked
 * for but not found. The Load methods stamp the load time from Clock.B and fill the maps. The Find
 * methods answer from those maps, or return null when the load is too old or the name cannot be
 * settled. ClearExpired empties any kind whose load is older than maxAge and puts its state back
 * to 1. All three kinds follow the same code paths.
 */
using EvdeFen.Sql;
using System;

namespace App.DataProvider.EvdeFen
{
    internal sealed class SchemaSnapshot : CachedSchemaBase
    {
        /// <summary>
        /// Load times start at 0 and are set only by the Load methods. IsOlderThan measures each
        /// kind's age from these fields, not from the base createdAt.
        /// </summary>
        private long tablesLoadedAt = 0L;

        private long viewsLoadedAt = 0L;

        private long proceduresLoadedAt = 0L;

        private SchemaInfo schemaInfo;

        /// <summary>
        /// Each state is set to 1 here and by ClearExpired, and to 2 or 3 by the marking setters.
        /// The Find methods treat 3 as permission to list everything and to report an unknown name
        /// as absent.
        /// </summary>
        private int tablesState;

        private int viewsState;

        private int proceduresState;

        /// <summary>
        /// Keys are upper-cased names that a Load call was asked for but did not find among the
        /// items it had after loading.
        /// </summary>
        private KeyValueMap<string, string> missingTables;

        private KeyValueMap<string, string> missingViews;

        private KeyValueMap<string, string> missingProcedures;

        /// <summary>
        /// These maps are public fields, so outside code can read or change them directly. The Find
        /// methods build new lists, but put the stored objects themselves into them.
        /// </summary>
        public KeyValueMap<string, TableInfo> Tables;

        public KeyValueMap<string, TableInfo> Views;

        public KeyValueMap<string, SpInfo> procedures;

        public SchemaSnapshot(SchemaInfo schemaInfo, string databaseName, string ownerName) : base(databaseName, ownerName)
        {
            this.schemaInfo = schemaInfo;
            // The lookup name is the schema name from SchemaInfo, or the owner name when that is
            // null. For example, owner 'dbo' with no schema name gives 'DBO'.
            bool flag = schemaInfo.GetSchemaName() == null;
            if (flag)
            {
                base.NormalizedName = CachedSchemaBase.Normalize(base.OwnerName);
            }
            else
            {
                base.NormalizedName = CachedSchemaBase.Normalize(schemaInfo.GetSchemaName());
            }
            this.tablesState = 1;
            this.viewsState = 1;
            this.proceduresState = 1;
            this.Tables = new KeyValueMap<string, TableInfo>();
            this.Views = new KeyValueMap<string, TableInfo>();
            this.procedures = new KeyValueMap<string, SpInfo>();
            this.missingTables = new KeyValueMap<string, string>();
            this.missingViews = new KeyValueMap<string, string>();
            this.missingProcedures = new KeyValueMap<string, string>();
        }

        public void ClearExpired(int maxAge)
        {
            // Each kind is checked on its own, so stale views can be dropped while tables stay.
            // Clearing also empties that kind's not-found map, so an old miss is not reported
            // after expiry.
            bool flag = this.IsOlderThan(this.tablesLoadedAt, maxAge);
            if (flag)
            {
                this.Tables.Clear();
                this.missingTables.Clear();
                this.tablesState = 1;
            }
            flag = this.IsOlderThan(this.viewsLoadedAt, maxAge);
            if (flag)
            {
                this.Views.Clear();
                this.missingViews.Clear();
                this.viewsState = 1;
            }
            flag = this.IsOlderThan(this.proceduresLoadedAt, maxAge);
            if (flag)
            {
                this.procedures.Clear();
                this.missingProcedures.Clear();
                this.proceduresState = 1;
            }
        }

        /// <summary>
        /// Returns the SchemaInfo given at construction; TableSchema.GetSchemas collects these.
        /// </summary>
        public SchemaInfo GetSchemaInfo()
        {
            return this.schemaInfo;
        }

        public new void Normalize(string tableName)
        {
            // Sets tablesState only: null gives 3 and any other name gives 2. Unlike
            // DatabaseSchema.MarkLoaded, this overwrites a previous 3.
            this.tablesState = ((tableName == null) ? 3 : 2);
        }

        /// <summary>
        /// Views follow the same rule as tables: null gives 3 and a name gives 2, overwriting any
        /// earlier value.
        /// </summary>
        public void MarkViewsLoaded(string viewName)
        {
            this.viewsState = ((viewName == null) ? 3 : 2);
        }

        public void MarkProceduresLoaded(string procedureName)
        {
            this.proceduresState = ((procedureName == null) ? 3 : 2);
        }

        public void LoadTables(string tableName, TableInfo[] tables)
        {
            // The stamp is taken before filling. The age therefore counts from the start of this
            // load and applies to every table already in the map, not only those passed now.
            this.tablesLoadedAt = Clock.B();
            for (int i = 0; i < tables.Length; i++)
            {
                // Keys are upper-cased, so 'orders' and 'Orders' land on the same key. For a key
                // that already exists, S is called on it before o stores the new TableInfo.
                string text = CachedSchemaBase.Normalize(tables[i].GetTableName());
                bool flag = !this.Tables.ContainsKey(text);
                if (flag)
                {
                    this.Tables.o(text, tables[i]);
                }
                else
                {
                    this.Tables.S(text);
                    this.Tables.o(text, tables[i]);
                }
            }
            // A requested name that is still absent from Tables after this load is recorded in
            // missingTables. If it is present, missingTables.S is called on its key. For example,
            // LoadTables("t9", an empty array) stores key 'T9' with value 't9'.
            bool flag2 = tableName != null;
            if (flag2)
            {
                string text = CachedSchemaBase.Normalize(tableName);
                bool flag3 = !this.Tables.ContainsKey(text);
                if (flag3)
                {
                    this.missingTables.o(text, tableName);
                }
                else
                {
                    this.missingTables.S(text);
                }
            }
        }

        public void LoadViews(string viewName, TableInfo[] views)
        {
            // Views mirror LoadTables, using viewsLoadedAt, Views and missingViews.
            this.viewsLoadedAt = Clock.B();
            for (int i = 0; i < views.Length; i++)
            {
                string text = CachedSchemaBase.Normalize(views[i].GetTableName());
                bool flag = !this.Views.ContainsKey(text);
                if (flag)
                {
                    this.Views.o(text, views[i]);
                }
                else
                {
                    this.Views.S(text);
                    this.Views.o(text, views[i]);
                }
            }
            bool flag2 = viewName != null;
            if (flag2)
            {
                string text = CachedSchemaBase.Normalize(viewName);
                bool flag3 = !this.Views.ContainsKey(text);
                if (flag3)
                {
                    this.missingViews.o(text, viewName);
                }
                else
                {
                    this.missingViews.S(text);
                }
            }
        }

        public void LoadProcedures(string procedureName, SpInfo[] procedureInfos)
        {
            // Procedures mirror LoadTables, keyed by the upper-cased GetProcedureName of each
            // SpInfo.
            this.proceduresLoadedAt = Clock.B();
            for (int i = 0; i < procedureInfos.Length; i++)
            {
                string text = CachedSchemaBase.Normalize(procedureInfos[i].GetProcedureName());
                bool flag = !this.procedures.ContainsKey(text);
                if (flag)
                {
                    this.procedures.o(text, procedureInfos[i]);
                }
                else
                {
                    this.procedures.S(text);
                    this.procedures.o(text, procedureInfos[i]);
                }
            }
            bool flag2 = procedureName != null;
            if (flag2)
            {
                string text = CachedSchemaBase.Normalize(procedureName);
                bool flag3 = !this.procedures.ContainsKey(text);
                if (flag3)
                {
                    this.missingProcedures.o(text, procedureName);
                }
                else
                {
                    this.missingProcedures.S(text);
                }
            }
        }

        public ItemList<TableInfo> FindTables(string tableName, int maxAge)
        {
            // Once tablesLoadedAt is more than maxAge * 1000 behind Clock.B, the result is null
            // whatever the map holds. For example, maxAge 60 allows a gap of up to 60000.
            bool flag = this.IsOlderThan(this.tablesLoadedAt, maxAge);
            ItemList<TableInfo> result;
            if (flag)
            {
                result = null;
            }
            else
            {
                bool flag2 = tableName == null;
                if (flag2)
                {
                    // Listing every table is allowed only in state 3. In any other state the
                    // result is null, even when some tables were loaded by name.
                    bool flag3 = this.tablesState != 3;
                    if (flag3)
                    {
                        result = null;
                    }
                    else
                    {
                        // Each value AV yields is cast to string and used as a key back into
                        // Tables to collect the stored TableInfo.
                        ItemEnumerator enumerator = this.Tables.Q();
                        ItemList<TableInfo> list = new ItemList<TableInfo>();
                        while (enumerator.AY())
                        {
                            string key = (string)enumerator.AV();
                            list.Add(this.Tables.d(key));
                        }
                        result = list;
                    }
                }
                else
                {
                    tableName = CachedSchemaBase.Normalize(tableName);
                    // A name that LoadTables recorded as not found gives an empty list rather than
                    // null. The miss map is checked before Tables.
                    bool flag4 = this.missingTables.ContainsKey(tableName);
                    if (flag4)
                    {
                        result = new ItemList<TableInfo>();
                    }
                    else
                    {
                        bool flag5 = this.Tables.ContainsKey(tableName);
                        if (flag5)
                        {
                            ItemList<TableInfo> list = new ItemList<TableInfo>();
                            // A hit returns a one-element list holding the stored TableInfo
                            // itself.
                            list.Add(this.Tables.d(tableName));
                            result = list;
                        }
                        else
                        {
                            // For a name found in neither map, state 3 makes the answer an empty
                            // list and any other state makes it null. In this branch, null means
                            // the name was neither loaded nor recorded as missing and the table
                            // list was not marked 3.
                            bool flag6 = this.tablesState == 3;
                            if (flag6)
                            {
                                result = new ItemList<TableInfo>();
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public ItemList<TableInfo> FindViews(string viewName, int maxAge)
        {
            // FindViews repeats FindTables step for step, using viewsLoadedAt, viewsState, Views
            // and missingViews.
            bool flag = this.IsOlderThan(this.viewsLoadedAt, maxAge);
            ItemList<TableInfo> result;
            if (flag)
            {
                result = null;
            }
            else
            {
                bool flag2 = viewName == null;
                if (flag2)
                {
                    bool flag3 = this.viewsState != 3;
                    if (flag3)
                    {
                        result = null;
                    }
                    else
                    {
                        ItemEnumerator enumerator = this.Views.Q();
                        ItemList<TableInfo> list = new ItemList<TableInfo>();
                        while (enumerator.AY())
                        {
                            string key = (string)enumerator.AV();
                            list.Add(this.Views.d(key));
                        }
                        result = list;
                    }
                }
                else
                {
                    viewName = CachedSchemaBase.Normalize(viewName);
                    bool flag4 = this.missingViews.ContainsKey(viewName);
                    if (flag4)
                    {
                        result = new ItemList<TableInfo>();
                    }
                    else
                    {
                        bool flag5 = this.Views.ContainsKey(viewName);
                        if (flag5)
                        {
                            ItemList<TableInfo> list = new ItemList<TableInfo>();
                            list.Add(this.Views.d(viewName));
                            result = list;
                        }
                        else
                        {
                            bool flag6 = this.viewsState == 3;
                            if (flag6)
                            {
                                result = new ItemList<TableInfo>();
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
            }
            return result;
        }

        public ItemList<SpInfo> FindProcedures(string procedureName, int maxAge)
        {
            // FindProcedures repeats FindTables with the procedure fields. The single-name case
            // returns at most one SpInfo.
            bool flag = this.IsOlderThan(this.proceduresLoadedAt, maxAge);
            ItemList<SpInfo> result;
            if (flag)
            {
                result = null;
            }
            else
            {
                bool flag2 = procedureName == null;
                if (flag2)
                {
                    bool flag3 = this.proceduresState != 3;
                    if (flag3)
                    {
                        result = null;
                    }
                    else
                    {
                        ItemEnumerator enumerator = this.procedures.Q();
                        ItemList<SpInfo> list = new ItemList<SpInfo>();
                        while (enumerator.AY())
                        {
                            string key = (string)enumerator.AV();
                            list.Add(this.procedures.d(key));
                        }
                        result = list;
                    }
                }
                else
                {
                    procedureName = CachedSchemaBase.Normalize(procedureName);
                    // The name is upper-cased before both map checks, matching how LoadProcedures
                    // stored the keys.
                    bool flag4 = this.missingProcedures.ContainsKey(procedureName);
                    if (flag4)
                    {
                        result = new ItemList<SpInfo>();
                    }
                    else
                    {
                        bool flag5 = this.procedures.ContainsKey(procedureName);
                        if (flag5)
                        {
                            ItemList<SpInfo> list = new ItemList<SpInfo>();
                            list.Add(this.procedures.d(procedureName));
                            result = list;
                        }
                        else
                        {
                            bool flag6 = this.proceduresState == 3;
                            if (flag6)
                            {
                                result = new ItemList<SpInfo>();
                            }
                            else
                            {
                                result = null;
                            }
                        }
                    }
                }
            }
            return result;
        }

        private bool IsOlderThan(long loadedAt, int maxAge)
        {
            // A negative load time never counts as old. For example, with maxAge 60 a gap of 60001
            // from Clock.B is older, but 60000 is not.
            bool flag = loadedAt < 0L;
            bool result;
            if (flag)
            {
                result = false;
            }
            else
            {
                long num = Clock.B() - loadedAt;
                result = (num > (long)(maxAge * 1000));
            }
            return result;
        }
    }
}
