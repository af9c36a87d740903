/*
 * Gives two spreadsheet back ends one shared cell-cursor interface. CWS drives an Oel engine that
 * can read and modify a workbook. CWJ drives an OeD reader that can only read, and it throws Ol
 * from every method that would change the workbook. A caller opens with Rv(), picks a sheet with
 * sJ(name), positions the cursor with sO(row) and sn(column), reads with sc(type) or sM(), and
 * ends with Rz(). Both classes post-process raw cell text the same way: a null becomes "" when
 * settings.t is set, an empty string becomes null when settings.b is set, and any other text goes
 * through CWe.i with a type, the 1904-date flag and the invariant culture.
 */
using System;
using System.Data.Common;

using rxo180C;


namespace rxo180C
{
    /// <summary>
    /// Summary description for EvdeFenExcelReader.
    /// </summary>
    internal class CWS : CWu, CWR
    {
        /// <summary>
        /// Stores the engine and settings and then calls Initialize. Initialize reads settings, so
        /// the assignments must come first. U is -1 by default, for the columnformat scheme, and
        /// for rowscan without a parsable depth. Only in that case does useColumnFormat make the
        /// column's format, rather than the cell's own, decide the reported type.
        /// </summary>
        public CWS(Oel engine, CWk settings)
        {
            this.workbook = engine;
            this.settings = settings;

            useColumnFormat = settings.U == -1;
            Initialize();
        }

        /// <summary>
        /// In stream mode the engine loads from settings.e, and i is then called with an empty
        /// name. Otherwise i receives the path in settings.o.
        /// </summary>
        public void Rv()
        {
            if (this.settings.y)
            {
                workbook.h((System.IO.Stream)this.settings.e);
                workbook.i("");
            }
            else
            {
                workbook.i(this.settings.o);
            }
        }

        /// <summary>
        /// The engine is disposed before the caller's stream is closed. An exception from Close is
        /// swallowed, so a failing Close does not escape Rz.
        /// </summary>
        public void Rz()
        {
            workbook.Dispose();
            if (this.settings.y)
            {
                System.IO.Stream stream = (System.IO.Stream)settings.e;
                try
                {
                    stream.Close();
                }
                catch (Exception)
                { }
            }
        }

        /// <summary>
        /// Saving is allowed to overwrite when either the argument or the overwrite setting is
        /// true. The target is always the path in settings.o, which is why stream mode is rejected
        /// first.
        /// </summary>
        public void Ry(bool overwrite)
        {
            this.CheckWritable();
            workbook.r(overwrite || this.settings.V);
            workbook.S(this.settings.o);
        }

        /// <summary>
        /// When WY.Ai(settings.o) is false, m and X receive the sheet count E(), which is one past
        /// the last index (a two-sheet workbook gives 2). When WY.Ai(settings.o) is true, sheet 0
        /// is selected instead. In both cases G then names the selected sheet.
        /// </summary>
        public void RH(string sheetName)
        {
            this.CheckWritable();
            int count;
            if (!WY.Ai(this.settings.o))
            {
                count = workbook.E();
                workbook.m(count);
                workbook.X(count);
            }
            else
            {
                workbook.X(0); // There should already be sheet1.
            }
            workbook.G(sheetName);
        }

        /// <summary>
        /// sJ(name) selects the sheet and throws if the name is not found, so D() only runs on a
        /// sheet that exists.
        /// </summary>
        public void Rv(string sheetName)
        {
            this.CheckWritable();
            this.sJ(sheetName);
            workbook.D();
        }

        /// <summary>
        /// The names are read once by selecting each index from 0 to E()-1 and asking L() for its
        /// name. Later calls return the cached array. The loop leaves the engine on the last sheet,
        /// so callers must select a sheet afterwards.
        /// </summary>
        public string[] sJ()
        {
            if (sheetNames == null)
            {
                int count = workbook.E();

                this.sheetNames = new string[count];
                for (int index = 0; index < count; index++)
                {
                    workbook.X(index);
                    this.sheetNames[index] = workbook.L();
                }
            }

            return this.sheetNames;
        }

