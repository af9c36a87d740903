using System;

namespace EvdeFen.Sql {

  /// <summary>
  /// A column of a statement: a reference (SqlGeneralColumn), a function or operator
  /// (SqlFormulaColumn), * (SqlWildcardColumn) or a constant (SqlConstantColumn). In INSERT and
  /// UPDATE statements a column carries the value it is set to.
  /// </summary>
  public abstract class SqlColumn : SqlExpression {
    protected string _name;
    protected string _alias;
    protected SqlTable _table;
    protected SqlExpression _valueExpr;

    protected SqlColumn() {
    }

    protected SqlColumn(SqlTable table, string name, string alias) {
      _table = table;
      _name = name;
      _alias = alias;
    }

    public virtual string GetColumnName() {
      return _name;
    }

    internal void SetColumnName(string name) {
      _name = name;
    }

    /// <summary>The name the column goes by in the result: its alias, else its name.</summary>
    public string GetAlias() {
      // An empty alias counts as none, so "" falls back to the column name.
      return HasAlias() ? _alias : GetColumnName();
    }

    internal void SetAlias(string alias) {
      _alias = alias;
    }

    public bool HasAlias() {
      return !string.IsNullOrEmpty(_alias);
    }

    public SqlTable GetTable() {
      return _table;
    }

    internal void SetTable(SqlTable table) {
      _table = table;
    }

    /// <summary>The name of the column's table (the FROM table a qualifier or alias resolves to).</summary>
    public string GetTableName() {
      return _table == null ? null : _table.GetName();
    }

    /// <summary>The column as written, without alias: table.column, or the formula text.</summary>
    public virtual string GetFullName() {
      string tableName = GetTableName();
      // A null or empty table name gives the bare name; table "orders" with name "id" gives
      // "orders.id".
      return string.IsNullOrEmpty(tableName) ? _name : tableName + "." + _name;
    }

    /// <summary>The value the column is set to in INSERT/UPDATE, or null.</summary>
    public SqlExpression GetValueExpr() {
      return _valueExpr;
    }

    internal void SetValueExpr(SqlExpression value) {
      _valueExpr = value;
    }

    /// <summary>The expression the column stands for.</summary>
    public virtual SqlExpression GetExpr() {
      // In INSERT/UPDATE the column stands for its assigned value; otherwise for itself.
      return _valueExpr ?? this;
    }

    public override bool IsEvaluatable() {
      // A column with no value expression needs a row, so it never folds to a constant.
      return _valueExpr != null && _valueExpr.IsEvaluatable();
    }

    public override SqlValue Evaluate() {
      if (_valueExpr != null) {
        return _valueExpr.Evaluate();
      }
      // Without a value expression this reaches the base, which throws InvalidOperationException.
      return base.Evaluate();
    }

    /// <summary>The value of the column's value expression.</summary>
    public SqlValue EvaluateValue() {
      // Unlike Evaluate, a missing value gives a SQL NULL instead of throwing.
      if (_valueExpr == null) {
        return new SqlValue(SqlValueType.NULL, null);
      }
      return _valueExpr.Evaluate();
    }
  }

  /// <summary>A reference to a named column, optionally with its table and alias.</summary>
  public class SqlGeneralColumn : SqlColumn {

    public SqlGeneralColumn(string name) : base(null, name, null) {
    }

    public SqlGeneralColumn(string name, SqlExpression value) : base(null, name, null) {
      _valueExpr = value;
    }

    public SqlGeneralColumn(SqlTable table, string name) : base(table, name, null) {
    }

    public SqlGeneralColumn(SqlTable table, string name, string alias) : base(table, name, alias) {
    }

    public SqlGeneralColumn(SqlTable table, string name, string alias, SqlExpression value) : base(table, name, alias) {
      _valueExpr = value;
    }
  }

  /// <summary>A function call (or an operator, CASE or CAST) with its parameters.</summary>
  public class SqlFormulaColumn : SqlColumn {
    private SqlCollection<SqlExpression> _parameters;
    private bool _distinct;

    public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters) : base(null, name, alias) {
      // GetParameters never returns null: a null list becomes an empty one.
      _parameters = parameters ?? new SqlCollection<SqlExpression>();
    }

    public SqlCollection<SqlExpression> GetParameters() {
      return _parameters;
    }

    public bool IsDistinct() {
      return _distinct;
    }

    internal void SetDistinct(bool distinct) {
      _distinct = distinct;
    }

    public override string GetFullName() {
      // The full name is the builder's SQL text for the whole formula, parameters included.
      return SqlBuilder.CreateBuilder().BuildExpression(this);
    }

    /// <summary>
    /// A formula always stands for itself, even if a value expression was set.
    /// </summary>
    public override SqlExpression GetExpr() {
      return this;
    }

    public override object Clone() {
      SqlFormulaColumn copy = (SqlFormulaColumn)MemberwiseClone();
      // MemberwiseClone would share the parameter list with the original; the copy gets its own
      // list, holding the same parameter objects.
      copy._parameters = new SqlCollection<SqlExpression>(_parameters);
      return copy;
    }
  }

  /// <summary>* or table.*</summary>
  public class SqlWildcardColumn : SqlColumn {

    public SqlWildcardColumn() : base(null, "*", null) {
    }

    public SqlWildcardColumn(SqlTable table) : base(table, "*", null) {
    }

    public override SqlExpression GetExpr() {
      return this;
    }
  }

  /// <summary>A constant in the select list, e.g. SELECT 1 AS one.</summary>
  public class SqlConstantColumn : SqlColumn {

    /// <summary>
    /// The alias doubles as the name, so GetColumnName and GetAlias both return it.
    /// </summary>
    public SqlConstantColumn(string alias, SqlValueExpression value) : base(null, alias, alias) {
      _valueExpr = value;
    }
  }
}
