using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace AssetPaths
{
	/// <summary>
	/// The connection core: its properties, open state and last result, and the running of a
	/// statement. SELECT/INSERT/DELETE run the table script's method, EXEC a procedure script, CACHE
	/// syncs a query into the cache database (CacheLocation or CacheConnection). With
	/// CacheQueryResult a SELECT is answered from the query cache.
	/// </summary>
	internal sealed class DataConnection : ILogger
	{
		/// <summary>
		/// Matches EXEC or EXECUTE, then an optional bracketed name and the rest as argument text.
		/// Singleline lets that text span lines. For "EXEC [GetTweets] id = '5'", group 1 is
		/// GetTweets and group 2 is "id = '5'".
		/// </summary>
		private static readonly Regex ExecPattern = new Regex("^\\s*EXEC(?:UTE)?\\s+\\[?(\\w+)\\]?\\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex ArgumentPattern = new Regex("@?(\\w+)\\s*=\\s*(?:'((?:[^']|'')*)'|([^,\\s]+))");

		private readonly ConnectionBase owner;
		private readonly ConnectionSettings properties = new ConnectionSettings();
		private readonly FunctionResolver functions = new FunctionResolver();
		private Hashtable lastResult = new Hashtable();
		private CacheProvider cacheProvider;
		private ConnectionBase logger;
		private bool open;
		public int trialLimit = -1;

		public DataConnection(ConnectionBase owner) {
			this.owner = owner;
			cacheProvider = new CacheProvider(this);
		}

		public string GetConnectionProperty(string name) { return properties.Get(name); }

		public void SetConnectionProperty(string name, string value) { properties[name] = value; }

		public void SetPropertyValue(string name, object value) { properties[name] = value == null ? null : Convert.ToString(value); }

		public bool IsOpen() { return open; }

		public void Open() { open = true; }

		public void Close() { open = false; }

		public void AttachLogger(ConnectionBase connection) { logger = connection; }

		/// <summary>
		/// Falls back to 60 when Timeout is unset or not a whole number.
		/// </summary>
		public int GetConnectionTimeout() { return (int)TextHelper.ToLong(properties.Get("Timeout"), 60L); }

		// Twitter has no transactions: SupportTransaction is off, so these are never reached.
		public void SetIsolationLevel(int level) { }

		public void BeginTransaction() { }

		public void CommitTransaction() { }

		public void RollbackTransaction() { }

		public Hashtable GetLastResult() { return lastResult; }

		public CacheProvider Qm() { return cacheProvider; }

		public FunctionResolver XX() { return functions; }

		/// <summary>
		/// Each script run gets its own copy, so changes made to the copy leave this connection's
		/// properties as they are.
		/// </summary>
		public ConnectionSettings GetSettings() {
			ConnectionSettings copy = new ConnectionSettings();
			foreach (KeyValuePair<string, string> pair in properties)
				copy[pair.Key] = pair.Value;
			return copy;
		}

		public void Log(int level, string category, string message) {
			// Verbosity defaults to 1, so levels up to 3 reach the logger; with Verbosity 2,
			// levels up to 4 do. Nothing is logged until AttachLogger has run.
			if (logger != null && level <= (int)TextHelper.ToLong(properties.Get("Verbosity"), 1L) + 2)
				logger.RaiseLog(message);
		}

		public void Log(int level, string category, string message, string[] arguments) {
			// The message is formatted only when there are arguments, so braces in a message
			// without arguments stay literal.
			Log(level, category, arguments == null || arguments.Length == 0 ? message : string.Format(message, (object[])arguments));
		}

		/// <summary>Runs one statement: its rows (or null) and the count of rows it touched.</summary>
		public DataTable Execute(string sql, QueryParameterCollection parameters, CommandType commandType, out int rowsAffected) {
			if (!open)
				throw ProviderErrors.FromCode(201);
			rowsAffected = -1;
			Match exec = ExecPattern.Match(sql);
			// A procedure call is recognised by the command type or by EXEC text. With
			// StoredProcedure and no EXEC, the whole trimmed text is the procedure name.
			if (commandType == CommandType.StoredProcedure || exec.Success) {
				Dictionary<string, string> inputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				// Bound parameters go in first, without their leading @. Arguments written in the
				// EXEC text come after and win on the same name, and names compare ignoring case.
				if (parameters != null)
					foreach (QueryParameter parameter in parameters)
						inputs[parameter.GetName().TrimStart('@')] = parameter.GetValueAsString();
				string name = sql.Trim();
				if (exec.Success) {
					name = exec.Groups[1].Value;
					foreach (Match argument in ArgumentPattern.Matches(exec.Groups[2].Value))
						inputs[argument.Groups[1].Value] = argument.Groups[2].Success ? argument.Groups[2].Value.Replace("''", "'") : argument.Groups[3].Value;
				}
				return RunProcedure(name, inputs);
			}
			SqlParser parser = SqlParser.Parse(sql);
			parser.BindParameters(parameters);
			SqlStatement statement = parser.GetStatement();
			if (statement is SqlCacheStatement) {
				SqliteClient target = new SqliteClient("Mono.Data.Sqlite", CacheDatabase());
				// The cache client is made per statement and closed in finally, even when the sync
				// throws. CACHE returns no rows, only the count.
				try {
					IResultSet result = cacheProvider.U(null, target, (SqlCacheStatement)statement, parameters);
					rowsAffected = result.GetRowsAffected();
				} finally {
					target.f();
				}
				return null;
			}
			if (statement is SqlSelectStatement) {
				// Only the text true, in any case, turns the query cache on. The cache is chosen
				// by the access token, so each token has its own results.
				if (string.Equals(properties.Get("CacheQueryResult"), "true", StringComparison.OrdinalIgnoreCase)) {
					IResultSet cached = QueryCache.GetOrCreate(properties.Get("OAuthAccessToken") ?? "").ExecuteQuery(new CacheCommand(parser, this, parameters, 0));
					// A null from the cache falls through to a live read.
					if (cached != null)
						return ((CachedReader)cached).GetTable();
				}
				return ExecuteSelect((SqlSelectStatement)statement);
			}
			DataTable changed;
			if (statement is SqlInsertStatement) {
				Dictionary<string, string> inputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				foreach (SqlColumn column in ((SqlInsertStatement)statement).GetColumns())
					inputs[column.GetColumnName()] = column.GetValueExpr().Evaluate().GetValueAsString(null);
				// INSERT runs the script's POST method, with each column's value evaluated here as
				// the input.
				changed = Script(statement.GetTable().GetName()).Run("POST", inputs, GetSettings());
			} else if (statement is SqlDeleteStatement) {
				Dictionary<string, string> inputs = CollectInputs(((SqlDeleteStatement)statement).GetCriteria());
				changed = Script(statement.GetTable().GetName()).Run("DELETE", inputs, GetSettings());
			} else {
				throw new OperationException("The statement is not supported: " + sql);
			}
			// Only INSERT and DELETE reach this point. Their rows give the count, and the first
			// row becomes the last result.
			rowsAffected = changed.Rows.Count;
			SetLastResult(changed);
			return null;
		}

		private void SetLastResult(DataTable table) {
			// The table is replaced, not cleared, so a result with no rows leaves an empty last
			// result. Keys ignore case.
			lastResult = new Hashtable(StringComparer.OrdinalIgnoreCase);
			if (table.Rows.Count > 0)
				foreach (DataColumn column in table.Columns)
					lastResult[column.ColumnName] = table.Rows[0][column];
		}

		/// <summary>The cache database: CacheConnection, else the CacheLocation file.</summary>
		private string CacheDatabase() {
			// CacheConnection wins over CacheLocation; a location becomes a Data Source connection
			// string.
			string connection = properties.Get("CacheConnection");
			if (!TextHelper.IsEmpty(connection))
				return connection;
			string location = properties.Get("CacheLocation");
			if (TextHelper.IsEmpty(location))
				throw new OperationException("CACHE needs CacheLocation or CacheConnection.");
			return "Data Source=" + location;
		}

		private static TwitterScript Script(string table) {
			TwitterScript script = TwitterScript.GetTable(table);
			if (script == null)
				throw new OperationException("The table " + table + " does not exist.");
			return script;
		}

		private DataTable RunProcedure(string name, Dictionary<string, string> inputs) {
			TwitterScript script = TwitterScript.GetProcedure(name);
			if (script == null)
				throw new OperationException("The procedure " + name + " does not exist.");
			DataTable table = script.Run("", inputs, GetSettings());
			// Input columns are dropped, so a procedure returns only its outputs.
			foreach (ScriptColumn column in script.Columns)
				if (column.IsInput)
					table.Columns.Remove(column.Name);
			return table;
		}

		/// <summary>
		/// A SELECT read live: the conditions name = value give the script its inputs, then the rows
		/// are filtered by the whole WHERE, ordered, limited and cut to the selected columns (the
		/// input columns only when named).
		/// </summary>
		public DataTable ExecuteSelect(SqlQueryStatement select) {
			SqlConditionNode criteria = select.GetCriteria();
			// The script gets only the name = value inputs; the whole WHERE is applied to its rows
			// below.
			DataTable rows = Script(select.GetTable().GetName()).Run("GET", CollectInputs(criteria), GetSettings());
			string filter = "";
			if (criteria != null) {
				SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
				// Parameter values are written into the filter text because a DataView filter
				// takes no parameters. != becomes <>, the form DataView expressions use.
				builder.GetBuildOptions().SetResolveParameterValues(true);
				filter = builder.BuildCriteria(criteria).Replace("!=", "<>");
			}
			List<string> order = new List<string>();
			foreach (SqlOrderSpec spec in select.GetOrderBy())
				order.Add("[" + spec.GetResolvedColumnName() + "]" + (spec.GetOrder() == SortOrder.Desc ? " DESC" : ""));
			// Order columns are bracketed so that names with spaces or reserved words still sort.
			DataView view = new DataView(rows, filter, string.Join(", ", order.ToArray()), DataViewRowState.CurrentRows);

			List<string> names = new List<string>();
			List<string> aliases = new List<string>();
			foreach (SqlColumn column in select.GetColumns()) {
				if (column is SqlWildcardColumn) {
					foreach (DataColumn dataColumn in rows.Columns)
						if (!(bool)dataColumn.ExtendedProperties["input"]) {
							names.Add(dataColumn.ColumnName);
							aliases.Add(dataColumn.ColumnName);
						}
				} else {
					DataColumn dataColumn = rows.Columns[column.GetColumnName()];
					if (dataColumn == null)
						throw new OperationException("The column " + column.GetColumnName() + " does not exist in " + rows.TableName + ".");
					names.Add(dataColumn.ColumnName);
					aliases.Add(column.HasAlias() ? column.GetAlias() : dataColumn.ColumnName);
				}
			}
			// Clone copies the schema without rows, so ImportRow keeps each column's type.
			DataTable result = rows.Clone();
			// A negative offset counts as 0, and a negative limit means no limit. With offset 10
			// and limit 5, rows 10 to 14 of the sorted view are kept.
			int offset = Math.Max(0, select.GetOffset());
			int limit = select.GetLimit();
			for (int i = offset; i < view.Count && (limit < 0 || i < offset + limit); i++)
				result.ImportRow(view[i].Row);
			// Unselected columns go first. The selected ones are then put in select order and
			// renamed to their aliases.
			foreach (DataColumn dataColumn in rows.Columns)
				if (!names.Contains(dataColumn.ColumnName))
					result.Columns.Remove(dataColumn.ColumnName);
			for (int i = 0; i < names.Count; i++) {
				result.Columns[names[i]].SetOrdinal(i);
				result.Columns[names[i]].ColumnName = aliases[i];
			}
			return result;
		}

		/// <summary>The name = value conditions joined by AND (values of parameters resolved).</summary>
		private static Dictionary<string, string> CollectInputs(SqlConditionNode criteria) {
			Dictionary<string, string> inputs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			Collect(criteria, inputs);
			return inputs;
		}

		private static void Collect(SqlConditionNode node, Dictionary<string, string> inputs) {
			// Only AND chains are walked, so an OR branch adds no inputs.
			if (node is SqlCondition && ((SqlCondition)node).GetLogicOp() == SqlLogicalOperator.And) {
				Collect(((SqlCondition)node).GetLeft(), inputs);
				Collect(((SqlCondition)node).GetRight(), inputs);
			} else if (node is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria)node;
				// Only column = value counts. A column repeated in the chain keeps its last value.
				if (criteria.GetOperator() == ComparisonType.EQUAL && criteria.GetLeft() is SqlColumn && criteria.GetRight() is SqlValueExpression)
					inputs[((SqlColumn)criteria.GetLeft()).GetColumnName()] = ((SqlValueExpression)criteria.GetRight()).Evaluate().GetValueAsString(null);
			}
		}
	}
}
