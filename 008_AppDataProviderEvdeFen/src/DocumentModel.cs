using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace App.DataProvider.EvdeFen {
    /// <summary>Opens workbooks in document mode (all of a sheet's cells at hand) for the mapped-query operation.</summary>
    internal static class uwX {
        /// <summary>The workbook the settings name (a path, or a stream in dataSource).</summary>
        public static uwL y(ExcelSettings settings, bool write, bool create) {
            // write and create are not used. The workbook comes back unopened, and d() must run
            // before any sheet is read.
            return new uwL(settings);
        }

        public static bool T(string text) { return string.IsNullOrEmpty(text); }
    }

    /// <summary>A workbook in document mode: d() opens it, X() closes it, u(name) resolves a defined name.</summary>
    internal class uwL : IDatabaseSession {
        internal ExcelSettings settings;
        internal ConnectionCore core;
        internal WorkbookPartReader workbook;
        internal RelationshipsReader relationships;
        internal SharedStringsReader strings;
        internal StylesReader styles;

        public uwL(ExcelSettings settings) { this.settings = settings; }

        public void d() {
            core = new ConnectionCore(this, this);
            if (settings.dataSource is Stream) {
                core.C(new StreamSource((Stream)settings.dataSource));
            } else {
                core.GY(settings.fileName);
            }
            core.GY();
            workbook = Read(new WorkbookPartReader(new PackagePartReader(core.Session), core));
            relationships = Read(new RelationshipsReader(new PackagePartReader(core.Session), core));
            // styles must be read here because every sheet's Load passes document.styles to the
            // cell reader.
            styles = Read(new StylesReader(new PackagePartReader(core.Session), core));
            // The shared strings part is optional. Without it strings stays null, and that null is
            // what the cell readers receive.
            if (core.Package.GetEntry("xl/sharedStrings.xml") != null) {
                strings = Read(new SharedStringsReader(new PackagePartReader(core.Session), core));
            }
        }

        private static T Read<T>(T part) where T : XmlPartHandler {
            TableQuery.ReadAll(part);
            return part;
        }

        /// <summary>
        /// Only the first of repeated calls disposes core; later calls do nothing.
        /// </summary>
        public void X() {
            if (core != null) {
                core.Dispose();
                core = null;
            }
        }

        /// <summary>The reference of a defined name, or null.</summary>
        public string u(string name) { return workbook.ResolveDefinedName(name); }

        /// <summary>
        /// These writers are empty because document mode only reads.
        /// </summary>
        public void WriteHeaderRow(int row, string[] values) { }
        public void WriteImage(byte[] data, string name, long offset, int index) { }
        public void WriteFlagRow(string[] values, bool[] flags) { }
        public void WriteMergedRange(string range, int row, int column, string value, bool[] flags) { }
        public void WriteHiddenFlags(int index, bool[] flags) { }
        public void SetZoom(int zoom) { }
    }

    /// <summary>One cell of a sheet in document mode.</summary>
    internal class DocumentCell {
        public string Text;
        public string Type;
        public string RichText;
    }

    /// <summary>A sheet column as the mapped query names it: Q its name, P its type.</summary>
    internal class SheetColumn {
        public string Q;
        public string P;
    }

    /// <summary>A sheet in document mode: its cells, the used range, and a selected range (B) read through a cursor (J).</summary>
    internal class uwM {
        private uwL document;
        private string sheet;
        private Dictionary<long, DocumentCell> cells;
        private uCB used = new uCB();
        private uCB selection;

        public uwM(uwL document, string sheet) {
            this.document = document;
            this.sheet = sheet;
        }

        /// <summary>Reads the sheet's cells (rows and columns 1-based).</summary>
        private void Load() {
            // Cells are read once. Later calls reuse them, so the header shift below is applied
            // only once.
            if (cells != null) {
                return;
            }
            cells = new Dictionary<long, DocumentCell>();
            WorksheetReader reader = new WorksheetReader(new PackagePartReader(document.core.Session), document.core, sheet, document.workbook, document.relationships);
            while (reader.MoveNextCell()) {
                DocumentCell cell = new DocumentCell();
                cell.Type = reader.GetCellType(document.styles);
                cell.Text = reader.GetCellText(document.strings);
                cell.RichText = reader.GetCellRichText(document.strings);
                // The reader gives 0-based indices, and here reader.Close() yields the column
                // index. Adding 1 makes both 1-based.
                int row = reader.GetRowIndex() + 1;
                int column = reader.Close() + 1;
                cells[Key(row, column)] = cell;
                used.day = used.day < 0 ? row : Math.Min(used.day, row);
                used.F = Math.Max(used.F, row);
                used.x = used.x < 0 ? column : Math.Min(used.x, column);
                used.S = Math.Max(used.S, column);
            }
            // A header row names the columns, so the data starts below it.
            if (document.settings.HasHeader && used.day > 0) {
                used.day++;
            }
        }

        internal bool Is1904 { get { return document.workbook.Is1904(); } }

        /// <summary>
        /// The row goes in the high bits and the column in the low 16, so keys stay distinct only
        /// while the column is below 65536. For example, row 3, column 2 gives 196610.
        /// </summary>
        private static long Key(int row, int column) { return ((long)row << 16) | (uint)column; }

        internal DocumentCell Cell(int row, int column) {
            DocumentCell cell;
            return cells.TryGetValue(Key(row, column), out cell) ? cell : null;
        }

        /// <summary>Selects a range such as "B2:C4" (or one cell, "B2").</summary>
        public void B(string range) {
            // A single cell has one part, so start and end are the same cell. "B2" selects B2:B2.
            string[] parts = range.Split(':');
            int[] start = CellAddressing.ParseCellAddress(parts[0]);
            int[] end = CellAddressing.ParseCellAddress(parts[parts.Length - 1]);
            selection = new uCB();
            selection.day = start[0];
            selection.x = start[1];
            selection.F = end[0];
            selection.S = end[1];
        }

        /// <summary>Clears the selection, so the cursor covers the used range.</summary>
        public void e() { selection = null; }

        /// <summary>A cursor over the selection, or over the used range.</summary>
        public uCr J() {
            Load();
            uCB range = selection;
            if (range == null) {
                // The cursor gets a copy, so the cursor's range and used stay separate objects.
                range = new uCB();
                range.day = used.day;
                range.x = used.x;
                range.F = used.F;
                range.S = used.S;
            }
            return new uCr(this, range);
        }

        /// <summary>The used range's columns: the header text (or the column letter) and "string".</summary>
        public SheetColumn[] L() {
            Load();
            List<SheetColumn> columns = new List<SheetColumn>();
            // When used.x is not positive, the loop runs no times and no columns are returned.
            for (int column = used.x; column > 0 && column <= used.S; column++) {
                // Load moved used.day one row below the header, so the header row is used.day - 1.
                DocumentCell header = document.settings.HasHeader ? Cell(used.day - 1, column) : null;
                SheetColumn sheetColumn = new SheetColumn();
                sheetColumn.Q = header != null && !string.IsNullOrEmpty(header.Text) ? header.Text : CellAddressing.NumberToColumnLetter(column);
                sheetColumn.P = "string";
                columns.Add(sheetColumn);
            }
            return columns.ToArray();
        }
    }

    /// <summary>
    /// A cursor over a range of cells, row by row: I the range, cq/cf the current row and column, cM the next cell,
    /// cc/cY move to a row or column, cV the value, cZ the rich text (RTF).
    /// </summary>
    internal class uCr {
        public uCB I;
        private uwM sheet;
        private int row;
        private int column;

        public uCr(uwM sheet, uCB range) {
            this.sheet = sheet;
            I = range;
            // cM moves before it reports, so the caller reads the starting cell before the first
            // cM call.
            row = range.day;
            column = range.x;
        }

        public int cq() { return row; }

        public int cf() { return column; }

        public void cc(int value) {
            row = value;
            column = I.x;
        }

        public void cY(int value) { column = value; }

        /// <summary>Moves to the next cell of the range; false past its end.</summary>
        public bool cM() {
            if (I.B() || row > I.F) {
                return false;
            }
            column++;
            // This wraps to the next row. In B2:C3, cM moves from row 2, column 3 to row 3, column
            // 2.
            if (column > I.S) {
                column = I.x;
                row++;
            }
            return row <= I.F;
        }

        /// <summary>The value as text; a date cell in the ISO form, a boolean as true/false.</summary>
        public string cV(string type) {
            DocumentCell cell = sheet.Cell(row, column);
            // A missing cell, or one with no text, reads as "" and never as null.
            if (cell == null || cell.Text == null) {
                return "";
            }
            double number;
            // Dates are stored as serial numbers. Parsing with the invariant culture keeps '.' as
            // the decimal point whatever the machine's locale.
            if ("date".Equals(cell.Type) && double.TryParse(cell.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
                return DateSerial.FromSerial(number, sheet.Is1904).ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);
            }
            if ("b".Equals(cell.Type)) {
                // Only "1" reads as true; any other text reads as false.
                return "1".Equals(cell.Text) ? "true" : "false";
            }
            return cell.Text;
        }

        /// <summary>The rich text of the cell (RTF of a shared string's runs; the text of any other cell).</summary>
        public string cZ() {
            DocumentCell cell = sheet.Cell(row, column);
            return cell == null ? "" : cell.RichText ?? "";
        }
    }
}
