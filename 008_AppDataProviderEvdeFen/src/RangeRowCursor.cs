/*
 * Reads only the rows of a named range by delegating every call to an inner BufferedRowCursor
 * configured from that range.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class RangeRowCursor : RowCursor
    {
        private readonly NamedRange range;
        private readonly BufferedRowCursor inner;

        public RangeRowCursor(NamedRange range, WriteOptions options, SheetWriter writer) : base(range.name, options, writer)
        {
            this.range = range;
            WriteOptions innerOptions = new WriteOptions();
            innerOptions.bufferSize = options.bufferSize;
            if (range.range.EndColumn != -1)
            {
                // From NamedRange, EndRow holds the start row and EndColumn the end row. So
                // "A2:C10" gives maxRows 10 - 2 + 1 = 9 and skipRows 1. An open end row (-1)
                // leaves maxRows at -1, meaning no limit.
                innerOptions.maxRows = range.range.EndColumn - range.range.EndRow + 1;
            }
            innerOptions.skipRows = range.range.EndRow - 1;
            inner = new BufferedRowCursor(range.name, innerOptions, writer);
        }

        public override object[] CurrentRow()
        {
            return inner.CurrentRow();
        }

        public override void Advance()
        {
            // inner.Advance registers the inner cursor as the writer's sink, so rows arrive there
            // rather than in this cursor's WriteRow. The outer skipRows is then skipped through
            // inner.MoveNext and counts against the inner maxRows.
            inner.Advance();
            if (options.skipRows > 0)
            {
                int remaining = options.skipRows;
                while (remaining > 0 && MoveNext())
                {
                    remaining--;
                }
            }
        }

        public override bool MoveNext()
        {
            return inner.MoveNext();
        }

        public override void Reset()
        {
            inner.Reset();
        }

        public override void WriteRow(object[] row)
        {
        }
    }
}
