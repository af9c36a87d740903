/*
 * Keeps database metadata in separate dictionaries of CacheEntry objects: column, index,
 * parameter, schema, table and procedure arrays. Each Set method stamps its entry with Clock.A()
 * when storing it. Each Get method takes a maxAge and returns null when no entry comes back or the
 * entry has expired, so callers treat null as a miss. Maps keyed by name upper-case the key both
 * when storing and when reading. Schema-keyed reads first look for an exact catalog/schema key,
 * then fall back to a broader cached key whose contents are filtered down to the request.
 */
using System;
using EvdeFen.Sql;

namespace AssetPaths {
  /// <summary>
  /// Pairs an untyped payload with the Clock.A() reading taken when it was stored; readers cast
  /// Data back to the array type of the map it came from.
  /// </summary>
  internal sealed class CacheEntry {
    public long Timestamp;
    public object Data;

    /// <summary>
    /// maxAge is multiplied by 1000 and compared with the difference of two Clock.A() readings.
    /// With maxAge 30, an entry expires once that difference passes 30000, and a difference of
    /// exactly 30000 still counts as fresh. A maxAge of 0 expires anything with a positive
    /// difference.
    /// </summary>
    public bool IsExpired(int maxAge) {
      long elapsed = Clock.A() - Timestamp;
      return elapsed > maxAge * 1000;
    }

    public CacheEntry() {
    }
  }

  internal class MetadataCache {
    /// <summary>
    /// Maps with string keys hold upper-cased names. Maps with SchemaInfo keys are searched by
    /// walking all their keys, as GetTablesForSchema does, rather than by one direct key.
    /// </summary>
    private AliasDictionary<string, CacheEntry> columnCache = new AliasDictionary<string, CacheEntry>();
    private AliasDictionary<SchemaInfo, CacheEntry> tableCache = new AliasDictionary<SchemaInfo, CacheEntry>();
    private AliasDictionary<SchemaInfo, CacheEntry> tableListCache = new AliasDictionary<SchemaInfo, CacheEntry>();
    private AliasDictionary<string, CacheEntry> schemaCache = new AliasDictionary<string, CacheEntry>();
    private AliasDictionary<string, CacheEntry> parameterCache = new AliasDictionary<string, CacheEntry>();
    private AliasDictionary<SchemaInfo, CacheEntry> procedureCache = new AliasDictionary<SchemaInfo, CacheEntry>();
    private AliasDictionary<string, CacheEntry> indexCache = new AliasDictionary<string, CacheEntry>();

    public MetadataCache() {
    }

    /// <summary>
    /// Walks every key through the cursor and passes each key whose entry is expired for maxAge to
    /// the one-argument L. PruneBySchema repeats the same walk for SchemaInfo keys.
    /// </summary>
    private void PruneByName(AliasDictionary<string, CacheEntry> entries, int maxAge) {
      Cursor cursor = entries.H();
      while (cursor.Op()) {
        string key = (string)cursor.Ou();
        CacheEntry entry = entries.U(key);
        if (entry.IsExpired(maxAge)) {
          entries.L(key);
        }
      }
    }

    private void PruneBySchema(AliasDictionary<SchemaInfo, CacheEntry> entries, int maxAge) {
      Cursor cursor = entries.H();
      while (cursor.Op()) {
        SchemaInfo key = (SchemaInfo)cursor.Ou();
        CacheEntry entry = entries.U(key);
        if (entry.IsExpired(maxAge)) {
          entries.L(key);
        }
      }
    }

    /// <summary>
    /// Upper-casing here and in SetColumns makes names that differ only in case share one entry, so
    /// a SetColumns for "orders" is found by GetColumns("Orders", ...). A null table throws from
    /// ToUpper.
    /// </summary>
    public ColumnInfo[] GetColumns(string table, int maxAge) {
      CacheEntry entry = columnCache.U(table.ToUpper());
      if (entry == null || entry.IsExpired(maxAge)) {
        return null;
      }
      return (ColumnInfo[])entry.Data;
    }

    public void SetColumns(string table, ColumnInfo[] columns) {
      // A new entry is built on every store, so storing a table again restamps it and restarts its
      // age.
      CacheEntry entry = new CacheEntry();
      entry.Data = columns;
      entry.Timestamp = Clock.A();
      columnCache.L(table.ToUpper(), entry);
    }

    public IndexInfo[] GetIndexes(string table, int maxAge) {
      CacheEntry entry = indexCache.U(table.ToUpper());
      if (entry == null || entry.IsExpired(maxAge)) {
        return null;
      }
      return (IndexInfo[])entry.Data;
    }

