/*
 * Records the replication status of queries in the EVDEFEN_SYNC_STATUS table and reads it back. N
 * decides where that table lives: in the provider's own store, on a separate connection taken from
 * the settings, or in a local SQLite file. N also derives source and destination keys from
 * connection-string properties. Calling o loads the matching rows into an in-memory list, C then
 * steps through that list, and the accessor methods read the current row; d inserts or updates a
 * row and j deletes one. Every database operation runs under one static lock shared by all
 * instances, and the columns cached by EnsureStatusTable decide whether rows are matched by
 * Query/Source/Destination or by TableName.
 */
using System;
using System.IO;

using EvdeFen.Sql;

namespace rxo180C
{
    /// <summary>
    /// Keeps the synchronization status of replicated queries in the EVDEFEN_SYNC_STATUS table.
    /// </summary>
    internal sealed class Me
    {
        /// <summary>
        /// Creates the status store for the specified provider and replication settings.
        /// </summary>
        /// <param name="provider">The provider that runs the replication.</param>
        /// <param name="settings">The replication settings.</param>
        /// <returns>The status store.</returns>
        public static Me N (ul provider, tH settings)
        {
            Me status;
            IDataAccess dataAccess;
            string[] sourceKeyProperties;
            string sourceConnectionString;
            string[] destinationKeyProperties;
            string destinationConnectionString;

            status = new Me();

            // The same logger is stored for every later load, upsert, delete and close, so errors
            // after construction go to the provider's log.
            status.logger = provider.GetLogger ();

            // This data access is both the candidate for sharing and the store from which
            // GetKeyProperties reads the destination key properties.
            dataAccess = provider.h (false);

            // First case: WY.Ac holds for both settings.L and settings.aua. The status table then
            // goes into the provider's store only if that store has the needed
            // INSERT/UPDATE/DELETE and CREATE capabilities; otherwise it goes into a local SQLite
            // file.
            if (WY.Ac (settings.L) && WY.Ac (settings.aua))
            {
                if (Me.CanStoreStatus (dataAccess))
                {
                    status.sharedAccess = dataAccess;
                }
                else
                {
                    status.providerName = "Community.CsharpSqlite.SQLiteClient.SqliteConnection";
                    // The file path comes from the provider; see BuildLocalConnectionString.
                    status.connectionString = Me.BuildLocalConnectionString (provider);
                }
            }
            else if (WY.MM (settings.L, settings.U) && WY.MM (settings.aua, settings.d))
            {
                // Second case: WY.MM holds for both pairs (L with U, aua with d). A separate
                // connection built from settings.L and settings.aua is used only when the store
                // allows multiple connections; otherwise the provider's data access is shared.
                if (dataAccess.GetDbOption().AllowMultipleConnections)
                {
                    status.providerName = settings.L;
                    status.connectionString = settings.aua;
                }
                else
                {
                    status.sharedAccess = dataAccess;
                }
            }
            else
            {
                // Third case: the provider name and the connection string are chosen
                // independently. Each falls back to settings.U or settings.d when WY.Ac holds for
                // settings.L or settings.aua respectively.
                if (WY.Ac (settings.L))
                {
                    status.providerName = settings.U;
                }
                else
                {
                    status.providerName = settings.L;
                }

                if (WY.Ac (settings.aua))
                {
                    status.connectionString = settings.d;
                }
                else
                {
                    status.connectionString = settings.aua;
                }
            }

            // The source key uses the configured key properties applied to the connection string
            // returned by provider.G (true, true).
            sourceKeyProperties = CuH.q.GetConfigAsStringArray (DbOptions.KeyProperties);
            sourceConnectionString = provider.G (true, true);

            status.sourceKey = Me.BuildConnectionKey (sourceKeyProperties, sourceConnectionString, provider.GetLogger ());

            // The destination key properties come from the store itself. If that lookup fails or
            // finds no row, the array is empty and BuildConnectionKey returns null for
            // destinationKey.
            destinationKeyProperties = Me.GetKeyProperties (dataAccess, provider.GetLogger ());
            destinationConnectionString = settings.d;

            status.destinationKey = Me.BuildConnectionKey (destinationKeyProperties, destinationConnectionString, provider.GetLogger ());

            return status;
        }

