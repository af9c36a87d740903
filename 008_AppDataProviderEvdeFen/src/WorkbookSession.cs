using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace App.DataProvider.EvdeFen {
    /// <summary>A workbook given as a stream (read once).</summary>
    internal class StreamSource {
        internal Stream Stream;

        public StreamSource(Stream stream) { Stream = stream; }

        public static explicit operator StreamSource(Stream stream) { return new StreamSource(stream); }
    }

    internal abstract class SessionBase {
    }

    /// <summary>What a workbook session is told besides cell values (headers, images, merged ranges, zoom).</summary>
    internal interface IDatabaseSession {
        void WriteHeaderRow(int row, string[] values);
        void WriteImage(byte[] data, string name, long offset, int index);
        void WriteFlagRow(string[] values, bool[] flags);
        void WriteMergedRange(string range, int row, int column, string value, bool[] flags);
        void WriteHiddenFlags(int index, bool[] flags);
        void SetZoom(int zoom);
    }

    /// <summary>The open workbook package of a session: GY(path)/C(stream) name it, GY() opens it.</summary>
    internal class ConnectionCore : IDisposable {
        private IDatabaseSession owner;
        private object syncRoot;
        private Stream stream;
        private bool ownsStream;
        internal ZipArchive Package;
        internal LogOptions Session;

        public ConnectionCore(IDatabaseSession owner, object syncRoot) {
            this.owner = owner;
            this.syncRoot = syncRoot;
        }

        /// <summary>
        /// Opens the file here so that GY() only wraps the stream; this session owns the stream and
        /// closes it on Dispose.
        /// </summary>
        public void GY(string path) {
            stream = File.OpenRead(path);
            ownsStream = true;
        }

        /// <summary>
        /// The caller's stream stays the caller's: neither the archive nor Dispose closes it.
        /// </summary>
        public void C(StreamSource source) {
            stream = source.Stream;
            ownsStream = false;
        }

        public void GY() {
            // leaveOpen is the opposite of ownsStream, so disposing the archive closes a file
            // opened by GY(path) but leaves a caller's stream open. GY(path) or C(source) must
            // come first, or there is no stream to wrap.
            Package = new ZipArchive(stream, ZipArchiveMode.Read, !ownsStream);
            Session = new LogOptions(Package);
        }

        /// <summary>Whether a part is still being read in the background (parts are read on demand, so never).</summary>
        public bool Gb() { return false; }

        public void Gs() { }

        public void Dispose() {
            if (Package != null) {
                Package.Dispose();
                Package = null;
            }
            // Needed when GY(path) ran but GY() never built the package; otherwise the archive has
            // already closed this stream, and a second Dispose of it does nothing more.
            if (ownsStream && stream != null) {
                stream.Dispose();
            }
            // Clearing the field makes a second Dispose a no-op.
            stream = null;
        }
    }

    /// <summary>A part of the workbook a reader or table works on.</summary>
    internal interface IQuerySource {
        ConnectionCore Core { get; }
        string Part { get; }
        /// <summary>Names the part (a sheet's path in the package).</summary>
        void cO(string part);
    }

    internal class TableQuery : IQuerySource {
        private ConnectionCore core;
        private string part;

        public TableQuery(ConnectionCore core) { this.core = core; }

        public ConnectionCore Core { get { return core; } }
        public string Part { get { return part; } }
        public void cO(string part) { this.part = part; }

        /// <summary>Reads a whole part through its reader.</summary>
        internal static void ReadAll(XmlPartHandler reader) {
            // Each TrySend feeds one piece of the part to the reader, so the loop only ends once
            // the whole part has been read.
            while (reader.package.TrySend()) {
            }
        }
    }

    /// <summary>The query of a sheet, read row by row.</summary>
    internal class FilteredQuery : TableQuery {
        public FilteredQuery(ConnectionCore core) : base(core) { }
    }

    /// <summary>The workbook part: sheet relation ids (S), defined names (o), the 1904 date system (Q).</summary>
    internal class ScalarReader {
        private IQuerySource query;
        private object syncRoot;
        private WorkbookPartReader workbook;

        public ScalarReader(IQuerySource query, object syncRoot) {
            this.query = query;
            this.syncRoot = syncRoot;
        }

        public void W() {
            // Core.Session only exists after ConnectionCore.GY() has opened the package, so W()
            // must come after it.
            workbook = new WorkbookPartReader(new PackagePartReader(query.Core.Session), query.Core);
            TableQuery.ReadAll(workbook);
        }

        /// <summary>The relation id of a sheet ("" when there is no such sheet).</summary>
        public string S(string sheet) {
            // A sheet that is not in the workbook yields "" rather than an exception, so callers
            // test the result for empty.
            try {
                return workbook.GetRelationId(sheet);
            } catch (QPX) {
                return "";
            }
        }

        public string o(string name) { return workbook.ResolveDefinedName(name); }

        public bool Q() { return workbook.Is1904(); }

        /// <summary>The workbook's sheet limits.</summary>
        public uZX u() { return workbook; }

        public void ED() { workbook.Close(); }
    }

    /// <summary>The workbook's relationships: C(relation id) gives the part path.</summary>
    internal class NumberFormatTable {
        private IQuerySource query;
        private RelationshipsReader relationships;

        public NumberFormatTable(IQuerySource query, object syncRoot) { this.query = query; }

        public void W() {
            relationships = new RelationshipsReader(new PackagePartReader(query.Core.Session), query.Core);
            TableQuery.ReadAll(relationships);
        }

        public string C(string relationId) { return relationships.GetTargetPath(relationId); }

        public void ED() { relationships.Close(); }
    }

    /// <summary>The shared strings: d(index) gives one (a workbook may have none).</summary>
    internal class StyleTable {
        private IQuerySource query;
        private SharedStringsReader strings;

        public StyleTable(IQuerySource query, object syncRoot) { this.query = query; }

        public void W() {
            // Without this part, strings stays null: d() is only usable when the package has it,
            // and ED() then skips the close.
            if (query.Core.Package.GetEntry("xl/sharedStrings.xml") != null) {
                strings = new SharedStringsReader(new PackagePartReader(query.Core.Session), query.Core);
                TableQuery.ReadAll(strings);
            }
        }

        public string d(int index) { return strings.GetSharedString(index); }

        public void ED() {
            if (strings != null) {
                strings.Close();
            }
        }
    }

    /// <summary>What a sheet reader tells the sheet writer: row starts and ends, cells, column types and bounds.</summary>
    internal interface ISheetWriter {
        void SkipToRow(int row);
        void CommitRow(int row);
        void WriteCell(int row, int column, object value, string style, string type);
        void WriteCellType(int column, string style);
        void SetBounds(int startRow, int columnCount, int firstColumn, int padding);
    }

    /// <summary>Takes the rows a sheet writer makes.</summary>
    internal interface IRowSink {
        void Initialize(int startRow, int columnCount, int firstColumn, int padding);
        void WriteRow(object[] row);
        void SetColumnType(int column, object type);
    }

    /// <summary>
    /// Reads a sheet part piece by piece and tells the sheet writer each row (1-based), its cells (column 1 = A) with
    /// their raw value, style index and type, and the sheet's dimension as bounds. B() reads until a row is complete.
    /// </summary>
    internal class TableWriter : uZQ, ProgressListener {
        private IQuerySource query;
        private object syncRoot;
        private ISheetWriter writer;
        private PackagePartReader package;
        private SourceRecords reader;
        private StringBuilder text = new StringBuilder();
        private bool capturing;
        private int row;
        private int column;
        private string style;
        private string type;
        private int rowsDone;
        private uZX limits;

        public TableWriter(IQuerySource query, object syncRoot, ISheetWriter writer) {
            this.query = query;
            this.syncRoot = syncRoot;
            this.writer = writer;
        }

        /// <summary>The workbook's sheet limits.</summary>
        public void Q(uZX limits) { this.limits = limits; }

        /// <summary>Reads on until a row is complete; false at the end of the sheet.</summary>
        public bool B() {
            // Built on the first call, so cO(part) and Q(limits) must come before the first B();
            // the dimension check reads the limits while parsing.
            if (package == null) {
                package = new PackagePartReader(query.Core.Session);
                package.SetListener(this);
                reader = new SourceRecords(this, query.Core);
                package.AttachTo(query.Part);
            }
            // One piece can hold several rows, so a single B() may commit more than one row; it
            // still returns true as long as at least one was committed.
            int before = rowsDone;
            while (rowsDone == before && package.TrySend()) {
            }
            return rowsDone > before;
        }

        public void ED() {
            if (package != null) {
                package.Finish();
            }
        }

        public void Un(string piece) { reader.oN(piece); }

        public void StartPrefixed(string ns, string name, string qualifiedName, bool empty) {
            // Drops any namespace prefix: "x:row" becomes "row". With no colon, IndexOf gives -1,
            // so the whole name is kept.
            name = name.Substring(name.IndexOf(':') + 1);
            if (name == "row") {
                row = TokenText.J(reader.oo("r"));
                writer.SkipToRow(row);
            } else if (name == "c") {
                // The writer takes columns from 1, hence the +1 on X's result.
                column = XmlText.X(reader.oo("r")) + 1;
                // A cell without t is a number, the SpreadsheetML default, and a cell without s
                // has no style.
                type = TokenText.XQ(reader.oo("t")) ? "n" : reader.oo("t");
                style = TokenText.XQ(reader.oo("s")) ? null : reader.oo("s");
                // Cleared at every cell, so a cell with no v or t text adds nothing to the text,
                // and nothing carries over from the previous cell.
                text.Length = 0;
            } else if (name == "v" || name == "t") {
                // Both a cell value (v) and inline string text (t) are captured. Several t runs in
                // one cell are joined, because the text is only cleared when a new cell starts.
                capturing = true;
            } else if (name == "dimension") {
                int[] bounds = CellAddressing.ParseRange(reader.oo("ref"));
                // With no limits, the dimension is always passed on; otherwise it is dropped when
                // its column count is more than one past MaxColumns(0).
                if (limits == null || bounds[1] <= limits.MaxColumns(0) + 1) {
                    writer.SetBounds(bounds[0], bounds[1], bounds[2], bounds[3]);
                }
            }
        }

        public void EndPrefixed(string ns, string name, string qualifiedName, bool empty) {
            name = name.Substring(name.IndexOf(':') + 1);
            if (name == "v" || name == "t") {
                capturing = false;
            } else if (name == "c") {
                // Cells with no text are never written, so a cell that only has a style does not
                // reach the writer.
                if (text.Length > 0) {
                    // The writer sees inline strings under the same type as "str" cells.
                    writer.WriteCell(row, column, XmlText.sQ(text.ToString()), style, "inlineStr".Equals(type) ? "str" : type);
                }
            } else if (name == "row") {
                // Committing here, and counting with rowsDone, is what ends B()'s read loop.
                writer.CommitRow(row);
                rowsDone++;
            }
        }

        public void AppendText(string value) {
            // Text outside v and t, such as a formula's f, is dropped.
            if (capturing) {
                text.Append(value);
            }
        }

        public void AppendRawText(string value) { AppendText(value); }
    }
}
