namespace JsonParsing {    /// <summary>
    /// One output row: named cells in column order, each a string, null or a ruj list of values.
    /// With transformed names (XV) the cells come as positional values (Xd) named by a column map
    /// (Xm).
    /// </summary>
    internal sealed class rWj {
        /// <summary>
        /// Cell values are stored as given; the code here puts only a string, null or ruj in them.
        /// </summary>
        public StringMap<string, object> Cells = new StringMap<string, object>();
        private bool transformedNames;
        private ruj values;

        public void XV(bool transformed) {
            transformedNames = transformed;
        }

        public void Xd(ruj row) {
            values = row;
        }

        /// <summary>
        /// Names the positional values: each column of the map takes the value at its index.
        /// </summary>
        public void Xm(ruL columns) {
            // Without transformed names, or before Xd supplies values, this does nothing and the
            // cells stay as jj and jm set them.
            if (!transformedNames || values == null)
                return;
            rug names = columns.q();
            while (names.XQ()) {
                string name = (string)names.Xf();
                int index = (int)columns.J(name);
                // A column whose index lies past the last value gets no cell, so a short row
                // simply lacks those names.
                if (index < values.D())
                    Cells.b(name, values.E(index));
            }
        }

        public void jj(string name, string value) {
            Cells.b(name, value);
        }

        public void jm(string name, ruj values) {
            Cells.b(name, values);
        }

        /// <summary>
        /// Copies the cells of another row into this one.
        /// </summary>
        public void Xj(rWj record) {
            rug names = record.Cells.T();
            while (names.XQ()) {
                string name = (string)names.Xf();
                Cells.b(name, record.Cells.E(name));
            }
        }
    }}
