using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.CData.Email;
using EvdeFen.Sql;

namespace CData.Email
{
	/// <summary>Process-wide settings of the provider.</summary>
	internal static class EmailConnectionConfiguration
	{
		internal static string Language = "en";
		internal static void Initialize(string language) { Language = language; }
	}

	/// <summary>
	/// The engine connection behind an EmailConnection: its properties (as the mail operations read them), the
	/// data access chain of the registry (reo170s.YIn) and the open state.
	/// </summary>
	internal sealed class EmailInternalConnection : IDataConnection
	{
		/// <summary>
		/// Property names match ignoring case, so "timeout" and "Timeout" are one entry.
		/// </summary>
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		internal readonly IDataAccess access;
		private bool connected;
		private object logListener;
		internal int DemoDelay;

		internal EmailInternalConnection() {
			// The chain is created first and then given this connection, so it can read the
			// properties set on it later.
			access = reo170s.YIn.C(DataAccessOptions.Default);
			access.SetConnection(this);
		}

		internal void SetLogListener(object listener) { logListener = listener; }
		/// <summary>
		/// A missing or non-integer Timeout gives 60.
		/// </summary>
		internal int GetTimeout() { int timeout; return int.TryParse(GetConnectionProperty("Timeout"), out timeout) ? timeout : 60; }
		internal bool IsConnected() { return connected; }
		/// <summary>
		/// Open and Close only set the flag. Any server session belongs to the data access chain.
		/// </summary>
		internal void Open() { connected = true; }
		internal void Close() { connected = false; }
		/// <summary>
		/// The invariant culture keeps numbers culture-free: 1.5 is always stored as "1.5". Null
		/// stays null.
		/// </summary>
		internal void SetProperty(string name, object value) { SetConnectionProperty(name, value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); }
		internal void SetIsolationLevel(int level) { access.SetIsolationLevel(level); }
		internal void BeginTransaction() { access.BeginTransaction(); }
		internal void Commit() { access.CommitTransaction(); }
		internal void Rollback() { access.RollbackTransaction(); }

