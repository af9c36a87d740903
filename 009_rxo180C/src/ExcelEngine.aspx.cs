/*
 * Turns NRa input attributes into workbook operations. CWO builds a CWk settings object covering
 * file or stream, header locations, type detection, empty and null modes, calculation flags and
 * culture. CWO also resolves "sheet#range" or named-range targets to a sheet, maps column names to
 * indexes, and writes a row through a CWD writer. CWW, CWb and CWI each return an rsb:info
 * description from J() and do their work in k(input): the close operation, creating a sheet with
 * an optional header row, or deleting rows. The create and delete operations open a workbook
 * through CbR, edit it through the sheet's writer, save, and in a finally block call S() unless
 * CbR.j recognizes the handle.
 */
using System;
using System.IO;
using Microsoft.VisualBasic;
using System.Data.Common;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Windows.Forms;

namespace rxo180C
{
    /// <summary>
    /// Shared helpers for the Excel operations.
    /// </summary>
    /// 
    internal class CWO
    {
        /// <summary>
        /// These extensions count as Open XML only when the version is AUTO. The check lowercases
        /// the extension, so ".XLSX" also matches.
        /// </summary>
        private static string[] OpenXmlExtensions = new string[] { ".xlsx", ".xlsm" };
        protected static CID A = new CID();
        /// <summary>
        /// Determines whether the file type is excel2007+
        /// </summary>
        protected static bool o(NRa input)
        {
            // Returns true without further checks when a handle is present that CbR.j accepts, or
            // when the file input is a stream. Otherwise a version of "2007" means Open XML and
            // AUTO decides by extension: "Book.XLSM" gives true and "Book.xls" gives false. Any
            // other version gives false. A missing extension throws before the version is
            // compared.
            string handle = input.eg("handle");
            string version, extension;
            bool isOpenXml;
            if (WY.Ac(handle) || !CbR.j(handle))
            {
                if (G(input))
                {
                    return true;
                }
                //Get the version info
                version = input.eg("version");
                extension = WY.AA(input.eg("file"));
                if (WY.Ac(extension))
                    throw CWV.E("ExcelException", "You must specify an Excel file: Set the ExcelFile property to an .xlsx file.");
                isOpenXml = version.CompareTo("2007") == 0;
                if (!isOpenXml && version.CompareTo("AUTO") == 0)
                {
                    isOpenXml = extension != null && Array.IndexOf(OpenXmlExtensions, extension.ToLower()) > -1; // Support only .XLSX or .XLSM
                }
                return isOpenXml;
            }
            return true;
        }
        protected static bool G(NRa input)
        {
            // True only when the raw file attribute is a Stream object rather than a path string.
            object file = input.ex("file");
            return file is System.IO.Stream;
        }
        /// <summary>
        /// Renames duplicates case-insensitively by appending the first free number, and changes
        /// the array in place. For example, ["Name","name","NAME1"] keeps "Name". The key "name" is
        /// then taken, so "name" becomes "name1". The key "name1" is then taken, so "NAME1" becomes
        /// "NAME11".
        /// </summary>
        protected static string[] r(string[] columnNames)
        {
            //Make sure that no two columns have the same name (this can happen with formatting and non-english names)
            CbN<string, string> seen;
            int index = 0;
            string name;
            string key;
            int suffix;
            string[] result;
            seen = new CbN<string, string>();
            while (index < columnNames.Length)
            {
                name = columnNames[index];
                key = name.ToLower();
                suffix = 0;
                while (seen.T(key))
                {
                    key = name.ToLower() + (suffix = suffix + 1);
                }
                if (suffix > 0)
                    name = name + suffix;
                columnNames[index] = name;
                seen.C(name.ToLower(), "");
                index++;
            }
            result = columnNames;
            return result;
        }
        /// <summary>
        /// Every call builds a new CWk, so changes such as CWb forcing bvx on affect only that
        /// instance. Header location is read first, then type detection, then the source.
        /// </summary>
        protected static CWk K(NRa input)
        {
            CWk settings = new CWk();

            //Header location
            ReadHeaderLocation(input, settings);

            //Type detection
            ReadTypeDetection(input, settings);

            //File or Stream?
            object file = input.ex("file");
            if (file is System.IO.Stream)
            {
                settings.y = true;
                settings.o = null; //name is not used for stream
                settings.e = file;
            }
            else
            {
                settings.y = false;
                settings.o = input.eg("file");
                settings.e = null; //stream is not used if reading from file
            }

            //Create a connection
            settings.r = input.eg("handle");
            // CloseFile defaults to true in these settings when it is absent or unparsable.
            settings.p = WY.F(input.eg("CloseFile"), true);

            //Log file
            settings.G = input.eg("logfile");

            //Overwrite
            settings.V = WY.F(input.eg("overwrite"), false);

            //Empty and null value modes
            settings.b = false;
            settings.t = false;
            string emptyValueMode;
            emptyValueMode = input.eg("emptyvaluemode");
            // Only the words readasnull and readasempty, in any letter case, switch these modes
            // on. Any other value leaves both off. The readers use b to turn empty strings into
            // null and t to turn null into "".
            if (!WY.Ac(emptyValueMode))
            {
                if (emptyValueMode.ToLower().Equals("readasnull"))
                {
                    settings.b = true;
                }
            }
            string nullValueMode;
            nullValueMode = input.eg("nullvaluemode");
            if (!WY.Ac(nullValueMode))
            {
                if (nullValueMode.ToLower().Equals("readasempty"))
                {
                    settings.t = true;
                }
            }

            //Calculation properties
            settings.J = WY.F(input.eg("ignorecalcerror"), false);
            // hascrosssheetreferences becomes settings.bvx, which CWS sends to its engine as
            // LoadAllSheet=true.
            settings.bvx = false;
            if (WY.F(input.eg("hascrosssheetreferences"), false))
            {
                settings.bvx = true;
            }

            settings.bvy = false;
            if (WY.F(input.eg("IgnoreDimensionLimit"), false))
            {
                settings.bvy = true;
            }

            // Passes the literal "Current", which ParseCulture maps to the thread's current
            // culture when Nkk.X matches it. The invariant culture is only the fallback for an
            // empty name.
            settings.C = ParseCulture("Current", System.Globalization.CultureInfo.InvariantCulture);

            return settings;
        }
        /// <summary>
        /// Parses text such as "left,Data=top". Entries are split on ',' and each entry on '='. A
        /// bare value is stored under default_property_key_name and a pair under the WY.Ak form of
        /// its key, so this example gives {default: left, Data: top}. Entries with more than two
        /// parts are ignored. Empty input or a null split returns an empty map.
        /// </summary>
        protected static NCD<string, string> m(string headerLocation)
        {
            NCD<string, string> locations = new NCD<string, string>();
            string[] entries;
            int index;
            string[] pair;

            if (WY.Ac(headerLocation))
            {
                return locations;
            }

            entries = WY.i(headerLocation, true, ',', true, true);
            if (entries == null)
            {
                return locations;
            }

            for (index = 0; index < entries.Length; index++)
            {
                pair = WY.i(entries[index], true, '=', true, true);
                if (pair == null)
                {
                    continue;
                }

                if (pair.Length == 1)
                {
                    locations.o("default_property_key_name", pair[0]);
                }
                else if (pair.Length == 2)
                {
                    locations.o(WY.Ak(pair[0]), pair[1]);
                }
            }

            return locations;
        }
        /// <summary>
        /// Opens a workbook with CbR.P, resolves the sheet and any range through h, and returns the
        /// sheet's m() header list. The finally block calls S() even when the lookup throws.
        /// </summary>
        protected static NVH<CWt> K(NRa input, string sheetName)
        {
            Cbu workbook = null;
            try
            {
                bool verticalHeaders = Y(input);
                CWk settings = K(input);
                workbook = CbR.P(settings, verticalHeaders);
                workbook.b();
                CbI sheet = h(workbook, sheetName);
                return sheet.m();
            }
            finally
            {
                if (workbook != null)
                    workbook.S();
            }
        }
        /// <summary>
        /// Lines up ';'-separated name and value lists with the column order. For example, columns
        /// [A,B,C], names "C;A" and values "3;1" give [1,null,3]. Names that match no column are
        /// skipped, and an empty names string gives an array of nulls. The first matching column
        /// wins.
        /// </summary>
        protected static string[] m(string[] columns, string names, string values)
        {
            string[] result;
            string[] nameList, valueList;
            int index;
            string name;
            int column;

            result = new string[columns.Length];
            if (!WY.Ac(names))
            {
                nameList = WY.ML(names, ";");
                valueList = WY.ML(values, ";");

                if (nameList == null)
                {
                    return result;
                }

                for (index = 0; index < nameList.Length; index++)
                {
                    name = nameList[index];
                    for (column = 0; column < columns.Length; column++)
                    {
                        if (WY.MM(name, columns[column]))
                        {
                            result[column] = valueList[index];
                            break;
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// Returns the column indexes of each column names. If no column
        /// names are provided, produces an empty array.
        /// </summary>
        protected static int[] Y(CbI sheet, string[] columnNames)
        {
            NVH<CWt> headers;
            int[] indexes;
            bool found = false;
            int index = 0;
            int headerIndex;
            CWt header;

            if (columnNames == null)
            {
                return new int[0];
            }

            /* Get the first row of the worksheet to grab header labels */
            headers = sheet.m();
            indexes = new int[columnNames.Length];

            // Each requested name is compared with every header, and the loop does not stop on a
            // match, so the index of the last matching header wins. A name with no header falls
            // back to sheet.X(name).
            while (index < columnNames.Length)
            {
                found = false;
                headerIndex = 0;
                while (headerIndex < headers.r())
                {
                    header = headers.F(headerIndex);

                    if (WY.MM(header.a, columnNames[index]))
                    {
                        indexes[index] = header.e;
                        found = true;
                    }
                    headerIndex++;
                }
                if (!found)
                {
                    indexes[index] = sheet.X(columnNames[index]);
                }
                index++;
            }

            return indexes;
        }
        /// <summary>
        /// Generates a random hexadecimal name
        /// </summary>
        protected static string i()
        {
            // Formats the 32-bit hash of a new GUID as lowercase hex, giving at most 8 digits with
            // no padding. Two calls can still produce the same name.
            string name = System.Guid.NewGuid().GetHashCode().ToString("x");
            return name;
        }
        /// <summary>
        /// Collects each occurrence of a possibly repeated attribute in order, from index 0 to
        /// eI(name)-1. An attribute that never occurs gives an empty array.
        /// </summary>
        protected static string[] o(NRa input, string name)
        {
            NYt attributes = input.eR();
            int count = attributes.eI(name);
            string[] values = new string[count];
            int index = 0;
            while (index < count)
            {
                values[index] = attributes.fv(name, index);
                index++;
            }
            string[] result = values;
            return result;
        }
        /// <summary>
        /// Splits a target into a sheet and a range. "Sheet1#A1:C10" gives ["Sheet1","A1:C10"]
        /// without consulting the workbook. Otherwise the name is looked up as a named range: "'My
        /// Sheet'!$A$1:$B$2" gives ["My Sheet","A1:B2"], with the quotes stripped and '$' removed.
        /// An empty lookup, or a '!' at position 0 or missing, leaves the name as the sheet with an
        /// empty range.
        /// </summary>
        protected static string[] C(Cbu workbook, string name)
        {
            string sheetName = name, range = "";
            int position = -1;
            string reference;
            string[] result;
            if ((position = name.IndexOf('#')) > -1)
            {
                /* We need to break the sheet name and range and handle them separately */
                sheetName = Nkk.o(name, 0, position);
                range = Nkk.m(name, position + 1);

            }
            else
            {
                reference = workbook.G(name);
                if (!WY.Ac(reference))
                {
                    position = reference.IndexOf("!");
                    if (position > 0)
                    {
                        sheetName = Nkk.o(reference, 0, position);
                        if (sheetName.StartsWith("'") && sheetName.EndsWith("'"))
                        {
                            sheetName = Nkk.o(sheetName, 1, sheetName.Length - 1);
                        }
                        range = WY.l(Nkk.m(reference, position + 1), "$", "");
                    }
                }
            }
            string[] parts = new string[2];
            parts[0] = sheetName;
            parts[1] = range;
            result = parts;
            return result;
        }
        /// <summary>
        /// The sheet is narrowed with E only when C produced a non-empty range. Otherwise the whole
        /// sheet is returned.
        /// </summary>
        protected static CbI h(Cbu workbook, string name)
        {
            string[] parts = C(workbook, name);
            string sheetName = parts[0];
            CbI sheet = workbook.w(sheetName);
            if (!WY.Ac(parts[1]))
            {
                sheet.E(parts[1]);
            }

            return sheet;
        }
        protected static int P(int index)
        {
            /* RowReader and SheetReader are treating 
             * rows starting with index 1. 
             */
            int result = index + 1;
            return result;
        }
        protected static int i(int index)
        {
            /* EvdeFenExcelWriter uses DeleteRow method with indexes starting from 0 whereas
             * we go from 1. So this converts the 1-based index to 0-based */
            int result = index - 1;
            return result;
        }
        /// <summary>
        /// Columns set to -1 are skipped without writing. A value starting with '=' is written as a
        /// formula with the '=' removed, but only when allowFormulas is true. Any other value gets
        /// types[i] first, or "string" when types is null or too short. For example, columns
        /// [0,-1,2] with values ["a","x","=B1"] write "a" to column 0, skip "x", and set formula
        /// "B1" in column 2.
        /// </summary>
        protected void U(CWD writer, int row, int[] columns, string[] values, string[] types, bool allowFormulas)
        {
            /* Go back to the first column */
            writer.sW(row);
            int index = 0;
            while (index < columns.Length)
            {
                if (columns[index] == -1)
                {
                    index++;
                    continue;/* This column is empty */
                }
                writer.se(columns[index]);
                if (values[index] != null && values[index].StartsWith("=") && allowFormulas)
                {
                    writer.sx(values[index].Substring(1));
                }
                else
                {
                    if (types != null && types.Length > index)
                    {
                        writer.ss(types[index]);
                    }
                    else
                    {
                        /* Default the type to string */
                        writer.ss("string");
                    }
                    writer.sR(values[index]);
                }
                index++;
            }
        }
        /// <summary>
        /// Reports vertical headers unless some attribute name starts with "map:" or some
        /// header-location entry is "left" or "nonevertical". For example, "top,Sheet2=left" gives
        /// false.
        /// </summary>
        protected static bool Y(NRa input)
        {
            NYt attributes = input.eR();
            string[] names = attributes.eB("*");
            int index = 0;
            while (index < names.Length)
            {
                if (names[index].StartsWith("map:"))
                {
                    return false;
                }

                index++;
            }

            NCD<string, string> headerLocations;
            NkG iterator;
            string key;

            headerLocations = m(input.eg("headerlocation"));
            iterator = headerLocations.i();
            while (iterator.WW())
            {
                key = (string)iterator.We();

                if (WY.MM("left", headerLocations.w(key)) || WY.MM("nonevertical", headerLocations.w(key)))
                {
                    return false;
                }
            }

            /*
             * None of the headers are horizontal (Aka. they are vertical)
             */
            return true;
        }
        /// <summary>
        /// Defaults to vertical with no header row. The word "top" means vertical with a header,
        /// "none" means vertical without, "left" means horizontal with a header, and "nonevertical"
        /// means horizontal without. Any other word falls through as vertical with no header. The
        /// default key sets d and w, and any other key fills the per-sheet maps m and x.
        /// </summary>
        private static void ReadHeaderLocation(NRa input, CWk settings)
        {
            NCD<string, string> locations = m(input.eg("headerlocation"));
            NkG iterator = locations.i();

            settings.d = "vertical";
            settings.w = false;
            settings.m = new NCD<string, bool>();
            settings.x = new NCD<string, string>();
            while (iterator.WW())
            {
                string key = WY.Ak((string)iterator.We());

                string location = locations.w(key).ToLower();
                bool hasHeader = false;
                string direction = "vertical";
                if (location.CompareTo("top") == 0)
                {
                    direction = "vertical";
                    hasHeader = true;
                }
                else if (location.CompareTo("none") == 0)
                {
                    direction = "vertical";
                    hasHeader = false;
                }
                else if (location.CompareTo("left") == 0)
                {
                    direction = "horizontal";
                    hasHeader = true;
                }
                else if (location.CompareTo("nonevertical") == 0)
                {
                    direction = "horizontal";
                    hasHeader = false;
                }
                if (WY.MM("default_property_key_name", key))
                {
                    settings.d = direction;
                    settings.w = hasHeader;
                }
                else
                {
                    settings.m.o(key, hasHeader);
                    settings.x.o(key, direction);
                }
            }
        }
        /// <summary>
        /// "none" gives 0. "rowscan" gives rowScandepth as parsed by WY.u, or -1 when it is missing
        /// or unparsable. "columnformat", a missing scheme or an unknown scheme gives -1, which the
        /// readers treat as column-format detection. For example, rowscan with rowScandepth=50
        /// gives 50.
        /// </summary>
        private static void ReadTypeDetection(NRa input, CWk settings)
        {
            string scheme;

            settings.U = -1;

            scheme = input.eg("typedetectionscheme");


            if (!WY.Ac(scheme))
            {
                if (WY.MM(scheme, "none"))
                {
                    settings.U = 0;
                }
                else if (WY.MM(scheme, "rowscan"))
                {
                    settings.U = WY.u(input.eg("rowScandepth"), -1);
                }
                else if (WY.MM(scheme, "columnformat"))
                {
                    settings.U = -1;
                }
            }
        }
        /// <summary>
        /// A name matching "Current" through Nkk.X gives the thread's current culture. "invariant"
        /// in any letter case gives the invariant culture. Any other name goes to
        /// CultureInfo.GetCultureInfo, which throws CultureNotFoundException for unknown names. An
        /// empty name returns the fallback.
        /// </summary>
        private static System.Globalization.CultureInfo ParseCulture(string name, System.Globalization.CultureInfo fallback)
        {
            if (!WY.Ac(name))
            {
                if (Nkk.X(name, "Current"))
                {
                    return System.Globalization.CultureInfo.CurrentCulture;
                }

                if (name.ToLowerInvariant().Equals("invariant"))
                {
                    return System.Globalization.CultureInfo.InvariantCulture;
                }

                return System.Globalization.CultureInfo.GetCultureInfo(name);
            }

            return fallback;
        }
    }

    internal class CWW : CWO, NO
    {
        /// <summary>
        /// Builds the operation's descriptor markup, listing the handle input and the success
        /// output.
        /// </summary>
        public string J()
        {
            var s = "";

            s = s + "<rsb:info desc='Close an Excel connection.'>";

            s = s + "<input name=handle    desc='The handle for the Excel file.'/>";
            s = s + "<output name=success  desc='True if the connection is closed successfully.'/>";

            s = s + "</rsb:info>";

            return s;
        }

        /// <summary>
        /// Settings built from input are passed to CbR.N before the connection step. Only
        /// exceptions from reading the connection's _userconnection property and passing it to A.T
        /// are rewrapped as Ol with WY.Wi's text. On success the operation sets success=true and
        /// calls eU.
        /// </summary>
        public void k(NRa input)
        {
            CWk settings = K(input);
            CbR.N(settings);
            try
            {
                if (input.ex("connection") != null)
                {
                    EvdeFen.Sql.IDataConnection connection = (EvdeFen.Sql.IDataConnection)input.ex("connection");
                    A.T(connection.GetConnectionProperty("_userconnection"));
                }
            }
            catch (Exception ex)
            {
                throw new Ol("Close", WY.Wi(ex));
            }

            input.fO("success", "true");
            input.eU();
        }
    }

    /// <summary>
    /// Summary description for Create.
    /// </summary>
    /// 

    internal class CWb : CWO, NO
    {
        public string J()
        {
            var s = "";

            s = s + "<rsb:info desc='Create a new Excel worksheet.'>";

            s = s + "<input name=file desc='The path to the Excel workbook.'/>";
            s = s + "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />";
            s = s + "<input name=overwrite   desc='Indicates whether to overwrite the file if it already exists.' value='true,false' default='false'/>";
            s = s + "<input name=sheet       desc='The name of the Excel worksheet to create inside the workbook.' default='sheet1' required='true'/>";
            s = s + "<input name=columnnames desc='Comma-separated list of the column names of the new spreadsheet. Column names cannot contain white space.'/>";
            s = s + "<output name=file       desc='The name of the Excel workbook updated.' />";
            s = s + "<output name=sheet      desc='The name of the Excel worksheet to be created inside the workbook. May be different from the sheet specified if the name conflicts with one already existing.' />";

            s = s + "</rsb:info>";

            return s;
        }

        /// <summary>
        /// Rejects versions that are not Open XML, then builds settings with bvx forced on so the
        /// engine loads all sheets. The workbook is opened with CbR.u, the sheet is selected or
        /// added by q, and any column names are written into row 0. The workbook is saved with
        /// P(false), and S() is called in finally unless CbR.j recognizes the handle.
        /// </summary>
        public void k(NRa input)
        {
            string file;
            bool overwrite;
            CWk settings;
            Cbu workbook;
            CbI sheet;
            CWD writer;
            string columnNames;
            string[] names;
            int index;

            //Check version
            if (!o(input))
            {
                throw CWV.E("CreateException", "This Excel file version is not supported.");
            }

            //Get the filename
            file = input.eg("file");

            //Overwrite
            overwrite = WY.F(input.eg("overwrite"), false);

            //Create a connection
            settings = K(input);
            settings.bvx = true;

            workbook = null;
            try
            {

                //Create the file as required
                workbook = CbR.u(settings, false);

                // The else binds to the inner if. An existing file throws unless overwrite is set,
                // while a file that does not exist skips both branches.
                if (WY.Ai(file))
                    if (overwrite)
                        workbook.b();
                    else
                        throw CWV.E("CreateException", "File exists and overwrite was set to false.");

                //Select a sheet to edit
                sheet = workbook.q(input.eg("sheet"));
                writer = sheet.C();

                //Edit
                columnNames = input.eg("columnnames");
                names = new string[0];
                if (!WY.Ac(columnNames))
                    names = WY.ML(columnNames, ",");
                index = 0;
                // Writes the header row. For example, "Id,Name" puts "Id" at (0,0) and "Name" at
                // (0,1). An empty columnnames value writes nothing.
                while (index < names.Length)
                {
                    writer.se(index);
                    writer.sW(0);
                    writer.sR(names[index]);
                    index++;
                }

                workbook.P(false);
            }
            finally
            {
                if (workbook != null && !CbR.j(settings.r))
                    workbook.S();
            }
        }
    }

    /// <summary>
    /// Summary description for DeleteRow.
    /// </summary>
    /// 

    internal class CWI : CWO, NO
    {
        public string J()
        {
            var s = "";

            s = s + "<rsb:info desc='Delete the row by RowId in an Excel worksheet.'>";

            s = s + "<input name=version desc='The version of Excel you are using.' default='AUTO' values='AUTO,95,97-2003,2007' />";
            s = s + "<input name=file desc='The path to the Excel workbook.'/>";
            s = s + "<input name=sheet desc='The name of the Excel worksheet.' required='true' />";
            s = s + "<input name=handle          desc='The handle for the Excel file.' />";
            s = s + "<input name=headerlocation  desc='Location of the column headers.' default='NONE'/>";
            s = s + "<input name=RowId           desc='The start row index to be deleted from the document. Starts from 1.' required='true'/>";
            s = s + "<input name=count           desc='The count of rows to be deleted from the document.' required='true'/>";
            s = s + "<input name=recalculate     desc='If true, the cell formulas that depend on the changed cells will be recalculated. If not, they will be calculated on the first opening in Excel.' default='true'/>";
            s = s + "<input name=Ignorecalcerror desc='If IgnoreCalcError is set to True any errors that occur due to formula calculation will be ignored. If this happens the formula result may be unreliable but other data will be accurate.' default='false' />";
            s = s + "<input name=logfile         desc='The log file used to log any errors that occurred during the calculation.' default='' />";
            s = s + "<input name=CloseFile       desc='Indicates whether to close the file now or wait until the connection is closed.' />";
            s = s + "<output name=file           desc='The name of the Excel workbook updated.'/>";
            s = s + "<output name=sheet          desc='The name of the Excel worksheet updated.'/>";

            s = s + "</rsb:info>";

            return s;
        }

        /// <summary>
        /// Checks inputs in this order: the version, then whether the input is a stream (streams
        /// cannot be modified), then the sheet name, and only then RowId and count, all before any
        /// workbook is opened.
        /// </summary>
        public void k(NRa input)
        {
            string sheetName;
            bool deleteRange;
            int rowId, count;
            bool recalculate;
            CWk settings;
            Cbu workbook;
            CbI sheet;
            CWD writer;
            int startRow;
            string file;
            bool closeFile;

            // Check version
            if (!o(input))
            {
                throw CWV.E("DeleteRowException", "This Excel file version is not supported.");
            }

            // Get the sheet name
            sheetName = input.eg("sheet");

            // Does the input stream contain data?
            if (G(input))
            {
                throw CWV.E("DeleteRowException", "The stream data could not be modified");
            }

            if (WY.Ac(sheetName))
            {
                throw CWV.E("DeleteRowException", "You must specify a sheet");
            }

            // Without a RowId the rows of the selected range are deleted
            deleteRange = false;
            // An empty RowId switches to deleting every row of the sheet's selected range, and in
            // that mode count is not validated.
            if (WY.Ac(input.eg("RowId")))
                deleteRange = true;

            rowId = -1;
            count = WY.u(input.eg("count"), -1);
            // Validate RowId and count when deleting by RowId
            if (!deleteRange)
            {
                rowId = WY.u(input.eg("RowId"), -1);
                // Only negative or unparsable RowIds, which WY.u turns into -1, fail this check. A
                // RowId of 0 passes and reaches MQ as -1 after i().
                if (rowId < 0)
                {
                    throw CWV.E("DeleteRowException", "The RowId [{0}] is invalid.", rowId);
                }
                if (count <= 0)
                {
                    throw CWV.E("DeleteRowException", "The row count to delete from the document was not a positive integer.");
                }
            }

            recalculate = WY.F(input.eg("recalculate"), false);

            settings = K(input);
            workbook = null;
            try
            {

                // Create a workbook
                workbook = CbR.u(settings, false);
                workbook.b();

                // Grab the worksheet
                sheet = h(workbook, sheetName);
                writer = sheet.C();

                if (deleteRange)
                {
                    // sheet.D() is called before the range is read. J.W is taken as the first row
                    // and J.U as the last, so rows 4 to 9 give MQ(4, 9-4+1), which is MQ(4, 6).
                    sheet.D();
                    // Amounts to shifting rows up
                    writer.MQ(writer.J.W, writer.J.U - writer.J.W + 1);
                }
                else
                {
                    // RowId is 1-based and MQ starts from 0. For example, RowId 3 with count 2
                    // becomes MQ(2, 2).
                    startRow = i(rowId);
                    writer.MQ(startRow, count);
                }


                if (recalculate)
                    workbook.C();

                file = input.eg("file");

                // Unlike the settings built by K, CloseFile defaults to false here. The value
                // chooses between P(true) and a(true) on the workbook.
                closeFile = WY.F(input.eg("CloseFile"), false);

                if (closeFile)
                    workbook.P(true);
                else
                    workbook.a(true);

                input.fO("file", file);
                input.fO("sheet", sheet.T());

                input.fn("Updated workbook: " + file, count + " rows deleted from " + sheet.T());
            }
            finally
            {
                // Releasing the workbook is skipped when CbR.j recognizes the handle in
                // settings.r, which leaves it open for later calls on that handle.
                if (workbook != null && !CbR.j(settings.r))
                    workbook.S();
            }
        }
    }
}
