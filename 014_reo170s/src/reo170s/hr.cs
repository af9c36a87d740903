using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace reo170s
{
	/// <summary>
	/// Source layer of the data access chain: runs the operation the registry (YIn) names for a statement's table
	/// (Mailboxes, any other table = a mailbox's messages, SYSTABLES, SYSTABLECOLUMNS, EXECUTEOPERATION) and hands
	/// on the rows it pushes.
	/// </summary>
	internal class hr : ProxyIDataAccess
	{
		private readonly Dictionary<string, ColumnInfo[]> columns = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);

		public hr(IDataAccess next) : base(next) { }

		internal static List<IUs> Run(IDataConnection connection, string key, SqlParser parser, string action, IUs input) {
			// The type is found under the key with a fixed prefix, and each call makes a new
			// operation instance.
			IX operation = (IX)Activator.CreateInstance(YIn.n["MELMETRO.EMAILADOOPS." + key]);
			Iee context = new Iee(connection, parser, action, input);
			operation.ff(context);
			// These are the copies tr stores, because the top-level context has no push callback.
			return context.rows;
		}

		public override void SetConnection(IDataConnection connection) { _connection = connection; }
		public override DbOption GetDbOption() { return YIn.s.Build(); }
		/// <summary>
		/// There are no transactions, so autocommit is always reported and the transaction and
		/// connect calls do nothing.
		/// </summary>
		public override bool GetAutoCommit() { return true; }
		public override void SetAutoCommit(bool autoCommit) { }
		public override void BeginTransaction() { }
		public override void CommitTransaction() { }
		public override void RollbackTransaction() { }
		public override int GetIsolationLevel() { return 0; }
		public override void SetIsolationLevel(int isolationLevel) { }
		public override void Connect() { }
		public override void Disconnect() { }

		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
			List<TableInfo> tables = new List<TableInfo>();
			IUs input = new IUs();
			if (!nL.Xp(_connection.GetConnectionProperty("Tables"))) {
				// The names are split on commas, trimmed and stripped of empties. They are then
				// passed as one "Tables" value per index.
				string[] names = nL.Dq(_connection.GetConnectionProperty("Tables"), ",");
				for (int i = 0; i < names.Length; i++) input.fH("Tables", names[i], i);
			}
			foreach (IUs row in Run(_connection, "SYSTABLES", null, "Get", input)) {
				// A null or empty tableName keeps every table; otherwise the names are matched
				// ignoring case.
				if (!nL.Xp(tableName) && !Irc.k(tableName, row.cb("TableName"))) continue;
				Dictionary<string, string> extra = new Dictionary<string, string>();
				extra["other:FullTableName"] = nL.Dp(row.cb("other:FullTableName"), row.cb("TableName"));
				tables.Add(new TableInfo(null, null, row.cb("TableName"), "TABLE", null, null, false, extra));
			}
			return tables.ToArray();
		}

		public override TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return new SpInfo[0]; }
		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }

		/// <summary>The columns of a mailbox table (SYSTABLECOLUMNS); the Mailboxes table's columns are the ones its rows carry.</summary>
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
			// With no columns here, hs derives the Mailboxes columns from the rows themselves.
			if (Irc.k(tableName, "Mailboxes")) return new ColumnInfo[0];
			ColumnInfo[] result;
			// Results are cached for the life of this layer, keyed ignoring case, with null stored
			// as "".
			if (columns.TryGetValue(tableName ?? "", out result)) return result;
			IUs input = new IUs();
			input.qr("tablename", tableName);
			List<ColumnInfo> list = new List<ColumnInfo>();
			foreach (IUs row in Run(_connection, "SYSTABLECOLUMNS", null, "Get", input)) {
				Dictionary<string, string> extra = new Dictionary<string, string>();
				extra[YtG.Y] = row.cb(YtG.Y);
				extra["values"] = row.cb("Values");
				extra["IsPseudoColumn"] = row.cb("IsPseudoColumn");
				string type = row.cb("SystemDataType");
				// Only exactly "datetime" and "int" get their own type; every other type name is
				// read as text.
				DbType dbType = type == "datetime" ? DbType.DateTime : type == "int" ? DbType.Int32 : DbType.String;
				// A missing size means 2000. A non-numeric size throws.
				int size = nL.Xp(row.cb("ColumnSize")) ? 2000 : nL.XO(row.cb("ColumnSize"));
				list.Add(new ColumnInfo(list.Count, null, null, null, tableName, row.cb("ColumnName"), (int)dbType, size, 0, 0, type,
					false, true, false, true, nL.s(row.cb("IsReadOnly"), false), nL.s(row.cb("IsKey"), false), false, row.cb("Description"), null, extra));
			}
			result = list.ToArray();
			columns[tableName ?? ""] = result;
			return result;
		}

		/// <summary>Connects and logs in with the connection's protocol (the imapConnect / popConnect operation).</summary>
		public override void TestConnection() {
			IUs input = new IUs();
			// "POP" in any case selects popConnect, and everything else selects imapConnect.
			input.qr("Operation", Irc.k(_connection.GetConnectionProperty("Protocol"), "POP") ? "popConnect" : "imapConnect");
			Run(_connection, "EXECUTEOPERATION", null, "Get", input);
		}

		/// <summary>
		/// Runs the statement at once, with no parameters and no row limit.
		/// </summary>
		public override IResultSet PrepareQuery(SQLQuery query) { return ExecuteQuery(query, null, -1); }

		/// <summary>
		/// The statement's values as the operation's input: "table", the column values of INSERT/UPDATE, the
		/// column = value criteria of WHERE (AND only), the parameters of a procedure; then runs the operation.
		/// </summary>
		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
			SqlParser parser = query.GetQuery();
			SqlStatement statement = parser.GetStatement();
			IUs input = new IUs();
			string key;
			string action = "Get";
			if (statement == null) {
				if (!parser.IsStoredProcedure()) throw new nY("EmailError", "The statement could not be parsed: " + parser.GetOriginal());
				key = "EXECUTEOPERATION";
				if (parameters != null) {
					// Leading @ and : are stripped from the name. A later parameter with the same
					// name replaces an earlier one.
					foreach (QueryParameter parameter in parameters) input.qr(parameter.GetName().TrimStart('@', ':'), Convert.ToString(parameter.GetOriginalValue(), CultureInfo.InvariantCulture));
				}
			} else {
				StatementType type = statement.GetStatementType();
				action = type == StatementType.INSERT ? "Post" : type == StatementType.UPDATE ? "Merge" : type == StatementType.DELETE ? "Delete" : "Get";
				input.qr("table", statement.GetTableName());
				if (type == StatementType.INSERT || type == StatementType.UPDATE) {
					foreach (SqlColumn column in statement.GetColumns()) {
						SqlExpression value = column.GetValueExpr();
						// Values that cannot be evaluated on their own, such as expressions over
						// columns, are left out of the input.
						if (value != null && value.IsEvaluatable()) input.qr(column.GetColumnName(), Text(value.Evaluate()));
					}
				}
				// Runs after the column values, so a WHERE value for the same name replaces the
				// value being set.
				Criteria(statement.GetCriteria(), input);
				key = Irc.k(statement.GetTableName(), "Mailboxes") ? "MAILBOXES" : "MAILMESSAGES";
			}
			return new YRs(Run(_connection, key, parser, action, input));
		}

		private static string Text(SqlValue value) {
			// NULL becomes "", which cf and hs.Value then treat as absent.
			if (value.GetValueType() == SqlValueType.NULL) return "";
			object raw = value.GetValueAsString(null);
			return raw == null ? "" : raw.ToString();
		}

		private static void Criteria(SqlConditionNode node, IUs input) {
			// Only AND branches are descended. OR and NOT subtrees add nothing to the input and
			// are left to hs.
			if (node is SqlCondition && ((SqlCondition)node).GetLogicOp() == SqlLogicalOperator.And) {
				Criteria(((SqlCondition)node).GetLeft(), input);
				Criteria(((SqlCondition)node).GetRight(), input);
			} else if (node is SqlCriteria) {
				SqlCriteria criteria = (SqlCriteria)node;
				SqlColumn column = criteria.GetLeft() as SqlColumn;
				SqlExpression right = criteria.GetRight();
				if (criteria.GetOperator() == ComparisonType.EQUAL && column != null && !(column is SqlFormulaColumn) && right != null && !(right is SqlColumn) && right.IsEvaluatable()) {
					SqlValue value = right.Evaluate();
					// Parameter values are not handed on. A repeated column keeps its last value.
					if (value.GetValueType() != SqlValueType.PARAMETER) input.qr(column.GetColumnName(), Text(value));
				}
			}
		}
	}

	/// <summary>
	/// SQL layer over the source: applies what the server search leaves to the client — WHERE, ORDER BY, OFFSET/LIMIT,
	/// the selected columns and their types (pseudo columns such as SearchCriteria are inputs, not filters).
	/// </summary>
	internal class hs : ProxyIDataAccess
	{
		public hs(IDataAccess next) : base(next) { }

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
			// The layer below must return YRs.
			YRs source = (YRs)_next.ExecuteQuery(query, parameters, maxRows);
			SqlParser parser = query.GetQuery();
			SqlQueryStatement select = parser.GetStatement() == null ? null : parser.GetSelect();
			if (select == null || parser.GetStatementType() != StatementType.SELECT) {
				// Procedures return every field of their rows as text columns.
				if (parser.GetStatement() == null) return source.Shape(null, source.rows, maxRows);
				// For INSERT, UPDATE and DELETE, the affected count is the number of rows the
				// operation pushed.
				source.affected = source.rows.Count;
				return source;
			}
			// Mailboxes has no columns here, so every column of it is compared and typed as text.
			ColumnInfo[] table = _next.GetColumns(null, null, select.GetTableName());
			List<IUs> rows = source.rows.Where(row => Match(select.GetCriteria(), row, table)).ToList();
			IOrderedEnumerable<IUs> ordered = null;
			// Only plain columns order the rows; expression terms are skipped. The sorts are
			// stable, so ties keep the source order.
			foreach (SqlOrderSpec spec in select.GetOrderBy()) {
				SqlColumn column = spec.GetExpr() as SqlColumn;
				if (column == null) continue;
				string name = column.GetColumnName();
				ColumnInfo info = Find(table, name);
				Func<IUs, object> read = row => Value(row, name, info);
				IComparer<object> comparer = new Comparer();
				if (ordered == null) ordered = spec.GetOrder() == SortOrder.Desc ? rows.OrderByDescending(read, comparer) : rows.OrderBy(read, comparer);
				else ordered = spec.GetOrder() == SortOrder.Desc ? ordered.ThenByDescending(read, comparer) : ordered.ThenBy(read, comparer);
			}
			IEnumerable<IUs> result = ordered ?? (IEnumerable<IUs>)rows;
			// OFFSET is applied before LIMIT, both after ordering. A negative limit means none,
			// and 0 gives no rows.
			if (select.GetOffset() > 0) result = result.Skip(select.GetOffset());
			if (select.GetLimit() >= 0) result = result.Take(select.GetLimit());
			List<IUs> selected = result.ToList();
			List<ColumnInfo> output = new List<ColumnInfo>();
			List<Func<IUs, object>> values = new List<Func<IUs, object>>();
			foreach (SqlColumn column in select.GetColumns()) {
				if (column is SqlWildcardColumn) {
					// Pseudo columns are hidden. Dynamic columns come from all source rows, not
					// only the selected ones, so the column set does not change with LIMIT.
					IEnumerable<ColumnInfo> all = table.Length > 0 ? table.Where(c => !nL.s(c.GetExtraInfo("IsPseudoColumn"), false)) : Dynamic(source.rows, select.GetTableName());
					foreach (ColumnInfo info in all) {
						ColumnInfo copy = info;
						output.Add(copy);
						values.Add(row => Value(row, copy.GetColumnName(), copy));
					}
				} else if (column is SqlFormulaColumn && Irc.k(column.GetColumnName(), "COUNT")) {
					// A single row carrying a "count" value holds a count from the server. Given
					// count="42", the result is 42, while 5 plain rows give 5. The count is taken
					// after OFFSET and LIMIT.
					int count = selected.Count == 1 && selected[0].cf("count") > 0 ? nL.XO(selected[0].cb("count")) : selected.Count;
					output.Add(new ColumnInfo(output.Count, null, null, null, select.GetTableName(), column.HasAlias() ? column.GetAlias() : "COUNT", (int)DbType.Int32, 10, 0, 0, "int", false, false, false, false, true, false, false, null, null, null));
					values.Add(row => count);
					// COUNT yields exactly one row, so over no rows it still returns 0. Columns
					// listed after it read only that first row.
					selected = selected.Take(1).ToList();
					if (selected.Count == 0) selected.Add(new IUs());
				} else if (column is SqlFormulaColumn) {
					throw new nY("EmailError", "The function " + column.GetColumnName() + " is not supported.");
				} else {
					string name = column.GetColumnName();
					ColumnInfo info = Find(table, name);
					// An unknown column becomes a read-only text column of size 2000.
					output.Add(new ColumnInfo(output.Count, null, null, null, select.GetTableName(), column.HasAlias() ? column.GetAlias() : (info != null ? info.GetColumnName() : name),
						info != null ? info.GetDataType() : (int)DbType.String, info != null ? info.GetColumnSize() : 2000, 0, 0, info != null ? info.GetDataTypeName() : "string",
						false, true, false, true, info == null || info.GetIsReadonly(), info != null && info.GetIsKey(), false, null, null, null));
					values.Add(row => Value(row, name, info));
				}
			}
			YRs shaped = new YRs(selected);
			shaped.columns = output.ToArray();
			// The values are computed once, here, in the order of the select list.
			shaped.values = selected.Select(row => values.Select(v => v(row)).ToArray()).ToList();
			return shaped;
		}

		internal static IEnumerable<ColumnInfo> Dynamic(List<IUs> rows, string tableName) {
			List<string> names = new List<string>();
			foreach (IUs row in rows) {
				foreach (KeyValuePair<string, List<string>> item in row.items) {
					if (!names.Any(n => Irc.k(n, item.Key))) names.Add(item.Key);
				}
			}
			// The names keep the order they first appear in, ignoring case. "Id" is marked as the
			// key.
			return names.Select((n, i) => new ColumnInfo(i, null, null, null, tableName, n, (int)DbType.String, 2000, 0, 0, "string", false, true, false, true, true, Irc.k(n, "Id"), false, null, null, null));
		}

		private static ColumnInfo Find(ColumnInfo[] table, string name) {
			return table.FirstOrDefault(c => Irc.k(c.GetColumnName(), name));
		}

		/// <summary>A row's value typed by its column (DateTime, int, else text); null when absent.</summary>
		internal static object Value(IUs row, string name, ColumnInfo info) {
			// An absent value or a lone empty one reads as null.
			if (row.cf(name) == 0) return null;
			string text = row.cb(name);
			DbType type = info == null ? DbType.String : (DbType)info.GetDataType();
			DateTime date;
			int number;
			// Text that does not parse as the column's type is returned as text.
			if (type == DbType.DateTime && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) return date;
			if (type == DbType.Int32 && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return number;
			return text;
		}

		private static bool IsPassedToSource(string name) {
			// Count and the configured pass-to-source names are search inputs and do not filter
			// rows here.
			return YIn.s.GetConfigAsStringArray(DbOptions.PassToSource, new string[0]).Any(n => Irc.k(n, name)) || Irc.k(name, "Count");
		}

		/// <summary>Whether a row meets the WHERE clause (pseudo columns and unknown columns do not filter).</summary>
		private static bool Match(SqlConditionNode node, IUs row, ColumnInfo[] table) {
			if (node == null) return true;
			if (node is SqlCondition) {
				SqlCondition condition = (SqlCondition)node;
				return condition.GetLogicOp() == SqlLogicalOperator.Or
					? Match(condition.GetLeft(), row, table) || Match(condition.GetRight(), row, table)
					: Match(condition.GetLeft(), row, table) && Match(condition.GetRight(), row, table);
			}
			if (node is SqlConditionNot) return !Match(((SqlConditionNot)node).GetCondition(), row, table);
			SqlCriteria criteria = node as SqlCriteria;
			SqlColumn column = criteria == null ? null : criteria.GetLeft() as SqlColumn;
			if (column == null || column is SqlFormulaColumn || IsPassedToSource(column.GetColumnName())) return true;
			ColumnInfo info = Find(table, column.GetColumnName());
			// When the table has known columns, an unknown one does not filter. When it has none,
			// every column is compared as text.
			if (info == null && table.Length > 0) return true;
			// Flag keywords (SEEN, UNSEEN, NEW, ...) are search keys the server applies; they are not the column's text.
			if (info != null && !nL.Xp(info.GetExtraInfo("values"))) return true;
			object value = Value(row, column.GetColumnName(), info);
			SqlExpression right = criteria.GetRight();
			ComparisonType op = criteria.GetOperator();
			// The right side is not read. IS matches an absent or empty value, and IS NOT matches
			// a present one.
			if (op == ComparisonType.IS || op == ComparisonType.IS_NOT) return (value == null || "".Equals(value)) == (op == ComparisonType.IS);
			if (op == ComparisonType.IN || op == ComparisonType.NOT_IN) {
				SqlExpressionList list = right as SqlExpressionList;
				if (list == null) return true;
				// List items are typed like the column, and items that cannot be evaluated never
				// match.
				bool found = list.GetExprList().Any(e => e.IsEvaluatable() && new Comparer().Compare(value, Typed(e.Evaluate(), info)) == 0);
				return found == (op == ComparisonType.IN);
			}
			if (right == null || right is SqlColumn || !right.IsEvaluatable()) return true;
			SqlValue literal = right.Evaluate();
			if (literal.GetValueType() == SqlValueType.PARAMETER) return true;
			object other = Typed(literal, info);
			if (op == ComparisonType.LIKE || op == ComparisonType.NOT_LIKE) {
				// Only % and _ act as wildcards, and everything else is literal. The pattern must
				// match the whole value ignoring case, so 'Re:%' becomes ^Re:.*$.
				string pattern = "^" + Regex.Escape(Convert.ToString(other, CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
				// An absent value never matches LIKE, so NOT LIKE keeps it.
				bool like = value != null && Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
				return like == (op == ComparisonType.LIKE);
			}
			// An absent value fails every remaining comparison, including <>.
			if (value == null) return false;
			int compare = new Comparer().Compare(value, other);
			switch (op) {
				case ComparisonType.EQUAL: return compare == 0;
				case ComparisonType.NOT_EQUAL: return compare != 0;
				case ComparisonType.GREATER_THAN: return compare > 0;
				case ComparisonType.GREATER_THAN_OR_EQUAL: return compare >= 0;
				case ComparisonType.LESS_THAN: return compare < 0;
				case ComparisonType.LESS_THAN_OR_EQUAL: return compare <= 0;
				// Other operators do not filter.
				default: return true;
			}
		}

		private static object Typed(SqlValue literal, ColumnInfo info) {
			IUs one = new IUs();
			// The literal goes through the same typing as row values, so a date literal compares
			// as a date.
			one.qr("v", literal.GetValueAsString(""));
			return Value(one, "v", info);
		}

		/// <summary>Orders values: nulls first, dates and numbers by value, text ignoring case.</summary>
		private sealed class Comparer : IComparer<object>
		{
			public int Compare(object a, object b) {
				// Nulls sort first, and two nulls are equal.
				if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
				// Values of the same non-text type compare by value, so 9 < 10. Mixed types fall
				// back to text, where "10" < "9".
				if (a.GetType() == b.GetType() && a is IComparable && !(a is string)) return ((IComparable)a).CompareTo(b);
				return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
			}
		}
	}

	/// <summary>The enhanced-query layer: hands every call on.</summary>
	internal class Icr : ProxyIDataAccess
	{
		public Icr(IDataAccess next) : base(next) { }
	}

	/// <summary>Top of the chain: hands every call on.</summary>
	internal class qz : ProxyIDataAccess
	{
		public qz(IDataAccess next) : base(next) { }
	}

	/// <summary>Rows of a statement: the operation's rows and, once shaped, typed columns.</summary>
	internal sealed class YRs : ISPResultSet
	{
		internal readonly List<IUs> rows;
		internal ColumnInfo[] columns = new ColumnInfo[0];
		internal List<object[]> values = new List<object[]>();
		/// <summary>
		/// Stays -1 unless a statement sets it.
		/// </summary>
		internal int affected = -1;
		/// <summary>
		/// Starts before the first row, so Next must be called before GetValue.
		/// </summary>
		private int position = -1;

		public YRs(List<IUs> rows) { this.rows = rows; }

		/// <summary>All the fields of the rows as text columns (results of procedures).</summary>
		internal YRs Shape(string tableName, List<IUs> source, int maxRows) {
			columns = hs.Dynamic(source, tableName).ToArray();
			// Absent fields are null, not "".
			values = source.Select(row => columns.Select(c => (object)(row.cf(c.GetColumnName()) == 0 ? null : row.cb(c.GetColumnName()))).ToArray()).ToList();
			return this;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) { }
		public bool Previous() { if (position < 0) return false; position--; return position >= 0; }
		/// <summary>
		/// Stops one past the last row, so repeated calls stay false.
		/// </summary>
		public bool Next() { if (position >= values.Count) return false; position++; return position < values.Count; }
		/// <summary>
		/// The position is set even when it is outside the rows; the result only tells whether it
		/// names a row.
		/// </summary>
		public bool Absolute(int row) { position = row; return row >= 0 && row < values.Count; }
		public void Close() { }
		public ColumnInfo[] GetMetadata() { return columns; }
		public object GetValue(int columnIndex) { return values[position][columnIndex]; }
		public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
		public int GetColumnCount() { return columns.Length; }
		public int GetRowsAffected() { return affected; }
		public object GetOutputValue(string parameterName, int sqlType) {
			if (values.Count == 0) return null;
			// Output values are read from the first row, by column name ignoring case.
			for (int i = 0; i < columns.Length; i++) if (Irc.k(columns[i].GetColumnName(), parameterName)) return values[0][i];
			return null;
		}
	}
}

namespace EvdeFen.Sql
{
	// Stand-in until the SQL layer has these members (requested in /tmp/status/requests-sql.md); its own members take precedence.
	/// <summary>Call forms of the SQL layer's parser the operations use.</summary>
	internal static class SqlParserForms
	{
		/// <summary>EXEC/EXECUTE text (kept unparsed by the parser).</summary>
		public static bool IsStoredProcedure(this SqlParser parser) {
			// Only unparsed text counts, and it must start with EXEC or EXECUTE followed by a
			// space.
			string text = (parser.GetOriginal() ?? "").TrimStart();
			return parser.GetStatement() == null && (text.StartsWith("EXEC ", StringComparison.OrdinalIgnoreCase) || text.StartsWith("EXECUTE ", StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>The alias of the statement's table (its name when it has none).</summary>
		public static string GetAlias(this SqlParser parser) {
			SqlStatement statement = parser.GetStatement();
			// Gives "" when there is no statement or table.
			return statement == null || statement.GetTable() == null ? "" : statement.GetTable().HasAlias() ? statement.GetTable().GetAlias() : statement.GetTable().GetName();
		}
	}
}
