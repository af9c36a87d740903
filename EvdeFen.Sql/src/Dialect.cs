using System;

namespace EvdeFen.Sql {

  /// <summary>
  /// The hooks a provider's SQL dialect sets on the parser (extra terms and compare operators)
  /// and the options the builder writes SQL with.
  /// </summary>
  public class Dialect {

    public Dialect() {
    }

    /// <summary>
    /// Reads a term the dialect adds, consuming its tokens; null (the default) lets the parser read
    /// the term itself.
    /// </summary>
    public virtual SqlExpression ReadTerm(SqlTokenizer tokenizer) {
      return null;
    }

    /// <summary>
    /// The dialect's compare operator at the tokenizer's next token, without consuming it; null
    /// (the default) when there is none.
    /// </summary>
    public virtual string GetCustomCompareOp(SqlTokenizer tokenizer) {
      return null;
    }

    /// <summary>The options SQL is written with for this dialect; null means the defaults.</summary>
    public virtual RebuildOptions GetRebuildOptions() {
      return null;
    }
  }

  /// <summary>The dialect the parser uses when none is given; a provider registers its own.</summary>
  public class DialectProcessor : Dialect {

    public DialectProcessor() {
    }
  }

  /// <summary>Visits a statement and its columns (Accept calls Visit for each).</summary>
  public interface ISqlQueryVisitor {
    void Visit(SqlStatement statement);
    void Visit(SqlColumn column);
  }

  /// <summary>Base of the provider classes that turn a parsed query into a source request.</summary>
  public abstract class SqlQueryBuilder {
  }

  /// <summary>
  /// Rewrites a parsed statement: Modify visits the column, GROUP BY and ORDER BY collections
  /// (with _clause telling which) and each select-list column; overrides return replacements.
  /// </summary>
  public abstract class SqlModifier {
    protected CLAUSE_TYPE _clause = CLAUSE_TYPE.NONE;

    protected SqlModifier() {
    }

    public void Modify(SqlParser parser) {
      // Without a parser or a statement nothing is visited.
      SqlStatement statement = parser == null ? null : parser.GetStatement();
      if (statement == null) {
        return;
      }
      // _clause is set before each Visit so an override can tell which clause it is rewriting.
      _clause = CLAUSE_TYPE.COLUMNS;
      SqlCollection<SqlColumn> columns = statement.GetColumns();
      if (columns != null) {
        // The collection is visited first; each column of the collection it returns is then
        // visited one by one.
        columns = Visit<SqlColumn>(columns);
        for (int i = 0; i < columns.Size(); i++) {
          columns.Set(i, Visit(columns.Get(i)));
        }
        // It is written back because Visit may return a different collection.
        statement.SetColumns(columns);
      }
      SqlSelectStatement select = statement as SqlSelectStatement;
      // GROUP BY and ORDER BY are visited only for select statements; other statements get only
      // their columns visited.
      if (select != null) {
        _clause = CLAUSE_TYPE.GROUPBY;
        SqlCollection<SqlExpression> groupBy = Visit<SqlExpression>(select.GetGroupBy());
        select.SetGroupBy(groupBy);
        _clause = CLAUSE_TYPE.ORDERBY;
        SqlCollection<SqlOrderSpec> orderBy = Visit<SqlOrderSpec>(select.GetOrderBy());
        select.SetOrderBy(orderBy);
      }
      // Resetting to NONE means a Visit called outside Modify sees no clause.
      _clause = CLAUSE_TYPE.NONE;
    }

    /// <summary>Returns the collection to use in place of <paramref name="items"/> (itself by default).</summary>
    protected virtual SqlCollection<U> Visit<U>(SqlCollection<U> items) {
      return items;
    }

    /// <summary>Returns the column to use in place of <paramref name="column"/> (itself by default).</summary>
    protected internal virtual SqlColumn Visit(SqlColumn column) {
      return column;
    }
  }

  /// <summary>SQL type names for DbType codes.</summary>
  public static class SqlUtilities {

    /// <summary>The SQL type name written in CREATE TABLE for a System.Data.DbType code.</summary>
    public static string GetSqlType(int dbType) {
      // Codes outside the list, including the string, Object and Xml types, give "varchar", e.g.
      // GetSqlType((int)DbType.UInt32) gives "int".
      switch ((System.Data.DbType)dbType) {
        case System.Data.DbType.Boolean: return "bit";
        case System.Data.DbType.Byte:
        case System.Data.DbType.SByte:
        case System.Data.DbType.Int16:
        case System.Data.DbType.UInt16: return "smallint";
        case System.Data.DbType.Int32:
        case System.Data.DbType.UInt32: return "int";
        case System.Data.DbType.Int64:
        case System.Data.DbType.UInt64: return "bigint";
        case System.Data.DbType.Single: return "real";
        case System.Data.DbType.Double: return "float";
        case System.Data.DbType.Decimal:
        case System.Data.DbType.Currency:
        case System.Data.DbType.VarNumeric: return "decimal";
        case System.Data.DbType.Date: return "date";
        case System.Data.DbType.Time: return "time";
        case System.Data.DbType.DateTime:
        case System.Data.DbType.DateTime2:
        case System.Data.DbType.DateTimeOffset: return "datetime";
        case System.Data.DbType.Guid: return "uniqueidentifier";
        case System.Data.DbType.Binary: return "varbinary";
        default: return "varchar";
      }
    }
  }

  /// <summary>Expression helpers for callers that read a single expression.</summary>
  public static class SqlExpressionHelper {

    /// <summary>Parses one expression (a parenthesised list gives a SqlExpressionList) from the tokenizer.</summary>
    public static SqlExpression ParseExpression(SqlTokenizer tokenizer, SqlStatement statement) {
      // The statement's dialect is passed so dialect terms parse; without a statement the parser
      // is given null.
      return new SqlParser(tokenizer, statement == null ? null : statement.GetDialect()).ParseStandaloneExpression();
    }

    public static bool IsParameter(SqlExpression expression) {
      SqlValueExpression value = expression as SqlValueExpression;
      // Only a value expression can be a parameter; any other expression, or null, gives false.
      return value != null && value.IsParameter();
    }
  }
}