    public void SetIndexes(string table, IndexInfo[] indexes) {
      CacheEntry entry = new CacheEntry();
      entry.Data = indexes;
      entry.Timestamp = Clock.A();
      indexCache.L(table.ToUpper(), entry);
    }

    public SpParameterInfo[] GetParameters(string procedure, int maxAge) {
      CacheEntry entry = parameterCache.U(procedure.ToUpper());
      if (entry == null || entry.IsExpired(maxAge)) {
        return null;
      }
      return (SpParameterInfo[])entry.Data;
    }

    public void SetParameters(string procedure, SpParameterInfo[] parameters) {
      CacheEntry entry = new CacheEntry();
      entry.Data = parameters;
      entry.Timestamp = Clock.A();
      parameterCache.L(procedure.ToUpper(), entry);
    }

    public void SetSchemas(string catalog, SchemaInfo[] schemas) {
      CacheEntry entry = new CacheEntry();
      entry.Data = schemas;
      entry.Timestamp = Clock.A();
      schemaCache.L(catalog.ToUpper(), entry);
    }

    /// <summary>
    /// With a null catalog, the result joins the schema arrays of every cached catalog. A single
    /// expired catalog makes the whole call return null, and so does finding no schemas at all.
    /// </summary>
    public SchemaInfo[] GetSchemas(string catalog, int maxAge) {
      if (catalog == null) {
        ItemList<SchemaInfo> all = new ItemList<SchemaInfo>();
        Cursor cursor = schemaCache.H();
        while (cursor.Op()) {
          CacheEntry entry = schemaCache.U((string)cursor.Ou());
          if (entry.IsExpired(maxAge)) {
            return null;
          }
          SchemaInfo[] schemas = (SchemaInfo[])entry.Data;
          if (schemas != null) {
            foreach (SchemaInfo schema in schemas) {
              all.Add(schema);
            }
          }
        }
        if (all.M() == 0) {
          return null;
        }
        return all.U();
      }
      // A named catalog is read directly under its upper-cased name.
      CacheEntry cached = schemaCache.U(catalog.ToUpper());
      if (cached == null || cached.IsExpired(maxAge)) {
        return null;
      }
      return (SchemaInfo[])cached.Data;
    }

    public void SetTables(SchemaInfo schema, TableInfo[] tables) {
      CacheEntry entry = new CacheEntry();
      entry.Data = tables;
      entry.Timestamp = Clock.A();
      tableCache.L(schema, entry);
    }

    public void SetProcedures(SchemaInfo schema, SpInfo[] procedures) {
      CacheEntry entry = new CacheEntry();
      entry.Data = procedures;
      entry.Timestamp = Clock.A();
      procedureCache.L(schema, entry);
    }

    public void SetTableList(SchemaInfo schema, TableInfo[] tables) {
      CacheEntry entry = new CacheEntry();
      entry.Data = tables;
      entry.Timestamp = Clock.A();
      tableListCache.L(schema, entry);
    }

    /// <summary>
    /// Walks every SchemaInfo key. A key for which SameSchema holds answers at once, returning null
    /// if it is stale. Keys that only satisfy MatchesSchema are remembered, and the last one in
    /// cursor order wins. If no exact key turns up, the remembered broader entry is filtered down
    /// to the request. For example, a key with null catalog and schema holds all tables, and a
    /// request for schema "dbo" keeps only the tables whose schema passes Lg.
    /// </summary>
    public TableInfo[] GetTablesForSchema(SchemaInfo schema, int maxAge) {
      CacheEntry partial = null;
      Cursor cursor = tableCache.H();
      while (cursor.Op()) {
        SchemaInfo key = (SchemaInfo)cursor.Ou();
        if (SameSchema(key, schema)) {
          CacheEntry entry = tableCache.U(key);
          if (entry == null || entry.IsExpired(maxAge)) {
            return null;
          }
          return (TableInfo[])entry.Data;
        }
        if (MatchesSchema(key, schema)) {
          partial = tableCache.U(key);
        }
      }
      if (partial == null || partial.IsExpired(maxAge)) {
        return null;
      }
      return FilterTables(schema, (TableInfo[])partial.Data);
    }

    /// <summary>
    /// Runs the same search as GetTablesForSchema over the procedure map, narrowing with
    /// FilterProcedures.
    /// </summary>
    public SpInfo[] GetProcedures(SchemaInfo schema, int maxAge) {
      CacheEntry partial = null;
      Cursor cursor = procedureCache.H();
      while (cursor.Op()) {
        SchemaInfo key = (SchemaInfo)cursor.Ou();
        if (SameSchema(key, schema)) {
          CacheEntry entry = procedureCache.U(key);
          if (entry == null || entry.IsExpired(maxAge)) {
            return null;
          }
          return (SpInfo[])entry.Data;
        }
        if (MatchesSchema(key, schema)) {
          partial = procedureCache.U(key);
        }
      }
      if (partial == null || partial.IsExpired(maxAge)) {
        return null;
      }
      return FilterProcedures(schema, (SpInfo[])partial.Data);
    }

