// STAND-IN (end of this file): LicenseHandler, DeployedLicenseHandler, CDataLicense and CDataRuntimeLicenseContext
// stand in for the missing licence classes; every licence check in them always refuses.
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.CData.Access;
using System.Data.Common;
using System.Drawing.Design;
using dcp170D;
using EvdeFen.Sql;

namespace ProviderCore
{
	/// <summary>
	/// The connection core of the provider: the inner connection (AX) with its query chain, the log
	/// event, schema collections, the connection test and config commands.
	/// </summary>
	public abstract class CDataConnection<T> : System.Data.Common.DbConnection, GXN where T : DbCommand
	{
		internal Log OnLog;
		private readonly AX connection = new AX();

		internal AX GetConnection() { return connection; }

		internal abstract string GetDataSourceProductName();
		internal abstract string GetDataSourceProductVersion();

		public override void Open()
		{
			// Connect runs before the pool entry is added, so a failed Connect leaves the pool
			// unchanged.
			connection.Connect();
			PoolManager.Add(connection);
		}

		public override void Close()
		{
			// Closing hands the connection to the pool, which removes it and disconnects it.
			PoolManager.ReleaseConn(connection);
		}

		/// <summary>Disposing closes the connection.</summary>
		protected override void Dispose(bool disposing)
		{
			// Close runs only on explicit disposal, not on the finalizer path.
			if (disposing) Close();
			base.Dispose(disposing);
		}

		/// <summary>Throws when the connection is open (settings cannot change then).</summary>
		internal void EnsureConfigurable()
		{
			// Code 202 is raised while the connection is open.
			if (connection.IsConnected()) throw ExceptionHandler.CreateException(202);
		}

		/// <summary>Result details of the last statement.</summary>
		internal Hashtable GetDDLog()
		{
			NTX info = connection.T().Result("LastResultInfo");
			// Returns a copy, so callers can change it without touching the stored result info,
			// and an empty table when there is none.
			return info == null ? new Hashtable() : new Hashtable(info);
		}

		/// <summary>Opens the connection if needed and runs the source's connection test.</summary>
		internal void TestConnectionInternal()
		{
			// Opens only when the connection was closed, and the finally closes only in that case,
			// so an open connection stays open after the test.
			bool wasOpen = connection.IsConnected();
			if (!wasOpen) Open();
			try
			{
				connection.Access().TestConnection();
			}
			catch (Exception ex)
			{
				// Every failure reaches the caller as an AccessException.
				throw ExceptionHandler.ProcessException(ex);
			}
			finally
			{
				if (!wasOpen) Close();
			}
		}

		/// <summary>Runs a config command: "name" reads a setting, "name=value" sets it.</summary>
		internal string GetValueOrProcessCommand(NameValue command)
		{
			// Without '=' the setting is read; with '=' it is set and the value is echoed, so
			// "name=" sets "".
			if (command.Value == null) return connection.GetConnectionProperty(command.Name);
			connection.SetConnectionProperty(command.Name, command.Value);
			return command.Value;
		}

		void GXN.Nh(int level, string message)
		{
			// The level is not used; every message goes to OnLog when a handler is attached.
			if (OnLog != null) OnLog(this, message);
		}

