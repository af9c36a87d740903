using System;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// The bottom of the data access chain: metadata and the connection test run as the
	// registry's operations on the connection. SugarCRM has no transactions, catalogs, schemas,
	// views, indexes or procedures; SQL is turned into operations by SugarcrmParseTreeDataAccessImpl.
	internal class AdoOps : IDataAccess
	{
		/// <summary>
		/// Replaced by SetConnection; every metadata and test call goes through whichever
		/// connection was set last.
		/// </summary>
		private Connection _conn;
		/// <summary>
		/// Only stored and given back. SugarCRM has no transactions, so neither the flag nor the
		/// level changes how a call runs.
		/// </summary>
		private bool _autoCommit = true;
		private int _isolationLevel = 0;

		public AdoOps(Connection conn)
		{
			_conn = conn;
		}

		public DbOption GetDbOption()
		{
			return SugarcrmDataAccessHelper.OpsConfigBuilder.Build();
		}

		public void SetConnection(IDataConnection connection)
		{
			_conn = (Connection)connection;
		}

		public bool GetAutoCommit()
		{
			return _autoCommit;
		}

		public void SetAutoCommit(bool autoCommit)
		{
			_autoCommit = autoCommit;
		}

		/// <summary>
		/// Begin, commit and rollback do nothing, so a rollback never undoes a write.
		/// </summary>
		public void BeginTransaction()
		{
		}

		public void CommitTransaction()
		{
		}

		public void RollbackTransaction()
		{
		}

		public int GetIsolationLevel()
		{
			return _isolationLevel;
		}

		public void SetIsolationLevel(int isolationLevel)
		{
			_isolationLevel = isolationLevel;
		}

		public string[] GetCatalogs()
		{
			return new string[0];
		}

		public SchemaInfo[] GetSchemas(string catalogName)
		{
			return new SchemaInfo[0];
		}

		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			return _conn.GetTables(catalogName, schemaName, tableName);
		}

		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName)
		{
			return _conn.GetViews(catalogName, schemaName, tableName);
		}

		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			return _conn.GetColumns(catalogName, schemaName, tableName);
		}

		public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
		{
			return new IndexInfo[0];
		}

		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			return _conn.GetProcedures(catalogName, schemaName, procedureName);
		}

		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			return _conn.GetProcedureParameters(catalogName, schemaName, procedureName);
		}

		/// <summary>
		/// Queries must be turned into operations above this layer. Reaching here always fails,
		/// with the query text in the message.
		/// </summary>
		public IResultSet PrepareQuery(SQLQuery query)
		{
			throw new SugarcrmException("SugarCRMError", "Queries are run by the parse tree layer: [" + query + "].");
		}

		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
		{
			throw new SugarcrmException("SugarCRMError", "Queries are run by the parse tree layer: [" + query + "].");
		}

		public void TestConnection()
		{
			// The operation name must be in the registry map, or ExecuteOperation throws "Unknown
			// operation".
			_conn.ExecuteOperation("MELMETRO.SUGARCRMADOOPS.TESTCONNECTION", null);
		}

		/// <summary>
		/// Nothing to open here. Each operation sets up its service from the connection's
		/// properties when it runs.
		/// </summary>
		public void Connect()
		{
		}

		public void Disconnect()
		{
			_conn.ExecuteOperation("MELMETRO.SUGARCRMADOOPS.CLOSECONNECTION", null);
		}

		/// <summary>
		/// This is the last layer of the chain, so there is no next one.
		/// </summary>
		public IDataAccess GetNext()
		{
			return null;
		}
	}

	// Keeps the module list and each module's columns, so a query does not fetch the metadata again.
	internal class SqlCachedAdoOps : ProxyIDataAccess
	{
		private TableInfo[] _tables = null;
		private HashMap<string, ColumnInfo[]> _columns = new HashMap<string, ColumnInfo[]>(StringComparer.OrdinalIgnoreCase);

		public SqlCachedAdoOps(IDataAccess next) : base(next)
		{
		}

		public override void SetConnection(IDataConnection connection)
		{
			// Cleared when the connection changes, so metadata of the previous connection is never
			// served.
			_tables = null;
			_columns.Clear();
			base.SetConnection(connection);
		}

		public override TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			// Only the unfiltered list is cached. A lookup by name asks the next layer every time.
			if (!string.IsNullOrEmpty(tableName))
			{
				return base.GetTables(catalogName, schemaName, tableName);
			}
			if (_tables == null)
			{
				_tables = base.GetTables(catalogName, schemaName, tableName);
			}
			// The same array goes to every caller, so changing it changes the cache.
			return _tables;
		}

		public override ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			// Keyed by module name, ignoring case. An empty column list is stored too and is not
			// fetched again.
			ColumnInfo[] columns = _columns.get(tableName);
			if (columns == null)
			{
				columns = base.GetColumns(catalogName, schemaName, tableName);
				_columns.put(tableName, columns);
			}
			return columns;
		}
	}

	// The change-data-capture layer of the enhanced chain; SugarCRM's calls give no change feed,
	// so every call goes on to the next layer.
	internal class SdoOpsFetchCdcAware : ProxyIDataAccess
	{
		public SdoOpsFetchCdcAware(IDataAccess next) : base(next)
		{
		}
	}
}
