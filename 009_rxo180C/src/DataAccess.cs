using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace rxo180C {
  /// <summary>Enhanced-query layer of the data-access chain; it hands every call on.</summary>
  internal class NOH : ProxyIDataAccess {
    public NOH(IDataAccess next) : base(next) { }
  }

  /// <summary>Rows with their columns, read forward.</summary>
  internal sealed class RowsResult : IResultSet {
    internal readonly ColumnInfo[] Columns;
    internal readonly List<object[]> Rows;
    private readonly int rowsAffected;
    private int position = -1;

    internal RowsResult(ColumnInfo[] columns, List<object[]> rows, int rowsAffected) {
      Columns = columns;
      Rows = rows;
      this.rowsAffected = rowsAffected;
    }

    public void AddNextPageWatcher(INextPageWatcher watcher) { }
    /// <summary>
    /// From row 0 this steps to -1 and returns false; before the first row it stays put.
    /// </summary>
    public bool Previous() { if (position < 0) return false; position--; return position >= 0; }
    public bool Next() { position++; return position < Rows.Count; }
    /// <summary>
    /// The position is set even when the row is out of range, so a failed Absolute leaves GetValue
    /// unusable until the next move.
    /// </summary>
    public bool Absolute(int row) { position = row; return row >= 0 && row < Rows.Count; }
    /// <summary>
    /// Moves past the last row, so a later Next returns false.
    /// </summary>
    public void Close() { position = Rows.Count; }
    public ColumnInfo[] GetMetadata() { return Columns; }
    /// <summary>
    /// Valid only after Next or Absolute returned true; any other position indexes outside Rows.
    /// </summary>
    public object GetValue(int columnIndex) { return Rows[position][columnIndex]; }
    public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
    public int GetColumnCount() { return Columns.Length; }
    public int GetRowsAffected() { return rowsAffected; }

    /// <summary>All rows of a result set, with its columns.</summary>
    internal static RowsResult Read(IResultSet result) {
      // A RowsResult is handed back as the same object, with its cursor where it was.
      RowsResult rows = result as RowsResult;
      if (rows != null) return rows;
      ColumnInfo[] columns = result.GetMetadata();
      List<object[]> list = new List<object[]>();
      while (result.Next()) {
        object[] row = new object[columns.Length];
        for (int i = 0; i < columns.Length; i++) row[i] = result.GetValue(i);
        list.Add(row);
      }
      // The source is closed only after every row is read, and its rows-affected count is taken
      // after the close.
      result.Close();
      return new RowsResult(columns, list, result.GetRowsAffected());
    }
  }

  /// <summary>
  /// Statement layer of the data-access chain: runs the Excel operation (EXECUTEOPERATION:
  /// QueryData, AppendRow, UpdateRow, DeleteRow; CREATE) for a sheet table and hands sys_* tables
  /// on to the metadata layer below.
  /// </summary>
  internal class MQ : ProxyIDataAccess {
    private ul connection;

    public MQ(IDataAccess next) : base(next) { }

    public override void SetConnection(IDataConnection value) {
      connection = (ul)value;
      // The metadata layer gets the connection directly; any other next layer gets it through the
      // proxy call.
      App.Markup.MetadataDataAccess metadata = _next as App.Markup.MetadataDataAccess;
      if (metadata != null) metadata.SetConnection(value); else if (_next != null) _next.SetConnection(value);
    }

    public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return connection.GetTables(catalogName, schemaName, tableName); }
    public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return connection.GetColumns(catalogName, schemaName, tableName); }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      SqlParser parser = query.GetQuery();
      SqlStatement statement = parser.GetStatement();
      string table = statement.GetTableName();
      // Any table whose name starts with sys_, in any case, bypasses the Excel operations; a
      // statement without a table goes on to the switch.
      if (table != null && table.StartsWith("sys_", StringComparison.OrdinalIgnoreCase)) {
        return _next.ExecuteQuery(query, parameters, maxRows);
      }
      switch (statement.GetStatementType()) {
        case StatementType.SELECT:
          return Query(table);
        case StatementType.INSERT:
          return Insert((SqlInsertStatement)statement, parser, parameters);
        case StatementType.UPDATE:
          return Update((SqlUpdateStatement)statement, parser, parameters);
        case StatementType.DELETE:
          return Delete((SqlDeleteStatement)statement, parser, parameters);
        case StatementType.CREATE:
          return Create((SqlCreateTableStatement)statement);
        default:
          throw new Ol("ExcelException", "The statement is not supported: " + parser.GetOriginal());
      }
    }

    /// <summary>All rows of a sheet table (RowId first), typed by the table's columns.</summary>
    internal RowsResult Query(string table) {
      ColumnInfo[] columns = connection.GetColumns(null, null, table);
      // A ] in the sheet name is doubled so the bracketed name parses, e.g. a]b becomes [a]]b].
      SqlParser all = SqlParser.Parse("SELECT * FROM [" + table.Replace("]", "]]") + "]");
      List<object[]> rows = new List<object[]>();
      string next = null;
      // One id for the whole read, shared by every page request.
      string queryId = Guid.NewGuid().ToString("N");
      do {
        NYt input = new NYt();
        input.fz("operation", "QueryData");
        input.fz("Table", table);
        if (next != null) input.fz("rows@next", next);
        // Cleared before each page, so the loop stops once a page returns no item with rows@next;
        // if several items carry it, the last one wins.
        next = null;
        foreach (NYt item in connection.Run(ul.Operation("MELMETRO.EXCELADOOPS.EXECUTEOPERATION"), input, all, queryId)) {
          if (item.et("rows@next") != null) next = item.et("rows@next");
          object[] row = new object[columns.Length];
          for (int i = 0; i < columns.Length; i++) {
            string internalName = columns[i].GetExtraInfo("internalcolumnname");
            // The internal column name is used as the item key when the column has one; otherwise
            // the display name is.
            row[i] = Rl.Convert(item.et(internalName ?? columns[i].GetColumnName()), columns[i].GetDataType());
          }
          // Only items that carry a row id become rows; other items can still supply the next-page
          // token.
          if (item.et("rowid") != null || item.et("RowId") != null) rows.Add(row);
        }
      } while (next != null);
      // -1 rows affected marks a query result.
      return new RowsResult(columns, rows, -1);
    }

    /// <summary>The RowId values of the rows the statement's WHERE clause selects.</summary>
    private List<int> MatchingRows(string table, SqlConditionNode criteria, QueryParameterCollection parameters) {
      RowsResult rows = Query(table);
      List<int> ids = new List<int>();
      int rowId = Evaluator.Index(rows.Columns, "RowId");
      foreach (object[] row in rows.Rows) {
        // No WHERE clause selects every row. The table must have a RowId column, or the index is
        // -1.
        if (criteria == null || Evaluator.Matches(criteria, rows.Columns, row, parameters)) ids.Add(Convert.ToInt32(row[rowId], CultureInfo.InvariantCulture));
      }
      return ids;
    }

    /// <summary>Puts a column's value under its internal column name.</summary>
    private void SetValue(NYt input, ColumnInfo[] columns, string name, object value) {
      int index = Evaluator.Index(columns, name);
      // An unknown column throws before the operation is run, so nothing of that row is written.
      if (index < 0) throw CWV.E("ExcelException", "The \"{0}\" columnName is invalid.", name);
      string key = columns[index].GetExtraInfo("internalcolumnname") ?? name;
      input.fz(key, Evaluator.Text(value));
    }

    private IResultSet Insert(SqlInsertStatement statement, SqlParser parser, QueryParameterCollection parameters) {
      string table = statement.GetTableName();
      ColumnInfo[] columns = connection.GetColumns(null, null, table);
      SqlCollection<SqlColumn> names = statement.GetColumns();
      int count = 0;
      List<SqlCollection<SqlExpression>> valueRows = new List<SqlCollection<SqlExpression>>();
      foreach (SqlCollection<SqlExpression> values in statement.GetValueRows()) valueRows.Add(values);
      // A statement without VALUES rows becomes one row built from each column's own value
      // expression.
      if (valueRows.Count == 0) {
        SqlCollection<SqlExpression> single = new SqlCollection<SqlExpression>();
        foreach (SqlColumn column in names) single.Add(column.GetValueExpr());
        valueRows.Add(single);
      }
      // The RowId of each appended row, for sys_identity.
      App.Markup.ItemList<App.Markup.IRow> inserted = new App.Markup.ItemList<App.Markup.IRow>();
      foreach (SqlCollection<SqlExpression> values in valueRows) {
        NYt input = new NYt();
        input.fz("operation", "AppendRow");
        input.fz("Table", table);
        // The i-th value goes to the i-th named column; values are sent as invariant text.
        for (int i = 0; i < names.Size(); i++) SetValue(input, columns, names.Get(i).GetColumnName(), Evaluator.Value(values.Get(i), null, null, parameters));
        foreach (NYt appended in connection.Run(ul.Operation("MELMETRO.EXCELADOOPS.EXECUTEOPERATION"), input, parser)) {
          App.Markup.IRow row = App.Markup.RowFactory.Create();
          row.SetValue("RowId", appended.et("rowid"));
          row.SetValue("Success", "true");
          inserted.Add(row);
        }
        // Set after each row, so a failure part way still marks the rows already appended. Once
        // Changed is set, reads of this connection go through FormulaOperationProvider when the
        // handle property is present (CuR.Selector.L).
        connection.Changed = true;
        count++;
      }
      // Replaced on every INSERT, holding only this statement's appended rows.
      connection.LastInsert = new App.Markup.LastOperationStatus(parser, inserted);
      return new RowsResult(new ColumnInfo[0], new List<object[]>(), count);
    }

    private IResultSet Update(SqlUpdateStatement statement, SqlParser parser, QueryParameterCollection parameters) {
      string table = statement.GetTableName();
      ColumnInfo[] columns = connection.GetColumns(null, null, table);
      // All matches are found before the first update, so an update cannot change which rows are
      // updated.
      List<int> ids = MatchingRows(table, statement.GetCriteria(), parameters);
      foreach (int id in ids) {
        NYt input = new NYt();
        input.fz("operation", "UpdateRow");
        input.fz("Table", table);
        // Invariant culture keeps the id free of group separators, e.g. 1234 is sent as "1234".
        input.fz("RowId", id.ToString(CultureInfo.InvariantCulture));
        foreach (SqlColumn column in statement.GetColumns()) SetValue(input, columns, column.GetColumnName(), Evaluator.Value(column.GetValueExpr(), null, null, parameters));
        connection.Run(ul.Operation("MELMETRO.EXCELADOOPS.EXECUTEOPERATION"), input, parser);
        connection.Changed = true;
      }
      return new RowsResult(new ColumnInfo[0], new List<object[]>(), ids.Count);
    }

    private IResultSet Delete(SqlDeleteStatement statement, SqlParser parser, QueryParameterCollection parameters) {
      string table = statement.GetTableName();
      List<int> ids = MatchingRows(table, statement.GetCriteria(), parameters);
      // The rows below a deleted row move up, so the rows are deleted from the bottom.
      ids.Sort();
      // E.g. matched ids 3, 7, 5 are deleted in the order 7, 5, 3.
      ids.Reverse();
      foreach (int id in ids) {
        NYt input = new NYt();
        input.fz("operation", "DeleteRow");
        input.fz("Table", table);
        input.fz("RowId", id.ToString(CultureInfo.InvariantCulture));
        connection.Run(ul.Operation("MELMETRO.EXCELADOOPS.EXECUTEOPERATION"), input, parser);
        connection.Changed = true;
      }
      return new RowsResult(new ColumnInfo[0], new List<object[]>(), ids.Count);
    }

    /// <summary>CREATE TABLE makes the workbook (EXCELADOOPS.CREATE) with the table as its sheet and the columns as its header row.</summary>
    private IResultSet Create(SqlCreateTableStatement statement) {
      List<string> names = new List<string>();
      foreach (SqlColumnDefinition definition in statement.GetColumnDefinitions()) names.Add(definition.ColumnName);
      NYt input = new NYt();
      input.fz("file", connection.GetConnectionProperty("ExcelFile"));
      input.fz("sheet", statement.GetTableName());
      input.fz("columnnames", string.Join(",", names.ToArray()));
      connection.Run(ul.Operation("MELMETRO.EXCELADOOPS.CREATE"), input, null);
      connection.Forget();
      return new RowsResult(new ColumnInfo[0], new List<object[]>(), 0);
    }
  }

  /// <summary>
  /// Connection layer of the data-access chain: evaluates a SELECT over the rows of the layer
  /// below (WHERE, ORDER BY, OFFSET/LIMIT and the select list); other statements pass through.
  /// GROUP BY, HAVING, DISTINCT and sub-queries are refused (sys_sqlinfo reports them unsupported).
  /// </summary>
  internal class VS : ProxyIDataAccess {
    public VS(IDataAccess next) : base(next) { }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      SqlParser parser = query.GetQuery();
      SqlSelectStatement select = parser.GetStatement() as SqlSelectStatement;
      // Refused before the inner query runs, so nothing is read for an unsupported SELECT.
      if (select != null && ((select.GetGroupBy() != null && select.GetGroupBy().Size() > 0) || select.GetHavingClause() != null || select.IsDistinct()))
        throw new Ol("ExcelException", "GROUP BY, HAVING and DISTINCT are not supported: " + parser.GetOriginal());
      IResultSet inner = _next.ExecuteQuery(query, parameters, maxRows);
      // Anything other than a SELECT is returned from the layer below untouched.
      if (select == null) return inner;
      RowsResult rows = RowsResult.Read(inner);
      List<object[]> kept = new List<object[]>();
      foreach (object[] row in rows.Rows) {
        // WHERE is applied here to the rows the layer below returned; MQ.Query returns the whole
        // sheet.
        if (select.GetCriteria() == null || Evaluator.Matches(select.GetCriteria(), rows.Columns, row, parameters)) kept.Add(row);
      }
      SqlCollection<SqlOrderSpec> order = select.GetOrderBy();
      if (order != null && order.Size() > 0) {
        Comparison<object[]> compare = (a, b) => {
          foreach (SqlOrderSpec spec in order) {
            int c = Evaluator.Compare(Evaluator.Value(spec.GetExpr(), rows.Columns, a, parameters), Evaluator.Value(spec.GetExpr(), rows.Columns, b, parameters));
            if (c != 0) return spec.GetOrder() == SortOrder.Desc ? -c : c;
          }
          return 0;
        };
        // List.Sort is not stable, so the original position breaks ties and rows equal on every
        // key keep their read order.
        kept = StableSort(kept, compare);
      }
      // Steps run in order: WHERE, ORDER BY, OFFSET, LIMIT, then the select list. A negative
      // offset counts as 0.
      int offset = select.GetOffset() > 0 ? select.GetOffset() : 0;
      int limit = select.GetLimit();
      // An offset past the end gives no rows. E.g. 10 rows, offset 8, limit 5 gives rows 8 and 9.
      if (offset > 0) kept = kept.GetRange(Math.Min(offset, kept.Count), Math.Max(0, kept.Count - offset));
      // A negative limit means no limit.
      if (limit >= 0 && kept.Count > limit) kept = kept.GetRange(0, limit);
      return Project(select, rows.Columns, kept, parameters);
    }

    private static List<object[]> StableSort(List<object[]> rows, Comparison<object[]> compare) {
      List<KeyValuePair<int, object[]>> indexed = new List<KeyValuePair<int, object[]>>();
      for (int i = 0; i < rows.Count; i++) indexed.Add(new KeyValuePair<int, object[]>(i, rows[i]));
      indexed.Sort((x, y) => { int c = compare(x.Value, y.Value); return c != 0 ? c : x.Key.CompareTo(y.Key); });
      return indexed.ConvertAll(p => p.Value);
    }

    /// <summary>The select list over the kept rows: * gives every column; COUNT(*) gives the row count.</summary>
    private static IResultSet Project(SqlSelectStatement select, ColumnInfo[] columns, List<object[]> rows, QueryParameterCollection parameters) {
      SqlCollection<SqlColumn> list = select.GetColumns();
      // An empty select list gives every column.
      if (list == null || list.Size() == 0) return new RowsResult(columns, rows, -1);
      List<ColumnInfo> outColumns = new List<ColumnInfo>();
      List<Func<object[], object>> getters = new List<Func<object[], object>>();
      bool aggregate = false;
      foreach (SqlColumn column in list) {
        if (column is SqlWildcardColumn) {
          // The loop index is copied so each getter keeps its own column.
          for (int i = 0; i < columns.Length; i++) { int index = i; outColumns.Add(columns[i]); getters.Add(r => r[index]); }
          continue;
        }
        SqlFormulaColumn formula = column as SqlFormulaColumn;
        // Any formula named COUNT counts the kept rows, whatever its argument.
        if (formula != null && string.Equals(formula.GetColumnName(), "COUNT", StringComparison.OrdinalIgnoreCase)) {
          aggregate = true;
          // Named by its alias, else COUNT; typed Int32 with size 10.
          outColumns.Add(new ColumnInfo(column.HasAlias() ? column.GetAlias() : "COUNT", (int)System.Data.DbType.Int32, 10));
          getters.Add(null);
          continue;
        }
        int position = Evaluator.Index(columns, column.GetColumnName());
        if (position < 0) throw CWV.E("ExcelException", "The \"{0}\" columnName is invalid.", column.GetColumnName());
        ColumnInfo source = columns[position];
        // An alias that differs from the column name only in case keeps the source column.
        outColumns.Add(column.HasAlias() && !string.Equals(column.GetAlias(), source.GetColumnName(), StringComparison.OrdinalIgnoreCase)
          ? new ColumnInfo(column.GetAlias(), source.GetDataType(), source.GetColumnSize()) : source);
        getters.Add(r => r[position]);
      }
      List<object[]> result = new List<object[]>();
      if (aggregate) {
        object[] row = new object[outColumns.Count];
        // With COUNT there is exactly one row: COUNT columns hold the kept row count and other
        // columns the first kept row's value, or null when none is kept. E.g. no kept rows gives
        // COUNT 0 and nulls elsewhere.
        for (int i = 0; i < row.Length; i++) row[i] = getters[i] == null ? (object)rows.Count : (rows.Count > 0 ? getters[i](rows[0]) : null);
        result.Add(row);
      } else {
        foreach (object[] r in rows) {
          object[] row = new object[outColumns.Count];
          for (int i = 0; i < row.Length; i++) row[i] = getters[i](r);
          result.Add(row);
        }
      }
      return new RowsResult(outColumns.ToArray(), result, -1);
    }
  }

  /// <summary>Evaluates WHERE conditions and values of a statement against one row.</summary>
  internal static class Evaluator {
    internal static int Index(ColumnInfo[] columns, string name) {
      // Case-insensitive; the first matching column wins, -1 when none matches.
      return Array.FindIndex(columns, c => string.Equals(c.GetColumnName(), name, StringComparison.OrdinalIgnoreCase));
    }

    internal static bool Matches(SqlConditionNode node, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters) {
      SqlCondition condition = node as SqlCondition;
      if (condition != null) {
        bool left = Matches(condition.GetLeft(), columns, row, parameters);
        // Short-circuits, so the right side is not evaluated, and cannot throw, when the left side
        // decides.
        if (condition.GetLogicOp() == SqlLogicalOperator.And) return left && Matches(condition.GetRight(), columns, row, parameters);
        return left || Matches(condition.GetRight(), columns, row, parameters);
      }
      SqlConditionNot not = node as SqlConditionNot;
      if (not != null) return !Matches(not.GetCondition(), columns, row, parameters);
      SqlCriteria criteria = node as SqlCriteria;
      if (criteria == null) throw new Ol("ExcelException", "The condition is not supported: " + node);
      object value = Value(criteria.GetLeft(), columns, row, parameters);
      switch (criteria.GetOperator()) {
        // IS and IS NOT test only the left value for null; the right side is ignored.
        case ComparisonType.IS: return value == null;
        case ComparisonType.IS_NOT: return value != null;
        case ComparisonType.IN:
        case ComparisonType.NOT_IN: {
          bool found = false;
          if (criteria.GetRight() is SqlSubQueryExpression) throw new Ol("ExcelException", "Sub-queries are not supported.");
          SqlExpressionList list = criteria.GetRight() as SqlExpressionList;
          // Compare treats two nulls as equal, so NULL IN (NULL) is true. A right side that is not
          // a list finds nothing.
          if (list != null) foreach (SqlExpression item in list.GetExprList()) if (Compare(value, Value(item, columns, row, parameters)) == 0) found = true;
          return criteria.GetOperator() == ComparisonType.IN ? found : !found;
        }
        case ComparisonType.BETWEEN:
        case ComparisonType.NOT_BETWEEN: {
          SqlExpression[] bounds = ((SqlExpressionList)criteria.GetRight()).GetExprList();
          // Both bounds are inclusive.
          bool inside = Compare(value, Value(bounds[0], columns, row, parameters)) >= 0 && Compare(value, Value(bounds[1], columns, row, parameters)) <= 0;
          return criteria.GetOperator() == ComparisonType.BETWEEN ? inside : !inside;
        }
      }
      object right = Value(criteria.GetRight(), columns, row, parameters);
      // A null on either side makes every remaining operator false, NOT_EQUAL and NOT LIKE
      // included.
      if (value == null || right == null) return false;
      switch (criteria.GetOperator()) {
        case ComparisonType.EQUAL: return Compare(value, right) == 0;
        case ComparisonType.NOT_EQUAL: return Compare(value, right) != 0;
        case ComparisonType.GREATER_THAN: return Compare(value, right) > 0;
        case ComparisonType.GREATER_THAN_OR_EQUAL: return Compare(value, right) >= 0;
        case ComparisonType.LESS_THAN: return Compare(value, right) < 0;
        case ComparisonType.LESS_THAN_OR_EQUAL: return Compare(value, right) <= 0;
        case ComparisonType.LIKE:
        case ComparisonType.NOT_LIKE: {
          // Escaped first, then % and _ become wildcards, e.g. a%_ becomes ^a.*.$. Singleline lets
          // % match across newlines.
          string pattern = "^" + Regex.Escape(Text(right)).Replace("%", ".*").Replace("_", ".") + "$";
          bool like = Regex.IsMatch(Text(value), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
          return criteria.GetOperator() == ComparisonType.LIKE ? like : !like;
        }
        default: throw new Ol("ExcelException", "The operator is not supported: " + criteria.GetOperatorAsString());
      }
    }

    /// <summary>The value of an expression: a column of the row, a parameter or a literal.</summary>
    internal static object Value(SqlExpression expression, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters) {
      SqlValueExpression literal = expression as SqlValueExpression;
      if (literal != null) {
        if (literal.IsParameter()) {
          // A leading @, : or ? is stripped, so @id, :id and ?id all match a parameter named id or
          // @id.
          string name = (literal.GetParameterName() ?? "").TrimStart('@', ':', '?');
          if (parameters != null) foreach (QueryParameter p in parameters) if (string.Equals((p.GetName() ?? "").TrimStart('@'), name, StringComparison.OrdinalIgnoreCase)) return Unwrap(p.GetOriginalValue());
          // A parameter that is not given throws rather than reading as null.
          throw new Ol("ExcelException", "The parameter [" + literal.GetParameterName() + "] was not given.");
        }
        if (literal.GetValueType() == SqlValueType.NULL) return null;
        object value = literal.Evaluate().GetOriginalValue();
        if (literal.GetValueType() == SqlValueType.NUMBER) {
          double number;
          // A NUMBER literal is parsed in invariant culture, e.g. "1.5" gives 1.5; text that does
          // not parse is kept as it is.
          if (value is string && double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
        }
        return value;
      }
      SqlColumn column = expression as SqlColumn;
      if (column != null && columns != null) {
        int index = Index(columns, column.GetColumnName());
        if (index < 0) throw CWV.E("ExcelException", "The \"{0}\" columnName is invalid.", column.GetColumnName());
        return row[index];
      }
      // Any other expression is evaluated without the row.
      return expression == null ? null : expression.Evaluate().GetOriginalValue();
    }

    private static object Unwrap(object value) {
      Oz wrapped = value as Oz;
      return wrapped != null ? wrapped.Value : value;
    }

    internal static int Compare(object a, object b) {
      // Null orders before every value; two nulls are equal.
      if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
      double x, y;
      // Numbers compare by value, so "10" is greater than "9", where as text it would be smaller.
      if (Number(a, out x) && Number(b, out y)) return x.CompareTo(y);
      if (a is DateTime || b is DateTime) {
        DateTime d1, d2;
        if (Date(a, out d1) && Date(b, out d2)) return d1.CompareTo(d2);
      }
      // Otherwise ordinal text comparison, which is case-sensitive.
      return string.Compare(Text(a), Text(b), StringComparison.Ordinal);
    }

    private static bool Number(object value, out double number) {
      if (value is string || value is DateTime || value is bool) return double.TryParse(value as string, NumberStyles.Float, CultureInfo.InvariantCulture, out number) && !(value is DateTime);
      try { number = Convert.ToDouble(value, CultureInfo.InvariantCulture); return true; } catch (Exception) { number = 0; return false; }
    }

    private static bool Date(object value, out DateTime date) {
      if (value is DateTime) { date = (DateTime)value; return true; }
      // A value that is not a DateTime is parsed from its text in invariant culture.
      return DateTime.TryParse(Text(value), CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
    }

    /// <summary>A value as the text the Excel operations take.</summary>
    internal static string Text(object value) {
      if (value == null) return null;
      // One fixed invariant format, without fractional seconds.
      if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
      // Booleans are sent in lower case.
      if (value is bool) return (bool)value ? "true" : "false";
      return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
  }
}
