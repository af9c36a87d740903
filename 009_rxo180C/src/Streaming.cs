using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace rxo180C {
  /// <summary>State and buffer size of the zip reader: g is the state (1 idle, 3 extracting), c the chunk size.</summary>
  internal class Nla {
    /// <summary>
    /// Read buffer size for C(name), so each chunk handed on is at most this many bytes. A
    /// 40000-byte entry read in full buffers arrives as 16384, 16384 and 7232 bytes, at positions
    /// 0, 16384 and 32768.
    /// </summary>
    internal const int c = 16384;
    /// <summary>
    /// A new reader starts idle; w(), Re() and C() all return it to 1.
    /// </summary>
    internal int g = 1;
    /// <summary>Resets after a failed extraction.</summary>
    internal void w() { g = 1; }
  }

  /// <summary>An archive entry: P() gives its name.</summary>
  internal sealed class NlD {
    private readonly string name;
    internal NlD(string name) { this.name = name; }
    public string P() { return name; }
  }

  /// <summary>The open stream of an archive entry: cR reads (0 at the end), ee closes.</summary>
  internal sealed class NDb {
    private readonly ZipArchiveEntry entry;
    private Stream stream;
    internal int brk;
    internal NDb(ZipArchiveEntry entry) { this.entry = entry; }
    public int cR(byte[] buffer, int offset, int count) {
      // The entry is opened on the first read, so listing entries in X() opens no streams.
      if (stream == null) stream = entry.Open();
      return stream.Read(buffer, offset, count);
    }
    public void o(bool finished) { }
    /// <summary>
    /// Setting the stream back to null means a later cR opens the entry again from its start.
    /// </summary>
    public void ee() { if (stream != null) { stream.Dispose(); stream = null; } }
  }

  /// <summary>Base of the part readers that receive extracted data.</summary>
  internal abstract class NDf {
  }

  /// <summary>
  /// Zip reader of the streaming .xlsx reader, over System.IO.Compression. RA(path) or nF(stream)
  /// opens the archive; C(name) extracts an entry and hands its bytes in chunks to the part reader
  /// (bqa.cc); X() lists the entries, B holds them, T their streams, RW(i) selects one.
  /// </summary>
  internal class Nlt : Nla, IDisposable {
    private readonly object owner;
    private readonly object syncRoot;
    private ZipArchive archive;
    internal bool bpu;
    internal CbD bqa;
    internal NVt B = new NVt();
    internal NVt T = new NVt();
    private int selected = -1;

    public Nlt(object owner, object lockObject) {
      this.owner = owner;
      this.syncRoot = lockObject;
    }

    /// <summary>Opens the archive file.</summary>
    public void RA(string path) {
      // The whole file is read into memory, so the file is not held open after this returns.
      byte[] data = File.ReadAllBytes(path);
      nF(new MemoryStream(data));
    }

    /// <summary>Prepares an extraction of the selected entry.</summary>
    public void RA() { g = 3; }

    /// <summary>Opens the archive held by a stream (the stream is copied, so the caller's position is kept).</summary>
    public void nF(Stream source) {
      MemoryStream copy = new MemoryStream();
      // A stream that cannot seek is copied from wherever it stands, and its position cannot be
      // restored.
      long position = source.CanSeek ? source.Position : 0;
      // Rewinding makes the copy hold the whole archive even if the caller had already read part
      // of it.
      if (source.CanSeek) source.Position = 0;
      source.CopyTo(copy);
      if (source.CanSeek) source.Position = position;
      // CopyTo leaves the copy at its end, so it is rewound before the archive reads it.
      copy.Position = 0;
      archive = new ZipArchive(copy, ZipArchiveMode.Read);
      X();
    }

    /// <summary>The entries of the archive.</summary>
    public NVt X() {
      // Both lists are rebuilt together, so index i in B always names the entry whose stream is
      // index i in T.
      B = new NVt();
      T = new NVt();
      foreach (ZipArchiveEntry entry in archive.Entries) {
        B.Add(new NlD(entry.FullName));
        T.Add(new NDb(entry));
      }
      return B;
    }

    /// <summary>Whether an entry name matches a pattern ('*' any run).</summary>
    public bool F(string name, string pattern, bool caseSensitive) {
      string regex = "^" + System.Text.RegularExpressions.Regex.Escape(pattern).Replace("\\*", ".*") + "$";
      return System.Text.RegularExpressions.Regex.IsMatch(name, regex, caseSensitive ? System.Text.RegularExpressions.RegexOptions.None : System.Text.RegularExpressions.RegexOptions.IgnoreCase);
    }

    public void RW(int index) { selected = index; }

    /// <summary>Ends the extraction of the selected entry.</summary>
    public void Re() { selected = -1; g = 1; }

    /// <summary>Extracts the entry of a name, handing its bytes to the part reader; a missing entry gives nothing.</summary>
    public void C(string name) {
      // With no archive open, or no name given, the part reader is never called.
      if (archive == null || string.IsNullOrEmpty(name)) return;
      ZipArchiveEntry entry = archive.GetEntry(name);
      if (entry == null) return;
      byte[] buffer = new byte[c];
      long position = 0;
      // The using block closes the entry stream even when the part reader throws.
      using (Stream input = entry.Open()) {
        int count;
        while ((count = input.Read(buffer, 0, buffer.Length)) > 0) {
          // Each chunk is a fresh array of exactly count bytes, so the part reader may keep it
          // after the buffer is refilled.
          byte[] chunk = new byte[count];
          Array.Copy(buffer, chunk, count);
          // position is the offset of this chunk's first byte within the entry. It advances even
          // when no part reader is set.
          if (bqa != null) bqa.cc(chunk, name, position, count);
          position += count;
        }
      }
    }

    /// <summary>Aborts a running extraction.</summary>
    public void C() { g = 1; }

    /// <summary>Whether an extraction is still running.</summary>
    public bool V() { return false; }

    /// <summary>Reports an archive error.</summary>
    public void E(Exception ex) { throw new Ol("ZipException", ex.Message, ex); }

    /// <summary>Takes a configuration setting (name=value); the progress-event settings are how this reader always works.</summary>
    public string m(string setting) { return ""; }

    public void Dispose() {
      // The archive field is cleared, so a second Dispose does nothing and a later C(name) returns
      // without reading.
      if (archive != null) { archive.Dispose(); archive = null; }
    }
  }

  /// <summary>Receives the elements and text the XML readers find.</summary>
  internal interface CY {
    void g(string uri, string name, string qualifiedName, bool isEmpty);
    void M(string uri, string name, string qualifiedName, bool isEmpty);
    void Oe(string text);
  }

  /// <summary>
  /// Push XML reader: IQ takes text in any pieces and raises the element start (g), end (M, also
  /// for empty elements) and text (Oe) events as tags complete. During g, i() counts the
  /// attributes, E(i)/S(i) give their names and raw values, Id(name) the value of a name.
  /// </summary>
  internal class Oep : IDisposable {
    private readonly CY handler;
    private readonly StringBuilder pending = new StringBuilder();
    private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

    public Oep(CY handler) { this.handler = handler; }

    public string IC(string setting) { return ""; }
    public void C(bool value) { }
    public void b(bool value) { }

    public void IQ(string text) {
      // New text is joined to what was left over, so a tag split across calls completes when the
      // rest arrives. "<ro" followed by "w r=\"1\">" raises one start of row.
      pending.Append(text);
      string buffer = pending.ToString();
      int position = 0;
      while (position < buffer.Length) {
        int open = buffer.IndexOf('<', position);
        // Text after the last tag is raised only once a later '<' arrives, so it stays pending
        // until then.
        if (open < 0) break;
        // Text is handed on raw; entities are not decoded here.
        if (open > position) handler.Oe(buffer.Substring(position, open - position));
        int close = buffer.IndexOf('>', open);
        // An unfinished tag is kept from its '<' onward, while the text before it has already been
        // raised.
        if (close < 0) { position = open; pending.Length = 0; pending.Append(buffer.Substring(position)); return; }
        Tag(buffer.Substring(open + 1, close - open - 1));
        position = close + 1;
      }
      pending.Length = 0;
      if (position < buffer.Length) pending.Append(buffer.Substring(position));
    }

    private void Tag(string tag) {
      // Declarations, processing instructions, comments and CDATA raise no events.
      if (tag.Length == 0 || tag[0] == '?' || tag[0] == '!') return;
      // Both name arguments carry the tag name with any prefix, and the uri is always empty.
      if (tag[0] == '/') { string end = tag.Substring(1).Trim(); handler.M("", end, end, false); return; }
      bool empty = tag.EndsWith("/");
      if (empty) tag = tag.Substring(0, tag.Length - 1);
      // The attribute list is replaced at every start tag. i(), E and S describe the latest start
      // tag until the next one.
      string name = Split(tag, attributes);
      handler.g("", name, name, empty);
      // An empty element raises a start and then an end, both with isEmpty true.
      if (empty) handler.M("", name, name, true);
    }

    /// <summary>Splits a start tag into its name and attributes.</summary>
    internal static string Split(string tag, List<KeyValuePair<string, string>> attributes) {
      attributes.Clear();
      int i = 0;
      while (i < tag.Length && !char.IsWhiteSpace(tag[i])) i++;
      string name = tag.Substring(0, i);
      while (i < tag.Length) {
        while (i < tag.Length && char.IsWhiteSpace(tag[i])) i++;
        int eq = tag.IndexOf('=', i);
        // Attribute parsing stops at the first remaining piece with no '='.
        if (eq < 0) break;
        string key = tag.Substring(i, eq - i).Trim();
        int q = eq + 1;
        while (q < tag.Length && char.IsWhiteSpace(tag[q])) q++;
        if (q >= tag.Length) break;
        // Whatever character follows '=' is taken as the quote.
        char quote = tag[q];
        int endQuote = tag.IndexOf(quote, q + 1);
        // A missing closing quote makes the value run to the end of the tag.
        if (endQuote < 0) endQuote = tag.Length;
        attributes.Add(new KeyValuePair<string, string>(key, tag.Substring(q + 1, endQuote - q - 1)));
        i = endQuote + 1;
      }
      return name;
    }

    public int i() { return attributes.Count; }
    public string E(int index) { return Local(attributes[index].Key); }
    public string S(int index) { return attributes[index].Value; }

    /// <summary>The raw value of an attribute (the namespace prefix of its name ignored), or null.</summary>
    public string Id(string name) {
      foreach (KeyValuePair<string, string> attribute in attributes)
        if (attribute.Key == name || Local(attribute.Key) == name) return attribute.Value;
      return null;
    }

    /// <summary>
    /// Only the text after the first colon is kept.
    /// </summary>
    private static string Local(string name) { int colon = name.IndexOf(':'); return colon < 0 ? name : name.Substring(colon + 1); }

    public void Dispose() { pending.Length = 0; attributes.Clear(); }
  }

  /// <summary>
  /// Tag splitter of the sheet reader: like Oep, but hands each attribute to the sheet handler's
  /// My(name, value) right after the element start.
  /// </summary>
  internal sealed class CuC {
    private readonly Cba handler;
    private readonly StringBuilder pending = new StringBuilder();
    private readonly List<KeyValuePair<string, string>> attributes = new List<KeyValuePair<string, string>>();

    public CuC(Cba handler, object lockObject) { this.handler = handler; }
    public void F(bool value) { }
    public void K(bool value) { }

    public void h(string text) {
      pending.Append(text);
      string buffer = pending.ToString();
      int position = 0;
      while (position < buffer.Length) {
        int open = buffer.IndexOf('<', position);
        if (open < 0) break;
        if (open > position) handler.Oe(buffer.Substring(position, open - position));
        int close = buffer.IndexOf('>', open);
        if (close < 0) { pending.Length = 0; pending.Append(buffer.Substring(open)); return; }
        string tag = buffer.Substring(open + 1, close - open - 1);
        position = close + 1;
        if (tag.Length == 0 || tag[0] == '?' || tag[0] == '!') continue;
        if (tag[0] == '/') { string end = tag.Substring(1).Trim(); handler.M("", end, end, false); continue; }
        bool empty = tag.EndsWith("/");
        if (empty) tag = tag.Substring(0, tag.Length - 1);
        string name = Oep.Split(tag, attributes);
        handler.g("", name, name, empty);
        // My gets the full key with its prefix, unlike Oep.E, which strips it.
        foreach (KeyValuePair<string, string> attribute in attributes) handler.My(attribute.Key, attribute.Value);
        if (empty) handler.M("", name, name, true);
      }
      pending.Length = 0;
      if (position < buffer.Length) pending.Append(buffer.Substring(position));
    }

    /// <summary>Ends the input.</summary>
    public void V() { pending.Length = 0; }
  }

  /// <summary>Receives the cells of a sheet from the sheet reader.</summary>
  internal interface CIN {
    void cO(int firstColumn, int lastColumn, int firstRow, int lastRowIndex);
    void MH(int column, string style);
    void Q(int rowIndex, int column, object value, string style, string type);
    void sd(int rowIndex);
    void sl(int rowIndex);
  }

  /// <summary>Receives the rows of a sheet: cn the bounds, Mz a column's format, sk a row.</summary>
  internal interface CIS {
    void cn(int c, int d, int e, int f);
    void Mz(int column, object format);
    void sk(object[] row);
  }

  /// <summary>Map helpers of the part readers: m puts, q gets.</summary>
  internal static class NaD {
    internal static void m(object map, string key, object value) { ((NkO)map).u(key, value); }
    internal static object q(object map, string key) { return ((NkO)map).V(key); }
  }

  /// <summary>Text helpers of the part readers: q is-empty, G splits, h decodes UTF-8.</summary>
  internal static class Naf {
    internal static bool q(string value) { return string.IsNullOrEmpty(value); }
    /// <summary>
    /// Empty pieces are kept: "a,,b" gives three pieces.
    /// </summary>
    internal static string[] G(string value, string separator) { return value.Split(new string[] { separator }, StringSplitOptions.None); }
    internal static string h(byte[] bytes) { return Encoding.UTF8.GetString(bytes); }
  }
}
