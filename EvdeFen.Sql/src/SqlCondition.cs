using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvdeFen.Sql {

  /// <summary>
  /// Base of WHERE/ON/HAVING conditions: SqlCriteria, SqlCondition and SqlConditionNot.
  /// Evaluate() folds constants: a BOOLEAN true/false, or NULL (unknown) when the condition
  /// depends on a column or a NULL.
  /// </summary>
  public abstract class SqlConditionNode : SqlExpression {

    /// <summary>true, false, or null when unknown.</summary>
    internal abstract bool? Truth();

    public override bool IsEvaluatable() {
      return Truth().HasValue;
    }

    public override SqlValue Evaluate() {
      bool? truth = Truth();
      return truth.HasValue ? new SqlValue(SqlValueType.BOOLEAN, truth.Value) : new SqlValue(SqlValueType.NULL, null);
    }

    /// <summary>The constant value of an operand, or null when it is not constant.</summary>
    internal static SqlValue Constant(SqlExpression expr) {
      // Conditions are never treated as constant operands, so a nested condition used as a
      // comparison operand keeps the comparison unfolded.
      if (expr == null || expr is SqlConditionNode || !expr.IsEvaluatable()) {
        return null;
      }
      SqlValue value = expr.Evaluate();
      // An unbound parameter evaluates to a PARAMETER value holding its name; that is not a
      // constant.
      return value.GetValueType() == SqlValueType.PARAMETER ? null : value;
    }

    /// <summary>Compares two non-null constants: numerically when both are numbers, else as text.</summary>
    internal static int Compare(SqlValue left, SqlValue right) {
      decimal a, b;
      // Numeric comparison needs both sides to parse as decimals and neither to be typed STRING.
      // NUMBER 10 against 9 gives 10 > 9, but STRING '10' against '9' compares as text, and '10'
      // sorts first. Numbers beyond the decimal range also fall back to text.
      if (decimal.TryParse(left.GetValueAsString(null), NumberStyles.Float, CultureInfo.InvariantCulture, out a)
          && decimal.TryParse(right.GetValueAsString(null), NumberStyles.Float, CultureInfo.InvariantCulture, out b)
          && left.GetValueType() != SqlValueType.STRING && right.GetValueType() != SqlValueType.STRING) {
        return a.CompareTo(b);
      }
      // Ordinal, so the comparison is case-sensitive and culture-independent.
      return string.CompareOrdinal(left.GetValueAsString(""), right.GetValueAsString(""));
    }
  }

  /// <summary>One comparison: left operator right (right is a list for IN and BETWEEN).</summary>
  public class SqlCriteria : SqlConditionNode {
    private SqlExpression _left;
    private ComparisonType _operator;
    private string _customOperator;
    private SqlExpression _right;

    public SqlCriteria(SqlExpression left, ComparisonType op, SqlExpression right) {
      _left = left;
      _operator = op;
      _right = right;
    }

    /// <summary>A comparison with an operator the dialect defines.</summary>
    public SqlCriteria(SqlExpression left, string customOperator, SqlExpression right) {
      _left = left;
      _operator = ComparisonType.CUSTOM;
      _customOperator = customOperator;
      _right = right;
    }

    public SqlExpression GetLeft() {
      return _left;
    }

    public SqlExpression GetRight() {
      return _right;
    }

    internal override bool? Truth() {
      // EXISTS needs a sub-query result and custom operators have no known meaning, so neither
      // ever folds.
      if (_operator == ComparisonType.EXISTS || _operator == ComparisonType.CUSTOM) {
        return null;
      }
      SqlValue left = Constant(_left);
      if (left == null) {
        return null;
      }
      // IS/IS NOT come before the NULL check below because they must give true or false for a NULL
      // operand. Only whether the left value is null is read; the right operand is not looked at.
      if (_operator == ComparisonType.IS || _operator == ComparisonType.IS_NOT) {
        return (left.GetOriginalValue() == null) == (_operator == ComparisonType.IS);
      }
      // Any other comparison with a NULL left side is unknown, as in SQL.
      if (left.GetOriginalValue() == null) {
        return null;
      }
      if (_operator == ComparisonType.IN || _operator == ComparisonType.NOT_IN
          || _operator == ComparisonType.BETWEEN || _operator == ComparisonType.NOT_BETWEEN) {
        SqlExpressionList list = _right as SqlExpressionList;
        // A right side that is not a literal list, such as a sub-query, does not fold.
        if (list == null) {
          return null;
        }
        SqlValue[] values = new SqlValue[list.GetExprList().Length];
        for (int i = 0; i < values.Length; i++) {
          values[i] = Constant(list.GetExprList()[i]);
          // One non-constant item makes the whole result unknown, even if another item would
          // match.
          if (values[i] == null) {
            return null;
          }
        }
        bool result;
        if (_operator == ComparisonType.IN || _operator == ComparisonType.NOT_IN) {
          // NULL items never match.
          result = Array.Exists(values, v => v.GetOriginalValue() != null && Compare(left, v) == 0);
          return _operator == ComparisonType.IN ? result : !result;
        }
        // BETWEEN needs exactly two non-null bounds. Bounds are inclusive and not reordered: 5
        // BETWEEN 1 AND 5 is true, 5 BETWEEN 9 AND 1 is false.
        if (values.Length != 2 || values[0].GetOriginalValue() == null || values[1].GetOriginalValue() == null) {
          return null;
        }
        result = Compare(left, values[0]) >= 0 && Compare(left, values[1]) <= 0;
        return _operator == ComparisonType.BETWEEN ? result : !result;
      }
      SqlValue right = Constant(_right);
      if (right == null || right.GetOriginalValue() == null) {
        return null;
      }
      switch (_operator) {
        case ComparisonType.EQUAL: return Compare(left, right) == 0;
        case ComparisonType.NOT_EQUAL: return Compare(left, right) != 0;
        case ComparisonType.GREATER_THAN: return Compare(left, right) > 0;
        case ComparisonType.GREATER_THAN_OR_EQUAL: return Compare(left, right) >= 0;
        case ComparisonType.LESS_THAN: return Compare(left, right) < 0;
        case ComparisonType.LESS_THAN_OR_EQUAL: return Compare(left, right) <= 0;
        case ComparisonType.LIKE:
        case ComparisonType.NOT_LIKE:
          // Escaping first makes regex characters in the pattern literal. Regex.Escape leaves %
          // and _ alone, so they are still there to be translated: 'A_c%' becomes ^A.c.*$. The
          // anchors make the whole text match. Singleline lets % span line breaks, and the match
          // ignores case.
          string pattern = "^" + Regex.Escape(right.GetValueAsString("")).Replace("%", ".*").Replace("_", ".") + "$";
          bool like = Regex.IsMatch(left.GetValueAsString(""), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
          return _operator == ComparisonType.LIKE ? like : !like;
        default:
          return null;
      }
    }

    public ComparisonType GetOperator() {
      return _operator;
    }

    public string GetOperatorAsString() {
      switch (_operator) {
        case ComparisonType.EQUAL: return "=";
        // Not-equal is written as "!=", not "<>".
        case ComparisonType.NOT_EQUAL: return "!=";
        case ComparisonType.GREATER_THAN: return ">";
        case ComparisonType.GREATER_THAN_OR_EQUAL: return ">=";
        case ComparisonType.LESS_THAN: return "<";
        case ComparisonType.LESS_THAN_OR_EQUAL: return "<=";
        case ComparisonType.LIKE: return "LIKE";
        case ComparisonType.NOT_LIKE: return "NOT LIKE";
        case ComparisonType.IN: return "IN";
        case ComparisonType.NOT_IN: return "NOT IN";
        case ComparisonType.IS: return "IS";
        case ComparisonType.IS_NOT: return "IS NOT";
        case ComparisonType.BETWEEN: return "BETWEEN";
        case ComparisonType.NOT_BETWEEN: return "NOT BETWEEN";
        case ComparisonType.EXISTS: return "EXISTS";
        // CUSTOM returns the dialect's operator text; for any other unlisted value this is null.
        default: return _customOperator;
      }
    }

    /// <summary>The column name on the left, or null when the left side is not a column.</summary>
    public string GetResolvedLeftName() {
      return ResolvedName(_left);
    }

    public string GetResolvedRightName() {
      return ResolvedName(_right);
    }

    private static string ResolvedName(SqlExpression expr) {
      SqlColumn column = expr as SqlColumn;
      // A constant column has a name (its alias) but refers to no column, so it gives null.
      if (column == null || column is SqlConstantColumn) {
        return null;
      }
      // Unqualified: the table name is not included.
      return column.GetColumnName();
    }

    public bool IsLeftParameter() {
      return IsParameter(_left);
    }

    public bool IsRightParameter() {
      return IsParameter(_right);
    }

    private static bool IsParameter(SqlExpression expr) {
      SqlValueExpression value = expr as SqlValueExpression;
      return value != null && value.IsParameter();
    }
  }

  /// <summary>Two conditions joined by AND or OR.</summary>
  public class SqlCondition : SqlConditionNode {
    private SqlConditionNode _left;
    private SqlLogicalOperator _op;
    private SqlConditionNode _right;

    public SqlCondition(SqlConditionNode left, SqlLogicalOperator op, SqlConditionNode right) {
      _left = left;
      _op = op;
      _right = right;
    }

    public SqlConditionNode GetLeft() {
      return _left;
    }

    public SqlLogicalOperator GetLogicOp() {
      return _op;
    }

    internal override bool? Truth() {
      // A missing side counts as unknown.
      bool? left = _left == null ? null : _left.Truth();
      bool? right = _right == null ? null : _right.Truth();
      if (_op == SqlLogicalOperator.And) {
        // Three-valued logic: false AND unknown is false, and true OR unknown is true. So 1=1 OR
        // col=2 folds to true, while 1=1 AND col=2 stays unknown.
        if (left == false || right == false) {
          return false;
        }
        return left == true && right == true ? (bool?)true : null;
      }
      if (left == true || right == true) {
        return true;
      }
      return left == false && right == false ? (bool?)false : null;
    }

    public SqlConditionNode GetRight() {
      return _right;
    }
  }

  /// <summary>NOT condition.</summary>
  public class SqlConditionNot : SqlConditionNode {
    private SqlConditionNode _condition;

    public SqlConditionNot(SqlConditionNode condition) {
      _condition = condition;
    }

    public SqlConditionNode GetCondition() {
      return _condition;
    }

    internal override bool? Truth() {
      bool? inner = _condition == null ? null : _condition.Truth();
      // NOT of unknown stays unknown.
      return inner.HasValue ? !inner.Value : (bool?)null;
    }
  }
}
