/*
 * An immutable set of four numbers passed to RowCursor.Initialize. SheetWriter fills it in
 * ParseRange's output order, or falls back to Default: 26 columns starting at 1.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class SheetBounds
    {
        public readonly int StartRow;
        public readonly int ColumnCount;
        public readonly int FirstColumn;
        public readonly int Padding;

        public SheetBounds(int startRow, int columnCount, int firstColumn, int padding)
        {
            StartRow = startRow;
            ColumnCount = columnCount;
            FirstColumn = firstColumn;
            Padding = padding;
        }

        public static SheetBounds Default = new SheetBounds(1, 26, 1, 0);
    }
}
