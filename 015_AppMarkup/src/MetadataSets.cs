using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace App.Markup {
  /// <summary>Key facts of a column set, by position.</summary>
  internal interface IKeyColumnLookup {
    bool IsKeyAt(int index);
    bool IsForeignKeyAt(int index);
  }

  /// <summary>
  /// Base of the metadata lists. Filter(5, pattern, field) keeps the items whose field matches
  /// the LIKE pattern (% any run, _ one character), ignoring case.
  /// </summary>
  internal abstract class MetadataSet<T> {
    protected readonly List<T> items;

    /// <summary>
    /// Copies the array, so later changes to it do not reach the set; null gives an empty set.
    /// </summary>
    protected MetadataSet(T[] items) {
      this.items = new List<T>(items ?? new T[0]);
    }

    protected abstract string Field(T item, string field);

    public int GetCount() { return items.Count; }

    /// <summary>
    /// Removes in place, so each call narrows the previous result. A null pattern keeps every item.
    /// A null field value is tested as "", which only an empty or all-% pattern keeps. Example:
    /// "Sh%t_" keeps "SHEET1".
    /// </summary>
    public void Filter(int mode, string pattern, string field) {
      if (pattern == null) return;
      string regex = TextHelper2.LikeToRegex(pattern);
      items.RemoveAll(item => !Regex.IsMatch(Field(item, field) ?? "", regex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant));
    }

    public T[] ToArray() { return items.ToArray(); }
  }

  internal sealed partial class ColumnSet : MetadataSet<ColumnInfo>, IKeyColumnLookup {
    public ColumnSet() : base(null) { }
    public ColumnSet(ColumnInfo[] columns) : base(columns) { }
    public void Add(ColumnInfo column) { items.Add(column); }
    public ColumnInfo ColumnAt(int index) { return items[index]; }
    public string ColumnNameAt(int index) { return items[index].GetColumnName(); }
    /// <summary>
    /// The table argument is not consulted; the first name equal ignoring case wins, and -1 means
    /// none.
    /// </summary>
    public int IndexOf(string name, string table) { return items.FindIndex(c => string.Equals(c.GetColumnName(), name, StringComparison.OrdinalIgnoreCase)); }
    public bool IsKeyAt(int index) { return items[index].GetIsKey(); }
    /// <summary>
    /// A column counts as a foreign key when it has a non-empty reference.
    /// </summary>
    public bool IsForeignKeyAt(int index) { return !string.IsNullOrEmpty(items[index].GetReference()); }
    protected override string Field(ColumnInfo item, string field) {
      // Unknown field names fall back to the column name.
      switch (field) {
        case "CatalogName": return item.GetCatalogName();
        case "SchemaName": return item.GetSchemaName();
        case "TableName": return item.GetTableName();
        default: return item.GetColumnName();
      }
    }
  }

  internal sealed partial class TableSet : MetadataSet<TableInfo> {
    public TableSet(TableInfo[] tables) : base(tables) { }
    public TableInfo TableAt(int index) { return items[index]; }
    /// <summary>
    /// Ignores case; List.Sort is unstable, so names that compare equal may come out in either
    /// order.
    /// </summary>
    public void Sort() { items.Sort((a, b) => string.Compare(a.GetTableName(), b.GetTableName(), StringComparison.OrdinalIgnoreCase)); }
    protected override string Field(TableInfo item, string field) {
      switch (field) {
        case "CatalogName": return item.GetCatalogName();
        case "SchemaName": return item.GetSchemaName();
        default: return item.GetTableName();
      }
    }
  }

  internal sealed partial class IndexSet : MetadataSet<IndexInfo> {
    public IndexSet(IndexInfo[] indexes) : base(indexes) { }
    public IndexInfo IndexAt(int index) { return items[index]; }
    /// <summary>
    /// Every field filters on the table name.
    /// </summary>
    protected override string Field(IndexInfo item, string field) { return item.GetTableName(); }
  }

  internal sealed partial class ProcedureSet : MetadataSet<SpInfo> {
    public ProcedureSet(SpInfo[] procedures) : base(procedures) { }
    public SpInfo ProcedureAt(int index) { return items[index]; }
    protected override string Field(SpInfo item, string field) { return field == "SchemaName" ? item.GetSchemaName() : item.GetProcedureName(); }
  }

  internal sealed partial class ProcedureParameterSet : MetadataSet<SpParameterInfo> {
    public ProcedureParameterSet(SpParameterInfo[] parameters) : base(parameters) { }
    public SpParameterInfo ParameterAt(int index) { return items[index]; }
    protected override string Field(SpParameterInfo item, string field) {
      switch (field) {
        case "SchemaName": return item.GetSchemaName();
        case "ProcedureName": return item.GetProcedureName();
        default: return item.GetParameterName();
      }
    }
  }

  /// <summary>A metadata row: named string cells.</summary>
  internal sealed partial class IRow {
    /// <summary>
    /// Names match ignoring case, so "Name" and "NAME" are one cell.
    /// </summary>
    private readonly Dictionary<string, string> cells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// A missing name and a stored null both give null.
    /// </summary>
    public string GetValue(string name) { string value; return cells.TryGetValue(name, out value) ? value : null; }
    /// <summary>
    /// Stored as invariant-culture text, so 1.5 becomes "1.5" under any thread culture.
    /// </summary>
    public void SetValue(string name, object value) { cells[name] = value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture); }
    /// <summary>
    /// Cells hold strings, so the copy shares no changeable state with the original.
    /// </summary>
    internal IRow Copy() { IRow copy = new IRow(); foreach (var pair in cells) copy.cells[pair.Key] = pair.Value; return copy; }
  }

  internal static partial class RowFactory {
    public static IRow Create() { return new IRow(); }
    public static IRow Clone(IRow row) { return row.Copy(); }
  }

  /// <summary>Map with Put.</summary>
  internal sealed partial class TypeMap<K, V> : Dictionary<K, V> {
    /// <summary>
    /// Overwrites an existing key, where Add would throw.
    /// </summary>
    public void Put(K key, V value) { this[key] = value; }
  }

  internal static partial class TextHelper2 {
    public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
    public static string NullToEmpty(string value) { return value ?? ""; }
    public static bool ToBoolean(string value, bool defaultValue) {
      if (value == null) return defaultValue;
      // Trimmed and case-folded: " Yes" gives true, while "2" or "" gives the default.
      string v = value.Trim().ToLowerInvariant();
      if (v == "true" || v == "yes" || v == "1") return true;
      if (v == "false" || v == "no" || v == "0") return false;
      return defaultValue;
    }
    /// <summary>Whether the LIKE value holds % or _; the text without them goes into plain.</summary>
    public static bool ContainsWildcard(string value, TextBuilder plain) {
      if (value == null) return false;
      // plain is emptied, then receives the value as given, % and _ included.
      if (plain != null) { plain.q(0); plain.EE(value); }
      return value.IndexOf('%') >= 0 || value.IndexOf('_') >= 0;
    }
    /// <summary>A LIKE pattern as an anchored regular expression.</summary>
    public static string LikeToRegex(string like) {
      // There is no escape character: every % and _ is a wildcard, and every other character is
      // escaped literally. Example: "a_b%" becomes "^a.b.*$". Without Singleline, neither wildcard
      // matches a newline.
      System.Text.StringBuilder regex = new System.Text.StringBuilder("^");
      foreach (char c in like) {
        if (c == '%') regex.Append(".*");
        else if (c == '_') regex.Append('.');
        else regex.Append(Regex.Escape(c.ToString()));
      }
      return regex.Append('$').ToString();
    }
    public static string[] Split(string value, char separator) { return e(value, true, separator.ToString(), true); }
    public static string GetMessage(Exception ex) { return ex.Message; }
  }

  internal sealed partial class ExcelException : Exception {
    public readonly string Code;
    public ExcelException(string code, string message) : base(message) { Code = code; }
    public ExcelException(string code, string message, Exception cause) : base(message, cause) { Code = code; }
  }

  internal static partial class ErrorFactory {
    public static Exception Create(int code, string message) { return new ExcelException(code.ToString(), message); }
  }

  internal static partial class ErrorMessageBuilder {
    public static string Build(Exception ex) { return ex.Message; }
  }

  internal static partial class SchemaModeHelper {
    /// <summary>A negative maxRows asks for the columns only.</summary>
    public static bool IsSchemaOnly(int mode) { return mode == -2; }
  }
}
