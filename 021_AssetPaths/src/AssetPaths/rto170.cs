/*
 * Brings a cache table's columns in line with the metadata of a result set, then writes the result
 * set's rows into that table through a writer chosen from the sync options. Execute drives the
 * sequence: LoadTableColumns reads, backs up, creates or alters the table; TruncateTable can empty
 * it after taking a backup; ResolveAccessMode and CreateWriter pick the writer. On a write failure
 * the backup is restored, and at the end it is dropped unless KeepBackup is set. A TableState
 * created per Execute call carries the backup, final columns and schema-changed and truncated
 * flags between these steps, while ColumnChange records how a source column differs from its
 * cached counterpart.
 */
using System;
using System.Collections.Generic;

namespace AssetPaths
{
    /// <summary>
    /// Synchronizes the schema of a table in the Cache database with the columns of a result set,
    /// then writes the rows of the result set into the table named by the table attribute.
    /// </summary>
    internal class TableCacheSync : CacheExecutorBase
    {
        /// <summary>
        /// Shorthand constructor that passes access table mode 0, which CreateWriter maps to
        /// MergeTempTableWriter when action 2 is set.
        /// </summary>
        public TableCacheSync(SqlDataSource owner, EvdeFen.Sql.ILogger logger)
        : this(owner, logger, 0)
        { }

        /// <summary>
        /// The access table mode is stored once here; Execute copies it per call, so
        /// ResolveAccessMode never alters the stored value.
        /// </summary>
        public TableCacheSync(SqlDataSource owner, EvdeFen.Sql.ILogger logger, int accessTableMode)
        {
            m_Owner = owner;
            m_Logger = logger;
            m_AccessTableMode = accessTableMode;

            m_TableContext = null;
            // Defaults to true, so writers get batching enabled unless SetCheckEnabled(false) is
            // called before Execute.
            m_MarkDataDeleted = true;
        }

        /// <summary>
        /// The flag is read only inside Execute and handed to the writer through SetBatchEnabled,
        /// so it must be set before Execute runs.
        /// </summary>
        public void SetCheckEnabled(bool enabled)
        {
            m_MarkDataDeleted = enabled;
        }

        /// <summary>
        /// Returns an empty CacheResult when DataMode is 1 or lower, because no writer runs;
        /// otherwise it returns the writer's result. Any exception from the writer is rethrown
        /// after a restore.
        /// </summary>
        public virtual CacheResult Execute(EvdeFen.Sql.IResultSet resultSet, EvdeFen.Sql.SqlTable table, SyncOptions options)
        {
            int accessTableMode;

            CacheResult result = new CacheResult();

            // A new table state is created for each Execute call, so the backup, truncation and
            // schema flags of an earlier call do not carry over.
            m_TableContext = new TableState();

            // When action 1 is off, no schema work happens and Columns stays null, so the writer
            // receives null as its column list.
            if (options.HasAction(1))
            {
                //
                // Create or synchronize the table schema from the query results.
                //
                m_TableContext.Columns = LoadTableColumns(m_TableContext, table, resultSet.GetMetadata(), options);
            }

            // DataMode values of 1 or below skip the data phase entirely, but the backup cleanup
            // at the end still runs.
            if (options.DataMode > 1)
            {
                //
                // Send the query results to the Cache database table.
                //

                accessTableMode = m_AccessTableMode;
                // A newly created table has IsSchemaChanged set and is already empty, so it is not
                // backed up and truncated again.
                if (options.HasDataOption(1) && !m_TableContext.IsSchemaChanged)
                    TruncateTable(m_TableContext, table);

                try
                {
                    // Only under action 2 can the mode be switched to 2, after a truncation, a new
                    // table or a table without key columns.
                    if (options.HasAction(2))
                        accessTableMode = ResolveAccessMode(m_TableContext, accessTableMode);
                    // CreateWriter re-checks action 2, so without it the adjusted mode is never
                    // used and action 4 or the default decides the writer.
                    CacheWriterBase executer = CreateWriter(options, accessTableMode);
                    executer.SetBatchEnabled(m_MarkDataDeleted);
                    result = executer.WriteRows(resultSet, table, m_TableContext.Columns, options);
                }
                catch (System.Exception exception)
                {
                    // Restores the rename or merge backup made during schema load or truncation
                    // before rethrowing, so a failed write leaves the earlier table contents in
                    // place.
                    if (m_TableContext.Backup != null)
                        m_TableContext.Backup.RestoreFromBackup(table);
                    throw exception;
                }
            }

            // With KeepBackup set the backup table is left in the database; otherwise it is
            // dropped here after a successful run.
            if (!options.KeepBackup)
            {
                //
                // Commit everything to database.
                //
                if (m_TableContext.Backup != null)
                    m_TableContext.Backup.DropBackup(table);
            }

            return result;
        }

