/*
 * Opens a database connection through a provider chosen from the connection properties, then reads
 * the driver's capability table to fill in DDL, DML and transaction settings on the DbOption.
 * Connect must run before the metadata calls, which read through the stored connection in aky.
 * GetCatalogs and GetSchemas query system tables, while GetColumns uses the ADO.NET Columns schema
 * collection, and BuildColumnInfo turns each of its rows into a ColumnInfo. SynchronizeTable hands
 * table writes to one TableSchemaSynchronizer, created on first use. That synchronizer reads
 * DDLCapabilities back through GetDbOption to decide whether it may create, drop or alter the
 * table.
 */
using System;
using System.Runtime.CompilerServices;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen
{
	internal class EvdeFenConnection : BaseProvider, ISynchronizer
	{
		private TableSchemaSynchronizer tableSynchronizer;

		public override void Connect()
		{
			// A connection already stored in aky makes Connect return at once, so repeated calls
			// keep the first connection.
			bool flag = base.aky != null;
			if (!flag)
			{
				bool flag2 = base.akr == null;
				if (flag2)
				{
					throw base.i("IDataConnection must be set.");
				}
				// When StringUtil.fx is true for providername, cacheprovider is used instead;
				// connectionstring falls back to cacheconnection in the same way.
				string providerName = base.akr.GetConnectionProperty("providername");
				bool flag3 = StringUtil.fx(providerName);
				if (flag3)
				{
					providerName = base.akr.GetConnectionProperty("cacheprovider");
				}
				string connectionString = base.akr.GetConnectionProperty("connectionstring");
				bool flag4 = StringUtil.fx(connectionString);
				if (flag4)
				{
					connectionString = base.akr.GetConnectionProperty("cacheconnection");
				}
				base.akx = DataProvider2.Create(providerName);
				var connection = base.akx.OpenConnection(connectionString);
				// If Open throws, the connection is disposed and the exception is rethrown, so aky
				// stays null and a later Connect starts over.
				try
				{
					connection.Open();
				}
				catch
				{
					((object)connection as IDisposable)?.Dispose();
					throw;
				}
				// aky is assigned only after Open has succeeded.
				base.aky = connection;
				base.K();
				base.akt = true;
				base.akw = base.ns();
				// ApplyCapabilities runs a query through ExecuteQuery, so it is placed after the
				// open connection has been stored.
				base.akq = this.ApplyCapabilities(base.GetDbOption());
				base.k = this.EnableExecutionOption(base.nH());
			}
		}

		public override string[] GetCatalogs()
		{
			base.o();
			string[] array = this.T(base.S("SELECT TABLE_CATALOG FROM sys_catalogs", null));
			return array;
		}

		public override SchemaInfo[] GetSchemas(string text)
		{
			base.o();
			// The columns are aliased to TABLE_SCHEMA and TABLE_CATALOG before the rows and the
			// catalog filter are passed to y.
			SchemaInfo[] array = this.y(base.S("SELECT TABLE_SCHEM as TABLE_SCHEMA, TABLE_CAT as TABLE_CATALOG FROM sys_schemas", null), text);
			return array;
		}

		public override ColumnInfo[] GetColumns(string text, string text2, string text3)
		{
			base.o();
			base.J(StringUtil.lZ("Invoking getColumns({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), BaseProvider.akp);
			// The Columns restrictions are passed in catalog, schema, table order.
			SchemaReader schemaReader = new SchemaReader(base.aky.GetSchema("Columns", new string[]
			{
				text,
				text2,
				text3
			}));
			ColumnInfo[] array = this.B(schemaReader, new ElementList<string>(), text, text2, text3);
			return array;
		}

		/// <summary>
		/// Defaults to EvdeFenDriver unless a providername property is set.
		/// </summary>
		protected internal override string GetProviderName()
		{
			// Unlike Connect, this method has no fallback to cacheprovider.
			string result = "EvdeFenDriver";
			bool flag = base.akr != null;
			if (flag)
			{
				string providerName = base.akr.GetConnectionProperty("providername");
				bool flag2 = StringUtil.fx(providerName);
				if (!flag2)
				{
					result = providerName;
				}
			}
			return result;
		}

		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			string connectionString = null;
			return connectionString;
		}

		protected internal override DataProvider2 CreateConnectionFactory(string text, string text2, KeyValueMap<string, string> properties)
		{
			DataProvider2 provider = null;
			return provider;
		}

		/// <summary>
		/// Catalog, schema and table names are read from the row, and the values passed in are
		/// handed to e alongside each name.
		/// </summary>
		protected internal override ColumnInfo BuildColumnInfo(SchemaReader schemaReader, ElementList<string> names, string text, string text2, string text3)
		{
			string catalog = schemaReader.e("table_catalog", text);
			string schema = schemaReader.e("table_schema", text2);
			string text4 = schemaReader.e("table_name", text3);
			string text5 = schemaReader.B("column_name");
			int num = nZ(schemaReader.B("data_type"));
			// The column counts as an identity column only when the is_identity value is above
			// zero.
			bool flag = schemaReader.J("is_identity", 0) > 0;
			// The size nests three J lookups: datetime_precision, then numeric_precision, then
			// character_maximum_length, with 2000 as the innermost argument.
			int num2 = schemaReader.J("datetime_precision", schemaReader.J("numeric_precision", schemaReader.J("character_maximum_length", 2000)));
			string text6 = Dn(-99, schemaReader.B("data_type"));
			ConnectionProperties connectionProperties = new ConnectionProperties();
			connectionProperties.J("isSearchable", text6);
			// Type code 3 forces the size to 1, whatever size the schema reported.
			bool flag2 = num == 3;
			if (flag2)
			{
				num2 = 1;
			}
			// The qualified name takes the form [catalog].[schema].[table].[column], for example
			// [db].[dbo].[Orders].[Id].
			ColumnInfo result = new ColumnInfo(schemaReader.F("ordinal_position"), StringUtil.lZ("[{0}].[{1}].[{2}].[{3}]", new string[]
			{
				catalog,
				schema,
				text4,
				text5
			}), catalog, schema, text4, null, text5, null, num, num2, TypeMapper.o(num, num2), schemaReader.F("numeric_scale"), BaseProvider.g(num), false, true, false, StringUtil.lk(schemaReader.B("is_nullable"), false), schemaReader.S("IS_READONLY"), schemaReader.S("IS_KEY"), flag, null, null, connectionProperties);
			return result;
		}

		protected internal override SchemaOptions GetConnectionFactoryOptions()
		{
			SchemaOptions options = null;
			return options;
		}

		protected internal override object ConvertParameterValue(object value, int num, int num2)
		{
			// A WrappedValue is replaced by the result of u().AB(), and any other value, including
			// null, is returned unchanged.
			bool flag = value is WrappedValue;
			if (flag)
			{
				value = ((WrappedValue)value).u().AB();
			}
			return value;
		}

		public override SyncResult SynchronizeTable(IResultSet resultSet, SqlTable text, QueryOptions text2)
		{
			bool flag = this.tableSynchronizer == null;
			if (flag)
			{
				// The synchronizer is built once, and later calls on this connection reuse it.
				this.tableSynchronizer = new TableSchemaSynchronizer(this, base.akr.GetLogger());
			}
			QueryOptions queryOptions = text2.e();
			// The D setting from the caller is kept only when the driver reports transaction
			// support; otherwise it is set to 0 on the options passed on.
			bool flag2 = base.GetDbOption().SupportTransaction;
			if (flag2)
			{
				queryOptions.D = text2.D;
			}
			else
			{
				queryOptions.D = 0;
			}
			return this.tableSynchronizer.SynchronizeTable(resultSet, text, queryOptions);
		}

		/// <summary>
		/// Each setting is looked up by its lower-case capability name, and a fixed value is used
		/// when that row is absent.
		/// </summary>
		private DbOption ApplyCapabilities(DbOption dbOption)
		{
			KeyValueMap<string, CapabilityEntry> capabilities = this.ReadCapabilities();
			bool flag = capabilities.Contains("ddl_capabilities");
			if (flag)
			{
				dbOption.DDLCapabilities = this.GetCapabilityValue(capabilities, "ddl_capabilities", "");
			}
			else
			{
				dbOption.DDLCapabilities = "";
			}
			bool flag2 = capabilities.Contains("dml_capabilities");
			if (flag2)
			{
				dbOption.DMLCapabilities = this.GetCapabilityValue(capabilities, "dml_capabilities", null);
			}
			else
			{
				dbOption.DMLCapabilities = null;
			}
			bool flag3 = capabilities.Contains("support_transaction");
			if (flag3)
			{
				// The result is true only when StringUtil.lu matches the value against "YES"; any
				// other value, or a missing row, gives false.
				string text = this.GetCapabilityValue(capabilities, "support_transaction", "NO");
				bool flag4 = StringUtil.lu(text, "YES");
				if (flag4)
				{
					dbOption.SupportTransaction = true;
				}
				else
				{
					dbOption.SupportTransaction = false;
				}
			}
			else
			{
				dbOption.SupportTransaction = false;
			}
			return dbOption;
		}

		private ExecutionOptions EnableExecutionOption(ExecutionOptions executionOptions)
		{
			executionOptions.Q = true;
			ExecutionOptions result = executionOptions;
			return result;
		}

		/// <summary>
		/// Names are stored under lower-case keys, so lookups ignore the casing the driver used,
		/// and CapabilityEntry keeps the name as it was read.
		/// </summary>
		private KeyValueMap<string, CapabilityEntry> ReadCapabilities()
		{
			KeyValueMap<string, CapabilityEntry> capabilities = new KeyValueMap<string, CapabilityEntry>();
			SQLQuery query = new SQLQuery(SqlParser.Parse("SELECT * FROM SYS_SQLINFO"), 1);
			IResultSet iresultSet = null;
			try
			{
				iresultSet = this.ExecuteQuery(query, new QueryParameterCollection(), 0);
				MetadataReader metadataReader = new MetadataReader(iresultSet.GetMetadata());
				int num = metadataReader.o("NAME", null);
				int num2 = metadataReader.o("VALUE", null);
				// Rows are read only when both the NAME and VALUE columns were found. Without
				// either one, an empty map is returned.
				bool flag = num > -1 && num2 > -1;
				if (flag)
				{
					while (iresultSet.Next())
					{
						string text = (string)iresultSet.GetValue(num, 16);
						string text2 = (string)iresultSet.GetValue(num2, 16);
						bool flag2 = StringUtil.fx(text);
						if (!flag2)
						{
							capabilities.o(text.ToLower(), new CapabilityEntry(text, text2));
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.d(BaseProvider.ako, "Unable to get the capabilities from the evdefen driver. Error: {0}", new string[]
				{
					ex.Message
				});
			}
			finally
			{
				// Errors from closing the result set are ignored.
				try
				{
					bool flag4 = iresultSet != null;
					if (flag4)
					{
						iresultSet.Close();
					}
				}
				catch (Exception)
				{
				}
			}
			return capabilities;
		}

		/// <summary>
		/// The key is lower-cased to match ReadCapabilities. When the key is not present, text2 is
		/// returned.
		/// </summary>
		private string GetCapabilityValue(KeyValueMap<string, CapabilityEntry> capabilities, string text, string text2)
		{
			string key = text.ToLower();
			bool flag = capabilities.ContainsKey(key);
			string result;
			if (flag)
			{
				CapabilityEntry entry = capabilities.d(key);
				result = entry.Value;
			}
			else
			{
				result = text2;
			}
			return result;
		}
	}
}