		/// <summary>A schema collection: MetaDataCollections, Tables, Views or Columns; restrictions are catalog, schema, table.</summary>
		internal DataTable GetDataTable(string collection, string[] restrictions)
		{
			// Missing restrictions become null, meaning no filter. { null, null, "Orders" }
			// filters on the table name only.
			string catalog = restrictions != null && restrictions.Length > 0 ? restrictions[0] : null;
			string schema = restrictions != null && restrictions.Length > 1 ? restrictions[1] : null;
			string tableName = restrictions != null && restrictions.Length > 2 ? restrictions[2] : null;
			DataTable table = new DataTable(collection);
			// MetaDataCollections is answered without opening the connection.
			if (NHk.X(collection, SchemaCollectionNames.MetaDataCollections))
			{
				table.Columns.Add("CollectionName");
				table.Columns.Add("NumberOfRestrictions", typeof(int));
				foreach (string name in new string[] { "Tables", "Views", "Columns" })
					table.Rows.Add(name, 3);
				return table;
			}
			// The other collections open the connection if needed and leave it open.
			if (!connection.IsConnected()) Open();
			if (NHk.X(collection, "Tables") || NHk.X(collection, "Views"))
			{
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("TABLE_TYPE");
				table.Columns.Add("DESCRIPTION");
				TableInfo[] tables = NHk.X(collection, "Tables") ? connection.Access().GetTables(catalog, schema, tableName) : connection.Access().GetViews(catalog, schema, tableName);
				foreach (TableInfo info in tables)
					if (tableName == null || NHk.X(tableName, info.GetTableName()))
						table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType(), info.GetRemark());
			}
			else if (NHk.X(collection, "Columns"))
			{
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("COLUMN_NAME");
				table.Columns.Add("DATA_TYPE");
				table.Columns.Add("ORDINAL_POSITION", typeof(int));
				table.Columns.Add("IS_KEY", typeof(bool));
				table.Columns.Add("IS_READONLY", typeof(bool));
				table.Columns.Add("DESCRIPTION");
				foreach (TableInfo info in connection.Access().GetTables(catalog, schema, null))
				{
					if (tableName != null && !NHk.X(tableName, info.GetTableName())) continue;
					foreach (ColumnInfo column in connection.Access().GetColumns(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName()))
						table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() + 1, column.GetIsKey(), column.GetIsReadonly(), column.GetDescription());
				}
			}
			else
			{
				// An unknown collection gets code 203.
				throw ExceptionHandler.CreateException(203);
			}
			return table;
		}
	}

	/// <summary>The provider's errors by code, and wrapping of other exceptions.</summary>
	internal static class ExceptionHandler
	{
		public static Exception CreateException(int code)
		{
			return new AccessException(code, AccessProviderMessages.Get(code));
		}

		public static Exception ProcessException(Exception ex)
		{
			// An AccessException is passed on as is; any other exception is wrapped, keeping its
			// message.
			return ex is AccessException ? ex : new AccessException(ex.Message, ex);
		}
	}

	/// <summary>Open inner connections; releasing one disconnects it.</summary>
	internal static class PoolManager
	{
		private static readonly System.Collections.Generic.List<AX> open = new System.Collections.Generic.List<AX>();

		internal static void Add(AX connection)
		{
			lock (open) open.Add(connection);
		}

		internal static void ReleaseConn(AX connection)
		{
			// The connection is removed under the lock and disconnected outside it.
			lock (open) open.Remove(connection);
			connection.Disconnect();
		}

		internal static void ClearAll()
		{
			System.Collections.Generic.List<AX> all;
			// The list is copied under the lock so ReleaseConn can take the lock and change the
			// list during the loop.
			lock (open) all = new System.Collections.Generic.List<AX>(open);
			foreach (AX connection in all) ReleaseConn(connection);
		}
	}

	/// <summary>The provider options every connection shares.</summary>
	internal static class Options
	{
		public static bool GetConfigAsBoolean(DbOptions option, bool defaultValue)
		{
			return DbConfig.Current.GetConfigAsBoolean(option, defaultValue);
		}
	}

	/// <summary>Functions added by the application for every connection.</summary>
	internal static class Functions
	{
		public static void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
	}

	internal static class SchemaCollectionNames
	{
		public const string MetaDataCollections = "MetaDataCollections";
	}

	/// <summary>A config command "name" or "name=value".</summary>
	internal sealed class NameValue
	{
		internal readonly string Name;
		internal readonly string Value;

		public NameValue(string command)
		{
			int equals = command.IndexOf('=');
			// The command is split at the first '=' and both parts are trimmed, so "Other = a=b"
			// gives name "Other" and value "a=b".
			Name = (equals < 0 ? command : command.Substring(0, equals)).Trim();
			Value = equals < 0 ? null : command.Substring(equals + 1).Trim();
		}
	}

	/// <summary>Editor showing the About text (the product page is not opened from this build).</summary>
	public class CDataAboutTypeEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

		public object ShowAboutDialog(int page, ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			System.Windows.Forms.MessageBox.Show(new AccessConnection().DataSource, "About");
			return value;
		}
	}

	/// <summary>Stand-in for the licence key check: no key verification is part of this build, so every check refuses.</summary>
	internal static class LicenseHandler
	{
		public static void CheckWinRuntime(int product, Type type, string key, ref int daysLeft)
		{
			// Always throws LicenseException for every type and key.
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}

		public static string GetRuntimeLicenseKey(int product, Type type, ref int licenseType)
		{
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}
	}

	/// <summary>Stand-in for the deployed-licence check: nothing is deployed, and every check refuses.</summary>
	internal static class DeployedLicenseHandler
	{
		/// <summary>
		/// Always false.
		/// </summary>
		public static bool IsDeployed() { return false; }

		public static void CheckDeployedWinRuntime(int product, Type type, string key, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No deployed licence was found for " + type.FullName + ".");
		}

		public static string GetRuntimeLicenseKey(int product, Type type, ref int licenseType)
		{
			throw new LicenseException(type, null, "No deployed licence was found for " + type.FullName + ".");
		}
	}

	/// <summary>Stand-in licence object: it carries the key bytes it was given and grants nothing.</summary>
	internal sealed class CDataLicense : License
	{
		private readonly byte[] key;
		/// <summary>
		/// The key bytes are kept, but LicenseKey is always null.
		/// </summary>
		public CDataLicense(byte[] key) { this.key = key; }
		public override string LicenseKey { get { return null; } }
		public override void Dispose() { }
	}

	/// <summary>Runtime licence context used while validating at run time; this build holds no saved licence keys.</summary>
	internal sealed class CDataRuntimeLicenseContext : LicenseContext
	{
		/// <summary>
		/// Always reports runtime mode and finds no saved key.
		/// </summary>
		public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
		public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) { return null; }
	}
}
