/*
 * Runs a worksheet query in one of two modes. k validates the version and sheet, opens the
 * workbook through CbR.b with caching chosen by CWO.Y, and finds the sheet. If any map: inputs
 * exist, ReadMappedCells copies the named cells or ranges into a single output record. Otherwise
 * ReadRows walks the sheet's range cell by cell and emits one record per non-empty row, a page at
 * a time. A finally block closes the workbook unless CbR.j says to keep it.
 */
namespace rxo180C
{
    using System;
    using EvdeFen;
    using EvdeFen.Sql;

    class CWf : CWO, NO
    {
        public string J()
        {
            string info = "<rsb:info desc='Queries the specified Excel worksheet.'><input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' /><input name=file desc='The path to the Excel workbook.'/><input name=sheet desc='The name of the Excel worksheet.' required='true' /><input name=handle             desc='The handle for the Excel file.' /><input name=map:*              desc='This set of inputs contains a mapping of the attribute name and the name of the cell whose value is to be retrieved from the spreadsheet. For example, the attribute name map:MyValue which has a value of C1 will push an attribute named MyValue with the value found in the cell at C1 in the sheet. A range of cell names can also be specified to retrieve a range of cell values.'/><output name=*                 desc='Dependent on the content of the sheet and the query specified. If column headers are present they will be used to name the output attributes.' /></rsb:info>";
            return info;
        }

        public void k(NRa context)
        {
            bool valid = CWO.o(context);
            if (!valid)
            {
                throw CWV.E("QueryException", "This Excel file version is not supported.");
            }
            string sheetName = context.eg("sheet");
            valid = !WY.Ac(sheetName);
            if (!valid)
            {
                throw CWV.E("QueryException", "You must specify a sheet");
            }
            CWk settings = CWO.K(context);
            Cbu document = null;
            bool useCache;
            bool isFirstPage;
            try
            {
                useCache = CWO.Y(context);
                // A request without rows@next counts as the first page, but only when caching is
                // on.
                isFirstPage = useCache && WY.Ac(context.eg("rows@next"));
                document = CbR.b(settings, useCache, isFirstPage);
                document.b();
                CbI sheet = CWO.h(document, sheetName);
                NVt mappings = this.GetMapAttributes(context);
                valid = mappings.N() <= 0;
                if (!valid)
                {
                    this.ReadMappedCells(context, document, sheet, mappings);
                }
                else
                {
                    this.ReadRows(context, sheet);
                }
            }
            finally
            {
                // The close is skipped when nothing was opened or when CbR.j returns true for
                // settings.r.
                valid = document == null || CbR.j(settings.r);
                if (!valid)
                {
                    document.S();
                }
            }
        }

        private NVt GetMapAttributes(NRa context)
        {
            NYt attributes = context.eR();
            string[] names = attributes.eB("*");
            NVt mappings = new NVt();
            for (int index = 0; index < names.Length; index++)
            {
                // Inputs are matched by the map: prefix alone; the rest of the name becomes the
                // output attribute name.
                if (names[index].StartsWith("map:"))
                {
                    mappings.Add((object)names[index]);
                }
            }
            NVt result = mappings;
            return result;
        }

        private void ReadMappedCells(NRa context, Cbu document, CbI sheet, NVt mappings)
        {
            for (int index = 0; index < mappings.N(); index++)
            {
                string attribute = (string)mappings.X(index);
                string cellName = context.eg(attribute);
                attribute = Nkk.m(attribute, "map:".Length);
                if (!WY.Ac(cellName))
                {
                    // A value without a colon is a single name, which may be a defined name
                    // resolved through P; a range such as B2:C3 is used as given.
                    if (cellName.IndexOf(":") < 0)
                    {
                        cellName = this.P(cellName, document);
                    }
                    sheet.E(cellName);
                    CWD range = sheet.C();
                    sheet.D();
                    // Empty bounds produce no values for this mapping.
                    CWC bounds = range.J;
                    if (!bounds.E())
                    {
                        int valueIndex = 0;
                        // Values go out row by row, left to right, under one attribute with a
                        // running index: B2:C3 gives B2, C2, B3 and C3 at indexes 0 to 3.
                        for (int rowIndex = bounds.W; rowIndex <= bounds.U; rowIndex++)
                        {
                            range.sW(rowIndex);
                            for (int columnIndex = bounds.H; columnIndex <= bounds.l; columnIndex++)
                            {
                                range.se(columnIndex);
                                context.cx(attribute, range.sA(null), valueIndex);
                                valueIndex++;
                            }
                        }
                    }
                }
            }
            // All mapped values form one record, closed once after every mapping is handled.
            context.eU();
        }

