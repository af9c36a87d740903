/*
 * Implements the list-sheets operation. After the version check, k opens the workbook through CbR
 * and emits one output record per worksheet name. If includecustomnames is true, it then emits one
 * record per defined name together with its value. The finally block closes the workbook unless
 * CbR holds it in its handle cache.
 */
namespace rxo180C
{
    internal class CbG : CWO, NO
    {
        public string J()
        {
            string value = "<rsb:info desc='Lists the worksheets in a specified Excel workbook.'>" +
                            "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />" +
                            "<input name=file desc='The path to the Excel workbook.'/>" +
                            "<input name=handle               desc='The handle for the Excel file.'/>" +
                            "<output name=sheet               desc='The name of the Excel worksheet. Note that the name ends with $. This is not required when specifying worksheet names to other operations.' required=true/>" +
                            "</rsb:info>";

            return value;
        }

        public void k(NRa ra)
        {
            bool isValid = o(ra);

            if (!isValid)
            {
                throw CWV.E("ListSheetsException", "This Excel file version is not supported.");
            }

            // Custom names stay off unless includecustomnames is true; false is the fallback
            // passed to WY.F.
            bool isCustomNames = WY.F(ra.eg("includecustomnames"), false);

            CWk book = K(ra);
            Cbu workbook = null;

            try
            {
                workbook = CbR.u(book, false);
                workbook.b();

                string[] sheetNames = workbook.j();

                for (int i = 0; i < sheetNames.Length; i++)
                {
                    ra.fO("sheet", sheetNames[i]);
                    // eU ends the current output record, so each sheet name becomes its own row.
                    ra.eU();
                }

                // Add custom names
                if (isCustomNames)
                {
                    NCD<string, string> definedNames = workbook.a();

                    NkG ii = definedNames.i();

                    while (ii.WW())
                    {
                        // The defined name's key is reported under the sheet output, and its
                        // mapped text under value.
                        string range = (string)ii.We();

                        ra.fO("sheet", range);
                        ra.fO("value", definedNames.w(range));
                        ra.eU();
                    }
                }
            }
            finally
            {
                bool present = workbook != null && !CbR.j(book.r);

                if (present)
                {
                    workbook.S();
                }
            }
        }
    }
}
