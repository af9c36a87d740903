using System;
using System.Globalization;
using System.IO;
using System.Text;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace rxo180C {
  /// <summary>
  /// The workbook engine behind CWS: a cursor over the cells of the selected sheet of an .xlsx
  /// workbook, handed on to NPOI. Rows and columns are 0-based. i/h open, S saves, X/L/G/m/D
  /// select, name, rename, add and delete sheets, Y places the cursor, X()/h()/K() read the cell,
  /// C/V/E write it, E/q/u/C(start, count) insert and delete rows and columns, b runs the text
  /// commands (ListNamedRanges, NamedRange=, RefDimension, numberFormatCategory, Use1904Dates and
  /// the option settings).
  /// </summary>
  internal partial class Oel : IDisposable {
    private IWorkbook book = new XSSFWorkbook();
    private Stream input;
    private ISheet sheet;
    private int row;
    private int column;
    private bool overwrite;
    private int type;
    private bool ignoreCalcErrors;
    private CWR events;

    public void h(Stream stream) { input = stream; }

    /// <summary>Opens the file (or, for "", the stream given to h); a missing file is an error.</summary>
    public void i(string path) {
      if (string.IsNullOrEmpty(path)) {
        if (input != null) {
          // A seekable stream is rewound so a later i("") reads it from the start again; a
          // forward-only stream is read from its current position.
          if (input.CanSeek) input.Position = 0;
          // The workbook is built from an in-memory copy, so NPOI holds neither the caller's
          // stream nor the file after i returns.
          MemoryStream copy = new MemoryStream();
          input.CopyTo(copy);
          copy.Position = 0;
          book = new XSSFWorkbook(copy);
        }
      } else {
        if (!File.Exists(path)) throw new FileNotFoundException("The Excel file does not exist: " + path, path);
        // FileShare.ReadWrite lets the file be read while another process has it open for writing.
        using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
          MemoryStream copy = new MemoryStream();
          file.CopyTo(copy);
          copy.Position = 0;
          book = new XSSFWorkbook(copy);
        }
      }
      // An empty workbook leaves no sheet selected, and the cursor methods then return null.
      sheet = book.NumberOfSheets > 0 ? book.GetSheetAt(0) : null;
    }

    /// <summary>
    /// Recalculates the formulas cell by cell. A cell that fails is told to the event sink and
    /// skipped when calculation errors are ignored, and is an error otherwise. The evaluator treats
    /// every cell as final, so it records no dependencies (its dependency sets fail under Mono).
    /// </summary>
    public void i() {
      IFormulaEvaluator evaluator = XSSFFormulaEvaluator.Create((XSSFWorkbook)book, new NPOI.SS.Formula.TotallyImmutable(), null);
      for (int n = 0; n < book.NumberOfSheets; n++)
        foreach (IRow line in book.GetSheetAt(n))
          foreach (ICell cell in line)
            if (cell.CellType == CellType.Formula) {
              try {
                evaluator.EvaluateFormulaCell(cell);
              } catch (Exception ex) {
                // The sink hears about every failure, including those that then throw.
                if (events != null) events.MU(0, new CellReference(cell).FormatAsString() + ": " + ex.Message);
                if (!ignoreCalcErrors) throw new Ol("ExcelException", "The formula in " + book.GetSheetAt(n).SheetName + "!" + new CellReference(cell).FormatAsString() + " could not be calculated: " + ex.Message);
              }
            }
    }

    public void r(bool value) { overwrite = value; }

    public void S(string path) {
      if (string.IsNullOrEmpty(path)) throw new Ol("ExcelException", "The stream data could not be modified");
      // overwrite is false until r(true), so by default an existing file is refused.
      if (File.Exists(path) && !overwrite) throw CWV.E("ExcelException", "File exists and overwrite was set to false.");
      // Dimensions are refreshed on every sheet just before writing, so edits made since opening
      // are covered.
      for (int n = 0; n < book.NumberOfSheets; n++) Dimension(book.GetSheetAt(n));
      // The workbook is written to memory first, so a failure in Write leaves the file untouched.
      MemoryStream buffer = new MemoryStream();
      book.Write(buffer);
      File.WriteAllBytes(path, buffer.ToArray());
    }

    /// <summary>Writes the used range into the sheet's dimension element, which the streaming reader sizes its rows by.</summary>
    internal static void Dimension(ISheet target) {
      XSSFSheet xssf = target as XSSFSheet;
      if (xssf == null) return;
      // firstRow -1 marks that no row with cells has been seen yet; firstColumn starts at
      // int.MaxValue so the first Min takes the row's value.
      int firstColumn = int.MaxValue, lastColumn = 0, firstRow = -1, lastRow = 0;
      for (int r = target.FirstRowNum; r <= target.LastRowNum; r++) {
        IRow line = target.GetRow(r);
        if (line == null || line.FirstCellNum < 0) continue;
        if (firstRow < 0) firstRow = r;
        lastRow = r;
        firstColumn = Math.Min(firstColumn, line.FirstCellNum);
        // LastCellNum is one past the last cell. Cells in columns 1–3 give FirstCellNum 1 and
        // LastCellNum 4, so the last column is 3.
        lastColumn = Math.Max(lastColumn, line.LastCellNum - 1);
      }
      // A sheet without cells gets "A1". Rows in the reference are 1-based, so rows 2–5 appear as
      // 3 and 6.
      string reference = firstRow < 0 ? "A1" : CWe.b(firstColumn) + (firstRow + 1) + ":" + CWe.b(lastColumn) + (lastRow + 1);
      // NPOI keeps the worksheet part's model behind a non-public accessor.
      System.Reflection.MethodInfo accessor = typeof(XSSFSheet).GetMethod("GetCTWorksheet", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
      // The accessor is found by its NPOI method name, so if NPOI renames GetCTWorksheet, accessor
      // is null and Invoke throws NullReferenceException.
      NPOI.OpenXmlFormats.Spreadsheet.CT_Worksheet worksheet = (NPOI.OpenXmlFormats.Spreadsheet.CT_Worksheet)accessor.Invoke(xssf, null);
      if (worksheet.dimension == null) worksheet.dimension = new NPOI.OpenXmlFormats.Spreadsheet.CT_SheetDimension();
      worksheet.dimension.@ref = reference;
    }

    /// <summary>Whether the workbook counts dates from 1904 (a workbook without workbookPr does not).</summary>
    internal static bool Use1904(IWorkbook workbook) {
      XSSFWorkbook xssf = workbook as XSSFWorkbook;
      // Only NullReferenceException is caught; other failures propagate. A workbook that is not
      // XSSF gives false.
      try { return xssf != null && xssf.IsDate1904(); } catch (NullReferenceException) { return false; }
    }

    public int E() { return book.NumberOfSheets; }

    /// <summary>
    /// Selecting a sheet moves the cursor back to row 0, column 0.
    /// </summary>
    public void X(int index) { sheet = book.GetSheetAt(index); row = 0; column = 0; }

    public string L() { return sheet == null ? null : sheet.SheetName; }

    public void G(string name) { book.SetSheetName(book.GetSheetIndex(sheet), name); }

    public void m(int index) {
      ISheet created = book.CreateSheet("Sheet" + (book.NumberOfSheets + 1));
      // The position is clamped after the sheet is added, so a large index appends. With 3 sheets,
      // m(10) adds "Sheet4" at position 3.
      book.SetSheetOrder(created.SheetName, Math.Min(index, book.NumberOfSheets - 1));
    }

    /// <summary>
    /// The cursor moves to the first remaining sheet, or to none, while keeping its row and column.
    /// </summary>
    public void D() { book.RemoveSheetAt(book.GetSheetIndex(sheet)); sheet = book.NumberOfSheets > 0 ? book.GetSheetAt(0) : null; }

    public void L(CWR sink) { events = sink; }

    /// <summary>
    /// Only the top-left corner is kept; height and width have no effect.
    /// </summary>
    public void Y(int row, int column, int height, int width) { this.row = row; this.column = column; }

    /// <summary>
    /// With create false nothing is added, so reads never grow the sheet. Without a selected sheet
    /// the result is null even with create true.
    /// </summary>
    private ICell Cell(bool create) {
      if (sheet == null) return null;
      IRow r = sheet.GetRow(row);
      if (r == null) { if (!create) return null; r = sheet.CreateRow(row); }
      ICell cell = r.GetCell(column);
      if (cell == null && create) cell = r.CreateCell(column);
      return cell;
    }

    private static CellType Kind(ICell cell) {
      // Formula cells are judged by their cached result, which is what the file stored or what i()
      // last calculated.
      return cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
    }

    /// <summary>The cell's value as text (numbers in the invariant culture), or null for no cell.</summary>
    public string X() {
      ICell cell = Cell(false);
      if (cell == null) return null;
      switch (Kind(cell)) {
        // "R" in the invariant culture round-trips the double and always uses '.', so 0.1 reads as
        // "0.1".
        case CellType.Numeric: return cell.NumericCellValue.ToString("R", CultureInfo.InvariantCulture);
        case CellType.Boolean: return cell.BooleanCellValue ? "true" : "false";
        case CellType.Error: return FormulaError.ForInt(cell.ErrorCellValue).String;
        // A blank cell gives "", while no cell at all gives null.
        case CellType.Blank: return "";
        default: return cell.StringCellValue;
      }
    }

    /// <summary>The cell's value as read (same text as X).</summary>
    public string h() { return X(); }

    /// <summary>The calculation error text of the cell, or "".</summary>
    public string a() {
      ICell cell = Cell(false);
      return cell != null && Kind(cell) == CellType.Error ? FormulaError.ForInt(cell.ErrorCellValue).String : "";
    }

    /// <summary>Type code of the cell: 0 text, 1 number, 2 boolean, 4 error.</summary>
    public int K() {
      ICell cell = Cell(false);
      if (cell == null) return 0;
      switch (Kind(cell)) {
        case CellType.Numeric: return 1;
        case CellType.Boolean: return 2;
        case CellType.Error: return 4;
        default: return 0;
      }
    }

    /// <summary>Type code of a column's default format (text unless the column style is numeric).</summary>
    public int F(int columnIndex) {
      ICellStyle style = sheet == null ? null : sheet.GetColumnStyle(columnIndex);
      // Format 0 is General and 49 is the built-in text format "@"; both count as text.
      return style != null && style.DataFormat != 0 && style.DataFormat != 49 ? 1 : 0;
    }

    /// <summary>Writes a value (formulas are written by E); text that reads as a number is kept as a number after V(1) (V gives the type of the value written next).</summary>
    public void C(string value) {
      ICell cell = Cell(true);
      // A null value blanks the cell and returns early, so a pending type from V stays set for the
      // next write.
      if (value == null) { cell.SetCellType(CellType.Blank); return; }
      cell.SetCellValue(value);
      // The pending type from V is applied to the text just written, then cleared so it covers
      // only this write. After V(1), C("12.5") stores the number 12.5 and a following C("7") stays
      // text.
      V(type);
      type = 0;
    }

    /// <summary>Sets the cell's type: 1 number (text is converted), 2 boolean, else text.</summary>
    public void V(int type) {
      this.type = type;
      ICell cell = Cell(true);
      // Only text cells are converted; numbers, booleans and formulas keep their values.
      if (cell.CellType != CellType.String) return;
      string text = cell.StringCellValue;
      double number;
      DateTime date;
      // Numbers are tried before dates. NumberStyles.Float accepts "1e3" as 1000 but rejects group
      // separators such as "1,000".
      if (type == 1 && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) {
        cell.SetCellValue(number);
      } else if (type == 1 && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) {
        cell.SetCellValue(date);
        // Every date conversion creates a new style, which replaces the cell's previous style.
        ICellStyle style = book.CreateCellStyle();
        style.DataFormat = book.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm:ss");
        cell.CellStyle = style;
      } else if (type == 2 && (text.Equals("true", StringComparison.OrdinalIgnoreCase) || text.Equals("false", StringComparison.OrdinalIgnoreCase))) {
        cell.SetCellValue(text.Equals("true", StringComparison.OrdinalIgnoreCase));
      }
    }

    /// <summary>
    /// NPOI takes formulas without the leading '='. TrimStart removes every leading '='.
    /// </summary>
    public void E(string formula) { Cell(true).SetCellFormula(formula.TrimStart('=')); }

    /// <summary>Inserts count rows at start.</summary>
    public void E(int start, int count) {
      // Nothing is shifted when start lies past the last row, since those rows are already empty.
      if (start <= sheet.LastRowNum) sheet.ShiftRows(start, sheet.LastRowNum, count);
    }

    /// <summary>Deletes count rows at start, moving the rows below up.</summary>
    public void q(int start, int count) {
      // The rows in the range are removed before the shift, so the rows moving up land on empty
      // slots. For q(2, 3), rows 2–4 are emptied and row 5 becomes row 2.
      for (int r = start; r < start + count; r++) { IRow existing = sheet.GetRow(r); if (existing != null) sheet.RemoveRow(existing); }
      if (start + count <= sheet.LastRowNum) sheet.ShiftRows(start + count, sheet.LastRowNum, -count);
    }

    /// <summary>Inserts count columns at start.</summary>
    public void u(int start, int count) { MoveColumns(start, count); }

    /// <summary>Deletes count columns at start.</summary>
    public void C(int start, int count) { MoveColumns(start, -count); }

    private void MoveColumns(int start, int count) {
      for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++) {
        IRow line = sheet.GetRow(r);
        // A row with no cells has LastCellNum -1.
        if (line == null || line.LastCellNum < 0) continue;
        int last = line.LastCellNum - 1;
        if (count > 0) {
          // Inserting copies from the right end leftwards so no cell is overwritten before it has
          // moved. With count 2, column 5 goes to 7 before column 3 goes to 5.
          for (int c = last; c >= start; c--) CopyCell(line, c, c + count);
          for (int c = start; c < start + count; c++) { ICell old = line.GetCell(c); if (old != null) line.RemoveCell(old); }
        } else {
          // Deleting copies left to right: column c takes column c - count. Source columns past
          // the last cell are empty, so CopyCell removes the tail. With start 1, count 2 and last
          // 4: 1←3, 2←4, and 3 and 4 are cleared.
          for (int c = start; c <= last; c++) CopyCell(line, c - count, c);
        }
      }
    }

    private static void CopyCell(IRow line, int from, int to) {
      ICell source = line.GetCell(from);
      ICell target = line.GetCell(to);
      // An empty source empties the target.
      if (source == null) { if (target != null) line.RemoveCell(target); return; }
      if (target == null) target = line.CreateCell(to);
      // Values are copied by stored type. Formula text is copied unchanged, so its references do
      // not move, and error cells become blank.
      switch (source.CellType) {
        case CellType.Numeric: target.SetCellValue(source.NumericCellValue); break;
        case CellType.Boolean: target.SetCellValue(source.BooleanCellValue); break;
        case CellType.Formula: target.SetCellFormula(source.CellFormula); break;
        case CellType.String: target.SetCellValue(source.StringCellValue); break;
        default: target.SetCellType(CellType.Blank); break;
      }
      // The style object is shared with the source, not cloned.
      target.CellStyle = source.CellStyle;
    }

    /// <summary>Text commands of the engine.</summary>
    public string b(string command) {
      if (command == "ListNamedRanges") {
        StringBuilder list = new StringBuilder();
        for (int n = 0; n < book.NumberOfNames; n++) {
          IName name = book.GetNameAt(n);
          if (list.Length > 0) list.Append(';');
          // The list reads "name=formula;name=formula" and is "" when there are no names.
          list.Append(name.NameName).Append('=').Append(name.RefersToFormula);
        }
        return list.ToString();
      }
      if (command.StartsWith("NamedRange=")) {
        IName name = book.GetName(command.Substring("NamedRange=".Length));
        return name == null ? null : name.RefersToFormula;
      }
      if (command == "RefDimension") {
        if (sheet == null || sheet.PhysicalNumberOfRows == 0) return "A1:A1";
        int first = int.MaxValue, last = 0;
        // The rows come from FirstRowNum and LastRowNum as they are, while the columns come only
        // from rows that hold cells.
        for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++) {
          IRow line = sheet.GetRow(r);
          if (line == null || line.FirstCellNum < 0) continue;
          first = Math.Min(first, line.FirstCellNum);
          last = Math.Max(last, line.LastCellNum - 1);
        }
        // If no row holds cells, the column range starts at 0.
        if (first == int.MaxValue) first = 0;
        return CWe.b(first) + (sheet.FirstRowNum + 1) + ":" + CWe.b(last) + (sheet.LastRowNum + 1);
      }
      if (command == "numberFormatCategory") {
        ICell cell = Cell(false);
        return cell != null && Kind(cell) == CellType.Numeric && DateUtil.IsCellDateFormatted(cell) ? "Date&Time" : "General";
      }
      if (command == "Use1904Dates") return Use1904(book) ? "true" : "false";
      // Only an exact "=true" turns the option on; any other value turns it off. This and unknown
      // commands return "".
      if (command.StartsWith("IgnoreCalculationErrors=")) ignoreCalcErrors = command.EndsWith("=true");
      return "";
    }

    public void Dispose() {
      // Dispose only drops references; the stream given to h is not closed here.
      book = null;
      sheet = null;
    }
  }
}