		public string GetCatalogName() { return null; }
		public string GetSchemaName() { return null; }
		public string GetConnectionProperty(string name) { string value; return properties.TryGetValue(name, out value) ? value : null; }
		public void SetConnectionProperty(string name, string value) { properties[name] = value; }
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName) { return access.GetTables(catalogName, schemaName, tableName); }
		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return access.GetViews(catalogName, schemaName, tableName); }
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName) { return access.GetColumns(catalogName, schemaName, tableName); }
		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return access.GetProcedures(catalogName, schemaName, procedureName); }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return access.GetProcedureParameters(catalogName, schemaName, procedureName); }
		public void RegisterFunction(IFunction function) { EvdeFen.Sql.FunctionRegistry.Register(function); }
		public IFunction ResolveFunction(string name) { return EvdeFen.Sql.FunctionRegistry.GetFunction(name); }
		public IFunctionResolver GetFunctionResolver() { return null; }
		public ILogger GetLogger() { return null; }
	}

	/// <summary>Connections kept for reuse (none are pooled: each operation opens its own mail session).</summary>
	internal sealed class EmailConnectionPool
	{
		/// <summary>
		/// Connections are closed, not kept. A null connection is ignored.
		/// </summary>
		internal void ReleaseConn(EmailInternalConnection connection) { if (connection != null) connection.Close(); }
		internal void ClearAll() { }
	}

	/// <summary>
	/// Base of EmailConnection: holds the engine connection, opens/closes it, answers schema requests and
	/// creates the statements commands run.
	/// </summary>
	public abstract class EmailCoreConnection : CommonConnection
	{
		public delegate void LogEventHandler(object sender, EmailLogEventArgs args);

		internal EmailInternalConnection internalConnection = new EmailInternalConnection();
		internal LogEventHandler logHandler;
		/// <summary>
		/// There is one pool per process, shared by every connection.
		/// </summary>
		internal static readonly EmailConnectionPool pool = new EmailConnectionPool();
		private Hashtable lastResult = new Hashtable();

		internal virtual string GetDataSourceProductName() { return ""; }
		internal virtual string GetDataSourceProductVersion() { return ""; }

		internal EmailInternalConnection GetInternalConnection() { return internalConnection; }
		internal ProviderReader _Provider { get { return new ProviderReader(); } }

		public override void Open() { internalConnection.Open(); }
		public override void Close() { internalConnection.Close(); }

		internal void ClearLastResult() { lastResult = new Hashtable(); }
		internal Hashtable GetLastResultTable() { return lastResult; }

		internal DAdoStatement CreateAdoStmt(int commandType, string commandText) {
			return new DAdoStatement(this, commandType, commandText);
		}

		/// <summary>
		/// A new table replaces the old one, so a table already taken from GetLastResultTable keeps
		/// the earlier result.
		/// </summary>
		internal void SetLastResult(string statement, int rows) {
			lastResult = new Hashtable();
			lastResult["statement"] = statement;
			lastResult["rowsaffected"] = rows;
		}

		/// <summary>Connects and logs in to the mail server with the connection's settings.</summary>
		internal void TestConnectionInternal() {
			// Only a connection this method opened is closed again, so an open caller stays open.
			bool wasOpen = internalConnection.IsConnected();
			try {
				if (!wasOpen) Open();
				internalConnection.access.TestConnection();
			} catch (EmailException) {
				// Provider errors pass through unchanged. Every other error is wrapped by
				// ExceptionWithConnection with code 500.
				throw;
			} catch (Exception e) {
				throw EmailException.ExceptionWithConnection(e);
			} finally {
				if (!wasOpen) Close();
			}
		}

		/// <summary>MetaDataCollections, Tables (the mailboxes) and Columns (restrictions: catalog, schema, table, column).</summary>
		internal DataTable GetSchemaInternal(string collection, string[] restrictions) {
			// Restrictions follow the order catalog, schema, table, column. A shorter or null
			// array leaves the table filter off.
			string tableName = restrictions != null && restrictions.Length > 2 ? restrictions[2] : null;
			DataTable table = new DataTable(collection);
			if (string.Equals(collection, SchemaCollectionNames.MetaDataCollections, StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("CollectionName");
				table.Columns.Add("NumberOfRestrictions", typeof(int));
				table.Rows.Add(SchemaCollectionNames.MetaDataCollections, 0);
				table.Rows.Add("Tables", 3);
				table.Rows.Add("Columns", 4);
			} else if (string.Equals(collection, "Tables", StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("TABLE_TYPE");
				foreach (TableInfo info in internalConnection.GetTables(null, null, tableName)) {
					// Catalog and schema are always null, and every entry is reported as "TABLE".
					table.Rows.Add(null, null, info.GetTableName(), "TABLE");
				}
			} else if (string.Equals(collection, "Columns", StringComparison.OrdinalIgnoreCase)) {
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("COLUMN_NAME");
				table.Columns.Add("DATA_TYPE", typeof(Type));
				table.Columns.Add("IS_READONLY", typeof(bool));
				table.Columns.Add("DESCRIPTION");
				string columnName = restrictions != null && restrictions.Length > 3 ? restrictions[3] : null;
				foreach (ColumnInfo info in internalConnection.GetColumns(null, null, tableName)) {
					// The column filter is applied here, ignoring case, after all columns of the
					// table are fetched.
					if (columnName != null && !string.Equals(columnName, info.GetColumnName(), StringComparison.OrdinalIgnoreCase)) continue;
					// The data-type code is read as a DbType. Codes with no mapping show as
					// string.
					table.Rows.Add(info.GetTableName(), info.GetColumnName(), ADOAttributes.GetType((DbType)info.GetDataType()), info.GetIsReadonly(), info.GetDescription());
				}
			} else {
				// Collection names match ignoring case. An unknown name fails with code 500.
				throw EmailException.getInstance(500, "Unknown schema collection: " + collection);
			}
			return table;
		}

		internal string Config_(ConfigurationRequest request) {
			return "";
		}
	}

	public class EmailLogEventArgs : EventArgs
	{
		public string Message;
		public EmailLogEventArgs(string message) { Message = message; }
	}
}

namespace CData.Email
{
	/// <summary>The functions registered for every connection (the SQL layer's registry).</summary>
	internal static class FunctionRegistry
	{
		internal static void Add(EvdeFen.Sql.IFunction function) { EvdeFen.Sql.FunctionRegistry.Add(function); }
	}
}