        /// <summary>
        /// Returns the columns of the cache table as they stand after any backup, creation or
        /// alteration, so the writer sees real table columns rather than the source metadata. For
        /// example, if a column was added by SyncColumns, the array is re-read and includes it.
        /// </summary>
        protected internal virtual EvdeFen.Sql.ColumnInfo[] LoadTableColumns(TableState tableContext, EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] sourceTableSchema, SyncOptions options)
        {
            //
            // Retrieve local schema columns.
            //
            EvdeFen.Sql.ColumnInfo[] localTableSchema;
            // Any failure while reading the local columns is treated the same as a missing table,
            // which leads to CREATE TABLE below.
            try
            {
                localTableSchema = m_Owner.GetColumns(table.GetCatalog(),
                    table.GetSchema(), table.GetName());
            }
            catch (System.Exception)
            {
                localTableSchema = null;
            }

            //
            // Check it local schema found.
            //
            bool findLocalSchema = localTableSchema != null && localTableSchema.Length > 0;
            // With schema option 1 an existing table is moved aside by RenameBackupStrategy, and
            // clearing findLocalSchema makes the code below build a fresh table from the source
            // columns.
            if (findLocalSchema && options.HasSchemaOption(1))
            {
                //
                // Backup local schema.
                //

                tableContext.Backup = new RenameBackupStrategy(m_Owner, m_Logger);

                this.LogMessage(4, "", "Backup the table '{0}'",
                   new string[] { table.GetFullName() });
                tableContext.Backup.MoveToBackup(table);

                findLocalSchema = false;
            }

            //
            // Process sync schema with cache schema.
            //
            EvdeFen.Sql.ColumnInfo[] cacheTableSchema = sourceTableSchema;
            // Source column names are made unique using the configured name length and case rule
            // before they are compared or used to create a table.
            cacheTableSchema = SqlTableHelper.MakeColumnsUnique(cacheTableSchema, options.ColumnNameLength, options.ColumnNameIgnoreCase);

            bool copyTableStruct = false;
            if (findLocalSchema)
            {
                // SyncColumns returns true only when it added, renamed, resized or dropped at
                // least one column, which triggers the re-read below.
                if (SyncColumns(table, cacheTableSchema, localTableSchema, options))
                {
                    copyTableStruct = true;
                }
            }
            else
            {
                //
                // Created a new local table.
                //
                table = CreateTable(table, cacheTableSchema);
                // Setting IsSchemaChanged also makes ResolveAccessMode pick mode 2 later when
                // action 2 is set.
                copyTableStruct = true;

                //
                // Notice : The new table need not be truncated.
                //
                tableContext.IsSchemaChanged = true;
            }

            // Re-reading after a change keeps the returned array matching the live table,
            // including names chosen by the database.
            if (copyTableStruct)
            {
                //
                // Update schema information.
                //
                localTableSchema = m_Owner.GetColumns(table.GetCatalog(),
                    table.GetSchema(), table.GetName());
            }

            // When no change was made this is the array read at the start, unmodified.
            return localTableSchema;
        }

        /// <summary>
        /// Takes a merge-style backup unless one exists, then deletes every row; the backup is what
        /// Execute restores from if the later write fails.
        /// </summary>
        protected internal virtual void TruncateTable(TableState tableContext, EvdeFen.Sql.SqlTable table)
        {
            //
            // Keep a backup table.
            //
            if (tableContext.Backup == null)
            {
                // A rename backup already created by LoadTableColumns is kept, and no second
                // backup is made.
                tableContext.Backup = new MergeBackupStrategy(m_Owner, m_Logger);
                this.LogMessage(4, "", "Backup the table '{0}'",
                    new string[] { table.GetFullName() });
                tableContext.Backup.MoveToBackup(table);
            }

            //
            // Truncate the Cache database table.
            //
            this.LogMessage(4, "", "Truncate the table '{0}'.",
                  new string[] { table.GetFullName() });
            try
            {
                SqlTableHelper.DeleteAllRows(m_Owner, table);
                // Set only after the delete succeeds; ResolveAccessMode uses it to switch to plain
                // inserts, since an empty table has no rows to merge with.
                tableContext.IsTruncated = true;
            }
            catch (System.Exception e)
            {
                this.LogMessage(4, "", "Unable to truncate the table '{0}'.",
                      new string[] { table.GetFullName() });
                // The failure is logged at level 4 and rethrown, so Execute stops before any
                // writer is created.
                throw e;
            }
        }

