using System;
using System.Data;
using EvdeFen.Sql;

namespace App.Markup {
  /// <summary>
  /// Holder of the provider's option set for the metadata tables: the provider (rxo180C, whose CuH
  /// is the built twin of 015's ExcelOperations) hands its builder over when its connection class loads.
  /// </summary>
  internal static partial class ExcelOperations {
    /// <summary>
    /// Shared by every connection in the process. It starts as a fresh builder, so reads before the
    /// hand-over do not meet null.
    /// </summary>
    internal static DbOptionBuilder OptionBuilder = new DbOptionBuilder();
  }

  /// <summary>Column descriptions of the sys_* tables.</summary>
  internal static partial class ColumnTypeNames {
    /// <summary>The engine type code (a DbType value) of a metadata type name.</summary>
    internal static int TypeCode(string typeName) {
      // Names match ignoring case, so "Integer" gives Int32. Null and unknown names, "decimal"
      // among them, map to String, so DataTypeNames' "decimal" does not round-trip.
      switch ((typeName ?? "").ToLowerInvariant()) {
        case "boolean": case "bool": return (int)DbType.Boolean;
        case "short": return (int)DbType.Int16;
        case "int": case "integer": return (int)DbType.Int32;
        case "long": return (int)DbType.Int64;
        case "double": return (int)DbType.Double;
        case "datetime": return (int)DbType.DateTime;
        default: return (int)DbType.String;
      }
    }

    public static ColumnInfo CreateColumn(string catalog, string schema, string table, string column, string size, int ordinal, string typeName,
        bool isKey, bool isNullable, string reference, string description, string label, string format, bool isReadonly, object extraInfo, bool isHidden) {
      int columnSize;
      // A size that does not parse, such as null, "" or "max", leaves columnSize at 0.
      int.TryParse(size, out columnSize);
      return new ColumnInfo(ordinal, column, catalog, schema, table, null, column, null, TypeCode(typeName), columnSize, 0, 0, typeName,
        false, true, isHidden, isNullable, isReadonly, isKey, false, description, reference, extraInfo);
    }

    public static ColumnInfo CreateColumnWithHeaders(string catalog, string schema, string table, string column, string size, int ordinal, string typeName,
        bool isKey, bool isNullable, string reference, string description, string label, string format, bool isReadonly, object extraInfo, bool isHidden,
        bool headers, object headerInfo, StatusHeader flags) {
      // The column's extra info is flags, in place of extraInfo.
      return CreateColumn(catalog, schema, table, column, size, ordinal, typeName, isKey, isNullable, reference, description, label, format, isReadonly, flags, isHidden);
    }
  }

  /// <summary>Extra name/value flags of a metadata column.</summary>
  internal sealed partial class StatusHeader : System.Collections.Generic.Dictionary<string, string> {
    /// <summary>
    /// Flag names match ignoring case; Set overwrites an existing flag.
    /// </summary>
    public StatusHeader() : base(StringComparer.OrdinalIgnoreCase) { }
    public void Set(string name, string value) { this[name] = value; }
  }

  /// <summary>Resolves column aliases of a sys_* query against the sys table's columns; the sys tables carry no aliases to resolve.</summary>
  internal sealed partial class ColumnAliasResolver {
    public ColumnAliasResolver(ExcelDataConnection connection) { }
    public void Prepare(SqlParser parser, TypeMap<string, ColumnSet> columns) { }
  }

  /// <summary>A pseudocolumn named in the PseudoColumns property ("table=column,*=column").</summary>
  internal sealed partial class PseudoColumn {
    public readonly string Table;
    public readonly string Column;
    public PseudoColumn(string table, string column) { Table = table; Column = column; }
  }

  internal static partial class ColumnTypeNames {
    /// <summary>The pseudocolumns the property names for a table (entries "table=column"; "*" matches every table).</summary>
    public static ItemList<PseudoColumn> ParsePseudoColumns(string property, string tableName) {
      ItemList<PseudoColumn> result = new ItemList<PseudoColumn>();
      if (string.IsNullOrEmpty(property)) return result;
      // Entries split on ',' and then on '='. For table "orders", "Orders=RowId,*=Ver" gives both
      // entries, and an entry like "a=b=c" or "a" is skipped.
      foreach (string entry in property.Split(',')) {
        string[] pair = entry.Split('=');
        if (pair.Length != 2) continue;
        string table = pair[0].Trim(), column = pair[1].Trim();
        // The table is kept as written, so a "*" entry stays "*".
        if (table == "*" || string.Equals(table, tableName, StringComparison.OrdinalIgnoreCase)) result.Add(new PseudoColumn(table, column));
      }
      return result;
    }