    /// <summary>
    /// Runs the same search over tableListCache, the map filled by SetTableList rather than
    /// SetTables.
    /// </summary>
    public TableInfo[] GetTables(SchemaInfo schema, int maxAge) {
      CacheEntry partial = null;
      Cursor cursor = tableListCache.H();
      while (cursor.Op()) {
        SchemaInfo key = (SchemaInfo)cursor.Ou();
        if (SameSchema(key, schema)) {
          CacheEntry entry = tableListCache.U(key);
          if (entry == null || entry.IsExpired(maxAge)) {
            return null;
          }
          return (TableInfo[])entry.Data;
        }
        if (MatchesSchema(key, schema)) {
          partial = tableListCache.U(key);
        }
      }
      if (partial == null || partial.IsExpired(maxAge)) {
        return null;
      }
      return FilterTables(schema, (TableInfo[])partial.Data);
    }

    /// <summary>
    /// Sweeps the column, table, table-list and schema maps; the index, parameter and procedure
    /// maps are not touched here.
    /// </summary>
    public void PruneAll(int maxAge) {
      PruneByName(columnCache, maxAge);
      PruneBySchema(tableCache, maxAge);
      PruneBySchema(tableListCache, maxAge);
      PruneByName(schemaCache, maxAge);
    }

    /// <summary>
    /// Catalog names and schema names must each pass Lg pairwise; null names are handed to Lg as
    /// they are.
    /// </summary>
    private bool SameSchema(SchemaInfo first, SchemaInfo second) {
      string firstCatalog = first.GetCatalogName();
      string secondCatalog = second.GetCatalogName();
      string firstSchema = first.GetSchemaName();
      string secondSchema = second.GetSchemaName();
      return TextHelper.Lg(firstCatalog, secondCatalog) && TextHelper.Lg(firstSchema, secondSchema);
    }

    private bool MatchesSchema(SchemaInfo cached, SchemaInfo requested) {
      string cachedCatalog = cached.GetCatalogName();
      string requestedCatalog = requested.GetCatalogName();
      string cachedSchema = cached.GetSchemaName();
      string requestedSchema = requested.GetSchemaName();
      // A cached key with neither a catalog nor a schema covers any request.
      if (cachedCatalog == null && cachedSchema == null) {
        return true;
      }
      // A key with only a schema covers requests that name a catalog and whose schema passes Lg
      // against the cached one.
      if (cachedCatalog == null && requestedCatalog != null && TextHelper.Lg(cachedSchema, requestedSchema)) {
        return true;
      }
      // In the mirror case, a key with only a catalog covers requests that name a schema and whose
      // catalog passes Lg.
      if (cachedSchema == null && requestedSchema != null && TextHelper.Lg(cachedCatalog, requestedCatalog)) {
        return true;
      }
      return false;
    }

    private TableInfo[] FilterTables(SchemaInfo schema, TableInfo[] tables) {
      ItemList<TableInfo> matches = new ItemList<TableInfo>();
      string catalogName = schema.GetCatalogName();
      string schemaName = schema.GetSchemaName();
      // A null catalog or schema in the request acts as a wildcard for that part, and an item is
      // dropped when any given part fails Lg. With catalog null and schema "dbo", only the schema
      // name is checked.
      foreach (TableInfo table in tables) {
        bool skip = catalogName != null && !TextHelper.Lg(catalogName, table.GetCatalogName())
            || schemaName != null && !TextHelper.Lg(schemaName, table.GetSchemaName());
        if (!skip) {
          matches.Add(table);
        }
      }
      // No match yields null rather than an empty array, so callers see the same result as a cache
      // miss.
      if (matches.M() == 0) {
        return null;
      }
      return matches.U();
    }

    private SpInfo[] FilterProcedures(SchemaInfo schema, SpInfo[] procedures) {
      ItemList<SpInfo> matches = new ItemList<SpInfo>();
      string catalogName = schema.GetCatalogName();
      string schemaName = schema.GetSchemaName();
      foreach (SpInfo procedure in procedures) {
        bool skip = catalogName != null && !TextHelper.Lg(catalogName, procedure.GetCatalogName())
            || schemaName != null && !TextHelper.Lg(schemaName, procedure.GetSchemaName());
        if (!skip) {
          matches.Add(procedure);
        }
      }
      if (matches.M() == 0) {
        return null;
      }
      return matches.U();
    }
  }
}
