using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using EvdeFen.ApacheHBase;
using EvdeFen.Sql;
using rho170n;
using DbConnection = System.Data.Common.DbConnection;

namespace System.Data.CData.ApacheHBase
{
	/// <summary>
	/// A connection to an Apache HBase REST service (Server, Port). Open builds the data access
	/// chain of OperationRegistry; the connection is also the chain's IDataConnection (its
	/// properties come from the ApacheHBaseConnectionStringBuilder).
	/// </summary>
	public class ApacheHBaseConnection : DbConnection, IDataConnection
	{
		private ApacheHBaseConnectionStringBuilder settings = new ApacheHBaseConnectionStringBuilder();
		private string connectionString = "";
		internal IDataAccess access;
		private readonly TemporaryTables temporary = new TemporaryTables();

		public ApacheHBaseConnection() : this("") { }

		public ApacheHBaseConnection(string connectionString)
		{
			ConnectionString = connectionString;
		}

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				// The text and its builder change together and only while closed; null becomes "".
				if (access != null)
					throw new InvalidOperationException("The connection string cannot be changed while the connection is open.");
				connectionString = value ?? "";
				settings = new ApacheHBaseConnectionStringBuilder(connectionString);
			}
		}

		public override string Database { get { return "ApacheHBase"; } }
		public override string DataSource { get { return settings.Server; } }
		public override string ServerVersion { get { return ""; } }
		/// <summary>
		/// Open exactly while a chain is held.
		/// </summary>
		public override ConnectionState State { get { return access != null ? ConnectionState.Open : ConnectionState.Closed; } }
		public override void ChangeDatabase(string databaseName) { throw new NotSupportedException(); }

		public override void Open()
		{
			if (access != null)
				throw new InvalidOperationException("The connection is already open.");
			// SupportEnhancedSQL chooses the chain built with EnhancedQuery.
			IDataAccess chain = OperationRegistry.CreateDataAccess(settings.SupportEnhancedSQL ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default);
			chain.SetConnection(this);
			chain.Connect();
			// The chain is kept only once Connect succeeds, so a failed Open leaves the connection
			// closed and it can be opened again.
			access = chain;
		}

		public override void Close()
		{
			if (access == null)
				return;
			try
			{
				access.Disconnect();
			}
			finally
			{
				// Cleared even if Disconnect throws, so the connection always ends up Closed.
				access = null;
			}
		}

		/// <summary>Opens the connection if needed and asks the service for its tables.</summary>
		public void TestConnection()
		{
			// Only a connection opened here is closed again; one that was already open stays open.
			bool wasOpen = access != null;
			if (!wasOpen)
				Open();
			try
			{
				access.TestConnection();
			}
			finally
			{
				if (!wasOpen)
					Close();
			}
		}

		public new ApacheHBaseCommand CreateCommand() { return new ApacheHBaseCommand(null, this); }
		protected override DbCommand CreateDbCommand() { return CreateCommand(); }
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) { throw new NotSupportedException("Transactions are not supported."); }

		public override DataTable GetSchema() { return GetSchema("MetaDataCollections"); }
		public override DataTable GetSchema(string collectionName) { return GetSchema(collectionName, null); }

		/// <summary>The Tables or Columns collection (restrictions: catalog, schema, table).</summary>
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			// Only the third restriction, the table name, filters; catalog and schema are ignored.
			string table = restrictionValues != null && restrictionValues.Length > 2 ? restrictionValues[2] : null;
			DataTable result = new DataTable(collectionName);
			// MetaDataCollections needs no open connection; the other collections do.
			if (Ild.A(collectionName, "MetaDataCollections"))
			{
				result.Columns.Add("CollectionName");
				result.Columns.Add("NumberOfRestrictions", typeof(int));
				result.Rows.Add("Tables", 3);
				result.Rows.Add("Columns", 3);
				return result;
			}
			Require();
			result.Columns.Add("TABLE_CATALOG");
			result.Columns.Add("TABLE_SCHEMA");
			result.Columns.Add("TABLE_NAME");
			if (Ild.A(collectionName, "Tables"))
			{
				result.Columns.Add("TABLE_TYPE");
				foreach (TableInfo info in access.GetTables(null, null, table))
					result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType());
			}
			else if (Ild.A(collectionName, "Columns"))
			{
				result.Columns.Add("COLUMN_NAME");
				result.Columns.Add("DATA_TYPE");
				result.Columns.Add("ORDINAL_POSITION", typeof(int));
				result.Columns.Add("IS_KEY", typeof(bool));
				foreach (TableInfo info in access.GetTables(null, null, table))
				{
					foreach (ColumnInfo column in access.GetColumns(null, null, info.GetTableName()))
						result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() + 1, column.GetIsKey());
				}
			}
			else
				throw new ArgumentException("The schema collection " + collectionName + " is not supported.");
			return result;
		}

		internal void Require()
		{
			if (access == null)
				throw new InvalidOperationException("The connection is not open.");
		}

		/// <summary>The root of the chain, which runs procedure calls.</summary>
		internal Tc Root()
		{
			IDataAccess layer = access;
			// Walks GetNext to the first Tc; without one the result is null.
			while (layer != null && !(layer is Tc))
				layer = layer.GetNext();
			return (Tc)layer;
		}

		/// <summary>The input item of an operation: the request settings of the connection (ApacheHBaseRestDefaults), its timeout and log file.</summary>
		internal Isu Input()
		{
			Isu input = new Isu();
			input.pG("timeout", settings.Timeout);
			if (!RG.xW(settings.Logfile))
				input.pG("logfile", settings.Logfile);
			// The defaults are written into this same input item.
			EvdeFen.ApacheHBase.System.ApacheHBaseRestDefaults.SetRequestRestDefaults(new ApacheHBaseModuleImpl(this, input, null), input);
			return input;
		}

		/// <summary>The rows kept for statements of this connection.</summary>
		internal TemporaryTables E() { return temporary; }

		/// <summary>The table a SELECT reads, with its columns, keyed by its lower-case name.</summary>
		internal IIH<string, Entity> GetTables(SqlQueryStatement select)
		{
			string name = select.GetTableName();
			ColumnInfo[] columns = access.GetColumns(null, null, name);
			IIH<string, Entity> tables = new IIH<string, Entity>();
			// The key is lower-cased with the current culture. The Entity takes the table name as
			// the column metadata spells it, or the SELECT's spelling when there are no columns.
			tables.b(name.ToLower(), new Entity(columns.Length > 0 ? columns[0].GetTableName() : name, columns));
			return tables;
		}

		/// <summary>A property by name through the builder (case and spaces ignored, defaults and hidden keys included); null when unknown.</summary>
		public string GetConnectionProperty(string name)
		{
			object value;
			// Unknown names and null values give null; other values are formatted with the
			// invariant culture.
			return settings.TryGetValue(name, out value) && value != null ? Convert.ToString(value, Globalization.CultureInfo.InvariantCulture) : null;
		}

		/// <summary>
		/// Changes the builder only; ConnectionString keeps its earlier text.
		/// </summary>
		public void SetConnectionProperty(string name, string value) { settings[name] = value; }

		public string GetCatalogName() { return "EvdeFen"; }
		public string GetSchemaName() { return "ApacheHBase"; }
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return access.GetTables(catalogName, schemaName, tableName); }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return access.GetViews(catalogName, schemaName, tableName); }
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return access.GetColumns(catalogName, schemaName, tableName); }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return access.GetProcedures(catalogName, schemaName, procedureName); }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return access.GetProcedureParameters(catalogName, schemaName, procedureName); }
		public void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
		public IFunction ResolveFunction(string name) { return FunctionRegistry.GetFunction(name); }
		/// <summary>No function runs at the source.</summary>
		public IFunctionResolver GetFunctionResolver() { return null; }
		public ILogger GetLogger() { return null; }

		protected override void Dispose(bool disposing)
		{
			// Disposing closes an open connection first.
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}

	/// <summary>Picks a file for a connection property.</summary>
	public class FileSelector : System.Windows.Forms.Design.FileNameEditor
	{
	}

	/// <summary>Picks a folder for a connection property.</summary>
	public class FolderSelector : System.Windows.Forms.Design.FolderNameEditor
	{
	}
}
