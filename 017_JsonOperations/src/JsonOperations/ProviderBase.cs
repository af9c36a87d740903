using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Globalization;
using EvdeFen.Sql;

namespace JsonOperations
{
	/// <summary>
	/// The base of the provider's DbConnection: the engine connection (ajw) that holds the
	/// properties and runs the operations, the pool (ajv), the Log handlers (s), last result,
	/// test, schema and configuration calls.
	/// </summary>
	public abstract class ProviderBase : System.Data.Common.DbConnection
	{
		public delegate void LogEventHandler(object sender, ProviderLogEventArgs e);

		/// <summary>
		/// Static: one pool is shared by every connection in the process.
		/// </summary>
		internal static readonly ConnectionPool ajv = new ConnectionPool();
		internal readonly ConnectionCore ajw;
		internal LogEventHandler s;

		protected ProviderBase()
		{
			ajw = new ConnectionCore(this);
		}

		internal virtual string GetDataSourceProductName() { return GetType().Name; }
		internal virtual string GetDataSourceProductVersion() { return GetType().Assembly.GetName().Version.ToString(); }

		/// <summary>The pool key of this connection: its connection string.</summary>
		internal string H() { return ConnectionString; }

		/// <summary>Before a new connection string is stored: the properties taken from the old one are dropped.</summary>
		internal void F()
		{
			// An open connection keeps its properties, and only a closed one is cleared.
			if (ajw != null && !ajw.g())
				ajw.ClearProperties();
		}

		internal Hashtable S() { return ajw.LastResult; }

		/// <summary>Tests the connection (the TESTCONNECTION operation) with the connection's settings.</summary>
		internal void o()
		{
			// Only a connection this call opened is closed again. An open one stays open after the
			// test.
			bool wasOpen = ajw.g();
			if (!wasOpen)
				Open();
			try
			{
				ajw.RunCommand("MELMETRO.JSONPROVIDEROPS.TESTCONNECTION", ajw.CreateInputs(null), null);
			}
			catch (Exception e)
			{
				// The failure reaches the caller as a DbException.
				throw ErrorFactory.c(e);
			}
			finally
			{
				if (!wasOpen)
					Close();
			}
		}

		internal DataTable t(string collection, string[] restrictions)
		{
			return ajw.GetSchema(collection, restrictions);
		}

		internal string J(ConfigSettings settings)
		{
			foreach (KeyValuePair<string, string> pair in settings.Values)
				ajw.p(pair.Key, pair.Value);
			// The result is always "", whatever the settings held.
			return "";
		}

		public override void Open()
		{
			ajw.Open();
		}

		public override void Close()
		{
			ajw.Close();
		}

		internal void Log(int level, string message)
		{
			// The handler is copied first, so a handler removed on another thread cannot become
			// null between the check and the call.
			LogEventHandler handler = s;
			// Verbosity defaults to 1, including when it is not a number. At that level the
			// level-2 "Executing" lines are dropped.
			if (handler != null && level <= OperationUtils.ParseInt(ajw.B("Verbosity"), 1))
				handler(this, new ProviderLogEventArgs(level, message));
		}
	}

	/// <summary>A log line of a connection.</summary>
	public class ProviderLogEventArgs : EventArgs
	{
		public ProviderLogEventArgs(int level, string message)
		{
			Level = level;
			Message = message;
		}

		public int Level { get; private set; }
		public string Message { get; private set; }
	}

	/// <summary>The engine connections opened under each connection string.</summary>
	internal class ConnectionPool
	{
		private readonly Dictionary<string, List<ConnectionCore>> open = new Dictionary<string, List<ConnectionCore>>();

		internal void Add(string key, ConnectionCore core)
		{
			lock (open)
			{
				List<ConnectionCore> list;
				// A null key is kept under "", so null and "" share one list.
				if (!open.TryGetValue(key ?? "", out list))
					open[key ?? ""] = list = new List<ConnectionCore>();
				list.Add(core);
			}
		}

		internal void Remove(string key, ConnectionCore core)
		{
			lock (open)
			{
				List<ConnectionCore> list;
				if (open.TryGetValue(key ?? "", out list))
					list.Remove(core);
			}
		}

