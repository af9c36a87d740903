using System;
using System.Globalization;

namespace EvdeFen.Sql {

  /// <summary>Base of every expression of the SQL model.</summary>
  public abstract class SqlExpression : ICloneable {

    /// <summary>Evaluates a constant expression; expressions that need a row throw.</summary>
    public virtual SqlValue Evaluate() {
      // The message carries the expression rebuilt as SQL text.
      throw new InvalidOperationException("The expression [" + SqlBuilder.CreateBuilder().BuildExpression(this) + "] cannot be evaluated.");
    }

    public virtual bool IsEvaluatable() {
      return false;
    }

    public virtual object Clone() {
      // A shallow copy: child expressions are shared with the original unless a subclass overrides
      // this, as SqlFormulaColumn does for its parameters.
      return MemberwiseClone();
    }

    public override string ToString() {
      return SqlBuilder.CreateBuilder().BuildExpression(this);
    }
  }

  /// <summary>A literal value, with its type.</summary>
  public class SqlValue {
    private readonly SqlValueType _type;
    private readonly object _value;

    public SqlValue(SqlValueType type, object value) {
      _type = type;
      _value = value;
    }

    public SqlValueType GetValueType() {
      return _type;
    }

    public object GetOriginalValue() {
      return _value;
    }

    /// <summary>The value as text, or <paramref name="defaultValue"/> when it is null.</summary>
    public string GetValueAsString(string defaultValue) {
      if (_value == null) {
        return defaultValue;
      }
      if (_value is string) {
        return (string)_value;
      }
      if (_value is bool) {
        return ((bool)_value) ? "true" : "false";
      }
      if (_value is DateTime) {
        // A fixed invariant format, so fractional seconds and the DateTime kind are dropped.
        return ((DateTime)_value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
      }
      IFormattable formattable = _value as IFormattable;
      if (formattable != null) {
        // Invariant culture keeps 1.5 as "1.5" rather than "1,5"; Compare relies on this to parse
        // numbers back.
        return formattable.ToString(null, CultureInfo.InvariantCulture);
      }
      return _value.ToString();
    }

    public string GetValueAsString() {
      return GetValueAsString(null);
    }

    /// <summary>The value as an int, or <paramref name="defaultValue"/> when it is null; text that is no integer throws.</summary>
    public int GetValueAsInt(int defaultValue) {
      if (_value == null) {
        return defaultValue;
      }
      if (_value is int) {
        return (int)_value;
      }
      // Non-int values go through their text: a long 5 gives 5, but "1.5" or "true" throws
      // FormatException and "3000000000" throws OverflowException.
      return Convert.ToInt32(GetValueAsString(null), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A date/time value in ISO form (yyyy-MM-dd, or yyyy-MM-ddTHH:mm:ss when it has a time),
    /// converted to UTC with a Z suffix when <paramref name="toUniversalTime"/> is set;
    /// <paramref name="defaultValue"/> when null, and the text as it is when it is no date.
    /// </summary>
    public string GetDateTimeValueAsString(string defaultValue, bool toUniversalTime) {
      if (_value == null) {
        return defaultValue;
      }
      DateTime date;
      bool hasTime;
      if (_value is DateTime) {
        date = (DateTime)_value;
        // A DateTime at exactly midnight is taken as date-only.
        hasTime = date.TimeOfDay != TimeSpan.Zero;
      } else {
        string text = GetValueAsString(null);
        if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date)) {
          return text;
        }
        // Whether parsed text has a time is judged by a ':' in the text.
        hasTime = text.IndexOf(':') >= 0;
      }
      if (toUniversalTime) {
        // The UTC form always includes the time. Text parsed without an offset has an unspecified
        // kind, which ToUniversalTime treats as local time, so the result shifts by the machine's
        // offset.
        return date.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
      }
      return date.ToString(hasTime ? "yyyy-MM-dd'T'HH:mm:ss" : "yyyy-MM-dd", CultureInfo.InvariantCulture);
    }

    public override string ToString() {
      return GetValueAsString("NULL");
    }

    /// <summary>Equal to another SqlValue with an equal value, or to the plain value it holds (e.g. false).</summary>
    public override bool Equals(object obj) {
      SqlValue other = obj as SqlValue;
      object value = other != null ? other._value : obj;
      // Only the raw values are compared; the value type is ignored, so STRING "1" equals NUMBER
      // "1". A boxed int 1 does not equal a long 1.
      return _value == null ? value == null : _value.Equals(value);
    }

    public override int GetHashCode() {
      // The hash comes from the value alone, matching Equals.
      return _value == null ? 0 : _value.GetHashCode();
    }
  }

  /// <summary>A literal (string, number, NULL, boolean) or a parameter marker (@name, :name, ?).</summary>
  public class SqlValueExpression : SqlExpression {
    private SqlValueType _type;
    private object _value;
    private string _parameterName;
    private bool _hasParameterValue;
    private object _parameterValue;

    /// <summary>A parameter marker such as "@p1".</summary>
    public SqlValueExpression(string parameterName) {
      _type = SqlValueType.PARAMETER;
      _parameterName = parameterName;
    }

    /// <summary>A literal of the given type, written as text (numbers are kept as their text).</summary>
    public SqlValueExpression(SqlValueType type, string value) {
      // Number literals stay as text here; Compare parses them when needed.
      _type = type;
      _value = value;
    }

