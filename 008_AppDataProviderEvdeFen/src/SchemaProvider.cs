using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
using StatementType = EvdeFen.Sql.StatementType;
using DbConnection = System.Data.Common.DbConnection;

namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// This class facilitates the communication between the SqlProvider
    /// and the ADO.NET Data Provider.
    /// </summary>
    internal class SchemaProvider : BaseProvider {
        #region Implementation of SqlProvider

        /// <summary>
        /// Establish a connection to the target server.
        /// </summary>
        /// <exception cref="System.Exception">
        /// If the connection could not be opened.
        /// </exception>
        public override void Connect() {
            string providerName;
            string connString;

            // A second call while a connection already exists only logs and returns, so the
            // provider, connection string and options read below are applied once per instance.
            if (adoDbConnection != null) {
                log(BaseProvider.LOG_INFO,
                    "The connection was opened.",
                    null);
                return;
            }

            // The factory must be set before connecting even though the connection itself is built
            // by the dialect below.
            if (adoDbConnectionFactory == null) {
                throw createException("IDataConnection must be set.");
            }

            providerName = getConnectionProperty(
                "providername");
            connString = getConnectionProperty(
                "connectionstring");

            // ConfigureProvider creates the dialect only when none exists yet, so the provider
            // name read on the first connect stays in effect for later calls.
            this.dialect = ConfigureProvider(
                providerName,
                null,
                null);
            // OpenConnection only creates the connection and assigns the connection string; it is
            // opened on the next step.
            DbConnection connection = dialect.OpenConnection(
                connString);

            // Open a connection.
            try {
                connection.Open();
            } catch {
                connection.Dispose();
                throw;
            }
            adoDbConnection = connection;

            // The session time zone is changed right after opening and before the instance is
            // marked connected.
            changePrvSessionTimeZone();

            connected = true;
            // The rebuild options must be read before any call to alterName, which dereferences
            // them without a null check.
            rebuildOptions = dialect.GetRebuildOptions();
            // Initialize the data type option of the target server to be
            // used later by the statement builder.
            dataTypeOption = GetDbOption();

            // A missing or unparsable "storegmtdatetime" property is treated as false, so date
            // values are not converted from GMT unless it is set.
            storesGMTDateTime = StringUtil.parseBoolean(
                getConnectionProperty("storegmtdatetime"),
                false);
        }

        /// <summary>
        /// Returns the catalog names available
        /// in the target data store.
        /// </summary>
        /// <returns>The list of catalog names.</returns>
        public override string[] GetCatalogs() {
            // This fails when Connect has not run, even though the result never depends on the
            // server.
            checkConnected();
            log(BaseProvider.LOG_TRACE, "Invoking getCatalogs()", null);

            string[] catalogs;

            // Catalogs are not supported, so an empty list is returned.
            catalogs = new string[0];

            return catalogs;
        }

        /// <summary>
        /// Returns the schemas available.
        /// </summary>
        /// <returns>The list of schema names.</returns>
        public override SchemaInfo[] GetSchemas(
            string catalogName)
        {
            checkConnected();
            // The catalog name is case-adjusted here only so the trace message shows the name as
            // the server stores it.
            catalogName = alterName(catalogName);
            log(BaseProvider.LOG_TRACE, "Invoking getSchemas({0})",
                new string[] { catalogName });
            SchemaInfo[] schemas;

            // Schemas are not supported, so an empty list is returned.
            schemas = new SchemaInfo[0];

            return schemas;    
        }

        /// <summary>
        /// Returns the columns available for the catalog, schema, and table provided.
        /// </summary>
        /// <returns>
        /// The columns of the table.
        /// </returns>
        /// <exception cref="System.Exception">
        /// If there was a problem retrieving or building the columns.
        /// </exception>
        public override ColumnInfo[] GetColumns(
            string catalogName,
            string schemaName,
            string tableName) {
            // Names are converted to the server's identifier case before the base lookup, so a
            // caller's casing does not affect the match.
            catalogName = alterName(catalogName);
            schemaName = alterName(schemaName);
            tableName = alterName(tableName);

            ColumnInfo[] columns = base.GetColumns(
                catalogName,
                schemaName,
                tableName);

            return columns;
        }

        /// <summary>
        /// Returns the indexes available for the catalog, schema, and table provided.
        /// </summary>
        /// <returns>
        /// The indexes of the table.
        /// </returns>
        /// <exception cref="System.Exception">
        /// If there was a problem retrieving or building the indexes.
        /// </exception>
        public override IndexInfo[] GetIndexes(
            string catalogName,
            string schemaName,
            string tableName) {
            // The same case conversion as GetColumns is applied so both lookups resolve the same
            // table.
            catalogName = alterName(catalogName);
            schemaName = alterName(schemaName);
            tableName = alterName(tableName);

            IndexInfo[] indexes = base.GetIndexes(
                catalogName,
                schemaName,
                tableName);

            return indexes;
        }

        /// <summary>
        /// Returns the SpParameterInfo available for the catalog, schema
        /// and procedure provided.
        /// </summary>
        /// <returns>the SpParameterInfo for the procedure provided.</returns>
        public override SpParameterInfo[] GetProcedureParameters(
            string catalog,
            string schema,
            string text) {
            // The procedure name passes through the same case conversion as a table name.
            string catalogName = alterName(catalog);
            string schemaName = alterName(schema);
            string tableName = alterName(text);

            SpParameterInfo[] procedures = base.GetProcedureParameters(
                catalogName,
                schemaName,
                tableName);

            return procedures;
        }
        #endregion
        #region Implementation of SqlWriter
        /// <summary>
        /// Create a temporary table for the given table.
        /// </summary>
        /// <param name="srcTable">The source table.</param>
        /// <param name="tmpTable">
        /// The new temporary table to be created.
        /// </param>
        /// <param name="dropOldIfExists">
        /// The flag to indicate whether or not drops a temporary table with the same name if exists.
        /// </param>
        /// <returns>A temporary table created</returns>
        public override SqlTable CreateTempTable(
            SqlTable srcTable,
            SqlTable tmpTable,
            bool dropOldIfExists) {

            // The temp table keeps its own catalog and schema; only its name is adjusted.
            SqlTable result = new SqlTable(
                tmpTable.GetCatalog(),
                tmpTable.GetSchema(),
                alterNameLikeTable(tmpTable.GetName()));

            // A failed drop is only logged, not thrown, so creation is still attempted when the
            // table did not exist or the server rejects IF EXISTS.
            if (dropOldIfExists) {
                string tmpTableName = buildTableName(result);
                string drop = "DROP TABLE IF EXISTS "
                    + tmpTableName;
                SqlParser stmt = new SqlParser(
                        drop,
                        null,
                        StatementType.UNKNOWN);

                try {
                    this.ExecuteQuery(
                        new SQLQuery(stmt, 1),
                        null,
                        0);
                } catch (System.Exception e) {
                    log(BaseProvider.LOG_INFO,
                        "Unable to drop the temp table[{0}], error: {1}",
                        new string[] {
                            tmpTableName,
                            StringUtil.getRootCauseMessage(e)
                        });
                }
            }

            IResultSet stream = null;

            try {
                // This check runs after the optional drop, so with an empty name the drop is still
                // tried before the error is raised.
                if (srcTable == null ||
                    StringUtil.isEmpty(srcTable.GetName()) ||
                    result == null ||
                    StringUtil.isEmpty(result.GetName())) {
                    throw new System.Exception("Lack of the original table name or temp table name.");
                }

                ColumnInfo[] columnInfos = this.GetColumns(
                    srcTable.GetCatalog(),
                    srcTable.GetSchema(),
                    srcTable.GetName());

                // A source table with no columns is an error because CREATE TABLE needs at least
                // one column definition.
                if (columnInfos == null || columnInfos.Length < 1) {
                    throw new System.Exception("Lack of the column information.");
                }


                SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
                for (int k = 0; k < columnInfos.Length; k++) {
                    ColumnInfo columnInfo = columnInfos[k];
                    SqlColumnDefinition definition = new SqlColumnDefinition();

                    // An alias takes precedence over the column name, so the temp table's columns
                    // match what the reader exposes.
                    definition.ColumnName = columnInfo.GetColumnAlias() == null ?
                        columnInfo.GetColumnName() :
                        columnInfo.GetColumnAlias();
                    definition.DataType = SqlUtilities.GetSqlType(columnInfo.GetDataType());
                    // Size and scale are written as text; for example a size of 50 and a scale of
                    // 2 give "50" and "2".
                    definition.ColumnSize = columnInfo.GetColumnSize() + "";
                    definition.Scale = columnInfo.GetScale() + "";
                    // Key columns are made NOT NULL because they are used as the match condition
                    // when the temp table is merged.
                    if (columnInfo.GetIsKey()) {
                        definition.IsNullable = false;
                    } else {
                        definition.IsNullable = true;
                    }

                    definition.IsKey = columnInfo.GetIsKey();
                    definition.IsUnique = false;
                    // Only the literal "AutoIncrement" marks a column as auto-increment; an empty
                    // string means none.
                    definition.AutoIncrement = columnInfo.GetIsAutoIncrement() ? "AutoIncrement" : "";
                    definitions.Add(definition);
                }

                // Build the statement to create the target table on the server.
                SqlCreateTableStatement create
                    = new SqlCreateTableStatement(null);
                create.SetTable(result);
                create.SetColumnDefinition(definitions);

                // The CREATE statement is always built with the Sqlite builder, whatever dialect
                // the connection uses.
                SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                SQLQuery query = new SQLQuery(SqlParser.Parse(
                        builder.Build(create)),
                    1);
                // The result is kept only so the finally block can close it.
                stream = this.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } catch (System.Exception e) {
                // Every failure is rethrown with the temp table's full name and the root cause
                // message; result is never null at this point, but the null check keeps the
                // message safe.
                throw ExceptionFactory.Create(
                    GetProviderName(),
                    "Failed to create the temp table '{0}'. Error message: [{1}].",
                    new object[] {
                        result == null
                            ? ""
                            : result.GetFullName(),
                        StringUtil.getRootCauseMessage(e)
                    });
            } finally {
                if (stream != null) {
                    try {
                        // A failure while closing is ignored so it cannot hide the outcome of the
                        // CREATE statement.
                        stream.Close();
                    } catch (System.Exception ignored) {
                        // Does nothing.
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Merges the records in the temp table into the target table.
        /// This method must be called after all the data are flushed.
        /// </summary>
        /// <param name="tmpTable">The temp table.</param>
        /// <param name="targetTable">The target table.</param>
        public override void MergeTempTable(
            SqlTable tmpTable,
            SqlTable targetTable) {
            // Both names are required; with either missing no SQL is built and both names are
            // reported as "UNKNOWN".
            if (tmpTable == null
                || StringUtil.isEmpty(tmpTable.GetName())
                || targetTable == null
                || StringUtil.isEmpty(targetTable.GetName())) {
                throw ExceptionFactory.Create(
                    GetProviderName(),
                    "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    new object[] {
                        "UNKNOWN",
                        "UNKNOWN",
                        "Both the source table name and the temp table name are required."
                    });
            }

            // Retrieve the schema of the temp table.
            ColumnInfo[] targetColumnInfos = null;
            Exception columnSchemaEx = null;
            
            try {
                // The column list comes from the temp table, not the target, so the merge assumes
                // both tables share column names.
                targetColumnInfos = this.GetColumns(
                    tmpTable.GetCatalog(),
                    tmpTable.GetSchema(),
                    tmpTable.GetName());
            } catch (Exception e) {
                columnSchemaEx = e;
            } finally {
                // This check sits in finally so a lookup failure and an empty column list both end
                // in the same merge error, carrying the lookup exception's root cause when there
                // was one.
                if (targetColumnInfos == null || targetColumnInfos.Length == 0) {
                    string reason = "Failed to retrieve the source table schema";

                    throw ExceptionFactory.Create(
                        GetProviderName(),
                        "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                        new object[] {
                            tmpTable.GetFullName(),
                            targetTable.GetFullName(),
                            columnSchemaEx == null ? reason : StringUtil.getRootCauseMessage(columnSchemaEx)
                        });
                }
            }

            DataProvider2 provider = getDialect();

            // "S" and "D" are quoted aliases for the source (temp) and destination (target) tables
            // in the MERGE statement.
            string source = provider.QuoteName("S");
            string destination = provider.QuoteName("D");
            string sourceTableName = buildTableName(tmpTable);
            string targetTableName = buildTableName(targetTable);
            StringBuilder onClause = new StringBuilder();
            StringBuilder updateClause = new StringBuilder();
            StringBuilder setClause = new StringBuilder();
            StringBuilder insertColumnClause = new StringBuilder();
            StringBuilder insertValueClause = new StringBuilder();

            foreach (ColumnInfo each in targetColumnInfos) {
                string column = provider.QuoteName(
                    each.GetColumnName());
                // The destination side uses the case-converted name, while the source side keeps
                // the name as quoted from the temp table.
                string name = alterName(column);

                // Key columns form the ON condition; non-key columns are collected separately only
                // as the match condition for tables without keys.
                if (each.GetIsKey()) {
                    if (onClause.Length > 0) {
                        onClause.Append(" AND ");
                    }

                    onClause.Append(destination).Append(
                        ".").Append(name);
                    onClause.Append("=");
                    onClause.Append(
                        source).Append(
                        ".").Append(column);
                } else {
                    if (updateClause.Length > 0) {
                        updateClause.Append(" AND ");
                    }

                    updateClause.Append(destination).Append(".").Append(name);
                    updateClause.Append("=");
                    updateClause.Append(source).Append(".").Append(column);
                }

                // The SET list holds every column, keys included, so a matched row takes all of
                // its values from the temp table.
                if (setClause.Length > 0) {
                    setClause.Append(", ");
                }

                setClause.Append(destination).Append(".").Append(name);
                setClause.Append("=");
                setClause.Append(source).Append(".").Append(column);

                if (insertColumnClause.Length > 0) {
                    insertColumnClause.Append(", ");
                }

                insertColumnClause.Append(name);

                if (insertValueClause.Length > 0) {
                    insertValueClause.Append(", ");
                }

                insertValueClause.Append(source).Append(
                    ".").Append(column);
            }

            StringBuilder merge = new StringBuilder();
            // The statement has the form: MERGE INTO target AS "D" USING temp AS "S" ON (...) WHEN
            // MATCHED THEN UPDATE SET ... WHEN NOT MATCHED THEN INSERT (...) VALUES (...);
            merge.Append("MERGE INTO ").Append(targetTableName);
            merge.Append(" AS ").Append(destination)
                .Append(" USING ")
                .Append(" ")
                .Append(sourceTableName)
                .Append(" AS ")
                .Append(source)
                .Append(" ON (")
                .Append(onClause.Length > 0
                    ? onClause
                    : updateClause)
                .Append(")");
            merge.Append(" WHEN MATCHED THEN")
                .Append(" UPDATE SET ")
                .Append(setClause);

            merge.Append(" WHEN NOT MATCHED THEN")
                .Append(" INSERT (").Append(insertColumnClause)
                .Append(")")
                .Append(" VALUES (").Append(insertValueClause)
                .Append(");");

            IResultSet stream = null;

            try {
                SqlParser paser = SqlParser.Parse(merge.ToString());
                SQLQuery query = new SQLQuery(paser, 1);
                // The result is kept only so the finally block can close it.
                stream = this.ExecuteQuery(query, new QueryParameterCollection(), 0);
            } catch (Exception e) {
                throw ExceptionFactory.Create(
                    GetProviderName(),
                    "Failed to merge temp table '{0}' to table '{1}'. Error message: [{2}].",
                    new object[] {
                        tmpTable.GetFullName(),
                        targetTable.GetFullName(),
                        StringUtil.getRootCauseMessage(e)
                    });
            } finally {
                if (stream != null) {
                    // A failure while closing is ignored so it cannot hide the outcome of the
                    // MERGE.
                    try {
                        stream.Close();
                    } catch (Exception ignored) {
                    }
                }
            }
        }

        #endregion
        #region Sql Builder methods
        /// <summary>
        /// Returns the name of the data provider.
        /// </summary>
        /// <returns>
        /// The user-defined provider name or the driver type name.
        /// </returns>
        protected internal override string GetProviderName() {
            // A configured "providername" always takes precedence over the default driver name.
            string providerName = getConnectionProperty(
                "providername");

            if (!StringUtil.isEmpty(providerName)) {
                return providerName;
            }

            // In case of no user defined Provider name we will
            // default to the driver type name.
            return "SQLStandardDriver";
        }

        #endregion

        #region Object Type->Server Type methods
        protected internal override DataProvider2 ConfigureProvider(
            string providerName,
            string versionKey,
            KeyValueMap<string, string> props) {

            // The dialect is created once per instance; later calls return it unchanged and ignore
            // their arguments.
            if (dialect == null) {
                dialect = DataProvider2.Create(providerName);
                RebuildOptions option
                        = dialect.GetRebuildOptions();
                // The case flags come from the connection properties and default to false,
                // overriding the dialect's own defaults.
                string str = getConnectionProperty("StoresLowerCaseIdentifiers");
                string str2 = getConnectionProperty("StoresUpperCaseIdentifiers");

                option.SetStoresLowercaseIdentifiers(StringUtil.parseBoolean(str, false));
                option.SetStoresUpperCaseIdentifiers(StringUtil.parseBoolean(str2, false));

                // The options are set back explicitly so a dialect that returns a copy still
                // receives the changed flags.
                dialect.SetRebuildOptions(
                    option);
            }

            return dialect;
        }

        /// <summary>
        /// No schema options are supplied, so the base class receives null.
        /// </summary>
        protected internal override SchemaOptions GetSchemaOptions() {
            SchemaOptions result = null;

            return result;
        }

        protected internal override string GetConnectionOption(KeyValueMap<string, string> props) {
            string result = null;

            return result;
        }

        protected internal override object ConvertValue(object obj, int paramIndex, int paramLength) {
            object result;

            // Only wrapped values are converted, using the time zone setting read in Connect;
            // every other value passes through unchanged.
            if (obj is WrappedValue) {
                result = convertDateTimeToLocalTime((WrappedValue) obj, this.storesGMTDateTime);
            } else {
                result = obj;
            }

            return result;
        }
        #endregion

        #region General Routines
        // These methods are utility methods used throughout
        // this class.

        /// <summary>
        /// Convert the input string according to the identifier case
        /// stored by the server.
        /// </summary>
        /// <param name="name">A schema or table name</param>
        /// <returns>The string that is converted according to the server.</returns>
        private string alterName(string name) {
            string result;

            // Null and empty names are returned as given; otherwise uppercase wins over lowercase
            // when both flags are set.
            if (!StringUtil.isEmpty(name)) {
                if (rebuildOptions.GetStoresUpperCaseIdentifiers()) {
                    name = name.Trim().ToUpper();
                } else if (rebuildOptions.GetStoresLowercaseIdentifiers()) {
                    // With neither flag set the name is returned untrimmed.
                    name = name.Trim().ToLower();
                }
            }

            result = name;

            return result;
        }

        /// <summary>
        /// Convert the name to make it available to be created like tables.
        /// </summary>
        /// <param name="name">The table name.</param>
        /// <returns>The converted string.</returns>
        private string alterNameLikeTable(string name) {
            // Null and empty names are returned unchanged.
            if (StringUtil.isEmpty(name)) {
                return name;
            }

            StringBuilder result = new StringBuilder();
            for(int k=0; k<name.Length; ++k) {
                char ch = name[k];

                // Parentheses are replaced with underscores so the name can be used as a table
                // name; for example "Sheet(1)" becomes "Sheet_1_".
                if (ch == '(' || ch == ')') {
                    result.Append('_');
                } else {
                    result.Append(ch);
                }
            }

            return result.ToString();
        }

        #endregion
    }


    /// <summary>
    /// The super class for database-specific characteristics.
    /// This class defines partial dialect to be extended by subclasses.
    /// </summary>
    internal abstract class DataProvider2 {
        // The cache for dialect classes.
        private static KeyValueMap<string, DataProvider2> prefixToDialectMap =
            new KeyValueMap<string, DataProvider2>();

        // The default dialect for the Microsoft SQL data provider.
        internal static SqlServerProvider SqlServerInstance = new SqlServerProvider();
        // The default dialect for the C# SQLite connection.
        internal static SqliteConnectionProvider SqliteConnectionInstance = new SqliteConnectionProvider();
        // The default dialect for the System.Data.SQLite.
        internal static SQLiteProvider SQLiteInstance = new SQLiteProvider();
        // The default dialect for the MySQL data provider.
        internal static MySqlProvider MySqlInstance = new MySqlProvider();
        // The default dialect for the MySQL data provider based on .NET adapter.
        internal static MySqlCDataProvider MySqlCDataInstance = new MySqlCDataProvider();
        // The default dialect for the Oracle data provider.
        internal static OracleProvider OracleInstance = new OracleProvider();
        // The default dialect for the Oracle data provider.
        internal static OracleProvider OracleClientInstance = new OracleProvider("System.Data.OracleClient");
        // The default dialect for the Oracle data provider.
        internal static OracleClientProvider OracleClientAltInstance = new OracleClientProvider();
        // The default dialect for the ACE OLEDB data provider.
        internal static AccessProvider AccessInstance = new AccessProvider();
        // The default dialect for the POSTGRES data provider.
        internal static PostgresProvider PostgresInstance = new PostgresProvider();
        // The default dialect for the DB2 data provider.
        internal static Db2Provider Db2Instance = new Db2Provider();
        // The default dialect for the MariaDB data provider.
        internal static MariaDbProvider MariaDbInstance = new MariaDbProvider();
        // The default dialect for the Jet OLEDB data provider.
        private static JetProvider jetInstance = new JetProvider();

        /// <summary>
        /// The options are built lazily by GetRebuildOptions, or set explicitly through
        /// SetRebuildOptions.
        /// </summary>
        private RebuildOptions rebuildOptions;

        /// <summary>
        /// The first connection factory that succeeds overwrites this name, so it can change from
        /// the configured one to a fallback.
        /// </summary>
        private string cachedProviderName;

        public abstract string GetConnectionName();

        public abstract string GetSmallIntType();

        public abstract string GetBitType();

        public abstract string GetIntegerType();

        public abstract string GetBigIntType();

        public abstract string GetDoubleType();

        protected internal abstract int GetMaxPrecision();

        public abstract string GetTimeType();

        public abstract string GetDateType();

        public abstract string GetVarcharType();

        public abstract string GetStringType(bool unbounded, int precision);

        public abstract bool SupportsLimit();

        public abstract bool SupportsTop();

        public abstract bool SupportsOffset();

        public abstract string GetRenameTableSql(string oldTableName, string newTableName);

        /// <summary>
        /// Create hands out clones, so changes made to one connection's dialect never reach the
        /// shared instances in the map.
        /// </summary>
        protected internal abstract DataProvider2 CloneProvider();

        // Data provider-specific name cache.
        static DataProvider2() {
            // Keys are stored in upper case because Create looks names up with ToUpper, which
            // makes the lookup case-insensitive.
            prefixToDialectMap.put("redshift".ToUpper(), new RedshiftProvider());
            prefixToDialectMap.put("System.Data.SqlClient".ToUpper(), SqlServerInstance);
            prefixToDialectMap.put("Community.CsharpSqlite.SQLiteClient.SqliteConnection".ToUpper(), SqliteConnectionInstance);
            prefixToDialectMap.put("System.Data.SQLite".ToUpper(), SQLiteInstance);
            prefixToDialectMap.put("MySql.Data.MySqlClient".ToUpper(), MySqlInstance);
            prefixToDialectMap.put("System.Data.CData.MySQL".ToUpper(), MySqlCDataInstance);
            prefixToDialectMap.put("Oracle.DataAccess.Client".ToUpper(), OracleInstance);
            // The key is registered twice, and the second put replaces the first if the map keeps
            // one value per key.
            prefixToDialectMap.put("System.Data.OracleClient".ToUpper(), OracleClientInstance);
            prefixToDialectMap.put("System.Data.OracleClient".ToUpper(), OracleClientAltInstance);
            prefixToDialectMap.put("Microsoft.ACE.OLEDB.12.0".ToUpper(), AccessInstance);
            prefixToDialectMap.put("Microsoft.Jet.OLEDB.4.0".ToUpper(), jetInstance);
            prefixToDialectMap.put("Npgsql".ToUpper(), PostgresInstance);
            prefixToDialectMap.put("IBM.Data.DB2".ToUpper(), Db2Instance);
            prefixToDialectMap.put("org.mariadb.jdbc.Driver".ToUpper(), MariaDbInstance);
            prefixToDialectMap.put("System.Data.CData.PostgreSQL".ToUpper(), new PostgreSqlCDataProvider());
        }

        private bool traced = false;

        private string[] fallbackProviders = new string[0];

        /// <summary>
        /// Get the database connection to be used to execute
        /// metadata-acquisition queries.
        /// </summary>
        /// <param name='a'>The connection string.</param>
        /// <returns>the database connection to connect.</returns>
        /// <exception cref="System.Exception">
        /// If no connection could be created.
        /// </exception>
        public virtual DbConnection OpenConnection(string a) {
            // A null connection is turned into an exception that carries the reason from the last
            // provider tried.
            string reason;
            DbConnection result = getDbConnection(out reason);

            if (result == null) {
                throw MessageFormatter.CreateException(
                    "ConnectionException",
                    "Unable to establish a connection using provider [{0}]. Details: {1}",
                    new object[] {
                        GetProviderName(),
                        reason
                    });
            }
            // The connection string is assigned but the connection is not opened; the caller opens
            // it.
            result.ConnectionString = a;
            return result;
        }

        /// <summary>
        /// Builds an absolute provider name based on the configuration.
        /// </summary>
        /// <returns>an absolute provider name string</returns>
        public string GetProviderName() {
            string result;

            // The name is filled lazily from the dialect's connection name only while it is null
            // or empty.
            if (cachedProviderName == null || cachedProviderName.Length == 0) {
                cachedProviderName = GetConnectionName();
            }

            // When fallbacks are set, a trial connection is created and disposed; its only lasting
            // effect is that the cached name may change to whichever provider succeeded.
            if (fallbackProviders.Length > 0) {
                DbConnection connection = this.createEvaluationConnection();

                try {
                } finally {
                    if (connection != null) {
                        connection.Dispose();
                    }
                }
            }

            result = cachedProviderName;

            return result;
        }

        /// <summary>
        /// Sets the provider name.
        /// </summary>
        /// <param name="perfectProviderName"></param>
        public void SetProviderName(string perfectProviderName) {
            cachedProviderName = perfectProviderName;
        }

        /// <summary>
        /// Sets the list of the data providers that are tried when
        /// the configured provider is not available.
        /// </summary>
        /// <param name="connectionFactories">
        /// the list of the fallback data providers.
        /// </param>
        public void SetFallbackProviders(string[] connectionFactories) {
            // A null array is ignored, so the previous list, which starts out empty, is kept.
            if (connectionFactories != null) {
                this.fallbackProviders = connectionFactories;
            }
        }

        /// <summary>
        /// Returns a preferred data connection that is available on the system.
        /// </summary>
        /// <returns>the database connection to connect.</returns>
        private DbConnection createEvaluationConnection() {
            string ex;
            DbConnection result = getDbConnection(out ex);

            return result;
        }

        /// <summary>
        /// Returns a preferred data connection that is available on the system.
        /// </summary>
        /// <param name="ex">the reason why the connection could not be created.</param>
        /// <returns>the preferred database connection that is available.</returns>
        private DbConnection getDbConnection(out string ex) {
            ex = "";

            DbConnection result;

            if (string.IsNullOrEmpty(cachedProviderName)) {
                cachedProviderName = GetConnectionName();
            }

            // The configured provider is tried first; fallbacks are tried in array order until one
            // yields a connection.
            result = getDbConnectionFromPackage(
                cachedProviderName,
                out ex);

            // When no connection could be created,
            // the fallback data providers are tried.
            if (result == null && fallbackProviders.Length > 0) {
                foreach(string clazz in fallbackProviders) {
                    // Errors from the fallback providers are discarded, so the reason returned
                    // refers only to the first provider.
                    result = getDbConnection(clazz);
                    if (result != null) {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a database connection for the specified data provider.
        /// </summary>
        /// <param name="connectionFactory">the data provider.</param>
        /// <returns>the preferred database connection that is available.</returns>
        private DbConnection getDbConnection(string connectionFactory) {
            string ex;
            DbConnection result = getDbConnectionFromPackage(connectionFactory, out ex);

            return result;
        }

        /// <summary>
        /// Returns a database connection for the specified provider.
        /// </summary>
        /// <param name="provider">the data provider.</param>
        /// <param name="ex">the reason why the connection could not be created.</param>
        /// <returns>the preferred database connection that is available.</returns>
        private DbConnection getDbConnectionFromPackage(
            string provider,
            out string ex) {
            ex = "";

            if (!string.IsNullOrEmpty(provider)) {
                DbConnection connection;
                // A comma marks an assembly-qualified type name, which is loaded by reflection
                // instead of through the registered factories.
                if (provider.IndexOf(',') > -1) {
                    // Specified as "Type.Name, Assembly.Name".
                    connection = getConnectionFromReflection(provider);
                } else {
                    connection = null;
                    // This provider name is compared case-insensitively and served by a type
                    // inside this assembly instead of a registered factory.
                    if (string.Compare(provider, "Community.CsharpSqlite.SQLiteClient.SqliteConnection", true) == 0) {
                        connection = (DbConnection)Activator.CreateInstance(Type.GetType(
                            "App.DataProvider.CData.QZY, System.Data.CData.Excel, Version=18.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"));
                        cachedProviderName = provider;
                    }

                    if (connection == null) {
                        connection = getConnectionFromProviderFactories(
                            provider,
                            out ex);
                    }

                    if (connection != null) {
                        cachedProviderName = provider;
                    }
                }

                return connection;
            }

            // A null or empty provider is rejected with a reason and no exception.
            ex = "The cache provider cannot be empty.";
            return null;
        }

        /// <summary>
        /// Creates a data connection from a provider given as "Type.Name, Assembly.Name".
        /// </summary>
        /// <param name="provider">The type and assembly of the DbProviderFactory or DbConnection.</param>
        /// <returns>The created DbConnection.</returns>
        private DbConnection getConnectionFromReflection(
            string provider) {
            string typeName = "";
            string assemblyName = "";

            // Only the first two comma-separated parts are used; for "A.B, C, Version=1" the type
            // is "A.B" and the assembly is "C".
            if (provider.IndexOf(',') > -1) {
                string[] arr = provider.Split(
                    ",".ToCharArray(),
                    StringSplitOptions.RemoveEmptyEntries);

                if (arr.Length > 1) {
                    typeName = arr[0].Trim();
                    assemblyName = arr[1].Trim();
                }
            }

            DbConnection result = null;

            if (result == null && !String.IsNullOrEmpty(assemblyName)) {
                try {
                        Assembly asm = null;

                        try {
                            // The assembly is first looked for next to the executing assembly as
                            // "<name>.dll", and then by partial name if that fails.
                            string asmPath = Path.Combine(
                                Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                                assemblyName + ".dll");
                            System.Reflection.AssemblyName aName = System.Reflection.AssemblyName.GetAssemblyName(asmPath);
                            asm = Assembly.Load(aName);
                        } catch (System.Exception e) {
                        }

                        if (asm == null) {
                            try {
                                asm = Assembly.LoadWithPartialName(assemblyName);
                            } catch (System.Exception e) {
                            }
                        }

                        if (asm != null) {
                            Type type = asm.GetType(typeName);
                            if (type != null) {
                                object obj = null;

                                try {
                                    // When the type cannot be created directly, it is treated as a
                                    // factory type and resolved through DbProviderFactories by its
                                    // qualified name.
                                    obj = Activator.CreateInstance(type);
                                } catch (System.Exception e) {
                                    DataTable dt = new DataTable();
                                    dt.Columns.Add("AssemblyQualifiedName");

                                    DataRow dr = dt.NewRow();
                                    dr["AssemblyQualifiedName"] = type.AssemblyQualifiedName;
                                    obj = DbProviderFactories.GetFactory(dr);
                                }

                                // Both a provider factory and a connection type are accepted; any
                                // other type gives a null result.
                                if (obj is DbProviderFactory) {
                                    result = ((DbProviderFactory)obj).CreateConnection();
                                    cachedProviderName = provider;
                                } else if (obj is DbConnection) {
                                    result = (DbConnection)obj;
                                    cachedProviderName = provider;
                                }
                            }
                        }
                } catch (System.Exception e) {
                }
            }
            return result;
        }

        /// <summary>
        /// Gets a preferred data connection by using DbProviderFactories.
        /// </summary>
        /// <param name="provider">the data provider.</param>
        /// <param name="ex">the reason why the connection could not be created.</param>
        /// <returns>the preferred database connection that is available.</returns>
        private DbConnection getConnectionFromProviderFactories(
            string provider,
            out string ex) {
            ex = "";

            try {
                // GetFactory throws when the invariant name is not registered; the message becomes
                // the reason reported by OpenConnection.
                DbProviderFactory factory = DbProviderFactories.GetFactory(provider);
                if (factory != null) {
                    return factory.CreateConnection();
                }
            } catch (Exception e) {
                ex = e.Message;
            }

            return null;
        }

        /// <summary>
        /// Returns the format used to quote identifiers.
        /// </summary>
        /// <returns>the quoting format.</returns>
        public virtual string GetQuoteFormat() {
            // Identifiers are double-quoted by default; for example QuoteName("ID") gives
            // "\"ID\"".
            string result = "\"{0}\"";

            return result;
        }

        /// <summary>
        /// Converts a parameter value for the server.
        /// </summary>
        /// <param name='objSource'> The original source object.</param>
        /// <param name='srcType'> The type of the original source object.</param>
        public virtual object ConvertParameterValue(object objSource, DbType srcType) {
            object result = objSource;

            return result;
        }

        /// <summary>
        /// Returns the driver-specific datatype for the standard
        /// type provided.
        /// </summary>
        /// <param name="apiType">the standard type.</param>
        /// <returns>the driver specific type.</returns>
        public virtual DbType MapDbType(DbType apiType) {
            DbType result = apiType;

            return result;
        }

        /// <summary>
        /// Returns the SQL dialect used to build SQL strings.
        /// </summary>
        /// <returns>the dialect, or null when none is defined.</returns>
        public virtual Dialect GetDialect() {
            Dialect result = null;

            return result;
        }

        /// <summary>
        /// Gets the DataType for the specified precision and scale.
        /// </summary>
        /// <param name="precision">The precision.</param>
        /// <param name="scale">The scale.</param>
        /// <returns>the server type that represents the specified decimal values.</returns>
        public virtual string GetDecimalType(int precision, int scale) {
            // Precision is clamped to 1 through the maximum, and scale to 0 through the maximum
            // and never above precision; for example (40, 50) with a maximum of 31 gives
            // decimal(31, 31).
            if (precision < 1) {
                precision = 1;
            }
            if (precision > GetMaxPrecision()) {
                precision = GetMaxPrecision();
            }

            if (scale < 0) {
                scale = 0;
            }
            if (scale > GetMaxScale()) {
                scale = GetMaxScale();
            }

            if (scale > precision) {
                scale = precision;
            }
            return "decimal(" +
                precision + ", " + scale + ")";
        }

        /// <summary>
        /// Returns the native data type for AUTOINCREMENT.
        /// </summary>
        /// <returns>the server type that holds the generated identities.</returns>
        public virtual string GetAutoIncrementClause() {
            string result = " INTEGER Primary Key AUTOINCREMENT ";

            return result;
        }

        /// <summary>
        /// Gets the max scale allowed by the DBMS for decimals.
        /// </summary>
        /// <returns>The maximum scale.</returns>
        protected internal virtual int GetMaxScale() {
            // By default the scale may be as large as the precision.
            int result = GetMaxPrecision();

            return result;
        }

        /// <summary>
        /// Gets the datatype for date and time values.
        /// </summary>
        /// <returns>A string containing the datatype.</returns>
        public virtual string GetDateTimeType() {
            string result = GetDateType();

            return result;
        }

        public virtual bool SupportsTransactions() {
            bool result = true;

            return result;
        }

        public virtual bool SupportsBatching() {
            bool result = true;

            return result;
        }

        public virtual bool SupportsSchemas() {
            bool result = true;

            return result;
        }

        public virtual bool StoresUpperCaseIdentifiers() {
            bool result = false;

            return result;
        }

        public virtual bool StoresLowerCaseIdentifiers() {
            bool result = false;

            return result;
        }

        /// <summary>
        /// Returns the rebuilding options used to build the SQL string.
        /// </summary>
        /// <returns>the RebuildOptions used by the SqlBuilder.</returns>
        public virtual RebuildOptions GetRebuildOptions() {
            RebuildOptions result;
            // The options are built once from the virtual settings and then cached, so later
            // changes to those settings are not reflected.
            if (rebuildOptions == null) {
                rebuildOptions = new RebuildOptions(
                    GetQuoteFormat(),
                    this.GetParameterPrefix(),
                    this.SupportsLimit(),
                    this.SupportsTop(),
                    this.SupportsOffset(),
                    StoresUpperCaseIdentifiers(),
                    StoresLowerCaseIdentifiers(),
                    false);
            }

            result = rebuildOptions;

            return result;
        }

        public virtual bool SupportsCommandBuilder() {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Sets the rebuild options.
        /// </summary>
        /// <param name='options'>rebuild option values object.</param>
        public void SetRebuildOptions(RebuildOptions options) {
            rebuildOptions = options;
        }

        /// <summary>
        /// Returns the format for parameterized
        /// values in a query string.
        /// </summary>
        /// <returns>
        /// The parameter marker format.
        /// </returns>
        public virtual string GetParameterPrefix() {
            string result = "@{0}";
            return result;
        }

        public void SetTraced(bool value) {
            traced = value;
        }

        public bool IsTraced() {
            bool result = traced;
            return result;
        }

        /// <summary>
        /// Returns the appropriate platform-specific dialect object for
        /// the specified data provider.
        /// </summary>
        /// <param name="providerName">the data provider.</param>
        /// <returns>the instance of the dialect for the specified data provider.</returns>
        public static DataProvider2 Create(string providerName) {
            // A null provider name throws here. Known names give a clone of the cached dialect;
            // other "System.Data.CData." names get a CData dialect, and everything else a generic
            // one.
            DataProvider2 result = prefixToDialectMap.get(providerName.ToUpper());
            // A "Type.Name, Assembly" name takes the dialect of its type, or of the type's namespace,
            // and keeps the name so the connection is made from that type.
            string typeName = providerName.Split(',')[0].Trim();
            bool typed = result == null && typeName.Length < providerName.Length;
            if (typed) {
                result = prefixToDialectMap.get(typeName.ToUpper())
                    ?? prefixToDialectMap.get(typeName.Substring(0, Math.Max(0, typeName.LastIndexOf('.'))).ToUpper());
            }

            if (result != null) {
                result = result.CloneProvider();
                if (typed) {
                    result.SetProviderName(providerName);
                }
            }
            else if (providerName.StartsWith("System.Data.CData.")) {
                result = new CDataProvider(providerName);
            } else {
                result = new GenericCDataProvider(providerName);
            }

            return result;
        }

        public static DataProvider2 CreateFromKind(ProviderKind param) {
            DataProvider2 result;
            switch (param)
            {
                case ProviderKind.MySQL:
                    result = new MySqlProvider();
                    break;
                case ProviderKind.OracleExceptODBC:
                    result = new OracleProvider();
                    break;
                case ProviderKind.PostgreSQL:
                    result = new PostgresProvider();
                    break;
                case ProviderKind.MicrosoftSqlODBCAndANSI:
                    result = new SqlServerProvider();
                    break;
                case ProviderKind.SQLite:
                    result = new SQLiteProvider();
                    break;
                default:
                    result = new GenericCDataProvider("");
                    break;
            }

            return result;
        }

        /// <summary>
        /// Generates an SQL statement string using SqlBuilder.
        /// </summary>
        /// <param name="stmt">A SqlParser containing tokenized statements.</param>
        /// <returns>server-specific SQL string.</returns>
        public virtual string BuildSql(SqlParser stmt) {
            SqlBuilder builder;

            // Without a dialect, SQL is built with the Sqlite builder, using the rebuild options
            // either way.
            if (GetDialect() == null) {
                builder = SqlBuilder.CreateBuilder(
                    "Sqlite");
            } else {
                builder = SqlBuilder.CreateBuilder(
                    GetDialect());
            }
            builder.SetBuildOptions(
                GetRebuildOptions());

            string result = builder.Build(
                stmt.GetStatement());

            return result;
        }

        public virtual string GetDefaultSuffix() {
            string result = "";
            return result;
        }

        /// <summary>
        /// Encloses the specified string in quotes.
        /// </summary>
        /// <param name="name">The string to qualify.</param>
        /// <returns>The quoted name.</returns>
        public string FormatName(string name) {
            // Oracle names are upper-cased after quoting, so the quote characters are part of the
            // upper-cased text.
            string result = (this is OracleProvider) ?
                QuoteName(name).ToUpper() :
                QuoteName(name);
            return result;
        }

        /// <summary>
        /// Builds the call of a procedure.
        /// </summary>
        /// <returns>The call statement, or null when none is defined.</returns>
        public virtual string BuildProcedureCall(string tname, string procedure, ItemList<string> producedColumn, int[] type) {
            string result = null;
            return result;
        }

        /// <summary>
        /// Returns the default schema name.
        /// </summary>
        /// <returns>the default schema name.</returns>
        public virtual string GetDefaultSchema() {
            string result = null;
            return result;
        }

        /// <summary>
        /// Quotes the specified name with the quote format.
        /// </summary>
        /// <param name="name">The name to quote.</param>
        /// <returns>The quoted name.</returns>
        public virtual string QuoteName(string name) {
            // The name is placed into the quote format as is; quote characters inside it are not
            // escaped.
            string result = string.Format(GetQuoteFormat(), name);
            return result;
        }
    }
}
