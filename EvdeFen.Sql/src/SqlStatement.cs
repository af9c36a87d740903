using System;
using System.Collections.Generic;

namespace EvdeFen.Sql {

  /// <summary>Base of all parsed statements: the table, columns and criteria they share.</summary>
  public abstract class SqlStatement : ICloneable {
    /// <summary>
    /// Null when the statement was built with the parameterless constructor of a subclass, which
    /// passes no dialect.
    /// </summary>
    protected Dialect _dialect;
    protected SqlTable _table;
    protected SqlCollection<SqlColumn> _columns = new SqlCollection<SqlColumn>();
    protected SqlConditionNode _criteria;
    protected SqlCollection<SqlTable> _withClause;

    protected SqlStatement(Dialect dialect) {
      _dialect = dialect;
    }

    public Dialect GetDialect() {
      return _dialect;
    }

    internal void SetDialect(Dialect dialect) {
      _dialect = dialect;
    }

    public virtual StatementType GetStatementType() {
      return StatementType.UNKNOWN;
    }

    /// <summary>
    /// Visits the statement itself first, then each select-list column in order. Criteria, tables
    /// and joins are not passed to the visitor here.
    /// </summary>
    public virtual void Accept(ISqlQueryVisitor visitor) {
      visitor.Visit(this);
      if (_columns != null) {
        foreach (SqlColumn column in _columns) {
          visitor.Visit(column);
        }
      }
    }

    public virtual object Clone() {
      // MemberwiseClone already copies every field, including subclass ones. Copy then replaces
      // the collection fields, so the clone does not hold the original's collection objects.
      SqlStatement copy = (SqlStatement)MemberwiseClone();
      copy.Copy(this);
      return copy;
    }

    /// <summary>Copies the shared state of <paramref name="obj"/> into this statement.</summary>
    protected virtual void Copy(SqlStatement obj) {
      _dialect = obj._dialect;
      _table = obj._table;
      _columns = obj._columns == null ? null : new SqlCollection<SqlColumn>(obj._columns);
      _criteria = obj._criteria;
      _withClause = obj._withClause == null ? null : new SqlCollection<SqlTable>(obj._withClause);
    }

    public SqlTable GetTable() {
      return _table;
    }

    public void SetTable(SqlTable table) {
      _table = table;
    }

    public string GetTableName() {
      return _table == null ? null : _table.GetName();
    }

    public SqlCollection<SqlColumn> GetColumns() {
      return _columns;
    }

    public void SetColumns(SqlCollection<SqlColumn> columns) {
      _columns = columns;
    }

    /// <summary>The names of the columns (alias where given).</summary>
    public SqlCollection<string> GetColumnNames() {
      SqlCollection<string> names = new SqlCollection<string>();
      if (_columns != null) {
        foreach (SqlColumn column in _columns) {
          // An aliased column reports its alias, so "SELECT a AS x" yields "x", not "a".
          names.Add(column.HasAlias() ? column.GetAlias() : column.GetColumnName());
        }
      }
      return names;
    }

    public SqlConditionNode GetCriteria() {
      return _criteria;
    }

    public void SetCriteria(SqlConditionNode criteria) {
      _criteria = criteria;
    }

    /// <summary>The common table expressions of a WITH clause, or null.</summary>
    public SqlCollection<SqlTable> GetWithClause() {
      return _withClause;
    }

    internal void SetWithClause(SqlCollection<SqlTable> withClause) {
      _withClause = withClause;
    }

    public virtual bool IsJoinQuery() {
      return false;
    }

    /// <summary>Every table the statement reads: its table, the joined tables and nested ones.</summary>
    internal virtual IEnumerable<SqlTable> GetAllTables() {
      List<SqlTable> tables = new List<SqlTable>();
      // Only the main table and whatever hangs off its join chain are walked. SqlSelectStatement
      // overrides this to start from every FROM table.
      AddTables(_table, tables);
      return tables;
    }