        /// <summary>
        /// Reads the comma-separated KEY_PROPERTIES value from sys_sqlinfo. Any query failure is
        /// logged and turned into an empty array rather than an exception.
        /// </summary>
        private static string[] GetKeyProperties (IDataAccess dataAccess, ILogger logger)
        {
            IResultSet results;
            string value;
            SQLQuery query;
            QueryParameterCollection parameters;
            string[] properties;

            results = null;
            value = null;

            try
            {
                query = new SQLQuery (SqlParser.Parse ("SELECT Name, Value FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'"));
                parameters = new QueryParameterCollection ();

                results = dataAccess.ExecuteQuery (query, parameters);

                // Only the first row is used. Index 1 is the Value column, because Name is
                // selected first.
                if (results.Next ())
                    value = (string)results.GetValue (1);
            }
            catch (System.Exception ex)
            {
                if (logger != null)
                    logger.Log (2, "", "Executing \"SELECT * FROM sys_sqlinfo WHERE Name = 'KEY_PROPERTIES'\" query is failed. Error: {0}", new string[] { WY.Wi (ex) });

                // The finally block below still runs, so the result set is closed even on this
                // early return.
                return new string[0];
            }
            finally
            {
                // Close errors are swallowed so they cannot replace the return value or the
                // exception being handled.
                if (results != null)
                {
                    try
                    {
                        results.Close ();
                    }
                    catch (System.Exception) { }
                }
            }

            // A missing row leaves value null. Whatever WY.m yields for it, a null or empty result
            // becomes an empty array below, so callers never receive null.
            properties = WY.m (WY.Ak (value), true, ",");

            if ((properties == null) || (properties.Length == 0))
                return new string[0];

            return properties;
        }

        /// <summary>
        /// Builds a key from only the listed properties of a connection string, so connection
        /// strings that agree on those properties produce the same key. It returns null when there
        /// are no key properties or the connection string cannot be parsed.
        /// </summary>
        private static string BuildConnectionKey (string[] keyProperties, string connectionString, ILogger logger)
        {
            YM parser;
            NkO properties;
            Ye property;
            Yx key;
            string name;
            string value;
            string keyText;
            int index;

            if ((keyProperties == null) || (keyProperties.Length == 0))
                return null;

            properties = new NkO();

            try
            {
                // The parser returns one property per V call until it returns null. Properties
                // whose t value is null are not collected.
                parser = new YM (connectionString);
                property = parser.V ();

                while (property != null)
                {
                    if (property.t != null)
                        properties.u (property.C, property.t);

                    property = parser.V ();
                }
            }
            catch (System.Exception ex)
            {
                if (logger != null)
                    logger.Log (5, "Build Connection Key", "Parsing the connection string is failed. Error: {0}", new string[] { WY.Wi (ex) });

                // A parse failure is logged and yields a null key. Callers then leave that key out
                // of the Source/Destination filters whenever WY.Ac holds for it.
                return null;
            }

            keyProperties = WY.ic (keyProperties);
            key = new Yx();
            index = 0;

            while (index < keyProperties.Length)
            {
                // Key property names are lower-cased before the lookup and added to the key in
                // that form. Properties that are absent from the connection string are skipped
                // without error.
                name = keyProperties[index].ToLower();

                if (properties.ContainsKey (name))
                {
                    value = (string)properties.V (name);
                    key.b (name, value);
                }

                index++;
            }

            keyText = key.m();

            // The Source and Destination columns are VARCHAR(4000), so a longer key is stored as
            // the decimal text of its string hash code instead.
            if (keyText.Length > 4000)
                return keyText.GetHashCode().ToString();

            return keyText;
        }