namespace rxo180C {
  /// <summary>
  /// Forward-only cell reader behind CWJ, over NPOI: w/F open, b selects a sheet (before its first
  /// cell), r() moves to the next non-empty cell, P()/T() give its row and column (0-based),
  /// o()/V() its value, S() its format ("n", "date", "b", "e" or "" for text), j(column) a column's
  /// format; r(command) answers Dimension, NamedRange= and Use1904; L closes.
  /// </summary>
  internal partial class OeD {
    private IWorkbook book;
    private ISheet sheet;
    private readonly System.Collections.Generic.List<ICell> cells = new System.Collections.Generic.List<ICell>();
    /// <summary>
    /// -1 means before the first cell, so the first r() moves to index 0.
    /// </summary>
    private int position = -1;

    public void w(string path) {
      using (FileStream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) F(file);
    }

    public void F(Stream stream) {
      if (stream.CanSeek) stream.Position = 0;
      MemoryStream copy = new MemoryStream();
      stream.CopyTo(copy);
      copy.Position = 0;
      book = new XSSFWorkbook(copy);
      // The stream is rewound after copying as well, so the caller can read it again.
      if (stream.CanSeek) stream.Position = 0;
    }

    public void b(string sheetName) {
      sheet = book.GetSheet(sheetName);
      if (sheet == null) {
        // Falls back to a case-insensitive name match when the exact name is not found.
        for (int i = 0; i < book.NumberOfSheets; i++)
          if (string.Equals(book.GetSheetName(i), sheetName, StringComparison.OrdinalIgnoreCase)) sheet = book.GetSheetAt(i);
      }
      if (sheet == null) throw CWV.E("ExcelException", "Sheet is invalid: {0}", sheetName);
      cells.Clear();
      for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++) {
        IRow line = sheet.GetRow(r);
        if (line == null) continue;
        // The cells are collected row by row in row order when the sheet is selected. Blank cells
        // are left out, so r() never stops on one.
        foreach (ICell cell in line.Cells) if (cell.CellType != CellType.Blank) cells.Add(cell);
      }
      position = -1;
    }