    /// <summary>
    /// Order is depth-first: the table, then everything under its nested join, then the table it
    /// joins to. The loop follows the join chain until it ends, so the chain must not lead back to
    /// an earlier table.
    /// </summary>
    internal static void AddTables(SqlTable table, List<SqlTable> tables) {
      while (table != null) {
        tables.Add(table);
        if (table.GetNestedJoin() != null) {
          AddTables(table.GetNestedJoin(), tables);
        }
        SqlJoin join = table.GetJoin();
        table = join == null ? null : join.GetTable();
      }
    }

    /// <summary>The table a name (alias, name or WITH name) refers to, or null.</summary>
    public SqlTable GetResolvedTable(string name) {
      // A null name means the statement's own table.
      if (name == null) {
        return _table;
      }
      // All aliases are tried before any real name, so an alias that happens to equal another
      // table's name wins. The first match in walk order wins on duplicates.
      foreach (SqlTable table in GetAllTables()) {
        if (NamesEqual(table.GetAlias(), name)) {
          return table;
        }
      }
      foreach (SqlTable table in GetAllTables()) {
        if (NamesEqual(table.GetName(), name)) {
          return table;
        }
      }
      // WITH names are tried last, so a real table or alias of the same name hides a common table
      // expression.
      if (_withClause != null) {
        foreach (SqlTable table in _withClause) {
          if (NamesEqual(table.GetName(), name)) {
            return table;
          }
        }
      }
      return null;
    }

    /// <summary>The real table name behind a name or alias; the name itself when it is not resolved.</summary>
    public string GetResolvedTableName(string name) {
      SqlTable table = GetResolvedTable(name);
      // A table found without a name falls back to the name passed in, the same as an unresolved
      // one.
      if (table == null || table.GetName() == null) {
        return name;
      }
      return table.GetName();
    }

    /// <summary>
    /// The column of the statement's column list that the name refers to (by alias, then by name),
    /// within the given table when one is named; null when none does.
    /// </summary>
    public SqlColumn GetResolvedColumn(string table, string name) {
      if (_columns == null || name == null) {
        return null;
      }
      // Alias pass first: "SELECT b AS a, a FROM t" resolves "a" to the column aliased a, not the
      // column named a.
      foreach (SqlColumn column in _columns) {
        if (column.HasAlias() && NamesEqual(column.GetAlias(), name) && TableMatches(column, table)) {
          return column;
        }
      }
      foreach (SqlColumn column in _columns) {
        // Formula columns can only be found by alias, never by the name they report.
        if (!(column is SqlFormulaColumn) && NamesEqual(column.GetColumnName(), name) && TableMatches(column, table)) {
          return column;
        }
      }
      return null;
    }

    private bool TableMatches(SqlColumn column, string table) {
      // No table asked for, or a column with no table, matches any table.
      if (table == null || column.GetTable() == null) {
        return true;
      }
      SqlTable columnTable = column.GetTable();
      // The last test compares both sides after resolution. A column whose table reference name is
      // an alias and a request naming the real table match when both resolve to the same table
      // name.
      return NamesEqual(columnTable.GetAlias(), table) || NamesEqual(columnTable.GetName(), table)
        || NamesEqual(GetResolvedTableName(columnTable.GetReferenceName()), GetResolvedTableName(table));
    }

    internal static bool NamesEqual(string a, string b) {
      // Ordinal, case-insensitive: "Orders" equals "ORDERS". Null never equals anything, not even
      // another null.
      return a != null && b != null && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString() {
      return SqlBuilder.CreateBuilder().Build(this);
    }
  }

  /// <summary>Statements that read rows: SELECT (and the queries inside CACHE, GETDELETED, REPLICATE).</summary>
  public abstract class SqlQueryStatement : SqlStatement {
    protected SqlCollection<SqlJoin> _joins = new SqlCollection<SqlJoin>();
    protected SqlCollection<SqlOrderSpec> _orderBy = new SqlCollection<SqlOrderSpec>();
    /// <summary>
    /// -1 means no LIMIT or OFFSET. 0 is a real value and is kept distinct.
    /// </summary>
    protected int _limit = -1;
    protected int _offset = -1;

