namespace App.DataProvider.EvdeFen
{
    /// <summary>
    /// Row and column bounds; -1 marks an open end.
    /// </summary>
    sealed class CellRange
    {
        public readonly int StartRow;
        public readonly int StartColumn;
        public readonly int EndRow;
        public readonly int EndColumn;
        // The range's first and last column, as NamedRange stores them (in StartRow and StartColumn).
        public int H { get { return StartRow; } }
        public int B { get { return StartColumn; } }

        public CellRange(int startRow, int startColumn, int endRow, int endColumn)
        {
            StartRow = startRow;
            StartColumn = startColumn;
            EndRow = endRow;
            EndColumn = endColumn;
        }
    }
}
