using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace dvo170p
{
	/// <summary>
	/// The inner connection: its properties, the data access chain it opens (YQd.q) and its log.
	/// </summary>
	internal class vg : IDataConnection, ILogger
	{
		private static int ids;
		/// <summary>
		/// Property names ignore case, so "timeout" and "Timeout" are one entry and the later set
		/// replaces the earlier value.
		/// </summary>
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		/// <summary>
		/// Each instance takes the next number of the shared counter, so ids run 1, 2, 3 in
		/// creation order; the id tags the log lines and the input item.
		/// </summary>
		private readonly string id = (++ids).ToString();
		/// <summary>
		/// Below zero means unset, and then the Timeout property is read again on every get.
		/// </summary>
		internal int connectionTimeout = -1;
		internal IDataAccess access;
		private object logTarget;
		internal Action<object, string> log;

		public bool IsConnected() { return access != null; }

		public string GetConnectionProperty(string name)
		{
			string value;
			return properties.TryGetValue(name, out value) ? value : null;
		}

		public void SetConnectionProperty(string name, string value) { properties[name] = value; }
		/// <summary>
		/// Invariant culture keeps the stored text independent of the thread's culture: the double
		/// 1.5 is always stored as "1.5".
		/// </summary>
		public void SetProperty(string name, object value) { properties[name] = Convert.ToString(value, CultureInfo.InvariantCulture); }

		/// <summary>Sends the log lines to this object's log event; null stops it.</summary>
		public void OnLog(object target) { logTarget = target; }

		public int ConnectionTimeout
		{
			get { return connectionTimeout >= 0 ? connectionTimeout : oU.k(GetConnectionProperty("Timeout"), 60); }
		}

		/// <summary>Opens the data access chain: the enhanced one when SupportEnhancedSQL is on.</summary>
		public void Connect()
		{
			IDataAccess chain = YQd.q(oU.nQ(GetConnectionProperty("SupportEnhancedSQL"), true) ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default);
			chain.SetConnection(this);
			chain.Connect();
			// The chain is stored only after its Connect returns, so a failing Connect leaves
			// IsConnected as it was.
			access = chain;
			Log(2, "Connection", "Opened connection " + id + ".");
		}

		public void Disconnect()
		{
			if (access == null)
				return;
			try
			{
				access.Disconnect();
			}
			finally
			{
				// Cleared even when the chain's Disconnect throws, so the connection counts as
				// closed and a second call returns at once.
				access = null;
				Log(2, "Connection", "Closed connection " + id + ".");
			}
		}

		public void BeginTransaction(int isolationLevel)
		{
			// The isolation level is set first so it applies to the transaction about to begin.
			access.SetIsolationLevel(isolationLevel);
			access.BeginTransaction();
		}
		public void LogTransaction() { Log(2, "Transaction", "Began a transaction."); }
		public void CommitTransaction() { access.CommitTransaction(); }
		public void RollbackTransaction() { access.RollbackTransaction(); }

		/// <summary>The root of the chain, which also runs procedure calls.</summary>
		internal jQ Root()
		{
			IDataAccess layer = access;
			// Walks the chain until a jQ layer; when there is none the result is null.
			while (layer != null && !(layer is jQ))
				layer = layer.GetNext();
			return (jQ)layer;
		}

		/// <summary>The input item of an operation: every connection property, and the connection id.</summary>
		internal PNk Input()
		{
			PNk input = new PNk();
			foreach (KeyValuePair<string, string> property in properties)
			{
				if (!oU.Pd(property.Value))
					input.Qm(property.Key.ToLower(), property.Value);
			}
			input.Qm("connectionid", id);
			return input;
		}

		public string GetCatalogName() { return "EvdeFen"; }
		public string GetSchemaName() { return "XML"; }
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return access.GetTables(catalogName, schemaName, tableName); }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return access.GetViews(catalogName, schemaName, tableName); }
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return access.GetColumns(catalogName, schemaName, tableName); }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return access.GetProcedures(catalogName, schemaName, procedureName); }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return access.GetProcedureParameters(catalogName, schemaName, procedureName); }
		public void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
		public IFunction ResolveFunction(string name) { return FunctionRegistry.GetFunction(name); }
		/// <summary>The provider resolves no functions at the source.</summary>
		public IFunctionResolver GetFunctionResolver() { return null; }
		public ILogger GetLogger() { return this; }

		/// <summary>
		/// With no arguments the message is used as it is, so braces in it are not read as format
		/// items.
		/// </summary>
		public void Log(int level, string category, string message, string[] arguments) { Log(level, category, arguments == null ? message : string.Format(message, arguments)); }

		/// <summary>Writes a line to the Logfile when its level is within Verbosity, and to the log event.</summary>
		public void Log(int level, string category, string message)
		{
			string line = DateTime.Now.ToString("s") + " [" + category + "] " + message;
			string file = GetConnectionProperty("Logfile");
			// Only the file depends on Verbosity: a line above it still reaches the log event
			// below, which needs both a target and a handler.
			if (!oU.Pd(file) && level <= oU.k(GetConnectionProperty("Verbosity"), 1))
				File.AppendAllText(file, line + Environment.NewLine);
			if (logTarget != null && log != null)
				log(logTarget, line);
		}
	}

	/// <summary>A command's statement on a connection: Ol runs it with the parameters.</summary>
	internal class RM
	{
		/// <summary>
		/// The name allows dots and brackets, as in "EXEC [p] a='x'"; everything after the name is
		/// the argument text.
		/// </summary>
		private static readonly Regex Exec = new Regex(@"^\s*EXEC(?:UTE)?\s+(?<name>[\w\.\[\]]+)\s*(?<args>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		private static readonly Regex Arg = new Regex(@"\s*@?(?<name>[\w:]+)\s*=\s*(?:'(?<value>(?:[^']|'')*)'|(?<value>[^,\s]+))\s*(?:,|$)");
		private readonly vg connection;
		private readonly int commandType;
		private readonly string text;
		private int behavior;
		private SqlParser parser;

		public RM(vg connection, int commandType, string text)
		{
			this.connection = connection;
			this.commandType = commandType;
			this.text = text;
			// Procedure text is not parsed: parser stays null and Ol sends the whole text as the
			// procedure name.
			if (commandType != (int)CommandType.StoredProcedure)
				parser = SqlParser.Parse(text);
		}

		/// <summary>The command behavior flags (RN.F).</summary>
		public void s(int flags) { behavior = flags; }

		/// <summary>The table of the statement, or null for a procedure call.</summary>
		public SqlTable n() { return parser == null || parser.GetStatement() == null ? null : parser.GetStatement().GetTable(); }

		public IResultSet Ol(QueryParameterCollection parameters)
		{
			// Logged before running, so a statement that fails still appears in the log.
			connection.Log(2, "Execute", text);
			if (parser == null)
				return connection.Root().Execute(null, text, parameters);
			// EXEC name a='x', ... as text is the call of the procedure with its arguments as parameters.
			Match exec = Exec.Match(text);
			// Both must hold; a statement the parser takes for a procedure without the EXEC form
			// goes on to ExecuteQuery.
			if (parser.IsStoredProcedure() && exec.Success)
			{
				// The arguments are added to the caller's collection, all as String, and stay in
				// it after the call.
				foreach (Match arg in Arg.Matches(exec.Groups["args"].Value))
					parameters.Add(new QueryParameter(arg.Groups["name"].Value, (int)DbType.String, arg.Groups["value"].Value.Replace("''", "'")));
				// Brackets are trimmed only at the ends of the name: "[p]" becomes "p".
				return connection.Root().Execute(null, exec.Groups["name"].Value.Trim('[', ']'), parameters);
			}
			// s must be called before Ol for SchemaOnly to take effect.
			bool schemaOnly = (behavior & (int)CommandBehavior.SchemaOnly) != 0;
			return connection.access.ExecuteQuery(new SQLQuery(parser), parameters, schemaOnly ? 0 : -1);
		}

		public void OK() { }
	}

	/// <summary>Type mapping and the in-memory evaluation of criteria and sorting.</summary>
	internal static class RN
	{
		public static int F(CommandBehavior behavior) { return (int)behavior; }

		public static DbType j(Type type)
		{
			if (type == null) return DbType.Object;
			// byte[], Guid and IX have TypeCode Object, so they are checked after the switch;
			// other types, such as char or unsigned ones, map to Object.
			switch (Type.GetTypeCode(type))
			{
				case TypeCode.Boolean: return DbType.Boolean;
				case TypeCode.Byte: return DbType.Byte;
				case TypeCode.Int16: return DbType.Int16;
				case TypeCode.Int32: return DbType.Int32;
				case TypeCode.Int64: return DbType.Int64;
				case TypeCode.Single: return DbType.Single;
				case TypeCode.Double: return DbType.Double;
				case TypeCode.Decimal: return DbType.Decimal;
				case TypeCode.DateTime: return DbType.DateTime;
				case TypeCode.String: return DbType.String;
			}
			if (type == typeof(byte[])) return DbType.Binary;
			if (type == typeof(Guid)) return DbType.Guid;
			// An IX maps to DateTime even when it holds a TimeSpan.
			if (type == typeof(IX)) return DbType.DateTime;
			return DbType.Object;
		}

		/// <summary>The DbType of a schema type name (int, long, double, datetime, bool, string, ...).</summary>
		public static DbType T(string type)
		{
			switch ((type ?? "").ToLower())
			{
				case "int": case "integer": case "int32": return DbType.Int32;
				case "long": case "bigint": case "int64": return DbType.Int64;
				case "double": case "float": return DbType.Double;
				case "decimal": return DbType.Decimal;
				case "datetime": case "date": return DbType.DateTime;
				case "bool": case "boolean": return DbType.Boolean;
				// Unknown names, null and "" all map to String.
				default: return DbType.String;
			}
		}

		/// <summary>A text value as its column's type; null or unreadable values are DBNull.</summary>
		public static object V(string value, DbType type)
		{
			if (value == null)
				return DBNull.Value;
			CultureInfo c = CultureInfo.InvariantCulture;
			switch (type)
			{
				// NumberStyles.Integer rejects "1.5", so it becomes DBNull rather than a truncated
				// 1.
				case DbType.Int32: { int r; return int.TryParse(value, NumberStyles.Integer, c, out r) ? (object)r : DBNull.Value; }
				case DbType.Int64: { long r; return long.TryParse(value, NumberStyles.Integer, c, out r) ? (object)r : DBNull.Value; }
				case DbType.Double: { double r; return double.TryParse(value, NumberStyles.Float, c, out r) ? (object)r : DBNull.Value; }
				case DbType.Decimal: { decimal r; return decimal.TryParse(value, NumberStyles.Float, c, out r) ? (object)r : DBNull.Value; }
				case DbType.DateTime: { DateTime r; return DateTime.TryParse(value, c, DateTimeStyles.None, out r) ? (object)r : DBNull.Value; }
				// bool.TryParse takes "true" or "False" but not "1", which becomes DBNull.
				case DbType.Boolean: { bool r; return bool.TryParse(value, out r) ? (object)r : DBNull.Value; }
				default: return value;
			}
		}

		/// <summary>The columns of a table, read through the connection.</summary>
		public static ColumnInfo[] w(IDataConnection connection, string catalog, string schema, string table)
		{
			return connection.GetColumns(catalog, schema, table);
		}

		public static int Index(ColumnInfo[] columns, string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				// The first matching column wins; an unknown name throws instead of returning -1.
				if (PAM.I(columns[i].GetColumnName(), name))
					return i;
			}
			throw new IM("Query", "Unknown column " + name + ".");
		}

		public static string Name(SqlExpression expression)
		{
			return expression is SqlColumn ? ((SqlColumn)expression).GetColumnName() : Convert.ToString(expression);
		}

		/// <summary>Compares two values: nulls first, numbers and dates by value, text without case.</summary>
		public static int Compare(object a, object b)
		{
			// null and DBNull count as the same value, and both sort before any other value.
			bool na = a == null || a == DBNull.Value, nb = b == null || b == DBNull.Value;
			if (na || nb)
				return na == nb ? 0 : na ? -1 : 1;
			double da, db;
			// Two strings are never compared as numbers: "10" sorts before "9" as text, but "10"
			// against the int 9 compares as 10 > 9.
			if (!(a is string && b is string) && double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out da)
				&& double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out db))
				return da.CompareTo(db);
			if (a is DateTime && b is DateTime)
				return ((DateTime)a).CompareTo((DateTime)b);
			// A DateTime's invariant text does not read as a double, so mixed date and text pairs
			// reach this step.
			if (a is DateTime || b is DateTime)
			{
				DateTime ta, tb;
				if (DateTime.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out ta)
					&& DateTime.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out tb))
					return ta.CompareTo(tb);
			}
			// Anything else, booleans included, compares as text ignoring case.
			return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Whether a row meets a WHERE condition.</summary>
		public static bool Test(SqlConditionNode node, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				bool left = Test(condition.GetLeft(), columns, row, parameters);
				// The right side is evaluated only when the left does not decide, so an unknown
				// column on the right throws only when reached.
				if (condition.GetLogicOp() == SqlLogicalOperator.And)
					return left && Test(condition.GetRight(), columns, row, parameters);
				return left || Test(condition.GetRight(), columns, row, parameters);
			}
			if (node is SqlConditionNot)
				return !Test(((SqlConditionNot)node).GetCondition(), columns, row, parameters);
			SqlCriteria criteria = (SqlCriteria)node;
			object value = Value(criteria.GetLeft(), columns, row, parameters);
			SqlExpression right = criteria.GetRight();
			switch (criteria.GetOperator())
			{
				// A null left side makes every operator false except IS and IS_NOT, NOT_EQUAL and
				// the NOT forms included; a null right side against a non-null left counts as
				// unequal.
				case ComparisonType.EQUAL: return Compare(value, Value(right, columns, row, parameters)) == 0 && !IsNull(value);
				case ComparisonType.NOT_EQUAL: return Compare(value, Value(right, columns, row, parameters)) != 0 && !IsNull(value);
				case ComparisonType.GREATER_THAN: return !IsNull(value) && Compare(value, Value(right, columns, row, parameters)) > 0;
				case ComparisonType.GREATER_THAN_OR_EQUAL: return !IsNull(value) && Compare(value, Value(right, columns, row, parameters)) >= 0;
				case ComparisonType.LESS_THAN: return !IsNull(value) && Compare(value, Value(right, columns, row, parameters)) < 0;
				case ComparisonType.LESS_THAN_OR_EQUAL: return !IsNull(value) && Compare(value, Value(right, columns, row, parameters)) <= 0;
				case ComparisonType.LIKE: return !IsNull(value) && Like(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(Value(right, columns, row, parameters)));
				case ComparisonType.NOT_LIKE: return !IsNull(value) && !Like(Convert.ToString(value, CultureInfo.InvariantCulture), Convert.ToString(Value(right, columns, row, parameters)));
				// IS and IS_NOT look only at nullness: "x IS NULL" holds exactly when x is null.
				case ComparisonType.IS: return IsNull(value) == IsNull(Value(right, columns, row, parameters));
				case ComparisonType.IS_NOT: return IsNull(value) != IsNull(Value(right, columns, row, parameters));
				case ComparisonType.IN:
				case ComparisonType.NOT_IN:
					bool found = false;
					// Every item is evaluated, so a missing parameter in any item throws even
					// after a match.
					foreach (SqlExpression item in ((SqlExpressionList)right).GetExprList())
						found |= Compare(value, Value(item, columns, row, parameters)) == 0;
					return !IsNull(value) && found == (criteria.GetOperator() == ComparisonType.IN);
				case ComparisonType.BETWEEN:
				case ComparisonType.NOT_BETWEEN:
					SqlExpression[] bounds = ((SqlExpressionList)right).GetExprList();
					// Both bounds are inclusive: 5 BETWEEN 1 AND 5 holds. The list is read as
					// exactly its first two items.
					bool inside = Compare(value, Value(bounds[0], columns, row, parameters)) >= 0 && Compare(value, Value(bounds[1], columns, row, parameters)) <= 0;
					return !IsNull(value) && inside == (criteria.GetOperator() == ComparisonType.BETWEEN);
			}
			throw new IM("Query", "The operator " + criteria.GetOperatorAsString() + " is not supported.");
		}

		private static bool IsNull(object value) { return value == null || value == DBNull.Value; }

		private static bool Like(string value, string pattern)
		{
			// Regex.Escape leaves % and _ alone, so only they become wildcards: "a_c%" gives
			// ^a.c.*$; brackets stay literal.
			string regex = "^" + Regex.Escape(pattern ?? "").Replace("%", ".*").Replace("_", ".") + "$";
			// Singleline lets % span line breaks; matching ignores case.
			return Regex.IsMatch(value, regex, RegexOptions.IgnoreCase | RegexOptions.Singleline);
		}

		/// <summary>A column's value in the row, a parameter's value, or a literal.</summary>
		private static object Value(SqlExpression expression, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters)
		{
			// A SqlConstantColumn is a SqlColumn but holds a literal, so it is evaluated instead
			// of read from the row.
			if (expression is SqlColumn && !(expression is SqlConstantColumn))
				return row[Index(columns, ((SqlColumn)expression).GetColumnName())];
			SqlValueExpression literal = expression as SqlValueExpression;
			if (literal != null && literal.IsParameter())
			{
				QueryParameter parameter = null;
				foreach (QueryParameter candidate in parameters ?? new QueryParameterCollection())
				{
					// Markers are stripped on both sides, so "@id" matches ":id"; with duplicates
					// the last candidate wins because the loop does not stop.
					if (PAM.I(candidate.GetName().TrimStart('@', ':', '?'), literal.GetParameterName().TrimStart('@', ':', '?')))
						parameter = candidate;
				}
				if (parameter == null)
					throw new IM("Query", "No value was given for the parameter " + literal.GetParameterName() + ".");
				object value = parameter.GetOriginalValue();
				// An IX is unwrapped to its DateTime or TimeSpan so Compare sees the plain value.
				return value is IX ? (object)((IX)value).value : value;
			}
			SqlValue evaluated = expression.Evaluate();
			return evaluated == null ? null : evaluated.GetOriginalValue();
		}
	}
}