        /// <summary>
        /// ListNamedRanges text is split on ';' into entries and each entry on '=' into a name and
        /// a reference. For example, "Total=Sheet1!$A$1;Bad=#REF!" keeps only Total, with its name
        /// passed through WY.Ak. Entries that do not split into exactly two parts are dropped. The
        /// map is cached even when it is empty.
        /// </summary>
        public NCD<string, string> sc()
        {
            if (namedRanges == null)
            {
                namedRanges = new NCD<string, string>();
                string list = workbook.b("ListNamedRanges");

                if (!WY.Ac(list))
                {
                    string[] entries = WY.ML(list, ";");
                    string[] pair;
                    string name;
                    for (int index = 0; index < entries.Length; index++)
                    {
                        pair = WY.ML(entries[index], "=");
                        if (pair.Length == 2)
                        {
                            /* We skip named ranges that are errors */
                            if (pair[1].Contains("#REF!"))
                            {
                                continue;
                            }

                            name = WY.Ak(pair[0]);

                            namedRanges.o(name, pair[1]);
                        }
                    }
                }
            }

            return namedRanges;
        }

        public string Rz(String name)
        {
            string range = workbook.b("NamedRange=" + name);
            return range;

        }

        public string sO()
        {
            string dimension = workbook.b("RefDimension");
            return dimension;
        }

        public int sn()
        {
            int result = this.column;
            return result;
        }

        public int sf()
        {
            int result = this.row;
            return result;
        }

