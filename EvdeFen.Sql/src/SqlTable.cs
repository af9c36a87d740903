using System;
using System.Text;

namespace EvdeFen.Sql {

  /// <summary>
  /// A table of a statement: a named table (catalog.schema.name [alias]), a derived table
  /// (sub-query), a nested join "(a JOIN b ON ...)" or a table-valued function. A table in FROM
  /// carries the join that follows it (GetJoin).
  /// </summary>
  public class SqlTable : ICloneable {
    private string _catalog;
    private string _schema;
    private string _name;
    private string _alias;
    private SqlJoin _join;
    private SqlTable _nestedJoin;
    private SqlQueryStatement _query;
    private SqlFormulaColumn _tableValueFunction;

    public SqlTable(string name) : this(null, null, name, null) {
    }

    public SqlTable(string catalog, string schema, string name) : this(catalog, schema, name, null) {
    }

    public SqlTable(string catalog, string schema, string name, string alias) {
      _catalog = catalog;
      _schema = schema;
      _name = name;
      _alias = alias;
    }

    /// <summary>A derived table: (SELECT ...) alias.</summary>
    public SqlTable(SqlQueryStatement query, string alias) {
      _query = query;
      _alias = alias;
      // The alias doubles as the name, so GetName, GetFullName and GetReferenceName all give the
      // alias for a derived table.
      _name = alias;
    }

    internal static SqlTable NestedJoin(SqlTable inner, string alias) {
      // A nested join has no catalog, schema or name, so only its alias can refer to it;
      // GetFullName gives an empty string for it.
      SqlTable table = new SqlTable(null, null, null, alias);
      table._nestedJoin = inner;
      return table;
    }

    internal static SqlTable Function(SqlFormulaColumn function, string alias) {
      // The function's column name serves as the table name, so it shows up in GetFullName while
      // the alias is still used for references.
      SqlTable table = new SqlTable(null, null, function.GetColumnName(), alias);
      table._tableValueFunction = function;
      return table;
    }

    public string GetCatalog() {
      return _catalog;
    }

    public string GetSchema() {
      return _schema;
    }

    public string GetName() {
      return _name;
    }

    public string GetAlias() {
      return _alias;
    }

    internal void SetAlias(string alias) {
      _alias = alias;
    }

    public bool HasAlias() {
      // An empty alias counts as no alias, so GetReferenceName falls back to the name.
      return !string.IsNullOrEmpty(_alias);
    }

    /// <summary>The name of the table at the source (its alias left aside).</summary>
    public string GetValidName() {
      return _name;
    }

    /// <summary>The name the query refers to the table by: its alias, else its name.</summary>
    internal string GetReferenceName() {
      return HasAlias() ? _alias : _name;
    }

    /// <summary>catalog.schema.name, leaving out empty parts.</summary>
    public string GetFullName() {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(_catalog)) {
        sb.Append(_catalog).Append('.');
      }
      if (!string.IsNullOrEmpty(_schema)) {
        sb.Append(_schema).Append('.');
      } else if (!string.IsNullOrEmpty(_catalog)) {
        sb.Append('.');
      }
      sb.Append(_name);
      return sb.ToString();
    }

    /// <summary>The full name with each part quoted by the given characters, e.g. [cat].[sch].[name].</summary>
    public string GetFullName(char open, char close) {
      StringBuilder sb = new StringBuilder();
      if (!string.IsNullOrEmpty(_catalog)) {
        sb.Append(open).Append(_catalog).Append(close).Append('.');
      }
      if (!string.IsNullOrEmpty(_schema)) {
        sb.Append(open).Append(_schema).Append(close).Append('.');
      } else if (!string.IsNullOrEmpty(_catalog)) {
        sb.Append('.');
      }
      sb.Append(open).Append(_name).Append(close);
      return sb.ToString();
    }

    /// <summary>The join that follows this table in FROM, or null.</summary>
    public SqlJoin GetJoin() {
      return _join;
    }

