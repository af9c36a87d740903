/*
 * Base of the cursors SheetWriter feeds. SheetWriter calls Initialize when it applies bounds,
 * SetColumnType for column formats and WriteRow for each row. Callers read the rows back through
 * Advance, MoveNext and CurrentRow. rowIndex starts at -1, before the first row.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    abstract class RowCursor : IRowSink
    {
        protected readonly WriteOptions options;
        protected readonly SheetWriter writer;
        protected readonly string name;
        protected SheetBounds bounds;
        protected ColumnInfo2[] columns;

        public abstract void WriteRow(object[] row);
        public abstract object[] CurrentRow();
        public abstract void Advance();
        public abstract bool MoveNext();
        public abstract void Reset();

        protected int rowIndex = -1;

        protected RowCursor(string name, WriteOptions options, SheetWriter writer)
        {
            this.name = name;
            this.options = options;
            this.writer = writer;
        }

        public void Initialize(int startRow, int columnCount, int firstColumn, int padding)
        {
            bounds = new SheetBounds(startRow, columnCount, firstColumn, padding);
            // There is one extra slot because index 0 is the row-number column, so columnCount 3
            // gives entries 0 to 3.
            columns = new ColumnInfo2[columnCount + 1];
            for (int i = 0; i <= columnCount; i++)
            {
                columns[i] = new ColumnInfo2(i);
            }
        }

        public void SetColumnType(int column, object type)
        {
            // Column numbers beyond the array are ignored. The columns must already exist;
            // SheetWriter.WriteCellType ensures this by applying default bounds first.
            if (column >= columns.Length)
            {
                return;
            }
            if ("date".Equals(type))
            {
                columns[column].SetWidth(6);
            }
            else if ("n".Equals(type))
            {
                columns[column].SetWidth(8);
            }
            else
            {
                columns[column].SetWidth(16);
            }
        }

        public ColumnInfo2[] GetColumns()
        {
            return columns;
        }
    }
}
