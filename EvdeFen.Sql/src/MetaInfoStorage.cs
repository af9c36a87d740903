// Metadata cache storage (catalog > schema > tables/views/procedures) used by 019 MetaInfoCache (Qd.cs).
using System;
using System.Collections.Generic;

namespace EvdeFen.Sql {
  /// <summary>A map whose reads give the default value for a missing key, whose Add replaces, and whose Keys is a copy (callers remove while walking it).</summary>
  public class HashtableEx<K, V> : Dictionary<K, V> {
    /// <summary>
    /// These members hide rather than override. Code holding the map as a Dictionary gets the base
    /// behaviour, where a missing key throws and Add throws on a duplicate.
    /// </summary>
    public new V this[K key] {
      // A null or missing key gives default(V) instead of throwing.
      get { V value; return key != null && TryGetValue(key, out value) ? value : default(V); }
      set { base[key] = value; }
    }
    public new void Add(K key, V value) { base[key] = value; }
    /// <summary>
    /// Keys is a snapshot list, so entries can be removed while walking it.
    /// </summary>
    public new ICollection<K> Keys { get { return new List<K>(base.Keys); } }
  }

  /// <summary>Age of a cached piece: expired when older than expire seconds.</summary>
  public abstract class InfoStorageBase {
    /// <summary>
    /// The time is in milliseconds, set at construction and by Touch. isExpired takes seconds.
    /// </summary>
    private long time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
    protected void Touch() { time = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
    /// <summary>
    /// expire * 1000L is computed in long, so a large expire does not overflow int. Example: expire
    /// 60 is expired once more than 60000 ms have passed, expire 0 after any millisecond, and a
    /// negative value at once.
    /// </summary>
    public bool isExpired(int expire) { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond - time > expire * 1000L; }
  }

  /// <summary>
  /// Metadata cache of a connection, catalog by catalog. getCatalogNum is 3 once both the catalog names (setTableName)
  /// and an all-catalogs request (setCatalogName(null)) are held, so a request over all catalogs can be answered.
  /// </summary>
  public class MetaInfoStorage : InfoStorageBase {
    private IDataConnection connection;
    private Dictionary<string, CatalogInfoStorage> catalogs = new Dictionary<string, CatalogInfoStorage>(StringComparer.OrdinalIgnoreCase);
    private string[] catalogNames;
    private bool allCatalogs;
    public MetaInfoStorage(IDataConnection connection) { this.connection = connection; }
    /// <summary>
    /// A null name is stored and looked up as "", and names compare ignoring case.
    /// </summary>
    public CatalogInfoStorage getCatalog(string name) { CatalogInfoStorage catalog; return catalogs.TryGetValue(name ?? "", out catalog) ? catalog : null; }
    /// <summary>
    /// Replaces any catalog held under the same name, along with its schemas.
    /// </summary>
    public CatalogInfoStorage createCatalog(string name) { CatalogInfoStorage catalog = new CatalogInfoStorage(name); catalogs[name ?? ""] = catalog; return catalog; }
    public List<CatalogInfoStorage> GetCatalogs() { return new List<CatalogInfoStorage>(catalogs.Values); }
    public void setCatalogName(string name) { if (name == null) allCatalogs = true; }
    /// <summary>
    /// Bit 1 means catalog names are held and bit 2 means an all-catalogs request was seen.
    /// Example: both give 3.
    /// </summary>
    public int getCatalogNum() { return (catalogNames != null ? 1 : 0) | (allCatalogs ? 2 : 0); }
    public void setTableName(string[] names) { catalogNames = names; Touch(); }
    public string[] getTableName(int expire) { return isExpired(expire) ? null : catalogNames; }
    public void removeExpired(int expire) {
      // The loop walks a copy of the keys so entries can be removed during it.
      foreach (string name in new List<string>(catalogs.Keys)) if (catalogs[name].isExpired(expire)) catalogs.Remove(name);
      // Clearing both flags also drops getCatalogNum to 0.
      if (isExpired(expire)) { catalogNames = null; allCatalogs = false; }
    }
  }

