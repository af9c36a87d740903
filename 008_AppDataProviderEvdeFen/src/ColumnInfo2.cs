/*
 * Describes one output column. Index 0 is the row-number column, named "RowId" with width 11.
 * Every other index is named by its column letters and starts at width 16 until
 * RowCursor.SetColumnType changes it.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class ColumnInfo2
    {
        public readonly string name;
        public readonly int index;
        private int width;

        public ColumnInfo2(int index)
        {
            if (index == 0)
            {
                name = "RowId";
                width = 11;
            }
            else
            {
                name = CellAddressing.NumberToColumnLetter(index);
                width = 16;
            }
            this.index = index;
        }

        public void SetWidth(int width)
        {
            this.width = width;
        }

        public int GetWidth()
        {
            return width;
        }
    }
}
