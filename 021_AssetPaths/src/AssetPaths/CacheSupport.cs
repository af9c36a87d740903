using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using DbConnection = System.Data.Common.DbConnection;

namespace AssetPaths
{
	/// <summary>What a cache write did: rows written, the last error kept, the latest timestamp seen.</summary>
	internal class CacheResult
	{
		/// <summary>
		/// Count of rows written; CacheProvider.Sync hands it back as the statement's rows
		/// affected.
		/// </summary>
		public int ass;
		public Exception m;
		public OZ s;
	}

	internal sealed class MO : CacheResult
	{
		/// <summary>Adds another batch's outcome to this one.</summary>
		public void g(MO other) {
			// Counts add up, but only a non-null error replaces the kept one, so a later clean
			// batch keeps an earlier failure. The timestamp s is not merged.
			ass += other.ass;
			if (other.m != null)
				m = other.m;
		}
	}

	/// <summary>A timestamp value of a time check column.</summary>
	internal sealed class OZ
	{
		private readonly DateTime value;

		public OZ(DateTime value) { this.value = value; }

		/// <summary>
		/// Follows DateTime.CompareTo: below zero when this is earlier, zero when equal, above zero
		/// when later.
		/// </summary>
		public int VQ(OZ other) { return value.CompareTo(other.value); }

		public object WW() { return value; }
	}

	internal abstract class CacheExecutorBase
	{
	}

	/// <summary>
	/// How a result is synced into a cache table. Actions: 1 sync the schema, 2 write rows, 4 delete
	/// rows. Data options: 1 truncate first, 2 truncate too long text, 4 strict conversion. Schema
	/// options: 1 rename the old table aside, 2 add new columns, 4 drop missing ones, 8 rename or
	/// retype, 16 resize.
	/// </summary>
	internal sealed class SyncOptions
	{
		/// <summary>
		/// Defaults sync the schema (1) and write rows (2). Deleting (4) is off, and schema option
		/// 2 adds new columns.
		/// </summary>
		public int Actions = 1 | 2;
		public int DataMode = 2;
		public int DataOptions;
		public int SchemaMode = 1;
		public int SchemaOptions = 2;
		public bool KeepBackup;
		public int ColumnNameLength = -1;
		public bool ColumnNameIgnoreCase;
		public bool IgnoreCase = true;
		/// <summary>Batch size (1: the SQLite adapter sends rows one by one).</summary>
		public int Q = 1;
		/// <summary>Rows per commit; below zero the writer picks.</summary>
		public int ast = -1;
		/// <summary>Time check columns and whether their names ignore case.</summary>
		public string[] e;
		public bool X = true;
		public ProgressCounter asu;
		/// <summary>Write in transactions.</summary>
		public bool w;
		/// <summary>Go on after a failed row.</summary>
		public bool g;
		/// <summary>Command timeout in seconds.</summary>
		public int G = 60;

		/// <summary>
		/// A bitwise AND tests the flags, so HasAction(1 | 4) is true when either bit is set, not
		/// only when both are.
		/// </summary>
		public bool HasAction(int action) { return (Actions & action) > 0; }

		public bool HasDataOption(int option) { return (DataOptions & option) > 0; }

		public bool HasSchemaOption(int option) { return (SchemaOptions & option) > 0; }

		public bool j(int option) { return HasDataOption(option); }

		public bool n(int option) { return HasDataOption(option); }

		/// <summary>
		/// Shallow copy: the e array and the asu counter are shared with the original.
		/// </summary>
		public SyncOptions L() { return (SyncOptions)MemberwiseClone(); }
	}

	/// <summary>An IResultSet over a DataTable (rows of a query, or only a count for a statement).</summary>
	internal sealed class DataTableResultSet : IResultSet
	{
		private readonly DataTable table;
		private readonly int rowsAffected;
		/// <summary>
		/// Starts before the first row, so Next must be called before GetValue.
		/// </summary>
		private int position = -1;

		public DataTableResultSet(DataTable table, int rowsAffected) {
			// A null table, as for a statement's result, becomes an empty one: Next is false and
			// GetColumnCount is 0.
			this.table = table ?? new DataTable();
			this.rowsAffected = rowsAffected;
		}