        /// <summary>
        /// Loads the status records of the specified query.
        /// </summary>
        /// <param name="query">The replicated query.</param>
        public void o (string query)
        {
            // Replaces the loaded list with the rows matching the query and resets the cursor to
            // -1, so C must be called before any accessor. When the table does not exist, the list
            // stays empty. Errors are logged but not thrown, which leaves whatever rows were read
            // before the failure.
            IResultSet results;
            IDataAccess dataAccess;
            string key;
            Yk columns;
            int sourceIndex;
            int destinationIndex;
            int queryIndex;
            int tableNameIndex;
            int lastModTimeIndex;
            int lastRunTimeIndex;
            int infoIndex;
            int statusIndex;
            int affectedRowsIndex;
            int otherIndex;
            Me.bO record;
            object value;
            string tableName;

            // clear the table status info before loading it
            this.records = new NCu<Me.bO>();
            this.position = -1;

            results = null;
            // The same normalization runs in d and j, so queries longer than 4000 characters are
            // looked up by the same MD5-prefixed key they were stored under.
            key = Me.NormalizeQuery (query);

            // SyncRoot is static, so loads, upserts and deletes are serialized across all
            // instances, not just this one.
            lock (Me.SyncRoot)
            {
                dataAccess = null;

                try
                {
                    dataAccess = this.OpenDataAccess ();

                    // false means a missing table is not created when reading. The early return
                    // still runs the finally block, which closes the connection.
                    if (!this.EnsureStatusTable (dataAccess, false))
                        return;

                    results = this.SelectStatus (dataAccess, key);
                    // Column positions are looked up by name, and each one is tested against -1
                    // below. A column missing from the current table layout therefore leaves its
                    // field at the default value.
                    columns = new Yk (results.GetMetadata ());

                    sourceIndex = columns.S ("Source", null);
                    destinationIndex = columns.S ("Destination", null);
                    queryIndex = columns.S ("Query", null);
                    tableNameIndex = columns.S ("TableName", null);
                    lastModTimeIndex = columns.S ("LastModTime", null);
                    lastRunTimeIndex = columns.S ("LastRunTime", null);
                    infoIndex = columns.S ("Info", null);
                    statusIndex = columns.S ("Status", null);
                    affectedRowsIndex = columns.S ("AffectedRows", null);
                    otherIndex = columns.S ("Other", null);

                    while (results.Next ())
                    {
                        record = new Me.bO();

                        if (lastModTimeIndex > -1)
                        {
                            // Type code 6 matches the TIMESTAMP columns, 11 matches INTEGER and 16
                            // matches VARCHAR, the same codes EnsureStatusTable registers.
                            value = results.GetValue (lastModTimeIndex, 6);

                            if (value != null)
                                record.J = (Oz)value;
                        }

                        if (lastRunTimeIndex > -1)
                        {
                            value = results.GetValue (lastRunTimeIndex, 6);

                            if (value != null)
                                record.arh = (Oz)value;
                        }

                        if (affectedRowsIndex > -1)
                        {
                            value = results.GetValue (affectedRowsIndex, 11);

                            if (value != null)
                                record.C = (int)value;
                        }

                        if (infoIndex > -1)
                            record.M = (string)results.GetValue (infoIndex, 16);

                        if (statusIndex > -1)
                            record.b = (string)results.GetValue (statusIndex, 16);

                        // In the TableName layout, the query text is rebuilt as "REPLICATE
                        // [name]", and Source, Destination, Query and Other are not read even if
                        // they exist.
                        if (tableNameIndex > -1)
                        {
                            tableName = (string)results.GetValue (tableNameIndex, 16);
                            record.a = WY.MI ("REPLICATE [{0}]", new string[] { tableName });
                        }
                        else
                        {
                            if (queryIndex > -1)
                                record.a = (string)results.GetValue (queryIndex, 16);
                            if (sourceIndex > -1)
                                record.F = (string)results.GetValue (sourceIndex, 16);
                            if (destinationIndex > -1)
                                record.c = (string)results.GetValue (destinationIndex, 16);
                            if (otherIndex > -1)
                                record.L = (string)results.GetValue (otherIndex, 16);
                        }

                        this.records.Add (record);
                    }
                }
                catch (System.Exception ex)
                {
                    // Unlike d and j, a failed load is only logged and not rethrown, so callers
                    // just see fewer or no rows.
                    if (this.logger != null)
                        this.logger.Log (2, "", "Loading Sync status DataContext for '{0}' query has failed. Error:{1}", new string[] { query, WY.Wi (ex) });
                }
                finally
                {
                    if (results != null)
                    {
                        try
                        {
                            results.Close ();
                        }
                        catch (System.Exception) { }
                    }

                    this.CloseDataAccess (dataAccess);
                }
            }
        }

        /// <summary>
        /// Advances the cursor over the loaded rows. It returns false when nothing has been loaded
        /// or the end is reached, and the position does not move then. For example, with 2 rows the
        /// calls return true (row 0), true (row 1), then false.
        /// </summary>
        public bool C ()
        {
            if (this.records == null)
                return false;
            if (this.position + 1 >= this.records.w ())
                return false;

            this.position++;
            return true;
        }

        /// <summary>
        /// This accessor and the ones below read the row at the current position, so they are
        /// meaningful only after C has returned true.
        /// </summary>
        public Oz D ()
        {
            return this.records.Mp (this.position).J;
        }

        public Oz j ()
        {
            return this.records.Mp (this.position).arh;
        }

