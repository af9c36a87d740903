// STAND-IN: RuntimeLicenseContext, LicenseKeys, LicenseClient and ProviderLicense in this file stand in for the
// missing licence classes; every licence check in them always refuses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using dvo170p;
using ProviderCore;
using EvdeFen.Sql;

namespace System.Data.CData.XML
{
	/// <summary>
	/// The connection core of the provider: the inner connection (conn), its log event, the pool
	/// of inner connections, schema collections, the connection test and config commands.
	/// </summary>
	public abstract class Base : UU
	{
		/// <summary>A log line of the connection.</summary>
		public delegate void Log(object sender, string message);

		internal vg conn = new vg();
		internal Log log;
		internal static Pool pool = new Pool();

		protected Base()
		{
			// The handler reads the log field on every line, so handlers attached after
			// construction still receive lines. While log is null, lines are dropped.
			conn.log = delegate (object target, string line)
			{
				if (log != null)
					log(target, line);
			};
		}

		internal abstract string GetDataSourceProductName();
		internal abstract string GetDataSourceProductVersion();

		internal vg Q { get { return conn; } }
		internal vg GetInternalConnection() { return conn; }

		/// <summary>A statement of a command on this connection.</summary>
		internal RM I(int commandType, string text) { return new RM(conn, commandType, text); }

		public override void Open()
		{
			// Connect runs first, so a connection whose Connect throws is never added to the pool.
			conn.Connect();
			pool.Add(conn);
		}

		public override void Close()
		{
			// Close always removes the connection from the shared pool and disconnects it, whether
			// or not it was open.
			pool.ReleaseConn(conn);
		}

		/// <summary>Disposing closes the connection.</summary>
		protected override void Dispose(bool disposing)
		{
			// Only an explicit dispose closes the connection; with disposing false the inner
			// connection is left alone.
			if (disposing)
				Close();
			base.Dispose(disposing);
		}

		/// <summary>Throws when the connection is open (settings cannot change then).</summary>
		internal void CheckConnectionOpen()
		{
			if (conn.IsConnected())
				throw ErrorFactory.Create(202);
		}

		/// <summary>The properties the connection holds now.</summary>
		internal Hashtable GetLastProperties()
		{
			// Names are compared ignoring case. The table is a copy, so later changes to the
			// connection do not show in it.
			Hashtable result = new Hashtable(StringComparer.OrdinalIgnoreCase);
			PNk input = conn.Input();
			foreach (string name in input.names)
				result[name] = input.lg(name);
			return result;
		}

		/// <summary>Opens the connection if needed and runs the source's connection test.</summary>
		internal void RunConnectionTest()
		{
			// The connection is opened only if it was closed, and the finally block returns it to
			// that state even when the test fails. Failures are wrapped before they reach the
			// caller.
			bool wasOpen = conn.IsConnected();
			if (!wasOpen)
				Open();
			try
			{
				conn.access.TestConnection();
			}
			catch (Exception ex)
			{
				throw ErrorFactory.Wrap(ex);
			}
			finally
			{
				if (!wasOpen)
					Close();
			}
		}

		/// <summary>Runs a config command: "name" reads a setting, "name=value" sets it.</summary>
		internal string ExecuteConfig(CommandExchange exchange)
		{
			// A null Value means a read. "name=" gives an empty Value and so sets the setting to
			// empty text.
			if (exchange.Value == null)
				return conn.GetConnectionProperty(exchange.Name);
			conn.SetConnectionProperty(exchange.Name, exchange.Value);
			return exchange.Value;
		}

