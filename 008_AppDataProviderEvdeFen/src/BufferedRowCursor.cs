/*
 * Reads a sheet in batches. Advance opens the sheet through the shared SheetWriter with this
 * cursor as the row sink, then skips options.skipRows rows. SheetWriter hands each finished row to
 * WriteRow, which appends it to the buffer. MoveNext walks the buffer with position and calls Fill
 * when the buffer runs out. position restarts at -1 on every refill, while rowIndex keeps counting
 * across refills for the maxRows limit.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class BufferedRowCursor : RowCursor
    {
        private readonly ItemList<object[]> rows = new ItemList<object[]>();
        private int position = -1;

        public BufferedRowCursor(string name, WriteOptions options, SheetWriter writer) : base(name, options, writer)
        {
        }

        public override object[] CurrentRow()
        {
            return rows.kE(position);
        }

        private void Fill()
        {
            position = -1;
            rows.Clear();
            while (rows.d() < options.bufferSize && writer.HasNext())
            {
            }
        }

        private void Skip(int count)
        {
            while (count > 0 && MoveNext())
            {
                count--;
            }
        }

        public override void Advance()
        {
            writer.Open(name, this);
            Skip(options.skipRows);
        }

        public override bool MoveNext()
        {
            // With skipRows 2 and maxRows 3, Skip leaves rowIndex at 1. This check then allows
            // rowIndex 2, 3 and 4 before returning false, so exactly three rows follow the skipped
            // ones; maxRows -1 means no limit.
            if (options.maxRows != -1 && rowIndex + 1 - options.skipRows >= options.maxRows)
            {
                return false;
            }
            bool available = position + 1 < rows.d();
            if (!available)
            {
                Fill();
                available = position + 1 < rows.d();
            }
            if (available)
            {
                position++;
                rowIndex++;
            }
            return available;
        }

        public override void Reset()
        {
            rows.Clear();
            writer.Release();
        }

        public override void WriteRow(object[] row)
        {
            rows.Add(row);
        }
    }
}
