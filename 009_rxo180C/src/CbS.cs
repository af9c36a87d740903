/*
 * Implements the update-row operation, which overwrites cells of an existing row. It follows the
 * same path as the append operation: a CbR workbook, a CbI sheet map, column positions from Y, a
 * write with U, optional recalculation, and then a flush or a dirty mark. Unlike append, it
 * requires a RowId and does not grow the range before writing. The finally block closes the
 * workbook only when it is not held open under a CbR handle.
 */
namespace rxo180C
{
    internal class CbS : CWO, NO
    {
        public string J()
        {
            string value = "<rsb:info desc='Update cells in an Excel worksheet.'>" +
                "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />" +
                "<input name=file desc='The path to the Excel workbook.'/>" +
                "<input name=sheet desc='The name of the Excel worksheet.' required='true' />" +
                "<input name=handle          desc='The handle for the Excel file.' />" +
                "<input name=headerlocation  desc='Location of the column headers.' default='NONE'/>" +
                "<input name=RowId           desc='The index of the row updated to the document.' required='true'/>" +
                "<input name=cell#           desc='The cells you want to update.' required='true' />" +
                "<input name=value#          desc='The values you want to set to the range.' required='true' />" +
                "<input name=allowformula    desc='If true, the cell value that starts with the equals sign (=) will be treated as formula.' default='true'/>" +
                "<input name=recalculate     desc='If true, the cell formulas that depend on the changed cells will be recalculated. If not, they will be calculated on the first opening in Excel.' default='true'/>" +
                "<input name=Ignorecalcerror desc='If IgnoreCalcError is set to True any errors that occur due to formula calculation will be ignored. If this happens the formula result may be unreliable but other data will be accurate.' default='false' />" +
                "<input name=logfile         desc='The log file used to log any errors that occurred during the calculation.' default='' />" +
                "<input name=CloseFile       desc='Indicates whether to close the file now or wait until the connection is closed.' />" +
                "<output name=file           desc='The name of the Excel workbook updated.' />" +
                "<output name=sheet          desc='The name of the Excel worksheet updated.' />" +
                "<output name=range          desc='The cell range updated.' />" +
                "</rsb:info>";

            return value;
        }

        public void k(NRa ra)
        {
            bool isValid = o(ra);

            if (!isValid)
            {
                throw CWV.E("UpdateRowException", "This Excel file version is not supported.");
            }

            string sheetName = ra.eg("sheet");

            //Validate the Sheet is not NULL
            bool present = !WY.Ac(sheetName);

            if (!present)
            {
                throw CWV.E("UpdateRowException", "You must specify a sheet");
            }

            // Since -1 is the fallback passed to WY.u, a RowId that yields it is rejected below,
            // like any other negative number.
            int rowId = WY.u(ra.eg("RowId"), -1);

            present = rowId >= 0;

            if (!present)
            {
                throw CWV.E("UpdateRowException", "The RowId [{0}] is invalid.", rowId);
            }

            bool allowFormula = WY.F(ra.eg("allowformula"), true);

            CWk book = K(ra);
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
                // Cell names become column positions through the map. The values and the optional
                // dataType entries pair with those positions by index, which is why the counts
                // must match.
                int[] names = Y(map, o(ra, "cell"));
                string[] values = o(ra, "value");
                string[] dataTypes = o(ra, "dataType");

                present = names.Length != 0;

                if (!present)
                {
                    // These two checks report under CoreException, not under the
                    // UpdateRowException used for the argument errors above.
                    throw CWV.E("CoreException", "No cells specified");
                }

                present = (names.Length == values.Length);

                if (!present)
                {
                    throw CWV.E("CoreException", "The cells and values must match.");
                }

                // Update the range
                int row = CWO.i(rowId);

                // row comes from CWO.i(rowId). Unlike the append operation, Md is not called
                // first, so the range is not grown to reach the row before U writes into it.
                U(range, row, names, values, dataTypes, allowFormula);

                // Update the values if reset
                bool calc = WY.F(ra.eg("recalculate"), false);

                if (calc)
                {
                    // C() does nothing while the workbook's library is null, but b() above has
                    // already created it.
                    workbook.C();
                }

                bool close = WY.F(ra.eg("CloseFile"), false);

                if (close)
                {
                    // Saving immediately does not set isDirty, so a workbook not already marked
                    // dirty is not saved again by S() in finally.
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
                // The RowId is echoed exactly as given, whereas the append operation reports a
                // value derived from the converted row.
                ra.fO("RowId", "" + rowId);
                ra.fn("Updated workbook: " + book.o, "Cell updated in " + map.T());
            }
            finally
            {
                // Workbooks cached under a handle are left open for later operations on that
                // handle. Any other workbook is closed here, also when the write threw.
                present = workbook != null && !CbR.j(book.r);

                if (present)
                {
                    workbook.S();
                }
            }
        }
    }
}