    public bool r() {
      // r() returns false after the last cell and keeps returning false.
      position++;
      return position < cells.Count;
    }

    private ICell Current { get { return position >= 0 && position < cells.Count ? cells[position] : null; } }

    /// <summary>
    /// int.MaxValue is returned when there is no current cell, which is larger than any real index.
    /// </summary>
    public int P() { return Current == null ? int.MaxValue : Current.RowIndex; }
    public int T() { return Current == null ? int.MaxValue : Current.ColumnIndex; }

    public string o() {
      ICell cell = Current;
      if (cell == null) return null;
      CellType kind = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
      switch (kind) {
        case CellType.Numeric: return cell.NumericCellValue.ToString("R", CultureInfo.InvariantCulture);
        case CellType.Boolean: return cell.BooleanCellValue ? "true" : "false";
        case CellType.Error: return FormulaError.ForInt(cell.ErrorCellValue).String;
        default: return cell.StringCellValue;
      }
    }

    public string V() { return o(); }

    public string S() {
      ICell cell = Current;
      if (cell == null) return "";
      CellType kind = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
      switch (kind) {
        case CellType.Numeric: return DateUtil.IsCellDateFormatted(cell) ? "date" : "n";
        case CellType.Boolean: return "b";
        case CellType.Error: return "e";
        default: return "";
      }
    }

