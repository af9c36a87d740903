using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using App.DataProvider.EvdeFen;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace AppDataProviderEvdeFen.Tests {
    [TestClass]
    public class SheetReaderTests {
        private const string Main = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

        /// <summary>A workbook with sheet "People": a header row, a text, a number and a date (custom format) a row.</summary>
        private static string NewWorkbook() {
            string path = Path.Combine(Path.GetTempPath(), "evdefen-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create)) {
                Part(zip, "xl/workbook.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><workbook xmlns=\"" + Main + "\" xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">"
                    + "<workbookPr date1904=\"0\"/><sheets><sheet name=\"People\" sheetId=\"1\" r:id=\"rId1\"/></sheets>"
                    + "<definedNames><definedName name=\"Names\">People!$A$2:$A$3</definedName></definedNames></workbook>");
                Part(zip, "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">"
                    + "<Relationship Id=\"rId1\" Type=\"worksheet\" Target=\"worksheets/sheet1.xml\"/></Relationships>");
                Part(zip, "xl/sharedStrings.xml", "<sst xmlns=\"" + Main + "\" count=\"5\"><si><t>Name</t></si><si><t>Score</t></si><si><t>Born</t></si>"
                    + "<si><t>Ann &amp; Co</t></si><si><r><rPr><b/></rPr><t>Bj</t></r><r><t>ørn</t></r></si></sst>");
                Part(zip, "xl/styles.xml", "<styleSheet xmlns=\"" + Main + "\"><numFmts count=\"1\"><numFmt numFmtId=\"164\" formatCode=\"yyyy-mm-dd\"/></numFmts>"
                    + "<cellXfs count=\"3\"><xf numFmtId=\"0\"/><xf numFmtId=\"164\"/><xf numFmtId=\"2\"/></cellXfs></styleSheet>");
                Part(zip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + Main + "\"><dimension ref=\"A1:C3\"/><sheetData>"
                    + "<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c><c r=\"C1\" t=\"s\"><v>2</v></c></row>"
                    + "<row r=\"2\"><c r=\"A2\" t=\"s\"><v>3</v></c><c r=\"B2\" s=\"2\"><v>12.5</v></c><c r=\"C2\" s=\"1\"><v>36526</v></c></row>"
                    + "<row r=\"3\"><c r=\"A3\" t=\"s\"><v>4</v></c><c r=\"C3\" s=\"1\"><v>36527.5</v></c></row>"
                    + "</sheetData></worksheet>");
            }
            return path;
        }

        private static void Part(ZipArchive zip, string name, string xml) {
            using (StreamWriter w = new StreamWriter(zip.CreateEntry(name).Open(), new UTF8Encoding(false))) w.Write(xml);
        }

        private static void ReadAll(XmlPartHandler part) {
            while (part.package.TrySend()) { }
        }

        [TestMethod]
        public void ReadsSheetRowsThroughThePartReaders() {
            string path = NewWorkbook();
            using (ZipArchive zip = ZipFile.OpenRead(path)) {
                LogOptions session = new LogOptions(zip);
                WorkbookPartReader workbook = new WorkbookPartReader(new PackagePartReader(session), path);
                RelationshipsReader relationships = new RelationshipsReader(new PackagePartReader(session), path);
                SharedStringsReader strings = new SharedStringsReader(new PackagePartReader(session), path);
                StylesReader styles = new StylesReader(new PackagePartReader(session), path);
                ReadAll(workbook);
                ReadAll(relationships);
                ReadAll(strings);
                ReadAll(styles);
                Assert.AreEqual(1, workbook.GetSheetIdByName("people"));
                Assert.AreEqual("People!$A$2:$A$3", workbook.ResolveDefinedName("Names"));
                Assert.AreEqual("xl/worksheets/sheet1.xml", relationships.GetTargetPath(workbook.GetRelationId("People")));

                WorksheetReader sheet = new WorksheetReader(new PackagePartReader(session), path, "People", workbook, relationships);
                Assert.AreEqual("A1:C3", sheet.GetDimension());
                var rows = new SortedDictionary<int, object[]>();
                while (sheet.MoveNextCell()) {
                    int row = sheet.GetRowIndex();
                    if (!rows.ContainsKey(row)) rows[row] = new object[3];
                    string type = sheet.GetCellType(styles);
                    string text = sheet.GetCellText(strings);
                    rows[row][sheet.Close()] = type == "date" ? (object)DateSerial.FromSerial(double.Parse(text), workbook.Is1904()) : text;
                }
                CollectionAssert.AreEqual(new object[] { "Name", "Score", "Born" }, rows[0]);
                CollectionAssert.AreEqual(new object[] { "Ann & Co", "12.5", new DateTime(2000, 1, 1) }, rows[1]);
                CollectionAssert.AreEqual(new object[] { "Bjørn", null, new DateTime(2000, 1, 2, 12, 0, 0) }, rows[2]);

                Assert.ThrowsException<QPX>(() => workbook.GetRelationId("Nope"));
            }

            // The shared strings written out read back as XML.
            SharedStringTable table = new SharedStringTable();
            table.AddEntry("Ann & Co");
            System.Xml.XmlDocument written = new System.Xml.XmlDocument();
            written.LoadXml(table.ToXml());
            Assert.AreEqual("Ann & Co", written.DocumentElement.InnerText);
        }

        private static List<object[]> ReadCursor(RowCursor cursor) {
            List<object[]> rows = new List<object[]>();
            cursor.Advance();
            while (cursor.MoveNext()) rows.Add(cursor.CurrentRow());
            return rows;
        }

        [TestMethod]
        public void ValueProviderCursorsReadSheetsAndDefinedRanges() {
            FileValueProvider provider = new FileValueProvider(NewWorkbook());
            List<object[]> rows = ReadCursor(provider.GetCursor("c1", "People", -1, 1, null));
            Assert.AreEqual(2, rows.Count, "the header row is skipped");
            Assert.AreEqual(2, rows[0][0]);
            Assert.AreEqual("Ann & Co", rows[0][1]);
            Assert.AreEqual("12.5", rows[0][2]);
            Assert.AreEqual(new DateTime(2000, 1, 1), ((WrappedValue)rows[0][3]).AB());
            Assert.AreEqual("Bjørn", rows[1][1]);
            Assert.IsNull(rows[1][2]);
            Assert.AreSame(provider.GetCursor("c1", "People", 5, 0, null), provider.GetCursor("c1", "people", 1, 0, null), "one cursor a connection and table");

            // A defined name reads its range: People!$A$2:$A$3.
            List<object[]> named = ReadCursor(provider.GetCursor("c1", "Names", -1, 0, null));
            CollectionAssert.AreEqual(new object[] { "Ann & Co", "Bjørn" }, named.ConvertAll(r => r[1]));
            Assert.AreEqual("People!$A$2:$A$3", provider.ReadValue("Names"));

            ExcelException e = Assert.ThrowsException<ExcelException>(() => ReadCursor(provider.GetCursor("c1", "Nope", -1, 0, null)));
            StringAssert.Contains(e.Message, "Nope");
        }

        /// <summary>The script host's side of an operation: named inputs, output items pushed one by one.</summary>
        private sealed class Host : IQueryContext {
            public readonly Dictionary<string, object> Inputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            public readonly List<Dictionary<string, string>> Items = new List<Dictionary<string, string>>();
            private AKw item = new AKw();
            public object Ic(string name) { object v; return Inputs.TryGetValue(name, out v) ? v : null; }
            public string II(string name) { return Ic(name) as string; }
            public AKw IE() { return item; }
            public AKw Ic() {
                AKw record = new AKw();
                foreach (var input in Inputs) if (input.Value is string) record.attributes.put(input.Key, (string)input.Value);
                return record;
            }
            public void DY(string name, string value, int index) { item.attributes.put(name + "#" + (index + 1), value); }
            public void lk(string name, string value) { item.attributes.put(name, value); }
            public void Ib() { Items.Add(new Dictionary<string, string>(item.attributes)); item.attributes.Clear(); }
        }

        [TestMethod]
        public void ScriptOperationsDescribeTheSheetAndPageItsRows() {
            string path = NewWorkbook();
            TestConnection connection = new TestConnection("_userconnection", "u-" + Guid.NewGuid(), "Header", "true");
            Host header = new Host();
            header.Inputs["connection"] = connection;
            header.Inputs["file"] = path;
            header.Inputs["sheet"] = "People";
            header.Inputs["typedetectionscheme"] = "RowScan";
            header.Inputs["rowScandepth"] = "2";
            new ExcelHeaderCommand().Execute(header);
            CollectionAssert.AreEqual(new[] { "RowId", "Name", "Score", "Born" }, header.Items.ConvertAll(i => i["ColumnName"]));
            CollectionAssert.AreEqual(new[] { "A", "B", "C" }, header.Items.GetRange(1, 3).ConvertAll(i => i["InternalColumnName"]));
            Assert.AreEqual(TypeNameResolver.o(8), header.Items[2]["SystemDataType"], "Score scans as a number");

            // Rows come a page at a time; a full page leaves a rows@next token and the next call goes on.
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            foreach (List<Dictionary<string, string>> page in QueryPages(connection, path, "q1", "A;B", "1", 3)) rows.AddRange(page);
            CollectionAssert.AreEqual(new[] { "2", "3" }, rows.ConvertAll(r => r["rowid"]));
            CollectionAssert.AreEqual(new[] { "Ann & Co", "Bjørn" }, rows.ConvertAll(r => r["A"]));
            Assert.AreEqual("12.5", rows[0]["B"]);
            Assert.IsFalse(rows[1].ContainsKey("B"), "an empty cell is left out");
        }

        /// <summary>A page ends once PageSize rows are read even when the row at that count has only empty picked cells.</summary>
        [TestMethod]
        public void QueryPagesPastARowWithOnlyEmptyCells() {
            string path = NewWorkbook();
            using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update)) {
                zip.GetEntry("xl/worksheets/sheet1.xml").Delete();
                Part(zip, "xl/worksheets/sheet1.xml", "<worksheet xmlns=\"" + Main + "\"><dimension ref=\"A1:B5\"/><sheetData>"
                    + "<row r=\"1\"><c r=\"A1\" t=\"s\"><v>0</v></c><c r=\"B1\" t=\"s\"><v>1</v></c></row>"
                    + "<row r=\"2\"><c r=\"A2\" t=\"s\"><v>3</v></c><c r=\"B2\"><v>1</v></c></row>"
                    + "<row r=\"3\"><c r=\"A3\" t=\"s\"><v>4</v></c></row>"
                    + "<row r=\"4\"><c r=\"A4\" t=\"s\"><v>3</v></c><c r=\"B4\"><v>2</v></c></row>"
                    + "<row r=\"5\"><c r=\"A5\" t=\"s\"><v>4</v></c><c r=\"B5\"><v>3</v></c></row>"
                    + "</sheetData></worksheet>");
            }
            TestConnection connection = new TestConnection("_userconnection", "u-" + Guid.NewGuid(), "Header", "true");
            List<List<string>> pages = QueryPages(connection, path, "q2", "B", "2", 4).ConvertAll(p => p.ConvertAll(r => r["rowid"]));
            Assert.AreEqual("2,4|5", string.Join("|", pages.ConvertAll(p => string.Join(",", p))));
        }

        /// <summary>Runs SELECT * FROM People a page at a time, handing each call the rows@next token of
        /// the one before, for at most the given number of calls; gives the data rows of each page.</summary>
        private static List<List<Dictionary<string, string>>> QueryPages(TestConnection connection, string path, string queryId, string internalColumns, string pageSize, int calls) {
            List<List<Dictionary<string, string>>> pages = new List<List<Dictionary<string, string>>>();
            string next = null;
            for (int call = 0; call < calls; call++) {
                Host query = new Host();
                query.Inputs["connection"] = connection;
                query.Inputs["file"] = path;
                query.Inputs["sheet"] = "People";
                query.Inputs["queryid"] = queryId;
                query.Inputs["query"] = EvdeFen.Sql.SqlParser.Parse("SELECT * FROM People");
                query.Inputs["internalcolumns"] = internalColumns;
                query.Inputs["PageSize"] = pageSize;
                query.Inputs["rows@next"] = next;
                new ExcelQueryCommand().Execute(query);
                pages.Add(query.Items.FindAll(i => i.ContainsKey("rowid")));
                Dictionary<string, string> last = query.Items.Count > 0 ? query.Items[query.Items.Count - 1] : null;
                next = last != null && last.ContainsKey("rows@next") ? last["rows@next"] : null;
                if (next == null) break;
            }
            return pages;
        }

        [TestMethod]
        public void MappedQueryReadsCellsAndPagesRowsWithRichText() {
            string path = NewWorkbook();
            Host map = new Host();
            map.Inputs["file"] = path;
            map.Inputs["sheet"] = "People";
            map.Inputs["map:Who"] = "A2:A3";
            map.Inputs["map:Picked"] = "Names";
            new ExcelMapQueryCommand().Execute(map);
            Assert.AreEqual(1, map.Items.Count);
            Assert.AreEqual("Ann & Co", map.Items[0]["Who#1"]);
            Assert.AreEqual("Bjørn", map.Items[0]["Who#2"]);
            Assert.AreEqual("Bjørn", map.Items[0]["Picked#2"], "a defined name maps its range");

            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            string next = null;
            for (int call = 0; call < 3; call++) {
                Host query = new Host();
                query.Inputs["file"] = path;
                query.Inputs["sheet"] = "People";
                query.Inputs["count"] = "1";
                query.Inputs["rtfcolumns"] = "Name";
                query.Inputs["rows@next"] = next;
                new ExcelMapQueryCommand().Execute(query);
                rows.AddRange(query.Items);
                next = query.Items.Count > 0 && query.Items[0].ContainsKey("rows@next") ? query.Items[0]["rows@next"] : null;
                if (next == null) break;
            }
            CollectionAssert.AreEqual(new[] { "2", "3" }, rows.ConvertAll(r => r["rowid"]));
            Assert.AreEqual("12.5", rows[0]["Score"]);
            Assert.AreEqual("2000-01-02T12:00:00", rows[1]["Born"]);
            StringAssert.Contains(rows[1]["Name"], "\\b \\uc0 Bj\\ud\\b0 ", "the bold run");
            StringAssert.StartsWith(rows[1]["Name"], "{\\rtf1");

            map.Inputs["version"] = "97-2003";
            Assert.ThrowsException<ExcelException>(() => new ExcelMapQueryCommand().Execute(map));
        }

        [TestMethod]
        public void FormulaTokenizerKeepsQuotedSheetNameWithDoubledQuote() {
            FormulaTokenizer tokens = new FormulaTokenizer("SUM('O''Brien'!A:A,2)");
            List<string> found = new List<string>();
            for (string token = tokens.NextToken(); token != null; token = tokens.NextToken())
                found.Add(token);
            CollectionAssert.AreEqual(new[] { "SUM", "(", "'O''Brien'!A:A", ",", "2", ")" }, found, string.Join("|", found));
        }
    }
}
