using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using EvdeFen.Sql;

namespace rxo180C {
  /// <summary>Base of the message localizers (CWV).</summary>
  internal abstract class NS {
  }

  /// <summary>Localized errors: H is the language with translations; E builds the error in the current language.</summary>
  internal static class WG {
    internal static readonly string H = "ja";

    internal static Ol E(CWV localizer, string errorType, string message, object[] args) {
      // The translation is looked up by the two-letter code of the default culture. The text is
      // formatted only when args are given, so braces in a message without args stay literal.
      string language = com.cdata.util.CultureHelper.DefaultCulture.TwoLetterISOLanguageName;
      string text = localizer.k(language, message);
      if (args != null && args.Length > 0) text = string.Format(CultureInfo.InvariantCulture, text, args);
      return new Ol(errorType, text);
    }
  }

  /// <summary>Appends lines to a log file: S(path) gives the log, v(level, format, args) writes a line.</summary>
  internal sealed class Ob {
    private readonly string path;
    private Ob(string path) { this.path = path; }
    internal static Ob S(string path) { return new Ob(path); }
    internal void v(int level, string format, string[] args) {
      // Only IOException is swallowed. The line carries local time in the sortable "s" form.
      try { File.AppendAllText(path, DateTime.Now.ToString("s", CultureInfo.InvariantCulture) + " [" + level + "] " + string.Format(format, args) + Environment.NewLine); } catch (IOException) { }
    }
  }

  /// <summary>Schema collection names.</summary>
  internal static class Iz {
    internal static readonly string h = "ProcedureParameters";
  }