		/// <summary>A schema collection: MetaDataCollections, Tables, Views, Columns, Procedures or ProcedureParameters; restrictions are catalog, schema, name.</summary>
		internal DataTable GetDataTableBySchema(string collection, string[] restrictions)
		{
			// A missing, null or short restrictions array gives null for that position.
			string Restriction(int i) { return restrictions != null && restrictions.Length > i ? restrictions[i] : null; }
			DataTable table = new DataTable(collection);
			// MetaDataCollections is answered without opening the connection. Every other
			// collection opens it and leaves it open.
			if (PAM.I(collection, SchemaCollections.MetaData))
			{
				table.Columns.Add("CollectionName");
				table.Columns.Add("NumberOfRestrictions", typeof(int));
				foreach (string name in new string[] { "Tables", "Views", "Columns", "Procedures", Uj.y })
					table.Rows.Add(name, name == "Columns" ? 3 : 3);
				return table;
			}
			if (!conn.IsConnected())
				Open();
			if (PAM.I(collection, "Tables") || PAM.I(collection, "Views"))
			{
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("TABLE_TYPE");
				TableInfo[] tables = PAM.I(collection, "Tables") ? conn.access.GetTables(Restriction(0), Restriction(1), Restriction(2)) : conn.access.GetViews(Restriction(0), Restriction(1), Restriction(2));
				foreach (TableInfo info in tables)
					table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType());
			}
			else if (PAM.I(collection, "Columns"))
			{
				table.Columns.Add("TABLE_CATALOG");
				table.Columns.Add("TABLE_SCHEMA");
				table.Columns.Add("TABLE_NAME");
				table.Columns.Add("COLUMN_NAME");
				table.Columns.Add("DATA_TYPE");
				table.Columns.Add("ORDINAL_POSITION", typeof(int));
				table.Columns.Add("IS_READONLY", typeof(bool));
				table.Columns.Add("DESCRIPTION");
				foreach (TableInfo info in conn.access.GetTables(Restriction(0), Restriction(1), Restriction(2)))
				{
					// ORDINAL_POSITION is one-based: a column whose GetOrdinal is 0 is reported as
					// 1.
					foreach (ColumnInfo column in conn.access.GetColumns(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName()))
						table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() + 1, column.GetIsReadonly(), column.GetDescription());
				}
			}
			else if (PAM.I(collection, "Procedures"))
			{
				table.Columns.Add("SPECIFIC_CATALOG");
				table.Columns.Add("SPECIFIC_SCHEMA");
				table.Columns.Add("SPECIFIC_NAME");
				table.Columns.Add("DESCRIPTION");
				foreach (SpInfo info in conn.access.GetProcedures(Restriction(0), Restriction(1), Restriction(2)))
					table.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetProcedureName(), info.GetDescription());
			}
			else if (PAM.I(collection, Uj.y))
			{
				table.Columns.Add("PARAMETER_NAME");
				table.Columns.Add("DATA_TYPE", typeof(Type));
				table.Columns.Add("PARAMETER_MODE");
			}
			else
				throw ErrorFactory.Create(203);
			return table;
		}

		/// <summary>Open inner connections; releasing one disconnects it.</summary>
		internal sealed class Pool
		{
			/// <summary>
			/// The pool is static, so every connection of every Base shares this one list and its
			/// lock.
			/// </summary>
			private readonly List<vg> open = new List<vg>();

			internal void Add(vg connection)
			{
				lock (open)
					open.Add(connection);
			}

			internal void ReleaseConn(vg connection)
			{
				lock (open)
					open.Remove(connection);
				// Disconnect runs outside the lock, so a slow disconnect does not block other
				// connections adding to or leaving the shared pool.
				connection.Disconnect();
			}

			internal void ClearAll()
			{
				List<vg> all;
				// The list is copied under the lock and released afterwards. ReleaseConn removes
				// items from the list, and the lock can be re-entered by the same thread, so
				// enumerating the list directly would throw on modification.
				lock (open)
					all = new List<vg>(open);
				foreach (vg connection in all)
					ReleaseConn(connection);
			}
		}
	}

	/// <summary>Runtime licence context used while validating at run time; this build holds no saved licence keys.</summary>
	internal sealed class RuntimeLicenseContext : LicenseContext
	{
		public override LicenseUsageMode UsageMode { get { return LicenseUsageMode.Runtime; } }
		/// <summary>
		/// Always returns null, so no saved key is ever found through this context.
		/// </summary>
		public override string GetSavedLicenseKey(Type type, System.Reflection.Assembly resourceAssembly) { return null; }
	}

	public delegate void RowUpdatingEventHandler(object sender, RowUpdatingEventArgs e);
	public delegate void RowUpdatedEventHandler(object sender, RowUpdatedEventArgs e);

	/// <summary>The parameters of an XMLCommand.</summary>
	public sealed class XMLParameterCollection : DbParameterCollection
	{
		private readonly List<XMLParameter> items = new List<XMLParameter>();

		public XMLParameter Add(XMLParameter parameter)
		{
			items.Add(parameter);
			return parameter;
		}
		public XMLParameter Add(string name, object value) { return Add(new XMLParameter(name, value)); }
		public override int Add(object value)
		{
			items.Add((XMLParameter)value);
			return items.Count - 1;
		}
		public override void AddRange(Array values)
		{
			foreach (object value in values)
				Add(value);
		}
		public override void Clear() { items.Clear(); }
		public override bool Contains(object value) { return items.Contains(value as XMLParameter); }
		public override bool Contains(string value) { return IndexOf(value) >= 0; }
		public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
		public override int Count { get { return items.Count; } }
		public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
		public override int IndexOf(object value) { return items.IndexOf(value as XMLParameter); }
		public override int IndexOf(string parameterName)
		{
			return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		}
		public override void Insert(int index, object value) { items.Insert(index, (XMLParameter)value); }
		public override bool IsFixedSize { get { return false; } }
		public override bool IsReadOnly { get { return false; } }
		public override bool IsSynchronized { get { return false; } }
		public override void Remove(object value) { items.Remove(value as XMLParameter); }
		public override void RemoveAt(int index) { items.RemoveAt(index); }
		public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
		public override object SyncRoot { get { return items; } }
		protected override DbParameter GetParameter(int index) { return items[index]; }
		protected override DbParameter GetParameter(string parameterName) { return items[IndexOf(parameterName)]; }
		protected override void SetParameter(int index, DbParameter value) { items[index] = (XMLParameter)value; }
		protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (XMLParameter)value; }
	}
}

