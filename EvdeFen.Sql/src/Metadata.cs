using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {

  /// <summary>
  /// Reads keys from the extra-info object the metadata records carry. The providers pass their
  /// own property bag (any IDictionary, or IDictionary&lt;string,string&gt;); keys are compared
  /// ignoring case.
  /// </summary>
  internal static class ExtraInfo {
    internal static string Get(object extra, string key) {
      if (extra == null || key == null) {
        return null;
      }
      // This is tried before IDictionary because a Dictionary<string,string> is both, and this
      // path reads its values without converting them.
      IDictionary<string, string> typed = extra as IDictionary<string, string>;
      if (typed != null) {
        // The bag is scanned rather than looked up because its own comparer may be case-sensitive.
        // If keys differ only by case, the first one in enumeration order wins.
        foreach (KeyValuePair<string, string> pair in typed) {
          if (string.Equals(pair.Key, key, StringComparison.OrdinalIgnoreCase)) {
            return pair.Value;
          }
        }
        return null;
      }
      IDictionary dictionary = extra as IDictionary;
      if (dictionary != null) {
        foreach (DictionaryEntry entry in dictionary) {
          // Keys of any type are compared by their string form, ignoring case.
          if (string.Equals(Convert.ToString(entry.Key), key, StringComparison.OrdinalIgnoreCase)) {
            // A non-string value is turned into text, and a null value gives null.
            return entry.Value == null ? null : Convert.ToString(entry.Value);
          }
        }
      }
      return null;
    }
  }

  /// <summary>Description of a column of a table, view or result.</summary>
  public class ColumnInfo {
    private int _ordinal;
    private string _id;
    private string _catalogName;
    private string _schemaName;
    private string _tableName;
    private string _tableAlias;
    private string _columnName;
    private string _columnAlias;
    private int _dataType;
    private int _columnSize;
    private int _precision;
    private int _scale;
    private string _dataTypeName;
    private bool _isDbGenerated;
    private bool _isOwnedByDB;
    private bool _isHidden;
    private bool _isNullable;
    private bool _isReadonly;
    private bool _isKey;
    private bool _isAutoIncrement;
    private string _description;
    private string _reference;
    private object _extraInfo;

    /// <summary>
    /// The other constructors pass values to this one in this parameter order. Swapping two
    /// neighbours of the same type, such as precision and scale, still compiles.
    /// </summary>
    public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string tableAlias,
        string columnName, string columnAlias, int dataType, int columnSize, int precision, int scale, string dataTypeName,
        bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement,
        string description, string reference, object extraInfo) {
      _ordinal = ordinal;
      _id = id;
      _catalogName = catalogName;
      _schemaName = schemaName;
      _tableName = tableName;
      _tableAlias = tableAlias;
      _columnName = columnName;
      _columnAlias = columnAlias;
      _dataType = dataType;
      _columnSize = columnSize;
      _precision = precision;
      _scale = scale;
      _dataTypeName = dataTypeName;
      _isDbGenerated = isDbGenerated;
      _isOwnedByDB = isOwnedByDB;
      _isHidden = isHidden;
      _isNullable = isNullable;
      _isReadonly = isReadonly;
      _isKey = isKey;
      _isAutoIncrement = isAutoIncrement;
      _description = description;
      _reference = reference;
      _extraInfo = extraInfo;
    }

    /// <summary>The form without table alias and column alias.</summary>
    public ColumnInfo(int ordinal, string id, string catalogName, string schemaName, string tableName, string columnName,
        int dataType, int columnSize, int precision, int scale, string dataTypeName,
        bool isDbGenerated, bool isOwnedByDB, bool isHidden, bool isNullable, bool isReadonly, bool isKey, bool isAutoIncrement,
        string description, string reference, object extraInfo)
      : this(ordinal, id, catalogName, schemaName, tableName, null, columnName, null, dataType, columnSize, precision, scale,
          dataTypeName, isDbGenerated, isOwnedByDB, isHidden, isNullable, isReadonly, isKey, isAutoIncrement, description, reference, extraInfo) {
    }

    /// <summary>A result column known only by name, DbType and size.</summary>
    public ColumnInfo(string columnName, int dataType, int columnSize)
      : this(0, columnName, null, null, null, null, columnName, null, dataType, columnSize, 0, 0, null,
          false, false, false, true, false, false, false, null, null, null) {
    }

    /// <summary>A copy at another ordinal.</summary>
    public ColumnInfo(int ordinal, ColumnInfo other) : this(other, other._extraInfo) {
      // The chained call copied every field, including the old ordinal, and this line replaces it.
      // The extra-info object is shared with the original, not cloned.
      _ordinal = ordinal;
    }

    /// <summary>A copy with other extra info.</summary>
    public ColumnInfo(ColumnInfo other, object extraInfo)
      : this(other._ordinal, other._id, other._catalogName, other._schemaName, other._tableName, other._tableAlias,
          other._columnName, other._columnAlias, other._dataType, other._columnSize, other._precision, other._scale,
          other._dataTypeName, other._isDbGenerated, other._isOwnedByDB, other._isHidden, other._isNullable,
          other._isReadonly, other._isKey, other._isAutoIncrement, other._description, other._reference, extraInfo) {
    }

    public int GetOrdinal() { return _ordinal; }
    public string GetId() { return _id; }
    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public string GetTableName() { return _tableName; }
    public string GetTableAlias() { return _tableAlias; }
    public string GetColumnName() { return _columnName; }

    /// <summary>The alias the column is returned under, else its name.</summary>
    public string GetColumnAlias() { return _columnAlias ?? _columnName; }

    public int GetDataType() { return _dataType; }
    public int GetColumnSize() { return _columnSize; }
    public int GetPrecision() { return _precision; }
    public int GetScale() { return _scale; }
    public string GetDataTypeName() { return _dataTypeName; }
    public bool GetIsDbGenerated() { return _isDbGenerated; }
    public bool GetIsOwnedByDB() { return _isOwnedByDB; }
    public bool GetIsHidden() { return _isHidden; }
    public bool GetIsNullable() { return _isNullable; }
    public bool GetIsReadonly() { return _isReadonly; }
    public bool GetIsKey() { return _isKey; }
    public bool GetIsAutoIncrement() { return _isAutoIncrement; }
    public string GetDescription() { return _description; }
    public string GetReference() { return _reference; }

    /// <summary>The provider's own extra-info object (typed by the provider that made it).</summary>
    public dynamic GetExtraInfo() { return _extraInfo; }

    /// <summary>
    /// This overload reads a single key from the bag and returns it as a string. The parameterless
    /// form gives the bag itself.
    /// </summary>
    public string GetExtraInfo(string key) { return ExtraInfo.Get(_extraInfo, key); }

    public override string ToString() {
      // This is the raw column name, not the alias, and it is null when the name is null.
      return _columnName;
    }
  }

  /// <summary>Description of a table or view.</summary>
  public class TableInfo {
    private string _catalogName;
    private string _schemaName;
    private string _tableName;
    private string _tableType;
    private object _properties;
    private string _remark;
    private bool _isHidden;
    private object _extraInfo;

    public TableInfo(string catalogName, string schemaName, string tableName, string tableType, object properties,
        string remark, bool isHidden, object extraInfo) {
      _catalogName = catalogName;
      _schemaName = schemaName;
      _tableName = tableName;
      _tableType = tableType;
      _properties = properties;
      _remark = remark;
      _isHidden = isHidden;
      _extraInfo = extraInfo;
    }

    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public string GetTableName() { return _tableName; }

    /// <summary>TABLE or VIEW.</summary>
    public string GetTableType() { return _tableType; }

    /// <summary>
    /// GetProperties and GetExtraInfo return dynamic, so member access on the result is bound at
    /// run time, and a member the object lacks throws RuntimeBinderException.
    /// </summary>
    public dynamic GetProperties() { return _properties; }
    public string GetRemark() { return _remark; }
    public bool GetIsHidden() { return _isHidden; }
    public dynamic GetExtraInfo() { return _extraInfo; }
    public string GetExtraInfo(string key) { return ExtraInfo.Get(_extraInfo, key); }

    public override string ToString() {
      // This is the raw table name and may be null.
      return _tableName;
    }
  }

  /// <summary>A catalog/schema pair.</summary>
  public class SchemaInfo {
    private string _catalogName;
    private string _schemaName;
    private object _extraInfo;

    public SchemaInfo(string catalogName, string schemaName, object extraInfo) {
      _catalogName = catalogName;
      _schemaName = schemaName;
      _extraInfo = extraInfo;
    }

    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public dynamic GetExtraInfo() { return _extraInfo; }
  }

  /// <summary>One column of an index.</summary>
  public class IndexInfo {
    private string _catalogName;
    private string _schemaName;
    private string _tableName;
    private string _indexName;
    private string _columnName;
    private bool _isPrimary;
    private bool _isUnique;
    private int _type;
    private string _sortOrder;
    private int _ordinal;
    private object _extraInfo;

    public IndexInfo(string catalogName, string schemaName, string tableName, string indexName, string columnName,
        bool isPrimary, bool isUnique, int type, string sortOrder, int ordinal, object extraInfo) {
      _catalogName = catalogName;
      _schemaName = schemaName;
      _tableName = tableName;
      _indexName = indexName;
      _columnName = columnName;
      _isPrimary = isPrimary;
      _isUnique = isUnique;
      // GetType returns this value. It hides Object.GetType only where the static type is
      // IndexInfo, so through an object or base reference GetType still gives the runtime Type.
      _type = type;
      _sortOrder = sortOrder;
      _ordinal = ordinal;
      _extraInfo = extraInfo;
    }

    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public string GetTableName() { return _tableName; }
    public string GetIndexName() { return _indexName; }
    public string GetColumnName() { return _columnName; }
    public bool GetIsprimary() { return _isPrimary; }
    public bool GetIsUnique() { return _isUnique; }

    /// <summary>The index type (hides Object.GetType, as the callers read it under this name).</summary>
    public new int GetType() { return _type; }

    public string GetSortOrder() { return _sortOrder; }
    public int GetOrdinal() { return _ordinal; }
    public dynamic GetExtraInfo() { return _extraInfo; }
    public string GetExtraInfo(string key) { return ExtraInfo.Get(_extraInfo, key); }
  }

  /// <summary>Description of a stored procedure.</summary>
  public class SpInfo {
    private string _catalogName;
    private string _schemaName;
    private string _procedureName;
    private int _procedureType;
    private string _description;
    private object _extraInfo;

    public SpInfo(string catalogName, string schemaName, string procedureName, int procedureType, string description, object extraInfo) {
      _catalogName = catalogName;
      _schemaName = schemaName;
      _procedureName = procedureName;
      _procedureType = procedureType;
      _description = description;
      _extraInfo = extraInfo;
    }

    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public string GetProcedureName() { return _procedureName; }
    public int GetProcedureType() { return _procedureType; }
    public string GetDescription() { return _description; }
    public dynamic GetExtraInfo() { return _extraInfo; }
    public string GetExtraInfo(string key) { return ExtraInfo.Get(_extraInfo, key); }
  }

  /// <summary>Description of a stored procedure parameter.</summary>
  public class SpParameterInfo {
    private int _ordinal;
    private string _id;
    private string _catalogName;
    private string _schemaName;
    private string _procedureName;
    private string _parameterName;
    private int _paramType;
    private int _dataType;
    private int _columnSize;
    private int _precision;
    private int _scale;
    private bool _isNullable;
    private string _dataTypeName;
    private string _description;
    private object _extraInfo;

    public SpParameterInfo(int ordinal, string id, string catalogName, string schemaName, string procedureName, string parameterName,
        int paramType, int dataType, int columnSize, int precision, int scale, bool isNullable, string dataTypeName,
        string description, object extraInfo) {
      _ordinal = ordinal;
      _id = id;
      _catalogName = catalogName;
      _schemaName = schemaName;
      _procedureName = procedureName;
      _parameterName = parameterName;
      _paramType = paramType;
      _dataType = dataType;
      _columnSize = columnSize;
      _precision = precision;
      _scale = scale;
      _isNullable = isNullable;
      _dataTypeName = dataTypeName;
      _description = description;
      _extraInfo = extraInfo;
    }

    public int GetOrdinal() { return _ordinal; }
    public string GetId() { return _id; }
    public string GetCatalogName() { return _catalogName; }
    public string GetSchemaName() { return _schemaName; }
    public string GetProcedureName() { return _procedureName; }
    public string GetParameterName() { return _parameterName; }

    /// <summary>The direction (ParameterDirection as int).</summary>
    public int GetParamType() { return _paramType; }

    public int GetDataType() { return _dataType; }
    public int GetColumnSize() { return _columnSize; }
    public int GetPrecision() { return _precision; }
    public int GetScale() { return _scale; }
    public bool GetIsNullable() { return _isNullable; }

    /// <summary>An input parameter that may not be left out (not nullable).</summary>
    public bool GetIsRequired() {
      // Output-only parameters are never required, while InputOutput counts as input. Example: a
      // non-nullable parameter with direction 2 gives true, with direction 1 gives false, and any
      // nullable one gives false.
      return !_isNullable && _paramType != (int)ParameterDirection.Output;
    }

    public string GetDataTypeName() { return _dataTypeName; }
    public string GetDescription() { return _description; }
    public dynamic GetExtraInfo() { return _extraInfo; }
    public string GetExtraInfo(string key) { return ExtraInfo.Get(_extraInfo, key); }
  }

  /// <summary>Names of the schema collections a connection's GetSchema answers.</summary>
  public static class SchemaNames {
    public const string MetaDataCollections = "MetaDataCollections";
  }
}
