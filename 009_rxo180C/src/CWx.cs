/*
 * Reads a worksheet page by page for a SQL query already parsed into the context, using a client
 * obtained from CWO.A. k opens a reader for the query's limit and offset and maps the requested
 * columns to reader positions with CIQ.b. It adds one output row per reader record, with rowid in
 * slot 0 and the columns after it. When a page fills, k stores a CWM token of the sheet and last
 * rowid in rows@next and returns with the reader still open; otherwise st closes the reader at the
 * end. Client and reader failures are rethrown as Ol with the FastGet type.
 */
namespace rxo180C
{
    using System;
    using EvdeFen;
    using EvdeFen.Sql;

    class CWx : CWO, NO
    {
        public string J()
        {
            string info = "<rsb:info desc='Queries the specified Excel worksheet.'><input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' /><input name=file desc='The path to the Excel workbook.'/><input name=sheet desc='The name of the Excel worksheet.' required='true' /><input name=handle             desc='The handle for the Excel file.' /><output name=*                 desc='Dependent on the content of the sheet and the query specified. If column headers are present they will be used to name the output attributes.' /></rsb:info>";
            return info;
        }

        public void k(NRa context)
        {
            IDataConnection connection = (IDataConnection)context.ex("connection");
            CII client = null;
            try
            {
                client = CWO.A.m(connection.GetConnectionProperty("_userconnection"), context);
            }
            catch (Exception ex)
            {
                throw new Ol("FastGet", WY.Wi(ex));
            }
            string sheet = context.eg("sheet");
            CIk reader;
            // Header defaults to true; the two value modes decide whether empty text is left out
            // and whether null is written as empty text.
            bool hasHeader = WY.F(connection.GetConnectionProperty("Header"), true);
            bool emptyAsNull = WY.MM(connection.GetConnectionProperty("emptyvaluemode"), "readasnull");
            bool nullAsEmpty = WY.MM(connection.GetConnectionProperty("nullvaluemode"), "readasempty");
            string queryId = (string)context.ex("queryid");
            SqlParser parser = (SqlParser)context.ex("query");
            try
            {
                int limit = parser.GetSelect().GetLimit();
                // An offset of -1 means none; with a header row, one more row is skipped, so
                // offset 10 becomes 11.
                int offset = parser.GetSelect().GetOffset() != -1 ? parser.GetSelect().GetOffset() : 0;
                if (hasHeader)
                {
                    offset++;
                }
                reader = client.o(queryId, sheet, limit, offset);
            }
            catch (Exception ex)
            {
                throw new Ol("FastGet", WY.Wi(ex));
            }
            // The page size defaults to 2048 rows.
            int pageSize = WY.u(context.eg("PageSize"), 2048);
            string nextPage = context.eg("rows@next");
            if (WY.Ac(nextPage))
            {
                try
                {
                    // First page: the reader opens the sheet and skips the header rows; a
                    // continuation request goes on with the reader cached under the query id.
                    reader.sk();
                }
                catch (Exception ex)
                {
                    throw new Ol("FastGet", WY.Wi(ex));
                }
            }
            string[] columns = WY.ML(context.eg("internalcolumns"), ";");
            int[] columnIndexes = new int[columns.Length];
            for (int index = 0; index < columnIndexes.Length; index++)
            {
                string column = columns[index];
                columnIndexes[index] = CIQ.b(column);
            }
            NYt table = context.es();
            table.ev(true);
            NkO columnMap = new NkO();
            int rowIdIndex = 0;
            // Output slot 0 holds rowid and the requested columns take slots 1 onward in request
            // order, matching the columnMap given to the table.
            int firstColumn = 1;
            for (int index = 0; index < columns.Length; index++)
            {
                string column = columns[index];
                columnMap.u(column, (object)(index + firstColumn));
            }
            columnMap.u("rowid", (object)rowIdIndex);
            table.ez(columnMap);
            int rowCount = 0;
            try
            {
                while (reader.sQ())
                {
                    object[] values = reader.sd();
                    rowCount++;
                    // Reader records carry the row id at position 0, and it must be an int or the
                    // cast fails.
                    int rowId = (int)values[rowIdIndex];
                    NVt row = new NVt();
                    row.r(columnMap.q());
                    row.S(rowIdIndex, "" + rowId);
                    for (int index = 0; index < columns.Length; index++)
                    {
                        object value = values[columnIndexes[index]];
                        if (value == null)
                        {
                            if (nullAsEmpty)
                            {
                                row.S(index + firstColumn, "");
                            }
                            else
                            {
                                // A skipped value leaves its slot unset in the row rather than
                                // empty.
                                continue;
                            }
                        }
                        else if ("".Equals(value))
                        {
                            if (emptyAsNull)
                            {
                                continue;
                            }
                            else
                            {
                                row.S(index + firstColumn, "");
                            }
                        }
                        else
                        {
                            row.S(index + firstColumn, "" + value);
                        }
                    }
                    table.WJ(row);
                    // rows@next is set before eU, so it lands on the page's last record; returning
                    // here skips st and leaves the reader open.
                    if (rowCount == pageSize)
                    {
                        CWM nextToken = new CWM(sheet, rowId);
                        context.fO("rows@next", nextToken.T());
                        context.eU();
                        return;
                    }
                    context.eU();
                }
                reader.st();
            }
            catch (Exception ex)
            {
                throw new Ol("FastGet", WY.Wi(ex));
            }
        }
    }

    sealed class CWM
    {
        public readonly string F;
        public readonly int P;

        public CWM(string sheet, int rowId)
        {
            F = sheet;
            P = rowId;
        }

        /// <summary>
        /// Joins the sheet and row id with a comma: sheet Data and row 2048 give Data,2048.
        /// </summary>
        public string T()
        {
            string format = "{0},{1}";
            string pattern = format;
            string token;
            string[] args = new string[2];
            args[0] = F;
            args[1] = "" + P;
            token = WY.MI(pattern, args);
            return token;
        }
    }
}
