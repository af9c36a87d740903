using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace App.DataProvider.EvdeFen {
    /// <summary>A list of objects: d() count, F/K(i) get (K: null past the end), Q add, T(value, i) set.</summary>
    internal class ObjectList : List<object> {
        public int d() { return Count; }
        public object F(int index) { return this[index]; }
        /// <summary>
        /// K gives null for a negative or past-the-end index, where F throws.
        /// </summary>
        public object K(int index) { return index >= 0 && index < Count ? this[index] : null; }
        public void Q(object value) { Add(value); }
        public void T(object value, int index) { this[index] = value; }
    }

    /// <summary>A list of strings: W add, T index of (-1), S(i) get, i(i) get as a number.</summary>
    internal class Qdv {
        private List<string> items = new List<string>();
        public void W(string value) { items.Add(value); }
        /// <summary>
        /// -1 when absent. With duplicates, the first index.
        /// </summary>
        public int T(string value) { return items.IndexOf(value); }
        public string S(int index) { return items[index]; }
        /// <summary>
        /// Parsed with the invariant culture; empty or non-integer text throws.
        /// </summary>
        public int i(int index) { return TokenText.J(items[index]); }
    }

    /// <summary>The workbook's defined names (names compared ignoring case).</summary>
    internal class QBM {
        /// <summary>Whether hidden names are kept; whether the workbook counts dates from 1904.</summary>
        public bool dqe;
        public bool dqc;
        private object owner;
        private Dictionary<string, string> names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public QBM(object owner) { this.owner = owner; }

        public void r(object owner) { this.owner = owner; }

        /// <summary>Adds a name; one scoped to a sheet (localSheetId) does not replace a global one.</summary>
        public void N(string name, string value, bool replace, string localSheetId) {
            // With replace false nothing is stored. A global name always overwrites. A
            // sheet-scoped name is only added when no name of that spelling, ignoring case, exists
            // yet: global "Print" then local "print" keeps the global one, while local then global
            // ends with the global one.
            if (replace && (TokenText.XQ(localSheetId) || !names.ContainsKey(name))) {
                names[name] = value;
            }
        }

        /// <summary>The reference of a name, or null.</summary>
        public string K(string name) {
            string value;
            // A null name gives null rather than the dictionary's exception.
            return name != null && names.TryGetValue(name, out value) ? value : null;
        }
    }

    internal class QPX : Exception {
        public int Code;
        public QPX(int code, string message) : base(message) { Code = code; }
    }

    /// <summary>A growing text: tI/Append add, m()/GetText() read, d() length, e(n) cut to n.</summary>
    internal class TextBuffer {
        private StringBuilder text = new StringBuilder();
        public TextBuffer tI(string value) { text.Append(value); return this; }
        public TextBuffer tI(char value) { text.Append(value); return this; }
        public void Append(string value) { text.Append(value); }
        public string m() { return text.ToString(); }
        public string GetText() { return text.ToString(); }
        public int d() { return text.Length; }
        /// <summary>
        /// A length above d() pads with '\0' characters.
        /// </summary>
        public void e(int length) { text.Length = length; }
    }

    internal static class TokenText {
        public static string z(string text, int start) { return text.Substring(start); }
        public static bool XQ(string text) { return string.IsNullOrEmpty(text); }
        public static int J(string text) { return int.Parse(text, CultureInfo.InvariantCulture); }
        public static int e(string text) { return J(text); }
    }

    internal static class DictionaryUtil {
        public static void y(Hashtable table, object key, object value) { table[key] = value; }
        public static object i(Hashtable table, object key) { return table[key]; }
        public static void Set(IDictionary table, object key, object value) { table[key] = value; }
    }

    internal static class XmlText {
        /// <summary>The text with XML character references and the five entities replaced.</summary>
        public static string sQ(string text) {
            // Null, or text without '&', is returned unchanged.
            if (text == null || text.IndexOf('&') < 0) {
                return text;
            }
            StringBuilder sb = new StringBuilder();
            for (int n = 0; n < text.Length; n++) {
                int end;
                // The entity runs to the next ';' anywhere after the '&'. An unknown name keeps
                // the '&' as a plain character and scanning goes on after it. For example,
                // "a&amp;b&#x41;" gives "a&bA".
                if (text[n] == '&' && (end = text.IndexOf(';', n)) > n) {
                    string entity = text.Substring(n + 1, end - n - 1);
                    string value = entity == "amp" ? "&" : entity == "lt" ? "<" : entity == "gt" ? ">" : entity == "quot" ? "\"" : entity == "apos" ? "'" : null;
                    if (value == null && entity.StartsWith("#")) {
                        // A reference that is not a number, such as "&#zz;", throws
                        // FormatException.
                        int code = entity.StartsWith("#x") ? int.Parse(entity.Substring(2), NumberStyles.HexNumber) : int.Parse(entity.Substring(1));
                        value = char.ConvertFromUtf32(code);
                    }
                    if (value != null) {
                        sb.Append(value);
                        n = end;
                        continue;
                    }
                }
                sb.Append(text[n]);
            }
            return sb.ToString();
        }

        public static string Unescape(string text) { return sQ(text); }

        public static string Escape(string text) {
            // '&' is replaced first so the entities added after it are not escaped again.
            // Apostrophes stay as they are, and null gives "".
            return text == null ? "" : text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }

        public static string Format(string format, params object[] args) { return string.Format(CultureInfo.InvariantCulture, format, args); }

        /// <summary>The zero-based column of a cell reference, e.g. "B3" gives 1.</summary>
        public static int X(string reference) {
            // Letters are read until the first non-letter, in base 26 with A = 1. "AA10" gives 27
            // - 1 = 26; text with no leading letter gives -1.
            int column = 0;
            foreach (char c in reference.ToUpperInvariant()) {
                if (c < 'A' || c > 'Z') {
                    break;
                }
                column = column * 26 + (c - 'A' + 1);
            }
            return column - 1;
        }

        /// <summary>Whether a number format shows a date.</summary>
        public static bool sK(string format) { return "date".Equals(sm(format)); }

        /// <summary>The kind of a number format: date, number or text.</summary>
        public static string sm(string format) { return TokenText.XQ(format) ? null : CellAddressing.ClassifyFormat(format); }

        /// <summary>The date of a serial day number counted from 1899-12-30.</summary>
        public static DateTime sX(double serial) {
            // The fraction is the time of day, rounded to the millisecond: 1.5 gives 1899-12-31
            // 12:00.
            return new DateTime(1899, 12, 30).AddMilliseconds(Math.Round(serial * 86400000d));
        }

        /// <summary>Pads the list with nulls so it has the index.</summary>
        public static void Q(ObjectList list, int index) {
            // Afterwards list[index] exists; items already there are kept.
            while (list.Count <= index) {
                list.Add(null);
            }
        }
    }

    /// <summary>The number formats built into the workbook format, by id.</summary>
    internal static class QBE {
        private static readonly Dictionary<string, string> formats = new Dictionary<string, string> {
            { "0", "General" }, { "1", "0" }, { "2", "0.00" }, { "3", "#,##0" }, { "4", "#,##0.00" }, { "9", "0%" }, { "10", "0.00%" },
            { "11", "0.00E+00" }, { "12", "# ?/?" }, { "13", "# ??/??" }, { "14", "m/d/yyyy" }, { "15", "d-mmm-yy" }, { "16", "d-mmm" },
            { "17", "mmm-yy" }, { "18", "h:mm AM/PM" }, { "19", "h:mm:ss AM/PM" }, { "20", "h:mm" }, { "21", "h:mm:ss" },
            { "22", "m/d/yyyy h:mm" }, { "37", "#,##0 ;(#,##0)" }, { "38", "#,##0 ;[Red](#,##0)" }, { "39", "#,##0.00;(#,##0.00)" },
            { "40", "#,##0.00;[Red](#,##0.00)" }, { "45", "mm:ss" }, { "46", "[h]:mm:ss" }, { "47", "mmss.0" }, { "48", "##0.0E+0" }, { "49", "@" }
        };

        public static string S(string id) {
            string format;
            // Ids are matched as text, so "014" or a null id gives null.
            return id != null && formats.TryGetValue(id, out format) ? format : null;
        }
    }

    /// <summary>A filter criterion on a cell value.</summary>
    internal interface udv {
        bool Matches(object value);
    }

    /// <summary>A cell error value (#NULL!, #DIV/0!, ...), by its code.</summary>
    internal sealed class udP {
        private static readonly string[] texts = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A", "#GETTING_DATA" };
        /// <summary>
        /// Codes pair with texts by position, so both arrays must keep the same order and length.
        /// </summary>
        private static readonly int[] codes = { 0x00, 0x07, 0x0F, 0x17, 0x1D, 0x24, 0x2A, 0x2B };
        /// <summary>The two values no criterion matches: #N/A and the value of data still being read.</summary>
        public static readonly udP L = new udP(6);
        public static readonly udP X = new udP(7);
        private int index;

        private udP(int index) { this.index = index; }

        public int T() { return codes[index]; }

        public override string ToString() { return texts[index]; }

        /// <summary>The error value a text names, or null.</summary>
        public static udP S(string text) {
            int found = Array.IndexOf(texts, text == null ? null : text.Trim().ToUpperInvariant());
            // Indexes 6 and 7 always give the shared L and X, so those two can be compared by
            // reference. Every other text gives a new instance. The text is trimmed and
            // upper-cased first, so " #n/a " finds #N/A.
            return found < 0 ? null : found == 6 ? L : found == 7 ? X : new udP(found);
        }
    }

    /// <summary>Reads values as text, booleans and numbers the way criteria compare them.</summary>
    internal static partial class FormulaChars {
        public static string y(object value) { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }

        public static bool o(string text) { return string.IsNullOrEmpty(text); }

        /// <summary>Parses TRUE/FALSE (ignoring case) into result[0].</summary>
        public static bool B(string text, bool[] result, bool strict, bool a, bool b, bool c, bool d) {
            string t = text == null ? "" : text.Trim();
            if (t.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || t.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) {
                // Only TRUE has four letters, so the length tells the two apart.
                result[0] = t.Length == 4;
                return true;
            }
            return false;
        }

        /// <summary>Reads a number (a double, or a text in invariant or current culture) into result[0].</summary>
        public static bool p(object value, double[] result, bool strict, bool a, bool b, bool c, bool d, bool e) {
            // Only these boxed types count as numbers; a short or byte falls to the string path
            // and gives false.
            if (value is double || value is int || value is long || value is decimal || value is float) {
                result[0] = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                return true;
            }
            string text = value as string;
            // Invariant culture is tried first, the current culture only when not strict.
            // result[0] may be written even when false is returned.
            return text != null && (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result[0])
                || (!strict && double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out result[0])));
        }
    }

    /// <summary>One shared string: its text, the text as read, and the formats of its runs.</summary>
    internal class SharedStringEntry {
        public string text;
        public string rawtext;
        public Hashtable formats = new Hashtable();
        private int codePage;

        public SharedStringEntry(int codePage) { this.codePage = codePage; }

        /// <summary>The cell text.</summary>
        public string dvq { get { return text ?? ""; } }

        /// <summary>The text with its runs' formatting, as RTF.</summary>
        public string d() {
            RtfWriter rtf = new RtfWriter(codePage);
            // Runs are numbered 0 to count inclusive; a number with no "t_" text is skipped.
            int count = formats.ContainsKey("count") ? int.Parse((string)formats["count"]) : 0;
            for (int k = 0; k <= count; k++) {
                string run = (string)formats["t_" + k];
                if (run == null) {
                    continue;
                }
                string font = (string)formats["rFont_" + k];
                string rgb = (string)formats["color_rgb_" + k];
                // The last six hex digits are red, green and blue, so "FFFF0000" gives 255, 0, 0.
                // Fewer than six digits means no color (-1).
                int color = rgb == null || rgb.Length < 6 ? -1 : rtf.AddColor(Convert.ToInt32(rgb.Substring(rgb.Length - 6, 2), 16),
                    Convert.ToInt32(rgb.Substring(rgb.Length - 4, 2), 16), Convert.ToInt32(rgb.Substring(rgb.Length - 2, 2), 16));
                string size = (string)formats["sz_" + k];
                rtf.AppendRun(run, font == null ? -1 : rtf.AddFont(font, 0), color, -1,
                    size == null ? 0 : (int)double.Parse(size, CultureInfo.InvariantCulture), On("b_" + k), On("i_" + k), On("strike_" + k),
                    On("outline_" + k), On("shadow_" + k), (string)formats["u_" + k], (string)formats["vertAlign_" + k]);
            }
            return rtf.Build();
        }

        private bool On(string key) {
            string value = (string)formats[key];
            // Anything but absent, "0" or "false" counts as on, so "1" and "true" both turn a
            // style on.
            return value != null && value != "0" && !value.Equals("false", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A push XML reader: text handed in with oN is cut into tags and text, which go to the handler as they complete
    /// (StartPrefixed, EndPrefixed, AppendText); the attributes of the last start tag are read with oo or by position.
    /// </summary>
    internal class SourceRecords : IDisposable {
        private uZQ handler;
        private object source;
        private StringBuilder pending = new StringBuilder();
        private List<string> names = new List<string>();
        private List<string> values = new List<string>();

        public SourceRecords(uZQ handler, object source) {
            this.handler = handler;
            this.source = source;
        }

        /// <summary>A setting "Name=value" (the reader keeps no content cache and raises no pending errors either way).</summary>
        public void Q(string setting) { }

        public void oF(bool value) { }

        public void m(bool value) { }

        public void oy(bool value) { }

        /// <summary>Reads the next piece of the part.</summary>
        public void oN(string text) {
            // An unfinished tag is kept in pending until a later piece completes it. So is
            // trailing text, which is only sent once a '<' follows it.
            pending.Append(text);
            string buffer = pending.ToString();
            int at = 0;
            while (at < buffer.Length) {
                if (buffer[at] != '<') {
                    int lt = buffer.IndexOf('<', at);
                    if (lt < 0) {
                        break;
                    }
                    handler.AppendText(buffer.Substring(at, lt - at));
                    at = lt;
                    continue;
                }
                // Comments end at "-->" and CDATA at "]]>", so a '>' inside them does not end the
                // tag early.
                string close = string.CompareOrdinal(buffer, at, "<!--", 0, 4) == 0 ? "-->" : string.CompareOrdinal(buffer, at, "<![CDATA[", 0, 9) == 0 ? "]]>" : ">";
                int end = buffer.IndexOf(close, at, StringComparison.Ordinal);
                if (end < 0) {
                    break;
                }
                Tag(buffer.Substring(at, end + close.Length - at));
                at = end + close.Length;
            }
            // Only what was handled is removed; the rest waits for the next piece.
            pending.Remove(0, at);
        }

        private void Tag(string tag) {
            if (tag.StartsWith("<![CDATA[")) {
                // 9 is the length of "<![CDATA[" and 12 adds the 3 of "]]>". The content goes out
                // without entity replacement.
                handler.AppendRawText(tag.Substring(9, tag.Length - 12));
                return;
            }
            // Processing instructions, comments and declarations send no event.
            if (tag.StartsWith("<?") || tag.StartsWith("<!")) {
                return;
            }
            if (tag.StartsWith("</")) {
                string endName = tag.Substring(2, tag.Length - 3).Trim();
                // The end-tag name keeps any prefix, the same as the start-tag name.
                handler.EndPrefixed("", endName, endName, false);
                return;
            }
            bool empty = tag.EndsWith("/>");
            // One character is cut for '<' plus one for '>' or two for "/>".
            string body = tag.Substring(1, tag.Length - (empty ? 3 : 2));
            int space = 0;
            while (space < body.Length && !char.IsWhiteSpace(body[space])) {
                space++;
            }
            string name = body.Substring(0, space);
            // Only start tags replace the attributes, so after an end tag oo still reads the last
            // start tag's.
            names.Clear();
            values.Clear();
            int n = space;
            while (n < body.Length) {
                int eq = body.IndexOf('=', n);
                if (eq < 0) {
                    break;
                }
                int quote = eq + 1;
                while (quote < body.Length && char.IsWhiteSpace(body[quote])) {
                    quote++;
                }
                // The character after '=' (past white space) is the quote, so single and double
                // quotes both work.
                int endQuote = body.IndexOf(body[quote], quote + 1);
                string attribute = body.Substring(n, eq - n).Trim();
                int colon = attribute.IndexOf(':');
                // The prefix is dropped except on namespace declarations: "r:id" is stored as
                // "id", while "xmlns:r" is kept whole.
                names.Add(colon < 0 || attribute.StartsWith("xmlns") ? attribute : attribute.Substring(colon + 1));
                values.Add(XmlText.sQ(body.Substring(quote + 1, endQuote - quote - 1)));
                n = endQuote + 1;
            }
            // A self-closing tag sends its start and then its end, with empty true on both.
            handler.StartPrefixed("", name, name, empty);
            if (empty) {
                handler.EndPrefixed("", name, name, true);
            }
        }

        /// <summary>The value of an attribute of the current tag ("" when it has none).</summary>
        public string oo(string name) {
            int index = names.IndexOf(name);
            return index < 0 ? "" : values[index];
        }

        public int GetCount() { return names.Count; }

        public string GetName(int index) { return names[index]; }

        public string GetValue(int index) { return values[index]; }

        public void Dispose() {
            // Any unfinished tag or text still held is dropped.
            pending.Length = 0;
        }
    }

    /// <summary>The events of the push XML reader.</summary>
    internal interface uZQ {
        void StartPrefixed(string ns, string name, string qualifiedName, bool empty);
        void EndPrefixed(string ns, string name, string qualifiedName, bool empty);
        void AppendText(string text);
        void AppendRawText(string text);
    }

    /// <summary>Told each piece of a part's text.</summary>
    internal interface ProgressListener {
        void Un(string text);
    }

    /// <summary>A workbook's sheet lookups.</summary>
    internal interface uZM {
        int GetSheetIdByName(string name);
        string GetSheetNameById(int id);
    }

    /// <summary>The size limits of a workbook's sheets.</summary>
    internal interface uZX {
        int MaxRows(int sheet);
        int MaxColumns(int sheet);
    }

    /// <summary>The cell access a formula of a workbook uses.</summary>
    internal interface uZL {
        object GetCellObject(int sheet, int row, int column);
        void SetCellText(int sheet, int row, int column, string text);
        void SetCellNumber(int sheet, int row, int column, int value);
        object GetArrayFormula(object[] reference);
        void SetSheetFormula(string name, string formula, string[] arguments);
    }

    internal abstract class LogComponent {
    }

    internal interface ILogTarget {
    }

    /// <summary>The workbook package (.xlsx zip) the part readers read; dul is the part writer attached last.</summary>
    internal class LogSession {
        internal LogWriterBase dul;
        internal ZipArchive Package;

        public LogSession(ZipArchive package) { Package = package; }

        /// <summary>Writes the whole part of that name to the attached writer.</summary>
        public void d(string name) {
            ZipArchiveEntry entry = Package.GetEntry(name);
            // With no such part, or no attached writer, nothing is written.
            if (entry == null || dul == null) {
                return;
            }
            using (Stream stream = entry.Open())
            using (MemoryStream bytes = new MemoryStream()) {
                stream.CopyTo(bytes);
                // The whole part goes out as one chunk at offset 0.
                dul.WriteChunk(bytes.ToArray(), name, 0, (int)bytes.Length);
            }
        }
    }

    internal class LogOptions : LogSession {
        public LogOptions(ZipArchive package) : base(package) { }

        /// <summary>A setting "Name=value" (events are always delivered to the listener; nothing goes to a file).</summary>
        public void Q(string setting) { }
    }

    /// <summary>
    /// Reads one part of the package in pieces: each TrySend hands the next piece of text to the listener, until the
    /// part ends.
    /// </summary>
    internal class PackagePartReader : LogWriterBase {
        private Stream stream;
        private long offset;

        public PackagePartReader(LogSession session) : base(session) {
        }

        public override void AttachTo(string outputName) {
            base.AttachTo(outputName);
            ZipArchiveEntry entry = Session.Package.GetEntry(outputName);
            if (entry == null) {
                // A missing part stops the attach with a QPX of code 553, and no stream is opened.
                throw new QPX(553, "The part could not be found in the workbook: " + outputName + ".");
            }
            stream = entry.Open();
        }

        public override bool TrySend() {
            if (stream == null) {
                return false;
            }
            // Pieces are read 8192 bytes at a time. The array is cut to the bytes read, so the
            // last piece holds exactly count bytes.
            byte[] data = new byte[8192];
            int count = stream.Read(data, 0, data.Length);
            if (count <= 0) {
                // After the end the stream is closed and set to null, so later calls return false
                // without reading.
                Finish();
                return false;
            }
            Array.Resize(ref data, count);
            WriteChunk(data, OutputName, offset, count);
            offset += count;
            return true;
        }

        /// <summary>Closes the part.</summary>
        public override void Finish() {
            if (stream != null) {
                stream.Dispose();
                stream = null;
            }
        }
    }

    internal class ByteBuffer {
        internal List<byte> Bytes = new List<byte>();

        public void Q(byte[] data) { Bytes.AddRange(data); }

        public byte[] S() { return Bytes.ToArray(); }
    }

    /// <summary>Cuts UTF-8 bytes into text: X() the text of the whole characters, T() the bytes of a character cut short.</summary>
    internal class ChunkReader {
        private byte[] bytes;
        private int complete;
        private bool read;

        public ChunkReader(ByteBuffer buffer) {
            bytes = buffer.Bytes.ToArray();
            complete = bytes.Length;
            int back = 0;
            // Continuation bytes (10xxxxxx) are counted back from the end, at most four, to find
            // the lead byte of the last character.
            while (back < 4 && back < bytes.Length && (bytes[bytes.Length - 1 - back] & 0xC0) == 0x80) {
                back++;
            }
            if (back < bytes.Length) {
                byte lead = bytes[bytes.Length - 1 - back];
                int length = lead >= 0xF0 ? 4 : lead >= 0xE0 ? 3 : lead >= 0xC0 ? 2 : 1;
                // If that character needs more bytes than are present, it is held back. For
                // example, an ending of E3 81 (a three-byte lead with one continuation) leaves
                // both bytes for T.
                if (length > back + 1) {
                    complete = bytes.Length - 1 - back;
                }
            }
        }

        /// <summary>
        /// True until X has been called once.
        /// </summary>
        public bool d() { return !read; }

        public string X() {
            read = true;
            return Encoding.UTF8.GetString(bytes, 0, complete);
        }

        public byte[] T() {
            byte[] rest = new byte[bytes.Length - complete];
            Array.Copy(bytes, complete, rest, 0, rest.Length);
            // Null, not an empty array, when every character was complete.
            return rest.Length == 0 ? null : rest;
        }
    }
}
