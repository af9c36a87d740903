using System;
using System.Collections.Generic;
using System.Data;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>
	/// The innermost data access of the engine: runs the ADO operations registered in Jce.U
	/// (MELMETRO.SALESFORCEADOOPS.*) for metadata, the connection test and the statements, with the
	/// engine connection and the parsed statement as attributes of the call.
	/// </summary>
	internal class bJ : ProxyIDataAccess {
		/// <summary>
		/// Operations are looked up in Jce.U as this prefix plus the name: "SELECT" is
		/// "MELMETRO.SALESFORCEADOOPS.SELECT".
		/// </summary>
		private const string Prefix = "MELMETRO.SALESFORCEADOOPS.";
		private IDataConnection connection;

		public bJ(IDataAccess next) : base(next) {}

		public override void SetConnection(IDataConnection connection) { this.connection = connection; }
		public override DbOption GetDbOption() { return Jce.bsz.Build(); }
		/// <summary>
		/// Transactions are not kept. Auto-commit is always reported, and begin, commit and
		/// rollback do nothing, so a rollback does not undo an operation already run.
		/// </summary>
		public override bool GetAutoCommit() { return true; }
		public override void SetAutoCommit(bool autoCommit) {}
		public override void BeginTransaction() {}
		public override void CommitTransaction() {}
		public override void RollbackTransaction() {}
		public override int GetIsolationLevel() { return 0; }
		public override void SetIsolationLevel(int isolationLevel) {}
		public override string[] GetCatalogs() { return new string[] { "Salesforce" }; }
		public override SchemaInfo[] GetSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo(catalogName, "Salesforce", null) }; }
		public override void Connect() {}
		public override void Disconnect() {
			// Errors of CLOSECONNECTION are swallowed, so Disconnect never throws from the
			// operation.
			try { Run("CLOSECONNECTION", null, new cSp()); } catch (Exception) {}
		}
		/// <summary>
		/// This is the last layer of the chain.
		/// </summary>
		public override IDataAccess GetNext() { return null; }

		/// <summary>Runs an ADO operation and returns its rows.</summary>
		internal List<cSp> Run(string name, SqlParser parser, cSp input) {
			Type type = Jce.U.U(Prefix + name);
			// A name without a registered operation fails here, before anything is created.
			if (type == null)
				throw new mw("UnknownOperation", "The operation " + name + " is not supported.");
			// A new operation object is made for each call, so no state is carried between calls.
			cm op = (cm)Activator.CreateInstance(type);
			crt attributes = new crt();
			attributes.N("connection", connection);
			// The connection is always passed; the parser only for statements, not for metadata or
			// the connection test.
			if (parser != null) attributes.N("parser", parser);
			Sr rows = new Sr();
			op.V(new cQo(input, rows, null, attributes));
			// The rows are whatever the operation wrote into the Sr given to it.
			return rows.rows;
		}

		public override void TestConnection() { Run("TESTCONNECTION", null, new cSp()); }

		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) {
			cSp input = new cSp();
			input.TH("tablename", tableName);
			List<TableInfo> tables = new List<TableInfo>();
			foreach (cSp row in Run("LISTTABLES", null, input)) {
				crt extra = new crt();
				// Every field of the row is kept as extra info, not only TableName.
				foreach (string key in row.WV()) extra.N(key, row.FO(key));
				tables.Add(new TableInfo(catalogName, schemaName, row.FO("TableName"), "TABLE", null, null, false, extra));
			}
			return tables.ToArray();
		}

		public override TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }

		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) {
			cSp input = new cSp();
			input.TH("tablename", tableName);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			foreach (cSp row in Run("LISTCOLUMNS", null, input)) {
				crt extra = new crt();
				foreach (string key in row.WV()) extra.N(key, row.FO(key));
				// A missing datatype counts as "string", so DbTypeOf gives String.
				string type = row.FO("datatype") ?? "string";
				// The ordinal is the count so far (0-based) and columnsize is given as both sizes.
				// isnullable falls back to true, the other flags to false, and an empty references
				// is passed as null.
				columns.Add(new ColumnInfo(columns.Count, row.FO("columnname"), catalogName, schemaName, tableName, row.FO("columnname"),
					(int)DbTypeOf(type), po.ee(row.FO("columnsize"), 0), po.ee(row.FO("columnsize"), 0), po.ee(row.FO("numericscale"), 0), type,
					po.em(row.FO("isdbgenerated"), false), false, false, po.em(row.FO("isnullable"), true), po.em(row.FO("isreadonly"), false),
					po.em(row.FO("iskey"), false), false, row.FO("description"), po.eX(row.FO("references")) ? null : row.FO("references"), extra));
			}
			return columns.ToArray();
		}

		public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) {
			cSp input = new cSp();
			input.TH("tablename", tableName);
			List<IndexInfo> indexes = new List<IndexInfo>();
			foreach (cSp row in Run("LISTINDEXES", null, input))
				indexes.Add(new IndexInfo(catalogName, schemaName, tableName, row.FO("IndexName"), row.FO("ColumnName"), po.em(row.FO("IsUnique"), false),
					po.em(row.FO("IsPrimary"), false), 3, "A", indexes.Count + 1, null));
			return indexes.ToArray();
		}

		/// <summary>The stored procedures are the built-in .RSB scripts (JNu).</summary>
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) {
			List<SpInfo> procedures = new List<SpInfo>();
			foreach (string name in JNu.M().d()) {
				// Only .RSB scripts count. One without an rsb:info title, or not matching
				// procedureName by crd.P, is left out.
				if (!name.EndsWith(".RSB")) continue;
				string title = Procedures.Title(JNu.M().IG(name));
				if (title == null || (!po.eX(procedureName) && !crd.P(procedureName, title))) continue;
				procedures.Add(new SpInfo(catalogName, schemaName, title, 1, null, null));
			}
			return procedures.ToArray();
		}

		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }

		/// <summary>
		/// Nothing is run here; an empty result is returned until ExecuteQuery.
		/// </summary>
		public override IResultSet PrepareQuery(SQLQuery query) { return new Rows(new List<cSp>(), null, 0); }

		/// <summary>
		/// Runs a statement: SELECT, INSERT/UPSERT (ADD), UPDATE, DELETE, GETDELETED or EXEC (a
		/// stored procedure through EXECUTEOPERATION). The values of the statement (SET and
		/// INSERT columns, Id of the WHERE) are the inputs of the operation.
		/// </summary>
		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
			SqlParser parser = query.GetQuery();
			// Parameters are bound before GetStatement, so the values read from the statement
			// below carry them.
			if (parameters != null) parser.BindParameters(parameters);
			SqlStatement statement = parser.GetStatement();
			cSp input = new cSp();
			if (statement == null)
				return Procedures.Execute(this, parser.GetOriginal(), parameters);
			if (statement is SqlSelectStatement) {
				// The asterisk is expanded first, so Local and an empty Rows see the real column
				// list.
				if (Jce.bsz.GetConfigAsBoolean(DbOptions.ExpandAsteriskColumn, false))
					ExpandAsterisk((SqlSelectStatement)statement);
				// Tables for which Go.c holds are answered by Local from their built-in script,
				// not by the SELECT operation.
				if (Go.c(statement.GetTableName()))
					return Local((SqlSelectStatement)statement, maxRows);
				// The input is empty: SELECT gets the statement only through the parser attribute.
				List<cSp> rows = Run("SELECT", parser, input);
				return new Rows(rows, statement, maxRows);
			}
			if (statement is SqlUpsertStatement || statement is SqlInsertStatement) {
				SqlXsertStatement insert = (SqlXsertStatement)statement;
				foreach (SqlColumn column in insert.GetColumns())
					input.TH(column.GetColumnName(), Value(column.GetValueExpr()));
				// An UPSERT falls back to matching on Id when po.eX holds for its externalidcolumn
				// value.
				if (statement is SqlUpsertStatement && po.eX(input.FO("externalidcolumn")))
					input.TH("externalidcolumn", "Id");
				return Affected(Run("ADD", parser, input));
			}
			if (statement is SqlUpdateStatement) {
				SqlUpdateStatement update = (SqlUpdateStatement)statement;
				foreach (SqlColumn column in update.GetColumns())
					input.TH(column.GetColumnName(), Value(column.GetValueExpr()));
				// Without an Id = value in the WHERE (under AND only), id is passed as null.
				input.TH("id", IdOf(update.GetCriteria()));
				return Affected(Run("UPDATE", parser, input));
			}
			if (statement is SqlDeleteStatement) {
				input.TH("id", IdOf(((SqlDeleteStatement)statement).GetCriteria()));
				return Affected(Run("DELETE", parser, input));
			}
			if (statement is SqlCreateTableStatement)
				return Affected(Run("CREATETABLE", parser, input));
			if (statement is SqlAlterTableStatement)
				return Affected(Run("ALTERTABLE", parser, input));
			if (statement is SqlDropStatement)
				return Affected(Run("DROPTABLE", parser, input));
			if (statement is SqlGetDeletedStatement)
				return new Rows(Run("GETDELETED", parser, input), null, maxRows);
			// Any other kind of statement fails, with its original text in the message.
			throw new mw("NotSupported", "The statement is not supported: " + parser.GetOriginal());
		}

		/// <summary>Puts the columns of the table in the place of "*" (ExpandAsteriskColumn), pseudo columns left out.</summary>
		private void ExpandAsterisk(SqlSelectStatement select) {
			SqlCollection<SqlColumn> columns = select.GetColumns();
			for (int i = 0; i < columns.Size(); i++) {
				if (!(columns.Get(i) is SqlWildcardColumn)) continue;
				// "t.*" takes its own table; a bare "*" takes the statement's.
				SqlTable table = columns.Get(i).GetTable() ?? select.GetTable();
				columns.RemoveAt(i);
				int at = i;
				foreach (ColumnInfo column in connection.GetColumns(null, null, table.GetName()))
					if (!po.em(column.GetExtraInfo("IsPseudoColumn"), false))
						columns.Insert(at++, new SqlGeneralColumn(columns.Size() > 0 && select.GetJoins() != null && select.GetJoins().Size() > 0 ? table : null, column.GetColumnName()));
				// The loop resumes after the inserted columns. [A, *, B] with columns X, Y becomes
				// [A, X, Y, B], and i = 2, so B is checked next. If nothing was inserted, i steps
				// back so the element that slid into place is checked.
				i = at - 1;
			}
		}

		/// <summary>
		/// Only the first match counts, and the captured name is upper-cased:
		/// op="salesforceadolisttables" runs LISTTABLES.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex localOperation = new System.Text.RegularExpressions.Regex("(?:<rsb:call|<rsb:script method=\"GET\">\\s*<rsb:push) op=\"salesforceado(\\w+)\"");

		/// <summary>
		/// A sys_ table: runs the operation its built-in script calls for a read (rsb:call, or rsb:push of the GET
		/// script) with the WHERE's column = value conditions as inputs, keeps the rows those conditions match and
		/// gives each in the statement's columns.
		/// </summary>
		private Rows Local(SqlSelectStatement select, int maxRows) {
			cSp conditions = new cSp();
			// No WHERE means no conditions. An OR, or any comparison but column = value, is
			// rejected rather than ignored.
			if (select.GetCriteria() != null && !Equalities(select.GetCriteria(), conditions))
				throw new mw("NotSupported", "Only conditions of the form column = value, joined by AND, are supported on " + select.GetTableName() + ".");
			System.Text.RegularExpressions.Match operation = localOperation.Match(JNu.M().IG(select.GetTableName() + ".RSD"));
			List<cSp> rows = new List<cSp>();
			// A script with no read call gives an empty result, with no operation run.
			foreach (cSp row in operation.Success ? Run(operation.Groups[1].Value.ToUpperInvariant(), null, conditions) : new List<cSp>()) {
				// A row is dropped only when it has a value for a condition column that differs by
				// crd.P. A row without that column is kept.
				if (Array.Exists(conditions.WV(), name => row.FO(name) != null && !crd.P(row.FO(name), conditions.FO(name)))) continue;
				cSp result = new cSp();
				foreach (SqlColumn column in select.GetColumns())
					result.TH(column.GetAlias(), row.FO(column.GetColumnName()));
				rows.Add(result);
			}
			return new Rows(rows, select, maxRows);
		}

		/// <summary>Puts the column = value conditions of a WHERE (joined by AND) into values; false for any other condition.</summary>
		private static bool Equalities(SqlExpression criteria, cSp values) {
			SqlCondition condition = criteria as SqlCondition;
			if (condition != null)
				return condition.GetLogicOp() == SqlLogicalOperator.And && Equalities(condition.GetLeft(), values) && Equalities(condition.GetRight(), values);
			SqlCriteria compare = criteria as SqlCriteria;
			// The column must be on the left: "value = column" is rejected.
			if (compare == null || compare.GetOperator() != ComparisonType.EQUAL || !(compare.GetLeft() is SqlColumn)) return false;
			values.TH(((SqlColumn)compare.GetLeft()).GetColumnName(), Value(compare.GetRight()));
			return true;
		}

		private static Rows Affected(List<cSp> rows) {
			Rows result = new Rows(rows, null, 0);
			// The affected count is the number of rows the operation returned.
			result.affected = rows.Count;
			return result;
		}

		internal static string Value(SqlExpression expression) {
			if (expression == null) return null;
			object value = expression.Evaluate().GetOriginalValue();
			if (value == null) return null;
			// Written as lowercase "true"/"false", not as bool.ToString gives them.
			if (value is bool) return (bool)value ? "true" : "false";
			// Seconds precision, with no fraction or offset.
			if (value is DateTime) return ((DateTime)value).ToString("yyyy-MM-dd'T'HH:mm:ss");
			// The invariant culture keeps 1.5 as "1.5" whatever the thread culture.
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>The Id the WHERE clause names (Id = value).</summary>
		private static string IdOf(SqlExpression criteria) {
			SqlCriteria compare = criteria as SqlCriteria;
			if (compare != null && compare.GetOperator() == ComparisonType.EQUAL) {
				SqlColumn left = compare.GetLeft() as SqlColumn;
				// Id may be on either side of the =, its name compared by crd.P.
				if (left != null && crd.P(left.GetColumnName(), "id")) return Value(compare.GetRight());
				SqlColumn right = compare.GetRight() as SqlColumn;
				if (right != null && crd.P(right.GetColumnName(), "id")) return Value(compare.GetLeft());
			}
			SqlCondition condition = criteria as SqlCondition;
			if (condition != null && condition.GetLogicOp() == SqlLogicalOperator.And)
				return IdOf(condition.GetLeft()) ?? IdOf(condition.GetRight());
			return null;
		}

		internal static DbType DbTypeOf(string type) {
			// Null and unknown type names become String.
			switch ((type ?? "").ToLowerInvariant()) {
				case "int": return DbType.Int32;
				case "double": return DbType.Double;
				case "boolean": return DbType.Boolean;
				case "date": return DbType.Date;
				case "datetime": return DbType.DateTime;
				default: return DbType.String;
			}
		}

		/// <summary>The rows of an operation as a result set; the columns are the names of the rows (in order), or the statement's when there are none.</summary>
		internal sealed class Rows : IResultSet {
			private List<cSp> rows;
			private List<string> names = new List<string>();
			/// <summary>
			/// -1 is before the first row: the first Next moves to row 0.
			/// </summary>
			private int position = -1;
			internal int affected = -1;

			public Rows(List<cSp> rows, SqlStatement statement, int maxRows) {
				this.rows = rows;
				// A maxRows of zero or less means no limit. The list given is trimmed in place.
				if (maxRows > 0 && rows.Count > maxRows) rows.RemoveRange(maxRows, rows.Count - maxRows);
				// An empty result keeps the statement's columns (its * expanded to the table's columns, ExpandAsterisk).
				if (rows.Count == 0 && statement is SqlSelectStatement)
					foreach (SqlColumn column in statement.GetColumns()) names.Add(column.GetAlias());
				// Names are taken across all rows, in first-seen order, without duplicates by
				// crd.P. Rows {a, b} and {b, c} give a, b, c. "rows@next" is never a column.
				foreach (cSp row in rows)
					foreach (string name in row.WV())
						if (!names.Exists(n => crd.P(n, name)) && !crd.P(name, "rows@next")) names.Add(name);
			}
			public void AddNextPageWatcher(INextPageWatcher watcher) {}
			/// <summary>
			/// Previous and Next stop one step outside the rows, so position stays within -1 to
			/// Count.
			/// </summary>
			public bool Previous() { if (position < 0) return false; position--; return position >= 0; }
			public bool Next() { if (position >= rows.Count) return false; position++; return position < rows.Count; }
			/// <summary>
			/// The position is set even when out of range; the result tells whether it is a row.
			/// </summary>
			public bool Absolute(int row) { position = row; return row >= 0 && row < rows.Count; }
			public void Close() {}
			public ColumnInfo[] GetMetadata() {
				ColumnInfo[] columns = new ColumnInfo[names.Count];
				// Every column is reported as a string of size 2000, whatever the operation's
				// types.
				for (int i = 0; i < names.Count; i++) columns[i] = new ColumnInfo(names[i], (int)DbType.String, 2000);
				return columns;
			}
			public object GetValue(int columnIndex) { return rows[position].FO(names[columnIndex]); }
			public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
			public int GetColumnCount() { return names.Count; }
			public int GetRowsAffected() { return affected; }
		}
	}

	/// <summary>
	/// The stored procedures: each built-in .RSB script names the Salesforce operation it runs
	/// (rsb:set attr="operationname") and hands its inputs to EXECUTEOPERATION.
	/// </summary>
	internal static class Procedures {
		private static readonly System.Text.RegularExpressions.Regex titlePattern = new System.Text.RegularExpressions.Regex("<rsb:info\\s+title=\"([^\"]+)\"");
		/// <summary>
		/// The attr may be unquoted or prefixed ("x.operationname"); the value is taken as written.
		/// </summary>
		private static readonly System.Text.RegularExpressions.Regex operationPattern = new System.Text.RegularExpressions.Regex("<rsb:set\\s+attr=\"?(?:\\w+\\.)?operationname\"?\\s+value=\"([^\"]+)\"");

		internal static string Title(string script) {
			System.Text.RegularExpressions.Match match = script == null ? null : titlePattern.Match(script);
			return match != null && match.Success ? match.Groups[1].Value : null;
		}

		/// <summary>EXEC name [@param = value, ...] (or the name alone with the parameters given apart).</summary>
		internal static IResultSet Execute(bJ access, string text, QueryParameterCollection parameters) {
			string name = text.Trim();
			foreach (string keyword in new string[] { "EXECUTE ", "EXEC " })
				if (name.StartsWith(keyword, StringComparison.OrdinalIgnoreCase)) name = name.Substring(keyword.Length).Trim();
			cSp input = new cSp();
			// The name ends at the first whitespace, and the rest is the parameter list: "EXEC
			// Proc @a = 'x', @b = @p" gives a = x and b = the value of parameter p.
			int space = name.IndexOfAny(new char[] { ' ', '\t', '\r', '\n' });
			if (space > 0) {
				foreach (string pair in name.Substring(space + 1).Split(',')) {
					int eq = pair.IndexOf('=');
					if (eq < 0) continue;
					string key = pair.Substring(0, eq).Trim().TrimStart('@');
					string value = pair.Substring(eq + 1).Trim();
					// A quoted value is unquoted, with '' turned into ': 'it''s' gives it's.
					if (value.Length > 1 && value[0] == '\'' && value[value.Length - 1] == '\'') value = value.Substring(1, value.Length - 2).Replace("''", "'");
					else if (value.StartsWith("@") && parameters != null) value = ParameterValue(parameters, value.Substring(1));
					input.TH(key, value);
				}
				name = name.Substring(0, space);
			}
			// Parameters not named in the text are added too; a value written in the text wins.
			if (parameters != null)
				foreach (QueryParameter parameter in parameters)
					if (input.FO(parameter.GetName().TrimStart('@')) == null)
						input.TH(parameter.GetName().TrimStart('@'), parameter.GetOriginalValue() == null ? null : Convert.ToString(parameter.GetOriginalValue(), System.Globalization.CultureInfo.InvariantCulture));
			// Brackets are stripped: [Proc] reads Proc.RSB.
			string script = JNu.M().IG(name.Trim('[', ']') + ".RSB");
			System.Text.RegularExpressions.Match match = script == null ? null : operationPattern.Match(script);
			if (match == null || !match.Success)
				throw new mw("NotSupported", "The stored procedure " + name + " was not found.");
			// This is set last, so it overrides any input of the same name.
			input.TH("operationname", match.Groups[1].Value);
			return new bJ.Rows(access.Run("EXECUTEOPERATION", null, input), null, 0);
		}

		private static string ParameterValue(QueryParameterCollection parameters, string name) {
			foreach (QueryParameter parameter in parameters)
				if (crd.P(parameter.GetName().TrimStart('@'), name))
					return parameter.GetOriginalValue() == null ? null : Convert.ToString(parameter.GetOriginalValue(), System.Globalization.CultureInfo.InvariantCulture);
			return null;
		}
	}

	/// <summary>Layers of the data access chain in front of bJ (bc reads built-in scripts' rows: none are interpreted here).</summary>
	internal class bc : ProxyIDataAccess {
		public bc(IDataAccess next) : base(next) {}
		/// <summary>
		/// The connection is handed on down the chain.
		/// </summary>
		public override void SetConnection(IDataConnection connection) { _connection = connection; if (_next != null) _next.SetConnection(connection); }
		/// <summary>
		/// The result is always empty: no built-in script rows come from here.
		/// </summary>
		internal ccY<cSp> s(string script, bool builtIn) { return new ccY<cSp>(); }
	}
	internal class cmH : ProxyIDataAccess { public cmH(IDataAccess next) : base(next) {} }
	internal class tr : ProxyIDataAccess { public tr(IDataAccess next) : base(next) {} }
	internal class Sf : ProxyIDataAccess { public Sf(IDataAccess next) : base(next) {} }
	/// <summary>Local (sys_) tables: the columns their built-in script describes (attr name and xs:type).</summary>
	internal class rl : ProxyIDataAccess {
		private static readonly System.Text.RegularExpressions.Regex attribute = new System.Text.RegularExpressions.Regex("<attr\\s+name=\"([^\"]+)\"(?:[^>]*xs:type=\"(\\w+)\")?");
		public rl() : base((IDataAccess)null) {}
		public override void SetConnection(IDataConnection connection) { _connection = connection; }
		public override ColumnInfo[] GetColumns(string c, string s, string t) {
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// A table without a script gives no columns.
			foreach (System.Text.RegularExpressions.Match attr in attribute.Matches(JNu.M().IG(t + ".RSD") ?? "")) {
				string name = attr.Groups[1].Value, type = attr.Groups[2].Success ? attr.Groups[2].Value : "string";
				columns.Add(new ColumnInfo(columns.Count, name, c, s, t, name, (int)bJ.DbTypeOf(type), 2000, 2000, 0, type,
					false, false, false, true, true, false, false, null, null, null));
			}
			return columns.ToArray();
		}
	}
	/// <summary>Metadata cached in the cache database: handed on as it is.</summary>
	internal class rY : ProxyIDataAccess { public rY(vw connection, IDataAccess next) : base(connection, next) {} }
	/// <summary>Queries of the cache database: handed on as it is.</summary>
	internal class fp : ProxyIDataAccess { public fp(vw connection, IDataAccess next) : base(connection, next) {} }
}

namespace rfo170L {
	/// <summary>The engine connection of the Salesforce provider.</summary>
	internal class SalesforceDataConnection : vw {
		public override Qx XQ() { return new Qx(); }
	}
}
