using System;
using System.Collections.Generic;
using System.Data.Common;
using EvdeFen.Sql;

namespace EvdeFen.SugarCRM
{
	// A SugarCRM connection: its properties (Url, User, Password, ClientId, ClientSecret,
	// OAuthSettingsLocation, AuthToken, Timeout, Logfile, Locale) and the registry's operations run
	// through it. Tables are the modules (LISTTABLES), columns their fields (LISTCOLUMNS).
	internal class Connection : IDataConnection
	{
		private HashMap<string, string> _properties = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// DbConnectionStringBuilder throws ArgumentException on a malformed string. Every value is
		/// kept as text.
		/// </summary>
		public Connection(string connectionString)
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = connectionString;
			foreach (string key in builder.Keys)
			{
				_properties.put(key, Convert.ToString(builder[key]));
			}
		}

		/// <summary>
		/// This is the live map. SetConnectionProperty changes reach every later operation, since
		/// each operation copies the properties when it sets up its service.
		/// </summary>
		public HashMap<string, string> GetConnectionProperties()
		{
			return _properties;
		}

		public string GetConnectionProperty(string name)
		{
			return _properties.get(name);
		}

		public void SetConnectionProperty(string name, string value)
		{
			_properties.put(name, value);
		}

		public string GetCatalogName()
		{
			return "";
		}

		public string GetSchemaName()
		{
			return "";
		}

		// Runs the registry's operation with the values given, on this connection.
		public WSOperationData ExecuteOperation(string operation, HashMap<string, string> values)
		{
			// The handler type must implement SugarcrmInterface and have a public parameterless
			// constructor. A new instance is made per call, so no handler state carries over
			// between calls.
			Type handlerType = SugarcrmDataAccessHelper.OpHandlerProcessorMap.get(operation);
			if (handlerType == null)
			{
				throw new SugarcrmException("SugarCRMError", "Unknown operation [" + operation + "].");
			}
			WSOperationData opData = new WSOperationData(operation);
			// Handlers read the connection back from here in _setUpService; without it they throw.
			opData.putInteractionValue("connection", this);
			if (values != null)
			{
				foreach (var value in values)
				{
					opData.putOperationValue(value.Key, value.Value);
				}
			}
			((SugarcrmInterface)Activator.CreateInstance(handlerType)).handle(opData);
			// Returned so the caller can read the rows the handler added.
			return opData;
		}

		// The modules, each with its field list (JSON) as the extra info "fields".
		public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
		{
			List<TableInfo> tables = new List<TableInfo>();
			// The full list is fetched on every call and filtered here, with names compared
			// ignoring case.
			foreach (var row in ExecuteOperation("MELMETRO.SUGARCRMADOOPS.LISTTABLES", null).getResults())
			{
				string name = row.get("TableName");
				if (string.IsNullOrEmpty(tableName) || string.Equals(name, tableName, StringComparison.OrdinalIgnoreCase))
				{
					HashMap<string, string> extra = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);
					extra.put("fields", row.get("Fields"));
					// The name comes from the reply, so a caller asking for "accounts" gets the
					// module's own spelling.
					tables.Add(new TableInfo(catalogName, schemaName, name, "TABLE", null, null, false, extra));
				}
			}
			return tables.ToArray();
		}

		public TableInfo[] GetViews(string catalogName, string schemaName, string tableName)
		{
			return new TableInfo[0];
		}

		// The module's fields; a relate field carries the extra info "other:relatedId".
		public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
		{
			HashMap<string, string> values = new HashMap<string, string>();
			values.put("tableName", tableName);
			List<ColumnInfo> columns = new List<ColumnInfo>();
			// Missing or non-numeric values fall back to: data type 16, size 255, precision and
			// scale 0, nullable, not read-only, not a key. Ordinals follow the reply's order,
			// starting from 0.
			foreach (var row in ExecuteOperation("MELMETRO.SUGARCRMADOOPS.LISTCOLUMNS", values).getResults())
			{
				HashMap<string, string> extra = new HashMap<string, string>(StringComparer.OrdinalIgnoreCase);
				extra.put("other:relatedId", row.get("other:relatedId"));
				string name = row.get("columnname");
				columns.Add(new ColumnInfo(columns.Count, name, catalogName, schemaName, tableName, name,
					CoreUtils.ConvertObjectToInt(row.get("datatype"), 16), CoreUtils.ConvertObjectToInt(row.get("ColumnSize"), 255),
					CoreUtils.ConvertObjectToInt(row.get("NumericPrecision"), 0), CoreUtils.ConvertObjectToInt(row.get("NumericScale"), 0), null,
					false, false, false, CoreUtils.ConvertObjectToBool(row.get("IsNullable"), true), CoreUtils.ConvertObjectToBool(row.get("IsReadOnly"), false),
					CoreUtils.ConvertObjectToBool(row.get("IsKey"), false), false, row.get("Description"), null, extra));
			}
			return columns.ToArray();
		}

		public SpInfo[] GetProcedures(string catalogName, string schemaName, string procedureName)
		{
			return new SpInfo[0];
		}

		public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string procedureName)
		{
			return new SpParameterInfo[0];
		}

		public void RegisterFunction(IFunction function)
		{
			FunctionRegistry.Register(function);
		}

		public IFunction ResolveFunction(string name)
		{
			return FunctionRegistry.GetFunction(name);
		}

		public IFunctionResolver GetFunctionResolver()
		{
			return null;
		}

		public ILogger GetLogger()
		{
			return null;
		}
	}
}
