/*
 * Keeps every row the writer delivers, so rowIndex indexes the list directly and the rows can be
 * replayed after a rewind.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class StreamingRowCursor : RowCursor
    {
        private readonly ItemList<object[]> rows = new ItemList<object[]>();

        public StreamingRowCursor(string name, WriteOptions options, SheetWriter writer) : base(name, options, writer)
        {
            rowIndex = -1;
        }

        public override void WriteRow(object[] row)
        {
            rows.Add(row);
        }

        public override object[] CurrentRow()
        {
            return rows.kE(rowIndex);
        }

        public override void Advance()
        {
            // The first Advance opens the sheet with this cursor as sink and skips skipRows rows.
            // Once rows are held, Advance only rewinds rowIndex to skipRows - 1, so the next
            // MoveNext returns the first row after the skipped ones without reading the sheet
            // again.
            if (rows.d() == 0)
            {
                writer.Open(name, this);
                int remaining = options.skipRows;
                while (remaining > 0 && MoveNext())
                {
                    remaining--;
                }
            }
            else
            {
                rowIndex = options.skipRows - 1;
            }
        }

        public override bool MoveNext()
        {
            if (options.maxRows != -1 && rowIndex + 1 - options.skipRows >= options.maxRows)
            {
                return false;
            }
            bool available = rowIndex + 1 < rows.d();
            if (!available)
            {
                Fill();
                available = rowIndex + 1 < rows.d();
            }
            if (available)
            {
                rowIndex++;
            }
            return available;
        }

        private void Fill()
        {
            // The loop stops when HasNext is false or after bufferSize calls that returned true.
            int count = 0;
            while (writer.HasNext())
            {
                count++;
                if (count >= options.bufferSize)
                {
                    break;
                }
            }
        }

        public override void Reset()
        {
            // Only the position is rewound here. ValueProvider.Reset also calls Clear, so the next
            // Advance reopens the sheet.
            rowIndex = -1;
        }

        public void Clear()
        {
            rows.Clear();
        }
    }
}