		public DataTable GetTable() { return table; }

		public void AddNextPageWatcher(INextPageWatcher watcher) { }

		public bool Previous() { position--; return position >= 0; }

		public bool Next() { position++; return position < table.Rows.Count; }

		/// <summary>
		/// The position moves even when out of range; the return only says whether it now sits on a
		/// row.
		/// </summary>
		public bool Absolute(int row) { position = row; return row >= 0 && row < table.Rows.Count; }

		public void Close() { }

		public ColumnInfo[] GetMetadata() {
			ColumnInfo[] columns = new ColumnInfo[table.Columns.Count];
			for (int i = 0; i < columns.Length; i++) {
				DataColumn column = table.Columns[i];
				// Columns without a "size" extended property report 2000, and without "key" they
				// are not key columns.
				int size = column.ExtendedProperties["size"] is int ? (int)column.ExtendedProperties["size"] : 2000;
				bool key = column.ExtendedProperties["key"] is bool && (bool)column.ExtendedProperties["key"];
				DbType type = DbTypeOf(column.DataType);
				columns[i] = new ColumnInfo(i, column.ColumnName, null, null, table.TableName, null, column.ColumnName, column.ColumnName,
					(int)type, size, 0, 0, DataTypeMapper.GetTypeName((int)type), false, false, false, !key, true, key, false, "", null, null);
			}
			return columns;
		}

		public static DbType DbTypeOf(Type type) {
			if (type == typeof(bool)) return DbType.Boolean;
			if (type == typeof(int)) return DbType.Int32;
			if (type == typeof(long)) return DbType.Int64;
			if (type == typeof(double)) return DbType.Double;
			if (type == typeof(decimal)) return DbType.Decimal;
			if (type == typeof(DateTime)) return DbType.DateTime;
			if (type == typeof(byte[])) return DbType.Binary;
			// Any other CLR type, such as float, short or Guid, is reported as String.
			return DbType.String;
		}

		public object GetValue(int columnIndex) {
			object value = table.Rows[position][columnIndex];
			// DBNull comes back as null.
			return value == DBNull.Value ? null : value;
		}

		public object GetValue(int columnIndex, int sqlType) { return GetValue(columnIndex); }

		public int GetColumnCount() { return table.Columns.Count; }

		public int GetRowsAffected() { return rowsAffected; }
	}

	/// <summary>
	/// A SQLite database the caches write to. The C# SQLite driver the query cache names is not
	/// served; Mono's own SQLite provider (Mono.Data.Sqlite, over the system libsqlite3) does the
	/// work. v/r take and give back the connection (it stays open, so ":memory:" keeps its tables),
	/// f closes it.
	/// </summary>
	internal sealed class SqliteClient
	{
		private readonly DbConnection connection;
		public DataConnection aua;

		public SqliteClient(string driverTypeName, string connectionString) {
			string dataSource = connectionString;
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			object value;
			// Only the data source key is kept; any other key in the connection string is dropped.
			// A "file:" prefix is stripped, so "file:cache.db" opens "cache.db".
			if (builder.TryGetValue("data source", out value)) {
				dataSource = Convert.ToString(value);
				if (dataSource.StartsWith("file:"))
					dataSource = dataSource.Substring(5);
			}
			connection = new Mono.Data.Sqlite.SqliteConnection("Data Source=" + dataSource);
		}

		public void SetConnection(DataConnection owner) { aua = owner; }

		public DbConnection GetConnection() { return connection; }

		public void v() {
			if (connection.State != ConnectionState.Open)
				connection.Open();
		}

		public void r() { }

		public void f() { connection.Close(); }

		private DbCommand CreateCommand(string sql, QueryParameterCollection parameters) {
			v();
			DbCommand command = connection.CreateCommand();
			command.CommandText = sql;
			if (parameters != null) {
				foreach (QueryParameter parameter in parameters) {
					DbParameter dbParameter = command.CreateParameter();
					// Parameters bind as "@name", and a null value goes as DBNull so the provider
					// sends SQL NULL.
					dbParameter.ParameterName = "@" + parameter.GetName();
					dbParameter.Value = parameter.GetOriginalValue() ?? DBNull.Value;
					command.Parameters.Add(dbParameter);
				}
			}
			return command;
		}