namespace ProviderCore
{
	/// <summary>The provider's errors by code.</summary>
	internal static class ErrorFactory
	{
		public static Exception Create(int code)
		{
			switch (code)
			{
				case 200: return YEW.M(code, "The connection is already open.");
				case 201: return YEW.M(code, "The connection is not open.");
				case 202: return YEW.M(code, "The connection string cannot be changed while the connection is open.");
				case 203: return YEW.M(code, "The requested schema collection is not supported.");
				// Codes without their own message still produce an error, worded "Error " plus the
				// code, for example "Error 204.".
				default: return YEW.M(code, "Error " + code + ".");
			}
		}

		public static Exception Wrap(Exception ex) { return YEW.c(ex); }
	}

	/// <summary>The provider options every connection shares.</summary>
	internal static class DefaultConnection
	{
		public static DbOptionBuilder Config { get { return YQd.i; } }
	}

	/// <summary>A config command "name" or "name=value".</summary>
	internal sealed class CommandExchange
	{
		internal readonly string Name;
		internal readonly string Value;
		public CommandExchange(string command)
		{
			// The command splits at the first '=', so "a=b=c" gives Name "a" and Value "b=c". Both
			// parts are trimmed. A null command throws NullReferenceException.
			int eq = command.IndexOf('=');
			Name = (eq < 0 ? command : command.Substring(0, eq)).Trim();
			Value = eq < 0 ? null : command.Substring(eq + 1).Trim();
		}
	}

	/// <summary>The culture the provider's messages are checked against.</summary>
	internal static class CultureTable
	{
		/// <summary>
		/// The culture starts as "en" until SetCheck replaces it.
		/// </summary>
		internal static string Culture = "en";
		public static void SetCheck(string culture) { Culture = culture; }
	}

	/// <summary>Functions added by the application for every connection.</summary>
	internal static class CustomExtension
	{
		public static void RegisterFunction(IFunction function) { FunctionRegistry.Register(function); }
	}

	internal static class SchemaCollections
	{
		public const string MetaData = "MetaDataCollections";
	}

	/// <summary>Editor showing the About text (the product page is not opened from this build).</summary>
	public class UITypeEditorBase : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

		public object EditValue(int page, ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			System.Windows.Forms.MessageBox.Show(System.Data.CData.XML.XMLProviderFactory.Instance.CreateConnection().DataSource, "About");
			return value;
		}
	}

	/// <summary>Stand-in for the licence key check: no key verification is part of this build, so every check refuses.</summary>
	internal static class LicenseKeys
	{
		public static void Validate(int product, Type type, string key, ref int daysLeft)
		{
			// Validate and GetKey always throw LicenseException, so daysLeft is never written.
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}

		public static string GetKey(int product, Type type, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No valid licence was found for " + type.FullName + ".");
		}
	}

	/// <summary>Stand-in for the licence server client: there is no licence server, so it is never a client and refuses.</summary>
	internal static class LicenseClient
	{
		/// <summary>
		/// IsClient always returns false, and Validate and GetKey below always throw.
		/// </summary>
		public static bool IsClient() { return false; }

		public static void Validate(int product, Type type, string key, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No licence server is available.");
		}

		public static string GetKey(int product, Type type, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No licence server is available.");
		}
	}

	/// <summary>Stand-in licence object: it carries the key bytes it was given and grants nothing.</summary>
	internal sealed class ProviderLicense : License
	{
		private readonly byte[] key;
		public ProviderLicense(byte[] key) { this.key = key; }
		/// <summary>
		/// LicenseKey is always null, whatever key bytes were given.
		/// </summary>
		public override string LicenseKey { get { return null; } }
		public override void Dispose() { }
	}
}