		public void ReleaseConn(string key)
		{
			List<ConnectionCore> list;
			lock (open)
			{
				// Entries are taken out under the lock and closed outside it, so Log handlers run
				// without the lock held. Close then finds nothing to remove.
				if (!open.TryGetValue(key ?? "", out list))
					return;
				open.Remove(key ?? "");
			}
			foreach (ConnectionCore core in list)
				core.Close();
		}

		public void ClearAll()
		{
			List<string> keys;
			lock (open)
				keys = new List<string>(open.Keys);
			foreach (string key in keys)
				ReleaseConn(key);
		}
	}

	/// <summary>
	/// The engine connection behind a JSONConnection: its properties (names ignoring case), open
	/// state, transaction calls, and the operations it runs (by their registered names) through the
	/// data access chain of ProviderRegistry.
	/// </summary>
	internal class ConnectionCore : IDataConnection
	{
		private readonly ProviderBase owner;
		/// <summary>
		/// Property names ignore case: "timeout" and "Timeout" are the same entry.
		/// </summary>
		private readonly Dictionary<string, string> properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private bool isOpen;
		private int isolationLevel;
		private static int nextId;
		internal readonly ConnectionStore Store = new ConnectionStore();
		internal Hashtable LastResult = new Hashtable();
		internal int O = -1;
		/// <summary>
		/// Interlocked gives each engine connection a distinct id across threads. The first one is
		/// "1".
		/// </summary>
		private readonly string id = Convert.ToString(System.Threading.Interlocked.Increment(ref nextId), CultureInfo.InvariantCulture);
		private readonly FunctionResolver functions = new FunctionResolver();

		internal ConnectionCore(ProviderBase owner)
		{
			this.owner = owner;
		}

		public string B(string name)
		{
			string value;
			return properties.TryGetValue(name, out value) ? value : null;
		}

		public void SetConnectionProperty(string name, string value) { properties[name] = value; }

