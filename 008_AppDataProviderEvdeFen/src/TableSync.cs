using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using EvdeFen.Sql;

namespace App.DataProvider.EvdeFen {
    internal enum ProviderKind {
        Unknown,
        MySQL,
        OracleExceptODBC,
        PostgreSQL,
        MicrosoftSqlODBCAndANSI,
        SQLite
    }

    /// <summary>
    /// Brings a result into a cache table: the subclass settles the table's columns (creating, dropping or
    /// altering the table), then writes the rows.
    /// </summary>
    internal abstract class TableSyncBase : ISynchronizer {
        /// <summary>
        /// A fresh state is made for every SynchronizeTable call, so flags from one sync never
        /// carry into the next.
        /// </summary>
        internal class SyncState {
            /// <summary>The table was created by this sync.</summary>
            public bool ala;
            /// <summary>The table was emptied by this sync.</summary>
            public bool j;
            /// <summary>The table's columns.</summary>
            public ColumnInfo[] x;
        }

        protected internal BaseProvider Y;
        protected internal ILogger logger;
        protected internal int kind;
        protected internal SyncState G;

        protected TableSyncBase(BaseProvider provider, ILogger logger, int kind) {
            this.Y = provider;
            this.logger = logger;
            this.kind = kind;
        }

        protected internal abstract ColumnInfo[] ResolveColumns(SyncState state, SqlTable table, ColumnInfo[] columns, QueryOptions options);

        protected internal abstract SyncResult RunWithSchemaSync(IResultSet resultSet, SqlTable table, QueryOptions options);

        public SyncResult SynchronizeTable(IResultSet resultSet, SqlTable table, QueryOptions options) {
            // ResolveColumns has to run first: RunWithSchemaSync reads G.x and G.ala.
            G = new SyncState();
            G.x = ResolveColumns(G, table, resultSet.GetMetadata(), options);
            SyncResult result = RunWithSchemaSync(resultSet, table, options);
            // These flags come from the sync state and overwrite anything the subclass set on the
            // result.
            result.Created = G.ala;
            result.Truncated = G.j;
            return result;
        }

        protected internal void u(int level, string category, string format, string[] args) {
            if (logger != null) {
                logger.Log(level, category, format, args);
            }
        }

        /// <summary>Creates the table with the result's columns, in the store's type names.</summary>
        protected internal SqlTable S(SqlTable table, ColumnInfo[] columns) {
            // Key columns together form one composite PRIMARY KEY, and Definition marks each NOT
            // NULL; with no key column the clause is left out.
            StringBuilder sql = new StringBuilder("CREATE TABLE ").Append(Y.buildTableName(table)).Append(" (");
            StringBuilder keys = new StringBuilder();
            for (int n = 0; n < columns.Length; n++) {
                sql.Append(n > 0 ? ", " : "").Append(Definition(columns[n]));
                if (columns[n].GetIsKey()) {
                    keys.Append(keys.Length > 0 ? ", " : "").Append(Y.rebuildOptions.QuoteIdentifier(columns[n].GetColumnAlias()));
                }
            }
            if (keys.Length > 0) {
                sql.Append(", PRIMARY KEY (").Append(keys).Append(")");
            }
            Execute(sql.Append(")").ToString());
            u(BaseProvider.akp, "", "Created the table '{0}'.", new string[] { table.GetFullName('[', ']') });
            return table;
        }

        /// <summary>Adds the result's columns the table lacks; true when it added any.</summary>
        protected internal bool B(SqlTable table, ColumnInfo[] columns, ColumnInfo[] existing, QueryOptions options) {
            bool altered = false;
            foreach (ColumnInfo column in columns) {
                // Only missing columns are added; existing columns are never dropped or retyped.
                if (SqlTableHelper.FindColumnIndex(existing, column.GetColumnAlias(), false) < 0) {
                    Execute("ALTER TABLE " + Y.buildTableName(table) + " ADD " + Definition(column));
                    altered = true;
                }
            }
            return altered;
        }

        private string Definition(ColumnInfo column) {
            DataProvider2 dialect = Y.getDialect();
            string type;
            switch ((DbType)column.GetDataType()) {
                case DbType.Boolean: type = dialect.GetBitType(); break;
                case DbType.Byte:
                case DbType.Int16: type = dialect.GetSmallIntType(); break;
                case DbType.Int32: type = dialect.GetIntegerType(); break;
                case DbType.Int64: type = dialect.GetBigIntType(); break;
                case DbType.Single:
                case DbType.Double: type = dialect.GetDoubleType(); break;
                case DbType.Decimal:
                // A precision of 0 or less becomes 18, and the scale is kept: precision 0 with
                // scale 2 gives GetDecimalType(18, 2).
                case DbType.Currency: type = dialect.GetDecimalType(column.GetPrecision() > 0 ? column.GetPrecision() : 18, column.GetScale()); break;
                case DbType.Date: type = dialect.GetDateType(); break;
                case DbType.Time: type = dialect.GetTimeType(); break;
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset: type = dialect.GetDateTimeType(); break;
                // Every type not listed above, binary and GUID included, is stored as a string.
                default:
                    int size = column.GetColumnSize();
                    // A size of 0 or less, or above 4000, asks for the long string type: 255 gives
                    // (false, 255) and 8000 gives (true, 8000).
                    type = dialect.GetStringType(size <= 0 || size > 4000, size);
                    break;
            }
            return Y.rebuildOptions.QuoteIdentifier(column.GetColumnAlias()) + " " + type + (column.GetIsKey() ? " NOT NULL" : "");
        }

