using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace JsonOperations
{
	/// <summary>
	/// The driver layer of the data access chain: metadata from the connection (schema files and
	/// the SYSTABLES/SYSTABLECOLUMNS operations), the sys_tables and sys_tablecolumns tables, and
	/// the rows of a SELECT from the GET operation (through the table's schema file when Location
	/// holds one).
	/// </summary>
	internal class QN : ProxyIDataAccess
	{
		private ConnectionCore core;
		private bool autoCommit = true;
		private int isolationLevel;

		public QN(IDataAccess next) : base(next)
		{
		}

		public override void SetConnection(IDataConnection connection)
		{
			_connection = connection;
			// The connection must be a ConnectionCore; any other IDataConnection fails this cast.
			core = (ConnectionCore)connection;
		}

		public override DbOption GetDbOption() { return ProviderRegistry.DbOptions.Build(); }
		public override bool GetAutoCommit() { return autoCommit; }
		public override void SetAutoCommit(bool value) { autoCommit = value; }
		/// <summary>
		/// There are no transactions: begin, commit and rollback do nothing, and the auto-commit
		/// flag and isolation level are only stored and returned.
		/// </summary>
		public override void BeginTransaction() { }
		public override void CommitTransaction() { }
		public override void RollbackTransaction() { }
		public override int GetIsolationLevel() { return isolationLevel; }
		public override void SetIsolationLevel(int value) { isolationLevel = value; }
		public override string[] GetCatalogs() { return new string[] { core.GetCatalogName() }; }
		public override SchemaInfo[] GetSchemas(string catalogName) { return new SchemaInfo[] { new SchemaInfo(core.GetCatalogName(), core.GetSchemaName(), null) }; }
		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return core.GetTables(catalogName, schemaName, tableName); }
		public override TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return core.GetViews(catalogName, schemaName, tableName); }
		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return core.GetColumns(catalogName, schemaName, tableName); }
		public override IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return new IndexInfo[0]; }
		public override SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return core.GetProcedures(catalogName, schemaName, procedureName); }
		public override SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return core.GetProcedureParameters(catalogName, schemaName, procedureName); }
		public override IResultSet PrepareQuery(SQLQuery query) { return null; }
		public override void TestConnection() { core.RunCommand("MELMETRO.JSONPROVIDEROPS.TESTCONNECTION", core.CreateInputs(null), null); }
		public override void Connect() { }
		public override void Disconnect() { core.RunCommand("MELMETRO.JSONPROVIDEROPS.DISCONNECT", core.CreateInputs(null), null); }
		/// <summary>
		/// Nothing is forwarded past this layer, so it answers every call itself.
		/// </summary>
		public override IDataAccess GetNext() { return null; }

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			SqlParser parser = query.GetQuery();
			SqlStatement statement = parser.GetStatement();
			if (statement == null)
				throw new OperationException("JSONProviderError", parser.failedParseException != null ? parser.failedParseException.Message : "The statement " + parser.GetOriginal() + " is not supported.");
			if (statement.GetStatementType() != StatementType.SELECT)
				throw new OperationException("JSONProviderError", statement.GetStatementType() + " statements are not supported by the JSON provider.");
			string table = statement.GetTable().GetName();
			// The two system tables are answered here, before the table lookup below, so they work
			// even though GetTables does not list them.
			if (PathHelper.q(table, "sys_tables"))
				return SysTables();
			if (PathHelper.q(table, "sys_tablecolumns"))
				return SysTableColumns();
			// Any other table must be listed by GetTables; otherwise the GET command is never run.
			if (core.GetTables(null, null, table).Length == 0)
				throw new OperationException("JSONProviderError", "The table " + table + " does not exist.");

			ColumnInfo[] columns = core.GetColumns(null, null, table);
			DataRow2 inputs = core.CreateInputs(core.FindSchema(table));
			List<object[]> rows = new List<object[]>();
			// Each value is read by its metadata column name and converted to that column's data
			// type, so every row has the GetColumns layout and order. Source fields with no
			// metadata column are dropped.
			foreach (DataRow2 row in core.RunCommand("MELMETRO.JSONPROVIDEROPS.GET", inputs, new SQLQueryInfo(parser, null)))
			{
				object[] values = new object[columns.Length];
				for (int i = 0; i < columns.Length; i++)
					values[i] = TypeNames.Convert(row.PG(columns[i].GetColumnName()), columns[i].GetDataType());
				rows.Add(values);
			}
			return new RowResultSet(columns, rows);
		}

		private IResultSet SysTables()
		{
			ColumnInfo[] columns = { new ColumnInfo("CatalogName", (int)System.Data.DbType.String, 255), new ColumnInfo("SchemaName", (int)System.Data.DbType.String, 255), new ColumnInfo("TableName", (int)System.Data.DbType.String, 255), new ColumnInfo("TableType", (int)System.Data.DbType.String, 255) };
			List<object[]> rows = new List<object[]>();
			foreach (TableInfo info in core.GetTables(null, null, null))
				rows.Add(new object[] { info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType() });
			return new RowResultSet(Ordinals(columns), rows);
		}

		private IResultSet SysTableColumns()
		{
			ColumnInfo[] columns = { new ColumnInfo("TableName", (int)System.Data.DbType.String, 255), new ColumnInfo("ColumnName", (int)System.Data.DbType.String, 255), new ColumnInfo("DataTypeName", (int)System.Data.DbType.String, 255), new ColumnInfo("Ordinal", (int)System.Data.DbType.Int32, 4) };
			List<object[]> rows = new List<object[]>();
			foreach (TableInfo info in core.GetTables(null, null, null))
			{
				foreach (ColumnInfo column in core.GetColumns(null, null, info.GetTableName()))
					rows.Add(new object[] { info.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() });
			}
			return new RowResultSet(Ordinals(columns), rows);
		}

		/// <summary>
		/// The array is rewritten in place, and each column's ordinal becomes its position in the
		/// array.
		/// </summary>
		private static ColumnInfo[] Ordinals(ColumnInfo[] columns)
		{
			for (int i = 0; i < columns.Length; i++)
				columns[i] = new ColumnInfo(i, columns[i]);
			return columns;
		}
	}

	/// <summary>
	/// The enhancement layer: what the source does not do for a SELECT — WHERE, the column list,
	/// ORDER BY, LIMIT/OFFSET — done on the rows the driver returns.
	/// </summary>
	internal class Qm : ProxyIDataAccess
	{
		public Qm(IDataAccess next) : base(next)
		{
		}

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			// The layer below must return a RowResultSet; any other IResultSet fails this cast.
			RowResultSet result = (RowResultSet)_next.ExecuteQuery(query, parameters, maxRows);
			SqlQueryStatement select = query.GetQuery().GetSelect();
			if (select == null)
				return result;
			List<object[]> rows = new List<object[]>();
			foreach (object[] row in result.Rows)
			{
				// WHERE runs first, then ORDER BY, then OFFSET/LIMIT, and the column list last.
				// WHERE and ORDER BY can therefore use columns that the SELECT list leaves out.
				if (select.GetCriteria() == null || Matches(select.GetCriteria(), result.Columns, row, parameters))
					rows.Add(row);
			}
			SqlCollection<SqlOrderSpec> order = select.GetOrderBy();
			if (order != null && order.Count > 0)
				rows.Sort((x, y) => CompareRows(order, result.Columns, x, y));
			// A negative offset counts as 0. A negative limit means no limit, and a positive
			// maxRows caps whichever limit applies.
			int offset = Math.Max(select.GetOffset(), 0);
			int limit = select.GetLimit() >= 0 ? select.GetLimit() : int.MaxValue;
			if (maxRows > 0)
				limit = Math.Min(limit, maxRows);
			// Both ends are clamped to the row count. With 10 rows, offset 8 and limit 5 give rows
			// 8–9. Offset 20 gives an empty list rather than an exception.
			rows = rows.GetRange(Math.Min(offset, rows.Count), Math.Max(0, Math.Min(limit, rows.Count - Math.Min(offset, rows.Count))));
			if (select.IsAsteriskQuery())
				return new RowResultSet(result.Columns, rows);

			List<ColumnInfo> columns = new List<ColumnInfo>();
			List<int> picked = new List<int>();
			foreach (SqlColumn column in select.GetColumns())
			{
				int index = IndexOf(result.Columns, column.GetColumnName());
				if (index < 0)
					throw new OperationException("JSONProviderError", "The column " + column.GetColumnName() + " was not found.");
				picked.Add(index);
				// Output ordinals follow the SELECT list position, not the source column position.
				// An alias replaces both the name and the label.
				columns.Add(new ColumnInfo(columns.Count, column.HasAlias() ? Alias(result.Columns[index], column.GetAlias()) : result.Columns[index]));
			}
			List<object[]> projected = new List<object[]>();
			foreach (object[] row in rows)
			{
				object[] values = new object[picked.Count];
				for (int i = 0; i < picked.Count; i++)
					values[i] = row[picked[i]];
				projected.Add(values);
			}
			return new RowResultSet(columns.ToArray(), projected);
		}

		private static ColumnInfo Alias(ColumnInfo column, string alias)
		{
			return new ColumnInfo(column.GetOrdinal(), alias, column.GetCatalogName(), column.GetSchemaName(), column.GetTableName(), null, alias, null,
				column.GetDataType(), column.GetColumnSize(), 0, 0, column.GetDataTypeName(), false, false, false, true, column.GetIsReadonly(), false, false, null, null, column.GetExtraInfo());
		}

		internal static int IndexOf(ColumnInfo[] columns, string name)
		{
			for (int i = 0; i < columns.Length; i++)
			{
				if (PathHelper.q(columns[i].GetColumnName(), name))
					return i;
			}
			return -1;
		}

		private static int CompareRows(SqlCollection<SqlOrderSpec> order, ColumnInfo[] columns, object[] x, object[] y)
		{
			foreach (SqlOrderSpec spec in order)
			{
				SqlColumn column = spec.GetExpr() as SqlColumn;
				// ORDER BY terms that are not plain columns, or name a column that is not found,
				// are skipped silently instead of raising an error.
				int index = column == null ? -1 : IndexOf(columns, column.GetColumnName());
				if (index < 0)
					continue;
				int result = CompareValues(x[index], y[index]);
				if (result != 0)
					return spec.GetOrder() == SortOrder.DESC ? -result : result;
			}
			return 0;
		}

		private static int CompareValues(object a, object b)
		{
			// Null and DBNull sort before every value, and two nulls compare equal.
			if (a == DBNull.Value || a == null)
				return b == DBNull.Value || b == null ? 0 : -1;
			if (b == DBNull.Value || b == null)
				return 1;
			// Values of the same comparable type compare directly. Otherwise both are tried as
			// numbers in invariant text, so int 5 and decimal 5.0 compare equal. Failing that,
			// they compare as case-insensitive ordinal text.
			if (a is IComparable && a.GetType() == b.GetType())
				return ((IComparable)a).CompareTo(b);
			double da, db;
			if (double.TryParse(Convert.ToString(a, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out da)
				&& double.TryParse(Convert.ToString(b, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out db))
				return da.CompareTo(db);
			return string.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);
		}

		private static bool Matches(SqlConditionNode node, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				bool left = Matches(condition.GetLeft(), columns, row, parameters);
				// The right side is only evaluated when the left side does not decide the result,
				// so an unknown column there raises no error in that case.
				return condition.GetLogicOp() == SqlLogicalOperator.And ? left && Matches(condition.GetRight(), columns, row, parameters) : left || Matches(condition.GetRight(), columns, row, parameters);
			}
			if (node is SqlConditionNot)
				return !Matches(((SqlConditionNot)node).GetCondition(), columns, row, parameters);
			SqlCriteria criteria = node as SqlCriteria;
			if (criteria == null)
				throw new OperationException("JSONProviderError", "The condition " + node + " is not supported.");
			object left2 = ValueOf(criteria.GetLeft(), columns, row, parameters);
			SqlExpression rightExpr = criteria.GetRight();
			switch (criteria.GetOperator())
			{
				// IS and IS NOT ignore the right expression and test the left value for null only.
				case ComparisonType.IS:
					return left2 == DBNull.Value || left2 == null;
				case ComparisonType.IS_NOT:
					return !(left2 == DBNull.Value || left2 == null);
				case ComparisonType.IN:
				case ComparisonType.NOT_IN:
					bool found = false;
					// A right side that is not a list finds nothing, so IN is false and NOT IN is
					// true.
					if (rightExpr is SqlExpressionList)
					{
						foreach (SqlExpression item in ((SqlExpressionList)rightExpr).GetExprList())
							found |= CompareValues(left2, ValueOf(item, columns, row, parameters)) == 0;
					}
					return criteria.GetOperator() == ComparisonType.IN ? found : !found;
				case ComparisonType.LIKE:
				case ComparisonType.NOT_LIKE:
					// Regex.Escape leaves % and _ untouched, so they still become wildcards
					// afterwards. 'a_c%' becomes ^a.c.*$. The match ignores case, and Singleline
					// lets % span newlines.
					string pattern = "^" + Regex.Escape(Convert.ToString(ValueOf(rightExpr, columns, row, parameters), CultureInfo.InvariantCulture)).Replace("%", ".*").Replace("_", ".") + "$";
					// A DBNull left value never matches LIKE, so NOT LIKE is true for it.
					bool like = left2 != DBNull.Value && Regex.IsMatch(Convert.ToString(left2, CultureInfo.InvariantCulture), pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
					return criteria.GetOperator() == ComparisonType.LIKE ? like : !like;
			}
			object right = ValueOf(rightExpr, columns, row, parameters);
			// Any null operand makes every comparison false, NOT_EQUAL included.
			if (left2 == DBNull.Value || right == DBNull.Value || left2 == null || right == null)
				return false;
			// A string literal compared with a non-string column is first converted to the
			// column's type, so an int column = '5' compares with 5 and not with text.
			int compared = CompareValues(left2, right is string && !(left2 is string) ? TypeNames.Convert((string)right, (int)TypeNames.ToDbType(TypeName(left2))) : right);
			switch (criteria.GetOperator())
			{
				case ComparisonType.EQUAL: return compared == 0;
				case ComparisonType.NOT_EQUAL: return compared != 0;
				case ComparisonType.GREATER_THAN: return compared > 0;
				case ComparisonType.GREATER_THAN_OR_EQUAL: return compared >= 0;
				case ComparisonType.LESS_THAN: return compared < 0;
				case ComparisonType.LESS_THAN_OR_EQUAL: return compared <= 0;
				default:
					throw new OperationException("JSONProviderError", "The operator " + criteria.GetOperatorAsString() + " is not supported.");
			}
		}

		/// <summary>
		/// CLR types not listed here map to "string", so their literals are compared without
		/// conversion.
		/// </summary>
		private static string TypeName(object value)
		{
			if (value is int) return "integer";
			if (value is long) return "long";
			if (value is double) return "double";
			if (value is decimal) return "decimal";
			if (value is bool) return "boolean";
			if (value is DateTime) return "datetime";
			return "string";
		}

		private static object ValueOf(SqlExpression expression, ColumnInfo[] columns, object[] row, QueryParameterCollection parameters)
		{
			SqlColumn column = expression as SqlColumn;
			// Constant columns are evaluated as values below instead of being looked up as row
			// columns.
			if (column != null && !(expression is SqlConstantColumn))
			{
				int index = IndexOf(columns, column.GetColumnName());
				if (index < 0)
					throw new OperationException("JSONProviderError", "The column " + column.GetColumnName() + " was not found.");
				return row[index];
			}
			SqlValueExpression value = expression as SqlValueExpression;
			if (value != null && value.IsParameter())
			{
				QueryParameter parameter = null;
				// A leading '@' is ignored on both names, so "@id" matches "id". When several
				// names match, the last one wins. A null collection counts as empty, so the
				// parameter is reported missing.
				foreach (QueryParameter given in parameters ?? new QueryParameterCollection())
				{
					if (PathHelper.q(given.GetName().TrimStart('@'), value.GetParameterName().TrimStart('@')))
						parameter = given;
				}
				if (parameter == null)
					throw new OperationException("JSONProviderError", "The parameter " + value.GetParameterName() + " was not given.");
				// A null parameter value becomes DBNull, so it takes part in comparisons as SQL
				// null.
				return parameter.GetOriginalValue() ?? DBNull.Value;
			}
			SqlValue evaluated = expression.Evaluate();
			return evaluated == null || evaluated.GetOriginalValue() == null ? (object)DBNull.Value : evaluated.GetOriginalValue();
		}
	}

	/// <summary>The aggregation layer (no aggregation of its own: calls pass on).</summary>
	internal class WH : ProxyIDataAccess
	{
		public WH(IDataAccess next) : base(next)
		{
		}
	}

	/// <summary>The cross-apply layer of the enhanced chain (calls pass on).</summary>
	internal class Sto : ProxyIDataAccess
	{
		public Sto(IDataAccess next) : base(next)
		{
		}
	}

	/// <summary>The logging layer: logs each query to the connection's Log.</summary>
	internal class LW : ProxyIDataAccess
	{
		public LW(IDataAccess next) : base(next)
		{
		}

		public override void SetConnection(IDataConnection connection)
		{
			_connection = connection;
			// _connection is set here so ExecuteQuery can log. The call is then passed on to the
			// layers below.
			base.SetConnection(connection);
		}

		public override IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			_connection.GetLogger().Log(2, "Query", query.GetQuery().GetOriginal());
			IResultSet result = base.ExecuteQuery(query, parameters, maxRows);
			// The row count is logged only after a successful call. A failing query leaves only
			// the first log line. The result must be a RowResultSet for this cast.
			_connection.GetLogger().Log(3, "Query", "Returned " + ((RowResultSet)result).Rows.Count + " rows.");
			return result;
		}
	}

	/// <summary>Rows held in memory, read forward.</summary>
	internal class RowResultSet : IResultSet
	{
		internal readonly ColumnInfo[] Columns;
		internal readonly List<object[]> Rows;
		private int position = -1;
		private bool closed;

		internal RowResultSet(ColumnInfo[] columns, List<object[]> rows)
		{
			Columns = columns;
			Rows = rows;
		}

		public void AddNextPageWatcher(INextPageWatcher watcher) { }
		public bool Previous() { return --position >= 0; }
		/// <summary>
		/// After Close, Next is always false. Position moves one step per call and is never reset.
		/// </summary>
		public bool Next() { return !closed && ++position < Rows.Count; }
		/// <summary>
		/// Position is set even when it is out of range. GetValue then fails until a valid row is
		/// chosen.
		/// </summary>
		public bool Absolute(int row) { position = row; return row >= 0 && row < Rows.Count; }
		public void Close() { closed = true; }
		internal bool IsClosed() { return closed; }
		public ColumnInfo[] GetMetadata() { return Columns; }
		public object GetValue(int columnIndex) { return Rows[position][columnIndex]; }
		public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
		public int GetColumnCount() { return Columns.Length; }
		public int GetRowsAffected() { return -1; }
	}
}