        public string E ()
        {
            return this.records.Mp (this.position).b;
        }

        public string V ()
        {
            return this.records.Mp (this.position).M;
        }

        public int i ()
        {
            return this.records.Mp (this.position).C;
        }

        public string S ()
        {
            return this.records.Mp (this.position).a;
        }

        public string P ()
        {
            return this.records.Mp (this.position).F;
        }

        /// <summary>
        /// This parameterless o returns the Destination value of the current row; the o overload
        /// that takes a string loads the rows.
        /// </summary>
        public string o ()
        {
            return this.records.Mp (this.position).c;
        }

        public string X ()
        {
            return this.records.Mp (this.position).L;
        }

        /// <summary>
        /// Inserts or updates the status record of the specified query.
        /// </summary>
        /// <param name="query">The replicated query.</param>
        /// <param name="lastModTime">The last modification time.</param>
        /// <param name="lastRunTime">The last run time.</param>
        /// <param name="status">The status.</param>
        /// <param name="info">The status information.</param>
        /// <param name="affectedRows">The number of affected rows.</param>
        /// <param name="other">Other information.</param>
        public void d (string query, Oz lastModTime, Oz lastRunTime, string status, string info, int affectedRows, string other)
        {
            // Uses StatusRecordExists to choose between UPDATE and INSERT. A failure is logged and
            // rethrown, and the connection is still closed in finally.
            lock (Me.SyncRoot)
            {
                IDataAccess dataAccess;
                string key;
                SqlCollection<SqlColumn> columns;
                QueryParameterCollection parameters;
                SqlStatement statement;
                SqlConditionNode criteria;
                string tableName;
                SqlStatement parsed;
                SqlBuilder builder;
                IResultSet results;

                dataAccess = null;
                key = Me.NormalizeQuery (query);

                try
                {
                    dataAccess = this.OpenDataAccess ();
                    // true means a missing table is created here, so the column layout is known
                    // before HasColumn is consulted. A failed CREATE throws into the catch below.
                    this.EnsureStatusTable (dataAccess, true);

                    columns = new SqlCollection<SqlColumn>();
                    parameters = new QueryParameterCollection();
                    statement = null;
                    criteria = null;

                    // StatusRecordExists returns false on any error, so a failing lookup leads to
                    // an INSERT attempt.
                    if (this.StatusRecordExists (dataAccess, key))
                    {
                        // Sync status table has the prior record with the current information.
                        // Perform the UPDATE here to keep the latest per source query.
                        statement = new SqlUpdateStatement ();
                        statement.SetTable (new SqlTable ("EVDEFEN_SYNC_STATUS"));

                        // LastModTime is written only when it is non-null, so an update keeps the
                        // stored value. LastRunTime is written even when it is null.
                        if (lastModTime != null)
                            Me.AddColumn (columns, parameters, "LastModTime", 6, lastModTime);

                        Me.AddColumn (columns, parameters, "LastRunTime", 6, lastRunTime);
                        Me.AddColumn (columns, parameters, "Status", 16, status);

                        // Info is cut to 4000 characters to fit the VARCHAR(4000) column.
                        if (info.Length > 4000)
                            info = Nkk.o (info, 0, 4000);

                        Me.AddColumn (columns, parameters, "Info", 16, info);

                        // A Source column marks the layout keyed by Query. The update then matches
                        // on Query and, only when this instance has its own connection, also on
                        // Source and Destination for keys for which WY.Ac does not hold.
                        if (this.HasColumn ("Source"))
                        {
                            Me.AddColumn (columns, parameters, "AffectedRows", 11, affectedRows);
                            Me.AddColumn (columns, parameters, "Other", 16, other);
                            criteria = Me.AddCriteria (criteria, parameters, "Query", 16, key);

                            if (this.sharedAccess == null)
                            {
                                if (!WY.Ac (this.sourceKey))
                                    criteria = Me.AddCriteria (criteria, parameters, "Source", 16, this.sourceKey);
                                if (!WY.Ac (this.destinationKey))
                                    criteria = Me.AddCriteria (criteria, parameters, "Destination", 16, this.destinationKey);
                            }
                        }
                        else
                        {
                            // In the TableName layout, an MD5-prefixed key is stored as the table
                            // name itself. Otherwise the key is parsed as SQL and its table name
                            // is used, falling back to the raw key when no statement results.
                            if (key != null && key.StartsWith ("MD5:"))
                            {
                                tableName = key;
                            }
                            else
                            {
                                parsed = SqlParser.Parse (key).GetStatement ();
                                tableName = (parsed == null) ? key : parsed.GetTableName ();
                            }

                            if (this.HasColumn ("AffectedRows"))
                                Me.AddColumn (columns, parameters, "AffectedRows", 11, affectedRows);

                            criteria = Me.AddCriteria (criteria, parameters, "TableName", 16, tableName);
                        }
                    }
                    else
                    {
                        // The insert writes Source and Destination even when the access is shared,
                        // although update, delete and select then leave them out of their filters.
                        statement = new SqlInsertStatement ();
                        statement.SetTable (new SqlTable ("EVDEFEN_SYNC_STATUS"));

                        if (lastModTime != null)
                            Me.AddColumn (columns, parameters, "LastModTime", 6, lastModTime);

                        Me.AddColumn (columns, parameters, "LastRunTime", 6, lastRunTime);
                        Me.AddColumn (columns, parameters, "Status", 16, status);

                        if (info.Length > 4000)
                            info = Nkk.o (info, 0, 4000);

                        Me.AddColumn (columns, parameters, "Info", 16, info);

                        if (this.HasColumn ("Source"))
                        {
                            Me.AddColumn (columns, parameters, "Source", 16, this.sourceKey);
                            Me.AddColumn (columns, parameters, "Destination", 16, this.destinationKey);
                            Me.AddColumn (columns, parameters, "Query", 16, key);
                            Me.AddColumn (columns, parameters, "AffectedRows", 11, affectedRows);
                            Me.AddColumn (columns, parameters, "Other", 16, other);
                        }
                        else
                        {
                            if (key != null && key.StartsWith ("MD5:"))
                            {
                                tableName = key;
                            }
                            else
                            {
                                parsed = SqlParser.Parse (key).GetStatement ();
                                tableName = (parsed == null) ? key : parsed.GetTableName ();
                            }

                            Me.AddColumn (columns, parameters, "TableName", 16, tableName);

                            if (this.HasColumn ("AffectedRows"))
                                Me.AddColumn (columns, parameters, "AffectedRows", 11, affectedRows);
                        }
                    }

                    // criteria is still null on the insert path, so the INSERT has no WHERE
                    // clause.
                    statement.SetColumns (columns);
                    statement.SetCriteria (criteria);

                    // The statement is rendered to text and parsed again into a query. Its @p_ and
                    // @cp_ placeholders bind to parameters numbered in the order AddColumn and
                    // AddCriteria added them. Example: an update with LastModTime set uses p_0
                    // through p_5 for the six values and cp_6 for Query.
                    builder = SqlBuilder.CreateBuilder ();
                    builder.SetStatement (statement);

                    results = null;
                    try
                    {
                        results = dataAccess.ExecuteQuery (new SQLQuery (SqlParser.Parse (builder.Build ())), parameters);
                    }
                    finally
                    {
                        if (results != null)
                            results.Close ();
                    }
                }
                catch (System.Exception ex)
                {
                    if (this.logger != null)
                        this.logger.Log (2, "", "Upserting Sync status DataContext for '{0}' query has failed. Error:{1}", new string[] { query, WY.Wi (ex) });

                    // The error is rethrown after logging, so the caller sees the failed write.
                    throw ex;
                }
                finally
                {
                    this.CloseDataAccess (dataAccess);
                }
            }
        }