        private void Execute(string sql) {
            using (DbCommand command = Y.B().CreateCommand()) {
                command.CommandText = sql;
                // The DDL runs in the provider's current transaction, if one is open.
                command.Transaction = Y.GetTransaction();
                command.ExecuteNonQuery();
            }
        }
    }

    internal abstract class UpdaterBase {
        protected BaseProvider provider;
        protected ILogger logger;

        protected UpdaterBase(BaseProvider provider, ILogger logger) {
            this.provider = provider;
            this.logger = logger;
        }

        public abstract SyncResult U(IResultSet resultSet, SqlTable table, ColumnInfo[] tableColumns, QueryOptions options);
    }

    /// <summary>
    /// Writes the rows of a result into the cache table: the result's columns the table has, matched by name. A row
    /// updates the row of its key (the result's key columns), and is inserted where none matched; options.D rows a
    /// transaction when D is above 0.
    /// </summary>
    internal class TableUpdater : UpdaterBase {
        public TableUpdater(BaseProvider provider, ILogger logger) : base(provider, logger) {
        }

        public override SyncResult U(IResultSet resultSet, SqlTable table, ColumnInfo[] tableColumns, QueryOptions options) {
            ColumnInfo[] resultColumns = resultSet.GetMetadata();
            List<int> sources = new List<int>();
            List<ColumnInfo> targets = new List<ColumnInfo>();
            for (int n = 0; n < resultColumns.Length; n++) {
                // With no table columns, every result column is written; otherwise result columns
                // the table lacks are skipped, and sources keeps each kept column's position in
                // the result.
                int index = tableColumns == null ? n : SqlTableHelper.FindColumnIndex(tableColumns, resultColumns[n].GetColumnAlias(), false);
                if (index >= 0) {
                    sources.Add(n);
                    targets.Add(new ColumnInfo(resultColumns[n], null));
                }
            }
            ColumnInfo[] columns = targets.ToArray();
            DataTable rows;
            SyncResult result = new SyncResult();
            using (DbCommand update = provider.BuildUpdateCommand(table, columns))
            using (DbCommand command = provider.BuildInsertCommand(table, columns, out rows)) {
                int batch = options == null ? 0 : options.D;
                int inBatch = 0;
                while (resultSet.Next()) {
                    object[] values = new object[columns.Length];
                    for (int n = 0; n < values.Length; n++) {
                        values[n] = resultSet.GetValue(sources[n]);
                    }
                    provider.AddRow(rows, columns, values);
                    // AddRow appends the row, so the last row is the one just read; it supplies
                    // the parameter values.
                    DataRow row = rows.Rows[rows.Rows.Count - 1];
                    // A transaction opens on each batch's first row. With D = 100 and 250 rows,
                    // commits happen after rows 100 and 200, and the last 50 are committed after
                    // the loop. With D at 0 or no options, no transaction is begun here.
                    if (batch > 0 && inBatch == 0) {
                        provider.BeginTransaction();
                    }
                    // The update runs first, and the insert runs only when it touched no row; with
                    // no update command every row is inserted.
                    int updated = update == null ? 0 : Execute(update, row);
                    result.RowsAffected += updated > 0 ? updated : Execute(command, row);
                    if (batch > 0 && ++inBatch >= batch) {
                        provider.CommitTransaction();
                        inBatch = 0;
                    }
                }
                if (inBatch > 0) {
                    provider.CommitTransaction();
                }
            }
            // The result set is closed here once all its rows are read.
            resultSet.Close();
            return result;
        }

        private int Execute(DbCommand command, DataRow row) {
            command.Transaction = provider.GetTransaction();
            foreach (DbParameter parameter in command.Parameters) {
                // Parameters are bound by SourceColumn to the row's column; null is sent as
                // DBNull.Value, which ADO.NET needs for SQL NULL.
                object value = row[parameter.SourceColumn];
                parameter.Value = value ?? DBNull.Value;
            }
            return command.ExecuteNonQuery();
        }
    }

    /// <summary>The SQLite file cache's sync: the table is created when missing, altered when enabled, then filled.</summary>
    internal class SqliteSynchronizer : TableSyncBase {
        /// <summary>
        /// When set false, existing tables keep their columns, and result columns they lack are
        /// left unwritten.
        /// </summary>
        private bool alterTables = true;

        public SqliteSynchronizer(SqliteConnection connection, ILogger logger) : base(connection, logger, 1) {
        }

        public void B(bool value) {
            alterTables = value;
        }

        protected internal override ColumnInfo[] ResolveColumns(SyncState state, SqlTable table, ColumnInfo[] columns, QueryOptions options) {
            // An empty column list is taken as no table.
            ColumnInfo[] existing = Y.GetColumns(null, null, table.GetName());
            // Unlike TableUpdater, this needs options to be non-null. When u(1) holds, an existing
            // table is dropped and made anew from the result.
            if (existing.Length > 0 && options.u(1)) {
                SqlTableHelper.DropTable(Y, table);
                existing = new ColumnInfo[0];
            }
            if (existing.Length == 0) {
                S(table, columns);
                state.ala = true;
            } else if (alterTables && B(table, columns, existing, options)) {
                // Read again so G.x holds the added columns and the updater writes them.
                existing = Y.GetColumns(null, null, table.GetName());
            }
            return existing.Length == 0 ? columns : existing;
        }

        protected internal override SyncResult RunWithSchemaSync(IResultSet resultSet, SqlTable table, QueryOptions options) {
            // A table created by this sync is already empty, so it is not emptied again.
            if (options.K(1) && !G.ala) {
                SqlTableHelper.DeleteAllRows(Y, table);
                G.j = true;
            }
            return new TableUpdater(Y, logger).U(resultSet, table, G.x, options);
        }
    }
}