    /// <summary>A parameter whose value is already known.</summary>
    public SqlValueExpression(string parameterName, SqlValue value) {
      _type = SqlValueType.PARAMETER;
      _parameterName = parameterName;
      _hasParameterValue = true;
      _parameterValue = value;
    }

    internal SqlValueExpression(SqlValueType type, object value, bool literal) {
      _type = type;
      _value = value;
    }

    public bool IsParameter() {
      return _type == SqlValueType.PARAMETER;
    }

    public SqlValueType GetValueType() {
      return _type;
    }

    public object GetValue() {
      return _value;
    }

    public string GetParameterName() {
      return _parameterName;
    }

    /// <summary>Binds a value to the parameter marker.</summary>
    internal void SetParameterValue(object value) {
      _hasParameterValue = true;
      _parameterValue = value;
    }

    internal bool HasParameterValue() {
      return _hasParameterValue;
    }

    public string GetParameterValueAsString() {
      if (_type != SqlValueType.PARAMETER) {
        return Evaluate().GetValueAsString(null);
      }
      // An unbound parameter gives null here, not its name as Evaluate does.
      if (!_hasParameterValue) {
        return null;
      }
      return Evaluate().GetValueAsString(null);
    }

    /// <summary>The parameter name written with the parameter prefix of the given options.</summary>
    public string GetValueAsNamedParameter(RebuildOptions options) {
      string name = StripParameterPrefix(_parameterName);
      // Null options or a null prefix fall back to "@".
      string prefix = options == null ? "@" : options.GetParameterPrefix();
      if (prefix == null) {
        prefix = "@";
      }
      // Positional markers carry no name, so the name is dropped.
      if (prefix == "?") {
        return "?";
      }
      // A prefix containing {0} is a format string: "@{0}_x" with "@p1" gives "@p1_x". Otherwise
      // the prefix replaces the old one, so "@p1" with ":" gives ":p1".
      return prefix.Contains("{0}") ? string.Format(prefix, name) : prefix + name;
    }

    internal static string StripParameterPrefix(string name) {
      if (name == null) {
        return null;
      }
      // Only one leading marker is stripped: "@@x" gives "@x".
      if (name.Length > 0 && (name[0] == '@' || name[0] == ':' || name[0] == '?')) {
        return name.Substring(1);
      }
      return name;
    }

    public override bool IsEvaluatable() {
      // Unbound parameters are not evaluatable, so conditions on them do not fold.
      return _type != SqlValueType.PARAMETER || _hasParameterValue;
    }

    public override SqlValue Evaluate() {
      if (_type == SqlValueType.PARAMETER) {
        if (!_hasParameterValue) {
          return new SqlValue(SqlValueType.PARAMETER, _parameterName);
        }
        if (_parameterValue is SqlValue) {
          // A bound SqlValue keeps its own type.
          return (SqlValue)_parameterValue;
        }
        // DBNull.Value maps to SQL NULL like null does.
        if (_parameterValue == null || _parameterValue is DBNull) {
          return new SqlValue(SqlValueType.NULL, null);
        }
        if (_parameterValue is string) {
          return new SqlValue(SqlValueType.STRING, _parameterValue);
        }
        if (_parameterValue is bool) {
          return new SqlValue(SqlValueType.BOOLEAN, _parameterValue);
        }
        if (_parameterValue is DateTime) {
          return new SqlValue(SqlValueType.DATETIME, _parameterValue);
        }
        // Every remaining type, numeric or not, is typed NUMBER.
        return new SqlValue(SqlValueType.NUMBER, _parameterValue);
      }
      // A NULL literal drops whatever text it was written with, so it always evaluates to a null
      // value.
      return new SqlValue(_type, _type == SqlValueType.NULL ? null : _value);
    }
  }

  /// <summary>A sub-query used as an expression, e.g. IN (SELECT ...).</summary>
  public class SqlSubQueryExpression : SqlExpression {
    private SqlQueryStatement _query;

    public SqlSubQueryExpression(SqlQueryStatement query) {
      _query = query;
    }

    public SqlQueryStatement GetQuery() {
      return _query;
    }
  }

  /// <summary>A parenthesised list of expressions, e.g. the right side of IN (1, 2, 3).</summary>
  public class SqlExpressionList : SqlExpression {
    private SqlExpression[] _exprs;

    public SqlExpressionList(SqlExpression[] exprs) {
      _exprs = exprs ?? new SqlExpression[0];
    }

    public SqlExpression[] GetExprList() {
      return _exprs;
    }

    public override bool IsEvaluatable() {
      // An empty list is evaluatable and evaluates to "".
      return Array.TrueForAll(_exprs, e => e != null && e.IsEvaluatable());
    }

    /// <summary>The items' values as one text, comma-separated (e.g. 'Acme','Globex' gives Acme,Globex).</summary>
    public override SqlValue Evaluate() {
      if (!IsEvaluatable()) {
        return base.Evaluate();
      }
      string[] values = new string[_exprs.Length];
      for (int i = 0; i < values.Length; i++) {
        // NULL items become empty text, so 'a', NULL gives "a,".
        values[i] = _exprs[i].Evaluate().GetValueAsString("");
      }
      return new SqlValue(SqlValueType.STRING, string.Join(",", values));
    }
  }
}