        /// <summary>
        /// Deletes the status record of the specified query.
        /// </summary>
        /// <param name="query">The replicated query.</param>
        public void j (string query)
        {
            // Deletes matching rows only when WY.Ac does not hold for the key; otherwise nothing
            // is executed. A missing table is not created and the method just returns.
            lock (Me.SyncRoot)
            {
                IDataAccess dataAccess;
                IResultSet results;
                string key;

                dataAccess = null;
                results = null;

                key = Me.NormalizeQuery (query);

                try
                {
                    dataAccess = this.OpenDataAccess ();

                    if (!WY.Ac (key))
                    {
                        if (!this.EnsureStatusTable (dataAccess, false))
                            return;

                        QueryParameterCollection parameters = new QueryParameterCollection();
                        SqlDeleteStatement statement = new SqlDeleteStatement ();
                        SqlConditionNode criteria = null;

                        statement.SetTable (new SqlTable ("EVDEFEN_SYNC_STATUS"));

                        // The filters match those used by d's update and SelectStatus, so the
                        // delete removes the rows those methods would address.
                        if (this.HasColumn ("Source"))
                        {
                            criteria = Me.AddCriteria (criteria, parameters, "Query", 16, key);

                            if (this.sharedAccess == null)
                            {
                                if (!WY.Ac (this.sourceKey))
                                    criteria = Me.AddCriteria (criteria, parameters, "Source", 16, this.sourceKey);
                                if (!WY.Ac (this.destinationKey))
                                    criteria = Me.AddCriteria (criteria, parameters, "Destination", 16, this.destinationKey);
                            }
                        }
                        else
                        {
                            string tableName = null;

                            if (key != null && key.StartsWith ("MD5:"))
                            {
                                tableName = key;
                            }
                            else
                            {
                                SqlStatement parsed = SqlParser.Parse (key).GetStatement ();
                                tableName = (parsed == null) ? key : parsed.GetTableName ();
                            }

                            criteria = Me.AddCriteria (criteria, parameters, "TableName", 16, tableName);
                        }

                        statement.SetCriteria (criteria);

                        SqlBuilder builder = SqlBuilder.CreateBuilder ();
                        builder.SetStatement (statement);

                        SQLQuery deleteQuery = new SQLQuery (SqlParser.Parse (builder.Build ()));

                        results = dataAccess.ExecuteQuery (deleteQuery, parameters);
                    }
                }
                catch (System.Exception ex)
                {
                    if (this.logger != null)
                        this.logger.Log (2, "", "Deleting Sync status DataContext for '{0}' query has failed. Error:{1}", new string[] { query, WY.Wi (ex) });

                    // Logged and rethrown as in d; the finally block still closes the result set
                    // and the connection.
                    throw ex;
                }
                finally
                {
                    if (results != null)
                        results.Close ();

                    this.CloseDataAccess (dataAccess);
                }
            }
        }