        /// <summary>
        /// Reads the current cell's text. With settings.J on, CWe.h applied to the engine's a()
        /// result and the value may turn the value into null, which the null rule below then
        /// handles.
        /// </summary>
        public string sc(string type)
        {
            string value = workbook.X();

            /* Handle Empty Files and Null Empty, 
             * empty, and null values accordingly. 
             */
            if (this.settings.J)
            {
                if (CWe.h(workbook.a(), value))
                    value = null;  // Handles the EmptyFile case
            }

            if (value == null)
            {
                if (this.settings.t)
                {
                    value = "";
                }
            }
            else if (value.Equals(""))
            {
                if (this.settings.b)
                {
                    value = null;
                }
            }
            else
            {
                // A Date&Time number-format category tells CWe.S to map both the column type and
                // the cell type as dates.
                bool isDateTime = WY.MM(workbook.b("numberFormatCategory"), "Date&Time");
                string columnType = CWe.S(workbook.F(column), isDateTime);
                string cellType = CWe.S(workbook.K(), isDateTime);

                // This applies only under column-format detection, when the cell holds a double
                // but its column is typed string. The value then passes through CWe.F with the
                // culture in settings.C before the final conversion.
                if (useColumnFormat && WY.MM(cellType, "double") && WY.MM(columnType, "string"))
                {
                    value = CWe.F(value, this.settings.C);
                }

                // The final conversion uses the type chosen by sg(), the workbook's 1904 flag from
                // P(), and the invariant culture.
                value = CWe.i(value, sg(), P(), System.Globalization.CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// Follows the same pipeline as sc(type) but starts from the engine's h() text. A
        /// whitespace-only value counts as empty: "  " becomes null when settings.b is set and is
        /// otherwise returned unchanged, without conversion.
        /// </summary>
        public string sM()
        {
            string value = workbook.h();

            /* Handle EmptyFile and null 
             * empty values accordingly
             */
            if (this.settings.J)
            {
                if (CWe.h(workbook.a(), value))
                    value = null; // Handles the EmptyFile case
            }

            if (value == null)
            {
                if (this.settings.t)
                {
                    value = "";
                }
            }
            else if (value.Trim().Equals(""))
            {
                if (this.settings.b)
                {
                    value = null;
                }
            }
            else
            {
                bool isDateTime = WY.MM(workbook.b("numberFormatCategory"), "Date&Time");
                string columnType = CWe.S(workbook.F((int)column), isDateTime);
                string cellType = CWe.S(workbook.K(), isDateTime);
                if (useColumnFormat && WY.MM(cellType, "double") && WY.MM(columnType, "string"))
                {
                    value = CWe.F(value, this.settings.C);
                }

                value = CWe.i(value, sg(), P(), System.Globalization.CultureInfo.InvariantCulture);
            }

            return value;
        }

        /// <summary>
        /// useColumnFormat chooses between the column's format F(column) and the cell's K(). The
        /// Date&amp;Time category flag is passed to CWe.S as in the value getters.
        /// </summary>
        public string sg()
        {
            string type = CWe.S(useColumnFormat ? (workbook.F((int)column)) : (workbook.K()), WY.MM(workbook.b("numberFormatCategory"), "Date&Time"));
            return type;
        }

        /// <summary>
        /// Each setter moves the engine's cursor to (row, column) with a 1x1 extent, so the getters
        /// read exactly the addressed cell. Setting the row and then the column moves the cursor
        /// twice.
        /// </summary>
        public void sO(int value)
        {
            this.row = value;
            workbook.Y(this.row, this.column, 1, 1); // Set the cursor position.
        }

        public void sn(int value)
        {
            this.column = value;
            workbook.Y(this.row, this.column, 1, 1); // Set the cursor position.
        }

        public void sf(string value)
        {
            this.CheckWritable();
            workbook.C(value);
        }

        public void sM(String type)
        {
            this.CheckWritable();
            workbook.V(CWe.X(type));
        }

        public void sg(string formula)
        {
            this.CheckWritable();
            workbook.E(formula);
        }

        public void sA()
        {
            this.workbook.i();
        }

        /// <summary>
        /// The start and count values are passed unchanged to the engine after the writability
        /// check, with no range check here.
        /// </summary>
        public void MR(int start, int count)
        {
            this.CheckWritable();
            workbook.E(start, count);
        }

        public void Ms(int start, int count)
        {
            this.CheckWritable();
            workbook.u(start, count);
        }

        public void Mx(int start, int count)
        {
            this.CheckWritable();
            workbook.q(start, count);
        }

        public void Mp(int start, int count)
        {
            this.CheckWritable();
            workbook.C(start, count);
        }

        /// <summary>
        /// Does a linear search over the cached names with WY.MM and takes the first match. When no
        /// name matches, an ExcelException is thrown before the engine is touched. After the
        /// selection, ReadNullAsEmpty=false and LoadSelectedSheet are sent to the engine.
        /// </summary>
        public void sJ(string sheetName)
        {
            string[] names;
            int selected;

            names = sJ();
            selected = -1;
            for (int index = 0; index < names.Length; index++)
            {
                if (WY.MM(sheetName, names[index]))
                {
                    selected = index;
                    break;
                }
            }
            if (selected == -1)
            {
                throw CWV.E("ExcelException", "Sheet is invalid: {0}", sheetName);
            }
            workbook.X(selected);
            workbook.b("ReadNullAsEmpty=false");
            workbook.b("LoadSelectedSheet");
        }

        /// <summary>
        /// The Use1904Dates answer is parsed by WY.F with a default of false. Any exception from
        /// the engine also yields false, so value reads never fail on this query.
        /// </summary>
        public bool P()
        {
            try
            {
                return WY.F(workbook.b("Use1904Dates"), false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Stream mode (settings.y) makes every guarded method throw before it reaches the engine.
        /// </summary>
        private void CheckWritable()
        {
            if (this.settings.y)
            {
                throw CWV.E("ExcelException", "The stream data could not be modified");
            }
        }

        /// <summary>
        /// Hands this instance to the engine as a CWR, then sends LoadAllSheet from settings.bvx
        /// and IgnoreCalculationErrors from settings.J.
        /// </summary>
        private void Initialize()
        {
            workbook.L((CWR)this);

            this.SetLoadAllSheets(settings.bvx);
            this.SetIgnoreCalculationErrors(settings.J);
        }

        /// <summary>
        /// Writes a level-3 line through Ob.S(settings.G) only when a log file is configured.
        /// Without one the message is dropped.
        /// </summary>
        public void MU(int code, string message)
        {
            if (!WY.Ac(settings.G))
            {
                Ob.S(settings.G).v(3, "Formula Error: {0}", new string[] { message });
            }
        }

        /// <summary>
        /// Only the function name and its parameter are logged, at level 3, and only when a log
        /// file is configured.
        /// </summary>
        public void OO(string function, string parameter, string[] arguments)
        {
            if (!WY.Ac(settings.G))
            {
                Ob.S(settings.G).v(3, "Custom function: {0}, function parameter: {1}", new string[] { function, parameter });
            }
        }

        private void SetLoadAllSheets(bool loadAll)
        {
            if (loadAll)
            {
                workbook.b("LoadAllSheet=true");
            }
            else
            {
                workbook.b("LoadAllSheet=false");
            }
        }

        private void SetIgnoreCalculationErrors(bool ignore)
        {
            if (ignore)
            {
                workbook.b("IgnoreCalculationErrors=true");
            }
            else
            {
                workbook.b("IgnoreCalculationErrors=false");
            }
        }

        private Oel workbook;

        private CWk settings;

        private int column;

        private int row;

        /// <summary>
        /// sheetNames and namedRanges are caches filled on first use. null means they have not been
        /// loaded yet.
        /// </summary>
        private string[] sheetNames;

        private NCD<string, string> namedRanges;

        private bool useColumnFormat;

    }

    /* 
     * This reader exists for legacy use of .XLS (Excel 97-2003) files
     */
    internal class CWJ : CWu, CWY
    {
        /// <summary>
        /// Reads cells forward-only. The setters just record a target, and each getter calls Seek
        /// to advance the reader until it reaches or passes that target. useColumnFormat follows
        /// the same rule on settings.U as in CWS.
        /// </summary>
        public CWJ(OeD reader, CWk settings)
        {
            this.reader = reader;
            this.settings = settings;
            this.useColumnFormat = settings.U == -1;
        }
        /// <summary>
        /// The Use1904 flag is read once after opening and reused for every value conversion.
        /// </summary>
        public void Rv()
        {
            if (this.settings.y)
            {
                this.reader.F((System.IO.Stream)settings.e);
            }
            else
            {
                this.reader.w(settings.o);
            }

            this.use1904 = this.b();
        }

        /// <summary>
        /// Only calls L() on the reader. Unlike CWS, this method does not close the caller's
        /// stream.
        /// </summary>
        public void Rz()
        {
            this.reader.L();
        }

        public void Ry(bool overwrite)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.save");
        }
        public void RH(string sheetName)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.create");
        }

        public void Rv(string sheetName)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.delete");
        }

        /// <summary>
        /// Sheet-name and named-range listings return null from this reader, so callers must handle
        /// null here.
        /// </summary>
        public string[] sJ()
        {
            string[] names = null;
            return names;
        }

        public NCD<string, string> sc()
        {
            NCD<string, string> ranges = null;
            return ranges;
        }

        public string Rz(string name)
        {
            string range = this.reader.r("NamedRange=" + name);
            return range;
        }

        public string sO()
        {
            string dimension = this.reader.r("Dimension");
            return dimension;
        }

        /// <summary>
        /// Reselecting the current sheet does not reload it, so the reader stays at its current
        /// record. Either way the cursor is reset to (0,0). endOfData is set when r() finds no
        /// first record.
        /// </summary>
        public void sJ(string sheetName)
        {
            if (!WY.MM(this.currentSheet, sheetName))
            {
                this.reader.b(sheetName); // Selects the current sheet; and sets it to .first()
                this.endOfData = !this.reader.r();
                this.currentSheet = sheetName;
            }

            this.row = 0;
            this.column = 0;
        }

        public int sn()
        {
            int result = this.column;
            return result;
        }

        public int sf()
        {
            int result = this.row;
            return result;
        }

        /// <summary>
        /// The null and empty rules run only while data remains. A cell that Seek has already
        /// passed is read as null, which settings.t can turn into "". Once EndOfData has been
        /// reached, this call and all later calls return null without applying the null rule.
        /// </summary>
        public string sc(string type)
        {
            if (!this.endOfData)
            {
                string value = null;

                int position = Seek(this.row, this.column);
                if (position == EndOfData)
                {
                    this.endOfData = true;
                }
                else if (position == CellFound)
                {
                    value = this.reader.o();
                }

                /* Handle Empty Files and Null Empty, 
                 * empty, and null values accordingly. 
                 */
                if (value == null)
                {
                    if (this.settings.t)
                    {
                        value = "";
                    }
                }
                else if (value.Equals(""))
                {
                    if (this.settings.b)
                    {
                        value = null;
                    }
                }
                else
                {
                    // Converts with the caller-supplied type, whereas sM forces "string".
                    value = CWe.i(value, type, this.use1904, System.Globalization.CultureInfo.InvariantCulture);
                }

                return value;
            }

            return null;
        }

        public string sM()
        {
            if (!this.endOfData)
            {
                string value = null;

                int position = Seek(this.row, this.column);
                if (position == EndOfData)
                {
                    this.endOfData = true;
                }
                else if (position == CellFound)
                {
                    value = this.reader.V();
                }

                /* Handle Empty Files and Null Empty, 
                 * empty, and null values accordingly. 
                 */
                if (value == null)
                {
                    if (this.settings.t)
                    {
                        value = "";
                    }
                }
                else if (value.Equals(""))
                {
                    if (this.settings.b)
                    {
                        value = null;
                    }
                }
                else
                {
                    value = CWe.i(value, "string", this.use1904, System.Globalization.CultureInfo.InvariantCulture);
                }

                return value;
            }

            return null;
        }

        /// <summary>
        /// For a found cell, the format comes from the column of the current record T() under
        /// column-format detection, or from the cell's own S(), and CWe.G maps it to a type. A
        /// missing cell or end of data reports "string".
        /// </summary>
        public string sg()
        {
            if (!this.endOfData)
            {
                int position = Seek(this.row, this.column);
                if (position == EndOfData)
                {
                    this.endOfData = true;
                }
                else if (position == CellFound)
                {
                    string format = useColumnFormat ? this.reader.j(this.reader.T()) : this.reader.S();
                    string type = CWe.G(format);
                    return type;
                }
            }
            return "string";
        }

        /// <summary>
        /// The setters only record the target position. The reader moves later, when a getter calls
        /// Seek.
        /// </summary>
        public void sO(int value)
        {
            if (value != this.row)
            {
                this.row = value;
            }
        }

        public void sn(int value)
        {
            if (value != this.column)
            {
                this.column = value;
            }
        }

        public void sf(string value)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellValue");
        }

        public void sM(string type)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellType");
        }

        public void sg(string formula)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.setCellFormula");
        }