		public int b(string sql, QueryParameterCollection parameters) {
			using (DbCommand command = CreateCommand(sql, parameters))
				return command.ExecuteNonQuery();
		}

		public IDataReader U(string sql, CommandBehavior behavior, QueryParameterCollection parameters) {
			DbCommand command = CreateCommand(sql, parameters);
			// CloseConnection is masked off, so disposing the reader never closes the shared
			// connection and an in-memory database keeps its tables.
			return command.ExecuteReader(behavior & ~CommandBehavior.CloseConnection);
		}
	}

	/// <summary>The cache database as TableCacheSync and the writers use it.</summary>
	internal sealed class SqlDataSource
	{
		public const int LogError = 1;
		public const int LogWarning = 2;
		public const int LogInfo = 3;
		public static readonly int aho = LogError;
		public static readonly int U = LogWarning;
		public static readonly int C = 4;
		/// <summary>Strict conversion flag of F.</summary>
		public static readonly int m = 1;

		private readonly SqliteClient client;

		public SqlDataSource(SqliteClient client) { this.client = client; }

		public SqlDataSource A() { return this; }

		/// <summary>Whether text sizes are checked against the cache columns.</summary>
		public bool pX() { return true; }

		/// <summary>Invariant name of the cache database's ADO.NET provider.</summary>
		public string uG() { return "Mono.Data.Sqlite"; }

		public DbConnection L() {
			client.v();
			return client.GetConnection();
		}

		public RebuildOptions uF() { return RebuildOptions.SQLite; }

		public string Vy(SqlStatement statement) { return SqlBuilder.CreateBuilder("Sqlite").Build(statement); }

		/// <summary>The cache table's columns (none when it does not exist).</summary>
		public ColumnInfo[] GetColumns(string catalog, string schema, string table) {
			List<ColumnInfo> columns = new List<ColumnInfo>();
			using (IDataReader reader = client.U("PRAGMA table_info(" + Quote(table) + ")", CommandBehavior.Default, null)) {
				while (reader.Read()) {
					string name = reader.GetString(1);
					string typeName = (reader.IsDBNull(2) ? "" : reader.GetString(2)).ToUpperInvariant();
					int size = 0;
					int open = typeName.IndexOf('(');
					if (open > 0) {
						// Size is the first number in the parentheses: "VARCHAR(50)" gives 50,
						// "DECIMAL(10,2)" gives 10, and text that is not a number gives 0.
						size = (int)TextHelper.ToLong(typeName.Substring(open + 1).TrimEnd(')').Split(',')[0], 0L);
						typeName = typeName.Substring(0, open).Trim();
					}
					// Types match by substring in this order, so BIGINT must come before INT.
					// Untyped and unmatched columns become String.
					DbType type = typeName.Contains("BIGINT") ? DbType.Int64 : typeName.Contains("INT") ? DbType.Int32
						: typeName.Contains("BOOL") ? DbType.Boolean : typeName.Contains("DATE") ? DbType.DateTime
						: typeName.Contains("REAL") || typeName.Contains("DOUB") || typeName.Contains("FLOA") ? DbType.Double
						: typeName.Contains("DEC") ? DbType.Decimal : DbType.String;
					// Text with no declared size counts as unbounded.
					if (type == DbType.String && size == 0)
						size = int.MaxValue;
					bool key = Convert.ToInt32(reader.GetValue(5)) > 0;
					columns.Add(new ColumnInfo(columns.Count, name, catalog, schema, table, null, name, name, (int)type, size, 0, 0,
						typeName, false, true, false, !key, false, key, false, "", null, null));
				}
			}
			return columns.ToArray();
		}

		/// <summary>Runs a cache statement; a SELECT gives its rows, others the count they touched.</summary>
		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows) {
			SqlParser parser = query.GetQuery();
			string sql = parser.GetOriginal();
			// Only a SELECT is read into a table; any other statement runs as a non-query and
			// reports only its count.
			if (parser.GetStatement() is SqlSelectStatement) {
				DataTable table = new DataTable();
				using (IDataReader reader = client.U(sql, CommandBehavior.Default, parameters))
					table.Load(reader);
				return new DataTableResultSet(table, -1);
			}
			return new DataTableResultSet(null, client.b(sql, parameters));
		}

