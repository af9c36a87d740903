/*
 * Hands out one cursor per connection key and table and keeps it for reuse. Subclasses decide how
 * cursors and values are made.
 */
namespace App.DataProvider.EvdeFen
{
    abstract class ValueProvider
    {
        private readonly ItemList<RowEntry> entries = new ItemList<RowEntry>();

        /// <summary>
        /// The key joins connectionKey and table with "_", so ("db", "Sheet1") gives "db_Sheet1". A
        /// later call with the same key returns the cached cursor and ignores its new maxRows,
        /// skipRows and range.
        /// </summary>
        public RowCursor GetCursor(string connectionKey, string table, int maxRows, int skipRows, string range)
        {
            RowEntry entry = null;
            ColumnKey key = new ColumnKey(connectionKey, table);
            for (int i = 0; i < entries.d(); i++)
            {
                if (StringUtil.lu(key.Key, entries.kE(i).Column.Key))
                {
                    entry = entries.kE(i);
                }
            }
            if (entry == null)
            {
                // bufferSize and flags keep their WriteOptions defaults. The range travels as
                // sheetName to SheetWriter.SetBoundsFromText.
                WriteOptions options = new WriteOptions();
                options.skipRows = skipRows;
                options.maxRows = maxRows;
                options.sheetName = range;
                entry = new RowEntry();
                entry.Column = key;
                entry.Cursor = CreateWriter(table, options);
                entries.Add(entry);
            }
            return entry.Cursor;
        }

        public abstract RowCursor CreateWriter(string table, WriteOptions options);

        public void Reset()
        {
            // Each cursor is reset, streaming cursors also drop their stored rows, and the list is
            // emptied so the next GetCursor builds new cursors.
            for (int i = 0; i < entries.d(); i++)
            {
                RowEntry entry = entries.kE(i);
                entry.Cursor.Reset();
                StreamingRowCursor streaming = entry.Cursor as StreamingRowCursor;
                if (streaming != null)
                {
                    streaming.Clear();
                }
            }
            entries.Clear();
        }

        public abstract string ReadValue(string name);

        protected ValueProvider()
        {
        }

        private sealed class RowEntry
        {
            public ColumnKey Column;
            public RowCursor Cursor;

            public RowEntry()
            {
            }
        }

        private sealed class ColumnKey
        {
            public readonly string Key;

            public ColumnKey(string connectionKey, string table)
            {
                Key = connectionKey + "_" + table;
            }
        }

        public static class CursorFactory
        {
            public static RowCursor Create(SheetWriter writer, string name, WriteOptions options)
            {
                // A name that Lookup turns into text containing '#' or '!', such as "Data!A2:C10",
                // gets a RangeRowCursor limited to that range. Anything else is read as a whole
                // sheet by a BufferedRowCursor.
                NamedRange range = NamedRange.Parse(writer.Lookup(name));
                if (range != null)
                {
                    return new RangeRowCursor(range, options, writer);
                }
                return new BufferedRowCursor(name, options, writer);
            }
        }
    }
}