        /// <summary>
        /// Builds a CREATE TABLE from the given column metadata, runs it through the owner and
        /// returns the same table object it was given.
        /// </summary>
        protected internal virtual EvdeFen.Sql.SqlTable CreateTable(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] cols)
        {

            // Null or empty column arrays are rejected, so a table is never created without
            // columns.
            if (table == null || cols == null || cols.Length < 1)
                throw new System.Exception("Lack of table name or the column information for creating table.");

            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> newColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            for (int i = 0; i < cols.Length; i++)
            {
                EvdeFen.Sql.ColumnInfo columnInfo = cols[i];
                EvdeFen.Sql.SqlColumnDefinition newColumn = new EvdeFen.Sql.SqlColumnDefinition();
                newColumn.ColumnName = columnInfo.GetColumnAlias() == null ? columnInfo.GetColumnName() : columnInfo.GetColumnAlias(); // Column alias will first.
                newColumn.DataType = DataTypeMapper.GetTypeName(columnInfo.GetDataType());
                // Size and scale become text by concatenation, so a size of 80 becomes "80".
                newColumn.ColumnSize = columnInfo.GetColumnSize() + "";
                newColumn.Scale = columnInfo.GetScale() + "";
                newColumn.IsNullable = columnInfo.GetIsNullable();
                newColumn.IsKey = columnInfo.GetIsKey();
                // IsUnique mirrors the key flag, so every key column is also declared unique.
                newColumn.IsUnique = columnInfo.GetIsKey();
                // The AutoIncrement text is set only for auto-increment columns and left empty
                // otherwise.
                newColumn.AutoIncrement = columnInfo.GetIsAutoIncrement() ? "AutoIncrement" : "";
                newColumns.Add(newColumn);
            }
            // The statement is built without a dialect; SQL text comes from the Sqlite builder
            // below and is parsed back into a query.
            EvdeFen.Sql.SqlCreateTableStatement create_ = new EvdeFen.Sql.SqlCreateTableStatement((EvdeFen.Sql.Dialect)null);
            create_.SetTable(table);
            create_.SetColumnDefinition(newColumns);

            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            sqlBuilder.SetStatement(create_);

            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build()), 1);
            LogQuery(m_Logger, 4, query.GetQuery(), null);

            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                // An empty parameter collection is passed because the statement carries no
                // parameters.
                resultSet = m_Owner.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally
            {
                // The result set is closed in finally so it is released even when execution
                // throws; errors from Close are swallowed so they cannot hide the original
                // exception.
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }

            return table;
        }

        /// <summary>
        /// Applies the differences from CompareColumns in three passes, first additions, then name
        /// and size changes, then drops, each gated by a schema option bit. It returns true if any
        /// ALTER ran, and the first failing ALTER is logged and rethrown, stopping the remaining
        /// passes.
        /// </summary>
        protected internal virtual bool SyncColumns(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo[] sourceCols, EvdeFen.Sql.ColumnInfo[] backupCols, SyncOptions options)
        {

            // Null column arrays or schema mode 0 leave the table untouched and report no change.
            if (sourceCols == null || backupCols == null)
                return false;

            if (options.SchemaMode == 0)
                return false;

            // Names are compared using options.IgnoreCase here, which is separate from the
            // ColumnNameIgnoreCase used when the names were made unique.
            ColumnSyncPlan diff = CompareColumns(sourceCols, backupCols, options.IgnoreCase);

            bool dirty = false;

            foreach (EvdeFen.Sql.ColumnInfo col in diff.AddedColumns)
            {
                // Without schema option 2 the first new source column aborts the sync with an
                // exception, before any other ALTER in this method has run.
                if (!options.HasSchemaOption(2))
                    throw ErrorFactory.CreateException("", "Unable to cache data. The table schema has been modified.", new object[0]);

                try
                {
                    AddColumn(table, col);
                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogInfo,
                            "",
                            "The column [{0}] has been added to the schema.",
                            new string[] { col.GetColumnAlias() });
                    }
                    dirty = true;
                }
                catch (System.Exception e)
                {
                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogError,
                            "",
                            "Unable to add the column [{0}] to the schema. {1}",
                            new string[] { col.GetColumnAlias(), TextHelper.GetErrorMessage(e) });
                    }
                    throw e;
                }
            }

            foreach (ColumnChange columnMatch in diff.ModifiedColumns)
            {
                // Flag 4 means the source column matched a cached column by name but its alias
                // differs, so the cached column is renamed to the alias.
                if (columnMatch.HasChange(4))
                {
                    // When option 8 is off, continue skips the datatype and size checks for this
                    // column too.
                    if (!options.HasSchemaOption(8))
                        continue;

                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogWarning,
                                "",
                                MessageFormatter.Format("Column name '{0}' does not match the name '{1}' found in the cache.",
                                    new object[] { columnMatch.SourceColumn.GetColumnAlias(), columnMatch.TargetColumn.GetColumnName() }));
                    }

                    try
                    {
                        // Arguments are passed cached column first: RenameColumn takes the current
                        // name from it and the new name from the source column's alias.
                        this.RenameColumn(table, columnMatch.TargetColumn, columnMatch.SourceColumn);
                        if (m_Logger != null)
                        {
                            m_Logger.Log(SqlDataSource.LogInfo,
                                "",
                                "The column [{0}] has been modify from the schema.",
                                new string[] { columnMatch.SourceColumn.GetColumnAlias() });
                        }
                        dirty = true;
                    }
                    catch (System.Exception e)
                    {
                        if (m_Logger != null)
                        {
                            m_Logger.Log(SqlDataSource.LogError,
                                "",
                                "Unable to modify the column [{0}] from the schema. {1}",
                                new string[] { columnMatch.SourceColumn.GetColumnAlias(), TextHelper.GetErrorMessage(e) });
                        }
                        throw e;
                    }
                }

                // A datatype difference only produces a warning; the table is not altered, and
                // continue means the size check below is not reached for this column.
                if (columnMatch.HasChange(2))
                {
                    if (!options.HasSchemaOption(8))
                        continue;

                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogWarning,
                                "",
                                MessageFormatter.Format("Column {0} datatype '{1}' does not match the datatype found in the cache.",
                                    new object[] { columnMatch.SourceColumn.GetColumnAlias(), columnMatch.TargetColumn.GetColumnName() }));
                    }
                    continue;
                }

                // Size changes are applied only to columns whose datatype matched, because a
                // datatype difference exits earlier through continue.
                if (columnMatch.HasChange(1))
                {
                    if (!options.HasSchemaOption(16))
                        continue;

                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogWarning,
                            "",
                            MessageFormatter.Format("Column {0} size ({1}) does not match the column size found in the cache ({2}).",
                                new object[] { columnMatch.SourceColumn.GetColumnAlias(), columnMatch.SourceColumn.GetColumnSize(), columnMatch.TargetColumn.GetColumnSize() }));
                    }

                    try
                    {
                        // The cached column supplies the column name and the source column
                        // supplies the type name, size and scale written into ALTER COLUMN.
                        ChangeColumnType(table, columnMatch.TargetColumn, columnMatch.SourceColumn);
                        if (m_Logger != null)
                        {
                            m_Logger.Log(SqlDataSource.LogInfo,
                                "",
                                "The column [{0}] has been modify from the schema.",
                                new string[] { columnMatch.SourceColumn.GetColumnAlias() });
                        }
                        dirty = true;
                    }
                    catch (System.Exception e)
                    {
                        if (m_Logger != null)
                        {
                            m_Logger.Log(SqlDataSource.LogError,
                                "",
                                "Unable to modify the column [{0}] from the schema. {1}",
                                new string[] { columnMatch.SourceColumn.GetColumnAlias(), TextHelper.GetErrorMessage(e) });
                        }
                        throw e;
                    }
                    continue;
                }
            }

            foreach (EvdeFen.Sql.ColumnInfo col in diff.DroppedColumns)
            {
                // Cached columns that have no source match are dropped only under schema option 4.
                // A drop sets dirty, so the columns are read again afterwards.
                if (!options.HasSchemaOption(4))
                    continue;

                try
                {
                    this.DropColumn(table, col);
                    dirty = true;
                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogInfo,
                            "",
                            "The column [{0}] has been drop from the schema.",
                            new string[] { col.GetColumnAlias() });
                    }
                }
                catch (System.Exception e)
                {
                    if (m_Logger != null)
                    {
                        m_Logger.Log(SqlDataSource.LogError,
                            "",
                            "Unable to drop the column [{0}] from the schema. {1}",
                            new string[] { col.GetColumnAlias(), TextHelper.GetErrorMessage(e) });
                    }
                    throw e;
                }

            }

            // True tells LoadTableColumns to read the table columns again.
            return dirty;
        }

        /// <summary>
        /// Builds a one-column definition with the same mapping CreateTable uses and runs it as an
        /// ALTER TABLE add-column statement.
        /// </summary>
        protected internal virtual void AddColumn(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo col)
        {
            if (table == null || col == null)
                throw new System.Exception("Lack of table name or the column information for adding column.");

            EvdeFen.Sql.SqlColumnDefinition newColumn = new EvdeFen.Sql.SqlColumnDefinition();
            newColumn.ColumnName = col.GetColumnAlias() == null ? col.GetColumnName() : col.GetColumnAlias(); // Column alias will first.
            newColumn.DataType = DataTypeMapper.GetTypeName(col.GetDataType());
            newColumn.ColumnSize = col.GetColumnSize() + "";
            newColumn.Scale = col.GetScale() + "";
            newColumn.IsNullable = col.GetIsNullable();
            newColumn.IsKey = col.GetIsKey();
            newColumn.IsUnique = col.GetIsKey();
            newColumn.AutoIncrement = col.GetIsAutoIncrement() ? "AutoIncrement" : "";
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> newColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            newColumns.Add(newColumn);

            // The two boolean arguments are passed to the library as false and are not otherwise
            // used here.
            EvdeFen.Sql.AlterTableAction action = new EvdeFen.Sql.AddColumnAction(newColumns, false, false);

            EvdeFen.Sql.SqlAlterTableStatement alter = new EvdeFen.Sql.SqlAlterTableStatement(false, action);
            alter.SetTable(table);

            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(alter)), 1);
            LogQuery(m_Logger, 4, query.GetQuery(), null);

            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                // The result set from the ALTER is closed in finally, and close errors are
                // ignored.
                resultSet = m_Owner.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Writes the ALTER COLUMN text directly rather than through the statement builder. For a
        /// type named VARCHAR with size 120 and scale 0 it produces "VARCHAR(120, 0)", which always
        /// includes both size and scale.
        /// </summary>
        protected internal virtual void ChangeColumnType(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo sourceCol, EvdeFen.Sql.ColumnInfo backupCol)
        {
            //
            // sql -	ALTER TABLE [Shippers] ALTER COLUMN [ShipperID] VARCHAR(80)
            //

            if (table == null || sourceCol == null || backupCol == null)
                throw new System.Exception("Lack of the table name or the column information for changing column data type or column size or scale.");

            SqlTextBuilder mysql = new SqlTextBuilder();
            // The table name is wrapped in square brackets by GetFullName, matching the bracket
            // quoting used for column names.
            mysql.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
            mysql.Append(" ALTER COLUMN ").Append(QuoteIdentifier(sourceCol.GetColumnName())).Append(" ");
            mysql.Append(backupCol.GetDataTypeName()).Append("(").Append(backupCol.GetColumnSize() + "").Append(", ").Append(backupCol.GetScale() + "").Append(")");

            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(mysql.ToString()), 1);
            LogQuery(m_Logger, 4, query.GetQuery(), null);

            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                // The generated text is parsed before execution, so a statement the parser rejects
                // fails here and SyncColumns rethrows.
                resultSet = m_Owner.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// The current name comes from the first column's name and the new name from the second
        /// column's alias, both bracket-quoted.
        /// </summary>
        protected internal virtual void RenameColumn(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo sourceCol, EvdeFen.Sql.ColumnInfo backupCol)
        {
            //
            // sql -	ALTER TABLE [TableName] ALTER COLUMN [ColumnName] RENAME [NewName]
            //

            if (table == null || sourceCol == null || backupCol == null)
                throw new System.Exception("Lack of the table name or the column information for changing column name.");

            SqlTextBuilder mysql = new SqlTextBuilder();
            mysql.Append("ALTER TABLE ").Append(table.GetFullName('[', ']'));
            mysql.Append(" ALTER COLUMN ").Append(QuoteIdentifier(sourceCol.GetColumnName())).Append(" RENAME ").Append(QuoteIdentifier(backupCol.GetColumnAlias()));

            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(mysql.ToString()), 1);
            LogQuery(m_Logger, 4, query.GetQuery(), null);

            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                resultSet = m_Owner.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a definition holding only the column name and runs it as an ALTER TABLE
        /// drop-column statement.
        /// </summary>
        protected internal virtual void DropColumn(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.ColumnInfo col)
        {
            //
            // sql - ALTER TABLE [Shippers] DROP COLUMN [ColumnName]
            //

            string colName = col.GetColumnName();
            // An empty column name is rejected so no drop statement is built without a target.
            if (table == null || TextHelper.IsNullOrEmpty(colName))
                throw new System.Exception("Lack of the table name or the column name for dropping column.");

            EvdeFen.Sql.SqlColumnDefinition column = new EvdeFen.Sql.SqlColumnDefinition();
            EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumnDefinition>();
            columns.Add(column);
            column.ColumnName = colName;

            EvdeFen.Sql.AlterTableAction action = new EvdeFen.Sql.DropColumnAction(columns, false);

            EvdeFen.Sql.SqlAlterTableStatement alter = new EvdeFen.Sql.SqlAlterTableStatement(false, action);
            alter.SetTable(table);

            EvdeFen.Sql.SqlBuilder sqlBuilder = EvdeFen.Sql.SqlBuilder.CreateBuilder("Sqlite");
            EvdeFen.Sql.SQLQuery query = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(sqlBuilder.Build(alter)), 1);
            LogQuery(m_Logger, 4, query.GetQuery(), null);

            EvdeFen.Sql.IResultSet resultSet = null;
            try
            {
                resultSet = m_Owner.ExecuteQuery(query, new EvdeFen.Sql.QueryParameterCollection(), 0);
            }
            finally
            {
                if (resultSet != null)
                {
                    try
                    {
                        resultSet.Close();
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns flag 2 when the numeric data type codes differ, so it can be ORed into
        /// MatchColumn's flags.
        /// </summary>
        protected internal virtual int CompareDataType(EvdeFen.Sql.ColumnInfo sourceCol, EvdeFen.Sql.ColumnInfo backupCol)
        {
            //
            // Compare column data type.
            //

            if (sourceCol.GetDataType() != backupCol.GetDataType())
                return 2;

            return 0;
        }

        /// <summary>
        /// Returns flag 1 only for data type code 16 when the source size exceeds the cached size,
        /// such as 120 against 80; a smaller or equal source size returns 0, so columns are never
        /// shrunk.
        /// </summary>
        protected internal virtual int CompareColumnSize(EvdeFen.Sql.ColumnInfo sourceCol, EvdeFen.Sql.ColumnInfo backupCol)
        {
            //
            // Compare column size of VarChar columns.
            //
            if (sourceCol.GetDataType() == 16
                && sourceCol.GetColumnSize() > backupCol.GetColumnSize())
                return 1;

            return 0;
        }

        /// <summary>
        /// Combines three checks into one bit mask: 4 for a name-only match, 2 for a data type
        /// difference and 1 for a larger size, so a renamed and wider column gets 4 | 1 = 5.
        /// </summary>
        protected internal virtual ColumnChange MatchColumn(EvdeFen.Sql.ColumnInfo sourceCol, EvdeFen.Sql.ColumnInfo backupCol, bool eq)
        {
            int diffFlags = 0;

            string sourceColName = sourceCol.GetColumnName();
            string sourceColAlias = sourceCol.GetColumnAlias();
            string backupColName = backupCol.GetColumnName();

            // Flag 4 is set when the alias differs from the cached name but the plain name equals
            // it. For source name Id, alias Key and cached name Id, it is set, so SyncColumns
            // renames Id to Key.
            if (!SqlTableHelper.NamesEqual(sourceColAlias, backupColName, eq)
                && SqlTableHelper.NamesEqual(sourceColName, backupColName, eq))
                diffFlags |= 4;

            diffFlags |= CompareDataType(sourceCol, backupCol);
            diffFlags |= CompareColumnSize(sourceCol, backupCol);

            return new ColumnChange(sourceCol, backupCol, diffFlags);
        }

        /// <summary>
        /// Skips logging when no logger was supplied, so every caller can log without its own null
        /// check.
        /// </summary>
        protected internal void LogMessage(int level, string source, string format, string[] args)
        {
            if (m_Logger != null)
            {
                m_Logger.Log(level, source, format, args);
            }
        }

        /// <summary>
        /// Renders parameters as name='value' pairs joined by commas. An unnamed first parameter
        /// with value 5 and a second named x with a null value give "p1='5',x='NULL'".
        /// </summary>
        protected internal static string BuildParameterText(EvdeFen.Sql.QueryParameterCollection pParams)
        {
            SqlTextBuilder sb = new SqlTextBuilder();
            if (pParams != null)
            {
                int i = 1;
                foreach (EvdeFen.Sql.QueryParameter qparam in pParams)
                {
                    if (sb.GetLength() > 0)
                        sb.Append(",");
                    // The counter advances for every parameter, named or not, so an unnamed
                    // parameter's number is its position in the collection.
                    string name = (qparam.GetName() == null) ? "p" + i : qparam.GetName();
                    string value = qparam.GetValueAsString();
                    if (value == null)
                        value = "NULL";
                    sb.Append(name).Append("=").Append("'").Append(value).Append("'");
                    i++;
                }
            }
            string p = sb.ToString();
            return p;
        }

        /// <summary>
        /// Does nothing without a logger or query; the parameter part is appended only when
        /// BuildParameterText returns text.
        /// </summary>
        protected internal static void LogQuery(EvdeFen.Sql.ILogger logger, int logFlags, EvdeFen.Sql.SqlParser sql, EvdeFen.Sql.QueryParameterCollection pParams)
        {
            if (logger != null && sql != null)
            {
                SqlTextBuilder sb = new SqlTextBuilder();
                sb.Append(StringFormatter.Format("Executing cache query: [{0}]", new object[] { sql.GetOriginal() }));
                string s = BuildParameterText(pParams);
                if (!TextHelper.IsNullOrEmpty(s))
                    sb.Append(" ").Append(StringFormatter.Format("Args: [{0}].", new object[] { s }));
                logger.Log(logFlags, "", sb.ToString());
            }
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket, so a]b becomes [a]]b];
        /// null is returned as null.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            if (name == null)
                return name;
            return "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Modes 0 and 1 fall back to mode 2 when the table was just created or truncated, or when
        /// no cached column is a key. Example: mode 1 on a truncated table gives 2, so CreateWriter
        /// picks InsertCacheWriter. Other modes pass through unchanged.
        /// </summary>
        private static int ResolveAccessMode(TableState state, int accessTableMode)
        {
            if (accessTableMode == 0 || accessTableMode == 1)
            {
                if (state.IsSchemaChanged || state.IsTruncated)
                    return 2;

                // Without column information the key check cannot run, so the mode stays as given.
                if (state.Columns == null)
                    return accessTableMode;

                bool hasKey = false;
                foreach (EvdeFen.Sql.ColumnInfo col in state.Columns)
                {
                    if (col.GetIsKey())
                    {
                        hasKey = true;
                        break;
                    }
                }

                if (!hasKey)
                    return 2;
            }
            return accessTableMode;
        }

        /// <summary>
        /// Pairs each source column with a cached column, trying the alias first and then the plain
        /// name. Unmatched source columns are listed as added, and cached columns left unclaimed
        /// are listed as dropped.
        /// </summary>
        private ColumnSyncPlan CompareColumns(EvdeFen.Sql.ColumnInfo[] sourceCols, EvdeFen.Sql.ColumnInfo[] backupCols, bool eq)
        {
            ItemCollector<EvdeFen.Sql.ColumnInfo> addedCols = new ItemCollector<EvdeFen.Sql.ColumnInfo>();
            ItemCollector<ColumnChange> matchedCols = new ItemCollector<ColumnChange>();

            ColumnTracker droopedCols = new ColumnTracker(backupCols);

            foreach (EvdeFen.Sql.ColumnInfo sourceCol in sourceCols)
            {
                int matched = SqlTableHelper.IndexOfColumn(backupCols, sourceCol.GetColumnAlias(), eq);
                if (matched == -1)
                {
                    matched = SqlTableHelper.IndexOfColumn(backupCols, sourceCol.GetColumnName(), eq);
                }

                if (matched > -1)
                {
                    EvdeFen.Sql.ColumnInfo backupCol = backupCols[matched];
                    ColumnChange columnMatch = MatchColumn(sourceCol, backupCol, eq);
                    // Removing the matched cached column from the tracker is what keeps it out of
                    // the dropped list.
                    droopedCols.Remove(backupCol);
                    // Matches with no flags set are left out, so ModifiedColumns holds only
                    // columns that need a rename, retype or resize decision.
                    if (columnMatch.changeFlags > 0)
                    {
                        matchedCols.Add(columnMatch);
                    }
                }
                else
                {
                    addedCols.Add(sourceCol);
                }
            }

            ColumnSyncPlan diff = new ColumnSyncPlan();
            diff.AddedColumns = addedCols.ToArray();
            diff.ModifiedColumns = matchedCols.ToArray();
            diff.DroppedColumns = droopedCols.RemainingColumns();

            return diff;
        }

        /// <summary>
        /// Action 2 selects by access mode, action 4 selects the delete writer, and anything else
        /// falls back to the temp-table merge writer.
        /// </summary>
        private CacheWriterBase CreateWriter(SyncOptions options, int accessTableMode)
        {
            CacheWriterBase executer;
            if (options.HasAction(2))
            {
                switch (accessTableMode)
                {
                    case 0:
                        executer = new MergeTempTableWriter(m_Owner, m_Logger);
                        break;
                    case 1:
                        executer = new UpsertCacheWriter(m_Owner, m_Logger);
                        break;
                    case 2:
                        executer = new InsertCacheWriter(m_Owner, m_Logger);
                        break;
                    // Any mode other than 0, 1 or 2 uses the temp-table merge writer, the same as
                    // mode 0.
                    default:
                        executer = new MergeTempTableWriter(m_Owner, m_Logger);
                        break;
                }
            }
            else if (options.HasAction(4))
            {
                executer = new DeleteCacheWriter(m_Owner, m_Logger);
            }
            else
            {
                executer = new MergeTempTableWriter(m_Owner, m_Logger);
            }
            return executer;
        }

        /// <summary>
        /// Result of CompareColumns: source columns missing from the cache, cached columns no
        /// source column claimed, and matched pairs with nonzero change flags.
        /// </summary>
        internal sealed class ColumnSyncPlan
        {
            public EvdeFen.Sql.ColumnInfo[] AddedColumns;
            public EvdeFen.Sql.ColumnInfo[] DroppedColumns;
            public ColumnChange[] ModifiedColumns;
        }

        /// <summary>
        /// Per-call state shared by Execute, LoadTableColumns, TruncateTable and ResolveAccessMode;
        /// a fresh instance is made at the start of each Execute.
        /// </summary>
        internal sealed class TableState
        {
            public BackupStrategyBase Backup;
            public EvdeFen.Sql.ColumnInfo[] Columns;
            public bool IsSchemaChanged;
            public bool IsTruncated;

            public TableState()
            {
                Backup = null;
                Columns = null;
                IsSchemaChanged = false;
                IsTruncated = false;
            }
        }

        SqlDataSource m_Owner;
        EvdeFen.Sql.ILogger m_Logger;
        int m_AccessTableMode;
        /// <summary>
        /// Replaced at the start of every Execute, so it holds only the state of the latest call.
        /// </summary>
        TableState m_TableContext;
        /// <summary>
        /// Passed to the writer's SetBatchEnabled on each Execute.
        /// </summary>
        bool m_MarkDataDeleted;
    }

    /// <summary>
    /// Pairs a source column with its matched cached column and the bit flags from MatchColumn,
    /// which SyncColumns tests to decide which ALTER to run.
    /// </summary>
    internal sealed class ColumnChange
    {
        public EvdeFen.Sql.ColumnInfo SourceColumn;
        public EvdeFen.Sql.ColumnInfo TargetColumn;
        public int changeFlags;

        public ColumnChange(EvdeFen.Sql.ColumnInfo source, EvdeFen.Sql.ColumnInfo target, int flags)
        {
            SourceColumn = source;
            this.TargetColumn = target;
            changeFlags = flags;
        }

        /// <summary>
        /// Tests the given bits against the stored flags; passing a mask with several bits returns
        /// true if any of them is set.
        /// </summary>
        public bool HasChange(int flag)
        {
            bool result = (changeFlags & flag) > 0;
            return result;
        }
    }
}