		/// <summary>Creates copy (dropping an old one first when replace is set) with the columns of table.</summary>
		public SqlTable R(SqlTable table, SqlTable copy, bool replace) {
			if (replace)
				client.b("DROP TABLE IF EXISTS " + copy.GetFullName('[', ']'), null);
			// "WHERE 0" copies the column layout with no rows. SQLite's CREATE TABLE AS does not
			// carry over keys or constraints.
			client.b("CREATE TABLE " + copy.GetFullName('[', ']') + " AS SELECT * FROM " + table.GetFullName('[', ']') + " WHERE 0", null);
			return copy;
		}

		/// <summary>Merges the rows of source into target: rows with a target key present are replaced.</summary>
		public void uh(SqlTable source, SqlTable target) {
			// SELECT * maps by position, so both tables need the same column order. Replacing
			// needs a unique or primary key on target; without one every row is inserted.
			client.b("INSERT OR REPLACE INTO " + target.GetFullName('[', ']') + " SELECT * FROM " + source.GetFullName('[', ']'), null);
		}

		/// <summary>A value in the type of the column's DbType code.</summary>
		public object F(object value, int dataType, int flags) {
			object converted = TwitterScript.Convert(value, (DbType)dataType);
			// With the strict flag m, a non-null value that fails to convert throws; without it
			// the value becomes DBNull.
			if (converted == DBNull.Value && value != null && value != DBNull.Value && (flags & m) > 0)
				throw new FormatException("'" + value + "' is not a " + (DbType)dataType + ".");
			// A failed Decimal conversion falls back to Convert.ToDecimal, which still throws on
			// text that is not a number.
			return converted == DBNull.Value && (DbType)dataType == DbType.Decimal && value != null ? Convert.ToDecimal(value) : converted;
		}

