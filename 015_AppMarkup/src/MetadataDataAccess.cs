/*
 * Serves the built-in sys_* metadata tables of an Excel data connection as if they were ordinary
 * SQL tables. GetColumns picks a fixed column layout by table name; each layout is built once
 * under a shared lock, cached in a static list and extended by columns from the CustomizedSys*
 * options. ExecuteQuery accepts only SELECT statements. It resolves column aliases, reads catalog,
 * schema, table, column and flag filters from the WHERE clause, then dispatches on the table name
 * to a helper that asks the connection for items and turns each one into an IRow. Search patterns
 * pass from ExecuteQuery to those helpers through instance fields.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection.Emit;
using System.Linq;
using System.Linq.Expressions;
using System.Transactions;

using EvdeFen.Sql;

namespace App.Markup
{
	/// <summary>
	/// Answers queries against the sys_* metadata tables.
	/// </summary>
	internal class MetadataDataAccess : EvdeFen.Sql.ProxyIDataAccess, EvdeFen.Sql.IQueryEvaluation
	{
		#region private variables
		/// <summary>
		/// One lock object shared by every instance. Each Sys_*Column builder takes it, so each
		/// static column list below is created and filled only once, even when several instances
		/// ask for the same layout at the same time.
		/// </summary>
		private static object lockHolder = new object();
		/// <summary>
		/// Search values from the current query's WHERE clause. ExecuteQuery sets them and the
		/// List* helpers read them. They keep any wildcards, so a helper can narrow a broad list
		/// that the connection returned. The helpers therefore depend on ExecuteQuery having set
		/// these fields for the same query.
		/// </summary>
		private string schema;
		private string tableName;
		private string columnName;
		/// <summary>
		/// Set only by the sys_procedures and sys_procedureparameters branches of ExecuteQuery.
		/// Those are also the only branches whose helpers read it.
		/// </summary>
		private string procedureName;
		private static string FK_TABLE_COLUMN_REFERENCE_TABLE_COLUMN_FORMAT = "FK_{0}_{1}_REF_{2}_{3}"; //$NON-NLS-1$
		/// <summary>
		/// Cached column layouts, one per sys_* table. They are static, so every instance shares
		/// them. Each starts null and is filled on first use by its Sys_*Column method while
		/// lockHolder is held. After that the same list is reused for the life of the process.
		/// </summary>
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_catalogsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_schemasColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_tablesviewsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_tablesColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_viewsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_informationColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_tablecolumnsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_identityColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_viewcolumnsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_indexesColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_proceduresColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_procedureparametersColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_keycolumnsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_connection_propsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_sqlinfoColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_querystatsColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_syncstatusColumns;
		private static ItemList<EvdeFen.Sql.ColumnInfo> sys_optionsColumns;
		/// <summary>
		/// Extra output columns parsed from the CustomizedSys* options, one list per kind of table.
		/// Each list is parsed at most once by its Ensure* method and then kept, so later changes
		/// to the option are not seen. Name is the output column and Value is the extra-info key
		/// read from the listed item.
		/// </summary>
		private static ItemList<CustomizedColumn> customizedSysTableColumns;
		private static ItemList<CustomizedColumn> customizedSysViewColumns;
		private static ItemList<CustomizedColumn> customizedSysTables;
		private static ItemList<CustomizedColumn> customizedSysViews;
		/// <summary>
		/// Union of the table and view extras. It is filled while the sys_tablesviews layout is
		/// built.
		/// </summary>
		private static ItemList<CustomizedColumn> customizedSysViewsOrTables;
		/// <summary>
		/// Set only when the supplied connection is an ExcelDataConnection. The query helpers call
		/// through it for metadata, options, capabilities and logging.
		/// </summary>
		private ExcelDataConnection connection;
		/// <summary>
		/// Optional type-name provider taken from the connection. When present, it is asked first
		/// for each column's DataTypeName in ListTableColumnsInfo.
		/// </summary>
		private EvdeFen.Sql.IDataTypeExtension dte;
		#endregion

		#region constructors

		/// <summary>
		/// The base class receives the connection with a null second argument. Only an
		/// ExcelDataConnection is kept here, together with its data type extension. Any other
		/// connection type leaves both fields null. The query helpers need connection to be set, so
		/// passing an ExcelDataConnection is a precondition for running queries.
		/// </summary>
		public MetadataDataAccess(EvdeFen.Sql.IDataConnection Connection)
			:
			base(Connection, null)
		{
			if (Connection is ExcelDataConnection)
			{
				this.connection = (ExcelDataConnection)Connection;
				this.dte = this.connection.GetDataTypeExtension();
			}
		}

		#endregion
		#region mutators

		/// <summary>
		/// Replaces the connection used by later queries, again only when it is an
		/// ExcelDataConnection; any other type is ignored and the previous connection stays. dte is
		/// not refreshed here and keeps the extension obtained in the constructor.
		/// </summary>
		public void SetConnection(EvdeFen.Sql.IDataConnection Connection)
		{
			if (Connection is ExcelDataConnection)
			{
				this.connection = (ExcelDataConnection)Connection;
			}
		}
		#endregion
		#region queryevaluation

		/// <summary>
		/// Given a <see cref="EvdeFen.Sql.SQLQuery"/>, tells the provider whether the provider can execute that query.
		/// </summary>
		/// <param name="query">The <see cref="EvdeFen.Sql.SQLQuery"/> to evaluate.</param>
		/// <returns>The evaluation result (never null).</returns>
		public EvdeFen.Sql.IQueryEvaluationResult CanExecute(EvdeFen.Sql.SQLQuery query)
		{
			// Each call creates a new MetadataQueryEvaluation around the query. Whether the query
			// can run is decided inside that object, not here, so this method never inspects the
			// query itself.
			EvdeFen.Sql.IQueryEvaluationResult result = new MetadataQueryEvaluation(query);
			return result;
		}

		public EvdeFen.Sql.IDataConnection GetConnection()
		{
			// Returns the stored ExcelDataConnection. It is null if neither the constructor nor
			// SetConnection received one.
			EvdeFen.Sql.IDataConnection result = connection;
			return result;
		}

        #endregion
        #region proxyidataaccess

        /// <summary>
        /// Returns the metadata for the columns of the specified table.
        /// </summary>
        /// <param name="catalogName">The table catalog name.</param>
        /// <param name="schemaName">The table schema name.</param>
        /// <param name="tableName">The table name.</param>
        /// <returns>An array indicating metadata information about the columns of the specified table.</returns>
        public override EvdeFen.Sql.ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
        {
            // The layout is chosen from tableName alone; catalogName and schemaName play no part.
            // Each branch gets a fresh ColumnSet built from a cached static list.
            // sys_connection_props and sys_connection_properties share one layout. A name matching
            // no branch reaches the else branch and throws.
            ColumnSet infos;
            if (TextHelper2.EqualsIgnoreCase("sys_catalogs", tableName))
            {
                infos = Sys_CatalogsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_schemas", tableName))
            {
                infos = Sys_SchemasColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_tables", tableName))
            {
                infos = Sys_TablesColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_views", tableName))
            {
                infos = Sys_ViewsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_tablesviews", tableName))
            {
                infos = Sys_TablesViewsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_tablecolumns", tableName))
            {
                infos = Sys_TableColumnsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_viewcolumns", tableName))
            {
                infos = Sys_ViewColumnsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_procedures", tableName))
            {
                infos = Sys_ProceduresColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_procedureparameters", tableName))
            {
                infos = Sys_ProcedureParametersColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_keycolumns", tableName))
            {
                infos = Sys_KeyColumnsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_connection_props", tableName) || TextHelper2.EqualsIgnoreCase("sys_connection_properties", tableName))
            {
                infos = Sys_ConnectionPropertiesColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_sqlinfo", tableName))
            {
                infos = Sys_SqlInfoColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_querystats", tableName))
            {
                infos = Sys_QueryStatsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_syncstatus", tableName))
            {
                infos = Sys_SyncStatusColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_identity", tableName))
            {
                infos = Sys_IdentityColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_indexes", tableName))
            {
                infos = Sys_IndexesColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_options", tableName))
            {
                infos = Sys_OptionsColumn();
            }
            else if (TextHelper2.EqualsIgnoreCase("sys_information", tableName))
            {
                infos = Sys_InformationColumn();
            }
            else
            {
                // An unknown table name ends here with an ExcelException naming the table. When
                // ExecuteQuery calls this method, that exception stops the query before any
                // connection call for data is made.
                throw new ExcelException("", LicenseExceptionFactory.Format("The table [{0}] does not exist.", tableName)); //$NON-NLS-1$ //$NON-NLS-2$
            }
            // The set is converted to the plain array form that the ProxyIDataAccess override
            // returns.
            EvdeFen.Sql.ColumnInfo[] result = infos.ToArray();
            return result;
        }

        /// <summary>
        /// Returns a <see cref="EvdeFen.Sql.ResultSet"/> containing the result of the given query.
        /// </summary>
        /// <param name="query">The query to execute.</param>
        /// <returns>The query result <see cref="EvdeFen.Sql.ResultSet"/>.</returns>
        public override EvdeFen.Sql.IResultSet ExecuteQuery(EvdeFen.Sql.SQLQuery query, EvdeFen.Sql.QueryParameterCollection parameters, int schemaMode)
        {
            // Only SELECT statements are served. Any statement for which GetSelect returns null is
            // rejected with a 400 error before any metadata is read or any alias work is done.
            SqlParser parser = query.GetQuery();
            if (parser.GetSelect() == null)
            {
                throw ErrorFactory.Create(400, LicenseExceptionFactory.Format("Only SELECT queries can be executed on metadata tables.")); //$NON-NLS-1$
            }
            EvdeFen.Sql.SqlQueryStatement sqlSelectStatement = parser.GetSelect();
            EvdeFen.Sql.SqlTable table = sqlSelectStatement.GetTable();
            // Maps the lower-cased table name to its column layout, so the alias resolver and the
            // visitor can check column references against the sys_* schema.
            TypeMap<string, ColumnSet> customColumns = new TypeMap<string, ColumnSet>();
            ///Custom Columns
            if (table != null && !TextHelper2.IsNullOrEmpty(table.GetName()))
            {
                // Calling GetColumns here throws for an unknown table. It also builds the cached
                // layouts and the customized column lists that the row builders further down read,
                // so this call must come before those builders run.
                EvdeFen.Sql.ColumnInfo[] columns = GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                if (!TextHelper2.IsNullOrEmpty(sqlSelectStatement.GetTableName()))
                {
                    customColumns.Put(sqlSelectStatement.GetTableName().ToLower(), new ColumnSet(columns));
                }
                // The resolver is prepared with the whole parser and the layout map. The visitor
                // then walks the SELECT statement using it. This rewrite happens before any filter
                // value is read below.
                ColumnAliasResolver aliasResolver = new ColumnAliasResolver(connection);
                aliasResolver.Prepare(parser, customColumns);
                ColumnAliasVisitor columnAliasVisitor = new ColumnAliasVisitor(connection, aliasResolver, table.GetCatalog(), table.GetSchema(), table.GetName(), customColumns);
                sqlSelectStatement.Accept(columnAliasVisitor);
            }
            // In schema-only mode the result carries the statement's column shape but no rows. No
            // connection call for data is made on this path.
            if (SchemaModeHelper.IsSchemaOnly(schemaMode))
            {
                return new MetadataResultSet(new ItemList<IRow>(), (EvdeFen.Sql.SqlStatement)sqlSelectStatement, connection, null);
            }

            // All inputs start as null. A null value means no exact name is passed to the
            // connection at that level, so the connection returns items for every name there.
            string columnNameInput = null;
            string tableNameInput = null;
            string schemaNameInput = null;
            bool isPseudoColumn = false;
            // IsPseudoColumn is read for every table, not just the column tables. A missing or
            // unparsable value becomes false.
            isPseudoColumn = TextHelper2.ToBoolean(GetFilterValue(sqlSelectStatement, "IsPseudoColumn", parameters), false); //$NON-NLS-1$
            string catalogNameInput = GetFilterValue(sqlSelectStatement, "CatalogName", parameters); //$NON-NLS-1$
            // These three values are read with GetSearchColumnValue using fallback true. The raw
            // value, wildcards included, is stored in an instance field for the List* helpers to
            // use as a pattern later.
            this.schema = GetSearchColumnValue(sqlSelectStatement, "SchemaName", parameters, true); //$NON-NLS-1$
            this.tableName = GetSearchColumnValue(sqlSelectStatement, "TableName", parameters, true); //$NON-NLS-1$
            this.columnName = GetSearchColumnValue(sqlSelectStatement, "ColumnName", parameters, true); //$NON-NLS-1$

            // Buffer passed to ContainsWildcard for each value below. When a value has no
            // wildcard, the text the helper leaves in this buffer becomes the exact name passed to
            // the connection.
            TextBuilder matchCheck = new TextBuilder();
            // With no search value, the plain filter lookup is used instead. With a search value,
            // a wildcard pattern sends null to the connection so it returns every name, and the
            // helper narrows the list later using the pattern kept in this.schema. A literal value
            // is passed straight through. The same scheme repeats for the table and column names.
            if (this.schema == null)
            {
                schemaNameInput = GetFilterValue(sqlSelectStatement, "SchemaName", parameters); //$NON-NLS-1$
            }
            else
            {
                schemaNameInput = TextHelper2.ContainsWildcard(this.schema, matchCheck) ? null : matchCheck.ToString();
            }
            if (this.tableName == null)
            {
                tableNameInput = GetFilterValue(sqlSelectStatement, "TableName", parameters); //$NON-NLS-1$
            }
            else
            {
                tableNameInput = TextHelper2.ContainsWildcard(this.tableName, matchCheck) ? null : matchCheck.ToString();
            }
            if (this.columnName == null)
            {
                columnNameInput = GetFilterValue(sqlSelectStatement, "ColumnName", parameters); //$NON-NLS-1$
            }
            else
            {
                columnNameInput = TextHelper2.ContainsWildcard(this.columnName, matchCheck) ? null : matchCheck.ToString();
            }
            // The whole WHERE clause is evaluated once, before dispatch. The result is used only
            // to decide whether the query can select anything at all.
            object criteriaEvaluation = sqlSelectStatement.GetCriteria() == null ? null : sqlSelectStatement.GetCriteria().Evaluate();

			ItemList<IRow> rowList = null;
			// When a WHERE clause exists and its evaluation gives null or false, the empty branch
			// skips every table-specific call. rowList stays null and the final step turns it into
			// an empty result without touching the connection.
			if (sqlSelectStatement.GetCriteria() != null && (criteriaEvaluation == null || criteriaEvaluation.Equals(false)))
			{
				;
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_catalogs", sqlSelectStatement.GetTableName()))
			{
				rowList = ListCatalogsInfo();
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_schemas", sqlSelectStatement.GetTableName()))
			{
				rowList = ListSchemasInfo(catalogNameInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_tables", sqlSelectStatement.GetTableName()))
			{
				// sys_tables and sys_views pass their customized column lists. GetColumns filled
				// these lists earlier in this call when the statement named a table.
				rowList = ListTablesInfo(catalogNameInput, schemaNameInput, tableNameInput, customizedSysTables);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_views", sqlSelectStatement.GetTableName()))
			{
				rowList = ListViewsInfo(catalogNameInput, schemaNameInput, tableNameInput, customizedSysViews);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_tablesviews", sqlSelectStatement.GetTableName()))
			{
				rowList = ListTableOrViewInfo(catalogNameInput, schemaNameInput, tableNameInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_tablecolumns", sqlSelectStatement.GetTableName()))
			{
				// IsKey=true switches ListTableColumnsInfo to use case 3, which keeps key columns
				// only and reads them through GetKeyColumns. Otherwise use case 1 describes every
				// column. The sys_viewcolumns branch below does the same, but with the view
				// extras.
				string isKeyStr = GetFilterValue(sqlSelectStatement, "IsKey", parameters); //$NON-NLS-1$
				bool isKey = TextHelper2.ToBoolean(isKeyStr, false);
				rowList = ListTableColumnsInfo(catalogNameInput, schemaNameInput, tableNameInput, columnNameInput, isKey ? 3 : 1, isPseudoColumn, customizedSysTableColumns);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_viewcolumns", sqlSelectStatement.GetTableName()))
			{
				string isKeyStr = GetFilterValue(sqlSelectStatement, "IsKey", parameters); //$NON-NLS-1$
				bool isKey = TextHelper2.ToBoolean(isKeyStr, false);
				rowList = ListTableColumnsInfo(catalogNameInput, schemaNameInput, tableNameInput, columnNameInput, isKey ? 3 : 1, isPseudoColumn, customizedSysViewColumns);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_indexes", sqlSelectStatement.GetTableName()))
			{
				// Indexes use the same catalog, schema and table inputs as sys_tables. The
				// wildcard patterns are applied again inside the helper.
				rowList = ListIndexesInfo(catalogNameInput, schemaNameInput, tableNameInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_procedures", sqlSelectStatement.GetTableName()))
			{
				// The procedure branches re-read catalog and schema with the plain filter lookup.
				// This replaces the wildcard handling applied to schemaNameInput above; the schema
				// pattern in this.schema is still applied later by the helper.
				catalogNameInput = GetFilterValue(sqlSelectStatement, "CatalogName", parameters); //$NON-NLS-1$
				schemaNameInput = GetFilterValue(sqlSelectStatement, "SchemaName", parameters); //$NON-NLS-1$
				string procNameInput = GetFilterValue(sqlSelectStatement, "ProcedureName", parameters); //$NON-NLS-1$
				// The raw procedure name, wildcards included, is kept in the field for the
				// helper's later filter. The connection receives a name only when it has no
				// wildcard; otherwise it receives null.
				this.procedureName = procNameInput;
				procNameInput = this.procedureName == null || TextHelper2.ContainsWildcard(this.procedureName, matchCheck) ? null : matchCheck.ToString();
				rowList = ListProceduresInfo(catalogNameInput, schemaNameInput, procNameInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_procedureparameters", sqlSelectStatement.GetTableName()))
			{
				catalogNameInput = GetFilterValue(sqlSelectStatement, "CatalogName", parameters); //$NON-NLS-1$
				schemaNameInput = GetFilterValue(sqlSelectStatement, "SchemaName", parameters); //$NON-NLS-1$
				string procNameInput = GetFilterValue(sqlSelectStatement, "ProcedureName", parameters); //$NON-NLS-1$
				this.procedureName = procNameInput;
				procNameInput = this.procedureName == null || TextHelper2.ContainsWildcard(this.procedureName, matchCheck) ? null : matchCheck.ToString();
				rowList = ListProcedureParametersInfo(catalogNameInput, schemaNameInput, procNameInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_keycolumns", sqlSelectStatement.GetTableName()))
			{
				// IsForeignKey=true selects use case 4, which yields only foreign key reference
				// rows. Otherwise use case 2 lists primary keys plus one row per foreign
				// reference. No customized columns are added for this table.
				string isFKStr = GetFilterValue(sqlSelectStatement, "IsForeignKey", parameters); //$NON-NLS-1$
				bool isFK = TextHelper2.ToBoolean(isFKStr, false);
				rowList = ListTableColumnsInfo(catalogNameInput, schemaNameInput, tableNameInput, columnNameInput, isFK ? 4 : 2, isPseudoColumn, null);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_connection_props", sqlSelectStatement.GetTableName()) || TextHelper2.EqualsIgnoreCase("sys_connection_properties", sqlSelectStatement.GetTableName()))
			{
				// Starts from the provider's property metadata. It fills in the current value for
				// each property the connection reports, then appends one row per session property.
				ConnectionPropertyList properties = ProviderSettings.GetConnectionPropertyMetadata();
				ItemList<string> names = connection.ListConnectionPropertyNames();
				for (int i = 0; i < properties.GetCount(); i++)
				{
					string key = TextHelper2.NullToEmpty(properties.RowAt(i).GetValue("PropertyName"));
					///RTK and OAuth values should not be prepopulated by default
					if (TextHelper.SameText(key, "RTK") || TextHelper.SameText(key, "OAuthClientId") || TextHelper.SameText(key, "OAuthClientSecret")) { continue; }
					// Only properties the connection lists get a Value. Other metadata rows keep
					// whatever value they already held.
					if (names.Contains(key))
					{
						properties.RowAt(i).SetValue("Value", connection.GetConnectionProperty(key)); //$NON-NLS-1$
					}
				}
				// Connection property names that start with _persist_ after lower-casing become
				// extra session rows, except names containing rtk, oauthclientid or
				// oauthclientsecret. The lower-cased name is also the one passed to
				// GetConnectionProperty. The first nine values follow the sys_connection_props
				// column order: Name, ShortDescription, Type, Values, Default, Category, Required,
				// Value, IsSessionProperty. The name is added again as a tenth entry.
				for (int j = 0; j < names.GetCount(); j++)
				{
					string name = names.Get(j).ToLower();
					if (name.StartsWith("_persist_"))
					{
                        if (name.Contains("rtk") || name.Contains("oauthclientid") || name.Contains("oauthclientsecret")) continue;

						ItemList<string> newRow = new ItemList<string>();
						newRow.Add(name);
						newRow.Add("This is a session property, used to save information about this connection."); //$NON-NLS-1$
						newRow.Add("String"); //$NON-NLS-1$
						newRow.Add(""); //$NON-NLS-1$
						newRow.Add(""); //$NON-NLS-1$
						newRow.Add("Session"); //$NON-NLS-1$
						newRow.Add("false"); //$NON-NLS-1$
						newRow.Add(connection.GetConnectionProperty(name));
						newRow.Add("True"); //$NON-NLS-1$
						newRow.Add(name);
						properties.AddRow(newRow.ToArray(), ConnectionPropertyList.SessionProperty);
					}
				}
				// The session rows are sorted together with the provider properties, because Sort
				// runs after they are appended.
				properties.Sort();
				rowList = properties.ToRows();
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_sqlinfo", sqlSelectStatement.GetTableName()))
			{
				// sys_sqlinfo and sys_options apply their own simple WHERE handling to the full
				// row list instead of using the filter values read above.
				rowList = Sys_SqlInfoTable(sqlSelectStatement.GetCriteria(), connection);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_querystats", sqlSelectStatement.GetTableName()))
			{
				// Id and ConnectionId narrow the statistics. Either may be null, and the
				// statistics table receives the null as given.
				string id = GetFilterValue(sqlSelectStatement, "Id", parameters); //$NON-NLS-1$
				string connectionIdInput = GetFilterValue(sqlSelectStatement, "ConnectionId", parameters); //$NON-NLS-1$
				rowList = Sys_QueryStatsTable(connectionIdInput, id);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_syncstatus", sqlSelectStatement.GetTableName()))
			{
				// An optional Query filter holds replication SQL text, which Sys_SyncStatusTable
				// parses into a replicate statement.
				string queryInput = GetFilterValue(sqlSelectStatement, "Query", parameters); //$NON-NLS-1$
				rowList = Sys_SyncStatusTable(queryInput);
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_identity", sqlSelectStatement.GetTableName()))
			{
				// sys_identity ignores the WHERE filters and reports the last data operation on
				// the connection.
				rowList = Sys_IdentityTable();
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_options", sqlSelectStatement.GetTableName()))
			{
				rowList = Sys_OptionsTable(sqlSelectStatement.GetCriteria());
			}
			else if (TextHelper2.EqualsIgnoreCase("sys_information", sqlSelectStatement.GetTableName()))
			{
				// sys_information always produces its single row from provider settings.
				rowList = Sys_InformationTable();
			}
			// A null rowList, from the false-criteria shortcut or an unmatched table name, becomes
			// an empty list. SetMaxRows(-1) is then called on the result set before it is
			// returned.
			MetadataResultSet eRS = new MetadataResultSet(rowList == null ? new ItemList<IRow>() : rowList, (EvdeFen.Sql.SqlStatement)sqlSelectStatement, connection, null);
			eRS.SetMaxRows(-1);
			return eRS;
		}
		#endregion

		#region private methods

        /// <summary>
        /// Produces one row per catalog name, with only CatalogName set. A connection failure is
        /// rethrown as an ExcelException that keeps the original as its inner exception. A null
        /// array gives zero rows.
        /// </summary>
        private ItemList<IRow> ListCatalogsInfo()
        {
           
            string[] catalogs = null;
            try
            {
                catalogs = connection.ListCatalogs();
            }
            catch (System.Exception ex)
            {
                throw new ExcelException("GetSchemas", TextHelper2.GetMessage(ex), ex);
            }
            ItemList<IRow> rowList = new ItemList<IRow>();

            if (catalogs != null)
            {
                foreach (string catalog in catalogs)
                {
                    IRow row = RowFactory.Create();
                    row.SetValue("CatalogName", catalog); //$NON-NLS-1$
                    rowList.Add(row);
                }
            }
            return rowList;
        }

        /// <summary>
        /// Produces one row per SchemaInfo from the connection, restricted to catalogName when one
        /// is given. Failures and a null array are handled as in ListCatalogsInfo.
        /// </summary>
        private ItemList<IRow> ListSchemasInfo(string catalogName)
        {
            EvdeFen.Sql.SchemaInfo[] schemas = null;
            try
            {
                schemas = connection.ListSchemas(catalogName);
            }
            catch (System.Exception ex)
            {
                throw new ExcelException("GetCatalogs", TextHelper2.GetMessage(ex), ex);
            }
            ItemList<IRow> rowList = new ItemList<IRow>();

            if (schemas != null)
            {
                foreach (EvdeFen.Sql.SchemaInfo schema in schemas)
                {
                    IRow row = RowFactory.Create();
                    row.SetValue("CatalogName", schema.GetCatalogName()); //$NON-NLS-1$
                    row.SetValue("SchemaName", schema.GetSchemaName()); //$NON-NLS-1$
                    rowList.Add(row);
                }
            }
            return rowList;
        }

        /// <summary>
        /// Asks the connection for tables using the exact names worked out in ExecuteQuery, then
        /// narrows the result with the stored wildcard patterns. Each row gets five base fields
        /// plus one value per customized column, read from the table's extra info by the entry's
        /// Value key. For example, an entry Owner=owner_id writes GetExtraInfo("owner_id") into a
        /// column named Owner.
        /// </summary>
        private ItemList<IRow> ListTablesInfo(string catalogName, string schemaName, string tableName, ItemList<CustomizedColumn> extraInfo)
        {
            TableSet tables = connection.ListTables(catalogName, schemaName, tableName);
            // This filter runs only when the stored schema pattern is non-null and contains a
            // wildcard, which is the case where ExecuteQuery sent null to the connection. Filter
            // is called with mode 5 on SchemaName. The table-name check below works the same way.
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                tables.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.tableName, null) || this.tableName == null))
            {
                tables.Filter(5, this.tableName, "TableName"); //$NON-NLS-1$
            }
            ItemList<IRow> rowList = new ItemList<IRow>();
            // Rows keep the order in which the filtered set returns its tables; no sorting is done
            // here.
            for (int i = 0; i < tables.GetCount(); i++)
            {
                IRow row = RowFactory.Create();
                EvdeFen.Sql.TableInfo table = tables.TableAt(i);
                row.SetValue("CatalogName", table.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", table.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("TableName", table.GetTableName()); //$NON-NLS-1$
                row.SetValue("TableType", table.GetTableType()); //$NON-NLS-1$
                row.SetValue("Description", table.GetRemark()); //$NON-NLS-1$
                if (extraInfo != null)
                {
                    foreach (CustomizedColumn extraColumn in extraInfo)
                    {
                        row.SetValue(extraColumn.Name, table.GetExtraInfo(extraColumn.Value));
                    }
                }
                rowList.Add(row);
            }
            return rowList;
        }

        /// <summary>
        /// Reports the outcome of the last data change on this connection, one row per affected
        /// record. Id comes from the target table's first key column, Batch from the status's batch
        /// name, and Operation from the statement type. Results come from the status object when it
        /// holds them, otherwise from a LastResultInfo query on the session. With no status at all,
        /// the list is empty.
        /// </summary>
        private ItemList<IRow> Sys_IdentityTable()
        {
            LastOperationStatus dataStatus = connection.GetLastOperationStatus();
            ItemList<IRow> results = new ItemList<IRow>();

            if (dataStatus != null)
            {
                // This is an empty string when the table has no key column or its columns cannot
                // be read. The rows then fall back to a field named Id.
                string batch = FindKeyColumnName(dataStatus.GetTable(), connection);

                ItemList<IRow> tableInfos = dataStatus.GetResults();
                string currentTableName = dataStatus.GetBatchName();

                EvdeFen.Sql.SqlParser query = dataStatus.GetParser();
                // A missing parser, or any statement type other than the four below, leaves the
                // value UNKNOWN.
                string operation = "UNKNOWN"; //$NON-NLS-1$
                if (query != null)
                {
                    if (query.GetStatementType() == EvdeFen.Sql.StatementType.INSERT)
                    {
                        operation = "INSERTED"; //$NON-NLS-1$
                    }
                    else if (query.GetStatementType() == EvdeFen.Sql.StatementType.UPDATE)
                    {
                        operation = "UPDATED"; //$NON-NLS-1$
                    }
                    else if (query.GetStatementType() == EvdeFen.Sql.StatementType.DELETE)
                    {
                        operation = "DELETED"; //$NON-NLS-1$
                    }
                    else if (query.GetStatementType() == EvdeFen.Sql.StatementType.UPSERT)
                    {
                        operation = "UPSERTED"; //$NON-NLS-1$
                    }
                }

                if (tableInfos != null)
                {
                    foreach (IRow info in tableInfos)
                    {
                        IRow identityItem = RowFactory.Create();

                        // For example, with key column CustomerID the value is taken from the
                        // row's CustomerID field. When no key column is found, it is taken from
                        // the field named Id.
                        identityItem.SetValue("Id", info.GetValue(TextHelper2.IsNullOrEmpty(batch) ? "Id" : batch)); //$NON-NLS-1$ //$NON-NLS-2$
                        identityItem.SetValue("Batch", currentTableName); //$NON-NLS-1$
                        identityItem.SetValue("Operation", operation); //$NON-NLS-1$

                        //fill up message if something wrong
                        if (!TextHelper2.ToBoolean(info.GetValue("Success"), false)) //$NON-NLS-1$
                        {
                            //Error reported
                            string errorMessage = info.GetValue("ErrorMessage"); //$NON-NLS-1$
                            // A failed record gets a Message only when ErrorMessage is non-empty.
                            // Code 404 with message Not Found gives 404:Not Found. An empty code
                            // gives just FAILED, without the message text. Successful records
                            // leave Message unset.
                            string errorMessageCode = info.GetValue("ErrorStatusCode"); //$NON-NLS-1$
                            if (!TextHelper2.IsNullOrEmpty(errorMessage))
                            {
                                string errorString = TextHelper2.IsNullOrEmpty(errorMessageCode) ? "FAILED" : errorMessageCode + ":" + errorMessage; //$NON-NLS-1$ //$NON-NLS-2$
                                identityItem.SetValue("Message", errorString); //$NON-NLS-1$
                            }
                        }

                        results.Add(identityItem);
                    }
                }
                else
                {
                    // Fallback used when the status carries no result rows. If the LastResultInfo
                    // query or reading its metadata fails, the method returns the empty list
                    // instead of throwing.
                    IExcelSession session = connection.GetSession();
                    EvdeFen.Sql.IResultSet cursor;
                    ColumnSet metaInfo;
                    try
                    {
                        cursor = session.Query("LastResultInfo"); //$NON-NLS-1$
                        metaInfo = new ColumnSet(cursor.GetMetadata());
                    }
                    catch (System.Exception)
                    {
                        return results;
                    }
                    try
                    {
                        // Column positions are looked up by name once, before any row is read.
                        // Values are then read at those positions and cast to string or bool.
                        int success = metaInfo.IndexOf("Success", null), statusCode = metaInfo.IndexOf("ErrorStatusCode", null), message = metaInfo.IndexOf("ErrorMessage", null); //$NON-NLS-1$ //$NON-NLS-2$ //$NON-NLS-3$

                        // This is -1 when no key column is known or the result has no such column.
                        // Id is then left unset on every row, rather than falling back to an Id
                        // field as the branch above does.
                        int idIndex = TextHelper2.IsNullOrEmpty(batch) ? -1 : metaInfo.IndexOf(batch, null);
                        while (cursor.Next())
                        {
                            IRow identityItem = RowFactory.Create();

                            // Batch and Operation are set on every row regardless of success. The
                            // cursor is closed in the finally block, and any error while closing
                            // is ignored.
                            if (idIndex > -1)
                            {
                                identityItem.SetValue("Id", (string)cursor.GetValue(idIndex, 16)); //$NON-NLS-1$
                            }
                            identityItem.SetValue("Batch", currentTableName); //$NON-NLS-1$
                            identityItem.SetValue("Operation", operation); //$NON-NLS-1$

                            //fill up message if something wrong
                            if (!(bool)cursor.GetValue(success, 3))
                            {
                                //Error reported
                                string errorMessage = (string)cursor.GetValue(message, 16);
                                string errorMessageCode = (string)cursor.GetValue(statusCode, 16);
                                if (!TextHelper2.IsNullOrEmpty(errorMessage))
                                {
                                    string errorString = TextHelper2.IsNullOrEmpty(errorMessageCode) ? "FAILED" : errorMessageCode + ":" + errorMessage; //$NON-NLS-1$ //$NON-NLS-2$
                                    identityItem.SetValue("Message", errorString); //$NON-NLS-1$
                                }
                            }

                            results.Add(identityItem);
                        }
                    }
                    finally { try { cursor.Close(); } catch (System.Exception) { } }
                }
            }

            return results;
        }

        /// <summary>
        /// Fetches procedures using exact names only, passing false as the last argument, then
        /// narrows the result by the stored schema and procedure patterns. Each SpInfo becomes one
        /// row with five fields.
        /// </summary>
        private ItemList<IRow> ListProceduresInfo(string catalogName, string schemaName, string procedureName)
        {
            ProcedureSet procedures = connection.ListProcedures(catalogName, schemaName, procedureName, false);
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                procedures.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.procedureName, null) || this.procedureName == null))
            {
                procedures.Filter(5, this.procedureName, "ProcedureName"); //$NON-NLS-1$
            }
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < procedures.GetCount(); i++)
            {
                IRow row = RowFactory.Create();
                EvdeFen.Sql.SpInfo procedure = procedures.ProcedureAt(i);
                row.SetValue("CatalogName", procedure.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", procedure.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("ProcedureName", procedure.GetProcedureName()); //$NON-NLS-1$
                row.SetValue("Description", procedure.GetDescription()); //$NON-NLS-1$
                row.SetValue("ProcedureType", procedure.GetProcedureType()); //$NON-NLS-1$
                rowList.Add(row);
            }
            return rowList;
        }

        /// <summary>
        /// Follows the same pattern as ListProceduresInfo, with a third wildcard filter on
        /// ColumnName taken from the stored column pattern. Numeric and boolean fields are written
        /// as text by concatenating with an empty string, so an ordinal of 2 is stored as "2".
        /// </summary>
        private ItemList<IRow> ListProcedureParametersInfo(string catalogName, string schemaName, string procedureName)
        {
            ProcedureParameterSet procedureParameters = connection.ListProcedureParameters(catalogName, schemaName, procedureName);
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                procedureParameters.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.procedureName, null) || this.procedureName == null))
            {
                procedureParameters.Filter(5, this.procedureName, "ProcedureName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.columnName, null) || this.columnName == null))
            {
                procedureParameters.Filter(5, this.columnName, "ColumnName"); //$NON-NLS-1$
            }
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < procedureParameters.GetCount(); i++)
            {
                IRow row = RowFactory.Create();
                EvdeFen.Sql.SpParameterInfo procParam = procedureParameters.ParameterAt(i);
                row.SetValue("CatalogName", procParam.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", procParam.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("ProcedureName", procParam.GetProcedureName()); //$NON-NLS-1$
                row.SetValue("ColumnName", procParam.GetParameterName()); //$NON-NLS-1$
                // Direction and DataType are stored as the numeric text the parameter info
                // returns; they are not mapped to names.
                row.SetValue("Direction", procParam.GetParamType() + ""); //$NON-NLS-1$
                row.SetValue("DataType", procParam.GetDataType() + ""); //$NON-NLS-1$
                row.SetValue("DataTypeName", procParam.GetDataTypeName()); //$NON-NLS-1$
                row.SetValue("NumericPrecision", procParam.GetPrecision() + ""); //$NON-NLS-1$
                row.SetValue("Length", procParam.GetColumnSize() + ""); //$NON-NLS-1$
                row.SetValue("NumbericScale", procParam.GetScale() + ""); //$NON-NLS-1$
                row.SetValue("IsNullable", procParam.GetIsNullable() + ""); //$NON-NLS-1$
                row.SetValue("IsRequired", procParam.GetIsRequired() + ""); //$NON-NLS-1$
                // IsArray comes from the parameter's extra info and is normalised to "true" or
                // "false". A missing or unparsable value gives "false".
                bool isArray = TextHelper2.ToBoolean(procParam.GetExtraInfo("IsArray"), false); //$NON-NLS-1$
                row.SetValue("IsArray", isArray ? "true" : "false"); //$NON-NLS-1$ //$NON-NLS-2$
                row.SetValue("Description", procParam.GetDescription()); //$NON-NLS-1$
                row.SetValue("Ordinal", procParam.GetOrdinal() + ""); //$NON-NLS-1$
                rowList.Add(row);
            }
            return rowList;
        }

        /// <summary>
        /// Lists tables and views together for sys_tablesviews. After the wildcard filters, the
        /// list is sorted when the SortTables option is on (default true). A TableInfo that was
        /// already emitted is skipped, so a repeated entry appears once. Views get the sys_views
        /// extras and every other type gets the sys_tables extras, chosen per row by TableType.
        /// </summary>
        private ItemList<IRow> ListTableOrViewInfo(string catalogName, string schemaName, string tableName)
        {
            TableSet tables = connection.ListTablesAndViews(catalogName, schemaName, tableName, false);
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                tables.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.tableName, null) || this.tableName == null))
            {
                tables.Filter(5, this.tableName, "TableName"); //$NON-NLS-1$
            }

            // Sorting happens after filtering and before de-duplication, so the emitted order is
            // the sorted order.
            bool sortTables = connection.GetOptionBoolean(EvdeFen.Sql.DbOptions.SortTables, true);
            if (sortTables)
            {
                tables.Sort();
            }

            ItemList<EvdeFen.Sql.TableInfo> tableInfoList = new ItemList<EvdeFen.Sql.TableInfo>();
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < tables.GetCount(); i++)
            {
                IRow row = RowFactory.Create();
                EvdeFen.Sql.TableInfo table = tables.TableAt(i);
                // Compares against the TableInfo objects already emitted; a repeat produces no
                // row. The row created just above is then discarded.
                if (!tableInfoList.Contains(table))
                {
                    row.SetValue("CatalogName", table.GetCatalogName()); //$NON-NLS-1$
                    row.SetValue("SchemaName", table.GetSchemaName()); //$NON-NLS-1$
                    row.SetValue("TableName", table.GetTableName()); //$NON-NLS-1$
                    row.SetValue("TableType", table.GetTableType()); //$NON-NLS-1$
                    row.SetValue("Description", table.GetRemark()); //$NON-NLS-1$
                    // A null type is passed, so GetTableUpdatable uses the table's own TableType
                    // to choose the default.
                    row.SetValue("IsUpdateable", GetTableUpdatable(table, null)); //$NON-NLS-1$
                    if (TextHelper2.EqualsIgnoreCase("VIEW", table.GetTableType())) //$NON-NLS-1$
                    {
                        if (customizedSysViews != null)
                        {
                            foreach (CustomizedColumn extraColumn in customizedSysViews)
                            {
                                row.SetValue(extraColumn.Name, table.GetExtraInfo(extraColumn.Value));
                            }
                        }
                    }
                    else
                    {
                        if (customizedSysTables != null)
                        {
                            foreach (CustomizedColumn extraColumn in customizedSysTables)
                            {
                                row.SetValue(extraColumn.Name, table.GetExtraInfo(extraColumn.Value));
                            }
                        }
                    }
                    rowList.Add(row);
                    tableInfoList.Add(table);
                }
            }
            return rowList;
        }

        /// <summary>
        /// Works like ListTablesInfo but for views, and also writes IsUpdateable.
        /// </summary>
        private ItemList<IRow> ListViewsInfo(string catalogName, string schemaName, string tableName, ItemList<CustomizedColumn> extraInfo)
        {
            TableSet views = connection.ListViews(catalogName, schemaName, tableName);
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                views.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.tableName, null) || this.tableName == null))
            {
                views.Filter(5, this.tableName, "TableName"); //$NON-NLS-1$
            }
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < views.GetCount(); i++)
            {
                IRow row = RowFactory.Create();
                EvdeFen.Sql.TableInfo view = views.TableAt(i);
                row.SetValue("CatalogName", view.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", view.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("TableName", view.GetTableName()); //$NON-NLS-1$
                row.SetValue("TableType", view.GetTableType()); //$NON-NLS-1$
                row.SetValue("Description", view.GetRemark()); //$NON-NLS-1$
                // IsUpdateable is computed as for a VIEW whatever TableType says, so it is false
                // unless the view's extra info says otherwise.
                row.SetValue("IsUpdateable", GetTableUpdatable(view, "VIEW")); //$NON-NLS-1$ //$NON-NLS-2$
                if (extraInfo != null)
                {
                    foreach (CustomizedColumn extraColumn in extraInfo)
                    {
                        row.SetValue(extraColumn.Name, view.GetExtraInfo(extraColumn.Value));
                    }
                }
                rowList.Add(row);
            }
            return rowList;
        }

        /// <summary>
        /// Builds rows for sys_tablecolumns, sys_viewcolumns and sys_keycolumns. Use case 1
        /// describes every column; use cases 2, 3 and 4 start from the connection's key columns.
        /// Use case 3 keeps only primary keys, 4 only foreign key reference rows, and 2 emits
        /// primary keys plus one extra row per foreign reference. Connection failures are logged
        /// and give an empty result instead of an error.
        /// </summary>
        private ItemList<IRow> ListTableColumnsInfo(string catalogName, string schemaName, string tableName, string columnName, int useCase, bool isPseudoColumn, ItemList<CustomizedColumn> extraInfo)
        {
            ColumnSet columns = new ColumnSet();
            // Only use case 1 describes all columns. References are resolved, extra info is
            // included and UseCache is false, so each call asks the connection for fresh metadata.
            if (useCase < 2)
            {
                ColumnQueryOptions options = new ColumnQueryOptions();
                options.ResolveReferences = true;
                options.UseCache = false;
                options.IncludeExtraInfo = true;
                // The API call column is added only when the ShowAPICallColumn connection property
                // is true. The default is false.
                if (connection.GetPropertyBoolean("ShowAPICallColumn", false))
                {
                    options.ShowApiCallColumn = true;
                }
                try
                {
                    EvdeFen.Sql.ColumnInfo[] describedColumns = connection.DescribeColumns(catalogName, schemaName, tableName, options);
                    columns = new ColumnSet(describedColumns);
                }
                catch (System.Exception ex)
                {
                    ///Certain APIs will not describe our query correctly, which is a limitation of our current query model.
                    ///For now we'll silently provide end users with empty results.
                    this.connection.Log(ErrorMessageBuilder.Build(ex), 1);
                }
            }
            else
            {
                try
                {
                    // Use cases 2 to 4 read key columns only. A failure here is logged the same
                    // way and leaves the empty set.
                    columns = connection.GetKeyColumns(catalogName, schemaName, tableName);
                }
                catch (System.Exception ex)
                {
                    this.connection.Log(ErrorMessageBuilder.Build(ex), 1);
                }
            }
            // The wildcard patterns stored by ExecuteQuery narrow the set in schema, table, column
            // order before rows are built. The index i used in the loop refers to this filtered
            // set.
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                columns.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.tableName, null) || this.tableName == null))
            {
                columns.Filter(5, this.tableName, "TableName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.columnName, null) || this.columnName == null))
            {
                columns.Filter(5, this.columnName, "ColumnName"); //$NON-NLS-1$
            }
            // Pseudo columns named in the PseudoColumns connection property for this table are the
            // ones still shown when pseudo columns were not requested.
            ItemList<PseudoColumn> pseudoColumns = ColumnTypeNames.ParsePseudoColumns(connection.GetConnectionProperty("PseudoColumns"), tableName); //$NON-NLS-1$
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < columns.GetCount(); i++)
            {
                // The row is created before the filters below, so a skipped column simply leaves
                // its row unused.
                IRow row = RowFactory.Create();
                EvdeFen.Sql.ColumnInfo column = columns.ColumnAt(i);

                ///Determine if this is a pseudocolumn and if it meets the parameter requirements for output
                bool isCurrentColumnPseudo = TextHelper2.ToBoolean(column.GetExtraInfo("IsPseudoColumn"), false); //$NON-NLS-1$
                // With IsPseudoColumn=true, only pseudo columns pass. Otherwise a pseudo column
                // passes only when PseudoColumns names it, and ordinary columns pass this check.
                if (isPseudoColumn)
                {
                    if (!isCurrentColumnPseudo) { continue; }
                }
                else if (isCurrentColumnPseudo && !ColumnTypeNames.ContainsColumn(pseudoColumns, column.GetColumnName()))
                {
                    continue;
                }

                ///Check useCase parameter (e.g. only output primary keys or foreign keys)
                if (useCase == 3)
                {
                    // Key flags are read by position from the set, which is why the index i is
                    // used here rather than the column object.
                    if (!((IKeyColumnLookup)columns).IsKeyAt(i)) { continue; }
                }
                else if (useCase == 4)
                {
                    if (!((IKeyColumnLookup)columns).IsForeignKeyAt(i)) { continue; }
                }

                ///Check SELECT filters
                if (columnName != null)
                {
                    // This columnName is the parameter, the exact name from ExecuteQuery. A
                    // wildcard search leaves it null and relies on the Filter above. For example,
                    // ColumnName = 'Id' keeps only the Id column, while a wildcard pattern skips
                    // this check.
                    if (!TextHelper2.EqualsIgnoreCase(columnName, columns.ColumnNameAt(i))) { continue; }
                }

                ///Build row for output
                row.SetValue("CatalogName", column.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", column.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("TableName", column.GetTableName()); //$NON-NLS-1$
                row.SetValue("ColumnName", column.GetColumnName()); //$NON-NLS-1$
                // DataType is stored as numeric text. DataTypeName asks dte first and falls back
                // to DataTypeNames when dte is absent or returns an empty name.
                int colType = column.GetDataType();
                row.SetValue("DataType", colType + ""); //$NON-NLS-1$
                string colTypeStr = null;
                if (dte != null)
                {
                    colTypeStr = dte.GetDataTypeName(column);
                }
                if (TextHelper2.IsNullOrEmpty(colTypeStr))
                {
                    colTypeStr = DataTypeNames.GetName(colType);
                }
                row.SetValue("DataTypeName", colTypeStr); //$NON-NLS-1$
                // -1 marks an unknown size, and scale and precision below use the same rule. The
                // field is then left unset rather than written as -1.
                if (column.GetColumnSize() > -1)
                {
                    row.SetValue("Length", column.GetColumnSize() + ""); //$NON-NLS-1$
                }
                if (column.GetScale() > -1)
                {
                    row.SetValue("NumericScale", column.GetScale() + ""); //$NON-NLS-1$
                }
                // Boolean and integer properties are written as the text of their value.
                row.SetValue("IsNullable", column.GetIsNullable() + ""); //$NON-NLS-1$
                row.SetValue("Description", column.GetDescription()); //$NON-NLS-1$
                row.SetValue("Ordinal", column.GetOrdinal() + ""); //$NON-NLS-1$
                row.SetValue("IsAutoIncrement", column.GetIsAutoIncrement() + ""); //$NON-NLS-1$
                row.SetValue("IsGeneratedColumn", column.GetIsDbGenerated() + ""); //$NON-NLS-1$
                row.SetValue("IsReadOnly", column.GetIsReadonly() + ""); //$NON-NLS-1$
                row.SetValue("IsKey", column.GetIsKey() + ""); //$NON-NLS-1$
                bool isArray = TextHelper2.ToBoolean(column.GetExtraInfo("IsArray"), false); //$NON-NLS-1$
                row.SetValue("IsArray", isArray ? "true" : "false"); //$NON-NLS-1$ //$NON-NLS-2$
                row.SetValue("IsPseudoColumn", isCurrentColumnPseudo ? "true" : "false");
                if (column.GetPrecision() > -1)
                {
                    row.SetValue("NumericPrecision", column.GetPrecision() + ""); //$NON-NLS-1$
                }
                // Adds one field per customized column, valued from the column's extra info under
                // the entry's Value key. sys_keycolumns passes null here, so it gets none.
                if (extraInfo != null)
                {
                    foreach (CustomizedColumn extraColumn in extraInfo)
                    {
                        row.SetValue(extraColumn.Name, column.GetExtraInfo(extraColumn.Value));
                    }
                }
                row.SetValue("IsHidden", column.GetIsHidden() + ""); //$NON-NLS-1$
                ///
                /// Keys output
                ///

                if (useCase == 3)
                {
                    // Rows in use case 3 are primary keys by construction, so both key flags are
                    // set outright.
                    row.SetValue("IsKey", "true"); //$NON-NLS-1$ //$NON-NLS-2$
                    row.SetValue("IsForeignKey", "false"); //$NON-NLS-1$ //$NON-NLS-2$
                }
                // Use cases 2 and 4 decide here which rows to add; rows from use cases 1 and 3 go
                // straight to the list in the else branch. In case 2 a key column is added as is,
                // and any column may then add one cloned row per reference. In case 4 only the
                // clones are added. A column with no reference adds nothing in case 4, nor in case
                // 2 unless it is a key.
                if (useCase == 4 || useCase == 2)
                {
                    if (useCase == 2 && column.GetIsKey())
                    {
                        row.SetValue("IsForeignKey", "false"); //$NON-NLS-1$ //$NON-NLS-2$
                        rowList.Add(row);
                    }
                    string reference = column.GetReference();
                    if (!TextHelper2.IsNullOrEmpty(reference))
                    {
                        // The reference text is wrapped in parentheses and parsed as an expression
                        // against a SELECT that is never run. A result that is not a
                        // SqlExpressionList is wrapped below into a one-element list, so each
                        // reference is handled the same way.
                        reference = "(" + reference + ")"; //$NON-NLS-1$ //$NON-NLS-2$
                        SqlExpression referenceExpr;
                        try
                        {
                            SqlTokenizer st = new SqlTokenizer(reference);
                            // Try to simulate a select statement that should never be executed
                            SqlStatement select = new SqlSelectStatement(null);
                            referenceExpr = SqlExpressionHelper.ParseExpression(st, select);
                        }
                        catch (System.Exception e)
                        {
                            // Any parse failure becomes an ExcelException reporting an invalid
                            // reference, with the parser's exception kept inside it.
                            throw new ExcelException("ParseReference", LicenseExceptionFactory.Format("Reference value is invalid."), e);
                        }
                        // After this step refs holds one expression per reference, whether one or
                        // several were parsed.
                        SqlExpressionList referenceExprList = null;
                        if (referenceExpr is SqlExpressionList)
                        {
                            referenceExprList = (SqlExpressionList)referenceExpr;
                        }
                        else
                        {
                            SqlExpression[] newExprList = {referenceExpr};
                            referenceExprList = new SqlExpressionList(newExprList);
                        }
                        SqlExpression[] refs = referenceExprList.GetExprList();
                        foreach (SqlExpression refExpr in refs)
                        {
                            // Each reference gets its own copy of the row, so a column with
                            // several references yields several foreign key rows.
                            IRow rowClone = RowFactory.Clone(row);
                            string joinColTableName = ""; //$NON-NLS-1$
                            string joinColTableCatalog = ""; //$NON-NLS-1$
                            string joinColTableSchema = ""; //$NON-NLS-1$
                            string joinTableName = ""; //$NON-NLS-1$
                            string joinColumnName = ""; //$NON-NLS-1$
                            ///Ref Expr can
                            ///1. Be in the form of joincol = table_name.column_name
                            if (refExpr is SqlCriteria)
                            {
                                // For a reference of the form joincol = T.C, the left column's
                                // name becomes the foreign key name. The right side supplies the
                                // referenced catalog, schema, table and column. A right side that
                                // is not a column leaves those four values empty.
                                SqlCriteria criteriaRefExpr = (SqlCriteria)refExpr;
                                SqlExpression left = criteriaRefExpr.GetLeft();
                                if (left is SqlGeneralColumn)
                                {
                                    joinColTableName = ((SqlGeneralColumn)left).GetColumnName();
                                }
                                SqlExpression right = criteriaRefExpr.GetRight();
                                if (right is SqlGeneralColumn)
                                {
                                    SqlGeneralColumn generalColumn = (SqlGeneralColumn)right;
                                    EvdeFen.Sql.SqlTable table = generalColumn.GetTable();
                                    // A referenced column without a table cannot name its target,
                                    // so the reference is reported as invalid and the whole query
                                    // fails.
                                    if (table == null)
                                    {
                                        ///this should not happen
                                        throw new ExcelException("ParseReference", LicenseExceptionFactory.Format("Reference value is invalid.")); //$NON-NLS-1$
                                    }
                                    joinColTableCatalog = table.GetCatalog();
                                    joinColTableSchema = table.GetSchema();
                                    joinTableName = generalColumn.GetTableName();
                                    joinColumnName = generalColumn.GetColumnName();
                                }
                            }
                            ///2. Be a column of another table (table_name.column_name)
                            else if (refExpr is SqlGeneralColumn)
                            {
                                // A bare T.C has no explicit foreign key name, so GetFKName builds
                                // one below.
                                SqlGeneralColumn generalColumn = (SqlGeneralColumn)refExpr;
                                EvdeFen.Sql.SqlTable table = generalColumn.GetTable();
                                if (table == null)
                                {
                                    ///this should not happen
                                    throw new ExcelException("ParseReference", LicenseExceptionFactory.Format("Reference value is invalid.")); //$NON-NLS-1$
                                }
                                joinColTableCatalog = table.GetCatalog();
                                joinColTableSchema = table.GetSchema();
                                joinTableName = generalColumn.GetTableName();
                                joinColumnName = generalColumn.GetColumnName();
                            }
                            // For example, column CustomerId of Orders referencing Customers.Id,
                            // with the multi-catalog and multi-schema options off, gets
                            // FK_Orders_CustomerId_REF_Customers_Id.
                            if (TextHelper2.IsNullOrEmpty(joinColTableName))
                            {
                                joinColTableName = GetFKName(column, joinColTableCatalog, joinColTableSchema, joinTableName, joinColumnName);
                            }

                            // Clones are always foreign key rows, even when they come from a
                            // column that is itself a key.
                            rowClone.SetValue("IsKey", "false"); //$NON-NLS-1$ //$NON-NLS-2$
                            rowClone.SetValue("IsForeignKey", "true"); //$NON-NLS-1$ //$NON-NLS-2$
                            // The primary key name is built from the referenced column, for
                            // example PK_Customers_Id in the case above.
                            rowClone.SetValue("PrimaryKeyName", GetPKName(joinColTableCatalog, joinColTableSchema, joinTableName, joinColumnName)); //$NON-NLS-1$
                            rowClone.SetValue("ForeignKeyName", joinColTableName); //$NON-NLS-1$
                            // The join catalog and schema start as empty strings. The connection's
                            // own names are used only when the parsed table returned null for
                            // them.
                            rowClone.SetValue("ReferencedCatalogName", joinColTableCatalog != null ? joinColTableCatalog : connection.GetCatalogName()); //$NON-NLS-1$
                            rowClone.SetValue("ReferencedSchemaName", joinColTableSchema != null ? joinColTableSchema : connection.GetSchemaName()); //$NON-NLS-1$
                            rowClone.SetValue("ReferencedTableName", joinTableName); //$NON-NLS-1$
                            rowClone.SetValue("ReferencedColumnName", joinColumnName); //$NON-NLS-1$
                            rowList.Add(rowClone);
                        }
                    }
                }
                else
                {
                    rowList.Add(row);
                }
            }
            return rowList;
        }

        /// <summary>
        /// Produces one row per index entry from the connection, narrowed by the stored schema and
        /// table patterns. Flags and positions are stored as text; SortOrder is written as
        /// returned.
        /// </summary>
        private ItemList<IRow> ListIndexesInfo(string catalogName, string schemaName, string tableName)
        {
            IndexSet indexes = connection.ListIndexes(catalogName, schemaName, tableName);
            if (!(!TextHelper2.ContainsWildcard(this.schema, null) || this.schema == null))
            {
                indexes.Filter(5, this.schema, "SchemaName"); //$NON-NLS-1$
            }
            if (!(!TextHelper2.ContainsWildcard(this.tableName, null) || this.tableName == null))
            {
                indexes.Filter(5, this.tableName, "TableName"); //$NON-NLS-1$
            }
            ItemList<IRow> rowList = new ItemList<IRow>();
            for (int i = 0; i < indexes.GetCount(); i++)
            {
                EvdeFen.Sql.IndexInfo index = indexes.IndexAt(i);
                IRow row = RowFactory.Create();
                row.SetValue("CatalogName", index.GetCatalogName()); //$NON-NLS-1$
                row.SetValue("SchemaName", index.GetSchemaName()); //$NON-NLS-1$
                row.SetValue("TableName", index.GetTableName()); //$NON-NLS-1$
                row.SetValue("IndexName", index.GetIndexName()); //$NON-NLS-1$
                row.SetValue("ColumnName", index.GetColumnName()); //$NON-NLS-1$
                // IsUnique, IsPrimary, Type and Ordinal_Position become text by concatenation, for
                // example true becomes True and 1 becomes "1".
                row.SetValue("IsUnique", index.GetIsUnique() + ""); //$NON-NLS-1$
                row.SetValue("IsPrimary", index.GetIsprimary() + ""); //$NON-NLS-1$
                row.SetValue("Type", index.GetType() + ""); //$NON-NLS-1$
                row.SetValue("SortOrder", index.GetSortOrder()); //$NON-NLS-1$
                row.SetValue("Ordinal_Position", index.GetOrdinal() + ""); //$NON-NLS-1$
                rowList.Add(row);
            }
            return rowList;
        }

        /// <summary>
        /// Reads the query statistics for the given connection id and entry id, either of which may
        /// be null, and turns each entry into one row.
        /// </summary>
        private ItemList<IRow> Sys_QueryStatsTable(string connectionIdInput, string id)
        {
            ItemList<IRow> results = new ItemList<IRow>();
            QueryStatisticsEntry[] entries = QueryStatisticsTable.Get(connectionIdInput, id);
            foreach (QueryStatisticsEntry entry in entries)
            {
                results.Add(convertQueryStatsEntryToRow(entry));
            }
            return results;
        }

        /// <summary>
        /// Lists replication status entries from the connection's replication store. A non-empty
        /// Query filter is parsed as SQL, and its replicate statement narrows the entries; without
        /// one, Open receives null. Info and Status are written only when present.
        /// </summary>
        private ItemList<IRow> Sys_SyncStatusTable(string queryInput)
        {
            ItemList<IRow> results = new ItemList<IRow>();
            SqlReplicateStatement replicateStatement = null;
            if (!TextHelper2.IsNullOrEmpty(queryInput))
            {
                replicateStatement = SqlParser.Parse(queryInput).GetReplicate();
            }
            // The status table is obtained for this connection and its replication store, opened
            // with the optional statement, then read with Next until Next returns false.
            ReplicateStatisticsTable table = ReplicateStatisticsTable.GetInstance(this.connection, this.connection.GetReplicationStore());
            table.Open(replicateStatement);
            while (table.Next() == true)
            {
                IRow row = RowFactory.Create();
                row.SetValue("ReplicateId", table.GetReplicateId()); //$NON-NLS-1$
                row.SetValue("Query", table.GetQuery()); //$NON-NLS-1$
                row.SetValue("Source", table.GetSource()); //$NON-NLS-1$
                row.SetValue("Destination", table.GetDestination()); //$NON-NLS-1$
                row.SetValue("Other", table.GetOther()); //$NON-NLS-1$
                // Times use an ISO-style pattern with a T separator and a zone suffix. A missing
                // time leaves the field unset.
                if (table.GetLastModTime() != null)
                {
                    row.SetValue("LastModTime", table.GetLastModTime().Format("yyyy-MM-dd'T'HH:mm:ssZ")); //$NON-NLS-1$ //$NON-NLS-2$
                }
                if (table.GetLastRunTime() != null)
                {
                    row.SetValue("LastRunTime", table.GetLastRunTime().Format("yyyy-MM-dd'T'HH:mm:ssZ")); //$NON-NLS-1$ //$NON-NLS-2$
                }
                row.SetValue("AffectedRows", table.GetAffectedRows() + ""); //$NON-NLS-1$ //$NON-NLS-2$
                if (table.GetInfo() != null)
                {
                    row.SetValue("Info", table.GetInfo()); //$NON-NLS-1$
                }
                if (table.GetStatus() != null)
                {
                    row.SetValue("Status", table.GetStatus()); //$NON-NLS-1$
                }
                results.Add(row);
            }
            return results;
        }

        /// <summary>
        /// Row builder for sys_querystats. IsRunning becomes "true" or "false", and AffectedRows is
        /// stored as text.
        /// </summary>
        private static IRow convertQueryStatsEntryToRow(QueryStatisticsEntry entry)
        {
            IRow row = RowFactory.Create();
            row.SetValue("Id", entry.Id); //$NON-NLS-1$
            row.SetValue("ConnectionId", entry.ConnectionId); //$NON-NLS-1$
            row.SetValue("Sql", entry.Sql); //$NON-NLS-1$
            row.SetValue("IsRunning", entry.IsRunning ? "true" : "false"); //$NON-NLS-1$ //$NON-NLS-2$
            // StartTime uses a space-separated pattern without a zone, unlike the sync status
            // times. A null start time stays null.
            row.SetValue("StartTime", entry.StartTime == null ? null : entry.StartTime.Format("yyyy-MM-dd HH:mm:ss")); //$NON-NLS-1$ //$NON-NLS-2$
            row.SetValue("AffectedRows", entry.AffectedRows + ""); //$NON-NLS-1$ //$NON-NLS-2$
            return row;
        }

        /// <summary>
        /// Every layout builder follows one pattern. Under lockHolder it builds the static list on
        /// the first call, numbering columns from 0 in the order added, then wraps a typed array of
        /// the list in a new ColumnSet. All layouts use catalog EvdeFen and schema Excel.
        /// sys_catalogs has only CatalogName.
        /// </summary>
        private ColumnSet Sys_CatalogsColumn()
        {
            lock (lockHolder)
            {
                if (sys_catalogsColumns == null)
                {
                    sys_catalogsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_catalogsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_catalogs", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_catalogsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Two columns, CatalogName and SchemaName, at ordinals 0 and 1, matching the fields
        /// ListSchemasInfo writes.
        /// </summary>
        private ColumnSet Sys_SchemasColumn()
        {
            lock (lockHolder)
            {
                if (sys_schemasColumns == null)
                {
                    sys_schemasColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_schemasColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_schemas", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_schemasColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_schemas", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_schemasColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Six fixed columns at ordinals 0 to 5, then one string column per entry in the union of
        /// table and view extras, so the first extra gets ordinal 6.
        /// </summary>
        private ColumnSet Sys_TablesViewsColumn()
        {
            lock (lockHolder)
            {
                if (sys_tablesviewsColumns == null)
                {
                    sys_tablesviewsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    // Called while lockHolder is held, so both Ensure methods it runs also execute
                    // under that lock. This also stores the union in customizedSysViewsOrTables.
                    customizedSysViewsOrTables = CustomizedSysViewsOrTables();
                    if (customizedSysViewsOrTables != null)
                    {
                        foreach (CustomizedColumn info in customizedSysViewsOrTables)
                        {
                            sys_tablesviewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tablesviews", info.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                        }
                    }
                }
            }
            return new ColumnSet(sys_tablesviewsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Five fixed columns, then the sys_tables extras, parsed once by EnsureCustomizedSysTables
        /// inside the lock. Description is the only column here given a non-null tenth argument.
        /// </summary>
        private ColumnSet Sys_TablesColumn()
        {
            lock (lockHolder)
            {
                if (sys_tablesColumns == null)
                {
                    sys_tablesColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", "Description", "512", ordinal++, "string", false, true, "true", "", "", "", false, null, false));
                    EnsureCustomizedSysTables();
                    if (customizedSysTables != null)
                    {
                        foreach (CustomizedColumn info in customizedSysTables)
                        {
                            sys_tablesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_tables", info.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                        }
                    }
                }
            }
            return new ColumnSet(sys_tablesColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Six fixed columns, IsUpdateable among them, then the sys_views extras parsed once by
        /// EnsureCustomizedSysViews.
        /// </summary>
        private ColumnSet Sys_ViewsColumn()
        {
            lock (lockHolder)
            {
                if (sys_viewsColumns == null)
                {
                    sys_viewsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "TableType", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", "IsUpdateable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    EnsureCustomizedSysViews();
                    if (customizedSysViews != null)
                    {
                        foreach (CustomizedColumn info in customizedSysViews)
                        {
                            sys_viewsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_views", info.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                        }
                    }
                }
            }
            return new ColumnSet(sys_viewsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Ten string columns matching the fields that Sys_InformationTable fills from
        /// ProviderSettings.
        /// </summary>
        private ColumnSet Sys_InformationColumn()
        {
            lock (lockHolder)
            {
                if (sys_informationColumns == null)
                {
                    sys_informationColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "Product", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "Version", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "Datasource", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "NodeId", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "HelpURL", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "License", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "Location", "4096", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "Environment", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "DataSyncVersion", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_informationColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_information", "DataSyncCategory", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_informationColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// The extras are parsed before DataTableColumns runs, because that method appends whatever
        /// list it is given.
        /// </summary>
        private ColumnSet Sys_TableColumnsColumn()
        {
            lock (lockHolder)
            {
                if (sys_tablecolumnsColumns == null)
                {
                    sys_tablecolumnsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    EnsureCustomizedSysTableColumns();
                    DataTableColumns(sys_tablecolumnsColumns, "EvdeFen", "Excel", "sys_tablecolumns", customizedSysTableColumns);
                }
            }
            return new ColumnSet(sys_tablecolumnsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Same as the sys_tablecolumns layout, but with the view-column extras.
        /// </summary>
        private ColumnSet Sys_ViewColumnsColumn()
        {
            lock (lockHolder)
            {
                if (sys_viewcolumnsColumns == null)
                {
                    sys_viewcolumnsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    EnsureCustomizedSysViewColumns();
                    DataTableColumns(sys_viewcolumnsColumns, "EvdeFen", "Excel", "sys_viewcolumns", customizedSysViewColumns);
                }
            }
            return new ColumnSet(sys_viewcolumnsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Appends 18 fixed columns at ordinals 0 to 17, then IsPseudoColumn at 18 with a header
        /// set, then one string column per extra starting at ordinal 19. The field names match
        /// those ListTableColumnsInfo writes into each row.
        /// </summary>
        private static void DataTableColumns(ItemList<EvdeFen.Sql.ColumnInfo> columnsList, string catalogname, string schemaname, string tablename, ItemList<CustomizedColumn> extraInfoCols)
        {
            int ordinal = 0;
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "NumericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "Description", "1024", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsAutoIncrement", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsGeneratedColumn", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsReadOnly", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsHidden", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
            columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));

            // IsPseudoColumn is the only column created through CreateColumnWithHeaders. It
            // carries an IsPseudoColumn=true header.
            StatusHeader flags = new StatusHeader();
            flags.Set("IsPseudoColumn", "true");
            columnsList.Add(ColumnTypeNames.CreateColumnWithHeaders(catalogname, schemaname, tablename, "IsPseudoColumn", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false, false, null, flags));

            if (extraInfoCols != null)
            {
                foreach (CustomizedColumn info in extraInfoCols)
                {
                    columnsList.Add(ColumnTypeNames.CreateColumn(catalogname, schemaname, tablename, info.Name, "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
        }

        /// <summary>
        /// Four columns, Id, Batch, Operation and Message: the fields Sys_IdentityTable writes.
        /// </summary>
        private ColumnSet Sys_IdentityColumn()
        {
            lock (lockHolder)
            {
                if (sys_identityColumns == null)
                {
                    sys_identityColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_identityColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_identity", "Id", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_identityColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_identity", "Batch", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_identityColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_identity", "Operation", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_identityColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_identity", "Message", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_identityColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Ten columns. Type and Ordinal_Position are declared short, while their row values are
        /// written as text.
        /// </summary>
        private ColumnSet Sys_IndexesColumn()
        {
            lock (lockHolder)
            {
                if (sys_indexesColumns == null)
                {
                    sys_indexesColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "IndexName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "ColumnName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "IsUnique", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "IsPrimary", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "Type", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "SortOrder", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_indexesColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_indexes", "Ordinal_Position", "12", ordinal++, "short", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_indexesColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Five columns for sys_procedures, in the order ListProceduresInfo writes them.
        /// </summary>
        private ColumnSet Sys_ProceduresColumn()
        {
            lock (lockHolder)
            {
                if (sys_proceduresColumns == null)
                {
                    sys_proceduresColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_proceduresColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedures", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_proceduresColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedures", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_proceduresColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedures", "ProcedureName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_proceduresColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedures", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_proceduresColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedures", "ProcedureType", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_proceduresColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Fifteen columns whose names match the fields ListProcedureParametersInfo writes.
        /// </summary>
        private ColumnSet Sys_ProcedureParametersColumn()
        {
            lock (lockHolder)
            {
                if (sys_procedureparametersColumns == null)
                {
                    sys_procedureparametersColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "ProcedureName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "Direction", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "DataType", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "DataTypeName", "32", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "NumericPrecision", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "Length", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "NumbericScale", "5", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "IsNullable", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "IsRequired", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "IsArray", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "Description", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_procedureparametersColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_procedureparameters", "Ordinal", "12", ordinal++, "int", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_procedureparametersColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Twelve columns: four for the column's location, the IsKey and IsForeignKey flags, then
        /// the key names and the referenced catalog, schema, table and column filled for use cases
        /// 2 to 4.
        /// </summary>
        private ColumnSet Sys_KeyColumnsColumn()
        {
            lock (lockHolder)
            {
                if (sys_keycolumnsColumns == null)
                {
                    sys_keycolumnsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "CatalogName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "SchemaName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "TableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "IsKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "IsForeignKey", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "PrimaryKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ForeignKeyName", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ReferencedCatalogName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ReferencedSchemaName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ReferencedTableName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_keycolumnsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_keycolumns", "ReferencedColumnName", "512", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_keycolumnsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Nine columns, in the same order in which the session rows built in ExecuteQuery supply
        /// their first nine values.
        /// </summary>
        private ColumnSet Sys_ConnectionPropertiesColumn()
        {
            lock (lockHolder)
            {
                if (sys_connection_propsColumns == null)
                {
                    sys_connection_propsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "ShortDescription", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Type", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Values", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Default", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Category", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Required", "3", ordinal++, "boolean", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "Value", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_connection_propsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_connection_props", "IsSessionProperty", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_connection_propsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Upper-case NAME and VALUE, matching AddRow. sys_options instead uses Name and Value
        /// through AddOptionRow.
        /// </summary>
        private ColumnSet Sys_SqlInfoColumn()
        {
            lock (lockHolder)
            {
                if (sys_sqlinfoColumns == null)
                {
                    sys_sqlinfoColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_sqlinfoColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_sqlinfo", "NAME", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_sqlinfoColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_sqlinfo", "VALUE", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_sqlinfoColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Five columns, with StartTime declared timestamp and AffectedRows declared long.
        /// </summary>
        private ColumnSet Sys_QueryStatsColumn()
        {
            lock (lockHolder)
            {
                if (sys_querystatsColumns == null)
                {
                    sys_querystatsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_querystatsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_querystats", "Id", "255", ordinal++, "string", true, true, null, "", "", "", false, null, false));
                    sys_querystatsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_querystats", "Sql", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_querystatsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_querystats", "StartTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    sys_querystatsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_querystats", "IsRunning", "3", ordinal++, "boolean", false, false, null, "", "", "", false, null, false));
                    sys_querystatsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_querystats", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_querystatsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Ten columns. LastModTime and LastRunTime are declared timestamp and receive the
        /// formatted text from Sys_SyncStatusTable.
        /// </summary>
        private ColumnSet Sys_SyncStatusColumn()
        {
            lock (lockHolder)
            {
                if (sys_syncstatusColumns == null)
                {
                    sys_syncstatusColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "ReplicateId", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Source", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Destination", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Query", "4000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "LastModTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "LastRunTime", "255", ordinal++, "timestamp", false, true, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Status", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Info", "255", ordinal++, "string", false, false, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "AffectedRows", "255", ordinal++, "long", false, false, null, "", "", "", false, null, false));
                    sys_syncstatusColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_syncstatus", "Other", "4000", ordinal++, "string", true, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_syncstatusColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /// <summary>
        /// Two columns, Name and Value, filled through AddOptionRow.
        /// </summary>
        private ColumnSet Sys_OptionsColumn()
        {
            lock (lockHolder)
            {
                if (sys_optionsColumns == null)
                {
                    sys_optionsColumns = new ItemList<EvdeFen.Sql.ColumnInfo>();
                    int ordinal = 0;
                    sys_optionsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_options", "Name", "255", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                    sys_optionsColumns.Add(ColumnTypeNames.CreateColumn("EvdeFen", "Excel", "sys_options", "Value", "2000", ordinal++, "string", false, true, null, "", "", "", false, null, false));
                }
            }
            return new ColumnSet(sys_optionsColumns.ToTypedArray(typeof(EvdeFen.Sql.ColumnInfo)));
        }

        /**
		 * Gets (if applicable) the name of the primary key column of this table for identity tracking.
		 */
        public static string FindKeyColumnName(EvdeFen.Sql.SqlTable tableInfo, EvdeFen.Sql.IDataConnection connection)
        {
            // Returns the first column the connection marks as a key. It returns an empty string
            // when the table is null, has no key column, or its columns cannot be read. Every
            // exception is swallowed, so this lookup never makes identity reporting throw.
            string id = "";
            try
            {
                if (tableInfo != null)
                {
                    EvdeFen.Sql.ColumnInfo[] columns = connection.GetColumns(tableInfo.GetCatalog(), tableInfo.GetSchema(), tableInfo.GetName());
                    foreach (EvdeFen.Sql.ColumnInfo col in columns)
                    {
                        if (col.GetIsKey() == true)
                        {
                            id = col.GetColumnName();
                            break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {

            }

            return id;
        }

        /// <summary>
        /// Reads a string-array option whose entries have the form Flag=Value and builds one
        /// CustomizedColumn per entry. For example, Owner=owner_id gives Name Owner and Value
        /// owner_id. A null option gives an empty list; a malformed entry throws.
        /// </summary>
        private static ItemList<CustomizedColumn> ParseCustomizedColumns(EvdeFen.Sql.DbOptions option)
        {
            /// Ex: "Flag=Value,Flag=Value,..."
            string[] value = ExcelOperations.OptionBuilder.GetConfigAsStringArray(option);
            ItemList<CustomizedColumn> infos;
            if (value == null)
            {
                infos = new ItemList<CustomizedColumn>();
            }
            else
            {
                ItemList<CustomizedColumn> list = new ItemList<CustomizedColumn>();
                foreach (string v in value)
                {
                    EvdeFen.Sql.SqlTokenizer tokenizer = new EvdeFen.Sql.SqlTokenizer(v);
                    try
                    {
                        string flag = tokenizer.NextToken().Value;
                        tokenizer.EnsureNextToken("=");
                        string flagValue = tokenizer.NextToken().Value;
                        // Any token after the value makes the entry invalid. That error, and any
                        // tokenizer error, is rethrown as an ExcelException carrying the original
                        // message.
                        if (!tokenizer.EOF())
                        {
                            throw new ExcelException("ParseReference", LicenseExceptionFactory.Format("CustomizedSysTableOrViewColumns value is invalid.")); //$NON-NLS-1$
                        }
                        // An entry where either side is empty is dropped without an error.
                        if (!TextHelper2.IsNullOrEmpty(flag) && !TextHelper2.IsNullOrEmpty(flagValue))
                        {
                            list.Add(new CustomizedColumn(flag, flagValue));
                        }
                    }
                    catch (System.Exception ex)
                    {
                        throw new ExcelException("", TextHelper2.GetMessage(ex), ex);
                    }
                }
                infos = list;
            }
            return infos;
        }

        /// <summary>
        /// Keeps the rows whose field key matches leftVal; rightOp holds the operator. With LIKE,
        /// leftVal is converted to a regex. With =, the values are compared with SameText. Any
        /// other operator matches nothing, so the result is empty. Rows with no value for key are
        /// dropped. For example, NAME = 'COUNT' keeps the COUNT row.
        /// </summary>
        private static ItemList<IRow> FilteredOutFields(string key, string rightOp, string leftVal, ItemList<IRow> tableStructure)
        {
            ItemList<IRow> results = new ItemList<IRow>();
            foreach (IRow row in tableStructure)
            {
                string val = row.GetValue(key);
                if (val != null)
                {
                    bool match = false;
                    if (TextHelper.SameText(rightOp, "LIKE"))
                    {
                        match = PatternMatcher.IsMatch(val, TextHelper2.LikeToRegex(leftVal));
                    }
                    else if (rightOp.Equals("="))
                    {
                        match = TextHelper.SameText(val, leftVal);
                    }
                    if (match)
                    {
                        results.Add(row);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Builds every sys_sqlinfo row, then applies one comparison when the WHERE clause is a
        /// single SqlCriteria with a column on the left, an operator and a right side. Any other
        /// shape, including no WHERE clause, returns every row. A failure while evaluating or
        /// matching becomes an ExcelException.
        /// </summary>
        private ItemList<IRow> Sys_SqlInfoTable(EvdeFen.Sql.SqlConditionNode where, ExcelDataConnection connection)
        {
            ItemList<IRow> results = CreateTable(connection);
            if (where is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria sqlWhere = (EvdeFen.Sql.SqlCriteria)where;
                if (sqlWhere.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && sqlWhere.GetOperatorAsString() != null && sqlWhere.GetRight() != null)
                {
                    try
                    {
                        return FilteredOutFields(sqlWhere.GetResolvedLeftName(), sqlWhere.GetOperatorAsString(), sqlWhere.GetRight().Evaluate().GetValueAsString(null), results);
                    }
                    catch (System.Exception ex)
                    {
                        throw new ExcelException("", ErrorMessageBuilder.Build(ex), ex);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Same single-comparison filtering as Sys_SqlInfoTable, applied to the option rows.
        /// </summary>
        private static ItemList<IRow> Sys_OptionsTable(EvdeFen.Sql.SqlConditionNode where)
        {
            ItemList<IRow> results = Sys_OptionsTable();
            if (where is EvdeFen.Sql.SqlCriteria)
            {
                EvdeFen.Sql.SqlCriteria sqlWhere = (EvdeFen.Sql.SqlCriteria)where;
                if (sqlWhere.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && sqlWhere.GetOperatorAsString() != null && sqlWhere.GetRight() != null)
                {
                    try
                    {
                        return FilteredOutFields(sqlWhere.GetResolvedLeftName(), sqlWhere.GetOperatorAsString(), sqlWhere.GetRight().Evaluate().GetValueAsString(null), results);
                    }
                    catch (System.Exception ex)
                    {
                        throw new ExcelException("", ErrorMessageBuilder.Build(ex), ex);
                    }
                }
            }
            return results;
        }

        /// <summary>
        /// Always returns one row. Each field is read from ProviderSettings under the same name as
        /// its column.
        /// </summary>
        private ItemList<IRow> Sys_InformationTable()
        {
            ItemList<IRow> results = new ItemList<IRow>();

            IRow info = RowFactory.Create();
            info.SetValue("Product", ProviderSettings.GetSettingValue("Product")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("Version", ProviderSettings.GetSettingValue("Version")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("Datasource", ProviderSettings.GetSettingValue("Datasource")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("NodeId", ProviderSettings.GetSettingValue("NodeId")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("HelpURL", ProviderSettings.GetSettingValue("HelpURL")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("License", ProviderSettings.GetSettingValue("License")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("Location", ProviderSettings.GetSettingValue("Location")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("Environment", ProviderSettings.GetSettingValue("Environment")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("DataSyncVersion", ProviderSettings.GetSettingValue("DataSyncVersion")); //$NON-NLS-1$ //$NON-NLS-2$
            info.SetValue("DataSyncCategory", ProviderSettings.GetSettingValue("DataSyncCategory")); //$NON-NLS-1$ //$NON-NLS-2$
            results.Add(info);

            return results;
        }

        /**
		 * Create the sys_sqlinfo rows from connection data.
		 */
        private ItemList<IRow> CreateTable(ExcelDataConnection connection)
        {
            // Builds the sys_sqlinfo name/value rows from the connection's capabilities and
            // options, in a fixed order. A VALUE may be null where the option is unset and has a
            // null default.
            ItemList<IRow> t = new ItemList<IRow>();
            string aggsSupported = ""; //$NON-NLS-1$
            // Aggregate names are listed only with the aggs capability. Without it the value is an
            // empty string, not NO.
            if (HasOption("aggs"))
            {
                aggsSupported = "AVG, COUNT, MAX, MIN, SUM, DISTINCT"; //$NON-NLS-1$
            }
            t.Add(AddRow("AGGREGATE_FUNCTIONS", aggsSupported));

            t.Add(AddRow("COUNT", HasOption("count") ? "YES" : "NO"));

            // The quote characters default to [ and ] when the options are unset.
            t.Add(AddRow("IDENTIFIER_QUOTE_OPEN_CHAR", (connection.GetOptionString(EvdeFen.Sql.DbOptions.IdentifierOpenQuote, "["))));

            t.Add(AddRow("IDENTIFIER_QUOTE_CLOSE_CHAR", (connection.GetOptionString(EvdeFen.Sql.DbOptions.IdentifierCloseQuote, "]"))));
            // Operators are joined with a comma and a space, so =, < and > give "=, <, >". A null
            // operator list leaves the value empty.
            TextBuilder opListBuffer = new TextBuilder();
            if (GetSQLOperators() != null)
            {
                string[] opList = GetSQLOperators();
                foreach (string op in opList)
                {
                    if (opListBuffer.GetLength() > 0)
                    {
                        opListBuffer.Append(", ");
                    }
                    opListBuffer.Append(op);
                }
            }
            t.Add(AddRow("SUPPORTED_OPERATORS", opListBuffer.ToString()));
            string groupBySupported = "NO";
            // With groupby, the value is EQUALS_SELECT, or NO_RELATION when groupbynorelation is
            // present, and groupbycollate appends SQL_GB_COLLATE. For example, groupby plus
            // groupbycollate gives EQUALS_SELECT, SQL_GB_COLLATE. Without groupby the value is NO.
            if (HasOption("groupby"))
            {
                groupBySupported = "";
                if (HasOption("groupbynorelation"))
                {
                    groupBySupported = "NO_RELATION";
                }
                else
                {
                    groupBySupported = "EQUALS_SELECT";
                }
                if (HasOption("groupbycollate"))
                {
                    groupBySupported += ", SQL_GB_COLLATE";
                }
            }
            t.Add(AddRow("GROUP_BY", groupBySupported));

            string innerJoinOps = "";
            // joins takes precedence over joinsfull when both are present. With neither,
            // OJ_CAPABILITIES and OUTER_JOINS are both NO.
            if (HasOption("joins"))
            {
                innerJoinOps = "LEFT, RIGHT, FULL, INNER";
            }
            else if (HasOption("joinsfull"))
            {
                innerJoinOps = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
            }
            t.Add(AddRow("OJ_CAPABILITIES", (HasOption("joins") || HasOption("joinsfull")) ? innerJoinOps : "NO"));

            t.Add(AddRow("OUTER_JOINS", HasOption("joins") || HasOption("joinsfull") ? "YES" : "NO"));

            string subquerySupport = "";
            // subqueries likewise takes precedence over subqueriesfull, and the value is NO when
            // neither is present.
            if (HasOption("subqueries"))
            {
                subquerySupport = "COMPARISON, EXISTS, IN";
            }
            else if (HasOption("subqueriesfull"))
            {
                subquerySupport = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
            t.Add(AddRow("SUBQUERIES", HasOption("subqueries") || HasOption("subqueriesfull") ? subquerySupport : "NO"));

            t.Add(AddRow("STRING_FUNCTIONS", GetStringFunctions()));

            t.Add(AddRow("NUMERIC_FUNCTIONS", GetNumericFunctions()));

            t.Add(AddRow("TIMEDATE_FUNCTIONS", GetTimeDateFunctions()));

            // These option-backed rows pass null defaults, so their VALUE is null when the option
            // is unset.
            t.Add(AddRow("REPLICATION_SKIP_TABLES", (connection.GetOptionString(EvdeFen.Sql.DbOptions.ReplicationSkipTables, null))));

            t.Add(AddRow("REPLICATION_TIMECHECK_COLUMNS", (connection.GetOptionString(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, null))));

            t.Add(AddRow("IDENTIFIER_PATTERN", (connection.GetOptionString(EvdeFen.Sql.DbOptions.IdentifierPattern, null))));

            t.Add(AddRow("DDL_CAPABILITIES", connection.GetOptionString(EvdeFen.Sql.DbOptions.DDLCapabilities, "")));

            t.Add(AddRow("DML_CAPABILITIES", connection.GetOptionString(EvdeFen.Sql.DbOptions.DMLCapabilities, null)));

            t.Add(AddRow("SUPPORT_TRANSACTION", connection.GetOptionBoolean(EvdeFen.Sql.DbOptions.SupportTransaction, false) ? "YES" : "NO"));

            // DIALECT is added only when the option holds something other than a Dialect object;
            // that value is then cast to string.
            object dialectObject = connection.GetOptionValue(EvdeFen.Sql.DbOptions.Dialect);
            if (dialectObject != null && !(dialectObject is EvdeFen.Sql.Dialect))
            {
                t.Add(AddRow("DIALECT", (string)dialectObject));
            }

            t.Add(AddRow("KEY_PROPERTIES", (connection.GetOptionString(EvdeFen.Sql.DbOptions.KeyProperties, null))));

            t.Add(AddRow("SUPPORTS_MULTIPLE_SCHEMAS", connection.GetOptionBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) ? "YES" : "NO"));
            t.Add(AddRow("SUPPORTS_MULTIPLE_CATALOGS", connection.GetOptionBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) ? "YES" : "NO"));

            t.Add(AddRow("DataSyncVersion".ToUpper(), ProviderSettings.GetSettingValue("DataSyncVersion")));
            t.Add(AddRow("DataSyncCategory".ToUpper(), ProviderSettings.GetSettingValue("DataSyncCategory")));
            // Written as "true" or "false" rather than YES or NO, unlike the surrounding rows.
            t.Add(AddRow("SUPPORTSENHANCEDSQL", CheckSupportEnhancedSQL(connection) ? "true" : "false"));

            // YES if any one of the bulk insert, bulk update or bulk delete capabilities is
            // present.
            t.Add(AddRow("SUPPORTS_BATCH_OPERATIONS", (connection.HasCapability("bulkinsert") || connection.HasCapability("bulkupdate") || connection.HasCapability("bulkdelete")) ? "YES" : "NO"));

            t.Add(AddRow("SQL_CAP", GetSupportedSqlFunctions()));

            // The option value is cast straight to string, with no default.
            t.Add(AddRow("PREFERRED_CACHE_OPTIONS", (string)connection.GetDbOption(EvdeFen.Sql.DbOptions.PreferredCacheOptions)));

            // Read through the OptionBuilder configuration rather than the connection, with false
            // as the default.
            t.Add(AddRow("ENABLE_EF_ADVANCED_QUERY", ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.EnableEFAdvancedQuery, false) ? "YES" : "NO"));

            return t;
        }

        /// <summary>
        /// Lists every DbOptions value that has a configured value of type string, bool, int or
        /// string array. Arrays are joined with commas and no spaces, so {"a","b"} gives a,b. Unset
        /// options and values of other types produce no row. Name is the enum member's name.
        /// </summary>
        private static ItemList<IRow> Sys_OptionsTable()
        {
            ItemList<IRow> t = new ItemList<IRow>();
            // Enum.GetValues yields every member of DbOptions, and each member is asked for its
            // configured value in turn.
            System.Array dbOptions = System.Enum.GetValues(typeof(EvdeFen.Sql.DbOptions));
            if (dbOptions != null)
            {
                for (int i = 0; i < dbOptions.Length; i++)
                {
                    EvdeFen.Sql.DbOptions opt = (EvdeFen.Sql.DbOptions)(dbOptions.GetValue(i));
                    Object r = ExcelOperations.OptionBuilder.GetConfigAsObject(opt);
                    if (r != null)
                    {
                        // ToString is used here, so bool values appear as True or False and ints
                        // as decimal text.
                        if (r is string || r is bool || r is int)
                        {
                            t.Add(AddOptionRow(System.Enum.GetName(typeof(EvdeFen.Sql.DbOptions), opt), r.ToString()));
                        }
                        else if (r is string[])
                        {
                            TextBuilder b = new TextBuilder();
                            string[] values = (string[])r;
                            for (int c = 0; c < values.Length; c++)
                            {
                                if (c != 0)
                                {
                                    b.Append(",");
                                }
                                b.Append(values[c]);
                            }
                            t.Add(AddOptionRow(System.Enum.GetName(typeof(EvdeFen.Sql.DbOptions), opt), b.ToString()));
                        }
                    }
                }
            }
            return t;
        }

        /// <summary>
        /// Walks the data access chain from GetDataAccess through GetNext until it reaches null.
        /// Returns true when any link in the chain is a ResultSetDataAccess. Exceptions from
        /// GetNext are swallowed.
        /// </summary>
        private static bool CheckSupportEnhancedSQL(ExcelDataConnection connection)
        {
            bool enhSql = false;
            EvdeFen.Sql.IDataAccess da = connection.GetDataAccess();
            while (da != null)
            {
                if (da is ResultSetDataAccess)
                {
                    enhSql = true;
                }
                try
                {
                    da = da.GetNext();
                }
                catch (System.Exception)
                {
                }
            }
            return enhSql;
        }

        /// <summary>
        /// Returns the operation names from ProviderSettings unchanged.
        /// </summary>
        private static string GetSupportedSqlFunctions()
        {
            String lSupportedSQLClientAPIsStr = ProviderSettings.GetSqlOperationNames();
            return lSupportedSQLClientAPIsStr;
        }

        /// <summary>
        /// A configured list is trimmed, upper-cased and re-joined with commas and no spaces, so
        /// "left, concat" gives LEFT,CONCAT. An empty or missing option gives the built-in list.
        /// </summary>
        private static string GetStringFunctions()
        {
            String configValue = ExcelOperations.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.StringFunctions);
            if (!TextHelper2.IsNullOrEmpty(configValue))
            {
                TextBuilder output = new TextBuilder();
                string[] values = TextHelper2.Split(configValue, ',');
                foreach (String value in values)
                {
                    String v = value.Trim();
                    if (output.GetLength() > 0)
                    {
                        output.Append(",");
                    }
                    output.Append(v.ToUpper());
                }
                return output.ToString();
            }
            else
            {
                return "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE," +
                        "RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING";
            }
        }

        /// <summary>
        /// Same steps as GetStringFunctions, for the NumericFunctions option and its own default
        /// list.
        /// </summary>
        private static string GetNumericFunctions()
        {
            String configValue = ExcelOperations.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.NumericFunctions);
            if (!TextHelper2.IsNullOrEmpty(configValue))
            {
                TextBuilder output = new TextBuilder();
                string[] values = TextHelper2.Split(configValue, ',');
                foreach (String value in values)
                {
                    String v = value.Trim();
                    if (output.GetLength() > 0)
                    {
                        output.Append(",");
                    }
                    output.Append(v.ToUpper());
                }
                return output.ToString();
            }
            else
            {
                return "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR," +
                        "LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN";
            }
        }

        /// <summary>
        /// Same steps, for the TimeDateFunctions option. The default list has four functions.
        /// </summary>
        private static String GetTimeDateFunctions()
        {
            String configValue = ExcelOperations.OptionBuilder.GetConfigAsString(EvdeFen.Sql.DbOptions.TimeDateFunctions);
            if (!TextHelper2.IsNullOrEmpty(configValue))
            {
                TextBuilder output = new TextBuilder();
                string[] values = TextHelper2.Split(configValue, ',');
                foreach (String value in values)
                {
                    String v = value.Trim();
                    if (output.GetLength() > 0)
                    {
                        output.Append(",");
                    }
                    output.Append(v.ToUpper());
                }
                return output.ToString();
            }
            else
            {
                return "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR";
            }
        }

        /// <summary>
        /// Row shape for sys_sqlinfo, with upper-case NAME and VALUE fields.
        /// </summary>
        private static IRow AddRow(string name, string value)
        {
            IRow row = RowFactory.Create();
            row.SetValue("NAME", name); //$NON-NLS-1$
            row.SetValue("VALUE", value); //$NON-NLS-1$
            return row;
        }

        /// <summary>
        /// Row shape for sys_options, with Name and Value fields.
        /// </summary>
        private static IRow AddOptionRow(string name, string value)
        {
            IRow row = RowFactory.Create();
            row.SetValue("Name", name); //$NON-NLS-1$
            row.SetValue("Value", value); //$NON-NLS-1$
            return row;
        }

        /// <summary>
        /// Capability check against the instance connection. CreateTable is the only caller.
        /// </summary>
        private bool HasOption(string key)
        {
            bool result = connection.HasCapability(key);
            return result;
        }

        /// <summary>
        /// Returns "true" or "false". A given type replaces the table's own TableType. A VIEW
        /// defaults to false and every other type to true, and an IsUpdateable extra-info value
        /// overrides that default. For example, a TABLE with extra info false gives "false", and a
        /// view with none gives "false".
        /// </summary>
        private static string GetTableUpdatable(EvdeFen.Sql.TableInfo table, string tableType)
        {
            if (TextHelper2.IsNullOrEmpty(tableType))
            {
                tableType = table.GetTableType();
            }
            bool staticResult;
            if (TextHelper2.EqualsIgnoreCase("VIEW", tableType))
            {
                staticResult = false;
            }
            else
            {
                staticResult = true;
            }
            String value = TextHelper2.ToBoolean(table.GetExtraInfo("IsUpdateable"), staticResult) ? "true" : "false";
            return value;
        }

        /// <summary>
        /// May return null; CreateTable then writes an empty SUPPORTED_OPERATORS value.
        /// </summary>
        private static string[] GetSQLOperators()
        {
            String[] result = ProviderSettings.GetComparisonOperators();
            return result;
        }

        /// <summary>
        /// Builds FK_table_column_REF_jointable_joincolumn. The referencing catalog and schema are
        /// inserted only when SupportsMultipleCatalogs or SupportsMultipleSchemas, respectively, is
        /// on and the name is non-empty. The join catalog and join schema are both gated on
        /// SupportsMultipleCatalogs. With only catalogs on, catalog Main on both sides and empty
        /// schemas: FK_Main_Orders_CustomerId_REF_Main_Customers_Id.
        /// </summary>
        private static string GetFKName(EvdeFen.Sql.ColumnInfo reftableValues, string joinColCatalog, string joinColSchema, string joinTableName, string joinColumnName)
        {
            TextBuilder builder = new TextBuilder();
            builder.Append("FK");
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !TextHelper2.IsNullOrEmpty(reftableValues.GetCatalogName()))
            {
                builder.Append("_").Append(reftableValues.GetCatalogName());
            }
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas, false) && !TextHelper2.IsNullOrEmpty(reftableValues.GetSchemaName()))
            {
                builder.Append("_").Append(reftableValues.GetSchemaName());
            }
            builder.Append("_").Append(reftableValues.GetTableName());
            builder.Append("_").Append(reftableValues.GetColumnName());
            builder.Append("_REF");
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !TextHelper2.IsNullOrEmpty(joinColCatalog))
            {
                builder.Append("_").Append(joinColCatalog);
            }
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !TextHelper2.IsNullOrEmpty(joinColSchema))
            {
                builder.Append("_").Append(joinColSchema);
            }
            builder.Append("_").Append(joinTableName);
            builder.Append("_").Append(joinColumnName);
            String value = builder.ToString();
            return value;
        }

        /// <summary>
        /// Builds PK_, then the optional catalog and schema, then table and column for the
        /// referenced column. Catalog and schema are both gated on SupportsMultipleCatalogs and on
        /// non-empty values, so with the option off the name is PK_Customers_Id.
        /// </summary>
        private static string GetPKName(string joinColCatalog, string joinColSchema, string joinTableName, string joinColumnName)
        {
            TextBuilder pkBuilder = new TextBuilder();
            pkBuilder.Append("PK");
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !TextHelper2.IsNullOrEmpty(joinColCatalog))
            {
                pkBuilder.Append("_").Append(joinColCatalog);
            }
            if (ExcelOperations.OptionBuilder.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.SupportsMultipleCatalogs, false) && !TextHelper2.IsNullOrEmpty(joinColSchema))
            {
                pkBuilder.Append("_").Append(joinColSchema);
            }
            pkBuilder.Append("_").Append(joinTableName);
            pkBuilder.Append("_").Append(joinColumnName);
            String value = pkBuilder.ToString();
            return value;
        }

        /// <summary>
        /// Merges the two extra lists: table entries first, then view entries whose Name is not
        /// already present. For example, tables [Owner] and views [Owner, Query] give Owner from
        /// the tables plus Query. Both lists are parsed here first if they have not been yet.
        /// </summary>
        private static ItemList<CustomizedColumn> CustomizedSysViewsOrTables()
        {
            EnsureCustomizedSysTables();
            EnsureCustomizedSysViews();
            ItemList<CustomizedColumn> returnValue = new ItemList<CustomizedColumn>();
            foreach (CustomizedColumn info in customizedSysTables)
            {
                returnValue.Add(info);
            }
            foreach (CustomizedColumn info in customizedSysViews)
            {
                bool found = false;
                foreach (CustomizedColumn returnValueInfo in returnValue)
                {
                    if (returnValueInfo.HasSameName(info))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    returnValue.Add(info);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Lazy one-time parse. The Ensure methods take no lock themselves; every caller reaches
        /// them from inside a Sys_*Column builder that holds lockHolder.
        /// </summary>
        private static void EnsureCustomizedSysTables()
        {
            if (customizedSysTables == null)
            {
                customizedSysTables = ParseCustomizedColumns(EvdeFen.Sql.DbOptions.CustomizedSysTables);
            }
        }

        /// <summary>
        /// Same lazy parse, for the CustomizedSysViews option.
        /// </summary>
        private static void EnsureCustomizedSysViews()
        {
            if (customizedSysViews == null)
            {
                customizedSysViews = ParseCustomizedColumns(EvdeFen.Sql.DbOptions.CustomizedSysViews);
            }
        }

        /// <summary>
        /// Same lazy parse, for the CustomizedSysTableColumns option.
        /// </summary>
        private static void EnsureCustomizedSysTableColumns()
        {
            if (customizedSysTableColumns == null)
            {
                customizedSysTableColumns = ParseCustomizedColumns(EvdeFen.Sql.DbOptions.CustomizedSysTableColumns);
            }
        }

        /// <summary>
        /// Same lazy parse, for the CustomizedSysViewColumns option.
        /// </summary>
        private static void EnsureCustomizedSysViewColumns()
        {
            if (customizedSysViewColumns == null)
            {
                customizedSysViewColumns = ParseCustomizedColumns(EvdeFen.Sql.DbOptions.CustomizedSysViewColumns);
            }
        }

        /**
		 * Retrieves the value of the designated column from the search criteria.
		 */
        private string GetFilterValue(EvdeFen.Sql.SqlQueryStatement sqlSelectStatement, String value, EvdeFen.Sql.QueryParameterCollection parameters)
        {
            // Plain filter lookup with fallback false. It applies the same alias matching as
            // GetSearchColumnValue.
            String result = GetSearchColumnValue(sqlSelectStatement, value, parameters, false);
            return result;
        }

        /**
		 * Retrieves the value of the designated column from the search criteria.
		 * Looks up the column by alias or name; if no value is found for the column name,
		 * retrieves the value of the alias.
		 */
        private string GetSearchColumnValue(EvdeFen.Sql.SqlQueryStatement sqlSelectStatement, String value, EvdeFen.Sql.QueryParameterCollection parameters, bool fallback)
        {
            // Starts from the requested name. If a selected column has that alias or name, its
            // column name and alias are used instead. The filter is looked up first by column
            // name, then by alias when nothing was found and the two differ. For example, SELECT
            // TableName AS tn looks for a filter on TableName and, failing that, on tn.
            String matchingColumn = value;
            String matchingName = value;
            foreach (EvdeFen.Sql.SqlColumn col in sqlSelectStatement.GetColumns())
            {
                if (TextHelper.SameText(value, col.GetAlias()) || TextHelper.SameText(value, col.GetColumnName()))
                {
                    matchingColumn = col.GetColumnName();
                    matchingName = col.GetAlias();
                    break;
                }
            }

            String result = GetFilterValue(sqlSelectStatement, matchingColumn, parameters, fallback);
            if (result == null && !TextHelper.SameText(matchingColumn, matchingName))
            {
                result = GetFilterValue(sqlSelectStatement, matchingName, parameters, fallback);
            }
            return result;
        }

        /**
		 * Retrieve the value of the designated column in the search criteria, if the 
		 * parameter is set. Returns a String value for primitives.
		 * <p/>
		 * If the value of the query is <code>null</code> returns <code>null</code>.
		 */
        private string GetFilterValue(EvdeFen.Sql.SqlQueryStatement sqlSelectStatement, String column, EvdeFen.Sql.QueryParameterCollection parameters, bool fallback)
        {
            // Finds the expression compared against the column in the WHERE clause; no match gives
            // null. A parameter marker is resolved from parameters, and a missing one raises a 400
            // error naming it. A literal is evaluated: SQL NULL maps to null and anything else is
            // returned as text.
            EvdeFen.Sql.SqlExpression filterExpr = SqlHelper.GetFilterExpression(sqlSelectStatement.GetCriteria(), column, fallback);
            if (filterExpr == null)
            {
                return null;
            }
            else if (SqlExpressionHelper.IsParameter(filterExpr))
            {
                EvdeFen.Sql.QueryParameter value = SqlHelper.FindParameter(parameters, ((EvdeFen.Sql.SqlValueExpression)filterExpr).GetParameterName());
                if (value == null)
                {
                    throw ErrorFactory.Create(400, LicenseExceptionFactory.Format("Parameter {0} was not found in the parameter collection.", ((EvdeFen.Sql.SqlValueExpression)filterExpr).GetParameterName())); //$NON-NLS-1$
                }
                return value.GetValueAsString();
            }
            else
            {
                EvdeFen.Sql.SqlValue sqlValue = filterExpr.Evaluate();
                if (sqlValue.GetValueType() == EvdeFen.Sql.SqlValueType.NULL)
                {
                    return null;
                }
                else
                {
                    return sqlValue.GetValueAsString(null);
                }
            }
        }


        /// <summary>
        /// Pairs an output column name, Name, with the extra-info key, Value, used to fill that
        /// column from a table, view or column.
        /// </summary>
        private sealed class CustomizedColumn
        {
            public string Name;
            public string Value;

            public CustomizedColumn(string name, string value)
            {
                Name = name;
                this.Value = value;
            }

            /// <summary>
            /// Compares names with EqualsIgnoreCase. CustomizedSysViewsOrTables uses it to drop
            /// view entries already supplied by the table list.
            /// </summary>
            public bool HasSameName(CustomizedColumn other)
            {
                bool result;
                if (TextHelper2.EqualsIgnoreCase(Name, other.Name))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }
        #endregion
    }
}