		/// <summary>Sets a property; null resets it (Open fills it from the connection string again).</summary>
		public void p(string name, object value)
		{
			// Null removes the property, so B returns null for it afterwards.
			if (value == null)
				properties.Remove(name);
			else
				properties[name] = Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		internal void ClearProperties() { properties.Clear(); }

		public bool g() { return isOpen; }

		/// <summary>
		/// Defaults to 60 when Timeout is missing or is not an integer.
		/// </summary>
		public int gt() { return OperationUtils.ParseInt(B("Timeout"), 60); }

		/// <summary>Attaches the connection whose Log event receives this engine's lines (null detaches).</summary>
		public void Y(ProviderBase logOwner) { }

		public void U(int level) { isolationLevel = level; }
		public void x() { }
		public void I() { }
		public void J() { }

		internal void Open()
		{
			// Open stores a copy of the properties. A property changed later is not in
			// "_connection" until the next Open.
			DataRow2 settings = new DataRow2();
			foreach (KeyValuePair<string, string> pair in properties)
				settings.Wj(pair.Key, pair.Value);
			settings.Wj("connectionobject", id);
			Store.Set("_connection", settings);
			isOpen = true;
			ProviderBase.ajv.Add(owner.H(), this);
			owner.Log(1, "Connection opened.");
		}

		internal void Close()
		{
			// Closing twice does nothing the second time.
			if (!isOpen)
				return;
			isOpen = false;
			ProviderBase.ajv.Remove(owner.H(), this);
			owner.Log(1, "Connection closed.");
		}

		internal void Log(int level, string message) { owner.Log(level, message); }

		/// <summary>
		/// The inputs an operation gets from the connection: the document (URI, JSONPath), HTTP
		/// settings (auth, proxy, firewall, headers, timeout) and OAuth token; a schema file's own
		/// settings (uri, RepeatElement) take their place when it is given.
		/// </summary>
		internal DataRow2 CreateInputs(SchemaFile schema)
		{
			DataRow2 inputs = new DataRow2();
			inputs.Wj("method", "GET");
			inputs.Wj("connectionid", id);
			Copy(inputs, "uri", "URI");
			Copy(inputs, "jsonpath", "JSONPath");
			Copy(inputs, "location", "Location");
			Copy(inputs, "rowscandepth", "RowScanDepth");
			Copy(inputs, "timeout", "Timeout");
			Copy(inputs, "verbosity", "Verbosity");
			Copy(inputs, "customheaders", "CustomHeaders");
			Copy(inputs, "customurlparams", "CustomUrlParams");
			Copy(inputs, "proxy_server", "ProxyServer");
			Copy(inputs, "proxy_port", "ProxyPort");
			Copy(inputs, "proxy_user", "ProxyUser");
			Copy(inputs, "proxy_password", "ProxyPassword");
			Copy(inputs, "proxy_authscheme", "ProxyAuthScheme");
			Copy(inputs, "proxy_auto", "ProxyAutoDetect");
			Copy(inputs, "proxy_ssltype", "ProxySSLType");
			Copy(inputs, "firewall_server", "FirewallServer");
			Copy(inputs, "firewall_port", "FirewallPort");
			Copy(inputs, "firewall_user", "FirewallUser");
			Copy(inputs, "firewall_password", "FirewallPassword");
			Copy(inputs, "firewall_type", "FirewallType");
			string scheme = B("AuthScheme");
			// OAuth settings take the place of User/Password: the user branch runs only when this
			// test fails.
			if (PathHelper.q(scheme, "OAuth"))
			{
				inputs.Wj("version", OperationUtils.DefaultIfEmpty(B("OAuthVersion"), "2.0"));
				Copy(inputs, "token", "OAuthAccessToken");
				Copy(inputs, "token_secret", "OAuthAccessTokenSecret");
				Copy(inputs, "client_id", "OAuthClientId");
				Copy(inputs, "client_secret", "OAuthClientSecret");
			}
			else if (!OperationUtils.Op(B("User")))
			{
				Copy(inputs, "user", "User");
				Copy(inputs, "password", "Password");
				// BASIC is used when AuthScheme is empty.
				inputs.Wj("authscheme", OperationUtils.DefaultIfEmpty(scheme, "BASIC"));
			}
			// A schema file's non-empty uri and RepeatElement overwrite the connection's URI and
			// JSONPath. Empty ones leave them in place.
			if (schema != null)
			{
				if (!OperationUtils.Op(schema.Uri))
					inputs.Wj("uri", schema.Uri);
				if (!OperationUtils.Op(schema.RepeatElement))
					inputs.Wj("jsonpath", schema.RepeatElement);
			}
			return inputs;
		}

		private void Copy(DataRow2 inputs, string input, string property)
		{
			string value = B(property);
			// An empty property leaves the input unset rather than set to "".
			if (!OperationUtils.Op(value))
				inputs.Wj(input, value);
		}

		/// <summary>Runs a registered operation; pushed rows are returned (or handed to sink).</summary>
		internal List<DataRow2> RunCommand(string name, DataRow2 inputs, SQLQueryInfo query)
		{
			Type type;
			// Both a missing name and a null registered type are reported as unregistered.
			if (!ProviderRegistry.CommandTypes.TryGetValue(name, out type) || type == null)
				throw new OperationException("JSONProviderError", "The operation " + name + " is not registered.");
			CommandContext context = new CommandContext(this, inputs);
			context.Query = query;
			// Activator wraps a constructor's exception in TargetInvocationException, which
			// ErrorFactory.c unwraps.
			ICommand command = (ICommand)Activator.CreateInstance(type);
			owner.Log(2, "Executing " + name + ".");
			command.Execute(context);
			// An output the operation filled but did not push (CreateSchema's result) is its last row.
			context.PushPending();
			// LastResult is replaced only after Execute returns, so a failed run leaves the
			// previous result. Messages become message0 to messageN-1.
			LastResult = new Hashtable();
			LastResult["operation"] = name;
			LastResult["rows"] = context.Rows.Count;
			for (int i = 0; i < context.Messages.Count; i++)
				LastResult["message" + i] = context.Messages[i];
			return context.Rows;
		}

		internal IDataAccess CreateDataAccess()
		{
			// Enhanced queries are on unless SupportEnhancedSQL is set false.
			IDataAccess access = ProviderRegistry.CreateDataAccess(OperationUtils.ParseBool(B("SupportEnhancedSQL"), true) ? DataAccessOptions.EnhancedQuery : DataAccessOptions.Default);
			access.SetConnection(this);
			return access;
		}

		/// <summary>The .rsd schema file of a table in Location, or null.</summary>
		internal SchemaFile FindSchema(string table)
		{
			string location = B("Location");
			if (OperationUtils.Op(location) || OperationUtils.Op(table))
				return null;
			// The table name is the file name: table "orders" is read from Location/orders.rsd.
			string path = System.IO.Path.Combine(OperationUtils.ToLocalPath(location), table + ".rsd");
			return System.IO.File.Exists(path) ? SchemaFile.Load(path) : null;
		}

		// IDataConnection

		public string GetCatalogName() { return "EvdeFen"; }
		public string GetSchemaName() { return "JSON"; }
		public string GetConnectionProperty(string name) { return B(name); }
		void IDataConnection.SetConnectionProperty(string name, string value) { SetConnectionProperty(name, value); }

		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			List<TableInfo> tables = new List<TableInfo>();
			HashSet<string> names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string location = B("Location");
			if (!OperationUtils.Op(location) && System.IO.Directory.Exists(OperationUtils.ToLocalPath(location)))
			{
				foreach (string file in System.IO.Directory.GetFiles(OperationUtils.ToLocalPath(location), "*.rsd"))
				{
					string name = System.IO.Path.GetFileNameWithoutExtension(file);
					// Names are compared ignoring case, and the first one found wins. Schema files
					// are listed before the SYSTABLES rows.
					if (names.Add(name))
						tables.Add(new TableInfo(GetCatalogName(), GetSchemaName(), name, "TABLE", null, null, false, null));
				}
			}
			foreach (DataRow2 row in RunCommand("MELMETRO.JSONPROVIDEROPS.SYSTABLES", CreateInputs(null), null))
			{
				string name = row.PG("tablename");
				if (name != null && names.Add(name))
					tables.Add(new TableInfo(GetCatalogName(), GetSchemaName(), name, "TABLE", null, null, false, null));
			}
			// The name filter is applied after gathering, so SYSTABLES runs even when one table is
			// asked for.
			if (tableName != null)
				tables.RemoveAll(t => !PathHelper.q(t.GetTableName(), tableName));
			return tables.ToArray();
		}

		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName) { return new TableInfo[0]; }

