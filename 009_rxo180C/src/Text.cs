using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace rxo180C {
  /// <summary>String helpers of the runtime.</summary>
  internal static class WY {
    /// <summary>Null or empty.</summary>
    public static bool Ac(string value) { return string.IsNullOrEmpty(value); }

    /// <summary>Equal without regard to case; two nulls are equal.</summary>
    public static bool MM(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }

    /// <summary>"true"/"yes"/"1" or "false"/"no"/"0" (any case); anything else gives the default.</summary>
    public static bool F(string value, bool defaultValue) {
      // The value is trimmed and "on"/"off" are accepted as well, so " Yes " gives true.
      if (value == null) return defaultValue;
      string v = value.Trim().ToLowerInvariant();
      if (v == "true" || v == "yes" || v == "1" || v == "on") return true;
      if (v == "false" || v == "no" || v == "0" || v == "off") return false;
      return defaultValue;
    }

    /// <summary>The integer in the text, or the default.</summary>
    public static int u(string value, int defaultValue) {
      int result;
      // Parsing uses the invariant culture, so " 42 " gives 42, while "4.2" or an out-of-range
      // value gives the default.
      return value != null && int.TryParse(value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    /// <summary>The message of the innermost cause.</summary>
    public static string Wi(Exception ex) {
      while (ex.InnerException != null && string.IsNullOrEmpty(ex.Message)) ex = ex.InnerException;
      return ex.Message;
    }

    public static string Ak(string value) { return value == null ? null : value.Trim().ToLowerInvariant(); }
    public static string Ae(string value) { return value == null ? null : value.ToUpperInvariant(); }
    public static bool AM(char value) { return char.IsLetter(value); }

    /// <summary>Splits on a separator string, keeping empty pieces.</summary>
    public static string[] ML(string value, string separator) {
      // A null value gives an empty array here, whereas i() returns null for it.
      if (value == null) return new string[0];
      return value.Split(new string[] { separator }, StringSplitOptions.None);
    }

    /// <summary>Splits; trim trims the pieces, dropEmpty leaves out empty ones.</summary>
    public static string[] r(string value, bool trim, string separator, bool dropEmpty) {
      if (value == null) return new string[0];
      List<string> result = new List<string>();
      foreach (string piece in value.Split(new string[] { separator }, StringSplitOptions.None)) {
        string p = trim ? piece.Trim() : piece;
        if (dropEmpty && p.Length == 0) continue;
        result.Add(p);
      }
      return result.ToArray();
    }

    public static string[] m(string value, bool trim, string separator) { return r(value, trim, separator, true); }

    /// <summary>Splits on a character; quoted says whether quoted pieces keep the separator.</summary>
    public static string[] i(string value, bool trim, char separator, bool dropEmpty, bool quoted) {
      if (value == null) return null;
      List<string> result = new List<string>();
      StringBuilder piece = new StringBuilder();
      char quote = '\0';
      foreach (char c in value) {
        // Quote characters are dropped from the output, and only the same character closes a
        // quote. "a,\"b,c\",d" gives a, b,c and d; an unclosed quote keeps the rest in one piece.
        if (quoted && quote == '\0' && (c == '"' || c == '\'')) { quote = c; continue; }
        if (quoted && c == quote) { quote = '\0'; continue; }
        if (c == separator && quote == '\0') { Add(result, piece.ToString(), trim, dropEmpty); piece.Length = 0; continue; }
        piece.Append(c);
      }
      // The last piece is always added, so "a," gives "a" and "" unless dropEmpty is set.
      Add(result, piece.ToString(), trim, dropEmpty);
      return result.ToArray();
    }

    private static void Add(List<string> result, string piece, bool trim, bool dropEmpty) {
      string p = trim ? piece.Trim() : piece;
      if (!(dropEmpty && p.Length == 0)) result.Add(p);
    }

    public static string l(string value, string oldValue, string newValue) { return value == null ? null : value.Replace(oldValue, newValue); }

    /// <summary>Fills {0}, {1}, ... in the pattern.</summary>
    public static string MI(string pattern, object[] args) { return string.Format(CultureInfo.InvariantCulture, pattern, args); }

    /// <summary>
    /// A null or empty path gives false without touching the file system.
    /// </summary>
    public static bool Ai(string path) { return !string.IsNullOrEmpty(path) && File.Exists(path); }
    public static string AA(string path) { return string.IsNullOrEmpty(path) ? null : Path.GetExtension(path); }

    /// <summary>
    /// An encoding name the platform does not know makes GetEncoding throw.
    /// </summary>
    public static string x(byte[] bytes, int offset, int count, string encoding) { return Encoding.GetEncoding(encoding).GetString(bytes, offset, count); }

    /// <summary>Decodes the XML character references and the five named entities.</summary>
    public static string iH(string value) {
      if (value == null || value.IndexOf('&') < 0) return value;
      // HtmlDecode also decodes HTML named entities, not only the XML ones.
      return System.Net.WebUtility.HtmlDecode(value);
    }

    public static byte[] ix(string value) { return Encoding.UTF8.GetBytes(value); }
    public static byte[] iF(byte[] value) { using (var md5 = System.Security.Cryptography.MD5.Create()) return md5.ComputeHash(value); }
    /// <summary>
    /// Two lowercase hex digits per byte: a 16-byte MD5 hash gives 32 characters.
    /// </summary>
    public static string iL(byte[] value) { return BitConverter.ToString(value).Replace("-", "").ToLowerInvariant(); }
    public static string[] ic(string[] value) { return value; }
  }

  /// <summary>Case-insensitive compare and substrings.</summary>
  internal static class Nkk {
    public static bool X(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }
    public static string m(string value, int start) { return value.Substring(start); }
    /// <summary>
    /// The end index is exclusive: o("abcdef", 1, 4) gives "bcd".
    /// </summary>
    public static string o(string value, int start, int end) { return value.Substring(start, end - start); }
  }

  /// <summary>Message of an exception for an error text.</summary>
  internal static class Nal {
    public static string T(Exception ex) { return WY.Wi(ex); }
  }

  /// <summary>Array copy.</summary>
  internal static class NVl {
    public static void b(Array source, int sourceIndex, Array target, int targetIndex, int count) { Array.Copy(source, sourceIndex, target, targetIndex, count); }
  }

  /// <summary>The platform's path separator.</summary>
  internal static class NVQ {
    public static string r() { return Path.DirectorySeparatorChar.ToString(); }
  }

  /// <summary>Message formatting.</summary>
  internal static class Yt {
    /// <summary>
    /// With no arguments the format is returned untouched, so braces in it need no escaping.
    /// </summary>
    public static string T(string format, params object[] args) { return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args); }
  }

  /// <summary>An operation failure with its error code.</summary>
  internal class Ol : Exception {
    public readonly string Code;
    public Ol(string code, string message) : base(message) { Code = code; }
    public Ol(string code, string message, Exception cause) : base(message, cause) { Code = code; }
    /// <summary>
    /// With a null argument the message is used unformatted.
    /// </summary>
    public Ol(string code, string message, object argument) : base(argument == null ? message : string.Format(CultureInfo.InvariantCulture, message, argument)) { Code = code; }
  }

  /// <summary>Provider errors: E wraps, P builds a numbered one, w builds one with a message.</summary>
  internal static class OxG {
    public static Exception E(Exception ex) { return com.cdata.util.ExceptionHelper.Wrap(ex); }
    public static Exception P(int code) {
      if (code == 240) return new InvalidOperationException("The Connection property has not been initialized.");
      return com.cdata.util.ExceptionHelper.Create(code);
    }
    public static Exception w(int code, string message) { return new com.cdata.util.ProviderException(message, null); }
  }
}
