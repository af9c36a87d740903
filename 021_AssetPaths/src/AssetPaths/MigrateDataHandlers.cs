/*
 * Writes the rows of a source result set into a target table through parameterized commands run by
 * a DbDataAdapter, and keeps a backup copy of a target table that can be restored. Each writer
 * subclass builds an insert, upsert or delete statement whose @p1..@pN parameters follow the
 * result set's column order, creates an adapter for it with CreateAdapter, and hands that adapter
 * to CacheRows. CacheRows converts each value, buffers rows in a DataTable, flushes them in
 * batches and commits transactions at intervals. The merge writer first fills a temporary table
 * and then merges it into the target. The backup strategies share an integer state that decides
 * whether MoveToBackup, RestoreFromBackup or DropBackup do anything.
 */
using EvdeFen.Sql;

using System;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Threading;

namespace AssetPaths
{
    /// <summary>
    ///  A base class for handlers that write the rows of a result set into a cache table.
    /// </summary>
	internal abstract class CacheWriterBase
	{
		/// <summary>
		/// Batching starts enabled; SetBatchEnabled can turn it off before CacheRows runs.
		/// </summary>
		protected internal CacheWriterBase(SqlDataSource provider, ILogger logger)
		{
			this.Connector = provider;
			this.Logger = logger;
			this.BatchEnabled = true;
		}

		
		/// <summary>
		/// When false, CacheRows leaves the adapter's UpdateBatchSize at its own default instead of
		/// setting it to options.Q.
		/// </summary>
		public void SetBatchEnabled(bool useBatchUpdate)
		{
			this.BatchEnabled = useBatchUpdate;
		}

		
		/// <summary>
		/// Reads every row of resultSet, converts and checks each value, and adds it to a DataTable
		/// whose rows reach the database through the adapter's InsertCommand on each flush. Rows
		/// are flushed every options.Q rows and once more after the loop, and with options.w set
		/// they are committed every commitInterval rows. The adapter and the table are disposed on
		/// exit, so neither can be reused afterwards. targetColumns, when given, must line up by
		/// position with the result set's columns.
		/// </summary>
		protected internal MO CacheRows(DbDataAdapter adapter, IResultSet resultSet, ColumnInfo[] targetColumns, SyncOptions options)
		{
			MO result = new MO();
			int batchSize = options.Q;
			int commitInterval = options.ast;
			// The commit interval is never smaller than the batch size: with Q = 50 and ast = 20,
			// commits happen every 50 rows.
			if (commitInterval < batchSize)
			{
				commitInterval = batchSize;
			}
			ColumnInfo[] metadata = resultSet.GetMetadata();
			// -1 when no usable timestamp column is found, which turns off the tracking of the
			// latest timestamp below.
			int timestampIndex = this.FindTimestampColumn(metadata, options.e, options.X);
			bool checkSize;
			// Size checks run only when options.j(2) holds, target column sizes are available and
			// the connector's A().pX() allows them.
			if (options.j(2) && targetColumns != null && targetColumns.Length > 0)
			{
				checkSize = this.Connector.A().pX();
			}
			else
			{
				checkSize = false;
			}
			DbTransaction transaction = null;
			DataTable dataTable = this.CreateDataTable(metadata);
			// A single buffer is reused for every row; DataRowCollection.Add copies the values
			// into the new row, so overwriting the buffer on the next row does not change rows
			// already added.
			object[] values = new object[metadata.Length];
			if (this.BatchEnabled)
			{
				adapter.UpdateBatchSize = batchSize;
			}
			// Created on the first oversized value, so each column warns at most once per call.
			bool[] warnedColumns = null;
			int rowCount = 0;
			try
			{
				while (resultSet.Next())
				{
					rowCount++;
					// When options.asu is set and fk.f returns false for it, the loop stops by
					// throwing; the catch below turns this into the row error.
					if (rowCount % 100 > 0 && options.asu != null && !fk.f(options.asu))
					{
						throw new Exception("Operation interrupted.");
					}
					// The transaction is opened lazily on the first row and again on the first row
					// after each commit, because CommitTransaction sets it back to null.
					if (options.w && transaction == null)
					{
						transaction = this.BeginTransaction2();
						if (adapter.InsertCommand != null)
						{
							adapter.InsertCommand.Transaction = transaction;
						}
						if (adapter.UpdateCommand != null)
						{
							adapter.UpdateCommand.Transaction = transaction;
						}
						if (this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.C, "", MessageFormatter.g("Started transaction", new object[0]));
						}
					}
					SqlTextBuilder parameterLog = null;
					int index = 0;
					while (index < metadata.Length)
					{
						ColumnInfo column = metadata[index];
						object value = resultSet.GetValue(index);
						try
						{
							// A value that cannot be converted is logged and stored as DBNull, so
							// one bad value does not fail the row.
							value = this.ConvertValue(value, column, options);
						}
						catch (Exception)
						{
							if (this.Logger != null)
							{
								string message = "The value [{0}] for column [{1}] is not suitable for type: [{2}].";
								object[] arguments = new object[3];
								if (value == null)
								{
									arguments[0] = "<NULL>";
								}
								else
								{
									arguments[0] = value.ToString() + "";
								}
								arguments[1] = column.GetColumnName();
								arguments[2] = column.GetDataTypeName();
								this.Logger.Log(SqlDataSource.aho, string.Empty, MessageFormatter.g(message, arguments));
							}
							value = DBNull.Value;
						}
						// GetDataType is used as a DbType (see CreateAdapter), so 16 is
						// DbType.String. Key columns are never truncated or warned about.
						if (checkSize && value != null && value != DBNull.Value && column.GetDataType() == 16 && !column.GetIsKey())
						{
							ColumnInfo targetColumn = targetColumns[index];
							if (((string)value).Length > targetColumn.GetColumnSize())
							{
								bool truncated;
								// With options.n(2) the text is cut to the target size, e.g. a
								// 300-character value for a column of size 255 keeps its first 255
								// characters; otherwise it is passed on unchanged and the warning
								// only says it may be truncated.
								if (options.n(2))
								{
									value = ((string)value).Substring(0, targetColumn.GetColumnSize());
									truncated = true;
								}
								else
								{
									truncated = false;
								}
								if (this.Logger != null)
								{
									if (warnedColumns == null)
									{
										warnedColumns = new bool[metadata.Length];
									}
									if (!warnedColumns[index])
									{
										warnedColumns[index] = true;
										this.Logger.Log(3, "", new StringBuilder().Append("Warning: The size of data for the column '").Append(targetColumn.GetColumnName()).Append("' with size '").Append(value.ToString().Length).Append("' is too large for this column and ").Append(truncated ? "is" : "may be").Append(" truncated.'").ToString());
									}
								}
							}
						}
						// Builds one log line per row listing every column's alias, type and
						// converted value, separated by commas.
						if (this.Logger != null)
						{
							if (parameterLog == null)
							{
								parameterLog = new SqlTextBuilder();
							}
							else
							{
								parameterLog.Oc(", ");
							}
							string parameterMessage = "[Parameter Column:{0}, DataType:{1}, Value:{2}]";
							object[] parameterArguments = new object[3];
							parameterArguments[0] = column.GetColumnAlias();
							parameterArguments[1] = column.GetDataType();
							parameterArguments[2] = value;
							parameterLog.Oc(MessageFormatter.g(parameterMessage, parameterArguments));
						}
						values[index] = value;
						index++;
					}
					dataTable.Rows.Add(values);
					if (timestampIndex > -1)
					{
						// The raw value is read again from the result set, so the tracked
						// timestamp is the source value, not the converted one.
						object rawTimestamp = resultSet.GetValue(timestampIndex);
						OZ timestamp = null;
						if (rawTimestamp is OZ)
						{
							timestamp = (OZ)rawTimestamp;
						}
						else if (rawTimestamp is DateTime)
						{
							timestamp = new OZ((DateTime)rawTimestamp);
						}
						// A null raw value counts as valid; only a non-null value that is neither
						// OZ nor DateTime is reported.
						bool validTimestamp;
						if (timestamp == null)
						{
							validTimestamp = rawTimestamp == null;
						}
						else
						{
							validTimestamp = true;
						}
						if (!validTimestamp && this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.C, "", "Can not collect the max time value from the invalid time check column.");
						}
						// result.s keeps the latest timestamp seen. The first non-null timestamp
						// fills it, and a later one replaces it only when VQ against the current
						// value is positive; null timestamps never replace it.
						if (result.s == null)
						{
							result.s = timestamp;
						}
						else
						{
							bool notLater;
							if (timestamp != null)
							{
								notLater = timestamp.VQ(result.s) <= 0;
							}
							else
							{
								notLater = true;
							}
							if (!notLater)
							{
								result.s = timestamp;
							}
						}
					}
					if (options.asu != null)
					{
						fk.L(options.asu, 1L);
					}
					if (this.Logger != null)
					{
						this.Logger.Log(SqlDataSource.C, "", MessageFormatter.g("Prepared Parameters: {0}.", new object[]
						{
							parameterLog.ToString()
						}));
					}
					// With Q = 100 and 250 rows, flushes happen after rows 100 and 200, and the
					// final flush after the loop writes the last 50.
					if (rowCount % batchSize == 0)
					{
						result.g(this.FlushBatch(adapter, dataTable, options.g));
					}
					bool commitNow;
					if (options.w && commitInterval > 0)
					{
						commitNow = rowCount % commitInterval == 0;
					}
					else
					{
						commitNow = false;
					}
					if (commitNow)
					{
						this.CommitTransaction(ref transaction);
						if (this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.C, "", MessageFormatter.g("Ended transaction", new object[0]));
						}
					}
				}
				// This final flush happens before the final commit, so the last partial batch is
				// part of the committed transaction.
				result.g(this.FlushBatch(adapter, dataTable, options.g));
				if (options.w)
				{
					this.CommitTransaction(ref transaction);
				}
			}
			catch (Exception ex)
			{
				SqlTextBuilder errorText = new SqlTextBuilder();
				errorText.Oc("Failed to cache row [").Oc(rowCount).Oc("] ").Oc(TextHelper.jj(ex)).Oc(Environment.NewLine);
				result.m = new Exception(errorText.ToString(), ex);
				if (this.Logger != null)
				{
					this.Logger.Log(0, "", errorText.ToString());
				}
				if (!options.g)
				{
					if (options.w)
					{
						this.RollbackTransaction(ref transaction);
					}
					throw result.m;
				}
			}
			finally
			{
				dataTable.Dispose();
				adapter.Dispose();
			}
			return result;
		}

		
		protected internal DbDataAdapter CreateAdapter(string commandText, ColumnInfo[] columns, int timeout)
		{
			RebuildOptions rebuildOptions = this.Connector.uF();
			DbCommand dbCommand = this.Connector.L().CreateCommand();
			dbCommand.CommandText = commandText;
			dbCommand.CommandTimeout = timeout;
			// None stops the adapter from reading output values back into the DataTable after each
			// command.
			dbCommand.UpdatedRowSource = UpdateRowSource.None;
			int i = 0;
			while (i < columns.Length)
			{
				ColumnInfo columnInfo = columns[i];
				DbParameter dbParameter = dbCommand.CreateParameter();
				dbParameter.SourceColumn = columnInfo.GetColumnAlias();
				dbParameter.ParameterName = new SqlValueExpression("@p" + (i + 1)).GetValueAsNamedParameter(rebuildOptions);
				// The integer type from the column info is cast straight to DbType, so it must be
				// a DbType value.
				dbParameter.DbType = (DbType)columnInfo.GetDataType();
				dbCommand.Parameters.Add(dbParameter);
				i++;
			}
			string providerName = this.Connector.A().uG();
			// Only InsertCommand is set. Rows added with Rows.Add have the Added state, so Update
			// runs this command for each of them, whether its text is an insert, upsert or delete.
			DbDataAdapter result = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
			result.InsertCommand = dbCommand;
			return result;
		}

		
		/// <summary>
		/// Writes every pending row of dataTable and stores the count that Update returns in
		/// result.ass. The rows are cleared even when Update fails, so a failed batch is dropped
		/// rather than retried with the next one. With continueOnError the error is kept in
		/// result.m instead of being thrown.
		/// </summary>
		protected internal MO FlushBatch(DbDataAdapter adapter, DataTable dataTable, bool continueOnError)
		{
			MO result = new MO();
			try
			{
				result.ass = adapter.Update(dataTable);
			}
			catch (Exception ex)
			{
				result.m = ex;
				if (!continueOnError)
				{
					throw ex;
				}
			}
			finally
			{
				dataTable.Rows.Clear();
			}
			return result;
		}

		
		protected internal DbTransaction BeginTransaction2()
		{
			DbTransaction result = this.Connector.L().BeginTransaction();
			return result;
		}

		
		/// <summary>
		/// Takes the transaction by reference and sets the caller's variable to null, so the next
		/// row in CacheRows starts a new transaction. A null transaction is allowed and does
		/// nothing.
		/// </summary>
		protected internal void CommitTransaction(ref DbTransaction transaction)
		{
			if (transaction != null)
			{
				transaction.Commit();
				transaction.Dispose();
			}
			transaction = null;
		}

		
		/// <summary>
		/// Like CommitTransaction, clears the caller's variable; a null transaction is allowed.
		/// </summary>
		protected internal void RollbackTransaction(ref DbTransaction transaction)
		{
			if (transaction != null)
			{
				transaction.Rollback();
				transaction.Dispose();
			}
			transaction = null;
		}

		
		/// <summary>
		/// Tries the names in order and returns the index of the first one found among columns
		/// whose DbType is Date (5) or DateTime (6). Example: for names ["modified", "updated"]
		/// where modified is a string column and updated is a DateTime, modified is logged and
		/// skipped and the index of updated is returned.
		/// </summary>
		protected internal int FindTimestampColumn(ColumnInfo[] columns, string[] columnNames, bool ignoreCase)
		{
			int index = -1;
			if (columnNames != null)
			{
				int i = 0;
				while (i < columnNames.Length)
				{
					string name = columnNames[i];
					index = SqlTableHelper.IndexOfColumn(columns, name, ignoreCase);
					if (index > -1)
					{
						int dataType = columns[index].GetDataType();
						if (dataType == 6 || dataType == 5)
						{
							break;
						}
						if (this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.U, "", "Unable to check timestamp value of the '" + name + "' column. It is not a valid datetime field.");
						}
						// Reset so a non-date match is not returned if no later name matches.
						index = -1;
					}
					i++;
				}
			}
			return index;
		}

		
		/// <summary>
		/// An OZ value is first unwrapped with WW, then converted by the connector to the column's
		/// DbType; options.n(4) adds the SqlDataSource.m flag to that conversion.
		/// </summary>
		protected internal object ConvertValue(object value, ColumnInfo column, SyncOptions options)
		{
			if (value is OZ)
			{
				value = ((OZ)value).WW();
			}
			int conversionFlags = 0;
			if (options.n(4))
			{
				conversionFlags = SqlDataSource.m;
			}
			object result = this.Connector.F(value, column.GetDataType(), conversionFlags);
			return result;
		}

		
		private DataTable CreateDataTable(ColumnInfo[] columns)
		{
			DataTable dataTable = new DataTable();
			// Every column is typed object, so any converted value, including DBNull, can be
			// stored without a type check by the DataTable.
			Type type = new object().GetType();
			int i = 0;
			while (i < columns.Length)
			{
				ColumnInfo columnInfo = columns[i];
				DataColumn dataColumn = new DataColumn(columnInfo.GetColumnAlias(), type);
				dataTable.Columns.Add(dataColumn);
				i++;
			}
			return dataTable;
		}

	    /// <summary>
		/// Execute a task to migrate the rows from one source to a target.
		/// </summary>
		/// <param name="paramResultSet">The source result set.</param>
		/// <param name="paramTable">The target table.</param>
		/// <param name="paramColumnInfos">The column info collection.</param>
		/// <param name="paramOptions">The migration options.</param>
		/// <returns>The result caught.</returns>
		public abstract MO WriteRows(IResultSet paramResultSet, SqlTable paramTable, ColumnInfo[] paramColumnInfos, SyncOptions paramOptions);

		
		/// <summary>
		/// Read only by CacheRows, when it decides whether to set the adapter's UpdateBatchSize.
		/// </summary>
		protected bool BatchEnabled;

		
		protected internal SqlDataSource Connector;

		
		protected internal ILogger Logger;
	}
	
    /// <summary>
    ///  A handler that inserts the rows into a temporary table and then merges that table into the target table.
    /// </summary>
    internal sealed class MergeTempTableWriter : CacheWriterBase
	{
		/// <summary>
		/// Uses the temporary table only for the duration of one WriteRows call.
		/// </summary>
		public MergeTempTableWriter(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// Holds a lock on the object returned by Connector.L() while it creates a temporary table
		/// shaped like table, inserts all rows into it, and merges it into table with Connector.uh.
		/// The temporary table is dropped afterwards in every case; a failed drop is logged and not
		/// thrown.
		/// </summary>
		public override MO WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, SyncOptions options)
		{
			SqlTable tempTable = null;
			DbDataAdapter dbDataAdapter = null;
			MO result;
			try
			{
				object syncRoot;
				Monitor.Enter(syncRoot = this.Connector.L());
				try
				{
					// The temporary name is the target name plus a fixed suffix; Connector.R
					// returns the table actually created, which replaces this reference.
					tempTable = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_temporary_table)");
					tempTable = this.Connector.R(table, tempTable, true);
					if (this.Logger != null)
					{
						this.Logger.Log(3, "", "The temporary table [" + tempTable.GetFullName() + "] was created");
					}
					ColumnInfo[] metadata = resultSet.GetMetadata();
					string text = this.BuildInsertSql(tempTable, metadata);
					if (this.Logger != null)
					{
						this.Logger.Log(4, "", "Preparing statement: [" + text + "].");
					}
					dbDataAdapter = this.CreateAdapter(text, metadata, options.G);
					// A copy of the options is used so the default commit interval set here does
					// not change the caller's options.
					SyncOptions batchOptions = options.L();
					if (batchOptions.ast < 0)
					{
						// A negative ast means no commit interval was given; it becomes Q * 500,
						// e.g. 50,000 rows when Q is 100.
						batchOptions.ast = batchOptions.Q * 500;
					}
					result = this.CacheRows(dbDataAdapter, resultSet, targetColumns, batchOptions);
					if (this.Logger != null)
					{
						this.Logger.Log(SqlDataSource.C, "", MessageFormatter.g("Executing merge from [{0}] to [{1}]", new object[]
						{
							tempTable.GetFullName(),
							table.GetFullName()
						}));
					}
					// The merge runs only after CacheRows returns; if CacheRows throws, the target
					// table is left untouched.
					this.Connector.uh(tempTable, table);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			finally
			{
				if (tempTable != null)
				{
					try
					{
						SqlTableHelper.DropTable(this.Connector, tempTable);
						if (this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.C, "", MessageFormatter.g("Executed query: DROP TABLE [{0}].", new object[]
							{
								tempTable.GetFullName()
							}));
						}
					}
					catch (Exception ex)
					{
						if (this.Logger != null)
						{
							this.Logger.Log(SqlDataSource.aho, "", MessageFormatter.g("Failed to drop table [{0}]. Error message: [{1}].", new object[]
							{
								tempTable.GetFullName(),
								TextHelper.jj(ex)
							}));
						}
					}
				}
				if (dbDataAdapter != null)
				{
					dbDataAdapter.Dispose();
				}
			}
			if (result == null)
			{
				result = new MO();
			}
			return result;
		}

		
		private string BuildInsertSql(SqlTable table, ColumnInfo[] columns)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			int i = 0;
			while (i < columns.Length)
			{
				sqlCollection.Add(new SqlGeneralColumn(columns[i].GetColumnAlias(), new SqlValueExpression("@p" + (i + 1))));
				i++;
			}
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
			sqlInsertStatement.SetTable(table);
			sqlInsertStatement.SetColumns(sqlCollection);
			string result = this.Connector.Vy(sqlInsertStatement);
			return result;
		}
	}
	
    /// <summary>
    ///  A handler that upserts rows from the source into the target, matching on the key columns.
    /// </summary>
    internal sealed class UpsertCacheWriter : CacheWriterBase
	{
		public UpsertCacheWriter(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// Builds an upsert keyed on the result set's key columns and writes the rows through
		/// CacheRows while holding the lock on Connector.L(), the same lock the other writers take.
		/// </summary>
		public override MO WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, SyncOptions options)
		{
			MO result;
			DbDataAdapter dbDataAdapter = null;
			try
			{
				object syncRoot;
				Monitor.Enter(syncRoot = this.Connector.L());
				try
				{
					string text = this.BuildUpsertSql(table, resultSet.GetMetadata());
					if (this.Logger != null)
					{
						this.Logger.Log(4, "", "Preparing statement: [" + text + "].");
					}
					dbDataAdapter = this.CreateAdapter(text, resultSet.GetMetadata(), options.G);
					SyncOptions batchOptions = options.L();
					if (batchOptions.ast < 0)
					{
						batchOptions.ast = 0;
					}
					result = this.CacheRows(dbDataAdapter, resultSet, targetColumns, options);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			finally
			{
				if (dbDataAdapter != null)
				{
					dbDataAdapter.Dispose();
				}
			}
			if (result == null)
			{
				result = new MO();
			}
			return result;
		}

		
		private string BuildUpsertSql(SqlTable table, ColumnInfo[] columns)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			SqlConditionNode sqlConditionNode = null;
			int keyNumber = 1;
			int i = 0;
			while (i < columns.Length)
			{
				ColumnInfo columnInfo = columns[i];
				SqlGeneralColumn sqlGeneralColumn = new SqlGeneralColumn(columnInfo.GetColumnAlias(), new SqlValueExpression("@p" + (i + 1)));
				sqlCollection.Add(sqlGeneralColumn);
				if (columnInfo.GetIsKey())
				{
					SqlValueExpression rightExpression = new SqlValueExpression("@p" + (i + 1));
					if (sqlConditionNode == null)
					{
						sqlConditionNode = new SqlCriteria(sqlGeneralColumn, ComparisonType.EQUAL, rightExpression);
					}
					else
					{
						sqlConditionNode = new SqlCondition(sqlConditionNode, SqlLogicalOperator.And, new SqlCriteria(sqlGeneralColumn, ComparisonType.EQUAL, rightExpression));
					}
				}
				i++;
			}
			SqlUpsertStatement sqlUpsertStatement = new SqlUpsertStatement(null);
			sqlUpsertStatement.SetTable(table);
			sqlUpsertStatement.SetColumns(sqlCollection);
			sqlUpsertStatement.SetCriteria(sqlConditionNode);
			string result = this.Connector.Vy(sqlUpsertStatement);
			return result;
		}
	}
	
    /// <summary>
    ///  A handler that inserts rows from the source into the target table.
    /// </summary>
    internal sealed class InsertCacheWriter : CacheWriterBase
	{
		public InsertCacheWriter(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// Inserts every row of the result set directly into table, holding the lock on
		/// Connector.L() while the statement is built and the rows are written.
		/// </summary>
		public override MO WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, SyncOptions options)
		{
			MO result;
			DbDataAdapter dbDataAdapter = null;
			try
			{
				object syncRoot;
				Monitor.Enter(syncRoot = this.Connector.L());
				try
				{
					string text = this.BuildInsertSql(table, resultSet.GetMetadata());
					if (this.Logger != null)
					{
						this.Logger.Log(4, "", "Preparing statement: [" + text + "].");
					}
					dbDataAdapter = this.CreateAdapter(text, resultSet.GetMetadata(), options.G);
					SyncOptions batchOptions = options.L();
					if (batchOptions.ast < 0)
					{
						batchOptions.ast = 0;
					}
					result = this.CacheRows(dbDataAdapter, resultSet, targetColumns, options);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			finally
			{
				if (dbDataAdapter != null)
				{
					dbDataAdapter.Dispose();
				}
			}
			if (result == null)
			{
				result = new MO();
			}
			return result;
		}

		
		private string BuildInsertSql(SqlTable table, ColumnInfo[] columns)
		{
			SqlCollection<SqlColumn> sqlCollection = new SqlCollection<SqlColumn>();
			int i = 0;
			while (i < columns.Length)
			{
				sqlCollection.Add(new SqlGeneralColumn(columns[i].GetColumnAlias(), new SqlValueExpression("@p" + (i + 1))));
				i++;
			}
			SqlInsertStatement sqlInsertStatement = new SqlInsertStatement(null);
			sqlInsertStatement.SetTable(table);
			sqlInsertStatement.SetColumns(sqlCollection);
			string result = this.Connector.Vy(sqlInsertStatement);
			return result;
		}
	}
	
    /// <summary>
    ///  A handler that deletes rows in the target table.
    /// </summary>
    internal sealed class DeleteCacheWriter : CacheWriterBase
	{
		public DeleteCacheWriter(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// Deletes, for each source row, the target rows that match it, holding the lock on
		/// Connector.L().
		/// </summary>
		public override MO WriteRows(IResultSet resultSet, SqlTable table, ColumnInfo[] targetColumns, SyncOptions options)
		{
			MO result;
			DbDataAdapter dbDataAdapter = null;
			try
			{
				object syncRoot;
				Monitor.Enter(syncRoot = this.Connector.L());
				try
				{
					string text = this.BuildDeleteSql(table, resultSet.GetMetadata());
					if (this.Logger != null)
					{
						this.Logger.Log(4, "", "Preparing statement: [" + text + "].");
					}
					dbDataAdapter = this.CreateAdapter(text, resultSet.GetMetadata(), options.G);
					SyncOptions batchOptions = options.L();
					if (batchOptions.ast < 0)
					{
						batchOptions.ast = 0;
					}
					result = this.CacheRows(dbDataAdapter, resultSet, targetColumns, batchOptions);
				}
				finally
				{
					Monitor.Exit(syncRoot);
				}
			}
			finally
			{
				if (dbDataAdapter != null)
				{
					dbDataAdapter.Dispose();
				}
			}
			if (result == null)
			{
				result = new MO();
			}
			return result;
		}

		
		private string BuildDeleteSql(SqlTable table, ColumnInfo[] columns)
		{
			SqlConditionNode sqlConditionNode = null;
			int i = 0;
			while (i < columns.Length)
			{
				SqlGeneralColumn leftExpression = new SqlGeneralColumn(columns[i].GetColumnAlias());
				SqlValueExpression rightExpression = new SqlValueExpression("@p" + (i + 1));
				if (sqlConditionNode == null)
				{
					sqlConditionNode = new SqlCriteria(leftExpression, ComparisonType.EQUAL, rightExpression);
				}
				else
				{
					sqlConditionNode = new SqlCondition(sqlConditionNode, SqlLogicalOperator.And, new SqlCriteria(leftExpression, ComparisonType.EQUAL, rightExpression));
				}
				i++;
			}
			SqlDeleteStatement sqlDeleteStatement = new SqlDeleteStatement(null);
			sqlDeleteStatement.SetTable(table);
			sqlDeleteStatement.SetCriteria(sqlConditionNode);
			string result = this.Connector.Vy(sqlDeleteStatement);
			return result;
		}
	}

	
	/// <summary>
	/// A base class to manage the back-up of the target table.
	/// </summary>
	internal abstract class BackupStrategyBase
	{
		/// <summary>
		/// The two states are distinct bits, so HasState can test them with a bitwise AND.
		/// </summary>
		static BackupStrategyBase()
		{
			BackupStrategyBase.OriginalActive = 1;
			BackupStrategyBase.BackupActive = 2;
		}

		
		public BackupStrategyBase(SqlDataSource provider, ILogger logger)
		{
			this.Connector = provider;
			this.Logger = logger;
			// A new strategy assumes no backup exists yet.
			this.BackupState = BackupStrategyBase.OriginalActive;
		}

		
		/// <summary>
		/// Acts only after a successful backup. A failed drop is logged and the state stays
		/// BackupActive.
		/// </summary>
		public void DropBackup(SqlTable table)
		{
			if (this.HasState(BackupStrategyBase.BackupActive))
			{
				SqlTable backupTable = BackupStrategyBase.CreateBackupTableRef(table);
				try
				{
					SqlTableHelper.DropTable(this.Connector, backupTable);
					this.BackupState = BackupStrategyBase.OriginalActive;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to drop the backup table of '{0}'. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
				}
			}
		}

		
		/// <summary>
		/// True when any bit of state is set in BackupState.
		/// </summary>
		public bool HasState(int state)
		{
			bool result = (this.BackupState & state) > 0;
			return result;
		}

		
		/// <summary>
		/// Only builds the reference to the backup table's name next to table; nothing is created
		/// in the database.
		/// </summary>
		protected internal static SqlTable CreateBackupTableRef(SqlTable table)
		{
			SqlTable result = new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName() + "(evdefen_backup_table)");
			return result;
		}

	    /// <summary>
		/// Backup a target table to another table.
		/// </summary>
		/// <param name="paramTable">The target table.</param>
		public abstract void MoveToBackup(SqlTable paramTable);

		/// <summary>
		/// Restore a target table from another table.
		/// </summary>
		/// <param name="paramTable">The target table.</param>
		public abstract void RestoreFromBackup(SqlTable paramTable);
	    
	    public static readonly int OriginalActive;

		
		public static readonly int BackupActive;

		
		protected internal SqlDataSource Connector;

		
		protected internal ILogger Logger;

		
		/// <summary>
		/// Holds OriginalActive or BackupActive, and decides which of MoveToBackup,
		/// RestoreFromBackup and DropBackup have any effect.
		/// </summary>
		protected internal int BackupState;
	}
	
    /// <summary>
    ///  A backup strategy that renames the target table to a backup table and renames it back for restoration.
    /// </summary>
    internal sealed class RenameBackupStrategy : BackupStrategyBase
	{
		public RenameBackupStrategy(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// After a successful rename the target name no longer exists until RestoreFromBackup
		/// renames the backup back; if the rename fails, the state stays OriginalActive and the
		/// failure is only logged.
		/// </summary>
		public override void MoveToBackup(SqlTable table)
		{
			if (this.HasState(BackupStrategyBase.OriginalActive))
			{
				SqlTable backupTable = BackupStrategyBase.CreateBackupTableRef(table);
				try
				{
					// Removes a leftover backup table so the rename does not collide with it; any
					// error here, such as no such table, is ignored.
					SqlTableHelper.DropTable(this.Connector, backupTable);
				}
				catch (Exception)
				{
				}
				try
				{
					SqlTableHelper.RenameTable(this.Connector, table, backupTable);
					this.BackupState = BackupStrategyBase.BackupActive;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to rename the table '{0}' for backup. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
				}
			}
		}

		
		/// <summary>
		/// Whatever now exists under the target name is dropped first, ignoring errors, so the
		/// backup can be renamed into its place. If the rename fails the state stays BackupActive
		/// and the failure is only logged.
		/// </summary>
		public override void RestoreFromBackup(SqlTable table)
		{
			if (this.HasState(BackupStrategyBase.BackupActive))
			{
				try
				{
					SqlTableHelper.DropTable(this.Connector, table);
				}
				catch (Exception)
				{
				}
				SqlTable backupTable = BackupStrategyBase.CreateBackupTableRef(table);
				try
				{
					SqlTableHelper.RenameTable(this.Connector, backupTable, table);
					this.BackupState = BackupStrategyBase.OriginalActive;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to rename the backup table back to the table '{0}' for restoration. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
				}
			}
		}
	}
	
    /// <summary>
    ///  A backup strategy that copies the rows of the target table into a backup table and copies them back for restoration.
    /// </summary>
    internal sealed class MergeBackupStrategy : BackupStrategyBase
	{
		public MergeBackupStrategy(SqlDataSource provider, ILogger logger) : base(provider, logger)
		{
		}

		
		/// <summary>
		/// Leaves the target table in place and copies its rows into a backup table created from
		/// it. If the backup table cannot be created the method returns with the state unchanged;
		/// the state becomes BackupActive only after the copy succeeds.
		/// </summary>
		public override void MoveToBackup(SqlTable table)
		{
			if (this.HasState(BackupStrategyBase.OriginalActive))
			{
				SqlTable backupTable = BackupStrategyBase.CreateBackupTableRef(table);
				try
				{
					backupTable = this.Connector.R(table, backupTable, true);
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to create the backup table of the '{0}' for backup. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
					return;
				}
				try
				{
					SqlTableHelper.CopyRows(this.Connector, table, backupTable);
					this.BackupState = BackupStrategyBase.BackupActive;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to merge the original table '{0}' to the backup table for backup. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
				}
			}
		}

		
		/// <summary>
		/// Empties the target table and copies the backup rows back into it. If the target cannot
		/// be emptied the method returns and the backup is kept.
		/// </summary>
		public override void RestoreFromBackup(SqlTable table)
		{
			if (this.HasState(BackupStrategyBase.BackupActive))
			{
				try
				{
					SqlTableHelper.DeleteAllRows(this.Connector, table);
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to clear rows of the original table '{0}'. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
					return;
				}
				SqlTable backupTable = BackupStrategyBase.CreateBackupTableRef(table);
				try
				{
					SqlTableHelper.CopyRows(this.Connector, backupTable, table);
					// DropBackup is called before the state is changed because it acts only while
					// BackupActive is set. It logs its own failures, so the state still becomes
					// OriginalActive even if the backup table remains.
					this.DropBackup(table);
					this.BackupState = BackupStrategyBase.OriginalActive;
				}
				catch (Exception ex)
				{
					if (this.Logger != null)
					{
						this.Logger.Log(2, "", "Unable to merge the backup table back to the original table '{0}' for restoration. Error: {1}", new string[]
						{
							table.GetFullName(),
							TextHelper.jj(ex)
						});
					}
				}
			}
		}
	}
}
