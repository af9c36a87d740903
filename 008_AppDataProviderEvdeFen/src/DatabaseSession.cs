/*
 * Owns one ConnectionCore for a workbook and builds the tables SheetWriter needs on top of it. The
 * connection is fed either a path through Execute or a stream through Load. Each Create method
 * then wraps a new query over that same connection and passes on the shared syncRoot, so every
 * reader and table from one session shares one lock object. Finish ends the connection and
 * disposes it.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class DatabaseSession : SessionBase, IDatabaseSession
    {
        private ConnectionCore connection;
        private object syncRoot;

        public DatabaseSession(object syncRoot)
        {
            this.syncRoot = syncRoot;
            // The session passes itself and the lock object to the connection it owns.
            // SheetWriter.Release is what calls Finish.
            connection = new ConnectionCore(this, syncRoot);
        }

        public void Execute(string command)
        {
            connection.GY(command);
            connection.GY();
        }

        public void Finish()
        {
            if (connection.Gb())
            {
                connection.Gs();
            }
            while (connection.Gb())
            {
            }
            connection.Dispose();
        }

        public ScalarReader CreateScalarReader()
        {
            IQuerySource query = new TableQuery(connection);
            return new ScalarReader(query, syncRoot);
        }

        /// <summary>
        /// Only the table writer uses a FilteredQuery, bound to the given table name. It also
        /// receives the sheet writer that asked for it; SheetWriter.Open passes itself here.
        /// </summary>
        public TableWriter CreateTableWriter(string tableName, ISheetWriter sheetWriter)
        {
            IQuerySource query = new FilteredQuery(connection);
            query.cO(tableName);
            return new TableWriter(query, syncRoot, sheetWriter);
        }

        public StyleTable CreateStyleTable()
        {
            IQuerySource query = new TableQuery(connection);
            return new StyleTable(query, syncRoot);
        }

        public NumberFormatTable CreateNumberFormatTable()
        {
            IQuerySource query = new TableQuery(connection);
            return new NumberFormatTable(query, syncRoot);
        }

        public SharedStringTable CreateSharedStringTable()
        {
            IQuerySource query = new TableQuery(connection);
            return new SharedStringTable(query, syncRoot);
        }

        public void Load(StreamSource source)
        {
            connection.C(source);
            connection.GY();
        }

        public void WriteHeaderRow(int row, string[] values)
        {
        }

        public void WriteImage(byte[] data, string name, long offset, int index)
        {
        }

        public void WriteFlagRow(string[] values, bool[] flags)
        {
        }

        public void WriteMergedRange(string range, int row, int column, string value, bool[] flags)
        {
        }

        public void WriteHiddenFlags(int index, bool[] flags)
        {
        }

        public void SetZoom(int zoom)
        {
        }
    }
}
