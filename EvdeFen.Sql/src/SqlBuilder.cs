using System;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql {

  /// <summary>Writes a statement (or one of its parts) back as SQL text, per RebuildOptions.</summary>
  public class SqlBuilder {
    /// <summary>
    /// These are the same settings as RebuildOptions.SQLite. Only copies of this instance are ever
    /// handed out.
    /// </summary>
    private static readonly RebuildOptions DefaultOptions = new RebuildOptions("[{0}]", "@", true, false, true, false, false);

    private RebuildOptions _options;
    private SqlStatement _statement;
    private bool _sqlite;

    private SqlBuilder(RebuildOptions options) {
      // The copy keeps setters called through GetBuildOptions from changing the shared static
      // options.
      _options = options.Copy();
    }

    public static SqlBuilder CreateBuilder() {
      return new SqlBuilder(DefaultOptions);
    }

    /// <summary>A builder for a named dialect ("Sqlite"); other names use the defaults.</summary>
    public static SqlBuilder CreateBuilder(string dialectName) {
      // The name is matched case-insensitively, and _sqlite is set only here. The Dialect overload
      // leaves it false even for SQLite options, so upserts are then written as UPSERT.
      if (string.Equals(dialectName, "Sqlite", StringComparison.OrdinalIgnoreCase)) {
        SqlBuilder builder = new SqlBuilder(RebuildOptions.SQLite);
        builder._sqlite = true;
        return builder;
      }
      return new SqlBuilder(DefaultOptions);
    }

    public static SqlBuilder CreateBuilder(Dialect dialect) {
      RebuildOptions options = dialect == null ? null : dialect.GetRebuildOptions();
      // A null dialect, or a dialect without options, gets the defaults.
      return new SqlBuilder(options ?? DefaultOptions);
    }

    public RebuildOptions GetBuildOptions() {
      return _options;
    }

    public void SetBuildOptions(RebuildOptions options) {
      // Null resets to a fresh copy of the defaults. Other options are stored as given, not
      // copied, so later changes to that object show up here.
      _options = options ?? DefaultOptions.Copy();
    }

    public void SetStatement(SqlStatement statement) {
      _statement = statement;
    }

    /// <summary>The SQL of the statement given to SetStatement.</summary>
    public string Build() {
      return Build(_statement);
    }

    public override string ToString() {
      return Build();
    }

    public string Build(SqlStatement statement) {
      if (statement == null) {
        // A null statement gives "", not an exception.
        return "";
      }
      StringBuilder sb = new StringBuilder();
      WriteStatement(statement, sb);
      return sb.ToString();
    }

    /// <summary>The condition as SQL; "" when there is none.</summary>
    public string BuildCriteria(SqlConditionNode criteria) {
      if (criteria == null) {
        return "";
      }
      StringBuilder sb = new StringBuilder();
      WriteExpr(criteria, sb);
      return sb.ToString();
    }

    /// <summary>
    /// A null expression gives "NULL", unlike Build and BuildCriteria, which give "".
    /// </summary>
    public string BuildExpression(SqlExpression expression) {
      StringBuilder sb = new StringBuilder();
      WriteExpr(expression, sb);
      return sb.ToString();
    }

    private string Q(string name) {
      return _options.QuoteIdentifier(name);
    }

    private void WriteStatement(SqlStatement statement, StringBuilder sb) {
      SqlCollection<SqlTable> with = statement.GetWithClause();
      // Each entry is written recursively as name AS (query). The trailing space separates the
      // list from the main statement, as in "WITH [t] AS (SELECT ...) SELECT ...".
      if (with != null && with.Size() > 0) {
        sb.Append("WITH ");
        for (int i = 0; i < with.Size(); i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          sb.Append(Q(with.Get(i).GetName())).Append(" AS (");
          WriteStatement(with.Get(i).GetQuery(), sb);
          sb.Append(")");
        }
        sb.Append(" ");
      }
      if (statement is SqlSelectStatement) {
        WriteSelect((SqlSelectStatement)statement, sb);
      } else if (statement is SqlInsertStatement) {
        WriteXsert("INSERT", (SqlXsertStatement)statement, sb);
      } else if (statement is SqlUpsertStatement) {
        // SQLite has no UPSERT: the row is inserted or replaces the row with the same key.
        WriteXsert(_sqlite ? "INSERT OR REPLACE" : "UPSERT", (SqlXsertStatement)statement, sb);
      } else if (statement is SqlUpdateStatement) {
        WriteUpdate((SqlUpdateStatement)statement, sb);
      } else if (statement is SqlDeleteStatement) {
        sb.Append("DELETE FROM ");
        WriteTable(statement.GetTable(), sb);
        // When a select is present, the criteria are not written.
        if (((SqlDeleteStatement)statement).GetSelect() != null) {
          sb.Append(" WHERE EXISTS ");
          WriteStatement(((SqlDeleteStatement)statement).GetSelect(), sb);
        } else {
          WriteWhere(statement.GetCriteria(), sb);
        }
      } else if (statement is SqlCreateTableStatement) {
        WriteCreate((SqlCreateTableStatement)statement, sb);
      } else if (statement is SqlAlterTableStatement) {
        WriteAlter((SqlAlterTableStatement)statement, sb);
      } else if (statement is SqlDropStatement) {
        sb.Append("DROP TABLE ");
        if (((SqlDropStatement)statement).IsIfExists()) {
          sb.Append("IF EXISTS ");
        }
        WriteTableName(statement.GetTable(), sb);
      } else if (statement is SqlCacheStatement) {
        SqlCacheStatement cache = (SqlCacheStatement)statement;
        sb.Append("CACHE ");
        // TRUNCATE and AUTOCOMMIT share one WITH. Both together give "WITH TRUNCATE, AUTOCOMMIT ";
        // only one gives, for example, "WITH AUTOCOMMIT ".
        if (cache.IsTruncate() || cache.IsAutoCommit()) {
          sb.Append("WITH ").Append(cache.IsTruncate() ? "TRUNCATE" : "").Append(cache.IsTruncate() && cache.IsAutoCommit() ? ", " : "").Append(cache.IsAutoCommit() ? "AUTOCOMMIT" : "").Append(" ");
        }
        if (cache.GetTable() != null) {
          WriteTableName(cache.GetTable(), sb);
          sb.Append(" ");
        }
        WriteStatement(cache.GetQuery(), sb);
      } else if (statement is SqlReplicateStatement) {
        SqlReplicateStatement replicate = (SqlReplicateStatement)statement;
        sb.Append("REPLICATE ");
        if (replicate.GetTable() != null) {
          WriteTableName(replicate.GetTable(), sb);
          sb.Append(" ");
        }
        WriteStatement(replicate.GetQuery(), sb);
      } else if (statement is SqlGetDeletedStatement) {
        sb.Append("GETDELETED FROM ");
        WriteTable(statement.GetTable(), sb);
        WriteWhere(statement.GetCriteria(), sb);
      } else if (statement is SqlXmlStatement) {
        sb.Append(((SqlXmlStatement)statement).GetXmlString());
      } else {
        // Any statement type not listed above throws NotSupportedException.
        throw new NotSupportedException("Cannot build a statement of type " + statement.GetType().Name + ".");
      }
    }

    private void WriteSelect(SqlSelectStatement select, StringBuilder sb) {
      sb.Append("SELECT ");
      if (select.IsDistinct()) {
        sb.Append("DISTINCT ");
      }
      // A negative limit means none. Zero is a real limit and writes LIMIT 0 or TOP 0.
      bool limit = select.GetLimit() >= 0;
      // When both TOP and LIMIT are enabled, LIMIT wins and TOP is not written.
      if (limit && _options.GetUseTop() && !_options.GetUseLimit()) {
        sb.Append("TOP ").Append(select.GetLimit().ToString(CultureInfo.InvariantCulture)).Append(" ");
      }
      WriteColumns(select.GetColumns(), true, sb);
      SqlCollection<SqlTable> tables = select.GetTables();
      if (tables.Size() > 0) {
        sb.Append(" FROM ");
        for (int i = 0; i < tables.Size(); i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          WriteTableWithJoins(tables.Get(i), sb);
        }
      }
      WriteWhere(select.GetCriteria(), sb);
      if (select.GetGroupBy().Size() > 0) {
        sb.Append(" GROUP BY ");
        for (int i = 0; i < select.GetGroupBy().Size(); i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          WriteExpr(select.GetGroupBy().Get(i), sb);
        }
      }
      if (select.GetHavingClause() != null) {
        sb.Append(" HAVING ");
        WriteExpr(select.GetHavingClause(), sb);
      }
      if (select.GetOrderBy().Size() > 0) {
        sb.Append(" ORDER BY ");
        for (int i = 0; i < select.GetOrderBy().Size(); i++) {
          SqlOrderSpec spec = select.GetOrderBy().Get(i);
          if (i > 0) {
            sb.Append(", ");
          }
          WriteExpr(spec.GetExpr(), sb);
          sb.Append(spec.GetOrder() == SortOrder.Desc ? " DESC" : " ASC");
          if (spec.HasNulls()) {
            sb.Append(spec.IsNullsFirst() ? " NULLS FIRST" : " NULLS LAST");
          }
        }
      }
      // LIMIT and OFFSET follow ORDER BY and come before any UNION, so each select in a union
      // chain carries its own.
      if (limit && _options.GetUseLimit()) {
        sb.Append(" LIMIT ").Append(select.GetLimit().ToString(CultureInfo.InvariantCulture));
      }
      if (select.GetOffset() >= 0 && _options.GetUseOffset()) {
        // In SQLite syntax OFFSET needs a LIMIT before it, and a negative LIMIT means no bound. An
        // offset of 20 alone gives " LIMIT -1 OFFSET 20". Without UseOffset the offset is not
        // written at all.
        if (!limit && _options.GetUseLimit()) {
          sb.Append(" LIMIT -1");
        }
        sb.Append(" OFFSET ").Append(select.GetOffset().ToString(CultureInfo.InvariantCulture));
      }
      if (select.GetUnion() != null) {
        sb.Append(select.IsUnionAll() ? " UNION ALL " : " UNION ");
        // The recursion writes the whole chain of unions, each member with its own clauses.
        WriteSelect(select.GetUnion(), sb);
      }
    }

    private void WriteColumns(SqlCollection<SqlColumn> columns, bool withAlias, StringBuilder sb) {
      // Null or no columns means all columns.
      if (columns == null || columns.Size() == 0) {
        sb.Append("*");
        return;
      }
      for (int i = 0; i < columns.Size(); i++) {
        if (i > 0) {
          sb.Append(", ");
        }
        SqlColumn column = columns.Get(i);
        WriteColumn(column, sb);
        // Wildcards never take an alias.
        if (withAlias && column.HasAlias() && !(column is SqlWildcardColumn)) {
          sb.Append(" AS ").Append(Q(column.GetAlias()));
        }
      }
    }

    private void WriteXsert(string verb, SqlXsertStatement statement, StringBuilder sb) {
      sb.Append(verb).Append(" INTO ");
      WriteTableName(statement.GetTable(), sb);
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      // Only the first column decides: if it has a name, every column's name is listed.
      bool named = columns != null && columns.Size() > 0 && columns.Get(0).GetColumnName() != null;
      if (named) {
        sb.Append(" (");
        for (int i = 0; i < columns.Size(); i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          sb.Append(Q(columns.Get(i).GetColumnName()));
        }
        sb.Append(")");
      }
      if (statement.GetSelect() != null) {
        sb.Append(" ");
        WriteStatement(statement.GetSelect(), sb);
      } else {
        sb.Append(" VALUES ");
        SqlCollection<SqlCollection<SqlExpression>> rows = statement.GetValueRows();
        if (rows.Size() <= 1) {
          // The columns carry the values (they may have been changed after parsing).
          sb.Append("(");
          // With no columns this writes "VALUES ()".
          for (int i = 0; columns != null && i < columns.Size(); i++) {
            if (i > 0) {
              sb.Append(", ");
            }
            WriteExpr(columns.Get(i).GetValueExpr(), sb);
          }
          sb.Append(")");
        } else {
          // Rows are written as given; their sizes are not checked against the column list.
          for (int r = 0; r < rows.Size(); r++) {
            if (r > 0) {
              sb.Append(", ");
            }
            sb.Append("(");
            for (int i = 0; i < rows.Get(r).Size(); i++) {
              if (i > 0) {
                sb.Append(", ");
              }
              WriteExpr(rows.Get(r).Get(i), sb);
            }
            sb.Append(")");
          }
        }
      }
      // SQLite's INSERT OR REPLACE takes no WHERE clause, so the criteria are dropped for SQLite
      // upserts.
      if (!(_sqlite && statement is SqlUpsertStatement)) {
        WriteWhere(statement.GetCriteria(), sb);
      }
    }

    private void WriteUpdate(SqlUpdateStatement statement, StringBuilder sb) {
      sb.Append("UPDATE ");
      WriteTable(statement.GetTable(), sb);
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      // The select form writes "(columns) SELECT ..." and returns before WHERE, so the criteria
      // are not written.
      if (statement.GetSelect() != null) {
        sb.Append(" (");
        for (int i = 0; columns != null && i < columns.Size(); i++) {
          sb.Append(i > 0 ? ", " : "").Append(Q(columns.Get(i).GetColumnName()));
        }
        sb.Append(") ");
        WriteStatement(statement.GetSelect(), sb);
        return;
      }
      sb.Append(" SET ");
      for (int i = 0; columns != null && i < columns.Size(); i++) {
        if (i > 0) {
          sb.Append(", ");
        }
        sb.Append(Q(columns.Get(i).GetColumnName())).Append(" = ");
        WriteExpr(columns.Get(i).GetValueExpr(), sb);
      }
      WriteWhere(statement.GetCriteria(), sb);
    }

    private void WriteCreate(SqlCreateTableStatement statement, StringBuilder sb) {
      sb.Append("CREATE TABLE ");
      if (statement.IsIfNotExists()) {
        sb.Append("IF NOT EXISTS ");
      }
      WriteTableName(statement.GetTable(), sb);
      sb.Append(" (");
      SqlCollection<SqlColumnDefinition> definitions = statement.GetColumnDefinitions();
      // Key columns are gathered in definition order and written once, as a table-level constraint
      // after all columns. Keys id and code give ", PRIMARY KEY ([id], [code])".
      StringBuilder keys = new StringBuilder();
      for (int i = 0; i < definitions.Size(); i++) {
        if (i > 0) {
          sb.Append(", ");
        }
        WriteDefinition(definitions.Get(i), sb);
        if (definitions.Get(i).IsKey) {
          keys.Append(keys.Length > 0 ? ", " : "").Append(Q(definitions.Get(i).ColumnName));
        }
      }
      if (keys.Length > 0) {
        sb.Append(", PRIMARY KEY (").Append(keys).Append(")");
      }
      sb.Append(")");
    }

    private void WriteDefinition(SqlColumnDefinition definition, StringBuilder sb) {
      sb.Append(Q(definition.ColumnName));
      // The data type is written as given, unquoted.
      if (!string.IsNullOrEmpty(definition.DataType)) {
        sb.Append(" ").Append(definition.DataType);
        int size;
        // The size is written only when it parses as a positive integer and the type takes one.
        // Decimal with size "10" and scale "2" gives "decimal(10,2)"; a size such as "max" is left
        // out.
        if (int.TryParse(definition.ColumnSize, NumberStyles.Integer, CultureInfo.InvariantCulture, out size) && size > 0 && TakesSize(definition.DataType)) {
          sb.Append("(").Append(size.ToString(CultureInfo.InvariantCulture));
          int scale;
          if (int.TryParse(definition.Scale, NumberStyles.Integer, CultureInfo.InvariantCulture, out scale) && scale > 0) {
            sb.Append(",").Append(scale.ToString(CultureInfo.InvariantCulture));
          }
          sb.Append(")");
        }
      }
      if (!definition.IsNullable) {
        sb.Append(" NOT NULL");
      }
      // A key column is already unique through PRIMARY KEY, so UNIQUE is not repeated.
      if (definition.IsUnique && !definition.IsKey) {
        sb.Append(" UNIQUE");
      }
      if (definition.DefaultValue != null) {
        // The default is written verbatim, so it must already be SQL text; a string default needs
        // its own quotes.
        sb.Append(" DEFAULT ").Append(definition.DefaultValue);
      }
    }

    /// <summary>Types written with a (size[,scale]).</summary>
    private static bool TakesSize(string type) {
      // The type is trimmed and lowercased before comparing, so "VARCHAR " matches. A type that
      // already holds its size, such as "varchar(50)", does not.
      string t = type.Trim().ToLowerInvariant();
      return t == "varchar" || t == "nvarchar" || t == "char" || t == "nchar" || t == "varbinary" || t == "binary"
        || t == "decimal" || t == "numeric" || t == "character varying";
    }

    private void WriteAlter(SqlAlterTableStatement statement, StringBuilder sb) {
      sb.Append("ALTER TABLE ");
      if (statement.IsIfExists()) {
        sb.Append("IF EXISTS ");
      }
      WriteTableName(statement.GetTable(), sb);
      AlterTableAction action = statement.GetAlterTableAction();
      if (action is ReNameTableAction) {
        sb.Append(" RENAME TO ");
        WriteTableName(((ReNameTableAction)action).GetNewTable(), sb);
        return;
      }
      // Without an action, only "ALTER TABLE name" is written.
      if (action == null) {
        return;
      }
      SqlCollection<SqlColumnDefinition> definitions = action.GetColumnDefinitions();
      // COLUMN is kept for ADD and DROP only where the parsed statement had it; ALTER always
      // writes it.
      bool columnWord = action is AddColumnAction ? ((AddColumnAction)action).HasColumnKeyword()
        : action is DropColumnAction && ((DropColumnAction)action).HasColumnKeyword();
      for (int i = 0; i < definitions.Size(); i++) {
        // Several definitions repeat the clause, as in " ADD [a] int, ADD [b] text".
        sb.Append(i > 0 ? "," : "");
        switch (action.GetAlterOption()) {
          case SqlAlterOptions.DROP_COLUMN:
            sb.Append(columnWord ? " DROP COLUMN " : " DROP ").Append(Q(definitions.Get(i).ColumnName));
            break;
          case SqlAlterOptions.ALTER_COLUMN:
            sb.Append(" ALTER COLUMN ");
            WriteDefinition(definitions.Get(i), sb);
            break;
          default:
            sb.Append(columnWord ? " ADD COLUMN " : " ADD ");
            WriteDefinition(definitions.Get(i), sb);
            break;
        }
      }
    }

    private void WriteWhere(SqlConditionNode criteria, StringBuilder sb) {
      if (criteria != null) {
        sb.Append(" WHERE ");
        WriteExpr(criteria, sb);
      }
    }

    private void WriteTableName(SqlTable table, StringBuilder sb) {
      if (table == null) {
        return;
      }
      // A catalog without a schema gives a double dot: catalog c and table t give "[c]..[t]".
      if (!string.IsNullOrEmpty(table.GetCatalog())) {
        sb.Append(Q(table.GetCatalog())).Append(".");
        if (string.IsNullOrEmpty(table.GetSchema())) {
          sb.Append(".");
        }
      }
      if (!string.IsNullOrEmpty(table.GetSchema())) {
        sb.Append(Q(table.GetSchema())).Append(".");
      }
      sb.Append(Q(table.GetName()));
    }

    /// <summary>A FROM item: name, derived table, nested join or function, with its alias.</summary>
    private void WriteTable(SqlTable table, StringBuilder sb) {
      if (table.IsNestedQueryTable()) {
        sb.Append("(");
        WriteStatement(table.GetQuery(), sb);
        sb.Append(")");
      } else if (table.IsNestedJoinTable()) {
        sb.Append("(");
        WriteTableWithJoins(table.GetNestedJoin(), sb);
        sb.Append(")");
      } else if (table.GetTableValueFunction() != null) {
        WriteExpr(table.GetTableValueFunction(), sb);
      } else {
        WriteTableName(table, sb);
      }
      // The alias follows every FROM form, including derived tables and nested joins.
      if (table.HasAlias()) {
        sb.Append(" AS ").Append(Q(table.GetAlias()));
      }
    }

    private void WriteTableWithJoins(SqlTable table, StringBuilder sb) {
      WriteTable(table, sb);
      SqlJoin join = table.GetJoin();
      // Joins form a chain in which each join's table holds the next join. The loop ends at a
      // table that has none.
      while (join != null) {
        sb.Append(" ").Append(join.GetJoinTypeAsString()).Append(" ");
        WriteTable(join.GetTable(), sb);
        if (join.GetCondition() != null) {
          sb.Append(" ON ");
          WriteExpr(join.GetCondition(), sb);
        }
        join = join.GetTable().GetJoin();
      }
    }

    private void WriteColumn(SqlColumn column, StringBuilder sb) {
      if (column is SqlConstantColumn) {
        WriteExpr(column.GetValueExpr(), sb);
      } else if (column is SqlWildcardColumn) {
        if (column.GetTable() != null) {
          sb.Append(Q(column.GetTable().GetReferenceName())).Append(".");
        }
        sb.Append("*");
      } else if (column is SqlFormulaColumn) {
        WriteFormula((SqlFormulaColumn)column, sb);
      } else {
        // A table without a reference name leaves the column unqualified.
        if (column.GetTable() != null && column.GetTable().GetReferenceName() != null) {
          sb.Append(Q(column.GetTable().GetReferenceName())).Append(".");
        }
        sb.Append(Q(column.GetColumnName()));
      }
    }

    internal static bool IsOperator(string name) {
      return name == "+" || name == "-" || name == "*" || name == "/" || name == "%" || name == "||";
    }

    private void WriteFormula(SqlFormulaColumn formula, StringBuilder sb) {
      string name = formula.GetColumnName();
      SqlCollection<SqlExpression> parameters = formula.GetParameters();
      // Binary operators are always parenthesized, so nesting keeps its precedence: a*(b+c) gives
      // "([a] * ([b] + [c]))".
      if (IsOperator(name) && parameters.Size() == 2) {
        sb.Append("(");
        WriteExpr(parameters.Get(0), sb);
        sb.Append(" ").Append(name).Append(" ");
        WriteExpr(parameters.Get(1), sb);
        sb.Append(")");
      } else if (name == "-" && parameters.Size() == 1) {
        sb.Append("-");
        WriteExpr(parameters.Get(0), sb);
      } else if (string.Equals(name, "CASE", StringComparison.OrdinalIgnoreCase) && IsCaseForm(parameters)) {
        sb.Append("CASE");
        int i = 0;
        // Parameters pair up as WHEN/THEN, and an odd last one is the ELSE. c1, v1, c2, v2, e
        // gives CASE WHEN c1 THEN v1 WHEN c2 THEN v2 ELSE e END.
        for (; i + 1 < parameters.Size(); i += 2) {
          sb.Append(" WHEN ");
          WriteExpr(parameters.Get(i), sb);
          sb.Append(" THEN ");
          WriteExpr(parameters.Get(i + 1), sb);
        }
        if (i < parameters.Size()) {
          sb.Append(" ELSE ");
          WriteExpr(parameters.Get(i), sb);
        }
        sb.Append(" END");
      } else if (string.Equals(name, "CAST", StringComparison.OrdinalIgnoreCase) && parameters.Size() == 2 && parameters.Get(1) is SqlValueExpression
          && ((SqlValueExpression)parameters.Get(1)).GetValueType() == SqlValueType.STRING) {
        sb.Append("CAST(");
        WriteExpr(parameters.Get(0), sb);
        sb.Append(" AS ").Append(((SqlValueExpression)parameters.Get(1)).Evaluate().GetValueAsString("")).Append(")");
      } else if (name == SqlParser.SubQueryFormula && parameters.Size() == 1) {
        // Only the single parameter is written; the wrapper's name is not.
        WriteExpr(parameters.Get(0), sb);
      } else {
        sb.Append(name).Append("(");
        if (formula.IsDistinct()) {
          sb.Append("DISTINCT ");
        }
        for (int i = 0; i < parameters.Size(); i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          WriteExpr(parameters.Get(i), sb);
        }
        sb.Append(")");
      }
    }

    /// <summary>CASE is written as WHEN/THEN pairs when its parameters start with a condition.</summary>
    private static bool IsCaseForm(SqlCollection<SqlExpression> parameters) {
      return parameters.Size() >= 2 && parameters.Get(0) is SqlConditionNode;
    }

    private void WriteValue(SqlValueExpression value, StringBuilder sb) {
      if (value.IsParameter()) {
        // A literal replaces the marker only when resolving is on and a value is bound. Otherwise
        // "?" stays positional, and other markers take the option's prefix or format.
        if (_options.GetResolveParameterValues() && value.HasParameterValue()) {
          WriteLiteral(value.Evaluate(), sb);
        } else if (value.GetParameterName() == "?") {
          sb.Append("?");
        } else {
          sb.Append(value.GetValueAsNamedParameter(_options));
        }
        return;
      }
      WriteLiteral(value.Evaluate(), sb);
    }

    private static void WriteLiteral(SqlValue value, StringBuilder sb) {
      switch (value.GetValueType()) {
        case SqlValueType.NULL:
          sb.Append("NULL");
          break;
        case SqlValueType.NUMBER:
          // A number without a value is written as NULL.
          sb.Append(value.GetValueAsString("NULL"));
          break;
        case SqlValueType.BOOLEAN:
          object b = value.GetOriginalValue();
          // A non-bool original is written from its string form in upper case.
          sb.Append(b is bool ? (((bool)b) ? "TRUE" : "FALSE") : value.GetValueAsString("NULL").ToUpperInvariant());
          break;
        default:
          if (value.GetOriginalValue() == null) {
            sb.Append("NULL");
          } else {
            // Single quotes are doubled inside the literal: it's becomes 'it''s'.
            sb.Append("'").Append(value.GetValueAsString("").Replace("'", "''")).Append("'");
          }
          break;
      }
    }

    private void WriteExpr(SqlExpression expr, StringBuilder sb) {
      if (expr == null) {
        // A missing expression is written as NULL.
        sb.Append("NULL");
      } else if (expr is SqlColumn) {
        WriteColumn((SqlColumn)expr, sb);
      } else if (expr is SqlValueExpression) {
        WriteValue((SqlValueExpression)expr, sb);
      } else if (expr is SqlSubQueryExpression) {
        sb.Append("(");
        WriteStatement(((SqlSubQueryExpression)expr).GetQuery(), sb);
        sb.Append(")");
      } else if (expr is SqlExpressionList) {
        sb.Append("(");
        SqlExpression[] items = ((SqlExpressionList)expr).GetExprList();
        for (int i = 0; i < items.Length; i++) {
          if (i > 0) {
            sb.Append(", ");
          }
          WriteExpr(items[i], sb);
        }
        sb.Append(")");
      } else if (expr is SqlCondition) {
        SqlCondition condition = (SqlCondition)expr;
        WriteConditionPart(condition.GetLeft(), condition.GetLogicOp(), sb);
        // Any operator other than And is written as OR.
        sb.Append(condition.GetLogicOp() == SqlLogicalOperator.And ? " AND " : " OR ");
        WriteConditionPart(condition.GetRight(), condition.GetLogicOp(), sb);
      } else if (expr is SqlConditionNot) {
        sb.Append("NOT (");
        WriteExpr(((SqlConditionNot)expr).GetCondition(), sb);
        sb.Append(")");
      } else if (expr is SqlCriteria) {
        WriteCriteria((SqlCriteria)expr, sb);
      } else {
        throw new NotSupportedException("Cannot build an expression of type " + expr.GetType().Name + ".");
      }
    }

    /// <summary>An operand of AND/OR, in parentheses when it joins with the other operator.</summary>
    private void WriteConditionPart(SqlConditionNode part, SqlLogicalOperator op, StringBuilder sb) {
      SqlCondition inner = part as SqlCondition;
      // Parentheses appear only where the operator changes, as in a AND (b OR c). A run of the
      // same operator is written flat, as in a AND b AND c.
      if (inner != null && inner.GetLogicOp() != op) {
        sb.Append("(");
        WriteExpr(part, sb);
        sb.Append(")");
      } else {
        WriteExpr(part, sb);
      }
    }

    private void WriteCriteria(SqlCriteria criteria, StringBuilder sb) {
      ComparisonType op = criteria.GetOperator();
      // EXISTS has no left operand; only the right side follows it.
      if (op == ComparisonType.EXISTS) {
        sb.Append("EXISTS ");
        WriteExpr(criteria.GetRight(), sb);
        return;
      }
      WriteExpr(criteria.GetLeft(), sb);
      sb.Append(" ").Append(criteria.GetOperatorAsString()).Append(" ");
      if ((op == ComparisonType.BETWEEN || op == ComparisonType.NOT_BETWEEN) && criteria.GetRight() is SqlExpressionList) {
        // The bounds are the list's first two items. The list must hold at least two, and any
        // further items are not written.
        SqlExpression[] bounds = ((SqlExpressionList)criteria.GetRight()).GetExprList();
        WriteExpr(bounds[0], sb);
        sb.Append(" AND ");
        WriteExpr(bounds[1], sb);
      } else if ((op == ComparisonType.IN || op == ComparisonType.NOT_IN) && !(criteria.GetRight() is SqlExpressionList) && !(criteria.GetRight() is SqlSubQueryExpression)) {
        sb.Append("(");
        WriteExpr(criteria.GetRight(), sb);
        sb.Append(")");
      } else {
        WriteExpr(criteria.GetRight(), sb);
      }
    }
  }
}
