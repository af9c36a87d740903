using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace Rxo180C.Tests {
  /// <summary>Writes small .xlsx workbooks (shared strings, numbers, a dimension per sheet) for the tests.</summary>
  internal static class Workbooks {
    internal static void Write(string path, params KeyValuePair<string, object[][]>[] sheets) {
      List<string> strings = new List<string>();
      // ZipFile.Open in Create mode fails if the file already exists, so each call needs a fresh
      // path.
      using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
        StringBuilder types = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/xl/workbook.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sheet.main+xml\"/><Override PartName=\"/xl/sharedStrings.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.sharedStrings+xml\"/><Override PartName=\"/xl/styles.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.styles+xml\"/>");
        StringBuilder book = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets>");
        StringBuilder rels = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">");
        for (int s = 0; s < sheets.Length; s++) {
          object[][] rows = sheets[s].Value;
          // Starting at 1 keeps the dimension valid for an empty sheet: no rows gives A1:A1.
          int width = 1;
          foreach (object[] row in rows) width = Math.Max(width, row.Length);
          // Three columns and two rows give ref A1:C2. Column takes a zero-based index, hence
          // width - 1.
          StringBuilder sheet = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><dimension ref=\"A1:" + Column(width - 1) + Math.Max(1, rows.Length) + "\"/><sheetData>");
          for (int r = 0; r < rows.Length; r++) {
            sheet.Append("<row r=\"" + (r + 1) + "\">");
            for (int c = 0; c < rows[r].Length; c++) {
              object value = rows[r][c];
              if (value == null) continue;
              string cell = Column(c) + (r + 1);
              if (value is string) {
                // Equal strings share one index, so the table holds each text once, in first-use
                // order.
                int index = strings.IndexOf((string)value);
                if (index < 0) { strings.Add((string)value); index = strings.Count - 1; }
                sheet.Append("<c r=\"" + cell + "\" t=\"s\"><v>" + index + "</v></c>");
              } else {
                // The invariant round-trip format always writes '.' as the separator, so 1.25
                // never becomes 1,25 under another culture.
                sheet.Append("<c r=\"" + cell + "\"><v>" + Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture) + "</v></c>");
              }
            }
            sheet.Append("</row>");
          }
          sheet.Append("</sheetData></worksheet>");
          Entry(zip, "xl/worksheets/sheet" + (s + 1) + ".xml", sheet.ToString());
          types.Append("<Override PartName=\"/xl/worksheets/sheet" + (s + 1) + ".xml\" ContentType=\"application/vnd.openxmlformats-officedocument.spreadsheetml.worksheet+xml\"/>");
          // sheetId and r:id both use s + 1, so each sheet points at the relationship written next
          // for the same file.
          book.Append("<sheet name=\"" + SecurityElement.Escape(sheets[s].Key) + "\" sheetId=\"" + (s + 1) + "\" r:id=\"rId" + (s + 1) + "\"/>");
          rels.Append("<Relationship Id=\"rId" + (s + 1) + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet\" Target=\"worksheets/sheet" + (s + 1) + ".xml\"/>");
        }
        // Sheets take rId1 to rIdN, so shared strings and styles continue at N + 1 and N + 2 to
        // keep the ids unique.
        rels.Append("<Relationship Id=\"rId" + (sheets.Length + 1) + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings\" Target=\"sharedStrings.xml\"/>");
        rels.Append("<Relationship Id=\"rId" + (sheets.Length + 2) + "\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles\" Target=\"styles.xml\"/></Relationships>");
        book.Append("</sheets></workbook>");
        StringBuilder shared = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?><sst xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\" count=\"" + strings.Count + "\" uniqueCount=\"" + strings.Count + "\">");
        foreach (string text in strings) shared.Append("<si><t>" + SecurityElement.Escape(text) + "</t></si>");
        shared.Append("</sst>");
        // The content types part is closed only here because the loop added one override per
        // sheet.
        Entry(zip, "[Content_Types].xml", types.Append("</Types>").ToString());
        Entry(zip, "_rels/.rels", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"xl/workbook.xml\"/></Relationships>");
        Entry(zip, "xl/workbook.xml", book.ToString());
        Entry(zip, "xl/_rels/workbook.xml.rels", rels.ToString());
        Entry(zip, "xl/sharedStrings.xml", shared.ToString());
        // No cell carries a style index, so every cell uses the single xf 0 declared here.
        Entry(zip, "xl/styles.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><styleSheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><fonts count=\"1\"><font><sz val=\"11\"/><name val=\"Calibri\"/></font></fonts><fills count=\"1\"><fill><patternFill patternType=\"none\"/></fill></fills><borders count=\"1\"><border/></borders><cellStyleXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\"/></cellStyleXfs><cellXfs count=\"1\"><xf numFmtId=\"0\" fontId=\"0\" fillId=\"0\" borderId=\"0\" xfId=\"0\"/></cellXfs></styleSheet>");
      }
    }

    /// <summary>
    /// Turns a zero-based index into bijective base-26 letters: 0 is A, 25 is Z, 26 is AA, 701 is
    /// ZZ. The increment up front makes it one-based so no digit is zero.
    /// </summary>
    private static string Column(int index) {
      string name = "";
      for (index++; index > 0; index = (index - 1) / 26) name = (char)('A' + (index - 1) % 26) + name;
      return name;
    }

    private static void Entry(ZipArchive zip, string name, string text) {
      // Disposing the writer closes the entry before the next one is created, since a Create-mode
      // archive allows one open entry at a time. UTF8Encoding(false) writes no byte order mark.
      using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) writer.Write(text);
    }
  }
}
