using System;
using EvdeFen.Sql;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace EvdeFen.Sql.Tests {

  /// <summary>
  /// Each statement kind the providers send is parsed, its parts read as the providers read them,
  /// then written back with SqlBuilder and parsed again, which must give the same parts.
  /// </summary>
  [TestClass]
  public class SqlParserTests {

    /// <summary>
    /// The check runs on both the first parse and the reparse of SqlBuilder's output. A part that
    /// the builder drops or changes therefore fails the test.
    /// </summary>
    private static SqlParser RoundTrip(string sql, Action<SqlParser> check) {
      SqlParser parsed = SqlParser.Parse(sql);
      check(parsed);
      string rebuilt = SqlBuilder.CreateBuilder().Build(parsed.GetStatement());
      SqlParser reparsed = SqlParser.Parse(rebuilt);
      check(reparsed);
      return reparsed;
    }

    [TestMethod]
    public void Select_ColumnsJoinsCriteriaGroupingOrderAndPaging() {
      string sql = "SELECT a.Name AS n, COUNT(*) cnt, 1 AS one, a.Price * 2 AS doubled "
        + "FROM [dbo].[Accounts] a LEFT OUTER JOIN Contacts c ON a.Id = c.AccountId "
        + "WHERE a.Type = @type AND (a.Revenue > 100 OR a.Name LIKE 'O''Brien%') "
        + "GROUP BY a.Name HAVING COUNT(*) > 1 ORDER BY n DESC, a.Id LIMIT 10 OFFSET 5";
      SqlParser result = RoundTrip(sql, parser => {
        Assert.AreEqual(StatementType.SELECT, parser.GetStatementType());
        SqlSelectStatement select = (SqlSelectStatement)parser.GetSelect();
        Assert.AreEqual("Accounts", select.GetTableName());
        Assert.AreEqual("dbo", select.GetTable().GetSchema());
        Assert.AreEqual("a", select.GetTable().GetAlias());

        SqlCollection<SqlColumn> columns = select.GetColumns();
        Assert.AreEqual(4, columns.Size());
        Assert.IsInstanceOfType(columns.Get(0), typeof(SqlGeneralColumn));
        Assert.AreEqual("Name", columns.Get(0).GetColumnName());
        Assert.AreEqual("n", columns.Get(0).GetAlias());
        // AreSame requires the column to point at the FROM table object itself, not an equal copy.
        Assert.AreSame(select.GetTable(), columns.Get(0).GetTable(), "a.Name resolves to the FROM table");
        Assert.AreEqual("Accounts", columns.Get(0).GetTableName());
        SqlFormulaColumn count = (SqlFormulaColumn)columns.Get(1);
        Assert.AreEqual("COUNT", count.GetColumnName());
        Assert.AreEqual("cnt", count.GetAlias());
        // COUNT(*) holds its * as a wildcard parameter.
        Assert.IsInstanceOfType(count.GetParameters().Get(0), typeof(SqlWildcardColumn));
        Assert.IsInstanceOfType(columns.Get(2), typeof(SqlConstantColumn));
        Assert.AreEqual("1", columns.Get(2).Evaluate().GetValueAsString(null));
        // a.Price * 2 is a formula column, and its name is the operator "*".
        Assert.AreEqual("*", columns.Get(3).GetColumnName());

        Assert.IsTrue(select.IsJoinQuery());
        SqlJoin join = select.GetJoins().Get(0);
        Assert.AreEqual(JoinType.LEFT, join.GetJoinType());
        Assert.AreEqual("Contacts", join.GetTableName());
        SqlCriteria on = (SqlCriteria)join.GetCondition();
        Assert.AreEqual("Id", on.GetResolvedLeftName());
        Assert.AreEqual("AccountId", on.GetResolvedRightName());
        // The join hangs off the FROM table as well as the join list.
        Assert.AreSame(join, select.GetTable().GetJoin());

        SqlCondition where = (SqlCondition)select.GetCriteria();
        // AND is the root. The parenthesised OR is its right operand.
        Assert.AreEqual(SqlLogicalOperator.And, where.GetLogicOp());
        SqlCriteria type = (SqlCriteria)where.GetLeft();
        Assert.AreEqual(ComparisonType.EQUAL, type.GetOperator());
        Assert.IsTrue(type.IsRightParameter());
        // The parameter name keeps its @.
        Assert.AreEqual("@type", ((SqlValueExpression)type.GetRight()).GetParameterName());
        SqlCondition or = (SqlCondition)where.GetRight();
        Assert.AreEqual(SqlLogicalOperator.Or, or.GetLogicOp());
        SqlCriteria like = (SqlCriteria)or.GetRight();
        Assert.AreEqual("LIKE", like.GetOperatorAsString());
        // The doubled quote in 'O''Brien%' evaluates to a single quote.
        Assert.AreEqual("O'Brien%", like.GetRight().Evaluate().GetValueAsString(null));

        Assert.AreEqual(1, ((SqlSelectStatement)select).GetGroupBy().Size());
        Assert.IsInstanceOfType(((SqlCriteria)select.GetHavingClause()).GetLeft(), typeof(SqlFormulaColumn));
        Assert.AreEqual(2, select.GetOrderBy().Size());
        Assert.AreEqual(SortOrder.Desc, select.GetOrderBy().Get(0).GetOrder());
        // The resolved name of the first ORDER BY item is the select alias n.
        Assert.AreEqual("n", select.GetOrderBy().Get(0).GetResolvedColumnName());
        Assert.AreEqual(SqlOrder.Ascending, select.GetOrderBy().Get(1).GetOrder());
        Assert.AreEqual(10, select.GetLimit());
        Assert.AreEqual(5, select.GetOffset());
      });

      // A source that pages with TOP and named :parameters gets them in its own form.
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      // The first argument quotes names in double quotes, and ":" prefixes parameter markers. With
      // these options, LIMIT 10 becomes TOP 10.
      builder.SetBuildOptions(new RebuildOptions("\"{0}\"", ":", false, true, false, false, false));
      string top = builder.Build(result.GetStatement());
      StringAssert.StartsWith(top, "SELECT TOP 10 \"a\".\"Name\" AS \"n\"");
      StringAssert.Contains(top, "\"a\".\"Type\" = :type");
      Assert.IsFalse(top.Contains("LIMIT"));
    }

    [TestMethod]
    public void Select_WildcardOfATable() {
      RoundTrip("SELECT p.* FROM People p", parser => {
        SqlColumn all = parser.GetSelect().GetColumns().Get(0);
        Assert.IsInstanceOfType(all, typeof(SqlWildcardColumn));
        Assert.AreEqual("People", all.GetTableName());
      });
    }

    [TestMethod]
    public void Insert_ValuesAndSelect() {
      // GetColumns carries the first row's values. GetValueRows holds both rows, and -2.5 stays
      // one literal.
      RoundTrip("INSERT INTO Sheet1 (Id, Name, Amount) VALUES (@p1, 'Ann', -2.5), (@p2, NULL, 3)", parser => {
        SqlInsertStatement insert = parser.GetInsert();
        Assert.AreEqual(StatementType.INSERT, parser.GetStatementType());
        Assert.AreEqual("Sheet1", insert.GetTableName());
        Assert.IsNull(insert.GetSelect());
        SqlCollection<SqlColumn> columns = insert.GetColumns();
        Assert.AreEqual(3, columns.Size());
        Assert.AreEqual("Name", columns.Get(1).GetColumnName());
        Assert.AreEqual("@p1", ((SqlValueExpression)columns.Get(0).GetValueExpr()).GetParameterName());
        Assert.AreEqual("Ann", columns.Get(1).EvaluateValue().GetValueAsString(null));
        Assert.AreEqual("-2.5", columns.Get(2).GetValueExpr().Evaluate().GetValueAsString(null));
        Assert.AreEqual(2, insert.GetValueRows().Size());
        Assert.AreEqual(SqlValueType.NULL, insert.GetValueRows().Get(1).Get(1).Evaluate().GetValueType());
      });
      RoundTrip("INSERT INTO Archive (Id, Name) SELECT Id, Name FROM Accounts WHERE Closed = 1", parser => {
        SqlInsertStatement insert = parser.GetInsert();
        Assert.AreEqual(2, insert.GetColumns().Size());
        SqlQueryStatement select = insert.GetSelect();
        Assert.AreEqual("Accounts", select.GetTableName());
        Assert.AreEqual("Closed", ((SqlCriteria)select.GetCriteria()).GetResolvedLeftName());
      });
    }

    [TestMethod]
    public void Update_SetListAndCriteria() {
      RoundTrip("UPDATE Contacts SET Name = @name, Visits = Visits + 1 WHERE Id IN (1, 2, 3) AND NOT Deleted = 'true'", parser => {
        SqlUpdateStatement update = parser.GetUpdate();
        Assert.AreEqual(StatementType.UPDATE, parser.GetStatementType());
        Assert.AreEqual("Contacts", update.GetTableName());
        Assert.AreEqual("Name", update.GetColumns().Get(0).GetColumnName());
        Assert.AreEqual("@name", ((SqlValueExpression)update.GetColumns().Get(0).GetValueExpr()).GetParameterName());
        SqlFormulaColumn plus = (SqlFormulaColumn)update.GetColumns().Get(1).GetValueExpr();
        Assert.AreEqual("+", plus.GetColumnName());
        SqlCondition where = (SqlCondition)update.GetCriteria();
        SqlCriteria inList = (SqlCriteria)where.GetLeft();
        Assert.AreEqual(ComparisonType.IN, inList.GetOperator());
        // The three IN items evaluate to the text "1,2,3".
        Assert.AreEqual(3, ((SqlExpressionList)inList.GetRight()).GetExprList().Length);
        Assert.AreEqual("1,2,3", inList.GetRight().Evaluate().GetValueAsString(null));
        // NOT applies to the whole comparison Deleted = 'true'.
        Assert.IsInstanceOfType(where.GetRight(), typeof(SqlConditionNot));
        Assert.IsNull(update.GetSelect(), "a plain UPDATE has no batch select");
      });
      // Batch form: the new values come from a select.
      RoundTrip("UPDATE Account (Name, Id) SELECT Name, Id FROM [Account#TEMP]", parser => {
        SqlUpdateStatement update = parser.GetUpdate();
        Assert.AreEqual("Account", update.GetTableName());
        Assert.AreEqual("Id", update.GetColumns().Get(1).GetColumnName());
        Assert.AreEqual("Account#TEMP", update.GetSelect().GetTableName());
      });
    }

    [TestMethod]
    public void Parameters_BoundValuesWrittenAsLiterals() {
      SqlParser parser = SqlParser.Parse("UPDATE Cases SET Status = @status, Note = @note WHERE Id = @ID AND Owner = @owner");
      QueryParameterCollection parameters = new QueryParameterCollection();
      // "note" without @ still binds to @note, and "@id" binds to @ID. @owner is never bound.
      parameters.Add(new QueryParameter("note", 16, "it's done"));
      parameters.Add(new QueryParameter("@status", 16, "Closed"));
      parameters.Add(new QueryParameter("@id", 11, 42));
      parser.BindParameters(parameters);
      SqlBuilder builder = SqlBuilder.CreateBuilder();
      builder.GetBuildOptions().SetResolveParameterValues(true);
      // The quote in "it's done" is doubled in the written literal.
      Assert.AreEqual("UPDATE [Cases] SET [Status] = 'Closed', [Note] = 'it''s done' WHERE [Id] = 42 AND [Owner] = @owner",
        builder.Build(parser.GetStatement()), "an unbound marker stays a marker");
      // Binding also changes what the statement evaluates to, not only the built text.
      Assert.AreEqual("Closed", parser.GetUpdate().GetColumns().Get(0).EvaluateValue().GetValueAsString(null));
      // Without the option the markers stay.
      Assert.AreEqual("UPDATE [Cases] SET [Status] = @status, [Note] = @note WHERE [Id] = @ID AND [Owner] = @owner",
        SqlBuilder.CreateBuilder().Build(parser.GetStatement()));

      // "?" markers take the parameters by position, in text order (joins before WHERE).
      SqlParser positional = SqlParser.Parse("SELECT * FROM a JOIN b ON b.k = a.k AND b.t = ? WHERE a.x = ? AND a.y IN (?, ?)");
      QueryParameterCollection values = new QueryParameterCollection();
      foreach (object value in new object[] { "T", 1, 2, null }) {
        // The four "?" markers are filled in text order. b.t gets "T", a.x gets 1, and the IN list
        // gets 2 and null, which is written as NULL.
        values.Add(new QueryParameter("?", 0, value));
      }
      positional.BindParameters(values);
      SqlBuilder resolving = SqlBuilder.CreateBuilder();
      resolving.GetBuildOptions().SetResolveParameterValues(true);
      StringAssert.EndsWith(resolving.Build(positional.GetStatement()), "[b].[t] = 'T' WHERE [a].[x] = 1 AND [a].[y] IN (2, NULL)");
    }

    [TestMethod]
    public void Criteria_EvaluateFoldsConstants() {
      // WHERE 0=1 (a metadata-only query) is false; a condition on a column is unknown, not false.
      Assert.IsTrue(SqlParser.Parse("SELECT * FROM sys_tables WHERE 0=1").GetSelect().GetCriteria().Evaluate().Equals(false));
      // A comparison on a column is unknown, and AND with a true constant keeps it NULL.
      SqlValue unknown = SqlParser.Parse("SELECT * FROM sys_tables WHERE TableName = 'x' AND 1 = 1").GetSelect().GetCriteria().Evaluate();
      Assert.AreEqual(SqlValueType.NULL, unknown.GetValueType());
      Assert.IsFalse(unknown.Equals(false));
      // A true side, 'abc' LIKE 'a%', makes the OR true even though the other side is unknown.
      Assert.IsTrue(SqlParser.Parse("SELECT * FROM t WHERE TableName = 'x' OR 'abc' LIKE 'a%'").GetSelect().GetCriteria().Evaluate().Equals(true));
      // 2 IN (1, 2) is true. 10 BETWEEN 1 AND 9 is false, so its NOT is true, and 10 > 9 is true.
      Assert.IsTrue(SqlParser.Parse("SELECT * FROM t WHERE 2 IN (1, 2) AND NOT 10 BETWEEN 1 AND 9 AND 10 > 9").GetSelect().GetCriteria().Evaluate().Equals(true));
    }

    [TestMethod]
    public void Delete_Criteria() {
      RoundTrip("DELETE FROM [Main].[Orders] WHERE ShippedDate IS NULL OR Total NOT BETWEEN 10 AND 20", parser => {
        SqlDeleteStatement delete = parser.GetDelete();
        Assert.AreEqual(StatementType.DELETE, parser.GetStatementType());
        Assert.AreEqual("Orders", delete.GetTableName());
        Assert.AreEqual("Main", delete.GetTable().GetSchema());
        SqlCondition or = (SqlCondition)delete.GetCriteria();
        Assert.AreEqual(ComparisonType.IS, ((SqlCriteria)or.GetLeft()).GetOperator());
        SqlCriteria between = (SqlCriteria)or.GetRight();
        Assert.AreEqual(ComparisonType.NOT_BETWEEN, between.GetOperator());
        // Item [1] of the BETWEEN list is the upper bound, 20.
        Assert.AreEqual("20", ((SqlExpressionList)between.GetRight()).GetExprList()[1].Evaluate().GetValueAsString(null));
        Assert.IsNull(delete.GetSelect());
      });
      // An EXISTS without parentheses fills GetSelect and leaves no criteria.
      RoundTrip("DELETE FROM Account WHERE EXISTS SELECT Id FROM [Account#TEMP]", parser => {
        SqlDeleteStatement delete = parser.GetDelete();
        Assert.AreEqual("Account#TEMP", delete.GetSelect().GetTableName());
        Assert.IsNull(delete.GetCriteria());
      });
    }

    [TestMethod]
    public void Upsert_ValuesAndKeyCriteria() {
      RoundTrip("UPSERT INTO Leads (Email, Score) VALUES ('a@b.c', 7) WHERE Email = 'a@b.c'", parser => {
        SqlUpsertStatement upsert = parser.GetUpsert();
        Assert.AreEqual(StatementType.UPSERT, parser.GetStatementType());
        // UPSERT shares the SqlXsertStatement base. Its WHERE gives the key criteria.
        Assert.IsInstanceOfType(parser.GetStatement(), typeof(SqlXsertStatement));
        Assert.AreEqual("Leads", upsert.GetTableName());
        Assert.AreEqual("Score", upsert.GetColumns().Get(1).GetColumnName());
        Assert.AreEqual("7", upsert.GetColumns().Get(1).EvaluateValue().GetValueAsString(null));
        Assert.AreEqual("Email", ((SqlCriteria)upsert.GetCriteria()).GetResolvedLeftName());
      });
    }

    [TestMethod]
    public void Ddl_CreateAlterDropAndCache() {
      // The PRIMARY KEY clause marks Id as a key without adding a fourth definition. Size and
      // scale come back as strings.
      RoundTrip("CREATE TABLE IF NOT EXISTS [cache].[Accounts] ([Id] varchar(36) NOT NULL, Amount decimal(10, 2), Note text, PRIMARY KEY (Id))", parser => {
        SqlCreateTableStatement create = (SqlCreateTableStatement)parser.GetStatement();
        Assert.AreEqual("Accounts", create.GetTableName());
        SqlCollection<SqlColumnDefinition> definitions = create.GetColumnDefinitions();
        Assert.AreEqual(3, definitions.Size());
        Assert.IsTrue(definitions.Get(0).IsKey);
        Assert.IsFalse(definitions.Get(0).IsNullable);
        Assert.AreEqual("36", definitions.Get(0).ColumnSize);
        Assert.AreEqual("decimal", definitions.Get(1).DataType);
        Assert.AreEqual("2", definitions.Get(1).Scale);
        Assert.IsTrue(definitions.Get(2).IsNullable);
      });
      RoundTrip("ALTER TABLE Accounts ADD COLUMN Region varchar(20)", parser => {
        SqlAlterTableStatement alter = (SqlAlterTableStatement)parser.GetStatement();
        Assert.AreEqual(SqlAlterOptions.ADD_COLUMN, alter.GetAlterTableAction().GetAlterOption());
        Assert.AreEqual("Region", alter.GetAlterTableAction().GetColumnDefinitions().Get(0).ColumnName);
      });
      RoundTrip("ALTER TABLE Accounts DROP COLUMN Region", parser => {
        SqlAlterTableStatement alter = (SqlAlterTableStatement)parser.GetStatement();
        Assert.AreEqual(SqlAlterOptions.DROP_COLUMN, alter.GetAlterTableAction().GetAlterOption());
      });
      RoundTrip("ALTER TABLE Accounts RENAME TO Accounts_old", parser => {
        ReNameTableAction rename = (ReNameTableAction)((SqlAlterTableStatement)parser.GetStatement()).GetAlterTableAction();
        Assert.AreEqual("Accounts_old", rename.GetNewTable().GetName());
      });
      RoundTrip("DROP TABLE IF EXISTS [Accounts_old]", parser => {
        SqlDropStatement drop = (SqlDropStatement)parser.GetStatement();
        Assert.IsTrue(drop.IsIfExists());
        Assert.AreEqual("Accounts_old", drop.GetTableName());
      });
      RoundTrip("CACHE WITH TRUNCATE SELECT * FROM [Sales].[Orders]", parser => {
        SqlCacheStatement cache = parser.GetCache();
        Assert.IsTrue(cache.IsTruncate());
        Assert.AreEqual("Orders", cache.GetCacheTable().GetName());
        Assert.IsTrue(((SqlSelectStatement)cache.GetQuery()).IsAsteriskQuery());
      });
    }

    [TestMethod]
    public void SyntaxErrors() {
      SqlParseException error = null;
      try {
        SqlParser.Parse("SELECT Name, FROM Accounts");
      } catch (SqlParseException e) {
        error = e;
      }
      Assert.IsNotNull(error, "a select item missing after a comma is rejected");
      // Position is zero-based. "SELECT Name, " is 13 characters, so 13 points at FROM, the token
      // found where a select item was expected.
      Assert.AreEqual(13, error.Position);
      Assert.ThrowsException<SqlParseException>(() => SqlParser.Parse("SELECT * FROM Accounts WHERE Name = 'open"));
      Assert.ThrowsException<SqlParseException>(() => SqlParser.Parse("UPDATE Accounts SET Name WHERE Id = 1"));
      Assert.ThrowsException<SqlParseException>(() => SqlParser.Parse("SELECT * FROM Accounts LIMIT ten"));

      // Text the parser does not know is kept as it is, with the reason.
      SqlParser pragma = new SqlParser("PRAGMA journal_mode = OFF;", null, StatementType.UNKNOWN);
      Assert.IsNull(pragma.GetStatement());
      Assert.IsNotNull(pragma.failedParseException);
      Assert.AreEqual("PRAGMA journal_mode = OFF;", pragma.GetOriginal());
      Assert.IsFalse(pragma.IsStoredProcedure());
      // EXECUTE gives no statement, but Parse does not throw and marks the text as a stored
      // procedure.
      SqlParser exec = SqlParser.Parse("EXECUTE CreateSchema TableName = 'Orders'");
      Assert.IsNull(exec.GetStatement());
      Assert.IsTrue(exec.IsStoredProcedure());
    }

    /// <summary>A dialect with the compare operator MATCHES, peeked as the providers' dialects do.</summary>
    private sealed class MatchesDialect : Dialect {
      public override string GetCustomCompareOp(SqlTokenizer tokenizer) {
        // Returning null for any other token lets the parser go on with its own operators.
        return tokenizer.LookaheadToken2().Equals("MATCHES") ? "MATCHES" : null;
      }
    }

    [TestMethod]
    public void Dialect_CustomCompareOperator() {
      string sql = "SELECT * FROM Mail WHERE Subject MATCHES 'invoice'";
      // Without the dialect, MATCHES is a syntax error.
      Assert.ThrowsException<SqlParseException>(() => SqlParser.Parse(sql));
      SqlParser.RegisterDialectProcessor(new MatchesDialect());
      try {
        RoundTrip(sql, parser => {
          SqlCriteria criteria = (SqlCriteria)parser.GetSelect().GetCriteria();
          Assert.AreEqual(ComparisonType.CUSTOM, criteria.GetOperator());
          Assert.AreEqual("MATCHES", criteria.GetOperatorAsString());
          Assert.AreEqual("invoice", criteria.GetRight().Evaluate().GetValueAsString(null));
        });
      } finally {
        // Registration is static. Passing null restores plain parsing, so later tests are not
        // affected.
        SqlParser.RegisterDialectProcessor(null);
      }
    }
  }
}