		/// <summary>
		/// The name is bracketed with "]" doubled: "a]b" becomes "[a]]b]".
		/// </summary>
		private static string Quote(string name) { return "[" + name.Replace("]", "]]") + "]"; }
	}

	/// <summary>A query as the query cache runs it: the statement, the connection and parameters.</summary>
	internal sealed class CacheCommand
	{
		private readonly SqlParser query;
		private readonly DataConnection connection;
		private readonly QueryParameterCollection parameters;
		private readonly int behavior;

		public CacheCommand(SqlParser query, DataConnection connection, QueryParameterCollection parameters, int behavior) {
			this.query = query;
			this.connection = connection;
			// A null collection becomes an empty one, so the parameters can always be enumerated.
			this.parameters = parameters ?? new QueryParameterCollection();
			this.behavior = behavior;
		}

		public SqlParser GetQuery() { return query; }

		public DataConnection I() { return connection; }

		public QueryParameterCollection GetCommandParameters() { return parameters; }

		public int GetBehavior() { return behavior; }
	}

	/// <summary>
	/// Runs CACHE statements: the inner SELECT is read from Twitter and TableCacheSync writes it into
	/// the cache table.
	/// </summary>
	internal sealed class CacheProvider
	{
		private readonly DataConnection connection;

		public CacheProvider(DataConnection connection) { this.connection = connection; }

		/// <summary>Seconds a query cache table stays fresh (QueryCacheTimeout), -1 for ever.</summary>
		public int q() { return (int)TextHelper.ToLong(connection.GetConnectionProperty("QueryCacheTimeout"), -1L); }

		public IResultSet U(string name, SqliteClient target, SqlCacheStatement cache, QueryParameterCollection parameters) {
			return Sync(target, cache, 0);
		}

		/// <summary>As U, writing each row by key (upsert).</summary>
		public IResultSet e(string name, SqliteClient target, SqlCacheStatement cache, QueryParameterCollection parameters) {
			return Sync(target, cache, 1);
		}

		private IResultSet Sync(SqliteClient target, SqlCacheStatement cache, int accessMode) {
			// The whole inner SELECT is read into memory before anything is written.
			DataTable rows = connection.ExecuteSelect(cache.GetQuery());
			SyncOptions options = new SyncOptions();
			// Data option 1 empties the cache table before the rows are written.
			if (cache.IsTruncate())
				options.DataOptions |= 1;
			TableCacheSync sync = new TableCacheSync(new SqlDataSource(target), connection, accessMode);
			CacheResult result = sync.Execute(new DataTableResultSet(rows, -1), cache.GetCacheTable(), options);
			return new DataTableResultSet(null, result.ass);
		}

		/// <summary>The reader's rows, each with every column of the reader.</summary>
		public static ItemList<CachedRow> t(IDataReader reader, DataConnection connection) {
			ItemList<CachedRow> rows = new ItemList<CachedRow>();
			while (reader.Read()) {
				CachedRow row = new CachedRow();
				for (int i = 0; i < reader.FieldCount; i++)
					row.Set(reader.GetName(i), reader.IsDBNull(i) ? null : reader.GetValue(i));
				rows.Add(row);
			}
			return rows;
		}
	}

	/// <summary>
	/// Checks a statement against the cached table: every column it names must be one of the
	/// reader's, else the cached copy cannot answer it.
	/// </summary>
	internal sealed class StatementVisitor : ISqlQueryVisitor
	{
		/// <summary>
		/// Names compare ignoring case, so "ID" matches a reader column "id".
		/// </summary>
		private readonly HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		private readonly string tableName;

		public StatementVisitor(DataConnection connection, IDataReader reader, string tableName) {
			this.tableName = tableName;
			for (int i = 0; i < reader.FieldCount; i++)
				names.Add(reader.GetName(i));
		}

		public void Visit(SqlStatement statement) { }

		public void Visit(SqlColumn column) {
			string name = column.GetColumnName();
			// Only general columns are checked; "*" and other column kinds pass.
			if (column is SqlGeneralColumn && name != "*" && !names.Contains(name))
				throw new OperationException("The cached table " + tableName + " has no column " + name + ".");
		}
	}

	/// <summary>Rows read back from the query cache, typed as the table script declares.</summary>
	internal sealed class CachedReader : IResultSet
	{
		private readonly DataTableResultSet rows;

		public CachedReader(ItemList<CachedRow> cached, SqlStatement statement, DataConnection connection, CacheCommand command) {
			TwitterScript script = TwitterScript.GetTable(statement.GetTable().GetName());
			DataTable table = new DataTable(statement.GetTable().GetName());
			// The layout comes from the first row. An empty list gives a table with no columns,
			// and names the table script lacks are typed as string.
			if (cached.Count > 0) {
				foreach (string name in cached[0].GetNames()) {
					ScriptColumn column = script == null ? null : script.FindColumn(name);
					DataColumn dataColumn = table.Columns.Add(name, column == null ? typeof(string) : TwitterScript.ClrType(column.DbType));
					dataColumn.ExtendedProperties["key"] = column != null && column.IsKey;
				}
			}
			foreach (CachedRow row in cached) {
				DataRow dataRow = table.NewRow();
				foreach (DataColumn column in table.Columns)
					dataRow[column] = TwitterScript.Convert(row.Get(column.ColumnName), DataTableResultSet.DbTypeOf(column.DataType));
				table.Rows.Add(dataRow);
			}
			rows = new DataTableResultSet(table, -1);
		}

		public DataTable GetTable() { return rows.GetTable(); }

		public void AddNextPageWatcher(INextPageWatcher watcher) { }

		public bool Previous() { return rows.Previous(); }

		public bool Next() { return rows.Next(); }

		public bool Absolute(int row) { return rows.Absolute(row); }

		public void Close() { }

		public ColumnInfo[] GetMetadata() { return rows.GetMetadata(); }

		public object GetValue(int columnIndex) { return rows.GetValue(columnIndex); }

		public object GetValue(int columnIndex, int sqlType) { return rows.GetValue(columnIndex); }

		public int GetColumnCount() { return rows.GetColumnCount(); }

		public int GetRowsAffected() { return -1; }
	}

	/// <summary>Functions the service evaluates itself (none for Twitter).</summary>
	internal sealed class FunctionResolver
	{
		public string[] GetServerSideFunctions() { return new string[0]; }
	}
}
