using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace FacebookConnector {
  /// <summary>
  /// The bottom of the data access chain: turns a statement into the registry operation of its
  /// table (SELECT, INSERT, UPDATE, DELETE) or procedure (EXEC), runs it with the table's inputs and
  /// the statement's values, follows rows@next for the further pages and returns the rows.
  /// </summary>
  internal class RootDataSource : ProxyIDataAccess {
    private ApiConnection connection;

    public RootDataSource(IDataAccess next) : base(next) {
    }

    public override DbOption GetDbOption() { return OperationRegistry.OptionBuilder.Build(); }
    public override void SetConnection(IDataConnection connection) { this.connection = (ApiConnection)connection; }
    /// <summary>
    /// Every request commits on its own. The setters ignore their value, and the transaction calls
    /// always throw.
    /// </summary>
    public override bool GetAutoCommit() { return true; }
    public override void SetAutoCommit(bool autoCommit) { }
    public override void BeginTransaction() { throw new NotSupportedException("Transactions are not supported."); }
    public override void CommitTransaction() { throw new NotSupportedException("Transactions are not supported."); }
    public override void RollbackTransaction() { throw new NotSupportedException("Transactions are not supported."); }
    public override int GetIsolationLevel() { return 0; }
    public override void SetIsolationLevel(int isolationLevel) { }
    public override string[] GetCatalogs() { return new string[] { connection.GetCatalogName() }; }
    public override SchemaInfo[] GetSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo(connection.GetCatalogName(), connection.GetSchemaName(), null) }; }
    public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return connection.GetTables(catalogName, schemaName, tableName); }
    public override TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return connection.GetViews(catalogName, schemaName, tableName); }
    public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return connection.GetColumns(catalogName, schemaName, tableName); }
    public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return new IndexInfo[0]; }
    public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return connection.GetProcedures(catalogName, schemaName, procedureName); }
    public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return connection.GetProcedureParameters(catalogName, schemaName, procedureName); }
    public override IResultSet PrepareQuery(SQLQuery query) { return null; }
    public override void Connect() { }
    public override void Disconnect() { }
    /// <summary>
    /// This is the end of the chain; nothing sits below it.
    /// </summary>
    public override IDataAccess GetNext() { return null; }

    public override void TestConnection() {
      // The test passes when the operation runs without throwing. -1 means no row limit.
      Run("MELMETRO.FACEBOOKADOOPS.TESTCONNECTION", NewInputs(), null, null, -1);
    }

    private EntityRecord NewInputs() {
      EntityRecord inputs = new EntityRecord();
      ConnectionHelper.FillInputs(connection, inputs);
      return inputs;
    }

    /// <summary>Runs a registry operation, page after page while it leaves rows@next.</summary>
    internal List<EntityRecord> Run(string operationName, EntityRecord inputs, SqlParser parser, QueryParameterCollection parameters, int maxRows) {
      System.Type type = OperationRegistry.OperationTypes.d(operationName);
      // All pages of one Run share these objects.
      KeyValueStore<string, object> objects = new KeyValueStore<string, object>();
      objects.P("connection", connection);
      objects.P("query", parser);
      objects.P("parameters", parameters);
      objects.P("language.service", new LanguageService());
      List<EntityRecord> rows = new List<EntityRecord>();
      string next = null;
      while (true) {
        int before = rows.Count;
        // A new operation instance is created for every page. The inputs are copied into each
        // ParamSource, and rows.Add collects the rows.
        IOperation operation = (IOperation)Activator.CreateInstance(type);
        operation.Execute(new ParamSource(new EntityRecord(inputs), objects, rows.Add));
        // The cursor comes from the last row this page added. A page with no rows gives null,
        // which ends the loop.
        string last = rows.Count > before ? rows[rows.Count - 1].eZ("rows@next") : null;
        // The loop stops on no cursor, or on the same cursor twice, which would otherwise repeat
        // forever. It also stops once maxRows is reached. Pages of 25 with maxRows 40 stop after
        // 50 rows; FacebookResultSet trims that to 40.
        if (StringUtil.wb(last) || last == next || (maxRows > 0 && rows.Count >= maxRows)) {
          return rows;
        }
        next = last;
        // The next page's inputs carry the cursor under rows@next.
        inputs.rB("rows@next", next);
      }
    }

    private static string ValueOf(SqlExpression expression) {
      // A missing value expression gives null.
      return expression == null ? null : expression.Evaluate().GetValueAsString(null);
    }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      SqlParser parser = query.GetQuery();
      SqlStatement statement = parser.GetStatement();
      if (statement == null) {
        // Text the parser returns no statement for is treated as EXEC.
        return ExecuteProcedure(parser.GetOriginal(), parameters);
      }
      SchemaScripts.TableScript table = SchemaScripts.Find(statement.GetTableName());
      if (table == null) {
        throw new FacebookException("", "Table not found: " + statement.GetTableName());
      }
      EntityRecord inputs = NewInputs();
      StringUtil.GE(table.Inputs, inputs, false);
      string operation;
      switch (parser.GetStatementType()) {
        case StatementType.SELECT:
          operation = table.SelectOperation;
          break;
        case StatementType.INSERT:
          operation = "MELMETRO.FACEBOOKADOOPS.INSERTOPERATION";
          SqlCollection<SqlColumn> columns = statement.GetColumns();
          for (int i = 0; i < columns.Size(); i++) {
            inputs.rB(columns.Get(i).GetColumnName(), ValueOf(columns.Get(i).GetValueExpr()));
          }
          break;
        case StatementType.UPDATE:
        case StatementType.DELETE:
          operation = parser.GetStatementType() == StatementType.UPDATE ? "MELMETRO.FACEBOOKADOOPS.UPDATEOPERATION" : "MELMETRO.FACEBOOKADOOPS.DELETEOPERATION";
          if (statement.GetColumns() != null) {
            foreach (SqlColumn column in statement.GetColumns()) {
              inputs.rB(column.GetColumnName(), ValueOf(column.GetValueExpr()));
            }
          }
          ValueList<string> ids = new ValueList<string>();
          if (statement.GetCriteria() != null) {
            ColumnMetadata.yS(statement.GetCriteria(), ids, "Id");
          }
          // Exactly one Id value is required. No WHERE, or "Id IN ('1','2')", throws.
          if (ids.E() != 1) {
            throw new FacebookException("", "An Id (WHERE Id = ...) is required to update or delete.");
          }
          inputs.rB("ID", ids.rm(0));
          break;
        default:
          throw new FacebookException("", "The statement is not supported: " + parser.GetOriginal());
      }
      List<EntityRecord> rows = Run(operation, inputs, parser, parameters, maxRows);
      List<ColumnInfo> result = new List<ColumnInfo>();
      ColumnInfo[] all = connection.GetColumns(null, null, table.Name);
      // Statements that are not queries always report every column of the table.
      bool star = !(statement is SqlQueryStatement) || ((SqlQueryStatement)statement).IsAsteriskQuery();
      foreach (ColumnInfo column in all) {
        if (star || StringUtil.id(column.GetColumnName(), "Id") && parser.GetStatementType() != StatementType.SELECT || statement.GetColumns().ToArray().Length == 0) {
          result.Add(column);
        }
      }
      // Explicit select lists add columns in select order. A name the table lacks throws.
      if (!star && parser.GetStatementType() == StatementType.SELECT) {
        foreach (SqlColumn selected in statement.GetColumns()) {
          ColumnInfo column = Array.Find(all, c => StringUtil.id(c.GetColumnName(), selected.GetColumnName()));
          if (column == null) {
            throw new FacebookException("", "Column not found: " + selected.GetColumnName());
          }
          result.Add(column);
        }
      }
      // SELECT reports -1. Other statements report at least 1, even when the operation returned no
      // rows.
      int affected = parser.GetStatementType() == StatementType.SELECT ? -1 : Math.Max(1, rows.Count);
      return new FacebookResultSet(result.ToArray(), rows, affected, maxRows);
    }

    /// <summary>EXEC[UTE] Name [@]Input = 'value' | @parameter, ...</summary>
    private IResultSet ExecuteProcedure(string text, QueryParameterCollection parameters) {
      // Matches EXEC or EXECUTE, a name with optional brackets, and the rest as inputs, with a
      // trailing ";" dropped. For example, "EXEC [P] @A = 'x';" gives P and "@A = 'x'".
      Match match = Regex.Match(text ?? "", @"^\s*EXEC(?:UTE)?\s+\[?(\w+)\]?\s*(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
      string operation = match.Success ? SchemaScripts.FindProcedure(match.Groups[1].Value) : null;
      if (operation == null) {
        throw new FacebookException("", "The statement is not supported: " + text);
      }
      EntityRecord inputs = NewInputs();
      // Each input is an optional "@", a name and "=", then one of: a quoted string with '' for a
      // quote, an @parameter, or a bare token up to a comma or space. For example, N = 'it''s'
      // gives it's.
      foreach (Match input in Regex.Matches(match.Groups[2].Value, @"@?(\w+)\s*=\s*(?:'((?:[^']|'')*)'|(@\w+)|([^,\s]+))")) {
        string value = input.Groups[2].Success ? input.Groups[2].Value.Replace("''", "'") : input.Groups[4].Value;
        if (input.Groups[3].Success) {
          value = null;
          // The parameter is matched by name with any leading "@" ignored. If several match, the
          // last one wins. With no match, the value is null.
          foreach (QueryParameter parameter in parameters ?? new QueryParameterCollection()) {
            if (StringUtil.id(parameter.GetName().TrimStart('@'), input.Groups[3].Value.TrimStart('@'))) {
              value = parameter.GetValueAsString();
            }
          }
        }
        inputs.rB(input.Groups[1].Value, value);
      }
      List<EntityRecord> rows = Run(operation, inputs, null, parameters, -1);
      List<ColumnInfo> columns = new List<ColumnInfo>();
      foreach (EntityRecord row in rows) {
        foreach (string name in row.em()) {
          if (!columns.Exists(c => StringUtil.id(c.GetColumnName(), name))) {
            // Procedures declare no outputs, so the columns come from the row keys in first-seen
            // order. Each is typed String with length 2000.
            columns.Add(new ColumnInfo(name, (int)System.Data.DbType.String, 2000));
          }
        }
      }
      return new FacebookResultSet(columns.ToArray(), rows, -1, -1);
    }
  }

  /// <summary>Rows of an operation read by the columns of the table (or procedure outputs).</summary>
  internal class FacebookResultSet : ISPResultSet {
    private ColumnInfo[] columns;
    private List<EntityRecord> rows;
    private int affected;
    /// <summary>
    /// The position starts before the first row, so the first Next moves to row 0.
    /// </summary>
    private int position = -1;

    public FacebookResultSet(ColumnInfo[] columns, List<EntityRecord> rows, int affected, int maxRows) {
      this.columns = columns;
      // Run can overshoot maxRows by part of a page, so the list is cut back here.
      this.rows = maxRows > 0 && rows.Count > maxRows ? rows.GetRange(0, maxRows) : rows;
      this.affected = affected;
    }

    public void AddNextPageWatcher(INextPageWatcher watcher) { }
    public bool Previous() { return --position >= 0; }
    public bool Next() { return ++position < rows.Count; }
    /// <summary>
    /// The position is set even when out of range. In that case the method returns false.
    /// </summary>
    public bool Absolute(int row) { position = row; return row >= 0 && row < rows.Count; }
    public void Close() { }
    public ColumnInfo[] GetMetadata() { return columns; }
    public object GetValue(int columnIndex) { return rows[position].eZ(columns[columnIndex].GetColumnName()); }
    public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
    public int GetColumnCount() { return columns.Length; }
    public int GetRowsAffected() { return affected; }

    public object GetOutputValue(string parameterName, int sqlType) {
      // Output values are read from the last row. With no rows the result is null.
      return rows.Count == 0 ? null : rows[rows.Count - 1].eZ(parameterName);
    }
  }

  /// <summary>Hands every call on to the root (the HTTP transport lives in the operations).</summary>
  internal class TransportLayer : ProxyIDataAccess {
    public TransportLayer(IDataAccess next) : base(next) {
    }
  }

  /// <summary>Keeps the columns of each table once read.</summary>
  internal class SchemaLayer : ProxyIDataAccess {
    private KeyValueStore<string, ColumnInfo[]> columns = new KeyValueStore<string, ColumnInfo[]>();

    public SchemaLayer(IDataAccess next) : base(next) {
    }

    public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
      lock (columns) {
        // A null table name is cached under "". The first result read is kept for the life of the
        // layer.
        if (!columns.ContainsKey(tableName ?? "")) {
          columns.P(tableName ?? "", _next.GetColumns(catalogName, schemaName, tableName));
        }
        return columns.d(tableName ?? "");
      }
    }
  }

  /// <summary>Refuses what the Graph API can't answer (DbOptions.QueryEvaluation) and applies LIMIT.</summary>
  internal class QueryLayer : ProxyIDataAccess {
    public QueryLayer(IDataAccess next) : base(next) {
    }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      IQueryEvaluation evaluation = (IQueryEvaluation)OperationRegistry.OptionBuilder.GetConfigAsObject(DbOptions.QueryEvaluation);
      IQueryEvaluationResult result = evaluation.CanExecute(query);
      // ResultInfo.None means the evaluation cannot run the query at all.
      if (result.GetResultInfo() == ResultInfo.None) {
        throw new FacebookException("", "The query is not supported: " + query);
      }
      SqlQueryStatement select = query.GetQuery().GetStatementType() == StatementType.SELECT ? query.GetQuery().GetSelect() : null;
      // LIMIT only narrows the row limit. LIMIT 10 with maxRows 0 gives 10, while LIMIT 10 with
      // maxRows 5 stays 5.
      if (select != null && select.GetLimit() > 0 && (maxRows <= 0 || select.GetLimit() < maxRows)) {
        maxRows = select.GetLimit();
      }
      // The query passed on is the one the evaluation returns, not the one received.
      return _next.ExecuteQuery(result.GetExecutableQuery(), parameters, maxRows);
    }
  }

  /// <summary>Binds the parameter values to the markers of the statement.</summary>
  internal class NormalizationLayer : ProxyIDataAccess {
    public NormalizationLayer(IDataAccess next) : base(next) {
    }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      // Binding runs only for parsed statements. EXEC text has no statement, and ExecuteProcedure
      // resolves its @references itself.
      if (parameters != null && query.GetQuery().GetStatement() != null) {
        query.GetQuery().BindParameters(parameters);
      }
      return _next.ExecuteQuery(query, parameters, maxRows);
    }
  }

  /// <summary>Runs the queries the QuerySlicer splits a query into (Pages ... Id IN (...)) and joins their rows.</summary>
  internal class PagesQueryProxy : ProxyIDataAccess {
    private ApiConnection connection;

    public PagesQueryProxy(IDataAccess next) : base(next) {
    }

    public override void SetConnection(IDataConnection connection) {
      this.connection = (ApiConnection)connection;
      _next.SetConnection(connection);
    }

    public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
      // Values are bound before splitting, so the parts carry them and can run without parameters.
      if (parameters != null && query.GetQuery().GetStatement() != null) {
        query.GetQuery().BindParameters(parameters);
      }
      PagesQuerySplitter splitter = (PagesQuerySplitter)OperationRegistry.OptionBuilder.GetConfigAsObject(DbOptions.QuerySlicer);
      SQLQuery[] queries = splitter.Split(connection, query);
      // When the splitter returns the query itself, it passes through with its parameters and
      // maxRows.
      if (queries.Length == 1 && queries[0] == query) {
        return _next.ExecuteQuery(query, parameters, maxRows);
      }
      List<EntityRecord> rows = new List<EntityRecord>();
      ColumnInfo[] columns = null;
      foreach (SQLQuery part in queries) {
        // Each part runs without a limit. maxRows is applied once, to the joined rows.
        IResultSet result = _next.ExecuteQuery(part, null, -1);
        // The joined set reports the metadata of the last part.
        columns = result.GetMetadata();
        while (result.Next()) {
          EntityRecord row = new EntityRecord();
          for (int i = 0; i < columns.Length; i++) {
            row.rB(columns[i].GetColumnName(), (string)result.GetValue(i));
          }
          rows.Add(row);
        }
      }
      return new FacebookResultSet(columns, rows, -1, maxRows);
    }
  }
}
