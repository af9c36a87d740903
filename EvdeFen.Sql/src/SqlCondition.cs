using System;

namespace EvdeFen.Sql {

  /// <summary>Base of WHERE/ON/HAVING conditions: SqlCriteria, SqlCondition and SqlConditionNot.</summary>
  public abstract class SqlConditionNode : SqlExpression {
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

    public ComparisonType GetOperator() {
      return _operator;
    }

    public string GetOperatorAsString() {
      switch (_operator) {
        case ComparisonType.EQUAL: return "=";
        case ComparisonType.NOT_EQUAL: return "<>";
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
      if (column == null || column is SqlConstantColumn) {
        return null;
      }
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
  }
}
