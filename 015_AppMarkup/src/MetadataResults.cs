using System;
using System.Collections.Generic;
using EvdeFen.Sql;

namespace App.Markup {
  /// <summary>What the metadata layer can run of a query: every SELECT on a sys_* table, in full.</summary>
  internal sealed class MetadataQueryEvaluation : IQueryEvaluationResult {
    private readonly SQLQuery query;

    public MetadataQueryEvaluation(SQLQuery query) {
      this.query = query;
    }

    public SQLQuery GetExecutableQuery() { return query; }

    /// <summary>
    /// Full only when the SELECT's table name starts with "sys_" in any case: "SYS_Tables" gives
    /// Full, "mysys_t" gives None. A missing query, parser, select or table name gives None.
    /// </summary>
    public ResultInfo GetResultInfo() {
      SqlParser parser = query == null ? null : query.GetQuery();
      SqlQueryStatement select = parser == null ? null : parser.GetSelect();
      string table = select == null ? null : select.GetTableName();
      return table != null && table.StartsWith("sys_", StringComparison.OrdinalIgnoreCase) ? ResultInfo.Full : ResultInfo.None;
    }
  }
}

namespace App.Markup {
  /// <summary>The rows of a sys_* table.</summary>
  internal sealed partial class MetadataResultSet : IResultSet {
    private readonly ItemList<IRow> rows;
    private readonly SqlStatement statement;
    private readonly ExcelDataConnection connection;
    private ColumnInfo[] columns;
    /// <summary>
    /// -1 is before the first row; the first Next moves to 0.
    /// </summary>
    private int position = -1;
    /// <summary>
    /// -1 means no cap; otherwise Next stops after maxRows rows, so 2 allows positions 0 and 1.
    /// </summary>
    private int maxRows = -1;

    public MetadataResultSet(ItemList<IRow> rows, SqlStatement statement, ExcelDataConnection connection, object extra) {
      this.rows = rows;
      this.statement = statement;
      this.connection = connection;
    }

    public void SetMaxRows(int value) { maxRows = value; }

    /// <summary>All columns of the sys table; the SQL layer above picks the select list.</summary>
    private ColumnInfo[] Columns() {
      // Built once on first use; without a connection or a query statement the set has no columns.
      if (columns == null) {
        SqlQueryStatement select = statement as SqlQueryStatement;
        columns = connection != null && select != null ? new MetadataDataAccess(connection).GetColumns(null, null, select.GetTableName()) : new ColumnInfo[0];
      }
      return columns;
    }

    public void AddNextPageWatcher(INextPageWatcher watcher) { }
    /// <summary>
    /// From -1 nothing moves; from 0 it steps back to -1 and reports false.
    /// </summary>
    public bool Previous() { if (position < 0) return false; position--; return position >= 0; }
    public bool Next() { if (maxRows >= 0 && position + 1 >= maxRows) return false; position++; return position < rows.Count; }
    /// <summary>
    /// The position is set even when out of range, and the call then reports false.
    /// </summary>
    public bool Absolute(int row) { position = row; return row >= 0 && row < rows.Count; }
    /// <summary>
    /// Puts the cursor past the last row so later Next calls find none.
    /// </summary>
    public void Close() { position = rows.Count; }
    public ColumnInfo[] GetMetadata() { return Columns(); }
    /// <summary>
    /// Reads the cell by the column's name, matched ignoring case, from the current row; the
    /// position must be on a row.
    /// </summary>
    public object GetValue(int columnIndex) { return rows[position].GetValue(Columns()[columnIndex].GetColumnName()); }
    public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
    public int GetColumnCount() { return Columns().Length; }
    public int GetRowsAffected() { return -1; }
  }

  /// <summary>Resolves column aliases of a sys_* query; the sys tables need no rewriting.</summary>
  internal sealed partial class ColumnAliasVisitor : ISqlQueryVisitor {
    public ColumnAliasVisitor(ExcelDataConnection connection, ColumnAliasResolver resolver, string catalog, string schema, string table, TypeMap<string, ColumnSet> columns) { }
    public void Visit(SqlStatement statement) { }
    public void Visit(SqlColumn column) { }
  }
}