        public void sA()
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.recalculate");
        }

        public void MR(int start, int count)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.insertRows");
        }

        public void Ms(int start, int count)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.insertColumns");
        }

        public void Mx(int start, int count)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.deleteRows");
        }

        public void Mp(int start, int count)
        {
            throw new Ol("ExcelException", "The \"{0}\" method is not supported.", "ExcelDocReader.deleteColumns");
        }

        public bool b()
        {
            bool result = WY.F(this.reader.r("Use1904"), false);
            return result;
        }

        /// <summary>
        /// Reader errors are logged at level 1 only when a log file is configured.
        /// </summary>
        public void Ml(int code, string message)
        {
            if (!WY.Ac(this.settings.G))
            {
                Ob.S(this.settings.G).v(1, "Error: {0}", new string[] { message });
            }
        }

        /// <summary>
        /// Assumes the reader yields records in ascending row order and then ascending column
        /// order. For example, with the reader on (2,5) and a target of (2,3), it returns
        /// CellPassed without moving. For a target of (3,1), it calls r() until the row reaches 3
        /// or more: a record at (3,1) gives CellFound, a first record at (3,4) gives CellPassed,
        /// and running out of records gives EndOfData.
        /// </summary>
        private int Seek(int row, int column)
        {
            int currentRow, currentColumn;

            do
            {
                currentRow = this.reader.P();
                currentColumn = this.reader.T();

                if (currentRow > row || (currentRow == row && currentColumn > column))
                {
                    return CellPassed;
                }

                if (currentRow == row && currentColumn == column)
                {
                    return CellFound;
                }
            } while (this.reader.r());

            return EndOfData;
        }

        private OeD reader;

        /// <summary>
        /// These are the three Seek outcomes. Callers compare against them by value.
        /// </summary>
        private static int CellFound = 1;

        private static int EndOfData = 2;

        private static int CellPassed = 3;

        private CWk settings;

        private bool useColumnFormat;

        private string currentSheet;

        private bool use1904;

        /// <summary>
        /// The row and column start at -1 until sJ resets them to 0.
        /// </summary>
        private int row = -1;

        private int column = -1;

        private bool endOfData = false;

    }

}
