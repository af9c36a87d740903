using System;

namespace rxo180C
{
    internal class CbI
    {
        private CWu library;
        private CWk properties;
        private string sheetName;
        private CWD rangeCursor;
        private CWH headerCursor;
        private NVH<CWt> columns;
        /// <summary>
        /// Set by EnsureDefined; cleared when a new user range is given so the cursors are rebuilt.
        /// </summary>
        private bool isDefined = false;
        /// <summary>
        /// True when the library has already been pointed at this sheet, so Define must not reset
        /// it.
        /// </summary>
        private bool refresh = false;
        private string userRange = "";

        public CbI(string name, CWu map, CWk options, bool refresh)
        {
            // Save the source
            library = map;
            properties = options;
            sheetName = name;
            this.refresh = refresh;
        }

        public string T()
        {
            string name = sheetName;
            return name;
        }

        /// <summary>
        /// Execute a User supplied range.
        /// </summary>
        /// <param name="range"></param>
        public void E(string range)
        {
            userRange = range;
            // Forces the next cursor access to rebuild the cursors for the new range.
            isDefined = false;
            this.columns = null;
        }

        /// <summary>
        /// Get the range that is executed.
        /// </summary>
        /// <returns></returns>
        public string a()
        {
            string range = userRange;
            return range;
        }

        public CWD C()
        {
            EnsureDefined();

            CWD range = rangeCursor;
            return range;
        }

        /// <summary>
        /// Execute the whole sheet.
        /// </summary>
        public void D()
        {
            EnsureDefined();

            // Reset the library as we have to go back to the top
            library.sJ(sheetName);

            // But use the existing details.
            rangeCursor.sW(rangeCursor.J.W);
            rangeCursor.se(rangeCursor.J.H);
        }

        public NVH<CWt> m()
        {
            EnsureDefined();

            // Before we return the header set, we take a look at the rest
            // of the data to see if we can infer the type a little better.
            if (this.columns == null)
            {
                this.columns = new NVH<CWt>();

                headerCursor.se(headerCursor.J.H);
                headerCursor.sW(headerCursor.J.W);

                // Get the column definitions.
                do
                {
                    // With a scan depth of 0 every column is typed as string and no rows are
                    // scanned.
                    this.columns.Add(CreateColumn(headerCursor, properties.U == 0));
                }
                while (headerCursor.se());

                // Scan the rows below when a scan depth is set
                if (properties.U > 0)
                {
                    // Forced types from the headers are kept only when header rows are off.
                    string[] types = this.DetectTypes(this.columns, properties.U, !properties.w);

                    for (int i = 0; i < types.Length; i++)
                    {
                        this.columns.F(i).T = types[i];
                    }
                }
            }

            NVH<CWt> names = this.columns;

            return names;
        }

        public int X(string column)
        {
            int position = headerCursor.j(column);
            return position;
        }

        private CWt CreateColumn(CWH range, bool string_only)
        {
            CWt column = new CWt();

            column.s = range.sR();
            column.e = range.sW();
            // string_only skips reading the cell's own type.
            column.T = string_only ? "string" : range.sx();
            column.bwa = range.sA(column.T);
            column.a = range.o(range.sW());

            CWt col = column;
            return col;
        }

        private string[] DetectTypes(NVH<CWt> names, int depth, bool complex)
        {
            string[] forcedTypes = new string[names.r()];
            int i;

            //define the column forced types
            if (complex)
            {
                for (i = 0; i < forcedTypes.Length; i++)
                {
                    forcedTypes[i] = names.F(i).T;
                }
            }

            // Get the header values
            rangeCursor.se(rangeCursor.J.H);
            rangeCursor.sW(rangeCursor.J.W);

            //
            // Walk the column looking for type data in rows below the header
            // row.
            //
            int row = rangeCursor.sR();
            int rows = 0;

            do
            {
                // Get the type value
                if (rangeCursor.sA("string") != null)
                {
                    string value = rangeCursor.sx();

                    if (row != rangeCursor.sR())
                    {
                        rows++;
                    }

                    row = rangeCursor.sR();

                    // Work out the column index
                    int column = rangeCursor.sW() - rangeCursor.J.H;

                    if (WY.Ac(forcedTypes[column]))
                    {
                        forcedTypes[column] = value;
                    }
                    else if (!WY.MM(forcedTypes[column], value))
                    {
                        // Conflicting types fall back to string
                        forcedTypes[column] = "string";
                    }
                }
            }
            while (rangeCursor.se() && rows < depth);

            for (i = 0; i < forcedTypes.Length; i++)
            {
                // Columns with no typed cells in the scanned rows default to string.
                if (forcedTypes[i] == null)
                {
                    forcedTypes[i] = "string";
                }
            }

            string[] types = forcedTypes;
            return types;
        }

        private void EnsureDefined()
        {
            // If the current range is NOT known then
            // lets define it
            bool isKnown = isDefined;

            if (isKnown)
            {
                return;
            }

            Define();
            isDefined = true;
        }

        private void Define()
        {
            bool headers = false;
            bool inverted = false;

            if (!refresh)
            {
                // Reset the library as we have to go back to the
                // top for columns and when using a specific range
                library.sJ(sheetName);
            }

            // Resolve the different modes of scanning
            // the document
            headers = properties.w;

            if (properties.m.Contains(sheetName))
            {
                // Explictly Named
                headers = properties.m.w(sheetName);
            }

            string location = properties.d;

            if (properties.x.Contains(sheetName))
            {
                // Explictly Named
                location = (string)(properties.x.w(sheetName));
            }

            // Only the exact value vertical selects the inverted cursor; NONE and any other value
            // give the horizontal one.
            inverted = WY.MM(location, "vertical");

            // Get a common object for tracking
            CWC options = CWC.V(library.sO());

            if (properties.bvy)
            {
                // Sets the end of the cursor range to 1048576 when that option is on.
                options.U = 1048576;
            }

            // Create a cursor for the entire document
            if (!WY.Ac(userRange))
            {
                // A user range is merged into the sheet's full extent rather than replacing it.
                options = CWe.m(CWC.V(userRange), options);
            }

            CWD cursor;

            // create range object depend on vertical
            if (inverted)
            {
                cursor = new CWp(library, options);
            }
            else
            {
                cursor = new CbY(library, options);
            }

            // Wrap the cursor with type detection on demand for row
            headerCursor = new CWH(cursor, headers, inverted);

            // Represents all the rows.
            if (headers)
            {
                // With headers on, the data cursor is wrapped in CWQ.
                cursor = new CWQ(cursor);
            }

            // Setup the range where we start
            rangeCursor = cursor;
        }
    }
}