        /// <summary>
        /// Returns the shared data access unchanged. Otherwise it creates and connects a new
        /// connection from providerName and connectionString on each call, which the caller must
        /// hand to CloseDataAccess.
        /// </summary>
        private IDataAccess OpenDataAccess ()
        {
            IDataAccess dataAccess;

            if (this.sharedAccess == null)
            {
                NkO properties = new NkO();

                properties.u ("providername", this.providerName);
                properties.u ("connectionstring", this.connectionString);

                dataAccess = new bD (this.logger).K (this.providerName, properties);
                dataAccess.Connect ();
            }
            else
            {
                dataAccess = this.sharedAccess;
            }

            return dataAccess;
        }

        private void CloseDataAccess (IDataAccess dataAccess)
        {
            // The shared data access belongs to the provider and is never disconnected here.
            if (this.sharedAccess == dataAccess)
                return;

            try
            {
                // Disconnect failures are logged but not thrown, so they do not hide an exception
                // already in flight.
                if (dataAccess != null)
                    dataAccess.Disconnect ();
            }
            catch (System.Exception ex)
            {
                if (this.logger != null)
                    this.logger.Log (2, "", "Closing Sync status DataContext has failed. Error: {0}", new string[] { WY.Wi (ex) });
            }
        }

        /// <summary>
        /// Once columns are cached, later calls return true without querying. The layout seen first
        /// therefore decides HasColumn for the rest of this instance's life.
        /// </summary>
        private bool EnsureStatusTable (IDataAccess dataAccess, bool create)
        {
            if (this.statusColumns != null)
                return true;

            // WHERE 0=1 returns no rows but still yields the column metadata, which is what is
            // cached.
            string selectText = "SELECT * FROM [EVDEFEN_SYNC_STATUS] WHERE 0=1";
            IResultSet results = null;

            bool exists;

            try
            {
                results = dataAccess.ExecuteQuery (new SQLQuery (SqlParser.Parse (selectText)));
                exists = true;

                this.statusColumns = new Yk (results.GetMetadata ());
            }
            catch (System.Exception)
            {
                // Any failure of the probe is treated as a missing table.
                exists = false;
            }
            finally
            {
                if (results != null)
                {
                    try
                    {
                        results.Close ();
                    }
                    catch (System.Exception) {}
                }
            }

            // A table is created only when the caller asks for it. Otherwise a missing table
            // returns false and statusColumns stays null.
            if (create && !exists)
            {
                // The created table has the Query-keyed layout with Source and Destination and no
                // TableName column.
                string createText = "CREATE TABLE [EVDEFEN_SYNC_STATUS] ([Source] VARCHAR(4000), [Destination] VARCHAR(4000), [Query] VARCHAR(4000), [LastModTime] TIMESTAMP,[LastRunTime] TIMESTAMP, [Status] VARCHAR(1), [Info] VARCHAR(4000), [AffectedRows] INTEGER,[Other] VARCHAR(4000))";

                try
                {
                    dataAccess.ExecuteQuery (new SQLQuery (SqlParser.Parse (createText)));

                    // The metadata is filled in by hand with the same type codes used for
                    // parameters, so HasColumn ("Source") is true right after creation.
                    this.statusColumns = new Yk ();
                    this.statusColumns.m (new ColumnInfo ("Source", 16, 4000));
                    this.statusColumns.m (new ColumnInfo ("Destination", 16, 4000));
                    this.statusColumns.m (new ColumnInfo ("Query", 16, 4000));
                    this.statusColumns.m (new ColumnInfo ("LastModTime", 6, 19));
                    this.statusColumns.m (new ColumnInfo ("LastRunTime", 6, 19));
                    this.statusColumns.m (new ColumnInfo ("Status", 16, 1));
                    this.statusColumns.m (new ColumnInfo ("Info", 16, 4000));
                    this.statusColumns.m (new ColumnInfo ("AffectedRows", 11, 10));
                    this.statusColumns.m (new ColumnInfo ("Other", 16, 4000));

                    exists = true;
                }
                catch (System.Exception ex)
                {
                    if (this.logger != null)
                        this.logger.Log (2, "", "Creating EVDEFEN_STATUS_TABLE is failed. Error:{1}", new string[] { WY.Wi (ex) });

                    throw ex;
                }
            }

            return exists;
        }