  /// <summary>A date or a time span handed to the SQL layer; it prints as ISO text.</summary>
  internal sealed class Oz {
    internal readonly object Value;
    public Oz(DateTime value) { Value = value; }
    /// <summary>
    /// Ticks are 100 ns units, so 600000000 ticks print as 00:01:00.
    /// </summary>
    public Oz(long ticks) { Value = new TimeSpan(ticks); }
    public override string ToString() {
      // The fixed invariant pattern drops fractions of a second and the DateTimeKind.
      return Value is DateTime ? ((DateTime)Value).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture) : Value.ToString();
    }
  }

  /// <summary>A registered SQL function: name, return type, argument count bounds.</summary>
  internal class RN : IFunction {
    private readonly string name;
    private readonly int returnType;
    internal readonly int MinArguments;
    internal readonly int MaxArguments;

    public RN(string name, int returnType, int minArguments, int maxArguments) {
      this.name = name;
      this.returnType = returnType;
      MinArguments = minArguments;
      MaxArguments = maxArguments;
    }

    public string GetName() { return name; }
    public int GetReturnDataType() { return returnType; }
    public bool IsAggregateFunction() { return false; }
    public bool IsServerSideFunction() { return true; }
  }

  /// <summary>Function registration of the provider.</summary>
  internal static class VJ {
    internal static void j(IFunction function) { FunctionRegistry.Register(function); }
  }

  /// <summary>Columns of a table by name: S gives the index of a name (-1 when absent), m adds, w tells whether a name is there.</summary>
  internal class Yk {
    private readonly List<ColumnInfo> columns;
    public Yk() : this(new ColumnInfo[0]) { }
    public Yk(ColumnInfo[] columns) { this.columns = new List<ColumnInfo>(columns ?? new ColumnInfo[0]); }
    /// <summary>
    /// Matches on the column name alone, ignoring case. The first match wins.
    /// </summary>
    public int S(string name, string table) { return columns.FindIndex(c => string.Equals(c.GetColumnName(), name, StringComparison.OrdinalIgnoreCase)); }
    public void m(ColumnInfo column) { columns.Add(column); }
    public bool w(string name) { return S(name, null) >= 0; }
  }

  /// <summary>
  /// Turns a parsed statement into the request inputs of the Excel operations: K the table, C the
  /// criteria (left empty: the SQL layer above filters), T the ORDER BY list, V the LIMIT.
  /// </summary>
  internal class RQ {
    protected internal string K(SqlStatement statement) {
      return statement == null ? null : statement.GetTableName();
    }

    protected internal string C(SqlStatement statement, Yk columns, bool resolve) {
      return "";
    }

    protected internal string T(SqlStatement statement, bool resolve) {
      SqlQueryStatement query = statement as SqlQueryStatement;
      // A statement with no ORDER BY, or one that is not a query, gives an empty list.
      if (query == null || query.GetOrderBy() == null) return "";
      List<string> parts = new List<string>();
      foreach (SqlOrderSpec spec in query.GetOrderBy()) {
        SqlColumn column = spec.GetExpr() as SqlColumn;
        // Only plain column expressions are passed on. ORDER BY a DESC, b gives "a DESC,b ASC".
        if (column == null) continue;
        parts.Add(column.GetColumnName() + (spec.GetOrder() == SortOrder.Desc ? " DESC" : " ASC"));
      }
      return string.Join(",", parts.ToArray());
    }

    protected internal string V(SqlStatement statement) {
      SqlQueryStatement query = statement as SqlQueryStatement;
      // A negative limit means none. LIMIT 10 gives "10".
      return query == null || query.GetLimit() < 0 ? "" : query.GetLimit().ToString(CultureInfo.InvariantCulture);
    }
  }

  /// <summary>Type mapping between the engine's type codes (DbType values), CLR types and command behaviours.</summary>
  internal static class Rl {
    /// <summary>
    /// Passes the flag bits through unchanged.
    /// </summary>
    internal static int h(CommandBehavior behavior) { return (int)behavior; }

    internal static DbType w(Type type) {
      if (type == null) return DbType.Object;
      // TypeCode has no entry for Guid or byte[], so those are checked by type. SByte, the
      // unsigned types and Char fall to Object.
      switch (Type.GetTypeCode(type)) {
        case TypeCode.Boolean: return DbType.Boolean;
        case TypeCode.Byte: return DbType.Byte;
        case TypeCode.Int16: return DbType.Int16;
        case TypeCode.Int32: return DbType.Int32;
        case TypeCode.Int64: return DbType.Int64;
        case TypeCode.Single: return DbType.Single;
        case TypeCode.Double: return DbType.Double;
        case TypeCode.Decimal: return DbType.Decimal;
        case TypeCode.DateTime: return DbType.DateTime;
        case TypeCode.String: return DbType.String;
        default: return type == typeof(Guid) ? DbType.Guid : type == typeof(byte[]) ? DbType.Binary : DbType.Object;
      }
    }

    internal static Type C(int dataType) {
      // Codes not listed, Byte and Guid among them, come back as string.
      switch ((DbType)dataType) {
        case DbType.Boolean: return typeof(bool);
        case DbType.Int16: return typeof(short);
        case DbType.Int32: return typeof(int);
        case DbType.Int64: return typeof(long);
        case DbType.Single: return typeof(float);
        case DbType.Double: return typeof(double);
        case DbType.Decimal: return typeof(decimal);
        case DbType.DateTime: return typeof(DateTime);
        case DbType.Binary: return typeof(byte[]);
        default: return typeof(string);
      }
    }

    /// <summary>The engine type code of a column type name ("int", "double", "datetime", "bool", ...).</summary>
    internal static int T(string typeName) {
      // Null or unknown names map to String, and matching ignores case.
      switch ((typeName ?? "").ToLowerInvariant()) {
        case "int": case "integer": return (int)DbType.Int32;
        case "long": return (int)DbType.Int64;
        case "double": case "float": case "number": return (int)DbType.Double;
        case "decimal": return (int)DbType.Decimal;
        case "datetime": case "date": return (int)DbType.DateTime;
        case "bool": case "boolean": return (int)DbType.Boolean;
        default: return (int)DbType.String;
      }
    }

    /// <summary>Converts the text an operation returned to the column's type (null stays null).</summary>
    internal static object Convert(string text, int dataType) {
      if (text == null) return null;
      // NumberStyles.Any accepts thousands separators and currency, so "1,234" gives 1234 for
      // Int32. A FormatException returns the text unchanged, so a numeric column can still hold a
      // string.
      try {
        switch ((DbType)dataType) {
          case DbType.Int32: return int.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
          case DbType.Int64: return long.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
          // Only Double, DateTime and Boolean turn empty text into null.
          case DbType.Double: return text.Length == 0 ? null : (object)double.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
          case DbType.Decimal: return decimal.Parse(text, NumberStyles.Any, CultureInfo.InvariantCulture);
          case DbType.DateTime: return text.Length == 0 ? null : (object)DateTime.Parse(text, CultureInfo.InvariantCulture);
          case DbType.Boolean: return text.Length == 0 ? null : (object)WY.F(text, false);
          default: return text;
        }
      } catch (FormatException) {
        return text;
      }
    }

    /// <summary>The columns of a sheet table.</summary>
    internal static ColumnInfo[] m(IDataConnection connection, string table) {
      // Catalog and schema are passed as null.
      return connection.GetColumns(null, null, table);
    }

    internal static ColumnInfo[] K(IDataConnection connection, string catalog, string schema, string table) {
      return connection.GetColumns(catalog, schema, table);
    }
  }
}
