using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// Reads what a query asks of the Graph API: its filters as "column[op]" keys, the fields of
  /// the selected columns, sort and breakdowns.
  /// </summary>
  internal class FacebookQueryBuilder {
    private bool supportEnhancedSql = true;
    private KeyValueStore<string, ValueList<string>> values = new KeyValueStore<string, ValueList<string>>();

    public void SetSupportEnhancedSql(bool support) { supportEnhancedSql = support; }

    /// <summary>Whether the filters of the query go to the API.</summary>
    public bool CanPushDownFilters() { return true; }

    /// <summary>The values compared to a column with = or IN.</summary>
    public ValueList<string> GetValuesFor(string column) {
      ValueList<string> list = new ValueList<string>();
      if (values.ContainsKey(column)) {
        list.AddRange(values.d(column));
      }
      return list;
    }

    /// <summary>
    /// Only AND nodes are descended. A condition joined by any other operator, and every criterion
    /// under it, adds nothing, so such criteria are neither sent as filters nor listed by
    /// GetValuesFor.
    /// </summary>
    private static List<SqlCriteria> AndedCriteria(SqlConditionNode node, List<SqlCriteria> list) {
      SqlCondition condition = node as SqlCondition;
      if (condition != null) {
        if (condition.GetLogicOp() == SqlLogicalOperator.And) {
          AndedCriteria(condition.GetLeft(), list);
          AndedCriteria(condition.GetRight(), list);
        }
      } else if (node is SqlCriteria) {
        list.Add((SqlCriteria)node);
      }
      return list;
    }

    private static string ValueOf(SqlExpression expression) {
      return expression == null ? null : expression.Evaluate().GetValueAsString(null);
    }

    public KeyValueStore<string, string> BuildFilterMap(SqlStatement statement, QueryParameterCollection parameters, ColumnSet columns, bool all) {
      KeyValueStore<string, string> map = new KeyValueStore<string, string>();
      // This is cleared on every build, even when it returns early, so GetValuesFor only reflects
      // the last statement given.
      values.Clear();
      if (statement == null || statement.GetCriteria() == null) {
        return map;
      }
      foreach (SqlCriteria criteria in AndedCriteria(statement.GetCriteria(), new List<SqlCriteria>())) {
        string column = criteria.GetResolvedLeftName();
        if (column == null) {
          continue;
        }
        // Keys are lowercased, so "Name = 'x'" and "name = 'x'" produce the same key in the map.
        column = column.ToLowerInvariant();
        // Values collect across all criteria on a column. For a = 'x' AND a IN ('y','z'),
        // GetValuesFor("a") gives x,y,z and "a[in]" is "x,y,z".
        ValueList<string> found = values.d(column) ?? new ValueList<string>();
        if (criteria.GetOperator() == ComparisonType.IN && criteria.GetRight() is SqlExpressionList) {
          foreach (SqlExpression item in ((SqlExpressionList)criteria.GetRight()).GetExprList()) {
            found.Add(ValueOf(item));
          }
          // P overwrites, so a later criterion with the same column and operator replaces the
          // earlier entry in the map.
          map.P(column + "[in]", string.Join(",", found.ToArray()));
        } else {
          string value = ValueOf(criteria.GetRight());
          // The key is the column plus the lowercased operator text. BuildFieldsParameter looks
          // for the "[=]" form of it.
          map.P(column + "[" + criteria.GetOperatorAsString().ToLowerInvariant() + "]", value);
          if (criteria.GetOperator() == ComparisonType.EQUAL) {
            found.Add(value);
          }
        }
        if (found.Count > 0) {
          values.P(column, found);
        }
      }
      return map;
    }

    private static string FieldOf(ColumnSet columns, int index) {
      string field = columns.yh(index, "other:fieldname");
      // Without other:fieldname the internal column name is used. FromName therefore reads "from",
      // and Likes reads "fan_count".
      return StringUtil.wb(field) ? columns.yh(index, "other:internalcolumnname") : field;
    }

    /// <summary>The Graph fields of the selected columns (all columns for SELECT *), comma-separated.</summary>
    public string BuildFieldsParameter(SqlStatement statement, ColumnSet columns, KeyValueStore<string, string> criteria, EntityRecord inputs) {
      List<string> selected = new List<string>();
      // A statement that is not a query counts as SELECT *, so every mapped field is requested.
      bool all = statement is SqlQueryStatement ? ((SqlQueryStatement)statement).IsAsteriskQuery() : true;
      if (!all) {
        foreach (SqlColumn column in statement.GetColumns()) {
          selected.Add(column.GetColumnName());
        }
      }
      List<string> fields = new List<string>();
      for (int i = 0; i < columns.s(); i++) {
        string field = FieldOf(columns, i);
        // A field shared by two columns is added only once. A column with no field is never
        // requested.
        if (StringUtil.wb(field) || field.IndexOf("col.") > -1 || fields.Contains(field)) {
          continue;
        }
        // Columns filtered with = and the Id column are always fetched, even when not selected, so
        // their values are present in the rows.
        if (all || selected.Exists(name => StringUtil.id(name, columns.G(i))) || criteria.ContainsKey(columns.G(i).ToLowerInvariant() + "[=]") || StringUtil.id(columns.G(i), "Id")) {
          fields.Add(field);
        }
      }
      return string.Join(",", fields.ToArray());
    }

    /// <summary>The selected columns that are breakdowns (other:breakdown = breakdowns or action_breakdowns).</summary>
    public KeyValueStore<string, ValueList<string>> GetBreakdownColumns(SqlStatement statement, ColumnSet columns) {
      KeyValueStore<string, ValueList<string>> result = new KeyValueStore<string, ValueList<string>>();
      result.P("breakdowns", new ValueList<string>());
      result.P("action_breakdowns", new ValueList<string>());
      foreach (SqlColumn column in statement.GetColumns()) {
        for (int i = 0; i < columns.s(); i++) {
          string kind = columns.yh(i, "other:breakdown");
          // Only "breakdowns" and "action_breakdowns" are accepted; any other other:breakdown
          // value is ignored. A column selected twice is added twice.
          if (!StringUtil.wb(kind) && StringUtil.id(column.GetColumnName(), columns.G(i)) && result.ContainsKey(kind)) {
            result.d(kind).Add(columns.yh(i, "other:internalcolumnname"));
          }
        }
      }
      return result;
    }

    /// <summary>"&amp;sort=field_ascending|descending" for each ORDER BY column.</summary>
    public string BuildSortParameter(SqlStatement statement, ColumnSet columns) {
      SqlQueryStatement query = statement as SqlQueryStatement;
      List<string> sort = new List<string>();
      if (query != null && query.GetOrderBy() != null) {
        foreach (SqlOrderSpec order in query.GetOrderBy()) {
          for (int i = 0; i < columns.s(); i++) {
            if (StringUtil.id(order.GetResolvedColumnName(), columns.G(i)) && !StringUtil.wb(FieldOf(columns, i))) {
              sort.Add(FieldOf(columns, i) + (order.GetOrder() == SortOrder.Desc ? "_descending" : "_ascending"));
            }
          }
        }
      }
      // The joined list is encoded as a whole, so its commas become %2C.
      return sort.Count == 0 ? "" : "&sort=" + StringUtil.wc(string.Join(",", sort.ToArray()));
    }

    /// <summary>"&amp;filtering=[...]" for the criteria on columns marked other:filterable.</summary>
    public string BuildFiltersJson(SqlStatement statement, QueryParameterCollection parameters, ColumnSet columns) {
      List<string> filters = new List<string>();
      if (statement.GetCriteria() != null) {
        foreach (SqlCriteria criteria in AndedCriteria(statement.GetCriteria(), new List<SqlCriteria>())) {
          for (int i = 0; i < columns.s(); i++) {
            if (StringUtil.s(columns.yh(i, "other:filterable"), false) && StringUtil.id(criteria.GetResolvedLeftName(), columns.G(i))) {
              // Any operator other than =, > and < is sent as CONTAIN.
              string op = criteria.GetOperator() == ComparisonType.EQUAL ? "EQUAL" : criteria.GetOperator() == ComparisonType.GREATER_THAN ? "GREATER_THAN" : criteria.GetOperator() == ComparisonType.LESS_THAN ? "LESS_THAN" : "CONTAIN";
              filters.Add("{'field':'" + FieldOf(columns, i) + "','operator':'" + op + "','value':'" + ValueOf(criteria.GetRight()) + "'}");
            }
          }
        }
      }
      return filters.Count == 0 ? "" : "&filtering=" + StringUtil.wc("[" + string.Join(",", filters.ToArray()) + "]");
    }
  }

  /// <summary>Tells how much of a query the Graph API answers: single-table queries fully.</summary>
  internal class FacebookQueryEvaluator : IQueryEvaluation {
    private IDataConnection connection;

    public IQueryEvaluationResult CanExecute(SQLQuery query) {
      SqlStatement statement = query.GetQuery().GetStatement();
      // A statement that cannot be parsed (null) is also reported as fully answered. Only joins
      // are refused.
      ResultInfo info = statement == null || !statement.IsJoinQuery() ? ResultInfo.Full : ResultInfo.None;
      return new EvaluationResult(query, info);
    }

    public IDataConnection GetConnection() { return connection; }

    public void SetConnection(IDataConnection connection) { this.connection = connection; }

    private class EvaluationResult : IQueryEvaluationResult {
      private SQLQuery query;
      private ResultInfo info;

      public EvaluationResult(SQLQuery query, ResultInfo info) {
        this.query = query;
        this.info = info;
      }

      public SQLQuery GetExecutableQuery() { return query; }
      public ResultInfo GetResultInfo() { return info; }
    }
  }

  /// <summary>Base of the rewriters that turn one query into several (DbOptions.QuerySlicer).</summary>
  internal abstract class QueryRewriterBase {
  }
}