        /// <summary>
        /// Returns true when the select finds at least one row. A key for which WY.Ac holds, or any
        /// error, gives false.
        /// </summary>
        private bool StatusRecordExists (IDataAccess dataAccess, string key)
        {
            IResultSet results = null;

            try
            {
                if (WY.Ac (key))
                    return false;

                results = this.SelectStatus (dataAccess, key);
                return results.Next ();
            }
            catch (System.Exception)
            {
                return false;
            }
            finally
            {
                if (results != null)
                {
                    results.Close ();
                }
            }
        }

        /// <summary>
        /// Builds SELECT * with the same matching rules as update and delete. The caller owns the
        /// returned result set and must close it. With the Query layout and a key for which WY.Ac
        /// holds, only the Source/Destination filters apply, and none at all with shared access.
        /// </summary>
        private IResultSet SelectStatus (IDataAccess dataAccess, string key)
        {
            QueryParameterCollection parameters = new QueryParameterCollection();
            SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
            columns.Add (new SqlWildcardColumn());

            SqlSelectStatement statement = new SqlSelectStatement ();
            SqlConditionNode criteria = null;
            statement.SetTable (new SqlTable ("EVDEFEN_SYNC_STATUS"));

            statement.SetColumns (columns);

            // Before EnsureStatusTable has succeeded, HasColumn is false, so the TableName branch
            // is taken.
            if (this.HasColumn ("Source"))
            {
                if (!WY.Ac (key))
                    criteria = Me.AddCriteria (criteria, parameters, "Query", 16, key);

                if (this.sharedAccess == null)
                {
                    if (!WY.Ac (this.sourceKey))
                        criteria = Me.AddCriteria (criteria, parameters, "Source", 16, this.sourceKey);

                    if (!WY.Ac (this.destinationKey))
                        criteria = Me.AddCriteria (criteria, parameters, "Destination", 16, this.destinationKey);
                }
            }
            else
            {
                if (!WY.Ac (key))
                {
                    string tableName;

                    if (key.StartsWith ("MD5:"))
                    {
                        tableName = key;
                    }
                    else
                    {
                        SqlStatement parsed = SqlParser.Parse (key).GetStatement ();
                        tableName = (parsed == null) ? key : parsed.GetTableName ();
                    }

                    criteria = Me.AddCriteria (criteria, parameters, "TableName", 16, tableName);
                }
            }

            statement.SetCriteria (criteria);

            SqlBuilder builder = SqlBuilder.CreateBuilder ();
            builder.SetStatement (statement);

            SQLQuery selectQuery = new SQLQuery (SqlParser.Parse (builder.Build ()));

            IResultSet results = dataAccess.ExecuteQuery (selectQuery, parameters);

            return results;
        }

        /// <summary>
        /// False until EnsureStatusTable has read or created the table's columns.
        /// </summary>
        private bool HasColumn (string name)
        {
            return (this.statusColumns != null) && this.statusColumns.w (name);
        }

