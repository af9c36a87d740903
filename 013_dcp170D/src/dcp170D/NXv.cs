namespace dcp170D
{
	using System;
	using System.Collections.Generic;
	using EvdeFen.Sql;

	/// <summary>
	/// The query node in front of the table reader (GXl): it runs a SELECT by reading all columns of
	/// the table, view or mdbDefinedViews through GXl and keeping the rows its WHERE accepts, in
	/// the selected columns; INSERT, UPDATE and DELETE go to GXl, which comes back here for the
	/// rows their WHERE selects.
	/// </summary>
	internal sealed class NXv : IDataAccess, IDataNode
	{
		private readonly IDataAccess next;
		private IDataNode parent;

		public NXv(IDataAccess next)
		{
			this.next = next;
		}

		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			SqlParser parser = query.GetQuery();
			parser.BindParameters(parameters);
			SqlSelectStatement select = parser.GetStatement() as SqlSelectStatement;
			if (select == null)
			{
				// Statements other than SELECT go straight to GXl.
				return next.ExecuteQuery(query, parameters, maxRows);
			}
			new GXM(query).R();
			bool wantsRow = false;
			// The GXz.G column is fetched only when the select list names it. Wildcard expansion
			// below drops it.
			foreach (SqlColumn column in select.GetColumns())
				if (NHk.X(column.GetColumnName(), GXz.G)) wantsRow = true;
			// Every column is read so WHERE can use columns outside the select list. The criteria
			// and limit are applied here, not passed down, and maxRows 0 fetches all rows.
			string source = "SELECT *" + (wantsRow ? ", [" + GXz.G + "]" : "") + " FROM [" + select.GetTableName() + "]";
			IResultSet rows = next.ExecuteQuery(new SQLQuery(SqlParser.Parse(source), 1), parameters, 0);
			try
			{
				return Filter(select, rows, maxRows);
			}
			finally
			{
				// The source result is closed even if filtering throws. The returned Rows holds
				// its own arrays, so closing does not empty it.
				rows.Close();
			}
		}

		private IResultSet Filter(SqlSelectStatement select, IResultSet rows, int maxRows)
		{
			ColumnInfo[] source = rows.GetMetadata();
			NNI<ColumnInfo> output = new NNI<ColumnInfo>();
			NNI<int> positions = new NNI<int>();
			foreach (SqlColumn column in select.GetColumns())
			{
				if (column is SqlWildcardColumn || column.GetColumnName() == "*")
				{
					for (int i = 0; i < source.Length; i++)
					{
						if (NHk.X(source[i].GetColumnName(), GXz.G)) continue;
						output.Add(Renumber(source[i], output.Count, null));
						positions.Add(i);
					}
					continue;
				}
				int position = Find(source, column.GetColumnName());
				// Only plain column references are accepted; expressions in the select list throw.
				if (position < 0 || !(column is SqlGeneralColumn))
				{
					throw new sH("Column '" + column.GetColumnName() + "' is not supported in the select list");
				}
				output.Add(Renumber(source[position], output.Count, column.HasAlias() ? column.GetAlias() : null));
				positions.Add(position);
			}
			// The statement's own limit overrides maxRows; 0 or less means no limit.
			int limit = select.GetLimit() > 0 ? select.GetLimit() : maxRows;
			NNI<object[]> result = new NNI<object[]>();
			SqlConditionNode criteria = select.GetCriteria();
			// The limit is checked before Next, so no row past the limit is read.
			while ((limit <= 0 || result.Count < limit) && rows.Next())
			{
				object[] values = new object[source.Length];
				for (int i = 0; i < source.Length; i++) values[i] = rows.GetValue(i);
				if (criteria != null)
				{
					SqlValue truth = Bind(criteria, source, values).Evaluate();
					// A row is kept only when the condition is the boolean true; NULL or any
					// non-boolean result drops it.
					if (truth.GetValueType() != SqlValueType.BOOLEAN || !true.Equals(truth.GetOriginalValue())) continue;
				}
				object[] row = new object[positions.Count];
				for (int i = 0; i < row.Length; i++) row[i] = values[positions[i]];
				result.Add(row);
			}
			return new Rows(output.X(), result);
		}

		private static int Find(ColumnInfo[] columns, string name)
		{
			for (int i = 0; i < columns.Length; i++)
				if (NHk.X(columns[i].GetColumnName(), name) || NHk.X(columns[i].GetColumnAlias(), name)) return i;
			return -1;
		}

		private static ColumnInfo Renumber(ColumnInfo c, int ordinal, string alias)
		{
			string name = alias ?? c.GetColumnName();
			// The alias (or the column name) becomes both the name and the alias; ordinal is the
			// output position.
			return new ColumnInfo(ordinal, c.GetId(), c.GetCatalogName(), c.GetSchemaName(), c.GetTableName(), c.GetTableAlias(), name, name, c.GetDataType(), c.GetColumnSize(), c.GetPrecision(), c.GetScale(), c.GetDataTypeName(), c.GetIsDbGenerated(), c.GetIsOwnedByDB(), c.GetIsHidden(), c.GetIsNullable(), c.GetIsReadonly(), c.GetIsKey(), c.GetIsAutoIncrement(), c.GetDescription(), c.GetReference(), c.GetExtraInfo());
		}

		/// <summary>The condition with each column replaced by the row's value.</summary>
		private static SqlExpression Bind(SqlExpression expression, ColumnInfo[] columns, object[] values)
		{
			if (expression is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)expression;
				return new SqlCondition((SqlConditionNode)Bind(condition.GetLeft(), columns, values), condition.GetLogicOp(), (SqlConditionNode)Bind(condition.GetRight(), columns, values));
			}
			if (expression is SqlConditionNot)
			{
				return new SqlConditionNot((SqlConditionNode)Bind(((SqlConditionNot)expression).GetCondition(), columns, values));
			}
			if (expression is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)expression;
				return new SqlCriteria(Bind(criteria.GetLeft(), columns, values), criteria.GetOperator(), Bind(criteria.GetRight(), columns, values));
			}
			if (expression is SqlExpressionList)
			{
				SqlExpression[] items = ((SqlExpressionList)expression).GetExprList();
				SqlExpression[] bound = new SqlExpression[items.Length];
				for (int i = 0; i < items.Length; i++) bound[i] = Bind(items[i], columns, values);
				return new SqlExpressionList(bound);
			}
			// Columns that carry a value expression are left as they are.
			if (expression is SqlGeneralColumn && ((SqlColumn)expression).GetValueExpr() == null)
			{
				string name = ((SqlColumn)expression).GetColumnName();
				int position = Find(columns, name);
				if (position < 0) throw new sH("Column '" + name + "' does not exist");
				// A column missing from the source throws instead of comparing as NULL.
				return new SqlValueExpression(name, ToValue(values[position]));
			}
			return expression;
		}

		private static SqlValue ToValue(object value)
		{
			if (value == null || value is DBNull) return new SqlValue(SqlValueType.NULL, null);
			if (value is string) return new SqlValue(SqlValueType.STRING, value);
			if (value is bool) return new SqlValue(SqlValueType.BOOLEAN, value);
			if (value is DateTime) return new SqlValue(SqlValueType.DATETIME, value);
			// These compare as their ToString() text.
			if (value is byte[] || value is GNs) return new SqlValue(SqlValueType.STRING, value.ToString());
			// Every other type, including decimal, is treated as a number.
			return new SqlValue(SqlValueType.NUMBER, value);
		}

		/// <summary>Rows kept in memory.</summary>
		private sealed class Rows : IResultSet
		{
			private readonly ColumnInfo[] metadata;
			private readonly NNI<object[]> rows;
			private int position = -1;

			public Rows(ColumnInfo[] metadata, NNI<object[]> rows)
			{
				this.metadata = metadata;
				this.rows = rows;
			}

			public void AddNextPageWatcher(INextPageWatcher watcher) { }
			/// <summary>
			/// Position -1 is before the first row and Count is past the last; both return false.
			/// </summary>
			public bool Previous() { if (position >= 0) position--; return position >= 0 && position < rows.Count; }
			public bool Next() { if (position < rows.Count) position++; return position < rows.Count; }
			public bool Absolute(int row) { position = row < 0 ? -1 : row; return position >= 0 && position < rows.Count; }
			public void Close() { }
			public ColumnInfo[] GetMetadata() { return metadata; }
			public object GetValue(int columnIndex) { return position >= 0 && position < rows.Count ? rows[position][columnIndex] : null; }
			public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }
			public int GetColumnCount() { return metadata.Length; }
			/// <summary>
			/// This is the number of rows kept after filtering and the limit.
			/// </summary>
			public int GetRowsAffected() { return rows.Count; }
		}

		public DbOption GetDbOption() { return next.GetDbOption(); }
		public void SetConnection(IDataConnection connection) { next.SetConnection(connection); }
		public bool GetAutoCommit() { return next.GetAutoCommit(); }
		public void SetAutoCommit(bool autoCommit) { next.SetAutoCommit(autoCommit); }
		public void BeginTransaction() { next.BeginTransaction(); }
		public void CommitTransaction() { next.CommitTransaction(); }
		public void RollbackTransaction() { next.RollbackTransaction(); }
		public int GetIsolationLevel() { return next.GetIsolationLevel(); }
		public void SetIsolationLevel(int isolationLevel) { next.SetIsolationLevel(isolationLevel); }
		public string[] GetCatalogs() { return next.GetCatalogs(); }
		public SchemaInfo[] GetSchemas(string catalogName) { return next.GetSchemas(catalogName); }
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return next.GetTables(catalogName, schemaName, tableName); }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return next.GetViews(catalogName, schemaName, tableName); }
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return next.GetColumns(catalogName, schemaName, tableName); }
		public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName) { return next.GetIndexes(catalogName, schemaName, tableName); }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return next.GetProcedures(catalogName, schemaName, procedureName); }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return next.GetProcedureParameters(catalogName, schemaName, procedureName); }
		public IResultSet PrepareQuery(SQLQuery query) { return next.PrepareQuery(query); }
		public void TestConnection() { next.TestConnection(); }
		public void Connect() { next.Connect(); }
		public void Disconnect() { next.Disconnect(); }
		public IDataAccess GetNext() { return next; }
		public void SetParent(IDataNode parent) { this.parent = parent; }
		public IDataNode GetParent() { return parent; }
	}

	/// <summary>
	/// The inner connection of an AccessConnection: its properties, the query chain (NXv in front of
	/// GXl) and the root statement node the chain climbs to.
	/// </summary>
	internal sealed class AX : IDataConnection, IDataStatement
	{
		private readonly NGN<string, string> properties = new NGN<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly pA database = new pA();
		private NXv access;
		private GXN logListener;
		internal int LogLevel;

		public bool IsConnected() { return access != null; }

		/// <summary>Builds the query chain and connects it.</summary>
		public void Connect()
		{
			// CreateDataContextChain returns an NXv, so the cast holds. Access is set only after
			// Connect returns, so IsConnected stays false if it throws.
			NXv chain = (NXv)CreateDataContextChain(DataAccessOptions.Default);
			chain.Connect();
			access = chain;
		}

		public void Disconnect()
		{
			if (access != null) access.Disconnect();
			access = null;
		}

		internal IDataAccess Access()
		{
			if (access == null) throw new InvalidOperationException("The connection is not open.");
			return access;
		}

		/// <summary>Runs a statement; the last statement's result details are kept for GetLastResult.</summary>
		internal IResultSet Execute(string sql, QueryParameterCollection parameters, int maxRows)
		{
			Log(2, "Executing query: " + sql);
			SqlParser parser = SqlParser.Parse(sql);
			// Parse errors are thrown before anything runs.
			if (parser.failedParseException != null) throw parser.failedParseException;
			IResultSet result = Access().ExecuteQuery(new SQLQuery(parser, 1), parameters, maxRows);
			NTX info = Jf.R();
			info.Od("Success", "True");
			// These details are stored only after ExecuteQuery returns. An exception leaves the
			// earlier LastResultInfo in place.
			info.Od("RowsAffected", Convert.ToString(result.GetRowsAffected()));
			database.i("LastResultInfo", info);
			return result;
		}

		internal void Log(int level, string message)
		{
			// A message is logged when its level is at most the larger of LogLevel and Verbosity.
			// A Verbosity for which Xz.Nb is true counts as 1; otherwise it must parse as an int
			// or int.Parse throws.
			if (logListener != null && level <= Math.Max(LogLevel, Xz.Nb(GetConnectionProperty("Verbosity")) ? 1 : int.Parse(GetConnectionProperty("Verbosity"))))
				logListener.Nh(level, message);
		}

		public void SetLogListener(GXN listener) { logListener = listener; }
		public int GetConnectionTimeout() { return 0; }
		/// <summary>
		/// A null value is stored as null, not as text.
		/// </summary>
		public void SetProperty(string name, object value) { SetConnectionProperty(name, value == null ? null : Convert.ToString(value)); }
		public NNI<string> ListConnectionPropertyNames() { return properties.P(); }
		public void SetTransactionIsolation(int level) { Access().SetIsolationLevel(level); }
		public void BeginTransaction() { Access().BeginTransaction(); }
		public void Commit() { Access().CommitTransaction(); }
		public void Rollback() { Access().RollbackTransaction(); }

		/// <summary>The statement store of this connection.</summary>
		public pA T() { return database; }

		/// <summary>The value format: invariant culture.</summary>
		public TB VH()
		{
			TB format = TB.k.L();
			format.yG(System.Globalization.CultureInfo.InvariantCulture);
			format.H(Xz.NV(GetConnectionProperty("replaceinvaliddateswithnull"), false));
			format.v(Xz.NV(GetConnectionProperty("convertdatetimetogmt"), false));
			return format;
		}

		// IDataStatement: the root of every chain of this connection.
		public IDataAccess CreateDataContextChain(DataAccessOptions options)
		{
			// NXv sits in front of GXl. The parent links run GXl to NXv to this connection, which
			// is the top of the chain.
			GXl reader = new GXl();
			NXv node = new NXv(reader);
			node.SetParent(this);
			reader.SetParent(node);
			reader.SetConnection(this);
			return node;
		}

		/// <summary>Saved queries run as written: nothing to normalize for this source.</summary>
		public void Normalize(SqlParser parser) { }
		public void SetParent(IDataNode parent) { }
		public IDataNode GetParent() { return null; }

		// IDataConnection
		public string GetCatalogName() { return null; }
		public string GetSchemaName() { return null; }
		public string GetConnectionProperty(string name) { return name == null ? null : properties.T(name); }
		public void SetConnectionProperty(string name, string value) { properties.H(name, value); }
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return Access().GetTables(catalogName, schemaName, tableName); }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return Access().GetViews(catalogName, schemaName, tableName); }
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return Access().GetColumns(catalogName, schemaName, tableName); }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return Access().GetProcedures(catalogName, schemaName, procedureName); }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return Access().GetProcedureParameters(catalogName, schemaName, procedureName); }
		public void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
		public IFunction ResolveFunction(string name) { return FunctionRegistry.GetFunction(name); }
		public IFunctionResolver GetFunctionResolver() { return null; }
		public ILogger GetLogger() { return null; }
	}

	/// <summary>
	/// Statement store of a connection: the result details of the last statement, and the names
	/// served by a parallel connection (none are registered by this build).
	/// </summary>
	internal sealed class pA
	{
		/// <summary>
		/// Names are matched with OrdinalIgnoreCase.
		/// </summary>
		private readonly NGN<string, IDataAccess> views = new NGN<string, IDataAccess>(StringComparer.OrdinalIgnoreCase);
		private readonly NGN<string, NTX> results = new NGN<string, NTX>(StringComparer.OrdinalIgnoreCase);

		public bool o(string name) { return views.ContainsKey(name); }
		public IDataAccess E(string name) { return views.T(name); }
		/// <summary>
		/// Removing a name clears both its view and its result details.
		/// </summary>
		public void g(string name) { views.L(name); results.L(name); }
		/// <summary>Starts a new statement: result details kept so far are dropped.</summary>
		public void C() { results.Clear(); }
		public void i(string name, NTX info) { results.H(name, info); }
		internal NTX Result(string name) { return results.T(name); }
	}
}