  /// <summary>One catalog's schemas. getSchemaNum is 3 once its schema list (setSchemas) and an all-schemas request (setSchemaName(null)) are held.</summary>
  public class CatalogInfoStorage : InfoStorageBase {
    private string name;
    private Dictionary<string, SchemaInfoStorage> schemas = new Dictionary<string, SchemaInfoStorage>(StringComparer.OrdinalIgnoreCase);
    private List<SchemaInfo> schemaInfo;
    private bool allSchemas;
    public CatalogInfoStorage(string name) { this.name = name; }
    public SchemaInfoStorage getSchema(string schema) { SchemaInfoStorage s; return schemas.TryGetValue(schema ?? "", out s) ? s : null; }
    public SchemaInfoStorage createSchema(string schema) { SchemaInfoStorage s = new SchemaInfoStorage(name, schema); schemas[schema ?? ""] = s; return s; }
    public List<SchemaInfoStorage> GetSchemas() { return new List<SchemaInfoStorage>(schemas.Values); }
    public void setSchemaName(string schema) { if (schema == null) allSchemas = true; }
    public int getSchemaNum() { return (schemaInfo != null ? 1 : 0) | (allSchemas ? 2 : 0); }
    public void setSchemas(SchemaInfo[] list) {
      schemaInfo = new List<SchemaInfo>(list);
      // Existing schema storage, with its cached tables, is kept for names already held. Schemas
      // missing from the new list are not removed.
      foreach (SchemaInfo schema in list) if (getSchema(schema.GetSchemaName()) == null) createSchema(schema.GetSchemaName());
      Touch();
    }
    public List<SchemaInfo> getSchemaInfo(int expire) { return isExpired(expire) ? null : schemaInfo; }
  }

  /// <summary>
  /// One schema's tables, views and procedures. setTable(pattern) records that a pattern was read; setTable(key, list)
  /// stores a result under a key (a pattern or one upper-cased name). getTableInfo(pattern) gives the list stored under
  /// the pattern, else, when the pattern was read, the stored entries whose key matches it (LIKE: % and _); else null.
  /// </summary>
  public class SchemaInfoStorage : InfoStorageBase {
    private string catalog, schema;
    private Store<TableInfo> tables = new Store<TableInfo>(), views = new Store<TableInfo>();
    private Store<SpInfo> procedures = new Store<SpInfo>();
    public SchemaInfoStorage(string catalog, string schema) { this.catalog = catalog; this.schema = schema; }
    public string GetCatalogName() { return catalog; }
    public string GetSchemaName() { return schema; }
    public void setTable(string pattern) { tables.Mark(pattern); }
    public void setTable(string key, TableInfo[] list) { tables.Put(key, list); }
    public List<TableInfo> getTableInfo(string pattern, int expire) { return tables.Get(pattern, expire); }
    public void setView(string pattern) { views.Mark(pattern); }
    public void setView(string key, TableInfo[] list) { views.Put(key, list); }
    public List<TableInfo> getViewInfo(string pattern, int expire) { return views.Get(pattern, expire); }
    public void setSp(string pattern) { procedures.Mark(pattern); }
    public void setSp(string key, SpInfo[] list) { procedures.Put(key, list); }
    public List<SpInfo> getSpInfo(string pattern, int expire) { return procedures.Get(pattern, expire); }

    private class Store<T> {
      private Dictionary<string, long> read = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
      private Dictionary<string, KeyValuePair<long, T[]>> entries = new Dictionary<string, KeyValuePair<long, T[]>>(StringComparer.OrdinalIgnoreCase);
      private static long Now() { return DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond; }
      /// <summary>
      /// A null pattern or key is held as "%".
      /// </summary>
      public void Mark(string pattern) { read[pattern ?? "%"] = Now(); }
      public void Put(string key, T[] list) { entries[key ?? "%"] = new KeyValuePair<long, T[]>(Now(), list); }
      public List<T> Get(string pattern, int expire) {
        KeyValuePair<long, T[]> entry;
        long since = Now() - expire * 1000L;
        // An exact entry is returned only while it is fresh. A stale one gives null without
        // falling back to pattern matching.
        if (entries.TryGetValue(pattern ?? "%", out entry)) return entry.Key >= since ? new List<T>(entry.Value) : null;
        long time;
        if (!read.TryGetValue(pattern ?? "%", out time) || time < since) return null;
        // Regex.Escape leaves % and _ untouched, so they become .* and ., while other characters
        // match literally. Example: "ORD%" becomes "^ORD.*$", which matches ORDERS and ord_items.
        string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern ?? "%").Replace("%", ".*").Replace("_", ".") + "$";
        List<T> result = new List<T>();
        foreach (KeyValuePair<string, KeyValuePair<long, T[]>> e in entries) {
          // Matching entries are included whatever their own age, since only the pattern's read
          // time was checked.
          if (System.Text.RegularExpressions.Regex.IsMatch(e.Key, regex, System.Text.RegularExpressions.RegexOptions.IgnoreCase)) result.AddRange(e.Value.Value);
        }
        // The result is empty, not null, when the pattern was read but nothing matches.
        return result;
      }
    }
  }
}