        private static string BuildLocalConnectionString (ul provider)
        {
            // When the provider's path is an existing directory, NVQ.r () and Mk.C are appended to
            // form the file path; otherwise the path is used as it is.
            string path = provider.qI ().r ();

            if (Directory.Exists (path))
                path = path + NVQ.r () + Mk.C;

            path = "data source=file:" + path;

            return path;
        }

        /// <summary>
        /// The provider's store may hold the status table only if its DML capabilities include
        /// INSERT, UPDATE and DELETE and its DDL capabilities include CREATE. A null capability
        /// text after WY.Ae counts as unrestricted. The checks are case-sensitive substring
        /// matches.
        /// </summary>
        private static bool CanStoreStatus (IDataAccess dataAccess)
        {
            DbOption option = dataAccess.GetDbOption ();

            string dml = WY.Ae (option.DMLCapabilities);
            bool canModify = dml == null || (dml.Contains ("INSERT") && dml.Contains ("UPDATE") && dml.Contains ("DELETE"));

            string ddl = WY.Ae (option.DDLCapabilities);
            bool canCreate = ddl == null || ddl.Contains ("CREATE");

            return canModify && canCreate;
        }

        private static void AddColumn (SqlCollection<SqlColumn> columns, QueryParameterCollection parameters, string name, int dataType, object value)
        {
            // The parameter name is taken from the current parameter count, so names stay unique
            // when columns and criteria share one collection.
            string parameterName = "p_" + parameters.Size ();

            columns.Add (new SqlGeneralColumn (name, new SqlValueExpression ("@" + parameterName)));
            parameters.Add (new QueryParameter (parameterName, dataType, value));
        }

        private static SqlConditionNode AddCriteria (SqlConditionNode criteria, QueryParameterCollection parameters, string name, int dataType, object value)
        {
            string parameterName = "cp_" + parameters.Size ();
            parameters.Add (new QueryParameter (parameterName, dataType, value));

            if (criteria == null)
            {
                return new SqlCriteria (new SqlGeneralColumn (name), ComparisonType.EQUAL, new SqlValueExpression ("@" + parameterName));
            }

            return new SqlCondition (criteria, SqlLogicalOperator.And, new SqlCriteria (new SqlGeneralColumn (name), ComparisonType.EQUAL, new SqlValueExpression ("@" + parameterName)));
        }

        /// <summary>
        /// Replaces a query longer than 4000 characters with its hash.
        /// </summary>
        /// <param name="query">The replicated query.</param>
        /// <returns>The query, or its hash prefixed with "MD5:".</returns>
        private static string NormalizeQuery (string query)
        {
            // A query of exactly 4000 characters is kept as it is, which fits the VARCHAR(4000)
            // Query column; 4001 characters or more are replaced by the hash form.
            if (WY.Ac (query) || query.Length <= 4000)
                return query;

            return "MD5:" + WY.iL (WY.iF (WY.ix (query)));
        }

        /// <summary>
        /// One loaded row: F Source, c Destination, a Query (or REPLICATE text), L Other, J
        /// LastModTime, arh LastRunTime, b Status, M Info, C AffectedRows.
        /// </summary>
        internal sealed class bO
        {
            public string F;
            public string c;
            public string a;
            public string L;
            public Oz J;
            public Oz arh;
            public string b;
            public string M;
            public int C;
        }

        /// <summary>
        /// When set, status rows go through the provider's own data access. Update, delete and
        /// select then drop the Source and Destination filters.
        /// </summary>
        private IDataAccess sharedAccess;
        /// <summary>
        /// Provider name and connection string are used by OpenDataAccess only when sharedAccess is
        /// null.
        /// </summary>
        private string providerName;
        private string connectionString;
        private ILogger logger;

        /// <summary>
        /// Rows loaded by o and walked by C; position is -1 before the first row.
        /// </summary>
        private NCu<Me.bO> records;
        private int position;

        /// <summary>
        /// Built once in N and compared against the Source and Destination columns.
        /// </summary>
        private string sourceKey;
        private string destinationKey;

        /// <summary>
        /// Cached table metadata; null means the table has not yet been found or created.
        /// </summary>
        private Yk statusColumns = null;

        private static object SyncRoot = new object();

        /// <summary>
        /// Private, so instances are created only through N.
        /// </summary>
        private Me()
        {
            position = -1;
        }
    }
}