    public string j(int column) {
      ICellStyle style = sheet == null ? null : sheet.GetColumnStyle(column);
      if (style == null || style.DataFormat == 0 || style.DataFormat == 49) return "";
      return DateUtil.IsADateFormat(style.DataFormat, style.GetDataFormatString()) ? "date" : "n";
    }

    public string r(string command) {
      if (command == "Use1904") return Oel.Use1904(book) ? "true" : "false";
      if (command.StartsWith("NamedRange=")) { IName name = book.GetName(command.Substring("NamedRange=".Length)); return name == null ? null : name.RefersToFormula; }
      if (command == "Dimension") {
        // The range is taken only from the collected non-blank cells. Cells at (row 1, column 2)
        // and (row 4, column 0) give rows 2 to 5 and columns 0 to 2.
        if (sheet == null || cells.Count == 0) return "A1:A1";
        int firstColumn = int.MaxValue, lastColumn = 0, firstRow = int.MaxValue, lastRow = 0;
        foreach (ICell cell in cells) {
          firstColumn = Math.Min(firstColumn, cell.ColumnIndex); lastColumn = Math.Max(lastColumn, cell.ColumnIndex);
          firstRow = Math.Min(firstRow, cell.RowIndex); lastRow = Math.Max(lastRow, cell.RowIndex);
        }
        return CWe.b(firstColumn) + (firstRow + 1) + ":" + CWe.b(lastColumn) + (lastRow + 1);
      }
      return "";
    }

    public void L() { book = null; sheet = null; cells.Clear(); }
  }
}
