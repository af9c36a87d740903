using System;
using System.Runtime.CompilerServices;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;

namespace App.DataProvider.EvdeFen
{
	/// <summary>
	/// Cache provider backed by a SQLite file through Community.CsharpSqlite. It exposes the single
	/// catalog EvdeFen, with the provider name as its only schema.
	/// </summary>
	internal class SqliteConnection : BaseProvider
	{
		/// <summary>
		/// The option object is built on the first call and cached in akq. It allows only one
		/// connection and leaves the DDL and DML capabilities null.
		/// </summary>
		public override DbOption GetDbOption()
		{
			bool flag = base.akq == null;
			if (flag)
			{
				base.akq = new DbOption(new DbOptionBuilder());
				base.akq.AllowMultipleConnections = false;
				base.akq.DDLCapabilities = null;
				base.akq.DMLCapabilities = null;
			}
			return base.akq;
		}

		public override void Connect()
		{
			base.Connect();
			// Turning off the rollback journal and synchronous writes trades durability for speed
			// on this cache file.
			base.ExecuteQuery(new SQLQuery(new SqlParser("PRAGMA journal_mode = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			base.ExecuteQuery(new SQLQuery(new SqlParser("PRAGMA synchronous = OFF;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			// In SQLite, auto_vacuum mode 1 means full vacuuming. It takes effect only on a new
			// database, before any tables are created, or after a VACUUM.
			base.ExecuteQuery(new SQLQuery(new SqlParser("PRAGMA auto_vacuum = 1;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
			base.ExecuteQuery(new SQLQuery(new SqlParser("PRAGMA count_changes = 0;", null, StatementType.UNKNOWN), 1), new QueryParameterCollection(), 0);
		}

		public override string[] GetCatalogs()
		{
			base.o();
			base.J("Invoking getCatalogs()", BaseProvider.akp);
			base.J("Single Catalog:EvdeFen", BaseProvider.akp);
			return new string[]
			{
				"EvdeFen"
			};
		}

		public override SchemaInfo[] GetSchemas(string text)
		{
			base.o();
			base.J(StringUtil.lZ("Invoking getSchemas({0})", new string[]
			{
				text
			}), BaseProvider.akp);
			// A null catalog, or one matching EvdeFen through StringUtil.lu, yields the single
			// schema; any other catalog yields none.
			bool flag = text != null && !StringUtil.lu(text, "EvdeFen");
			SchemaInfo[] result;
			if (flag)
			{
				result = new SchemaInfo[0];
			}
			else
			{
				base.J(StringUtil.lZ("Single Schema. Catalog:{0}, Schema:{1}", new string[]
				{
					"EvdeFen",
					this.GetProviderName()
				}), BaseProvider.akp);
				result = new SchemaInfo[]
				{
					new SchemaInfo("EvdeFen", this.GetProviderName(), null)
				};
			}
			return result;
		}

		protected internal override TableInfo[] GetTables(string text, string text2, bool text3)
		{
			base.o();
			base.J(StringUtil.lZ("Invoking getTables({0}, {1})", new string[]
			{
				text,
				text2
			}), BaseProvider.akp);
			// A true text3 reads the Tables collection and a false one reads Views. The
			// restriction array holds a single null.
			SchemaReader schemaReader = new SchemaReader(base.aky.GetSchema(text3 ? "Tables" : "Views", new string[]
			{
				null
			}));
			return this.x(schemaReader, text, text2, text3);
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
			// Only the table name is passed as a restriction, so text and text2 do not narrow the
			// lookup. They are used only to label the result.
			SchemaReader schemaReader = new SchemaReader(base.aky.GetSchema("Columns", new string[]
			{
				text3
			}));
			return this.ReadColumns(schemaReader, new ElementList<string>(), text, text2, text3);
		}

		public override SpParameterInfo[] GetProcedureParameters(string text, string text2, string text3)
		{
			base.o();
			base.J(StringUtil.lZ("Invoking getProcedureParameters({0}, {1}, {2})", new string[]
			{
				text,
				text2,
				text3
			}), BaseProvider.akp);
			// No procedures are reported, so this method and GetProcedures both return empty
			// arrays.
			return new SpParameterInfo[]
			{
			};
		}

		public override SpInfo[] GetProcedures(string text, string text2, string text3)
		{
			base.o();
			base.J(StringUtil.lZ("Invoking getProcedures({0}, {1})", new string[]
			{
				text,
				text2
			}), BaseProvider.akp);
			return new SpInfo[]
			{
			};
		}

		protected internal override string GetProviderName()
		{
			return "SQLite";
		}

		protected internal override DataProvider2 CreateConnectionFactory(string text, string text2, KeyValueMap<string, string> properties)
		{
			DataProvider2 provider = DataProvider2.Create("Community.CsharpSqlite.SQLiteClient.SqliteConnection");
			return provider;
		}

		protected internal override SchemaOptions GetConnectionFactoryOptions()
		{
			return new SchemaOptions(false, false);
		}

		/// <summary>
		/// These fixed names match what GetCatalogs and GetSchemas report, whatever the reader
		/// holds.
		/// </summary>
		protected internal override string GetCatalogName(SchemaReader schemaReader)
		{
			return "EvdeFen";
		}

		protected internal override string GetSchemaName(SchemaReader schemaReader)
		{
			return this.GetProviderName();
		}

		protected internal override string BuildConnectionString(KeyValueMap<string, string> properties)
		{
			// datasource is used only when database is absent (null). An empty database value is
			// not replaced and fails the check below.
			string database = properties.d("database");
			bool flag = database == null;
			if (flag)
			{
				database = properties.d("datasource");
			}
			bool flag2 = database != null && database.Length > 0;
			if (!flag2)
			{
				throw new ExcelException("SQLite", "You must provide a value for the database to connect to.");
			}
			DatabaseFile databaseFile = new DatabaseFile(database);
			// When Q() is false for the file, the not-found error is thrown before any connection
			// string is built.
			bool flag3 = databaseFile.Q();
			if (!flag3)
			{
				throw new ExcelException("SQLite", "The specified database could not be found: " + database + ".");
			}
			SqlTextBuilder builder = new SqlTextBuilder();
			// For example, a database of cache.db gives "Data Source=cache.db".
			builder.AV("Data Source=").AV(database);
			return builder.ToString();
		}

		protected internal override ISynchronizer CreateSynchronizer()
		{
			// A new synchronizer is created on each call, with B(false) applied before it is
			// returned.
			SqliteSynchronizer synchronizer = new SqliteSynchronizer(this, base.akr.GetLogger());
			synchronizer.B(false);
			return synchronizer;
		}

		public override DbCommand BuildInsertCommand(SqlTable text, ColumnInfo[] columns, out DataTable dataTable)
		{
			RebuildOptions akw = base.akw;
			SqlTextBuilder columnNames = new SqlTextBuilder();
			SqlTextBuilder parameterNames = new SqlTextBuilder();
			for (int i = 0; i < columns.Length; i++)
			{
				ColumnInfo columnInfo = columns[i];
				// A comma is added before every column after the first, in both lists at once, so
				// the lists stay aligned.
				bool flag = columnNames.y() > 0;
				if (flag)
				{
					columnNames.AV(",");
					parameterNames.AV(",");
				}
				columnNames.AV(akw.QuoteIdentifierWithDot(columnInfo.GetColumnAlias()));
				parameterNames.AV(new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(akw));
			}
			string text2 = base.sn(text);
			string commandText = string.Concat(new string[]
			{
				"REPLACE INTO ",
				text2,
				" (",
				columnNames.ToString(),
				") VALUES (",
				parameterNames.ToString(),
				")"
			});
			RebuildOptions rebuildOptions = base.ns();
			DbCommand dbCommand = this.B().CreateCommand();
			dbCommand.CommandText = commandText;
			dbCommand.UpdatedRowSource = UpdateRowSource.None;
			dataTable = new DataTable();
			// Each parameter's SourceColumn and the matching DataTable column both use the column
			// alias, so adapter updates bind row values to @pN by that name.
			for (int j = 0; j < columns.Length; j++)
			{
				ColumnInfo columnInfo = columns[j];
				DbParameter dbParameter = dbCommand.CreateParameter();
				dbParameter.SourceColumn = columnInfo.GetColumnAlias();
				dbParameter.ParameterName = new SqlValueExpression("@p" + (j + 1)).GetValueAsNamedParameter(rebuildOptions);
				dbCommand.Parameters.Add(dbParameter);
				dataTable.Columns.Add(new DataColumn(columnInfo.GetColumnAlias(), typeof(object)));
			}
			return dbCommand;
		}

		public override void AddRow(DataTable dt, ColumnInfo[] columns, object[] text)
		{
			// Values are added by position, so they must follow the order of the columns used to
			// build dt in BuildInsertCommand.
			dt.Rows.Add(text);
		}

		/// <summary>
		/// Every column is reported with type code 16 and size 4000, whatever its declared type.
		/// The cid value gives the ordinal, the negated notnull gives nullability, and pk marks key
		/// columns. A null reader gives an empty array.
		/// </summary>
		protected internal ColumnInfo[] ReadColumns(SchemaReader schemaReader, ElementList<string> names, string text, string text2, string text3)
		{
			ElementList<ColumnInfo> columnInfos = new ElementList<ColumnInfo>();
			bool flag = schemaReader != null;
			if (flag)
			{
				while (schemaReader.u())
				{
					string text4 = this.GetCatalogName(schemaReader);
					string text5 = this.GetSchemaName(schemaReader);
					string text6 = schemaReader.B("name");
					int num = 16;
					int num2 = 4000;
					ColumnInfo columnInfo = new ColumnInfo(schemaReader.F("cid"), StringUtil.lZ("[{0}].[{1}].[{2}].[{3}]", new string[]
					{
						text4,
						text5,
						text3,
						text6
					}), text4, text5, text3, null, text6, null, num, num2, 0, 0, BaseProvider.g(num), false, true, false, !schemaReader.S("notnull"), false, schemaReader.S("pk"), false, null, null, null);
					bool flag2 = columnInfo != null;
					if (flag2)
					{
						base.J(StringUtil.lZ("GetColumnInfosFromResultSet Name:{0}, Type:{1}, TypeCode:{2}", new string[]
						{
							columnInfo.GetColumnName(),
							columnInfo.GetDataTypeName(),
							columnInfo.GetDataType() + ""
						}), BaseProvider.akp);
						columnInfos.Add(columnInfo);
					}
				}
				schemaReader.K();
			}
			base.J("Success getColumns. columnCount:" + columnInfos.d(), BaseProvider.akp);
			return columnInfos.u(typeof(ColumnInfo));
		}

		protected internal override DbType MapDbType(DbType dbType)
		{
			// SQLite has no separate boolean storage class, so Boolean parameters are typed as
			// Int32.
			return (dbType == DbType.Boolean) ? DbType.Int32 : dbType;
		}

		/// <summary>
		/// Nulls pass through, a WrappedValue goes through BaseProvider.z with aks, type code 17
		/// becomes its string form, and a bool under type code 3 becomes 1 or 0. For example, true
		/// with code 3 gives 1.
		/// </summary>
		protected internal override object ConvertParameterValue(object value, int num, int num2)
		{
			object result;
			bool flag = value == null;
			if (flag)
			{
				result = null;
			}
			else
			{
				bool flag2 = value is WrappedValue;
				if (flag2)
				{
					result = BaseProvider.z((WrappedValue)value, base.aks);
				}
				else
				{
					bool flag3 = num == 17;
					if (flag3)
					{
						result = value.ToString();
					}
					else
					{
						bool flag4 = num == 3 && value is bool;
						if (flag4)
						{
							result = (((bool)value) ? 1 : 0);
						}
						else
						{
							result = value;
						}
					}
				}
			}
			return result;
		}

		protected internal override object ReadValue(IDataReader reader, int num, int num2)
		{
			object result;
			// Only non-null values of type code 6 go through BaseProvider.T; nulls and all other
			// types use the base reader.
			bool flag = num2 == 6 && !reader.IsDBNull(num);
			if (flag)
			{
				result = BaseProvider.T(reader, num, base.aks);
			}
			else
			{
				result = base.ReadValue(reader, num, num2);
			}
			return result;
		}

		protected internal override string BuildMaxIdentityQuery(string text, string text2, string text3, string text4)
		{
			// The column name serves as both the aggregate and its alias. For example, id and
			// table t give SELECT MAX(id) AS id FROM t.
			return StringUtil.lZ("SELECT MAX({0}) AS {1} FROM {2}", new string[]
			{
				text,
				text,
				text4
			});
		}

		protected internal override string PrefixIdentifier(string identifier)
		{
			// The prefix is computed once from akx and then reused. Only the first character of
			// the provider's prefix is kept, so a prefix of "@x" makes "id" into "@id".
			bool flag = this.parameterPrefix == null;
			if (flag)
			{
				string text = base.akx.GetParameterPrefix();
				bool flag2 = StringUtil.fx(text);
				if (!flag2)
				{
					this.parameterPrefix = text.Substring(0, 1);
				}
				else
				{
					this.parameterPrefix = "";
				}
			}
			return this.parameterPrefix + identifier;
		}

		protected internal override ColumnInfo BuildColumnInfoFromSchema(IDataReader text, DataTable dt, int id, SqlTable text2)
		{
			DataRow dataRow = dt.Rows[id];
			Type type = (Type)dataRow["DataType"];
			string text3 = dataRow["BaseCatalogName"] as string;
			string text4 = dataRow["BaseSchemaName"] as string;
			string text5 = null;
			bool flag = text2 == null;
			if (flag)
			{
				// A table passed in as text2 overrides the table name from the schema row.
				text5 = (dataRow["TableName"] as string);
			}
			else
			{
				text5 = text2.GetName();
			}
			string text6 = dataRow["ColumnName"] as string;
			bool flag2 = false;
			// Optional schema-table columns are read only when present; otherwise fixed defaults
			// apply, such as ordinal = id, or nullable = not a key.
			bool flag3 = dt.Columns.IndexOf("IsKey") > -1;
			if (flag3)
			{
				flag2 = BaseProvider.i(dataRow["IsKey"], false);
			}
			int num = nZ(type);
			string text7 = TypeNameResolver.o(num);
			// When the reader exposes declared type names, the type code comes from that name,
			// with any size part removed, so "VARCHAR(50)" is looked up as "VARCHAR". This
			// replaces the code derived from the .NET type.
			bool flag4 = text is TypeNameReader;
			if (flag4)
			{
				TypeNameReader typeNameReader = (TypeNameReader)text;
				string dataTypeName = typeNameReader.GetDataTypeName(id);
				bool flag5 = dataTypeName.IndexOf("(") >= 0;
				if (flag5)
				{
					dataTypeName = dataTypeName.Substring(0, dataTypeName.IndexOf("("));
				}
				num = BaseProvider.Q(dataTypeName);
				text7 = TypeNameResolver.o(num);
			}
			int num2 = (dt.Columns.IndexOf("Ordinal") > -1) ? BaseProvider.W(dataRow["Ordinal"], id) : id;
			ColumnInfo result = new ColumnInfo(num2, StringUtil.lZ("[{0}].[{1}].[{2}].[{3}]", new string[]
			{
				text3,
				text4,
				text5,
				text6
			}), text3, text4, text5, text5, text6, text6, num, (dt.Columns.IndexOf("ColumnSize") > -1) ? BaseProvider.W(dataRow["ColumnSize"], 0) : 0, (dt.Columns.IndexOf("NumericPrecision") > -1) ? BaseProvider.W(dataRow["NumericPrecision"], 0) : 0, (dt.Columns.IndexOf("NumericScale") > -1) ? BaseProvider.W(dataRow["NumericScale"], 0) : 0, text7, false, false, false, (dt.Columns.IndexOf("IsNullable") > -1) ? BaseProvider.i(dataRow["IsNullable"], !flag2) : (!flag2), (dt.Columns.IndexOf("IsReadOnly") > -1) ? BaseProvider.i(dataRow["IsReadOnly"], false) : false, flag2, (dt.Columns.IndexOf("IsAutoIncrement") > -1) ? BaseProvider.i(dataRow["IsAutoIncrement"], false) : false, null, null, null);
			return result;
		}

		public static bool IsSqliteProvider(string providerName)
		{
			// The result is false when StringUtil.fx is true for the name; otherwise StringUtil.lR
			// is checked against "sqlite" and against the full client type name.
			return !StringUtil.fx(providerName) && (StringUtil.lR(providerName, "sqlite") || StringUtil.lR(providerName, "Community.CsharpSqlite.SQLiteClient.SqliteConnection"));
		}

		/// <summary>
		/// null means PrefixIdentifier has not yet computed the prefix.
		/// </summary>
		private string parameterPrefix = null;
	}
}