    public static bool ContainsColumn(ItemList<PseudoColumn> columns, string name) {
      // A pseudocolumn named "*" matches every column name.
      return columns.Exists(c => c.Column == "*" || string.Equals(c.Column, name, StringComparison.OrdinalIgnoreCase));
    }
  }

  /// <summary>Names of the engine type codes.</summary>
  internal static partial class DataTypeNames {
    public static string GetName(int dataType) {
      // Unlisted codes, including ints outside DbType, are named "string".
      switch ((DbType)dataType) {
        case DbType.Boolean: return "bool";
        case DbType.Int16: return "short";
        case DbType.Int32: return "int";
        case DbType.Int64: return "long";
        case DbType.Double: return "double";
        case DbType.Decimal: return "decimal";
        case DbType.DateTime: return "datetime";
        default: return "string";
      }
    }
  }

  /// <summary>Search values in a WHERE clause.</summary>
  internal static partial class SqlHelper {
    /// <summary>
    /// The value side of the first "column = value" (or LIKE) test on the column, searched through
    /// AND/OR; null when the clause does not test the column.
    /// </summary>
    public static SqlExpression GetFilterExpression(SqlConditionNode criteria, string column, bool fallback) {
      SqlCriteria test = criteria as SqlCriteria;
      if (test != null) {
        SqlColumn left = test.GetLeft() as SqlColumn;
        if (left != null && string.Equals(left.GetColumnName(), column, StringComparison.OrdinalIgnoreCase)
            && (test.GetOperator() == ComparisonType.EQUAL || test.GetOperator() == ComparisonType.LIKE)) return test.GetRight();
        return null;
      }
      SqlCondition condition = criteria as SqlCondition;
      // The left branch is searched first and the right only when the left gives null, whether the
      // node is AND or OR.
      if (condition != null) return GetFilterExpression(condition.GetLeft(), column, fallback) ?? GetFilterExpression(condition.GetRight(), column, fallback);
      return null;
    }

    public static QueryParameter FindParameter(QueryParameterCollection parameters, string name) {
      if (parameters == null || name == null) return null;
      // Leading '@' and ':' are dropped on both sides, so "@Name" finds ":name". A parameter with
      // a null name compares as empty.
      string wanted = name.TrimStart('@', ':');
      foreach (QueryParameter parameter in parameters)
        if (string.Equals((parameter.GetName() ?? "").TrimStart('@', ':'), wanted, StringComparison.OrdinalIgnoreCase)) return parameter;
      return null;
    }
  }
}

namespace App.Markup {
  /// <summary>
  /// The connection-property table of ProviderSettings: records of ten fields (Name, ShortDescription,
  /// Type, Values, Default, Category, Required, Value, IsSessionProperty, PropertyName), read as
  /// metadata rows.
  /// </summary>
  internal sealed partial class ConnectionPropertyList {
    /// <summary>
    /// The flat array is read by position in this field order; "PropertyName" is the sort key.
    /// </summary>
    internal static readonly string[] Fields = { "Name", "ShortDescription", "Type", "Values", "Default", "Category", "Required", "Value", "IsSessionProperty", "PropertyName" };
    public const int SessionProperty = 1;
    private readonly ItemList<IRow> rows = new ItemList<IRow>();

    public ConnectionPropertyList(string[] flat) {
      // Strings short of a full ten-field record are dropped: 25 strings give two rows.
      for (int start = 0; start + Fields.Length <= flat.Length; start += Fields.Length) {
        string[] record = new string[Fields.Length];
        Array.Copy(flat, start, record, 0, Fields.Length);
        AddRow(record, 0);
      }
    }

    public int GetCount() { return rows.Count; }
    public IRow RowAt(int index) { return rows[index]; }

    public void AddRow(string[] record, int kind) {
      IRow row = RowFactory.Create();
      // A record shorter than Fields leaves the later fields unset.
      for (int i = 0; i < Fields.Length && i < record.Length; i++) row.SetValue(Fields[i], record[i]);
      rows.Add(row);
    }

    /// <summary>Orders the rows by property name, ignoring case.</summary>
    public void Sort() { rows.Sort((a, b) => string.Compare(a.GetValue("PropertyName"), b.GetValue("PropertyName"), StringComparison.OrdinalIgnoreCase)); }

    /// <summary>
    /// The list is a new copy, so adding to or removing from it leaves this table's rows unchanged.
    /// The row objects themselves are shared.
    /// </summary>
    public ItemList<IRow> ToRows() { return new ItemList<IRow>(rows); }
  }
}