		/// <summary>A table's columns: from its schema file when Location has one, else found by reading the JSON.</summary>
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			SchemaFile schema = FindSchema(tableName);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// A schema file's columns are used as they are, and the SYSTABLECOLUMNS operation is
			// not run.
			if (schema != null)
			{
				foreach (DataRow2 attr in schema.Attributes)
					columns.Add(NewColumn(columns.Count, tableName, attr.PG("name"), attr.PG("xs:type"), attr.PG("other:xPath"), attr.PG("other:valueFormat"), OperationUtils.ParseBool(attr.PG("readonly"), false)));
				return columns.ToArray();
			}
			DataRow2 inputs = CreateInputs(null);
			inputs.Wj("TableName", tableName);
			foreach (DataRow2 row in RunCommand("MELMETRO.JSONPROVIDEROPS.SYSTABLECOLUMNS", inputs, null))
				columns.Add(NewColumn(columns.Count, tableName, row.PG("ColumnName"), row.PG("SystemDataType"), row.PG("other:xPath"), row.PG("other:valueFormat"), OperationUtils.ParseBool(row.PG("IsReadOnly"), false)));
			return columns.ToArray();
		}

		private ColumnInfo NewColumn(int ordinal, string table, string name, string type, string xPath, string valueFormat, bool readOnly)
		{
			Dictionary<string, string> extra = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			extra["other:xPath"] = xPath;
			extra["other:valueFormat"] = valueFormat;
			// Every column gets size 2000. An empty type name is reported as "string", and the
			// ordinal is 0-based.
			return new ColumnInfo(ordinal, name, GetCatalogName(), GetSchemaName(), table, name, (int)TypeNames.ToDbType(type), 2000, 0, 0,
				OperationUtils.DefaultIfEmpty(type, "string"), false, false, false, true, readOnly, false, false, null, null, extra);
		}

		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName) { return new SpInfo[0]; }
		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName) { return new SpParameterInfo[0]; }
		public void RegisterFunction(IFunction function) { functions.Register(function); }
		public IFunction ResolveFunction(string name) { return functions.GetRegisteredFunction(name, 0); }
		public IFunctionResolver GetFunctionResolver() { return functions; }
		public ILogger GetLogger() { return new CoreLogger(this); }

		/// <summary>GetSchema collections: MetaDataCollections, Tables, Columns.</summary>
		internal DataTable GetSchema(string collection, string[] restrictions)
		{
			// Restriction 2 is the table name. With fewer than three restrictions every table is
			// listed.
			string table = restrictions != null && restrictions.Length > 2 ? restrictions[2] : null;
			DataTable result;
			if (PathHelper.q(collection, SchemaCollections.f))
			{
				result = new DataTable(SchemaCollections.f);
				result.Columns.Add("CollectionName");
				result.Columns.Add("NumberOfRestrictions", typeof(int));
				result.Rows.Add(SchemaCollections.f, 0);
				result.Rows.Add("Tables", 3);
				result.Rows.Add("Columns", 4);
			}
			else if (PathHelper.q(collection, "Tables"))
			{
				result = new DataTable("Tables");
				result.Columns.Add("TABLE_CATALOG");
				result.Columns.Add("TABLE_SCHEMA");
				result.Columns.Add("TABLE_NAME");
				result.Columns.Add("TABLE_TYPE");
				foreach (TableInfo info in GetTables(null, null, table))
					result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), info.GetTableType());
			}
			else if (PathHelper.q(collection, "Columns"))
			{
				result = new DataTable("Columns");
				result.Columns.Add("TABLE_CATALOG");
				result.Columns.Add("TABLE_SCHEMA");
				result.Columns.Add("TABLE_NAME");
				result.Columns.Add("COLUMN_NAME");
				result.Columns.Add("DATA_TYPE");
				result.Columns.Add("ORDINAL_POSITION", typeof(int));
				foreach (TableInfo info in GetTables(null, null, table))
				{
					foreach (ColumnInfo column in GetColumns(null, null, info.GetTableName()))
						result.Rows.Add(info.GetCatalogName(), info.GetSchemaName(), info.GetTableName(), column.GetColumnName(), column.GetDataTypeName(), column.GetOrdinal() + 1);
				}
			}
			else
			{
				throw new ArgumentException("The schema collection " + collection + " is not supported.");
			}
			return result;
		}

		private sealed class CoreLogger : ILogger
		{
			private readonly ConnectionCore core;

			public CoreLogger(ConnectionCore core)
			{
				this.core = core;
			}

			public void Log(int level, string category, string message) { core.Log(level, category + ": " + message); }
			public void Log(int level, string category, string message, string[] arguments) { core.Log(level, category + ": " + string.Format(message, arguments)); }
		}
	}

	/// <summary>The data type names of the operations (xs:type of schema files) and their DbType/CLR type.</summary>
	internal static class TypeNames
	{
		internal static DbType ToDbType(string type)
		{
			// A null type is treated as "string", and an unknown name maps to DbType.String.
			switch ((type ?? "string").ToLower())
			{
				case "integer":
				case "int":
					return DbType.Int32;
				case "long":
					return DbType.Int64;
				case "double":
				case "float":
					return DbType.Double;
				case "decimal":
					return DbType.Decimal;
				case "boolean":
				case "bool":
					return DbType.Boolean;
				case "datetime":
				case "date":
					return DbType.DateTime;
				default:
					return DbType.String;
			}
		}

		internal static Type ToType(int dbType)
		{
			switch ((DbType)dbType)
			{
				case DbType.Int32: return typeof(int);
				case DbType.Int64: return typeof(long);
				case DbType.Double: return typeof(double);
				case DbType.Decimal: return typeof(decimal);
				case DbType.Boolean: return typeof(bool);
				case DbType.DateTime: return typeof(DateTime);
				default: return typeof(string);
			}
		}

		/// <summary>Text from the JSON as the column's CLR type (DBNull for null).</summary>
		internal static object Convert(string value, int dbType)
		{
			// Text that does not fit the type is returned as the string instead of throwing. For
			// Int32, "abc" and "3000000000" both come back as text.
			if (value == null)
				return DBNull.Value;
			Type type = ToType(dbType);
			try
			{
				if (type == typeof(string))
					return value;
				if (type == typeof(DateTime))
					return DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
				// bool.Parse accepts only "true" or "false" (any case), so "1" comes back as the
				// string "1".
				if (type == typeof(bool))
					return bool.Parse(value);
				return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return value;
			}
			catch (OverflowException)
			{
				return value;
			}
		}
	}

	/// <summary>Functions registered with the provider.</summary>
	internal class FunctionResolver : IFunctionResolver
	{
		private readonly Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);

		public bool IsServerSideFunction(string tableName, SqlFormulaColumn column)
		{
			IFunction function = ResolveFunction(column);
			return function != null && function.IsServerSideFunction();
		}

		public IFunction ResolveFunction(SqlFormulaColumn column) { return GetRegisteredFunction(column.GetColumnName(), 0); }

		public IFunction GetRegisteredFunction(string name, int mode)
		{
			IFunction function;
			// A function registered on this connection comes before one registered for every
			// connection.
			if (functions.TryGetValue(name, out function))
				return function;
			return FunctionRegistry.Find(name);
		}

		public void Register(IFunction function) { functions[function.GetName()] = function; }
	}

	/// <summary>Functions registered for every connection (JSONConnection.RegisterFunction).</summary>
	internal static class FunctionRegistry
	{
		private static readonly Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);

		public static void g(IFunction function)
		{
			lock (functions)
				functions[function.GetName()] = function;
		}

		internal static IFunction Find(string name)
		{
			IFunction function;
			lock (functions)
				return functions.TryGetValue(name, out function) ? function : null;
		}
	}

	/// <summary>"name=value;name=value" configuration text.</summary>
	internal class ConfigSettings
	{
		internal readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();

		public ConfigSettings(string text)
		{
			DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
			// Null text gives no values.
			parsed.ConnectionString = text ?? "";
			foreach (string key in parsed.Keys)
				Values.Add(new KeyValuePair<string, string>(key, Convert.ToString(parsed[key])));
		}
	}

	/// <summary>The names of the GetSchema collections.</summary>
	internal static class SchemaCollections
	{
		public static string f = "MetaDataCollections";
	}

	/// <summary>The language of the provider's messages (English only).</summary>
	internal static class Localizer
	{
		internal static string Language = "en";

		public static void t(string language) { Language = language; }
	}

	internal static class LocalizedMessages
	{
		public static string M(string message, object[] arguments) { return string.Format(message, arguments); }
	}

	/// <summary>An error of the provider, as ADO.NET callers catch it.</summary>
	public class ProviderException : DbException
	{
		public ProviderException(string message) : base(message)
		{
		}

		public ProviderException(string message, Exception inner) : base(message, inner)
		{
		}
	}

	internal static class ErrorFactory
	{
		/// <summary>Any exception as a ProviderException (kept as is when it is one).</summary>
		public static Exception c(Exception e)
		{
			// A DbException passes through unchanged. A TargetInvocationException is unwrapped
			// repeatedly down to its cause.
			if (e is DbException)
				return e;
			if (e is System.Reflection.TargetInvocationException && e.InnerException != null)
				return c(e.InnerException);
			return new ProviderException(e.Message, e);
		}

		/// <summary>The error of a code: 200 already open, 201 not open.</summary>
		public static Exception k(int code)
		{
			switch (code)
			{
				case 200:
					return new ProviderException("The connection is already open.");
				case 201:
					return new ProviderException("The connection is not open.");
				// Any other code gives a generic message, for example "Error 42.".
				default:
					return new ProviderException("Error " + code + ".");
			}
		}
	}

	/// <summary>Base of the provider's property editors (About box).</summary>
	public class TypeEditorBase : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.None;
		}

		protected object H(int which, ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return value;
		}
	}
}
