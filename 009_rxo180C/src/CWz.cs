/*
 * Implements the append-row operation: J returns the descriptor of its inputs and outputs, and k
 * validates them, writes the given cell values into one row of the named sheet and reports where
 * it wrote. k gets a Cbu from CbR, possibly one cached under a handle, and asks it for the sheet's
 * CbI map. It turns cell names into column positions with Y and writes through the map's range
 * cursor with U. The workbook is then either flushed at once or marked dirty, and the finally
 * block closes it only when no cached handle keeps it alive.
 */
namespace rxo180C
{
    internal class CWz : CWO, NO
    {
        public string J()
        {
            string value =
"<rsb:info desc='Append a record to an Excel sheet.'>" +
"<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />" +
"<input name=file desc='The path to the Excel workbook.'/>" +
"<input name=sheet desc='The name of the Excel worksheet.' required='true' />" +
"<input name=handle          desc='The handle for the Excel file.' />" +
"<input name=headerlocation  desc='Location of the column headers.' default='NONE'/>" +
"<input name=RowId           desc='The index of the row appended to the document.' default=''/>" +
"<input name=cell#           desc='The cells you want to update.' required='true'/>" +
"<input name=value#          desc='The values you want to set to the range.' default='' required='true'/>" +
"<input name=dataType#       desc='The data types you want to set to the range.' />" +
"<input name=allowformula    desc='If true, the cell value that starts with an equals sign (=) will be treated as a formula.' default='true'/>" +
"<input name=recalculate     desc='If true, the cell formulas that depend on the changed cells will be recalculated. If not, they will be calculated on the first opening in Excel.' default='true'/>" +
"<input name=ignorecalcerror desc='If IgnoreCalcError is set to True any errors that occur due to formula calculation will be ignored. If this happens the formula result may be unreliable but other data will be accurate.' default='false' />" +
"<input name=logfile         desc='The log file used to log any errors that occurred during the calculation.' default='' />" +
"<input name=CloseFile       desc='Indicates whether to close the file now or wait until the connection is closed.' />" +
"<output name=sheet          desc='The name of the Excel worksheet updated.'/>" +
"<output name=RowId          desc='The index of the row appended to the document.'/>" +
"</rsb:info>";

            return value;
        }

        public void k(NRa ra)
        {
            // The version check runs before any file is touched, so an unsupported version fails
            // with no workbook opened.
            bool isValid = o(ra);

            if (!isValid)
            {
                throw CWV.E("AppendException", "This Excel file version is not supported.");
            }

            string sheetName = ra.eg("sheet");

            //Validate the Sheet is not NULL
            bool present = !WY.Ac(sheetName);

            if (!present)
            {
                throw CWV.E("AppendException", "You must specify a sheet");
            }

            bool allowFormula = WY.F(ra.eg("allowformula"), true);

            CWk book = K(ra);
            // workbook starts out null so that the finally block can tell whether CbR.u got far
            // enough to return one.
            Cbu workbook = null;

            try
            {
                workbook = CbR.u(book, false);
                workbook.b();

                CbI map = h(workbook, sheetName);

                //
                // Get the sheet to work on and extract
                // the column headings for indexing
                // the row.
                //

                CWD range = map.C();
                // Each cell input is resolved to a column position through the sheet map, so
                // names[i] pairs with values[i] and dataTypes[i]. The two checks below enforce
                // that pairing.
                int[] names = Y(map, o(ra, "cell"));
                string[] values = o(ra, "value");
                string[] dataTypes = o(ra, "dataType");

                present = names.Length != 0;

                if (!present)
                {
                    throw CWV.E("AppendException", "No cells specified");
                }

                present = (names.Length == values.Length);

                if (!present)
                {
                    throw CWV.E("AppendException", "The cells and values must match.");
                }

                // Because -1 is the fallback passed to WY.u, a rowid that yields it selects
                // appending after the last row.
                int rowId = WY.u(ra.eg("rowid"), -1);

                // Calculate the row the values are going into
                int row;
                if (rowId == -1)
                {
                    // Since the numbers are 0-based (0, 1, ...), the last physical
                    // row has the number that is the count of rows in the document.
                    row = range.J.U + 1;
                }
                else
                {
                    // An explicit RowId is converted to the cursor's row number, and Md then grows
                    // the range so that a write at that row stays inside it.
                    row = CWO.i(rowId);

                    // Force the range size to insert the row we want.
                    range.Md(row, 1);
                }

                U(range, row, names, values, dataTypes, allowFormula);

                // Update the values if reset
                bool calc = WY.F(ra.eg("recalculate"), false);

                if (calc)
                {
                    workbook.C();
                }

                bool close = WY.F(ra.eg("CloseFile"), false);

                if (close)
                {
                    // This writes through at once. a() is not called on this path, so a workbook
                    // that was not already marked dirty is not saved a second time when finally
                    // closes it.
                    workbook.P(true);
                }
                else
                {
                    // Save the changes in the workbook
                    workbook.a(true);
                }

                ra.fO("file", book.o);
                ra.fO("sheet", map.T());
                ra.fO("range", map.a());
                // The RowId of the row written: its 1-based index (CWO.i turns a RowId into row).
                ra.fO("rowid", "" + (row + 1));
                ra.fn("Updated workbook: " + book.o, "Cell updated in " + map.T());
            }
            finally
            {
                // A workbook registered under its handle in CbR stays open for later operations on
                // that handle. Any other workbook is closed here, even after an exception.
                present = workbook != null && !CbR.j(book.r);

                if (present)
                {
                    workbook.S();
                }
            }
        }
    }
}
