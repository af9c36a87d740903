using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using EvdeFen.ApacheHBase;
using EvdeFen.Sql;
using System.Data.CData.ApacheHBase;
using StatementType = EvdeFen.Sql.StatementType;

namespace rho170n
{
	/// <summary>Rows held in memory, typed by their columns.</summary>
	internal sealed class RowResultSet : IResultSet
	{
		internal readonly ColumnInfo[] columns;
		internal readonly List<object[]> rows;
		private readonly int affected;
		/// <summary>
		/// Starts before the first row, so Next must be called before GetValue; reading at -1
		/// throws from the list indexer.
		/// </summary>
		private int position = -1;

		public RowResultSet(ColumnInfo[] columns, List<object[]> rows, int affected)
		{
			this.columns = columns;
			this.rows = rows;
			this.affected = affected;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) { }
		/// <summary>
		/// Moves back even when already before the first row, so the position can drop below -1.
		/// </summary>
		public bool Previous() { return --position >= 0; }
		public bool Next() { return ++position < rows.Count; }
		public bool Absolute(int row)
		{
			// The position is kept even when out of range; the return value says whether a row is
			// there.
			position = row;
			return row >= 0 && row < rows.Count;
		}
		/// <summary>
		/// Sets the position to the row count so a later Next returns false.
		/// </summary>
		public void Close() { position = rows.Count; }
		public ColumnInfo[] GetMetadata() { return columns; }
		public object GetValue(int columnIndex) { return rows[position][columnIndex]; }
		/// <summary>
		/// The requested sqlType is ignored; values come back as they were stored in the row.
		/// </summary>
		public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
		public int GetColumnCount() { return columns.Length; }
		public int GetRowsAffected() { return affected; }
	}

	/// <summary>Tables of rows kept for a connection (the rows of INSERT/UPDATE/DELETE ... SELECT, LastResultInfo): d reads, C drops, g sets the columns, F adds a row.</summary>
	internal sealed class TemporaryTables
	{
		/// <summary>
		/// Table names match regardless of case.
		/// </summary>
		private readonly Dictionary<string, List<Isu>> tables = new Dictionary<string, List<Isu>>(StringComparer.OrdinalIgnoreCase);
		internal ColumnInfo[] columns = new ColumnInfo[0];

		public Isu[] d(string table)
		{
			List<Isu> rows;
			// An unknown table gives an empty array; ToArray returns a copy, so rows added later
			// do not show up in it.
			return tables.TryGetValue(table, out rows) ? rows.ToArray() : new Isu[0];
		}
		public void C(string table) { tables.Remove(table); }
		public void g(ColumnInfo[] tableColumns) { columns = tableColumns; }
		public void F(string table, Isu row)
		{
			List<Isu> rows;
			if (!tables.TryGetValue(table, out rows))
				tables[table] = rows = new List<Isu>();
			rows.Add(row);
		}
	}

	/// <summary>
	/// The root of the data access chain: it runs the operations of OperationRegistry for the
	/// connection. Tables and columns come from SYSTABLES and SYSTABLECOLUMNS; SELECT pages through
	/// the scanner (rows@next); INSERT, UPDATE and DELETE of a table run MODIFY; on sys_tables,
	/// INSERT/UPDATE run MODIFYTABLE and DELETE runs DELETETABLE, as do ALTER TABLE ... ADD and
	/// DROP TABLE; a procedure call runs the operation of its name.
	/// </summary>
	internal class Tc : IDataAccess
	{
		internal const string Prefix = "MELMETRO.APACHEHBASEADOOPS.";
		internal const string SysTables = "sys_tables";
		private ApacheHBaseConnection connection;
		private readonly IDataAccess next;

		public Tc(IDataAccess next) { this.next = next; }

