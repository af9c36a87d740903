using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace App.Markup {
  /// <summary>
  /// The engine connection of the Excel provider as the sys_* tables see it: its properties,
  /// options and the listings of catalogs, schemas, tables, views, procedures and columns. The
  /// provider's connection class (rxo180C.ul) derives from it and supplies the Excel listings.
  /// </summary>
  public abstract class ExcelDataConnection : IDataConnection {
    public abstract string GetConnectionProperty(string name);
    public abstract void SetConnectionProperty(string name, string value);
    public abstract TableInfo[] GetTables(string catalogName, string schemaName, string tableName);
    public abstract ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName);
    public abstract IDataAccess GetDataAccess();
    /// <summary>The provider's option set (quoting, capabilities, sort order...).</summary>
    internal abstract DbOptionBuilder GetOptions();
    public abstract ILogger GetLogger();

    public virtual string GetCatalogName() { return "EvdeFen"; }
    public virtual string GetSchemaName() { return "Excel"; }
    public virtual TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
    public virtual SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return new SpInfo[0]; }
    public virtual SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }

    /// <summary>
    /// Function names match ignoring case. Registering a name again replaces the earlier function.
    /// </summary>
    private readonly Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);
    public virtual void RegisterFunction(IFunction function) { functions[function.GetName()] = function; }
    public virtual IFunction ResolveFunction(string name) {
      IFunction function;
      // A function registered here shadows the FunctionRegistry one of the same name; otherwise
      // the lookup falls back to the registry.
      return functions.TryGetValue(name, out function) ? function : FunctionRegistry.GetFunction(name);
    }
    public virtual IFunctionResolver GetFunctionResolver() { return null; }

    /// <summary>Names of the properties set on this connection.</summary>
    internal abstract ItemList<string> ListConnectionPropertyNames();

    /// <summary>
    /// Exactly one catalog and one schema, "EvdeFen" and "Excel" unless the name getters are
    /// overridden.
    /// </summary>
    internal virtual string[] ListCatalogs() { return new string[] { GetCatalogName() }; }
    internal virtual SchemaInfo[] ListSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo(GetCatalogName(), GetSchemaName(), null) }; }
    internal virtual TableSet ListTables(string catalogName, string schemaName, string tableName) { return new TableSet(GetTables(catalogName, schemaName, tableName)); }
    internal virtual TableSet ListViews(string catalogName, string schemaName, string tableName) { return new TableSet(GetViews(catalogName, schemaName, tableName)); }
    /// <summary>
    /// refresh is ignored here. Tables come before views in the set, each in the order its listing
    /// gives.
    /// </summary>
    internal virtual TableSet ListTablesAndViews(string catalogName, string schemaName, string tableName, bool refresh) {
      List<TableInfo> all = new List<TableInfo>(GetTables(catalogName, schemaName, tableName));
      all.AddRange(GetViews(catalogName, schemaName, tableName));
      return new TableSet(all.ToArray());
    }
    /// <summary>
    /// options is ignored; the columns are those GetColumns returns.
    /// </summary>
    internal virtual ColumnInfo[] DescribeColumns(string catalogName, string schemaName, string tableName, ColumnQueryOptions options) { return GetColumns(catalogName, schemaName, tableName); }
    internal virtual ColumnSet GetKeyColumns(string catalogName, string schemaName, string tableName) {
      List<ColumnInfo> keys = new List<ColumnInfo>();
      // Key columns keep the order GetColumns gives them.
      foreach (ColumnInfo column in GetColumns(catalogName, schemaName, tableName)) if (column.GetIsKey()) keys.Add(column);
      return new ColumnSet(keys.ToArray());
    }
    internal virtual IndexSet ListIndexes(string catalogName, string schemaName, string tableName) { return new IndexSet(new IndexInfo[0]); }
    internal virtual ProcedureSet ListProcedures(string catalogName, string schemaName, string procedureName, bool refresh) { return new ProcedureSet(GetProcedures(catalogName, schemaName, procedureName)); }
    internal virtual ProcedureParameterSet ListProcedureParameters(string catalogName, string schemaName, string procedureName) { return new ProcedureParameterSet(GetProcedureParameters(catalogName, schemaName, procedureName)); }
    internal virtual LastOperationStatus GetLastOperationStatus() { return null; }
    internal virtual IExcelSession GetSession() { return null; }
    internal virtual object GetReplicationStore() { return null; }
    internal virtual IDataTypeExtension GetDataTypeExtension() { return null; }

    /// <summary>
    /// GetDbOption and GetOptionValue read the same config object.
    /// </summary>
    internal virtual object GetDbOption(DbOptions option) { return GetOptions().GetConfigAsObject(option); }
    internal virtual object GetOptionValue(DbOptions option) { return GetOptions().GetConfigAsObject(option); }
    internal virtual string GetOptionString(DbOptions option, string defaultValue) { return GetOptions().GetConfigAsString(option, defaultValue); }
    internal virtual bool GetOptionBoolean(DbOptions option, bool defaultValue) { return GetOptions().GetConfigAsBoolean(option, defaultValue); }
    /// <summary>
    /// The property's text goes through TextHelper2.ToBoolean, with defaultValue as the fallback.
    /// </summary>
    internal virtual bool GetPropertyBoolean(string name, bool defaultValue) { return TextHelper2.ToBoolean(GetConnectionProperty(name), defaultValue); }
    internal virtual bool HasCapability(string name) { return false; }
    /// <summary>
    /// Without a logger the message is dropped silently. Messages are logged under the category
    /// "Excel".
    /// </summary>
    internal virtual void Log(string message, int level) { ILogger logger = GetLogger(); if (logger != null) logger.Log(level, "Excel", message); }
  }

  /// <summary>List with the Java-style names the metadata code uses.</summary>
  internal class ItemList<T> : List<T> {
    public ItemList() { }
    public ItemList(IEnumerable<T> items) : base(items) { }
    public T Get(int index) { return this[index]; }
    public int GetCount() { return Count; }
    public T[] ToTypedArray() { return ToArray(); }
    /// <summary>
    /// elementType is ignored; the array is always T[].
    /// </summary>
    public T[] ToTypedArray(Type elementType) { return ToArray(); }
  }
}