    protected SqlQueryStatement(Dialect dialect) : base(dialect) {
    }

    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      // Copy may receive a statement of another kind. Then only the base fields are taken and the
      // query fields keep their values.
      SqlQueryStatement query = obj as SqlQueryStatement;
      if (query != null) {
        _joins = new SqlCollection<SqlJoin>(query._joins);
        _orderBy = new SqlCollection<SqlOrderSpec>(query._orderBy);
        _limit = query._limit;
        _offset = query._offset;
      }
    }

    public SqlCollection<SqlJoin> GetJoins() {
      return _joins;
    }

    public SqlCollection<SqlOrderSpec> GetOrderBy() {
      return _orderBy;
    }

    internal void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy) {
      // Never left null, because GetColumns iterates _orderBy without a null check.
      _orderBy = orderBy ?? new SqlCollection<SqlOrderSpec>();
    }

    /// <summary>LIMIT/TOP count, or -1 when none.</summary>
    public int GetLimit() {
      return _limit;
    }

    internal void SetLimit(int limit) {
      _limit = limit;
    }

    /// <summary>OFFSET count, or -1 when none.</summary>
    public int GetOffset() {
      return _offset;
    }

    internal void SetOffset(int offset) {
      _offset = offset;
    }

    public override bool IsJoinQuery() {
      return _joins != null && _joins.Size() > 0;
    }

    /// <summary>True when the column list is a single * (SELECT * FROM ...).</summary>
    public bool IsAsteriskQuery() {
      // A qualified wildcard such as t.* does not count, and neither does * alongside other
      // columns.
      return _columns != null && _columns.Size() == 1 && _columns.Get(0) is SqlWildcardColumn && _columns.Get(0).GetTable() == null;
    }

    /// <summary>
    /// Every column of the statement (select list, function parameters, criteria, grouping and
    /// ordering) with the given name, in the given table when one is named.
    /// </summary>
    public SqlCollection<SqlColumn> GetColumns(string name, string table) {
      SqlCollection<SqlColumn> found = new SqlCollection<SqlColumn>();
      List<SqlExpression> all = new List<SqlExpression>();
      if (_columns != null) {
        foreach (SqlColumn column in _columns) {
          all.Add(column);
        }
      }
      // Criteria, and later the HAVING clause, may be null. FindColumns ignores null entries.
      all.Add(_criteria);
      // Join conditions and, for SELECT, GROUP BY and HAVING are added here. The resulting search
      // order is select list, criteria, extras, then ORDER BY.
      CollectExtra(all);
      foreach (SqlOrderSpec spec in _orderBy) {
        all.Add(spec.GetExpr());
      }
      foreach (SqlExpression expr in all) {
        FindColumns(expr, name, table, found);
      }
      return found;
    }

    internal virtual void CollectExtra(List<SqlExpression> all) {
      foreach (SqlJoin join in _joins) {
        all.Add(join.GetCondition());
      }
    }