		public void SetConnection(IDataConnection dataConnection) { connection = (ApacheHBaseConnection)dataConnection; }
		public DbOption GetDbOption() { return OperationRegistry.OptionBuilder.Build(); }
		public bool GetAutoCommit() { return true; }
		public void SetAutoCommit(bool autoCommit) { }
		public void BeginTransaction() { }
		public void CommitTransaction() { }
		public void RollbackTransaction() { }
		public int GetIsolationLevel() { return (int)IsolationLevel.Unspecified; }
		public void SetIsolationLevel(int isolationLevel) { }
		public string[] GetCatalogs() { return new string[] { "EvdeFen" }; }
		public SchemaInfo[] GetSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo("EvdeFen", "ApacheHBase", null) }; }
		public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return new IndexInfo[0]; }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			return new SpInfo[] { new SpInfo("EvdeFen", "ApacheHBase", "Delete", 1, "Deletes the table named by TableName.", null) };
		}
		public IResultSet PrepareQuery(SQLQuery query) { return ExecuteQuery(query, null, 0); }
		public void Connect() { }
		public void Disconnect() { }
		public IDataAccess GetNext() { return next; }

		public void TestConnection() { Run("TESTCONNECTION", connection.Input(), null, null); }

		/// <summary>Runs a registered operation (or procedure) and returns the rows it pushes.</summary>
		internal List<Isu> Run(string name, Isu input, SqlParser statement, QueryParameterCollection parameters)
		{
			// Names are looked up upper-cased under the prefix, so "select" looks up
			// "MELMETRO.APACHEHBASEADOOPS.SELECT".
			Type type = OperationRegistry.OperationTypes.R(Prefix + name.ToUpperInvariant());
			if (type == null)
				throw new kv("ApacheHBase", "The operation " + name + " is not supported.");
			IqM context = new IqM(input, null, null);
			context.connection = connection;
			context.statement = statement;
			context.parameters = parameters;
			object operation = Activator.CreateInstance(type);
			// A procedure runs through a module wrapper; any other registered type must implement
			// Ik or the cast throws.
			if (operation is IProcedure)
				((IProcedure)operation).Execute(new ApacheHBaseModuleImpl(connection, input, context));
			else
				((Ik)operation).t(context);
			// The rows the operation added to the context are the result.
			return context.results;
		}

		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			List<TableInfo> tables = new List<TableInfo>();
			foreach (Isu row in Run("SYSTABLES", connection.Input(), null, null))
			{
				string name = row.Hf("tablename");
				if (RG.xW(tableName) || Ild.A(tableName, name))
					tables.Add(new TableInfo("EvdeFen", "ApacheHBase", name, "TABLE", null, null, false, null));
			}
			return tables.ToArray();
		}

		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			// sys_tables is not asked of the store: it always has these two columns, with
			// TableName as the key.
			if (Ild.A(tableName, SysTables))
				return new ColumnInfo[] { Column(0, tableName, "TableName", "string", true, null), Column(1, tableName, "ColumnFamily", "string", false, null) };
			Isu input = connection.Input();
			input.pG("TableName", tableName);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// Ordinals follow the order in which SYSTABLECOLUMNS yields its rows.
			foreach (Isu row in Run("SYSTABLECOLUMNS", input, null, null))
				columns.Add(Column(columns.Count, row.Hf("TableName"), row.Hf("ColumnName"), row.Hf("SystemDataType"), RG.Z(row.Hf("IsKey"), false), row.Hf("Description")));
			return columns.ToArray();
		}

		private static ColumnInfo Column(int ordinal, string table, string name, string type, bool isKey, string description)
		{
			DbType dbType = lc.T(type);
			// String columns report size 2000 and others report 0; a key column is reported as not
			// nullable.
			return new ColumnInfo(ordinal, table + "." + name, "EvdeFen", "ApacheHBase", table, name, (int)dbType, dbType == DbType.String ? 2000 : 0, 0, 0,
				RG.NN(type, "string"), false, false, false, !isKey, false, isKey, false, description, null, null);
		}

		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			SqlParser parser = query.GetQuery();
			// Text that did not parse into a statement is taken as a procedure call.
			if (parser.GetStatement() == null)
				return Procedure(parser.GetOriginal().Trim(), parameters);
			parser.BindParameters(parameters);
			StatementType type = parser.GetStatementType();
			string table = parser.GetStatement().GetTableName();
			Isu input = connection.Input();
			if (type == StatementType.SELECT)
				return Ild.A(table, SysTables) ? SysTablesRows() : Select(parser, parameters, input);
			List<Isu> results;
			if (type == StatementType.DROP)
			{
				input.pG("TableName", table);
				results = Run("DELETETABLE", input, parser, parameters);
			}
			else if (type == StatementType.ALTER)
			{
				input.pG("TableName", table);
				input.pG("operation", "UPDATE");
				// Each column definition of ALTER TABLE ... ADD is passed as one ColumnFamily
				// input.
				foreach (SqlColumnDefinition definition in ((SqlAlterTableStatement)parser.GetStatement()).GetAlterTableAction().GetColumnDefinitions())
					input.pD("ColumnFamily", definition.ColumnName);
				results = Run("MODIFYTABLE", input, parser, parameters);
			}
			else if (Ild.A(table, SysTables))
			{
				SchemaInputs(parser, input);
				results = Run(type == StatementType.DELETE ? "DELETETABLE" : "MODIFYTABLE", input, parser, parameters);
			}
			else
				results = Run("MODIFY", input, parser, parameters);
			// Data and schema statements return no columns; the affected count is the number of
			// rows the operation pushed.
			return new RowResultSet(new ColumnInfo[0], new List<object[]>(), results.Count);
		}

		/// <summary>The TableName and ColumnFamily values of a statement on sys_tables (its columns, else its WHERE).</summary>
		private static void SchemaInputs(SqlParser parser, Isu input)
		{
			// A statement without a column list, such as DELETE, gets its TableName only from the
			// WHERE part.
			SqlCollection<SqlColumn> columns = parser.GetStatement().GetColumns();
			if (columns != null)
			{
				foreach (SqlColumn column in columns)
				{
					string value = column.EvaluateValue().GetValueAsString(null);
					// TableName sets the table; every column whose name starts with ColumnFamily
					// (ColumnFamily, ColumnFamily2, ...) adds one ColumnFamily input.
					if (Ild.A(column.GetColumnName(), "TableName"))
						input.pG("TableName", value);
					else if (column.GetColumnName().StartsWith("ColumnFamily", StringComparison.OrdinalIgnoreCase))
						input.pD("ColumnFamily", value);
				}
			}
			// Only a single comparison with TableName on its left is read; a WHERE joining
			// conditions with AND or OR is not a SqlCriteria and is skipped. It runs after the
			// columns, so its TableName comes last.
			SqlCriteria criteria = parser.GetStatement().GetCriteria() as SqlCriteria;
			if (criteria != null && criteria.GetLeft() is SqlColumn && Ild.A(((SqlColumn)criteria.GetLeft()).GetColumnName(), "TableName"))
				input.pG("TableName", criteria.GetRight().Evaluate().GetValueAsString(null));
		}

		private IResultSet SysTablesRows()
		{
			List<object[]> rows = new List<object[]>();
			foreach (TableInfo table in GetTables(null, null, null))
				rows.Add(new object[] { table.GetTableName() });
			// The affected count equals the number of tables listed.
			return new RowResultSet(new ColumnInfo[] { Column(0, SysTables, "TableName", "string", true, null) }, rows, rows.Count);
		}

		/// <summary>A procedure call "Name" or "EXEC Name @p = v": the parameters are its inputs.</summary>
		internal IResultSet Procedure(string text, QueryParameterCollection parameters)
		{
			// "EXEC [Delete] @TableName = 'a''b'" gives "Delete" in group 1 and the argument text
			// in group 2; EXEC or EXECUTE and the brackets are optional.
			Match call = Regex.Match(text, @"^(?:EXEC(?:UTE)?\s+)?\[?(\w+)\]?\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			Isu input = connection.Input();
			// A quoted value may hold commas and spaces, and doubled quotes come back as one, so
			// 'a''b' gives a'b; an unquoted value ends at a comma or whitespace.
			foreach (Match argument in Regex.Matches(call.Groups[2].Value, @"@?(\w+)\s*=\s*(?:'((?:[^']|'')*)'|([^,\s]+))"))
				input.pG(argument.Groups[1].Value, argument.Groups[2].Success ? argument.Groups[2].Value.Replace("''", "'") : argument.Groups[3].Value);
			if (parameters != null)
			{
				// Bound parameters are added after the text arguments, with their @, : or ? prefix
				// stripped.
				foreach (QueryParameter parameter in parameters)
					input.pG(parameter.GetName().TrimStart('@', ':', '?'), parameter.GetValueAsString());
			}
			List<Isu> results = Run(call.Groups[1].Value, input, null, parameters);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			List<object[]> rows = new List<object[]>();
			foreach (Isu result in results)
			{
				// Columns are gathered from every result, not only the first, in first-seen order,
				// so results with different fields share one column set; all are typed string.
				foreach (string name in result.HV())
				{
					if (!columns.Exists(c => Ild.A(c.GetColumnName(), name)))
						columns.Add(Column(columns.Count, call.Groups[1].Value, name, "string", false, null));
				}
			}
			foreach (Isu result in results)
				rows.Add(columns.ConvertAll(c => (object)result.Hf(c.GetColumnName()) ?? DBNull.Value).ToArray());
			return new RowResultSet(columns.ToArray(), rows, results.Count);
		}

		/// <summary>Runs SELECT and then each following page (rows@next) until a page brings no rows.</summary>
		private IResultSet Select(SqlParser parser, QueryParameterCollection parameters, Isu input)
		{
			ColumnInfo[] columns = connection.GetColumns(null, null, parser.GetStatement().GetTableName());
			List<object[]> rows = new List<object[]>();
			while (true)
			{
				string next = null;
				int found = 0;
				foreach (Isu row in Run("SELECT", input, parser, parameters))
				{
					// Schema rows are skipped and do not count as found.
					if (RG.Z(row.Hf("@isschema"), false))
						continue;
					found++;
					// The last data row's rows@next is the one used to ask for the next page.
					next = row.Hf("rows@next");
					object[] values = new object[columns.Length];
					for (int i = 0; i < columns.Length; i++)
						values[i] = Value(row.Hf(columns[i].GetColumnName()), (DbType)columns[i].GetDataType());
					rows.Add(values);
				}
				// Stops on a page with no data rows, or when the page's last row carries no
				// rows@next.
				if (found == 0 || next == null)
					break;
				// Later pages get a fresh input holding only rows@next; the first page's inputs
				// are not sent again.
				input = connection.Input();
				input.pG("rows@next", next);
			}
			return new RowResultSet(columns, rows, rows.Count);
		}

		/// <summary>A text value as its column's type; null or unreadable values are DBNull.</summary>
		internal static object Value(string value, DbType type)
		{
			// Parsing uses the invariant culture; a value that does not parse or overflows the
			// type, such as "3000000000" for Int32, becomes DBNull.
			if (value == null)
				return DBNull.Value;
			CultureInfo c = CultureInfo.InvariantCulture;
			switch (type)
			{
				case DbType.Int32: { int r; return int.TryParse(value, NumberStyles.Integer, c, out r) ? (object)r : DBNull.Value; }
				case DbType.Int64: { long r; return long.TryParse(value, NumberStyles.Integer, c, out r) ? (object)r : DBNull.Value; }
				case DbType.Double: { double r; return double.TryParse(value, NumberStyles.Float, c, out r) ? (object)r : DBNull.Value; }
				case DbType.DateTime: { DateTime r; return DateTime.TryParse(value, c, DateTimeStyles.None, out r) ? (object)r : DBNull.Value; }
				// Only "true" and "false", in any case, parse; "1" or "yes" become DBNull.
				case DbType.Boolean: { bool r; return bool.TryParse(value, out r) ? (object)r : DBNull.Value; }
				// Other types, Decimal among them, stay as text.
				default: return value;
			}
		}
	}

	/// <summary>Metadata layer: keeps each table's columns once read (until a statement changes data or schema).</summary>
	internal class Tu : ProxyIDataAccess
	{
		/// <summary>
		/// Each layer instance has its own cache, keyed by table name regardless of case.
		/// </summary>
		private readonly Dictionary<string, ColumnInfo[]> columns = new Dictionary<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);
		public Tu(IDataAccess next) : base(next) { }

		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			ColumnInfo[] found;
			// tableName must not be null, since the dictionary throws on a null key.
			if (!columns.TryGetValue(tableName, out found))
				columns[tableName] = found = base.GetColumns(catalogName, schemaName, tableName);
			return found;
		}

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			// Any statement other than SELECT empties the whole cache, not only the entry of the
			// table it names.
			if (query.GetQuery().GetStatementType() != StatementType.SELECT)
				columns.Clear();
			return base.ExecuteQuery(query, parameters, maxRows);
		}
	}

	/// <summary>
	/// Enhanced query layer: what the query evaluation (OperationRegistry's QueryEvaluation) says the
	/// source does not run in full (ordering, a RowKey ending match, ...) is done here over the rows:
	/// the WHERE condition and ORDER BY.
	/// </summary>
	internal class IGc : ProxyIDataAccess
	{
		public IGc(IDataAccess next) : base(next) { }

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			IResultSet result = base.ExecuteQuery(query, parameters, maxRows);
			RowResultSet table = result as RowResultSet;
			SqlQueryStatement select = query.GetQuery().GetStatement() as SqlQueryStatement;
			if (table == null || select == null)
				return result;
			// The evaluation is read from the registry for every query and given this layer's
			// connection.
			IQueryEvaluation evaluation = (IQueryEvaluation)OperationRegistry.OptionBuilder.GetConfigAsObject(DbOptions.QueryEvaluation);
			evaluation.SetConnection(_connection);
			// When the source runs the whole query, its rows are returned untouched.
			if (evaluation.CanExecute(query).GetResultInfo() == ResultInfo.Full)
				return result;
			// Otherwise WHERE is applied again over every row the layer below returned.
			List<object[]> rows = table.rows.FindAll(row => select.GetCriteria() == null || vs.Test(select.GetCriteria(), table.columns, row));
			SqlCollection<SqlOrderSpec> order = select.GetOrderBy();
			if (order != null && order.Size() > 0)
			{
				List<object[]> sorted = new List<object[]>(rows);
				// List.Sort is not stable, so rows equal on every ORDER BY key may come in any
				// order.
				sorted.Sort(delegate (object[] a, object[] b)
				{
					foreach (SqlOrderSpec spec in order)
					{
						// Each ORDER BY item must be a plain column of the result; anything else
						// fails the cast, and an unknown name throws.
						int index = vs.Index(table.columns, ((SqlColumn)spec.GetExpr()).GetColumnName());
						int compared = vs.Compare(a[index], b[index]);
						if (compared != 0)
							return spec.GetOrder() == SortOrder.Desc ? -compared : compared;
					}
					return 0;
				});
				rows = sorted;
			}
			return new RowResultSet(table.columns, rows, rows.Count);
		}

		public override void SetConnection(IDataConnection connection)
		{
			_connection = connection;
			base.SetConnection(connection);
		}
	}

	/// <summary>Result layer: OFFSET, LIMIT (and the command's row limit) and the select list of a SELECT.</summary>
	internal class vs : ProxyIDataAccess
	{
		public vs(IDataAccess next) : base(next) { }

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			IResultSet result = base.ExecuteQuery(query, parameters, maxRows);
			RowResultSet table = result as RowResultSet;
			SqlQueryStatement select = query.GetQuery().GetStatement() as SqlQueryStatement;
			if (table == null || select == null)
				return result;
			List<object[]> rows = table.rows;
			// A negative offset counts as 0.
			int offset = Math.Max(select.GetOffset(), 0);
			int limit = select.GetLimit();
			// A non-negative maxRows caps LIMIT, so LIMIT 50 with maxRows 10 gives 10; a negative
			// LIMIT means no limit.
			if (maxRows >= 0 && (limit < 0 || maxRows < limit))
				limit = maxRows;
			// With 10 rows, offset 8 and limit 5, this takes rows 8 and 9; offset 12 gives an
			// empty range instead of throwing.
			rows = rows.GetRange(Math.Min(offset, rows.Count), Math.Max(0, Math.Min(rows.Count - offset, limit < 0 ? int.MaxValue : limit)));
			// SELECT * keeps every column in source order.
			if (select.IsAsteriskQuery())
				return new RowResultSet(table.columns, rows, rows.Count);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			List<int> picked = new List<int>();
			foreach (SqlColumn column in select.GetColumns())
			{
				// Each select item is found by name; an unknown column throws.
				int index = Index(table.columns, column.GetColumnName());
				picked.Add(index);
				ColumnInfo source = table.columns[index];
				// An aliased column takes the alias as its name and is nullable and not a key; any
				// other column copies its source at the new ordinal.
				columns.Add(column.HasAlias()
					? new ColumnInfo(columns.Count, column.GetAlias(), null, null, source.GetTableName(), column.GetAlias(), source.GetDataType(), source.GetColumnSize(), 0, 0, source.GetDataTypeName(), false, false, false, true, false, false, false, null, null, null)
					: new ColumnInfo(columns.Count, source));
			}
			List<object[]> projected = rows.ConvertAll(delegate (object[] row)
			{
				object[] values = new object[picked.Count];
				for (int i = 0; i < picked.Count; i++)
					values[i] = row[picked[i]];
				return values;
			});
			return new RowResultSet(columns.ToArray(), projected, projected.Count);
		}

		/// <summary>
		/// The first match wins.
		/// </summary>
		internal static int Index(ColumnInfo[] columns, string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				if (Ild.A(columns[i].GetColumnName(), name))
					return i;
			}
			throw new kw("Unknown column " + name + ".");
		}

		/// <summary>Compares two values: nulls first, numbers and dates by value, text by ordinal.</summary>
		internal static int Compare(object a, object b)
		{
			// Nulls and DBNull sort before every value; two nulls are equal.
			bool na = a == null || a == DBNull.Value, nb = b == null || b == DBNull.Value;
			if (na || nb)
				return na == nb ? 0 : na ? -1 : 1;
			double da, db;
			CultureInfo c = CultureInfo.InvariantCulture;
			// Numbers compare by value unless both sides are strings, so int 9 sorts before "10",
			// but "10" sorts before "9" when both are text.
			if (!(a is string && b is string) && double.TryParse(Convert.ToString(a, c), NumberStyles.Float, c, out da) && double.TryParse(Convert.ToString(b, c), NumberStyles.Float, c, out db))
				return da.CompareTo(db);
			// DateTimes do not format as numbers, so two dates reach this point and compare by
			// value.
			if (a is DateTime && b is DateTime)
				return ((DateTime)a).CompareTo((DateTime)b);
			// Anything else, mixed types included, compares by its invariant text.
			return string.CompareOrdinal(Convert.ToString(a, c), Convert.ToString(b, c));
		}

		/// <summary>Whether a row meets a WHERE condition (parameters are bound to the statement).</summary>
		internal static bool Test(SqlConditionNode node, ColumnInfo[] columns, object[] row)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				bool left = Test(condition.GetLeft(), columns, row);
				// AND and OR short-circuit: the right side is not evaluated once the left decides.
				return condition.GetLogicOp() == SqlLogicalOperator.And ? left && Test(condition.GetRight(), columns, row) : left || Test(condition.GetRight(), columns, row);
			}
			if (node is SqlConditionNot)
				return !Test(((SqlConditionNot)node).GetCondition(), columns, row);
			SqlCriteria criteria = (SqlCriteria)node;
			object value = ValueOf(criteria.GetLeft(), columns, row);
			SqlExpression right = criteria.GetRight();
			// A null left value fails every comparison, NOT_EQUAL, NOT LIKE and NOT IN included;
			// only IS matches it.
			bool isNull = value == null || value == DBNull.Value;
			switch (criteria.GetOperator())
			{
				case ComparisonType.EQUAL: return !isNull && Compare(value, ValueOf(right, columns, row)) == 0;
				case ComparisonType.NOT_EQUAL: return !isNull && Compare(value, ValueOf(right, columns, row)) != 0;
				case ComparisonType.GREATER_THAN: return !isNull && Compare(value, ValueOf(right, columns, row)) > 0;
				case ComparisonType.GREATER_THAN_OR_EQUAL: return !isNull && Compare(value, ValueOf(right, columns, row)) >= 0;
				case ComparisonType.LESS_THAN: return !isNull && Compare(value, ValueOf(right, columns, row)) < 0;
				case ComparisonType.LESS_THAN_OR_EQUAL: return !isNull && Compare(value, ValueOf(right, columns, row)) <= 0;
				case ComparisonType.LIKE:
				case ComparisonType.NOT_LIKE:
					// The pattern is escaped first, then % and _ become .* and ., so "a_c%"
					// matches "abcd", while a dot in the pattern matches only a dot.
					string pattern = "^" + Regex.Escape(Convert.ToString(ValueOf(right, columns, row))).Replace("%", ".*").Replace("_", ".") + "$";
					return !isNull && Regex.IsMatch(Convert.ToString(value, CultureInfo.InvariantCulture), pattern, RegexOptions.Singleline) == (criteria.GetOperator() == ComparisonType.LIKE);
				case ComparisonType.IS: return isNull;
				case ComparisonType.IS_NOT: return !isNull;
				case ComparisonType.IN:
				case ComparisonType.NOT_IN:
					bool found = false;
					// Every IN item is compared, even after a match.
					foreach (SqlExpression item in ((SqlExpressionList)right).GetExprList())
						found |= Compare(value, ValueOf(item, columns, row)) == 0;
					return !isNull && found == (criteria.GetOperator() == ComparisonType.IN);
			}
			// Operators not listed above throw.
			throw new kw("The operator " + criteria.GetOperatorAsString() + " is not supported.");
		}

		private static object ValueOf(SqlExpression expression, ColumnInfo[] columns, object[] row)
		{
			// Constant columns are evaluated like any other expression; only real columns are read
			// from the row.
			if (expression is SqlColumn && !(expression is SqlConstantColumn))
				return row[Index(columns, ((SqlColumn)expression).GetColumnName())];
			SqlValue value = expression.Evaluate();
			return value == null ? null : value.GetOriginalValue();
		}
	}
}
