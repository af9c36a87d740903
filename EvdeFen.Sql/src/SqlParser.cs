using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvdeFen.Sql {

  /// <summary>
  /// Parses SQL text into a statement object: SELECT (columns, aliases, formulas, FROM with joins,
  /// WHERE, GROUP BY, HAVING, ORDER BY, LIMIT/OFFSET/TOP, UNION, WITH), INSERT (VALUES or SELECT),
  /// UPSERT, UPDATE, DELETE, CREATE TABLE, ALTER TABLE, DROP TABLE, CACHE, GETDELETED and
  /// REPLICATE. Other statements (PRAGMA, MERGE, EXEC, ...) are kept as text, with the reason in
  /// failedParseException.
  /// </summary>
  public class SqlParser {
    internal const string SubQueryFormula = "SUBQUERY";

    /// <summary>
    /// Parse reads this at each call. When it is null, the dialect hooks in ParseComparison and
    /// ParsePrimary are skipped.
    /// </summary>
    private static Dialect _registeredDialect;

    /// <summary>Why the text could not be parsed into a statement (null when it was).</summary>
    public Exception failedParseException;

    private readonly string _original;
    private SqlStatement _statement;
    private StatementType _type = StatementType.UNKNOWN;
    private readonly Dialect _dialect;
    private readonly SqlTokenizer _tokens;
    private SqlStatement _current;

    /// <summary>Registers the dialect that Parse uses for its hooks.</summary>
    public static void RegisterDialectProcessor(Dialect processor) {
      _registeredDialect = processor;
    }

    /// <summary>
    /// Parses the text. A syntax error in a statement the parser knows throws SqlParseException;
    /// text of another kind is kept unparsed (GetStatement() is null, failedParseException tells why).
    /// </summary>
    public static SqlParser Parse(string sql) {
      SqlParser parser = new SqlParser(sql, _registeredDialect);
      parser.Run(true);
      return parser;
    }

    /// <summary>A parser around an already built statement.</summary>
    public SqlParser(SqlStatement statement) {
      _statement = statement;
      _type = statement == null ? StatementType.UNKNOWN : statement.GetStatementType();
      _original = statement == null ? null : SqlBuilder.CreateBuilder().Build(statement);
    }

    /// <summary>
    /// Text that is executed as given (e.g. PRAGMA): it is parsed when it can be, without
    /// throwing; <paramref name="type"/> is reported when it is not UNKNOWN.
    /// </summary>
    public SqlParser(string sql, Dialect dialect, StatementType type) : this(sql, dialect) {
      // Run(false) does not throw a SqlParseException; a failure stays in failedParseException. A
      // type other than UNKNOWN replaces the parsed type even when parsing succeeded.
      Run(false);
      if (type != StatementType.UNKNOWN) {
        _type = type;
      }
    }

    private SqlParser(string sql, Dialect dialect) {
      _original = sql;
      _dialect = dialect;
      _tokens = new SqlTokenizer(sql);
    }

    internal SqlParser(SqlTokenizer tokens, Dialect dialect) {
      _tokens = tokens;
      // A null dialect falls back to the registered one, and _original stays null here.
      _dialect = dialect ?? _registeredDialect;
    }

    public SqlStatement GetStatement() {
      return _statement;
    }

    public StatementType GetStatementType() {
      return _type;
    }

    /// <summary>The text the parser was given.</summary>
    public string GetOriginal() {
      return _original;
    }

    public SqlQueryStatement GetSelect() {
      // Only a SqlSelectStatement is returned; any other statement gives null.
      return _statement as SqlSelectStatement;
    }

    public SqlInsertStatement GetInsert() {
      return _statement as SqlInsertStatement;
    }

    public SqlUpdateStatement GetUpdate() {
      return _statement as SqlUpdateStatement;
    }

    public SqlDeleteStatement GetDelete() {
      return _statement as SqlDeleteStatement;
    }

    public SqlUpsertStatement GetUpsert() {
      return _statement as SqlUpsertStatement;
    }

    public SqlCacheStatement GetCache() {
      return _statement as SqlCacheStatement;
    }

    public SqlReplicateStatement GetReplicate() {
      return _statement as SqlReplicateStatement;
    }

    /// <summary>True for a stored procedure call (EXEC/EXECUTE text, which is kept unparsed).</summary>
    public bool IsStoredProcedure() {
      // Only unparsed text counts, and the word must be followed by a space.
      string text = (_original ?? "").TrimStart();
      return _statement == null && (text.StartsWith("EXEC ", StringComparison.OrdinalIgnoreCase)
        || text.StartsWith("EXECUTE ", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The alias of the statement's table (its name when it has none); "" without a statement or table.</summary>
    public string GetAlias() {
      return _statement == null || _statement.GetTable() == null ? "" : _statement.GetTable().GetReferenceName();
    }

    public override string ToString() {
      return _original;
    }

    /// <summary>
    /// Binds the command's parameter values to the statement's parameter markers (by name without
    /// its @/: prefix, ignoring case; "?" markers by position), so Evaluate() and a builder with
    /// ResolveParameterValues give the values. Markers without a parameter stay unbound.
    /// A "?" marker takes the parameter at its own position among the markers.
    /// </summary>
    internal void BindParameters(QueryParameterCollection parameters) {
      if (_statement == null || parameters == null) {
        return;
      }
      // Copied to a list so "?" markers can index it.
      List<QueryParameter> list = new List<QueryParameter>(parameters);
      int position = 0;
      foreach (SqlValueExpression marker in ParameterMarkers(_statement)) {
        QueryParameter match = null;
        // The position counts every marker, named ones included. With markers "@a, ?, @b" the "?"
        // takes the second parameter of the collection.
        if (marker.GetParameterName() == "?") {
          match = position < list.Count ? list[position] : null;
        } else {
          string name = SqlValueExpression.StripParameterPrefix(marker.GetParameterName());
          // With several parameters of the same name, Find returns the first.
          match = list.Find(p => string.Equals(SqlValueExpression.StripParameterPrefix(p.GetName()), name, StringComparison.OrdinalIgnoreCase));
        }
        // A marker with no matching parameter is left untouched, so a value bound by an earlier
        // call stays.
        if (match != null) {
          marker.SetParameterValue(match.GetOriginalValue());
        }
        position++;
      }
    }

    /// <summary>The parameter markers of a statement, in text order.</summary>
    private static IEnumerable<SqlValueExpression> ParameterMarkers(SqlStatement statement) {
      List<SqlValueExpression> markers = new List<SqlValueExpression>();
      CollectMarkers(statement, markers);
      return markers;
    }

    /// <summary>
    /// Markers must come out in text order for positional "?" binding, so each branch walks its
    /// statement clause by clause. Subtypes are tested before their base types (SqlSelectStatement
    /// and SqlXsertStatement before SqlStatement, SqlFormulaColumn before SqlColumn); otherwise the
    /// general branch would take the node and skip its parts.
    /// </summary>
    private static void CollectMarkers(object node, List<SqlValueExpression> markers) {
      if (node == null) {
        return;
      }
      if (node is SqlValueExpression) {
        if (((SqlValueExpression)node).IsParameter()) {
          markers.Add((SqlValueExpression)node);
        }
      } else if (node is SqlSelectStatement) {
        SqlSelectStatement select = (SqlSelectStatement)node;
        foreach (SqlColumn column in select.GetColumns()) {
          CollectMarkers(column, markers);
        }
        foreach (SqlTable table in select.GetTables()) {
          CollectTableMarkers(table, markers);
        }
        CollectMarkers(select.GetCriteria(), markers);
        foreach (SqlExpression expr in select.GetGroupBy()) {
          CollectMarkers(expr, markers);
        }
        CollectMarkers(select.GetHavingClause(), markers);
        foreach (SqlOrderSpec spec in select.GetOrderBy()) {
          CollectMarkers(spec.GetExpr(), markers);
        }
        CollectMarkers(select.GetUnion(), markers);
      } else if (node is SqlXsertStatement) {
        SqlXsertStatement xsert = (SqlXsertStatement)node;
        // With several VALUES rows only the rows are walked. The columns hold just the first row's
        // expressions, so walking both would list those markers twice. With one row the columns
        // carry that row.
        if (xsert.GetValueRows().Size() > 1) {
          foreach (SqlCollection<SqlExpression> row in xsert.GetValueRows()) {
            foreach (SqlExpression expr in row) {
              CollectMarkers(expr, markers);
            }
          }
        } else {
          foreach (SqlColumn column in xsert.GetColumns()) {
            CollectMarkers(column.GetValueExpr(), markers);
          }
        }
        CollectMarkers(xsert.GetSelect(), markers);
        CollectMarkers(xsert.GetCriteria(), markers);
      } else if (node is SqlStatement) {
        SqlStatement statement = (SqlStatement)node;
        if (statement.GetColumns() != null) {
          foreach (SqlColumn column in statement.GetColumns()) {
            CollectMarkers(column.GetValueExpr(), markers);
          }
        }
        CollectMarkers(statement.GetCriteria(), markers);
        if (node is SqlCacheStatement) {
          CollectMarkers(((SqlCacheStatement)node).GetQuery(), markers);
        } else if (node is SqlUpdateStatement) {
          CollectMarkers(((SqlUpdateStatement)node).GetSelect(), markers);
        } else if (node is SqlDeleteStatement) {
          CollectMarkers(((SqlDeleteStatement)node).GetSelect(), markers);
        }
      } else if (node is SqlFormulaColumn) {
        foreach (SqlExpression parameter in ((SqlFormulaColumn)node).GetParameters()) {
          CollectMarkers(parameter, markers);
        }
      } else if (node is SqlColumn) {
        CollectMarkers(((SqlColumn)node).GetValueExpr(), markers);
      } else if (node is SqlCriteria) {
        CollectMarkers(((SqlCriteria)node).GetLeft(), markers);
        CollectMarkers(((SqlCriteria)node).GetRight(), markers);
      } else if (node is SqlCondition) {
        CollectMarkers(((SqlCondition)node).GetLeft(), markers);
        CollectMarkers(((SqlCondition)node).GetRight(), markers);
      } else if (node is SqlConditionNot) {
        CollectMarkers(((SqlConditionNot)node).GetCondition(), markers);
      } else if (node is SqlExpressionList) {
        foreach (SqlExpression item in ((SqlExpressionList)node).GetExprList()) {
          CollectMarkers(item, markers);
        }
      } else if (node is SqlSubQueryExpression) {
        CollectMarkers(((SqlSubQueryExpression)node).GetQuery(), markers);
      }
    }

    /// <summary>A FROM item and the joins after it, in text order.</summary>
    private static void CollectTableMarkers(SqlTable table, List<SqlValueExpression> markers) {
      CollectMarkers(table.GetQuery(), markers);
      if (table.GetNestedJoin() != null) {
        CollectTableMarkers(table.GetNestedJoin(), markers);
      }
      // Joins are chained: each join's table holds the next join. "a JOIN b JOIN c" is walked as
      // b, then c.
      for (SqlJoin join = table.GetJoin(); join != null; join = join.GetTable().GetJoin()) {
        CollectMarkers(join.GetTable().GetQuery(), markers);
        if (join.GetTable().GetNestedJoin() != null) {
          CollectTableMarkers(join.GetTable().GetNestedJoin(), markers);
        }
        CollectMarkers(join.GetCondition(), markers);
      }
    }

    // ------------------------------------------------------------------ statements

    private static readonly HashSet<string> Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
      "SELECT", "WITH", "INSERT", "UPSERT", "UPDATE", "DELETE", "CREATE", "ALTER", "DROP", "CACHE", "GETDELETED", "REPLICATE"
    };

    private void Run(bool throwErrors) {
      SqlToken first = _tokens.LookaheadToken2();
      // && binds tighter than ||, so this reads (known word and identifier token) or ("(" directly
      // followed by SELECT).
      bool known = Known.Contains(first.Value ?? "") && first.Kind == TokenKind.Ident
        || (first.Equals("(") && _tokens.Lookahead(1).Equals("SELECT"));
      // Unsupported text is never thrown, even from Parse. The reason goes into
      // failedParseException and GetStatement() stays null.
      if (!known) {
        failedParseException = new SqlParseException("The statement [" + SqlTokenizer.Describe(first) + " ...] is not supported by the parser.", first.Position);
        return;
      }
      try {
        SqlStatement statement = ParseStatement();
        // One statement per text: a trailing ";" is allowed, and anything after it is an error.
        Accept(";");
        if (!_tokens.EOF()) {
          throw Error("end of statement");
        }
        // Statement and type are set only after the whole text has parsed, so a failure leaves
        // them null and UNKNOWN.
        _statement = statement;
        _type = statement.GetStatementType();
      } catch (SqlParseException e) {
        failedParseException = e;
        if (throwErrors) {
          throw;
        }
      }
    }

    private SqlStatement ParseStatement() {
      SqlToken token = _tokens.LookaheadToken2();
      if (token.Equals("WITH")) {
        return ParseWith();
      }
      if (token.Equals("SELECT") || token.Equals("(")) {
        return ParseSelect();
      }
      if (token.Equals("INSERT")) {
        return ParseXsert(new SqlInsertStatement(_dialect), "INSERT");
      }
      if (token.Equals("UPSERT")) {
        return ParseXsert(new SqlUpsertStatement(_dialect), "UPSERT");
      }
      if (token.Equals("UPDATE")) {
        return ParseUpdate();
      }
      if (token.Equals("DELETE")) {
        return ParseDelete();
      }
      if (token.Equals("CREATE")) {
        return ParseCreate();
      }
      if (token.Equals("ALTER")) {
        return ParseAlter();
      }
      if (token.Equals("DROP")) {
        return ParseDrop();
      }
      if (token.Equals("CACHE")) {
        return ParseCache();
      }
      if (token.Equals("GETDELETED")) {
        return ParseGetDeleted();
      }
      if (token.Equals("REPLICATE")) {
        return ParseReplicate();
      }
      throw Error("a statement");
    }

    /// <summary>WITH name AS (select) [, ...] statement</summary>
    private SqlStatement ParseWith() {
      Expect("WITH");
      SqlCollection<SqlTable> ctes = new SqlCollection<SqlTable>();
      do {
        string name = ReadIdentifier();
        Expect("AS");
        Expect("(");
        SqlQueryStatement query = ParseSelect();
        Expect(")");
        SqlTable cte = new SqlTable(query, name);
        ctes.Add(cte);
      } while (Accept(","));
      // The statement after the CTEs may be of any kind, even another WITH. Each CTE body must be
      // a parenthesised select.
      SqlStatement statement = ParseStatement();
      statement.SetWithClause(ctes);
      return statement;
    }

    private SqlSelectStatement ParseSelect() {
      // A parenthesised select returns the inner statement itself; the parentheses leave no trace.
      if (Accept("(")) {
        SqlSelectStatement inner = ParseSelect();
        Expect(")");
        return inner;
      }
      SqlSelectStatement select = new SqlSelectStatement(_dialect);
      SqlStatement outer = _current;
      _current = select;
      try {
        Expect("SELECT");
        if (Accept("DISTINCT")) {
          select.SetDistinct(true);
        } else {
          Accept("ALL");
        }
        if (Accept("TOP")) {
          select.SetLimit(ReadCount());
        }
        select.SetColumns(ParseSelectList());
        if (Accept("FROM")) {
          ParseFrom(select);
        }
        if (Accept("WHERE")) {
          select.SetCriteria(ParseCondition());
        }
        if (Accept("GROUP")) {
          Expect("BY");
          do {
            select.GetGroupBy().Add(ParseExpression());
          } while (Accept(","));
        }
        if (Accept("HAVING")) {
          select.SetHavingClause(ParseCondition());
        }
        if (Accept("ORDER")) {
          Expect("BY");
          do {
            select.GetOrderBy().Add(ParseOrderSpec());
          } while (Accept(","));
        }
        // Paging and ORDER BY are read before UNION, so they belong to the left select. The right
        // side recurses and takes its own clauses, giving a right-nested chain: "A UNION B UNION
        // ALL C" sets A's union to B and B's union to C.
        ParsePaging(select);
        if (Accept("UNION")) {
          bool all = Accept("ALL");
          select.SetUnion(ParseSelect(), all);
        }
        // Qualifiers are resolved only once FROM has been read, because the select list comes
        // before the tables it names.
        ResolveColumnTables(select);
        return select;
      } finally {
        _current = outer;
      }
    }

    /// <summary>LIMIT n [OFFSET m] | LIMIT m, n | OFFSET m [ROWS] [FETCH {FIRST|NEXT} n ROWS ONLY]</summary>
    private void ParsePaging(SqlQueryStatement select) {
      // The clauses may come in any order and repeat. The last count read wins, overriding a TOP
      // count.
      while (true) {
        if (Accept("LIMIT")) {
          int count = ReadCount();
          // "LIMIT m, n" puts the offset first: "LIMIT 10, 5" skips 10 rows and returns 5.
          if (Accept(",")) {
            select.SetOffset(count);
            count = ReadCount();
          }
          select.SetLimit(count);
        } else if (Accept("OFFSET")) {
          select.SetOffset(ReadCount());
          if (!Accept("ROWS")) {
            Accept("ROW");
          }
        } else if (Accept("FETCH")) {
          if (!Accept("FIRST")) {
            Expect("NEXT");
          }
          select.SetLimit(ReadCount());
          if (!Accept("ROWS")) {
            Expect("ROW");
          }
          Expect("ONLY");
        } else {
          return;
        }
      }
    }

    private int ReadCount() {
      SqlToken token = _tokens.NextToken();
      int value;
      bool negative = false;
      if (token.Equals("-")) {
        negative = true;
        token = _tokens.NextToken();
      }
      // The count must fit an int, so "1.5" or "3000000000" throw. A leading "-" is allowed and
      // gives a negative count.
      if (token.Kind != TokenKind.Number || !int.TryParse(token.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out value)) {
        throw new SqlParseException("Expected a row count but found [" + SqlTokenizer.Describe(token) + "]", token.Position);
      }
      return negative ? -value : value;
    }

    private SqlCollection<SqlColumn> ParseSelectList() {
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      do {
        if (Accept("*")) {
          columns.Add(new SqlWildcardColumn());
          // continue in a do-while still evaluates Accept(","), so "*, a" goes on to the next
          // item. A bare "*" takes no alias.
          continue;
        }
        SqlExpression expr = ParseExpression();
        string alias = ReadAlias();
        columns.Add(AsColumn(expr, alias));
      } while (Accept(","));
      return columns;
    }

    /// <summary>A select-list item as a column: literals become constant columns, other expressions formulas.</summary>
    private static SqlColumn AsColumn(SqlExpression expr, string alias) {
      // Functions, operators and CASE are SqlFormulaColumn, which is a SqlColumn, so they keep
      // their type and only take the alias; a null alias leaves any existing one. Other
      // expressions, such as subqueries and row lists, are wrapped in a one-parameter
      // SubQueryFormula formula.
      SqlColumn column = expr as SqlColumn;
      if (column != null) {
        if (alias != null) {
          column.SetAlias(alias);
        }
        return column;
      }
      SqlValueExpression value = expr as SqlValueExpression;
      if (value != null) {
        return new SqlConstantColumn(alias, value);
      }
      SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
      parameters.Add(expr);
      return new SqlFormulaColumn(SubQueryFormula, alias, parameters);
    }

    /// <summary>[AS] alias, where the alias is an identifier (not a keyword) or a string.</summary>
    private string ReadAlias() {
      if (Accept("AS")) {
        SqlToken token = _tokens.NextToken();
        if (token.Kind != TokenKind.Ident && token.Kind != TokenKind.Str) {
          throw new SqlParseException("Expected an alias but found [" + SqlTokenizer.Describe(token) + "]", token.Position);
        }
        return token.Value;
      }
      SqlToken next = _tokens.LookaheadToken2();
      // Without AS, only an identifier that is quoted or not reserved is taken, so a following
      // FROM, WHERE or JOIN ends the item. A string alias needs AS.
      if (next.Kind == TokenKind.Ident && (IsQuoted(next) || !SqlKeywords.IsReserved(next.Value))) {
        _tokens.NextToken();
        return next.Value;
      }
      return null;
    }

    private bool IsQuoted(SqlToken token) {
      string text = _tokens.GetText();
      // The token's first character in the source text tells whether it was quoted. The bounds
      // check covers positions outside the text.
      return token.Position >= 0 && token.Position < text.Length && (text[token.Position] == '[' || text[token.Position] == '"' || text[token.Position] == '`');
    }

    private SqlOrderSpec ParseOrderSpec() {
      SqlExpression expr = ParseExpression();
      SortOrder order = SortOrder.Asc;
      if (Accept("DESC")) {
        order = SortOrder.Desc;
      } else {
        Accept("ASC");
      }
      if (Accept("NULLS")) {
        if (Accept("FIRST")) {
          return new SqlOrderSpec(expr, order, true, true);
        }
        Expect("LAST");
        return new SqlOrderSpec(expr, order, true, false);
      }
      return new SqlOrderSpec(expr, order);
    }

    /// <summary>FROM item {, item} with the joins that follow each item.</summary>
    private void ParseFrom(SqlSelectStatement select) {
      do {
        SqlTable table = ParseTableWithJoins(select.GetJoins());
        select.AddTable(table);
      } while (Accept(","));
    }

    private SqlTable ParseTableWithJoins(SqlCollection<SqlJoin> joins) {
      SqlTable first = ParseTableRef(joins);
      SqlTable last = first;
      while (true) {
        JoinType type;
        if (!ReadJoinType(out type)) {
          return first;
        }
        SqlTable table = ParseTableRef(joins);
        SqlConditionNode condition = null;
        // CROSS and NATURAL joins never read ON or USING. For other joins both are optional, and
        // the condition is null without them.
        if (type != JoinType.CROSS && type != JoinType.NATURAL) {
          if (Accept("ON")) {
            condition = ParseCondition();
          } else if (Accept("USING")) {
            condition = ParseUsing(last, table);
          }
        }
        SqlJoin join = new SqlJoin(type, table, condition);
        // Each join hangs on the table just before it, not on the first, and is also appended to
        // the flat list in text order. Tables inside a parenthesised join add to the same list.
        last.SetJoin(join);
        joins.Add(join);
        last = table;
      }
    }

    /// <summary>USING (a, b) as the conditions left.a = right.a AND left.b = right.b.</summary>
    private SqlConditionNode ParseUsing(SqlTable left, SqlTable right) {
      Expect("(");
      SqlConditionNode condition = null;
      do {
        string name = ReadIdentifier();
        // The left side is the table just before the join. "a JOIN b USING (id, k)" gives a.id =
        // b.id AND a.k = b.k, and in "a JOIN b JOIN c USING (x)" the condition is b.x = c.x.
        SqlCriteria criteria = new SqlCriteria(new SqlGeneralColumn(left, name), ComparisonType.EQUAL, new SqlGeneralColumn(right, name));
        condition = condition == null ? (SqlConditionNode)criteria : new SqlCondition(condition, SqlLogicalOperator.And, criteria);
      } while (Accept(","));
      Expect(")");
      return condition;
    }

    private bool ReadJoinType(out JoinType type) {
      type = JoinType.INNER;
      if (Accept("JOIN")) {
        return true;
      }
      if (Accept("INNER")) {
        Expect("JOIN");
        return true;
      }
      if (Accept("LEFT")) {
        type = JoinType.LEFT;
      } else if (Accept("RIGHT")) {
        type = JoinType.RIGHT;
      } else if (Accept("FULL")) {
        type = JoinType.FULL;
      } else if (Accept("CROSS")) {
        type = JoinType.CROSS;
        Expect("JOIN");
        return true;
      } else if (Accept("NATURAL")) {
        type = JoinType.NATURAL;
        Expect("JOIN");
        return true;
      } else {
        return false;
      }
      // OUTER is accepted only after LEFT, RIGHT and FULL.
      Accept("OUTER");
      Expect("JOIN");
      return true;
    }

    /// <summary>name [alias] | (select) alias | (table joins) [alias] | function(args) [alias]</summary>
    private SqlTable ParseTableRef(SqlCollection<SqlJoin> joins) {
      if (Accept("(")) {
        // After "(", SELECT or another "(" means a derived table; anything else is a parenthesised
        // join, whose alias is optional.
        if (_tokens.LookaheadToken2().Equals("SELECT") || _tokens.LookaheadToken2().Equals("(")) {
          SqlSelectStatement query = ParseSelect();
          Expect(")");
          return new SqlTable(query, ReadAlias());
        }
        SqlTable inner = ParseTableWithJoins(joins);
        Expect(")");
        return SqlTable.NestedJoin(inner, ReadAlias());
      }
      List<string> parts = ReadDottedName();
      // Only a one-part name followed by "(" is a table function.
      if (parts.Count == 1 && _tokens.LookaheadToken2().Equals("(")) {
        SqlFormulaColumn function = ParseFunctionCall(parts[0]);
        return SqlTable.Function(function, ReadAlias());
      }
      SqlTable table = TableFromParts(parts, null);
      table.SetAlias(ReadAlias());
      return table;
    }

    private SqlTable TableFromParts(List<string> parts, string alias) {
      // Parts are aligned from the right: the last is the table, the one before it the schema, and
      // the first of three the catalog. Empty parts become null, so "cat..t" gives catalog cat, no
      // schema, table t.
      if (parts.Count > 3) {
        throw new SqlParseException("A table name has at most three parts: " + string.Join(".", parts.ToArray()), -1);
      }
      string name = parts[parts.Count - 1];
      string schema = parts.Count >= 2 ? NullIfEmpty(parts[parts.Count - 2]) : null;
      string catalog = parts.Count == 3 ? NullIfEmpty(parts[0]) : null;
      return new SqlTable(catalog, schema, name, alias);
    }

    private static string NullIfEmpty(string text) {
      return string.IsNullOrEmpty(text) ? null : text;
    }

    /// <summary>a[.b[.c]], allowing empty middle parts (cat..table); stops before the .* of a table's wildcard.</summary>
    private List<string> ReadDottedName() {
      List<string> parts = new List<string>();
      parts.Add(ReadIdentifier());
      // An empty middle part ("cat..t") is recorded as "", and the loop then takes the second dot.
      // ".*" is left for the caller.
      while (_tokens.LookaheadToken2().Equals(".") && !_tokens.Lookahead(1).Equals("*")) {
        _tokens.NextToken();
        if (_tokens.LookaheadToken2().Equals(".")) {
          parts.Add("");
          continue;
        }
        parts.Add(ReadIdentifier());
      }
      return parts;
    }

    private string ReadIdentifier() {
      SqlToken token = _tokens.NextToken();
      if (token.Kind != TokenKind.Ident) {
        throw new SqlParseException("Expected a name but found [" + SqlTokenizer.Describe(token) + "]", token.Position);
      }
      return token.Value;
    }

    /// <summary>INSERT|UPSERT INTO t [(cols)] VALUES (..)[, (..)] | SELECT ... [WHERE ..]</summary>
    private SqlStatement ParseXsert(SqlXsertStatement statement, string verb) {
      Expect(verb);
      Expect("INTO");
      _current = statement;
      SqlTable table = TableFromParts(ReadDottedName(), null);
      statement.SetTable(table);
      List<string> names = new List<string>();
      // "(" followed by SELECT is the source query, not a column list. Listed names keep only
      // their last dotted part.
      if (_tokens.LookaheadToken2().Equals("(") && !_tokens.Lookahead(1).Equals("SELECT")) {
        Expect("(");
        do {
          List<string> parts = ReadDottedName();
          names.Add(parts[parts.Count - 1]);
        } while (Accept(","));
        Expect(")");
      }
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      if (Accept("VALUES")) {
        do {
          Expect("(");
          SqlCollection<SqlExpression> row = new SqlCollection<SqlExpression>();
          do {
            row.Add(ParseExpression());
          } while (Accept(","));
          Expect(")");
          // Each row must match the column list in length. Without a list, rows are not compared
          // with each other.
          if (names.Count > 0 && row.Size() != names.Count) {
            throw new SqlParseException("The VALUES row has " + row.Size() + " values for " + names.Count + " columns.", -1);
          }
          statement.AddValueRow(row);
        } while (Accept(","));
        // The columns take the first row's values only; later rows stay in the value rows.
        // names[i] cannot overrun, since every row's length was checked against the list.
        SqlCollection<SqlExpression> firstRow = statement.GetValueRows().Get(0);
        for (int i = 0; i < firstRow.Size(); i++) {
          columns.Add(new SqlGeneralColumn(null, names.Count > 0 ? names[i] : null, null, firstRow.Get(i)));
        }
      } else {
        // Without VALUES the source must be a select, and the listed names become columns without
        // values.
        foreach (string name in names) {
          columns.Add(new SqlGeneralColumn(null, name, null));
        }
        SqlStatement outer = _current;
        statement.SetSelect(ParseSelect());
        _current = outer;
      }
      statement.SetColumns(columns);
      if (Accept("WHERE")) {
        statement.SetCriteria(ParseCondition());
      }
      return statement;
    }

    /// <summary>UPDATE t [alias] SET col = expr, ... [WHERE ..] | UPDATE t (cols) select</summary>
    private SqlStatement ParseUpdate() {
      Expect("UPDATE");
      SqlUpdateStatement statement = new SqlUpdateStatement(_dialect);
      _current = statement;
      SqlTable table = TableFromParts(ReadDottedName(), null);
      statement.SetTable(table);
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      // The batch form is chosen by "(" straight after the table name, so it takes no alias, SET
      // or WHERE, and its columns are not resolved.
      if (_tokens.LookaheadToken2().Equals("(")) {
        // Batch form: UPDATE t (cols) SELECT ... gives the new values of the rows by key.
        Expect("(");
        do {
          List<string> parts = ReadDottedName();
          columns.Add(new SqlGeneralColumn(null, parts[parts.Count - 1], null));
        } while (Accept(","));
        Expect(")");
        statement.SetColumns(columns);
        statement.SetSelect(ParseSelect());
        _current = statement;
        return statement;
      }
      table.SetAlias(ReadAlias());
      Expect("SET");
      do {
        List<string> parts = ReadDottedName();
        Expect("=");
        // Only the last part of a qualified target is kept: "t.col = 1" sets col.
        columns.Add(new SqlGeneralColumn(null, parts[parts.Count - 1], null, ParseExpression()));
      } while (Accept(","));
      statement.SetColumns(columns);
      if (Accept("WHERE")) {
        statement.SetCriteria(ParseCondition());
      }
      ResolveColumnTables(statement);
      return statement;
    }

    /// <summary>DELETE [FROM] t [alias] [WHERE ..] | DELETE FROM t WHERE EXISTS select</summary>
    private SqlStatement ParseDelete() {
      Expect("DELETE");
      Accept("FROM");
      SqlDeleteStatement statement = new SqlDeleteStatement(_dialect);
      _current = statement;
      SqlTable table = TableFromParts(ReadDottedName(), null);
      table.SetAlias(ReadAlias());
      statement.SetTable(table);
      if (Accept("WHERE")) {
        // Only EXISTS followed directly by SELECT, without parentheses, is the batch form. "EXISTS
        // (SELECT ...)" is parsed as an ordinary condition.
        if (_tokens.LookaheadToken2().Equals("EXISTS") && _tokens.Lookahead(1).Equals("SELECT")) {
          // Batch form: DELETE FROM t WHERE EXISTS SELECT ... gives the keys of the rows.
          _tokens.NextToken();
          statement.SetSelect(ParseSelect());
          _current = statement;
          return statement;
        }
        statement.SetCriteria(ParseCondition());
      }
      ResolveColumnTables(statement);
      return statement;
    }

    /// <summary>GETDELETED FROM t [WHERE ..]</summary>
    private SqlStatement ParseGetDeleted() {
      Expect("GETDELETED");
      Expect("FROM");
      SqlGetDeletedStatement statement = new SqlGetDeletedStatement(_dialect);
      _current = statement;
      SqlTable table = TableFromParts(ReadDottedName(), null);
      table.SetAlias(ReadAlias());
      statement.SetTable(table);
      SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
      columns.Add(new SqlWildcardColumn());
      statement.SetColumns(columns);
      if (Accept("WHERE")) {
        statement.SetCriteria(ParseCondition());
      }
      ResolveColumnTables(statement);
      return statement;
    }

    /// <summary>CACHE [WITH TRUNCATE|AUTOCOMMIT [, ...]] [table] select</summary>
    private SqlStatement ParseCache() {
      Expect("CACHE");
      SqlCacheStatement statement = new SqlCacheStatement(_dialect);
      if (Accept("WITH")) {
        do {
          if (Accept("TRUNCATE")) {
            statement.SetTruncate(true);
          } else {
            Expect("AUTOCOMMIT");
            statement.SetAutoCommit(true);
          }
        } while (Accept(","));
      }
      // Anything other than SELECT or "(" here is read as the target table name.
      if (!_tokens.LookaheadToken2().Equals("SELECT") && !_tokens.LookaheadToken2().Equals("(")) {
        statement.SetTable(TableFromParts(ReadDottedName(), null));
      }
      statement.SetQuery(ParseSelect());
      return statement;
    }

    /// <summary>REPLICATE [target] select | REPLICATE target (all rows of the table of that name)</summary>
    private SqlStatement ParseReplicate() {
      Expect("REPLICATE");
      SqlReplicateStatement statement = new SqlReplicateStatement(_dialect);
      if (!_tokens.LookaheadToken2().Equals("SELECT") && !_tokens.LookaheadToken2().Equals("(")) {
        statement.SetTable(TableFromParts(ReadDottedName(), null));
      }
      // With no query after the target, the query is SELECT * FROM that target, using the same
      // SqlTable object.
      if (_tokens.EOF() || _tokens.LookaheadToken2().Equals(";")) {
        SqlSelectStatement all = new SqlSelectStatement(_dialect);
        SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
        columns.Add(new SqlWildcardColumn());
        all.SetColumns(columns);
        all.AddTable(statement.GetTable());
        statement.SetQuery(all);
      } else {
        statement.SetQuery(ParseSelect());
      }
      return statement;
    }

    /// <summary>CREATE TABLE [IF NOT EXISTS] t (definition, ... [, PRIMARY KEY (cols)])</summary>
    private SqlStatement ParseCreate() {
      Expect("CREATE");
      Expect("TABLE");
      SqlCreateTableStatement statement = new SqlCreateTableStatement(_dialect);
      if (Accept("IF")) {
        Expect("NOT");
        Expect("EXISTS");
        statement.SetIfNotExists(true);
      }
      statement.SetTable(TableFromParts(ReadDottedName(), null));
      Expect("(");
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      do {
        if (Accept("PRIMARY")) {
          Expect("KEY");
          Expect("(");
          do {
            string key = ReadIdentifier();
            // PRIMARY KEY (cols) marks only columns defined before it, and a name that matches
            // none is ignored. Key columns become not nullable.
            foreach (SqlColumnDefinition definition in definitions) {
              if (SqlStatement.NamesEqual(definition.ColumnName, key)) {
                definition.IsKey = true;
                definition.IsNullable = false;
              }
            }
          } while (Accept(","));
          Expect(")");
        } else {
          definitions.Add(ParseColumnDefinition());
        }
      } while (Accept(","));
      Expect(")");
      statement.SetColumnDefinition(definitions);
      return statement;
    }

    /// <summary>name type[(size[, scale])] {NOT NULL|NULL|PRIMARY KEY|UNIQUE|AUTOINCREMENT|DEFAULT value}</summary>
    private SqlColumnDefinition ParseColumnDefinition() {
      SqlColumnDefinition definition = new SqlColumnDefinition();
      definition.ColumnName = ReadIdentifier();
      SqlToken type = _tokens.LookaheadToken2();
      // The type is optional: a first word that is a constraint word starts the constraints
      // instead.
      if (type.Kind == TokenKind.Ident && !IsConstraintWord(type)) {
        _tokens.NextToken();
        definition.DataType = type.Value;
        if (Accept("(")) {
          // Size and scale are kept as text, and the size may be MAX.
          definition.ColumnSize = ReadCountOrMax();
          if (Accept(",")) {
            definition.Scale = ReadCount().ToString(CultureInfo.InvariantCulture);
          }
          Expect(")");
        }
      }
      // Constraints may come in any order and repeat; between NULL and NOT NULL the last one wins.
      while (true) {
        if (Accept("NOT")) {
          Expect("NULL");
          definition.IsNullable = false;
        } else if (Accept("NULL")) {
          definition.IsNullable = true;
        } else if (Accept("PRIMARY")) {
          Expect("KEY");
          definition.IsKey = true;
          definition.IsNullable = false;
        } else if (Accept("UNIQUE")) {
          definition.IsUnique = true;
        } else if (Accept("AUTOINCREMENT") || Accept("AUTO_INCREMENT")) {
          definition.AutoIncrement = "AutoIncrement";
        } else if (Accept("IDENTITY")) {
          definition.AutoIncrement = "AutoIncrement";
          if (Accept("(")) {
            // The IDENTITY seed and step are read and discarded.
            ReadCount();
            Expect(",");
            ReadCount();
            Expect(")");
          }
        } else if (Accept("DEFAULT")) {
          // DEFAULT takes one primary term (a literal, name, call or parenthesised expression),
          // rebuilt as text by the builder. An operator expression needs parentheses, e.g.
          // "DEFAULT (1 + 2)".
          definition.DefaultValue = SqlBuilder.CreateBuilder().BuildExpression(ParsePrimary());
        } else {
          return definition;
        }
      }
    }

    private string ReadCountOrMax() {
      if (Accept("MAX")) {
        return "MAX";
      }
      return ReadCount().ToString(CultureInfo.InvariantCulture);
    }

    private static bool IsConstraintWord(SqlToken token) {
      return token.Equals("NOT") || token.Equals("NULL") || token.Equals("PRIMARY") || token.Equals("UNIQUE") || token.Equals("DEFAULT");
    }

    /// <summary>ALTER TABLE [IF EXISTS] t ADD [COLUMN] def {, ...} | ALTER COLUMN def | DROP [COLUMN] name {, ...} | RENAME TO name</summary>
    private SqlStatement ParseAlter() {
      Expect("ALTER");
      Expect("TABLE");
      bool ifExists = false;
      if (Accept("IF")) {
        Expect("EXISTS");
        ifExists = true;
      }
      SqlTable table = TableFromParts(ReadDottedName(), null);
      AlterTableAction action;
      SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
      if (Accept("ADD")) {
        // Each further definition may repeat ADD [COLUMN]; columnWord records only whether COLUMN
        // followed the first ADD.
        bool columnWord = Accept("COLUMN");
        do {
          if (Accept("ADD")) {
            Accept("COLUMN");
          }
          definitions.Add(ParseColumnDefinition());
        } while (Accept(","));
        action = new AddColumnAction(definitions, columnWord, false);
      } else if (Accept("ALTER")) {
        Accept("COLUMN");
        definitions.Add(ParseColumnDefinition());
        action = new AddColumnAction(definitions, true, true);
      } else if (Accept("DROP")) {
        bool columnWord = Accept("COLUMN");
        do {
          if (Accept("DROP")) {
            Accept("COLUMN");
          }
          SqlColumnDefinition definition = new SqlColumnDefinition();
          definition.ColumnName = ReadIdentifier();
          definitions.Add(definition);
        } while (Accept(","));
        action = new DropColumnAction(definitions, columnWord);
      } else if (Accept("RENAME")) {
        Expect("TO");
        action = new ReNameTableAction(TableFromParts(ReadDottedName(), null));
      } else {
        throw Error("ADD, ALTER, DROP or RENAME");
      }
      SqlAlterTableStatement statement = new SqlAlterTableStatement(ifExists, action);
      // The constructor takes no dialect, so it is set here.
      statement.SetDialect(_dialect);
      statement.SetTable(table);
      return statement;
    }

    /// <summary>DROP TABLE [IF EXISTS] t</summary>
    private SqlStatement ParseDrop() {
      Expect("DROP");
      Expect("TABLE");
      SqlDropStatement statement = new SqlDropStatement(_dialect);
      if (Accept("IF")) {
        Expect("EXISTS");
        statement.SetIfExists(true);
      }
      statement.SetTable(TableFromParts(ReadDottedName(), null));
      return statement;
    }

    // ------------------------------------------------------------------ conditions

    internal SqlConditionNode ParseCondition() {
      // NOT binds tighter than AND, and AND tighter than OR, all left-nested. "a OR b AND c" gives
      // OR(a, AND(b, c)).
      SqlConditionNode left = ParseAnd();
      while (Accept("OR")) {
        left = new SqlCondition(left, SqlLogicalOperator.Or, ParseAnd());
      }
      return left;
    }

    private SqlConditionNode ParseAnd() {
      SqlConditionNode left = ParseNot();
      while (Accept("AND")) {
        left = new SqlCondition(left, SqlLogicalOperator.And, ParseNot());
      }
      return left;
    }

    private SqlConditionNode ParseNot() {
      if (Accept("NOT")) {
        return new SqlConditionNot(ParseNot());
      }
      return ParsePredicate();
    }

    private SqlConditionNode ParsePredicate() {
      if (Accept("EXISTS")) {
        Expect("(");
        SqlSelectStatement query = ParseSelect();
        Expect(")");
        return new SqlCriteria(null, ComparisonType.EXISTS, new SqlSubQueryExpression(query));
      }
      // A "(" that does not open a subquery is first tried as a grouped condition such as "(a = 1
      // OR b = 2)". If that attempt throws, or a comparison or arithmetic operator follows its
      // ")", the tokenizer goes back to the mark and the text is read again as an expression, e.g.
      // "(a + b) > 3". Every SqlParseException of the attempt is dropped.
      if (_tokens.LookaheadToken2().Equals("(") && !_tokens.Lookahead(1).Equals("SELECT")) {
        // Either a parenthesised condition or an expression that starts with "(".
        int mark = _tokens.Mark();
        try {
          _tokens.NextToken();
          SqlConditionNode inner = ParseCondition();
          Expect(")");
          if (!StartsComparison(_tokens.LookaheadToken2())) {
            return inner;
          }
        } catch (SqlParseException) {
        }
        _tokens.Reset(mark);
      }
      SqlExpression left = ParseExpression();
      return ParseComparison(left);
    }

    private bool StartsComparison(SqlToken token) {
      if (token.Kind == TokenKind.Symbol) {
        return token.Equals("=") || token.Equals("<>") || token.Equals("!=") || token.Equals("<") || token.Equals(">")
          || token.Equals("<=") || token.Equals(">=") || token.Equals("+") || token.Equals("-") || token.Equals("*")
          || token.Equals("/") || token.Equals("%") || token.Equals("||");
      }
      return token.Equals("IN") || token.Equals("LIKE") || token.Equals("IS") || token.Equals("BETWEEN")
        || (token.Equals("NOT") && !_tokens.Lookahead(1).Equals("EXISTS"));
    }

    private SqlConditionNode ParseComparison(SqlExpression left) {
      // The dialect is asked before the built-in operators. Exactly one token is consumed for a
      // custom operator.
      if (_dialect != null) {
        string custom = _dialect.GetCustomCompareOp(_tokens);
        if (custom != null) {
          _tokens.NextToken();
          return new SqlCriteria(left, custom, ParseExpression());
        }
      }
      SqlToken token = _tokens.NextToken();
      if (token.Kind == TokenKind.Symbol) {
        switch (token.Value) {
          case "=": return new SqlCriteria(left, ComparisonType.EQUAL, ParseExpression());
          case "<>":
          case "!=": return new SqlCriteria(left, ComparisonType.NOT_EQUAL, ParseExpression());
          case ">": return new SqlCriteria(left, ComparisonType.GREATER_THAN, ParseExpression());
          case ">=": return new SqlCriteria(left, ComparisonType.GREATER_THAN_OR_EQUAL, ParseExpression());
          case "<": return new SqlCriteria(left, ComparisonType.LESS_THAN, ParseExpression());
          case "<=": return new SqlCriteria(left, ComparisonType.LESS_THAN_OR_EQUAL, ParseExpression());
        }
      }
      bool not = false;
      if (token.Equals("NOT")) {
        not = true;
        token = _tokens.NextToken();
      }
      if (token.Equals("IN")) {
        return new SqlCriteria(left, not ? ComparisonType.NOT_IN : ComparisonType.IN, ParseInList());
      }
      if (token.Equals("LIKE")) {
        return new SqlCriteria(left, not ? ComparisonType.NOT_LIKE : ComparisonType.LIKE, ParseExpression());
      }
      // The AND between the bounds is consumed here, so it is not read as a logical AND. "x
      // BETWEEN 1 AND 5" gives the two-item list {1, 5}.
      if (token.Equals("BETWEEN")) {
        SqlExpression low = ParseExpression();
        Expect("AND");
        SqlExpression high = ParseExpression();
        return new SqlCriteria(left, not ? ComparisonType.NOT_BETWEEN : ComparisonType.BETWEEN, new SqlExpressionList(new SqlExpression[] { low, high }));
      }
      // "NOT IS" is rejected, and IS takes only NULL or NOT NULL.
      if (!not && token.Equals("IS")) {
        bool isNot = Accept("NOT");
        Expect("NULL");
        return new SqlCriteria(left, isNot ? ComparisonType.IS_NOT : ComparisonType.IS, new SqlValueExpression(SqlValueType.NULL, (string)null));
      }
      // Every predicate needs an operator; a lone expression such as "WHERE flag" ends here with
      // an error.
      throw new SqlParseException("Expected a comparison operator but found [" + SqlTokenizer.Describe(token) + "]", token.Position);
    }

    /// <summary>(select) or (value, ...); the list is always a SqlExpressionList.</summary>
    private SqlExpression ParseInList() {
      Expect("(");
      if (_tokens.LookaheadToken2().Equals("SELECT")) {
        SqlSelectStatement query = ParseSelect();
        Expect(")");
        return new SqlSubQueryExpression(query);
      }
      List<SqlExpression> items = new List<SqlExpression>();
      do {
        items.Add(ParseExpression());
      } while (Accept(","));
      Expect(")");
      // The list is kept even for one value: "x IN (5)" gives a one-item SqlExpressionList, where
      // ParsePrimary would unwrap "(5)" to the bare number.
      return new SqlExpressionList(items.ToArray());
    }

    // ------------------------------------------------------------------ expressions

    /// <summary>One expression, up to the end of the tokenizer's text or a closing token.</summary>
    internal SqlExpression ParseStandaloneExpression() {
      // There is no end-of-text check here; the caller decides what may follow.
      return ParseExpression();
    }

    internal SqlExpression ParseExpression() {
      // ParseTerm (*, /, %) binds tighter than +, - and ||, which share one level. Both loops
      // build left-nested two-parameter formulas named by the operator: "1 + 2 * 3" gives +(1,
      // *(2, 3)), and "a - b - c" gives -(-(a, b), c).
      SqlExpression left = ParseTerm();
      while (true) {
        SqlToken token = _tokens.LookaheadToken2();
        if (token.Kind == TokenKind.Symbol && (token.Value == "+" || token.Value == "-" || token.Value == "||")) {
          _tokens.NextToken();
          left = Operator(token.Value, left, ParseTerm());
        } else {
          return left;
        }
      }
    }

    private SqlExpression ParseTerm() {
      SqlExpression left = ParseUnary();
      while (true) {
        SqlToken token = _tokens.LookaheadToken2();
        if (token.Kind == TokenKind.Symbol && (token.Value == "*" || token.Value == "/" || token.Value == "%")) {
          _tokens.NextToken();
          left = Operator(token.Value, left, ParseUnary());
        } else {
          return left;
        }
      }
    }

    private static SqlExpression Operator(string op, SqlExpression left, SqlExpression right) {
      SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
      parameters.Add(left);
      parameters.Add(right);
      return new SqlFormulaColumn(op, null, parameters);
    }

    private SqlExpression ParseUnary() {
      SqlToken token = _tokens.LookaheadToken2();
      if (token.Kind == TokenKind.Symbol && (token.Value == "-" || token.Value == "+")) {
        _tokens.NextToken();
        SqlToken next = _tokens.LookaheadToken2();
        // A sign directly before a number is folded into the literal: "-5" gives NUMBER "-5" and
        // "+5" gives "5". Any other operand of "-" becomes a one-parameter "-" formula, and a
        // unary "+" is dropped.
        if (next.Kind == TokenKind.Number) {
          _tokens.NextToken();
          return new SqlValueExpression(SqlValueType.NUMBER, token.Value == "-" ? "-" + next.Value : next.Value);
        }
        SqlExpression operand = ParseUnary();
        if (token.Value == "+") {
          return operand;
        }
        SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
        parameters.Add(operand);
        return new SqlFormulaColumn("-", null, parameters);
      }
      return ParsePrimary();
    }

    private SqlExpression ParsePrimary() {
      if (_dialect != null) {
        // The dialect's ReadTerm runs before every built-in rule, literals included.
        SqlExpression term = _dialect.ReadTerm(_tokens);
        if (term != null) {
          return term;
        }
      }
      SqlToken token = _tokens.LookaheadToken2();
      switch (token.Kind) {
        case TokenKind.Number:
          _tokens.NextToken();
          return new SqlValueExpression(SqlValueType.NUMBER, token.Value);
        case TokenKind.Str:
          _tokens.NextToken();
          return new SqlValueExpression(SqlValueType.STRING, token.Value);
        case TokenKind.Param:
          _tokens.NextToken();
          return new SqlValueExpression(token.Value);
        case TokenKind.EOF:
          throw Error("an expression");
      }
      if (token.Equals("(")) {
        _tokens.NextToken();
        if (_tokens.LookaheadToken2().Equals("SELECT")) {
          SqlSelectStatement query = ParseSelect();
          Expect(")");
          return new SqlSubQueryExpression(query);
        }
        List<SqlExpression> items = new List<SqlExpression>();
        do {
          items.Add(ParseExpression());
        } while (Accept(","));
        Expect(")");
        // One expression in parentheses is only grouping and is unwrapped; two or more form a row
        // value list.
        return items.Count == 1 ? items[0] : new SqlExpressionList(items.ToArray());
      }
      if (token.Kind != TokenKind.Ident) {
        throw Error("an expression");
      }
      // Quoted identifiers skip the keyword rules, so [NULL] or "CASE" are read as column names.
      if (!IsQuoted(token)) {
        if (token.Equals("NULL")) {
          _tokens.NextToken();
          return new SqlValueExpression(SqlValueType.NULL, (string)null);
        }
        if (token.Equals("TRUE") || token.Equals("FALSE")) {
          _tokens.NextToken();
          return new SqlValueExpression(SqlValueType.BOOLEAN, token.Equals("TRUE"), true);
        }
        if (token.Equals("CASE")) {
          return ParseCase();
        }
        if (token.Equals("CAST") && _tokens.Lookahead(1).Equals("(")) {
          return ParseCast();
        }
        if ((token.Equals("LEFT") || token.Equals("RIGHT")) && _tokens.Lookahead(1).Equals("(")) {
          // The string functions LEFT(text, n) and RIGHT(text, n) share the join words' names.
          _tokens.NextToken();
          return ParseFunctionCall(token.Value);
        }
        if (SqlKeywords.IsReserved(token.Value)) {
          throw Error("an expression");
        }
      }
      // The last part is the column and the rest name its table. "s.t.c" gives column c of table t
      // in schema s, four parts add a catalog, and a fifth makes TableFromParts throw.
      List<string> parts = ReadDottedName();
      if (parts.Count == 1 && _tokens.LookaheadToken2().Equals("(")) {
        return ParseFunctionCall(parts[0]);
      }
      // ReadDottedName stopped before ".*", so "t.*" becomes a wildcard for table t.
      if (_tokens.LookaheadToken2().Equals(".") && _tokens.Lookahead(1).Equals("*")) {
        _tokens.NextToken();
        _tokens.NextToken();
        return new SqlWildcardColumn(TableFromParts(parts, null));
      }
      string name = parts[parts.Count - 1];
      if (parts.Count == 1) {
        return new SqlGeneralColumn(name);
      }
      parts.RemoveAt(parts.Count - 1);
      return new SqlGeneralColumn(TableFromParts(parts, null), name);
    }

    /// <summary>name([DISTINCT] args | *)</summary>
    private SqlFormulaColumn ParseFunctionCall(string name) {
      Expect("(");
      SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
      // DISTINCT and * may be combined. "f()" gives no parameters, and "COUNT(*)" gives one
      // wildcard parameter.
      bool distinct = Accept("DISTINCT");
      if (Accept("*")) {
        parameters.Add(new SqlWildcardColumn());
      } else if (!_tokens.LookaheadToken2().Equals(")")) {
        do {
          parameters.Add(ParseExpression());
        } while (Accept(","));
      }
      Expect(")");
      SqlFormulaColumn formula = new SqlFormulaColumn(name, null, parameters);
      formula.SetDistinct(distinct);
      return formula;
    }

    /// <summary>CASE [operand] WHEN .. THEN .. [ELSE ..] END, kept as WHEN condition/THEN value pairs.</summary>
    private SqlExpression ParseCase() {
      Expect("CASE");
      SqlExpression operand = null;
      if (!_tokens.LookaheadToken2().Equals("WHEN")) {
        operand = ParseExpression();
      }
      SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
      while (Accept("WHEN")) {
        // A simple CASE turns each WHEN value into "operand = value", with the same operand
        // instance in every criteria. The parameters are WHEN/THEN pairs followed by the ELSE
        // value, so an odd count means an ELSE is present. "CASE x WHEN 1 THEN 'a' ELSE 'b' END"
        // gives [x = 1, 'a', 'b'].
        SqlConditionNode when = operand == null ? ParseCondition() : new SqlCriteria(operand, ComparisonType.EQUAL, ParseExpression());
        Expect("THEN");
        parameters.Add(when);
        parameters.Add(ParseExpression());
      }
      if (parameters.Size() == 0) {
        throw Error("WHEN");
      }
      if (Accept("ELSE")) {
        parameters.Add(ParseExpression());
      }
      Expect("END");
      return new SqlFormulaColumn("CASE", null, parameters);
    }

    /// <summary>CAST(expr AS type[(size[, scale])]); the type is kept as a string parameter.</summary>
    private SqlExpression ParseCast() {
      Expect("CAST");
      Expect("(");
      SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
      parameters.Add(ParseExpression());
      Expect("AS");
      string type = ReadIdentifier();
      if (Accept("(")) {
        type += "(" + ReadCountOrMax();
        if (Accept(",")) {
          type += "," + ReadCount().ToString(CultureInfo.InvariantCulture);
        }
        Expect(")");
        type += ")";
      }
      Expect(")");
      // The type text keeps its size: "DECIMAL(10, 2)" is stored as "DECIMAL(10,2)", and
      // "VARCHAR(MAX)" stays as written.
      parameters.Add(new SqlValueExpression(SqlValueType.STRING, type));
      return new SqlFormulaColumn("CAST", null, parameters);
    }

    // ------------------------------------------------------------------ table references

    /// <summary>
    /// Points each column qualifier (a.col) at the FROM table it names (by alias or name), so
    /// GetTable() gives that table.
    /// </summary>
    private void ResolveColumnTables(SqlStatement statement) {
      List<SqlExpression> all = new List<SqlExpression>();
      if (statement.GetColumns() != null) {
        foreach (SqlColumn column in statement.GetColumns()) {
          all.Add(column);
        }
      }
      all.Add(statement.GetCriteria());
      SqlQueryStatement query = statement as SqlQueryStatement;
      if (query != null) {
        query.CollectExtra(all);
        foreach (SqlOrderSpec spec in query.GetOrderBy()) {
          all.Add(spec.GetExpr());
        }
      }
      foreach (SqlExpression expr in all) {
        Resolve(expr, statement);
      }
    }

    private static void Resolve(SqlExpression expr, SqlStatement statement) {
      if (expr == null) {
        return;
      }
      SqlColumn column = expr as SqlColumn;
      if (column != null) {
        SqlTable table = column.GetTable();
        // Only single-part qualifiers are looked up; names with a catalog or schema, and nested
        // query tables, are kept. A qualifier that names no table stays as it was. Subqueries are
        // not entered, because each was resolved against its own tables when it was parsed.
        if (table != null && table.GetCatalog() == null && table.GetSchema() == null && !table.IsNestedQueryTable()) {
          SqlTable resolved = statement.GetResolvedTable(table.GetName());
          if (resolved != null) {
            column.SetTable(resolved);
          }
        }
        if (column is SqlFormulaColumn) {
          foreach (SqlExpression parameter in ((SqlFormulaColumn)column).GetParameters()) {
            Resolve(parameter, statement);
          }
        }
        Resolve(column.GetValueExpr(), statement);
      } else if (expr is SqlCriteria) {
        Resolve(((SqlCriteria)expr).GetLeft(), statement);
        Resolve(((SqlCriteria)expr).GetRight(), statement);
      } else if (expr is SqlCondition) {
        Resolve(((SqlCondition)expr).GetLeft(), statement);
        Resolve(((SqlCondition)expr).GetRight(), statement);
      } else if (expr is SqlConditionNot) {
        Resolve(((SqlConditionNot)expr).GetCondition(), statement);
      } else if (expr is SqlExpressionList) {
        foreach (SqlExpression item in ((SqlExpressionList)expr).GetExprList()) {
          Resolve(item, statement);
        }
      }
    }

    // ------------------------------------------------------------------ tokens

    private bool Accept(string text) {
      // A quoted identifier never matches a keyword, so [ORDER] or "FROM" can serve as names.
      if (_tokens.LookaheadToken2().Equals(text) && !(_tokens.LookaheadToken2().Kind == TokenKind.Ident && IsQuoted(_tokens.LookaheadToken2()))) {
        _tokens.NextToken();
        return true;
      }
      return false;
    }

    private void Expect(string text) {
      if (!Accept(text)) {
        throw Error("[" + text + "]");
      }
    }

    private SqlParseException Error(string expected) {
      // The position reported is that of the lookahead token, which is not consumed.
      SqlToken token = _tokens.LookaheadToken2();
      return new SqlParseException("Expected " + expected + " but found [" + SqlTokenizer.Describe(token) + "] at position " + token.Position + ".", token.Position);
    }
  }
}