    internal void SetJoin(SqlJoin join) {
      _join = join;
    }

    /// <summary>For "(a JOIN b ...)": the first table inside the parentheses.</summary>
    public SqlTable GetNestedJoin() {
      return _nestedJoin;
    }

    public bool IsNestedJoinTable() {
      return _nestedJoin != null;
    }

    /// <summary>For a derived table: its query.</summary>
    public SqlQueryStatement GetQuery() {
      return _query;
    }

    public bool IsNestedQueryTable() {
      return _query != null;
    }

    public SqlFormulaColumn GetTableValueFunction() {
      return _tableValueFunction;
    }

    public object Clone() {
      // The copy is shallow: the join, nested join, query and function objects are shared with the
      // original, so changing them through one table shows through the other.
      return MemberwiseClone();
    }

    public override string ToString() {
      return GetFullName();
    }
  }

  /// <summary>A JOIN: its type, the joined table and the ON condition.</summary>
  public class SqlJoin {
    private JoinType _type;
    private SqlTable _table;
    private SqlConditionNode _condition;

    public SqlJoin(JoinType type, SqlTable table, SqlConditionNode condition) {
      _type = type;
      _table = table;
      _condition = condition;
    }

    public JoinType GetJoinType() {
      return _type;
    }

    public string GetJoinTypeAsString() {
      switch (_type) {
        case JoinType.LEFT: return "LEFT OUTER JOIN";
        case JoinType.RIGHT: return "RIGHT OUTER JOIN";
        case JoinType.FULL: return "FULL OUTER JOIN";
        case JoinType.CROSS: return "CROSS JOIN";
        case JoinType.NATURAL: return "NATURAL JOIN";
        // Any type not listed above, INNER included, is written as INNER JOIN.
        default: return "INNER JOIN";
      }
    }

    public SqlTable GetTable() {
      return _table;
    }

    public string GetTableName() {
      return _table == null ? null : _table.GetName();
    }

    public SqlConditionNode GetCondition() {
      return _condition;
    }
  }

  /// <summary>An ORDER BY item.</summary>
  public class SqlOrderSpec {
    private SqlExpression _expr;
    private SortOrder _order;
    private bool _hasNulls;
    private bool _nullsFirst;

    public SqlOrderSpec(SqlExpression expr, SortOrder order) {
      _expr = expr;
      _order = order;
    }

    public SqlOrderSpec(SqlExpression expr, SortOrder order, bool hasNulls, bool nullsFirst) : this(expr, order) {
      _hasNulls = hasNulls;
      // nullsFirst only matters when hasNulls is true; without NULLS written, both stay false.
      _nullsFirst = nullsFirst;
    }

    public SqlExpression GetExpr() {
      return _expr;
    }

    public SortOrder GetOrder() {
      return _order;
    }

    /// <summary>The column name ordered by (for a column), else the expression text.</summary>
    public string GetResolvedColumnName() {
      SqlColumn column = _expr as SqlColumn;
      // A formula column is also a column, but it has no plain name to order by, so it goes to the
      // expression builder with everything else.
      if (column != null && !(column is SqlFormulaColumn)) {
        return column.GetColumnName();
      }
      return SqlBuilder.CreateBuilder().BuildExpression(_expr);
    }

    /// <summary>True when NULLS FIRST or NULLS LAST was written.</summary>
    public bool HasNulls() {
      return _hasNulls;
    }

    public bool IsNullsFirst() {
      return _nullsFirst;
    }
  }

  /// <summary>A column of CREATE TABLE / ALTER TABLE ADD.</summary>
  public class SqlColumnDefinition {
    public string ColumnName { get; set; }
    public string DataType { get; set; }
    public string ColumnSize { get; set; }
    public string Scale { get; set; }
    public bool IsKey { get; set; }
    /// <summary>
    /// A new column definition is nullable unless told otherwise.
    /// </summary>
    public bool IsNullable { get; set; } = true;
    public bool IsUnique { get; set; }
    public string AutoIncrement { get; set; }
    public string DefaultValue { get; set; }

    public SqlColumnDefinition() {
    }

    /// <summary>The data type as a provider type name (string, int, long, double, decimal, bool, date, datetime, time).</summary>
    public string GetDataTypeAsRSBType() {
      // Matching ignores case and surrounding spaces: " BigInt " gives "long". A null type, or any
      // type not listed, gives "string".
      string type = DataType == null ? "" : DataType.Trim().ToLowerInvariant();
      switch (type) {
        case "int": case "integer": case "smallint": case "tinyint": case "int32":
          return "int";
        case "bigint": case "long": case "int64":
          return "long";
        case "float": case "double": case "real":
          return "double";
        case "decimal": case "numeric": case "money": case "number":
          return "decimal";
        case "bit": case "bool": case "boolean":
          return "bool";
        case "date":
          return "date";
        case "datetime": case "timestamp": case "datetime2": case "smalldatetime":
          return "datetime";
        case "time":
          return "time";
        case "uniqueidentifier": case "guid": case "uuid":
          return "uuid";
        case "varbinary": case "binary": case "blob": case "image":
          return "binary";
        default:
          return "string";
      }
    }
  }

  /// <summary>What an ALTER TABLE does.</summary>
  public abstract class AlterTableAction {
    public abstract SqlAlterOptions GetAlterOption();

    /// <summary>The column definitions the action adds or drops (empty for a rename).</summary>
    public virtual SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
      // A new empty collection is built on each call, so adding to it does not change the action.
      return new SqlCollection<SqlColumnDefinition>();
    }
  }

  /// <summary>ALTER TABLE t ADD [COLUMN] definitions.</summary>
  public class AddColumnAction : AlterTableAction {
    private SqlCollection<SqlColumnDefinition> _columns;
    private bool _hasColumnKeyword;
    private bool _alterExisting;

    public AddColumnAction(SqlCollection<SqlColumnDefinition> columns, bool hasColumnKeyword, bool alterExisting) {
      _columns = columns;
      _hasColumnKeyword = hasColumnKeyword;
      _alterExisting = alterExisting;
    }

    public override SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
      return _columns;
    }

    public bool HasColumnKeyword() {
      return _hasColumnKeyword;
    }

    /// <summary>True for ALTER COLUMN (changing existing columns) instead of ADD.</summary>
    public bool IsAlterColumn() {
      return _alterExisting;
    }

    public override SqlAlterOptions GetAlterOption() {
      // The same class carries ADD and ALTER COLUMN; only this flag tells them apart.
      return _alterExisting ? SqlAlterOptions.ALTER_COLUMN : SqlAlterOptions.ADD_COLUMN;
    }
  }

  /// <summary>ALTER TABLE t DROP [COLUMN] names.</summary>
  public class DropColumnAction : AlterTableAction {
    private SqlCollection<SqlColumnDefinition> _columns;
    private bool _hasColumnKeyword;

    public DropColumnAction(SqlCollection<SqlColumnDefinition> columns, bool hasColumnKeyword) {
      _columns = columns;
      _hasColumnKeyword = hasColumnKeyword;
    }

    public override SqlCollection<SqlColumnDefinition> GetColumnDefinitions() {
      return _columns;
    }

    public bool HasColumnKeyword() {
      return _hasColumnKeyword;
    }

    public override SqlAlterOptions GetAlterOption() {
      return SqlAlterOptions.DROP_COLUMN;
    }
  }

  /// <summary>ALTER TABLE t RENAME TO newName.</summary>
  public class ReNameTableAction : AlterTableAction {
    private SqlTable _newTable;

    public ReNameTableAction(SqlTable newTable) {
      _newTable = newTable;
    }

    public SqlTable GetNewTable() {
      return _newTable;
    }

    public override SqlAlterOptions GetAlterOption() {
      return SqlAlterOptions.RENAME_TABLE;
    }
  }
}