        private void ReadRows(NRa context, CbI sheet)
        {
            // Defaults are a page of 100 rows, no limit and no resume row.
            int pageSize = WY.u(context.eg("count"), 100);
            int limit = WY.u(context.eg("limit"), int.MaxValue);
            int nextRow = WY.u(context.eg("rows@next"), -1);
            string criteria = context.eg("criteria");
            string orderBy = context.eg("orderby");
            if (!WY.Ac(criteria) || !WY.Ac(orderBy))
            {
                bool enhancedSql = WY.F(context.eg("SupportEnhancedSQL"), false);
                if (!enhancedSql)
                {
                    throw CWV.E("QueryException", "Enable SupportEnhancedSQL to support queries.");
                }
                // Criteria or ordering need every row, so the limit is lifted here.
                limit = int.MaxValue;
            }
            string[] columnNames;
            string[] columnTypes;
            // Without internalcolumns, names and types come from CWO.K. Otherwise they come from
            // the semicolon-separated internalcolumns and columntypes inputs, matched by position.
            if (WY.Ac(context.eg("internalcolumns")))
            {
                NVH<CWt> columns = CWO.K(context, sheet.T());
                int columnCount = columns.r();
                columnNames = new string[columnCount];
                columnTypes = new string[columnCount];
                for (int index = 0; index < columns.r(); index++)
                {
                    columnNames[index] = columns.F(index).a;
                    columnTypes[index] = columns.F(index).T;
                }
            }
            else
            {
                columnNames = WY.ML(context.eg("internalcolumns"), ";");
                columnTypes = WY.ML(context.eg("columntypes"), ";");
            }
            string[] rtfColumns = CWO.m(columnNames, context.eg("rtfcolumns"), context.eg("rtfmappingcolumns"));
            sheet.D();
            CWD range = sheet.C();
            int returned = 0;
            int total = 0;
            // Resuming at rows@next counts the skipped rows toward limit: a range starting at row
            // 1 and resumed at 101 starts with total at 100.
            if (nextRow > 0)
            {
                total += nextRow - range.J.W;
                range.sW(nextRow);
            }
            int currentRow = range.sR();
            bool rowEmpty = true;
            do
            {
                // A change of cursor row means the previous row is complete. An empty row is
                // dropped without being counted, while a non-empty one is emitted with its rowid.
                if (currentRow != range.sR())
                {
                    if (rowEmpty)
                    {
                        currentRow = range.sR();
                    }
                    else
                    {
                        rowEmpty = true;
                        returned++;
                        total++;
                        context.fO("rowid", "" + CWO.P(currentRow));
                        currentRow = range.sR();
                        // rows@next and nextrow point at the row under the cursor, the first one
                        // not yet read, and are set only when the page is full and the limit
                        // allows more.
                        if (returned == pageSize && total < limit)
                        {
                            context.fO("rows@next", "" + range.sR());
                            context.fO("nextrow", "" + range.sR());
                        }
                        context.eU();
                        // With a page of 2 and row 6 empty, rows 5 and 7 are emitted, rows@next
                        // becomes 8, and the loop stops.
                        if (returned == pageSize || total >= limit)
                        {
                            break;
                        }
                    }
                }
                // The offset from J.H indexes the name, type and rich-text arrays, so they must
                // cover every column of the range.
                int column = range.sW() - range.J.H;
                string value;
                // With no rich-text mapping, the plain value is used. A mapping equal to the
                // column name replaces it with the ss value. Any other mapping adds the ss value
                // under that name and keeps the plain value for the column.
                if (rtfColumns[column] == null)
                {
                    value = range.sA(columnTypes[column]);
                }
                else if (WY.MM(rtfColumns[column], columnNames[column]))
                {
                    value = range.ss();
                }
                else
                {
                    context.fO(rtfColumns[column], range.ss());
                    value = range.sA(columnTypes[column]);
                }
                if (rowEmpty)
                {
                    // A row stays empty until its first non-empty value.
                    rowEmpty = WY.Ac(value);
                }
                context.fO(columnNames[column], value);
            }
            while (range.se());
            // The last row has no later row change inside the loop, so it is emitted here when it
            // holds data, the cursor has moved past it, and neither the page nor the limit is used
            // up.
            if (!rowEmpty && currentRow != range.sR() && returned < pageSize && total < limit)
            {
                returned++;
                total++;
                context.fO("rowid", "" + CWO.P(currentRow));
                if (returned == pageSize && total < limit)
                {
                    context.fO("rows@next", "" + range.sR());
                    context.fO("nextrow", "" + range.sR());
                }
                context.eU();
            }
        }

        /// <summary>
        /// Resolves a defined name through document.G: a reference such as Sheet1!$B$2 yields B2,
        /// dropping the sheet part and every $. No reference, or no ! after the first character,
        /// leaves the name as given.
        /// </summary>
        protected string P(string cellName, Cbu document)
        {
            int separator = -1;
            string reference = document.G(cellName);
            string result;
            if (!WY.Ac(reference))
            {
                separator = reference.IndexOf("!");
                if (separator > 0)
                {
                    result = WY.l(Nkk.m(reference, separator + 1), "$", "");
                }
                else
                {
                    result = cellName;
                }
            }
            else
            {
                result = cellName;
            }
            return result;
        }
    }
}
