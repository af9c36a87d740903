/*
 * Caches database metadata so that repeated lookups can skip a round trip. Column, index and
 * stored-procedure parameter arrays sit in three flat keyed tables of timestamped entries, keyed
 * by the upper-cased object name. Catalog, schema, table, view and procedure listings go into a
 * tree rooted at MetaInfoStorage, which holds CatalogInfoStorage nodes, which hold
 * SchemaInfoStorage nodes; each level is locked on its own object while it is read or changed.
 * Every getter returns null for a miss (absent, expired or incomplete data), so the caller is
 * expected to query the database and then call the matching setter; Clear prunes expired data.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace rfo170L
{
    /// <summary>
    /// Represents a cache entry
    /// </summary>
    internal sealed class CacheEntry
    {
        /// <summary>
        /// Insertion time in milliseconds, taken as DateTime.Now.Ticks divided by
        /// TicksPerMillisecond, so it is on the same scale as the clock reading in isExpired.
        /// </summary>
        public long time;
        /// <summary>
        /// Holds the cached array as an object; each getter casts it back to the array type its
        /// setter stored, so a table must only ever hold one element type.
        /// </summary>
        public Object value;

        /// <summary>
        /// Treats expire as seconds and compares it with the age of the entry in milliseconds.
        /// Example: an entry stamped 7,500 ms ago with expire 5 gives 7500 &gt; 5000, so it is
        /// expired; with expire 10 it gives 7500 &gt; 10000, false, so it is still valid. With
        /// expire 0 any entry older than one millisecond counts as expired.
        /// </summary>
        public bool isExpired(int expire)
        {
            // Reads the same local clock the setters use; a backward clock change can make elapsed
            // negative, and such an entry then reads as fresh.
            long elapsed = (DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond) - time;
            // The test is strictly greater, so an entry exactly expire seconds old is still valid.
            // expire * 1000 is computed in int before widening, so expire must stay at or below
            // 2147483 for the product to fit.
            return elapsed > expire * 1000;
        }
    }

    /// <summary>
    /// Per-connection cache in two tiers: flat name-keyed tables for column, index and parameter
    /// data, and the metaInfoStorage tree for listings filtered by catalog, schema and name
    /// pattern. Readers signal a miss with null and never fetch from the database themselves.
    /// </summary>
    internal class MetaInfoCache
    {
        /// <summary>
        /// Used only to supply the default catalog and schema name when an incoming object or
        /// argument carries none.
        /// </summary>
        private IDataConnection conn;
        /// <summary>
        /// Column arrays keyed by the upper-cased table name; this is the only flat table that
        /// Clear prunes.
        /// </summary>
        private HashtableEx<string, CacheEntry> cachedMetaInfo = new HashtableEx<string, CacheEntry>();
        /// <summary>
        /// Parameter arrays keyed by the upper-cased procedure name.
        /// </summary>
        private HashtableEx<string, CacheEntry> cachedProcedureInfo = new HashtableEx<string, CacheEntry>();
        /// <summary>
        /// Index arrays keyed by the upper-cased table name.
        /// </summary>
        private HashtableEx<string, CacheEntry> cachedIndexInfo = new HashtableEx<string, CacheEntry>();
        /// <summary>
        /// Root of the listing tree, and also the lock object for catalog creation and the
        /// catalog-level walks, so the same instance must stay in place for the whole life of the
        /// cache.
        /// </summary>
        private MetaInfoStorage metaInfoStorage = null;

        public MetaInfoCache(IDataConnection c)
        {
            this.conn = c;
            // Built once here; every lock (metaInfoStorage) in this class relies on this one
            // instance.
            metaInfoStorage = new MetaInfoStorage(this.conn);
        }

        /// <summary>
        /// Removes expired items
        /// </summary>
        private void removeExpired(HashtableEx<string, CacheEntry> cachedMetaInfo, int expire)
        {
            // The parameter hides the field of the same name, so the table pruned is whichever one
            // the caller passes in; Clear passes the column table.
            foreach (var tableName in cachedMetaInfo.Keys)
            {
                var item = cachedMetaInfo[tableName];
                // Uses the same seconds-based rule as the getters, so an entry a getter would
                // reject is the one removed here.
                if (item.isExpired(expire))
                {
                    cachedMetaInfo.Remove(tableName);
                }
            }
        }

        /// <summary>
        /// Removes expired items
        /// </summary>
        /// <param name="storage"></param>
        /// <param name="expire"></param>
        private void removeExpired(MetaInfoStorage storage, int expire)
        {
            // Locks the storage object that the table, schema and procedure accessors also lock,
            // so pruning cannot interleave with their catalog-level work.
            lock (storage)
            {
                // storage.removeExpired is reached only when the storage itself reports expired
                // for this expire value; otherwise nothing in the tree is touched.
                if (storage.isExpired(expire))
                {
                    storage.removeExpired(expire);
                }
            }
        }

        /// <summary>
        /// Returns the cached column array, or null when nothing is stored under the name or the
        /// entry is older than expire seconds. An expired entry is only skipped here, not removed;
        /// it stays until Clear prunes it or a setter stores a new one.
        /// </summary>
        public ColumnInfo[] getCachedColumnInfo(string tableName, int expire)
        {
            // The key is upper-cased with the current culture, the same way setCachedColumnInfo
            // builds it, so "orders" and "ORDERS" hit the same entry; a null tableName throws
            // before any lookup.
            CacheEntry item = this.cachedMetaInfo[tableName.ToUpper()];

            // A null entry and an expired one both give null, so the caller cannot tell a missing
            // entry from a stale one.
            if (item != null && (!item.isExpired(expire)))
            {
                return (ColumnInfo[])item.value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stamps the entry with the current time and files it under the upper-cased table name,
        /// which is the key getCachedColumnInfo looks up.
        /// </summary>
        public void setCachedColumnInfo(string tableName, ColumnInfo[] cols)
        {
            CacheEntry item = new CacheEntry();
            item.value = cols;
            // Taken from the clock at insertion, so an entry's age counts from the moment it was
            // stored, not from when the data was read from the database.
            item.time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            this.cachedMetaInfo.Add(tableName.ToUpper(), item);
        }

        /// <summary>
        /// Same lookup as getCachedColumnInfo but against the index table; null means absent or
        /// older than expire seconds.
        /// </summary>
        public IndexInfo[] getCachedIndexInfo(string tableName, int expire)
        {
            CacheEntry item = this.cachedIndexInfo[tableName.ToUpper()];

            if (item != null && (!item.isExpired(expire)))
            {
                return (IndexInfo[])item.value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the index array with a fresh timestamp under the upper-cased table name.
        /// </summary>
        public void setCachedIndexInfo(string tableName, IndexInfo[] indexes)
        {
            CacheEntry item = new CacheEntry();
            item.value = indexes;
            item.time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            this.cachedIndexInfo.Add(tableName.ToUpper(), item);
        }

        /// <summary>
        /// Looks up parameter data by upper-cased procedure name; null means absent or expired.
        /// </summary>
        public SpParameterInfo[] getCachedSpParameterInfo(string name, int expire)
        {
            CacheEntry item = this.cachedProcedureInfo[name.ToUpper()];

            if (item != null && (!item.isExpired(expire)))
            {
                return (SpParameterInfo[])item.value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Stores the parameter array with a fresh timestamp under the upper-cased procedure name
        /// used by getCachedSpParameterInfo.
        /// </summary>
        public void setCachedSpParameterInfo(string procedureName, SpParameterInfo[] parameters)
        {
            CacheEntry item = new CacheEntry();
            item.value = parameters;
            item.time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            this.cachedProcedureInfo.Add(procedureName.ToUpper(), item);
        }

        /// <summary>
        /// Hands the name list to storage under the root lock; getCachedSchemaInfo later reads this
        /// same list back through getTableName and treats each entry as a catalog name.
        /// </summary>
        public void setTableName(string[] tableNames)
        {
            lock (metaInfoStorage)
            {
                this.metaInfoStorage.setTableName(tableNames);
            }
        }

        /// <summary>
        /// Returns whatever storage.getTableName yields for this expire value, read under the root
        /// lock so it cannot overlap setTableName.
        /// </summary>
        public string[] getCachedTableName(int expire)
        {
            lock (metaInfoStorage)
            {
                return this.metaInfoStorage.getTableName(expire);
            }
        }

        /// <summary>
        /// Two modes. With a null catalogName each schema is filed under its own catalog (or the
        /// connection's default), and only its name is recorded through createSchema. With a
        /// catalogName the whole array is stored on that one catalog through setSchemas.
        /// </summary>
        public void setCachedSchemaInfo(string catalogName, SchemaInfo[] schemas)
        {
            if (catalogName == null)
            {
                lock (metaInfoStorage)
                {
                    // Records the requested catalog name, null in this branch, on the root before
                    // any catalog is filled.
                    this.metaInfoStorage.setCatalogName(catalogName);
                }
                for (int i = 0; i < schemas.Length; i++)
                {
                    SchemaInfo schema = schemas[i];

                    // Add information for a database unspecified.
                    string schemaCatalog = schema.GetCatalogName();
                    // A schema that reports no catalog is filed under the connection's current
                    // catalog, so it can still be found under a real key.
                    if (schemaCatalog == null)
                    {
                        schemaCatalog = this.conn.GetCatalogName();
                    }

                    // The lookup runs without the root lock and only creation takes it, so two
                    // threads that both miss here can each call createCatalog for the same name.
                    CatalogInfoStorage catalog = metaInfoStorage.getCatalog(schemaCatalog);
                    if (catalog == null)
                    {
                        lock (metaInfoStorage)
                        {
                            catalog = metaInfoStorage.createCatalog(schemaCatalog);
                        }
                    }

                    // Schema-level changes lock the catalog node rather than the root, so work on
                    // other catalogs is not blocked.
                    lock (catalog)
                    {
                        // Called with null for every schema in this branch, before the schema name
                        // is registered.
                        catalog.setSchemaName(null);

                        string schemaSchemaName = schema.GetSchemaName();
                        if (schemaSchemaName == null)
                        {
                            // A schema that reports no name falls back to the connection's current
                            // schema.
                            schemaSchemaName = this.conn.GetSchemaName();
                        }
                        // Only the name is registered here; the SchemaInfo object itself is not
                        // handed to the catalog in this branch.
                        catalog.createSchema(schemaSchemaName);
                    }
                }
            }
            else
            {
                lock (metaInfoStorage)
                {
                    // Records the explicit catalog name on the root before the catalog node is
                    // found or created.
                    this.metaInfoStorage.setCatalogName(catalogName);
                }
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if (catalog == null)
                {
                    lock (metaInfoStorage)
                    {
                        catalog = metaInfoStorage.createCatalog(catalogName);
                        // setSchemaName(null) runs only for a newly created catalog; an existing
                        // one keeps whatever it already holds.
                        catalog.setSchemaName(null);
                    }
                }

                lock (catalog)
                {
                    // The whole array is handed to this one catalog, which is what
                    // getCachedSchemaInfo reads back through getSchemaInfo.
                    catalog.setSchemas(schemas);
                }
            }
        }

        /// <summary>
        /// Gathers schema info from one catalog, or from every cached catalog when catalogName is
        /// null. The result is all-or-nothing: if any catalog has no usable schema info, the whole
        /// call returns null rather than a partial list.
        /// </summary>
        public SchemaInfo[] getCachedSchemaInfo(string catalogName, int expire)
        {
            List<SchemaInfo> result = new List<SchemaInfo>();

            if (catalogName == null)
            {
                lock (metaInfoStorage)
                {
                    // The all-catalog path goes on only when getCatalogNum returns 3; any other
                    // value is a miss.
                    if (metaInfoStorage.getCatalogNum() != 3)
                    {
                        return null;
                    }

                    // The catalog names come from the list stored by setTableName, not from the
                    // catalog nodes themselves, and that list must itself be unexpired.
                    string[] catalogNames = metaInfoStorage.getTableName(expire);
                    if (catalogNames == null)
                    {
                        return null;
                    }

                    for (int i = 0; i < catalogNames.Length; i++)
                    {
                        CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogNames[i]);
                        // A single catalog returning null aborts with null even if earlier
                        // catalogs added entries to result.
                        List<SchemaInfo> info = catalog.getSchemaInfo(expire);
                        if (info == null)
                        {
                            return null;
                        }
                        result.AddRange(info);
                    }
                }
            }
            else
            {
                // The catalog is found without the root lock; only the read of its schema list
                // runs under the catalog lock.
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if (catalog == null)
                {
                    return null;
                }

                lock (catalog)
                {
                    List<SchemaInfo> info = catalog.getSchemaInfo(expire);
                    if (info == null)
                    {
                        return null;
                    }
                    result.AddRange(info);
                }
            }
            // An empty collected list is reported as null, so a catalog cached with zero schemas
            // looks the same as a miss.
            return result.Count == 0 ? null : result.ToArray();
        }

        /// <summary>
        /// Files table info in the tree. If the catalog or schema is not given, each table goes
        /// under its own catalog and schema (falling back to the connection defaults) and is keyed
        /// by its upper-cased name. Example: catalogName null, schemaName "S" and a table "Orders"
        /// in catalog "C" is stored under C/S as "ORDERS". If both are given, the whole array is
        /// stored under the pattern.
        /// </summary>
        public void setCachedTableInfo(string catalogName, string schemaName, string tableNamePattern,
            TableInfo[] tables)
        {
            // If the catalog name or the schema name is not specified.
            if ((catalogName == null) || (schemaName == null))
            {
                // Each table is processed on its own, so tables from several catalogs in one call
                // end up in separate subtrees.
                for (int i = 0; i < tables.Length; i++)
                {
                    TableInfo table = tables[i];
                    
                    // Get the catalog name.
                    string tableCatalog = catalogName;
                    // An explicit argument wins; the table's own catalog is used only when the
                    // argument is null.
                    if (tableCatalog == null)
                    {
                        tableCatalog = table.GetCatalogName();
                    }
                    // Get the schema name.
                    string tableSchema = schemaName;
                    if (tableSchema == null)
                    {
                        tableSchema = table.GetSchemaName();
                    }

                    // Add information for a database unspecified.
                    if (tableCatalog == null)
                    {
                        // The connection default is the last fallback, so every table is filed
                        // under a non-null catalog key whenever the connection supplies one.
                        tableCatalog = this.conn.GetCatalogName();
                    }
                    // Add information for a schema unspecified.
                    if (tableSchema == null)
                    {
                        tableSchema = this.conn.GetSchemaName();
                    }

                    lock (metaInfoStorage)
                    {
                        // Passes the original argument, possibly null, not the resolved
                        // tableCatalog; the root records the requested scope.
                        this.metaInfoStorage.setCatalogName(catalogName);
                    }

                    // Unlocked lookup followed by locked creation, as in setCachedSchemaInfo.
                    CatalogInfoStorage catalog = metaInfoStorage.getCatalog(tableCatalog);
                    if (catalog == null)
                    {
                        lock (metaInfoStorage)
                        {
                            this.metaInfoStorage.setCatalogName(catalogName);
                            catalog = metaInfoStorage.createCatalog(tableCatalog);
                        }
                    }

                    // The schema lookup runs outside the catalog lock; only creation and
                    // setSchemaName are serialized on the catalog.
                    SchemaInfoStorage schema = catalog.getSchema(tableSchema);
                    if (schema == null)
                    {
                        lock (catalog)
                        {
                            // Records the requested schema argument (possibly null) on the catalog
                            // whether the schema node is new or already there.
                            catalog.setSchemaName(schemaName);
                            schema = catalog.createSchema(tableSchema);
                        }
                    }
                    else
                    {
                        lock (catalog)
                        {
                            catalog.setSchemaName(schemaName);
                        }
                    }

                    // The table data is written under the schema node's own lock, so readers of
                    // the same schema see the pattern and the entry together.
                    lock (schema)
                    {
                        // The pattern is registered first, then the single table under its
                        // upper-cased name as a one-element array; getTableInfo on the schema
                        // later resolves lookups against these.
                        schema.setTable(tableNamePattern);
                        schema.setTable(table.GetTableName().ToUpper(), new TableInfo[] { tables[i] });
                    }
                }
            }
            else
            {
                // Both names are known, so one catalog and one schema receive the whole array.
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if (catalog == null)
                {
                    lock (metaInfoStorage)
                    {
                        this.metaInfoStorage.setCatalogName(catalogName);
                        catalog = metaInfoStorage.createCatalog(catalogName);
                    }
                }

                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                if (schema == null)
                {
                    lock (catalog)
                    {
                        // Runs only when the schema node is newly created; an existing node's
                        // catalog keeps its current schema name.
                        catalog.setSchemaName(schemaName);
                        schema = catalog.createSchema(schemaName);
                    }
                }

                lock (schema)
                {
                    schema.setTable(tableNamePattern);
                    // Unlike the per-table branch, the key here is the pattern exactly as passed,
                    // not upper-cased.
                    schema.setTable(tableNamePattern, tables);
                }
            }
        }

        /// <summary>
        /// Collects cached tables for the requested scope. Any expired catalog or schema, a schema
        /// count other than 3, a missing named schema or a schema returning null marks the whole
        /// lookup as failed, and the result is then null, never partial.
        /// </summary>
        public TableInfo[] getCachedTableInfo(string catalogName, string schemaName, string tableNamePattern,
            int expire)
        {
            // Set on the first miss; the walks break out as soon as it becomes true.
            bool failed = false;
            TableInfo[] result; 

            if (catalogName == null)
            {
                List<TableInfo> list = new List<TableInfo>();
                lock (metaInfoStorage)
                {
                    // The all-catalog walk requires getCatalogNum to return 3, the same gate the
                    // schema and procedure readers use.
                    if (metaInfoStorage.getCatalogNum() != 3)
                    {
                        failed = true;
                    }
                    else
                    {
                        List<CatalogInfoStorage> catalogs = metaInfoStorage.GetCatalogs();
                        for (int i = 0; i < catalogs.Count; i++)
                        {
                            CatalogInfoStorage catalog = catalogs[i];
                            // One expired catalog fails the whole lookup even when others are
                            // fresh.
                            if (catalog.isExpired(expire))
                            {
                                failed = true;
                                break;
                            }

                            if (schemaName == null)
                            {
                                // Walking every schema of a catalog additionally needs
                                // getSchemaNum to return 3 on that catalog.
                                if (catalog.getSchemaNum() != 3)
                                {
                                    failed = true;
                                    break;
                                }

                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int j = 0; j < schemas.Count; j++)
                                {
                                    SchemaInfoStorage schema = schemas[j];
                                    if ((schema.isExpired(expire)))
                                    {
                                        failed = true;
                                        break;
                                    }

                                    // The schema node matches tableNamePattern itself; null from
                                    // it means that pattern has no fresh data there.
                                    List<TableInfo> info = schema.getTableInfo(tableNamePattern, expire);
                                    if (info == null)
                                    {
                                        failed = true;
                                        break;
                                    }
                                    list.AddRange(info);
                                }

                                // Carries the inner break out of the catalog loop, which would
                                // otherwise go on to the next catalog.
                                if (failed)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // With a named schema, every cached catalog must hold that schema;
                                // a catalog without it fails the lookup.
                                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                                if ((schema == null) || (schema.isExpired(expire)))
                                {
                                    failed = true;
                                    break;
                                }

                                List<TableInfo> info = schema.getTableInfo(tableNamePattern, expire);
                                if (info == null)
                                {
                                    failed = true;
                                    break;
                                }
                                list.AddRange(info);
                            }
                        }
                    }
                }
                // Built even after a failure; the flag decides at the end whether it is returned.
                result = list.ToArray();
            }
            else
            {
                List<TableInfo> list = new List<TableInfo>();
                // Looked up without the root lock; the catalog lock below then guards its schema
                // walk.
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if ((catalog == null) || catalog.isExpired(expire))
                {
                    failed = true;
                }
                else
                {
                    lock (catalog)
                    {
                        if (schemaName == null)
                        {
                            // Same gate as the all-catalog path: all schemas are read only when
                            // getSchemaNum returns 3.
                            if (catalog.getSchemaNum() != 3)
                            {
                                failed = true;
                            }
                            else
                            {
                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int i = 0; i < schemas.Count; i++)
                                {
                                    SchemaInfoStorage schema = schemas[i];
                                    if (schema.isExpired(expire))
                                    {
                                        failed = true;
                                        break;
                                    }

                                    List<TableInfo> info = schema.getTableInfo(tableNamePattern, expire);
                                    if (info == null)
                                    {
                                        failed = true;
                                        break;
                                    }
                                    list.AddRange(info);
                                }
                            }
                        }
                        else
                        {
                            SchemaInfoStorage schema = catalog.getSchema(schemaName);
                            if ((schema == null) || schema.isExpired(expire))
                            {
                                failed = true;
                            }
                            else
                            {
                                // A single named schema is read directly; a null answer from it
                                // fails the call.
                                List<TableInfo> info = schema.getTableInfo(tableNamePattern, expire);
                                if (info == null)
                                {
                                    failed = true;
                                }
                                else
                                {
                                    list.AddRange(info);
                                }
                            }
                        }
                    }
                }
                result = list.ToArray();
            }

            // A walk that succeeds but finds no tables returns an empty array, not null, unlike
            // getCachedSchemaInfo, which turns empty into null.
            return failed ? null : result;
        }

        /// <summary>
        /// Mirrors setCachedTableInfo step for step but writes through setView, so views are kept
        /// apart from tables in each schema node and are read only by getCachedViewInfo.
        /// </summary>
        public void setCachedViewInfo(string catalogName, string schemaName, string tableNamePattern,
            TableInfo[] tables)
        {
            // If the catalog name or the schema name is not specified.
            if ((catalogName == null) || (schemaName == null))
            {
                for (int i = 0; i < tables.Length; i++)
                {
                    TableInfo table = tables[i];
                    
                    // Get the catalog name.
                    string tableCatalog = catalogName;
                    if (tableCatalog == null)
                    {
                        tableCatalog = table.GetCatalogName();
                    }
                    // Get the schema name.
                    string tableSchema = schemaName;
                    if (tableSchema == null)
                    {
                        tableSchema = table.GetSchemaName();
                    }

                    // Add information for a database unspecified.
                    if (tableCatalog == null)
                    {
                        tableCatalog = this.conn.GetCatalogName();
                    }
                    // Add information for a schema unspecified.
                    if (tableSchema == null)
                    {
                        tableSchema = this.conn.GetSchemaName();
                    }

                    lock (metaInfoStorage)
                    {
                        // Again records the original, possibly null, catalog argument rather than
                        // the resolved one.
                        this.metaInfoStorage.setCatalogName(catalogName);
                    }

                    CatalogInfoStorage catalog = metaInfoStorage.getCatalog(tableCatalog);
                    if (catalog == null)
                    {
                        lock (metaInfoStorage)
                        {
                            this.metaInfoStorage.setCatalogName(catalogName);
                            catalog = metaInfoStorage.createCatalog(tableCatalog);
                        }
                    }

                    SchemaInfoStorage schema = catalog.getSchema(tableSchema);
                    if (schema == null)
                    {
                        lock (catalog)
                        {
                            // The schema argument, possibly null, is recorded on the catalog in
                            // both the new and the existing case.
                            catalog.setSchemaName(schemaName);
                            schema = catalog.createSchema(tableSchema);
                        }
                    }
                    else
                    {
                        lock (catalog)
                        {
                            catalog.setSchemaName(schemaName);
                        }
                    }

                    lock (schema)
                    {
                        // Pattern first, then the view under its upper-cased name as a one-element
                        // array.
                        schema.setView(tableNamePattern);
                        schema.setView(table.GetTableName().ToUpper(), new TableInfo[] { tables[i] });
                    }
                }
            }
            else
            {
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if (catalog == null)
                {
                    lock (metaInfoStorage)
                    {
                        this.metaInfoStorage.setCatalogName(catalogName);
                        catalog = metaInfoStorage.createCatalog(catalogName);
                    }
                }

                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                if (schema == null)
                {
                    lock (catalog)
                    {
                        catalog.setSchemaName(schemaName);
                        schema = catalog.createSchema(schemaName);
                    }
                }

                lock (schema)
                {
                    schema.setView(tableNamePattern);
                    // The whole array is stored under the pattern as given, not upper-cased.
                    schema.setView(tableNamePattern, tables);
                }
            }
        }

        /// <summary>
        /// Same walk and failure rules as getCachedTableInfo, but each schema is read through
        /// getViewInfo, so only data stored by setCachedViewInfo is returned.
        /// </summary>
        public TableInfo[] getCachedViewInfo(string catalogName, string schemaName, string tableNamePattern,
            int expire)
        {
            bool failed = false;
            TableInfo[] result;
            
            if (catalogName == null)
            {
                List<TableInfo> list = new List<TableInfo>();
                lock (metaInfoStorage)
                {
                    // Requires getCatalogNum to return 3 before any catalog is walked.
                    if (metaInfoStorage.getCatalogNum() != 3)
                    {
                        failed = true;
                    }
                    else
                    {
                        List<CatalogInfoStorage> catalogs = metaInfoStorage.GetCatalogs();
                        for (int i = 0; i < catalogs.Count; i++)
                        {
                            CatalogInfoStorage catalog = catalogs[i];
                            // Any expired catalog makes the whole result null.
                            if ((catalog.isExpired(expire)))
                            {
                                failed = true;
                                break;
                            }

                            if (schemaName == null)
                            {
                                if (catalog.getSchemaNum() != 3)
                                {
                                    failed = true;
                                    break;
                                }

                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int j = 0; j < schemas.Count; j++)
                                {
                                    SchemaInfoStorage schema = schemas[j];
                                    if ((schema.isExpired(expire)))
                                    {
                                        failed = true;
                                        break;
                                    }

                                    List<TableInfo> info = schema.getViewInfo(tableNamePattern, expire);
                                    if (info == null)
                                    {
                                        failed = true;
                                        break;
                                    }
                                    list.AddRange(info);
                                }

                                // Stops the catalog loop once an inner schema miss has set the
                                // flag.
                                if (failed)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                                // A named schema must exist and be fresh in every catalog walked.
                                if ((schema == null) || schema.isExpired(expire))
                                {
                                    failed = true;
                                    break;
                                }

                                List<TableInfo> info = schema.getViewInfo(tableNamePattern, expire);
                                if (info == null)
                                {
                                    failed = true;
                                    break;
                                }
                                list.AddRange(info);
                            }
                        }
                    }
                }
                result = list.ToArray();
            }
            else
            {
                List<TableInfo> list = new List<TableInfo>();
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                // A missing or expired catalog is a miss without taking any lock.
                if ((catalog == null) || (catalog.isExpired(expire)))
                {
                    failed = true;
                }
                else
                {
                    lock (catalog)
                    {
                        if (schemaName == null)
                        {
                            // Reads all schemas only when getSchemaNum returns 3.
                            if (catalog.getSchemaNum() != 3)
                            {
                                failed = true;
                            }
                            else
                            {
                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int i = 0; i < schemas.Count; i++)
                                {
                                    SchemaInfoStorage schema = schemas[i];
                                    if ((schema.isExpired(expire)))
                                    {
                                        failed = true;
                                        break;
                                    }

                                    List<TableInfo> info = schema.getViewInfo(tableNamePattern, expire);
                                    if (info == null)
                                    {
                                        failed = true;
                                        break;
                                    }
                                    list.AddRange(info);
                                }
                            }
                        }
                        else
                        {
                            SchemaInfoStorage schema = catalog.getSchema(schemaName);
                            if ((schema == null) || (schema.isExpired(expire)))
                            {
                                failed = true;
                            }
                            else
                            {
                                List<TableInfo> info = schema.getViewInfo(tableNamePattern, expire);
                                if (info == null)
                                {
                                    failed = true;
                                }
                                else
                                {
                                    list.AddRange(info);
                                }
                            }
                        }
                    }
                }
                result = list.ToArray();
            }
            // An empty but complete walk returns an empty array, not null.
            return failed ? null : result;
        }

        /// <summary>
        /// Same filing rules as the table and view setters, written through setSp. Catalog and
        /// schema are resolved argument first, then the procedure's own values, then the connection
        /// defaults; procedures are keyed by upper-cased procedure name in the per-item branch and
        /// by the raw pattern when both names are given.
        /// </summary>
        public void setCachedProcedureInfo(string catalogName, string schemaName, string procedureNamePattern,
            SpInfo[] sp)
        {

            // If the catalog name or the schema name is not specified.
            if ((catalogName == null) || (schemaName == null))
            {

                for (int i = 0; i < sp.Length; i++)
                {
                    SpInfo proc = sp[i];
                    // The conditional gives the same precedence as the table setter: an explicit
                    // argument overrides the procedure's own catalog.
                    string procCatalog = (catalogName != null) ? catalogName : proc.GetCatalogName();
                    string procSchema = (schemaName != null) ? schemaName : proc.GetSchemaName();
                    if (procCatalog == null)
                    {
                        procCatalog = this.conn.GetCatalogName();
                    }

                    if (procSchema == null)
                    {
                        procSchema = this.conn.GetSchemaName();
                    }

                    // For synchronization: metaInfoStorage.
                    lock (metaInfoStorage)
                    {
                        // Records the original catalog argument, possibly null, on the root.
                        this.metaInfoStorage.setCatalogName(catalogName);
                    }

                    CatalogInfoStorage catalog = metaInfoStorage.getCatalog(procCatalog);
                    if (catalog == null)
                    {
                        lock (metaInfoStorage)
                        {
                            this.metaInfoStorage.setCatalogName(catalogName);
                            catalog = metaInfoStorage.createCatalog(procCatalog);
                        }
                    }
                    
                    // Looked up outside the catalog lock; two threads missing together may both
                    // create the node.
                    SchemaInfoStorage schema = catalog.getSchema(procSchema);
                    // For synchronization: catalog.
                    if (schema == null)
                    {
                        lock (catalog)
                        {
                            catalog.setSchemaName(schemaName);
                            schema = catalog.createSchema(procSchema);
                        }
                    }
                    else
                    {
                        lock (catalog)
                        {
                            // The catalog records the requested schema argument even when the
                            // schema node already exists.
                            catalog.setSchemaName(schemaName);
                        }
                    }

                    // For synchronization: schema.
                    lock (schema)
                    {
                        // Pattern first, then the procedure under its upper-cased name wrapped in
                        // a one-element array.
                        schema.setSp(procedureNamePattern);
                        schema.setSp(proc.GetProcedureName().ToUpper(), new SpInfo[] { sp[i] });
                    }
                }
            }
            else
            {
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if (catalog == null)
                {
                    // For synchronization: metaInfoStorage.
                    lock (metaInfoStorage)
                    {
                        this.metaInfoStorage.setCatalogName(catalogName);
                        catalog = metaInfoStorage.createCatalog(catalogName);
                    }
                }

                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                if (schema == null)
                {
                    // For synchronization: catalog.
                    lock (catalog)
                    {
                        catalog.setSchemaName(schemaName);
                        schema = catalog.createSchema(schemaName);
                    }
                }

                // For synchronization: schema.
                lock (schema)
                {
                    schema.setSp(procedureNamePattern);
                    // Whole array under the pattern as given.
                    schema.setSp(procedureNamePattern, sp);
                }
            }
        }

        /// <summary>
        /// Procedure counterpart of getCachedTableInfo. Here flag true means the lookup is still
        /// good and false means a miss, the reverse sense of failed in the table and view readers;
        /// the result is again all-or-nothing.
        /// </summary>
        public SpInfo[] getCachedProcedureInfo(string catalogName, string schemaName, string procedureNamePattern,
            int expire)
        {
            bool flag = true;
            List<SpInfo> list = new List<SpInfo>();

            if (catalogName == null)
            {
                // For synchronization: metaInfoStorage.
                lock (metaInfoStorage)
                {

                    // The walk runs only when getCatalogNum returns 3; otherwise flag is cleared
                    // below.
                    if (metaInfoStorage.getCatalogNum() == 3)
                    {
                        List<CatalogInfoStorage> catalogs = metaInfoStorage.GetCatalogs();
                        for (int i = 0; i < catalogs.Count; i++)
                        {
                            CatalogInfoStorage catalog = catalogs[i];
                            if (catalog.isExpired(expire))
                            {
                                flag = false;
                                break;
                            }

                            if (schemaName == null)
                            {
                                // All schemas of a catalog are read only when getSchemaNum returns
                                // 3.
                                if (catalog.getSchemaNum() != 3)
                                {
                                    flag = false;
                                    break;
                                }

                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int j = 0; j < schemas.Count; j++)
                                {
                                    SchemaInfoStorage schema = schemas[j];
                                    if (schema.isExpired(expire))
                                    {
                                        flag = false;
                                        break;
                                    }

                                    // getSpInfo matches the pattern within the schema; null from
                                    // it ends the walk with a miss.
                                    List<SpInfo> spInfo = schema.getSpInfo(procedureNamePattern, expire);
                                    if (spInfo == null)
                                    {
                                        flag = false;
                                        break;
                                    }

                                    list.AddRange(spInfo);
                                }

                                // Propagates the inner miss out of the catalog loop.
                                if (!flag)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                SchemaInfoStorage schema = catalog.getSchema(schemaName);
                                if ((schema == null) || schema.isExpired(expire))
                                {
                                    flag = false;
                                    break;
                                }

                                List<SpInfo> spInfo = schema.getSpInfo(procedureNamePattern, expire);
                                if (spInfo == null)
                                {
                                    flag = false;
                                    break;
                                }

                                list.AddRange(spInfo);
                            }
                        }
                    }
                    else
                    {
                        flag = false;
                    }
                }
            }
            else
            {
                // Catalog found without the root lock, then locked below for the schema walk.
                CatalogInfoStorage catalog = metaInfoStorage.getCatalog(catalogName);
                if ((catalog == null) || catalog.isExpired(expire))
                {
                    flag = false;
                }
                else
                {
                    // For synchronization: catalog.
                    lock (catalog)
                    {
                        if (schemaName == null)
                        {
                            // Requires getSchemaNum to return 3 before all schemas are read.
                            if (catalog.getSchemaNum() == 3)
                            {
                                List<SchemaInfoStorage> schemas = catalog.GetSchemas();
                                for (int i = 0; i < schemas.Count; i++)
                                {
                                    SchemaInfoStorage schema = schemas[i];
                                    if (schema.isExpired(expire))
                                    {
                                        flag = false;
                                        break;
                                    }

                                    List<SpInfo> spInfo = schema.getSpInfo(procedureNamePattern, expire);
                                    if (spInfo == null)
                                    {
                                        flag = false;
                                        break;
                                    }

                                    list.AddRange(spInfo);
                                }
                            }
                            else
                            {
                                flag = false;
                            }
                        }
                        else
                        {
                            SchemaInfoStorage schema = catalog.getSchema(schemaName);
                            if ((schema == null) || schema.isExpired(expire))
                            {
                                flag = false;
                            }
                            else
                            {
                                List<SpInfo> spInfo = schema.getSpInfo(procedureNamePattern, expire);
                                if (spInfo == null)
                                {
                                    flag = false;
                                }
                                else
                                {
                                    list.AddRange(spInfo);
                                }
                            }
                        }
                    }
                }
            }

            // A complete walk with no procedures returns an empty array; only a miss gives null.
            return flag ? list.ToArray() : null;

        }

        /// <summary>
        /// Prunes the column table and then the storage tree, each with the same expire in seconds;
        /// the index and parameter tables are not pruned by this call.
        /// </summary>
        public void Clear(int expire)
        {
            this.removeExpired(this.cachedMetaInfo, expire);
            this.removeExpired(this.metaInfoStorage, expire);
        }
    }
}
