namespace App.DataProvider.EvdeFen {
    /// <summary>
    /// The table a sheet writer looks cell formats up in: made over a workbook session, d(style index) gives the
    /// number format code of that cell style (from the styles part).
    /// </summary>
    internal sealed partial class SharedStringTable {
        private IQuerySource query;
        private StylesReader styles;

        public SharedStringTable(IQuerySource query, object syncRoot) : this() {
            this.query = query;
        }

        /// <summary>
        /// Must run before d or ED, which both use the styles reader made here; it reads the whole
        /// styles part at once.
        /// </summary>
        public void W() {
            styles = new StylesReader(new PackagePartReader(query.Core.Session), query.Core);
            TableQuery.ReadAll(styles);
        }

        /// <summary>
        /// index is a cell style index; the lookup goes to the styles read in W.
        /// </summary>
        public string d(int index) { return styles.GetFormatCode(index); }

        /// <summary>
        /// Closes the styles reader; d is not usable after this.
        /// </summary>
        public void ED() { styles.Close(); }
    }
}