    private static void FindColumns(SqlExpression expr, string name, string table, SqlCollection<SqlColumn> found) {
      if (expr == null) {
        return;
      }
      SqlColumn column = expr as SqlColumn;
      if (column != null) {
        // With a table given, a column matches by its table name or, when it has a table object,
        // by that table's alias.
        if (NamesEqual(column.GetColumnName(), name) && (table == null || NamesEqual(column.GetTableName(), table)
            || (column.GetTable() != null && NamesEqual(column.GetTable().GetAlias(), table)))) {
          found.Add(column);
        }
        // Descends into formula parameters and the value expression even after the column itself
        // matched, so columns nested inside a matched column are found too.
        SqlFormulaColumn formula = column as SqlFormulaColumn;
        if (formula != null) {
          foreach (SqlExpression parameter in formula.GetParameters()) {
            FindColumns(parameter, name, table, found);
          }
        }
        FindColumns(column.GetValueExpr(), name, table, found);
      } else if (expr is SqlCriteria) {
        FindColumns(((SqlCriteria)expr).GetLeft(), name, table, found);
        FindColumns(((SqlCriteria)expr).GetRight(), name, table, found);
      } else if (expr is SqlCondition) {
        FindColumns(((SqlCondition)expr).GetLeft(), name, table, found);
        FindColumns(((SqlCondition)expr).GetRight(), name, table, found);
      } else if (expr is SqlConditionNot) {
        FindColumns(((SqlConditionNot)expr).GetCondition(), name, table, found);
      } else if (expr is SqlExpressionList) {
        foreach (SqlExpression item in ((SqlExpressionList)expr).GetExprList()) {
          FindColumns(item, name, table, found);
        }
      }
    }
  }

  /// <summary>SELECT [DISTINCT] [TOP n] columns FROM tables/joins WHERE .. GROUP BY .. HAVING .. ORDER BY .. LIMIT .. OFFSET ..</summary>
  public class SqlSelectStatement : SqlQueryStatement {
    protected SqlCollection<SqlExpression> _groupBy = new SqlCollection<SqlExpression>();
    protected SqlConditionNode _having;
    protected bool _distinct;
    protected SqlCollection<SqlTable> _tables = new SqlCollection<SqlTable>();
    protected SqlSelectStatement _union;
    protected bool _unionAll;

    public SqlSelectStatement() : base(null) {
    }

    public SqlSelectStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.SELECT;
    }

    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      SqlSelectStatement select = obj as SqlSelectStatement;
      if (select != null) {
        _groupBy = new SqlCollection<SqlExpression>(select._groupBy);
        _having = select._having;
        _distinct = select._distinct;
        _tables = new SqlCollection<SqlTable>(select._tables);
        _union = select._union;
        _unionAll = select._unionAll;
      }
    }

    public SqlCollection<SqlExpression> GetGroupBy() {
      return _groupBy;
    }

    internal void SetGroupBy(SqlCollection<SqlExpression> groupBy) {
      // Never left null, because CollectExtra iterates _groupBy directly.
      _groupBy = groupBy ?? new SqlCollection<SqlExpression>();
    }

    public SqlConditionNode GetHavingClause() {
      return _having;
    }

    internal void SetHavingClause(SqlConditionNode having) {
      _having = having;
    }

    public bool IsDistinct() {
      return _distinct;
    }

    internal void SetDistinct(bool distinct) {
      _distinct = distinct;
    }

    /// <summary>The tables listed in FROM (comma-separated); joined tables are in GetJoins.</summary>
    public SqlCollection<SqlTable> GetTables() {
      // A statement given only a main table, for example through SetTable, still reports one FROM
      // table. That collection is built fresh on each call, so adding to it does not change the
      // statement.
      if (_tables.Size() == 0 && _table != null) {
        SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
        tables.Add(_table);
        return tables;
      }
      return _tables;
    }

    internal void AddTable(SqlTable table) {
      // The first FROM table also becomes the main table, replacing any set earlier, so GetTable
      // and name resolution with a null name use it.
      if (_tables.Size() == 0) {
        _table = table;
      }
      _tables.Add(table);
    }

    /// <summary>The SELECT after UNION [ALL], or null.</summary>
    public SqlSelectStatement GetUnion() {
      return _union;
    }

    public bool IsUnionAll() {
      return _unionAll;
    }

    /// <summary>
    /// Unions chain: the statement passed in can itself carry a further union.
    /// </summary>
    internal void SetUnion(SqlSelectStatement union, bool all) {
      _union = union;
      _unionAll = all;
    }

    internal override IEnumerable<SqlTable> GetAllTables() {
      List<SqlTable> tables = new List<SqlTable>();
      foreach (SqlTable table in GetTables()) {
        AddTables(table, tables);
      }
      return tables;
    }

    internal override void CollectExtra(List<SqlExpression> all) {
      base.CollectExtra(all);
      foreach (SqlExpression expr in _groupBy) {
        all.Add(expr);
      }
      all.Add(_having);
    }

    public override bool IsJoinQuery() {
      // A comma-separated FROM with two or more tables counts as a join, even with no JOIN clause.
      return base.IsJoinQuery() || GetTables().Size() > 1;
    }
  }

  /// <summary>INSERT and UPSERT: a table, columns carrying their values, or a SELECT for the rows.</summary>
  public abstract class SqlXsertStatement : SqlStatement {
    protected SqlQueryStatement _select;
    /// <summary>
    /// One entry per VALUES row, in the order the rows were added.
    /// </summary>
    protected SqlCollection<SqlCollection<SqlExpression>> _rows = new SqlCollection<SqlCollection<SqlExpression>>();

    protected SqlXsertStatement(Dialect dialect) : base(dialect) {
    }

    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      SqlXsertStatement xsert = obj as SqlXsertStatement;
      if (xsert != null) {
        _select = xsert._select;
        _rows = new SqlCollection<SqlCollection<SqlExpression>>(xsert._rows);
      }
    }

    /// <summary>The SELECT of INSERT ... SELECT, or null for INSERT ... VALUES.</summary>
    public SqlQueryStatement GetSelect() {
      return _select;
    }

    public void SetSelect(SqlQueryStatement select) {
      _select = select;
    }

    /// <summary>
    /// Every VALUES row (the first row's values are also on the columns, GetValueExpr).
    /// </summary>
    public SqlCollection<SqlCollection<SqlExpression>> GetValueRows() {
      return _rows;
    }

    internal void AddValueRow(SqlCollection<SqlExpression> row) {
      _rows.Add(row);
    }
  }

  public class SqlInsertStatement : SqlXsertStatement {

    public SqlInsertStatement() : base(null) {
    }

    public SqlInsertStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.INSERT;
    }
  }

  /// <summary>UPSERT INTO t (cols) VALUES (..) [WHERE ..]: insert, or update the row that matches.</summary>
  public class SqlUpsertStatement : SqlXsertStatement {

    public SqlUpsertStatement() : base(null) {
    }

    public SqlUpsertStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.UPSERT;
    }
  }

  /// <summary>UPDATE t SET col = value, ... [WHERE ...], or the batch form UPDATE t (cols) SELECT ...</summary>
  public class SqlUpdateStatement : SqlStatement {
    protected SqlQueryStatement _select;

    public SqlUpdateStatement() : base(null) {
    }

    public SqlUpdateStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.UPDATE;
    }

    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      SqlUpdateStatement update = obj as SqlUpdateStatement;
      if (update != null) {
        _select = update._select;
      }
    }

    /// <summary>The SELECT of a batch UPDATE t (cols) SELECT ..., or null for UPDATE t SET ...</summary>
    public SqlQueryStatement GetSelect() {
      return _select;
    }

    public void SetSelect(SqlQueryStatement select) {
      _select = select;
    }
  }

  /// <summary>DELETE FROM t [WHERE ...], or the batch form DELETE FROM t WHERE EXISTS SELECT ...</summary>
  public class SqlDeleteStatement : SqlStatement {
    protected SqlQueryStatement _select;

    public SqlDeleteStatement() : base(null) {
    }

    public SqlDeleteStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.DELETE;
    }

    protected override void Copy(SqlStatement obj) {
      base.Copy(obj);
      SqlDeleteStatement delete = obj as SqlDeleteStatement;
      if (delete != null) {
        _select = delete._select;
      }
    }

    /// <summary>The SELECT of a batch DELETE FROM t WHERE EXISTS SELECT ..., or null.</summary>
    public SqlQueryStatement GetSelect() {
      return _select;
    }

    public void SetSelect(SqlQueryStatement select) {
      _select = select;
    }
  }

  /// <summary>CREATE TABLE [IF NOT EXISTS] t (definitions)</summary>
  public class SqlCreateTableStatement : SqlStatement {
    private SqlCollection<SqlColumnDefinition> _definitions = new SqlCollection<SqlColumnDefinition>();
    private bool _ifNotExists;

    public SqlCreateTableStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.CREATE;
    }

    public SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
      return _definitions;
    }

    public void SetColumnDefinition(SqlCollection<SqlColumnDefinition> definitions) {
      _definitions = definitions;
    }

    public bool IsIfNotExists() {
      return _ifNotExists;
    }

    internal void SetIfNotExists(bool value) {
      _ifNotExists = value;
    }
  }

  /// <summary>ALTER TABLE [IF EXISTS] t ADD/ALTER/DROP COLUMN ... | RENAME TO ...</summary>
  public class SqlAlterTableStatement : SqlStatement {
    private AlterTableAction _action;
    private bool _ifExists;

    public SqlAlterTableStatement(Dialect dialect) : base(dialect) {
    }

    public SqlAlterTableStatement(bool ifExists, AlterTableAction action) : base(null) {
      _ifExists = ifExists;
      _action = action;
    }

    public override StatementType GetStatementType() {
      return StatementType.ALTER;
    }

    public AlterTableAction GetAlterTableAction() {
      return _action;
    }

    public void SetAlterTableAction(AlterTableAction action) {
      _action = action;
    }

    public bool IsIfExists() {
      return _ifExists;
    }
  }

  /// <summary>DROP TABLE [IF EXISTS] t</summary>
  public class SqlDropStatement : SqlStatement {
    private bool _ifExists;

    public SqlDropStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.DROP;
    }

    public bool IsIfExists() {
      return _ifExists;
    }

    public void SetIfExists(bool value) {
      _ifExists = value;
    }
  }

  /// <summary>CACHE [WITH TRUNCATE] [table] SELECT ...: copy a query's rows into a cache table.</summary>
  public class SqlCacheStatement : SqlStatement {
    private SqlQueryStatement _query;
    private bool _truncate;
    private bool _autoCommit;

    public SqlCacheStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.CACHE;
    }

    public SqlQueryStatement GetQuery() {
      return _query;
    }

    internal void SetQuery(SqlQueryStatement query) {
      _query = query;
    }

    public bool IsTruncate() {
      return _truncate;
    }

    internal void SetTruncate(bool truncate) {
      _truncate = truncate;
    }

    public bool IsAutoCommit() {
      return _autoCommit;
    }

    internal void SetAutoCommit(bool autoCommit) {
      _autoCommit = autoCommit;
    }

    /// <summary>The cache table: the one named, else the table the query reads.</summary>
    public SqlTable GetCacheTable() {
      // An explicitly named cache table takes precedence. Otherwise the query's own table is used,
      // and null results when there is no query.
      if (_table != null) {
        return _table;
      }
      return _query == null ? null : _query.GetTable();
    }
  }

  /// <summary>GETDELETED FROM t [WHERE ...]: the rows deleted at the source.</summary>
  public class SqlGetDeletedStatement : SqlQueryStatement {

    public SqlGetDeletedStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.GETDELETED;
    }
  }

  /// <summary>REPLICATE [target] SELECT ...: copy a query's rows into a replica table.</summary>
  public class SqlReplicateStatement : SqlStatement {
    private SqlQueryStatement _query;

    public SqlReplicateStatement(Dialect dialect) : base(dialect) {
    }

    public override StatementType GetStatementType() {
      return StatementType.REPLICATE;
    }

    public SqlQueryStatement GetQuery() {
      return _query;
    }

    internal void SetQuery(SqlQueryStatement query) {
      _query = query;
    }
  }
}
