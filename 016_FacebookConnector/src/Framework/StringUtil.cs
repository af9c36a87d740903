using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace FacebookConnector {
  /// <summary>String helpers of the operations.</summary>
  internal static class StringUtil {
    public static bool wb(string value) { return string.IsNullOrEmpty(value); }

    /// <summary>URL-encodes a value.</summary>
    public static string wc(string value) { return value == null ? "" : Uri.EscapeDataString(value); }

    public static string wL(string value) { return value == null ? "" : value.Trim(); }

    public static string wh(string value) { return value == null ? "" : value.ToLowerInvariant(); }

    public static bool id(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

    public static string ia(string value, string defaultValue) { return wb(value) ? defaultValue : value; }

    public static string @is(string format, params object[] args) { return string.Format(format, args); }

    public static byte[] FU(string value) { return Encoding.UTF8.GetBytes(value ?? ""); }

    public static string FP(byte[] value) { return Encoding.UTF8.GetString(value); }

    public static string XR(Exception ex) { return ex == null ? "" : ex.Message; }

    public static bool s(string value, bool defaultValue) {
      if (wb(value)) {
        return defaultValue;
      }
      // Case and surrounding blanks are ignored, so " Yes " is true. Unrecognised text gives the
      // default.
      string v = value.Trim().ToLowerInvariant();
      if (v == "true" || v == "t" || v == "1" || v == "yes") {
        return true;
      }
      if (v == "false" || v == "f" || v == "0" || v == "no") {
        return false;
      }
      return defaultValue;
    }

    public static double H(string value, double defaultValue) {
      double result;
      // Invariant culture: "1.5" reads as 1.5 on every machine, while "1,5" fails and gives the
      // default.
      return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    public static string H(string value, string oldValue, string newValue) { return value == null ? null : value.Replace(oldValue, newValue); }

    public static double K(string value, int defaultValue) { return H(value, (double)defaultValue); }

    public static bool wI(string value) {
      double result;
      return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
    }

    public static TokenBuffer z(string value, TokenBuffer defaultValue) {
      try {
        return TokenBuffer.p(value, false, true);
      } catch (FormatException) {
        return defaultValue;
      }
    }

    /// <summary>Splits on a separator; trim drops the blanks around each part.</summary>
    public static string[] l(string value, bool trim, char separator) {
      if (wb(value)) {
        return new string[0];
      }
      string[] parts = value.Split(separator);
      // The trim test sits in the loop condition, so without trim the loop never runs. Empty parts
      // are kept, so "a,,b" gives three parts.
      for (int i = 0; trim && i < parts.Length; i++) {
        parts[i] = parts[i].Trim();
      }
      return parts;
    }

    public static string[] iq(string value, bool trim) { return l(value, trim, ','); }

    /// <summary>
    /// Null is treated as empty, which yields one empty element, not an empty array.
    /// </summary>
    public static string[] iB(string value, string separator) { return (value ?? "").Split(new string[] { separator }, StringSplitOptions.None); }

    public static ValueList<string> FD(string[] values) {
      ValueList<string> list = new ValueList<string>();
      list.AddRange(values);
      return list;
    }

    public static string Fe(string[] values) { return string.Join(",", values ?? new string[0]); }

    /// <summary>The extension of a file path, with its dot.</summary>
    public static string b(string path) { return System.IO.Path.GetExtension(path) ?? ""; }

    public static byte[] GY(byte[] value, int offset, int length) {
      byte[] part = new byte[length];
      // Throws when offset plus length runs past the source.
      Array.Copy(value, offset, part, 0, length);
      return part;
    }

    /// <summary>Hex text of the first length bytes.</summary>
    public static string M(byte[] value, int length, bool upperCase) {
      StringBuilder hex = new StringBuilder();
      // A length beyond the array is capped at the array's length.
      for (int i = 0; i < length && i < value.Length; i++) {
        hex.Append(value[i].ToString(upperCase ? "X2" : "x2"));
      }
      return hex.ToString();
    }

    /// <summary>Copies every value of one record into another; keepExisting skips names already set.</summary>
    public static void GE(EntityRecord source, EntityRecord target, bool keepExisting) {
      // The snapshot lets source and target be the same record.
      foreach (KeyValuePair<string, List<string>> entry in source.I().ToArray()) {
        if (keepExisting && target.H(entry.Key) > 0) {
          continue;
        }
        // The name is cleared first and then appended to, so the target ends with exactly the
        // source's values: a=[9] becomes a=[1,2].
        target.Di(entry.Key);
        foreach (string value in entry.Value) {
          target.rB(entry.Key + "#", value);
        }
      }
    }

    /// <summary>Sets the paths where the JSON processor finds error messages and codes.</summary>
    public static void I(EntityRecord record, string[] messagePaths, string[] codePaths, string[] duplicateCodePaths, string[] codeValues, string compare, string[] a, string[] b, string format) {
      record.rB("ErrorMessagePaths", Fe(messagePaths));
      record.rB("ErrorCodePaths", Fe(codePaths));
    }
  }

  internal static class StringSlicer {
    /// <summary>The text from start up to (not including) end.</summary>
    public static string t(string value, int start, int end) {
      // The end is capped at the length, so t("abcdef", 2, 10) gives "cdef".
      if (end > value.Length) {
        end = value.Length;
      }
      return end <= start ? "" : value.Substring(start, end - start);
    }

    public static string I(string value, int start) { return start >= value.Length ? "" : value.Substring(start); }

    public static bool M(string a, string b) { return StringUtil.id(a, b); }
  }

  internal static class HashEncoder {
    /// <summary>Encodes bytes as lowercase hex text (mode 8), returned as bytes.</summary>
    public static byte[] L(byte[] value, int mode) { return Encoding.ASCII.GetBytes(StringUtil.M(value, value.Length, false)); }
  }

  /// <summary>Names the field types of DbType codes.</summary>
  internal static class FieldTypes {
    public static string j(int dbType) {
      switch ((System.Data.DbType)dbType) {
        case System.Data.DbType.Date: return "date";
        case System.Data.DbType.DateTime: return "datetime";
        case System.Data.DbType.Boolean: return "boolean";
        case System.Data.DbType.Int16:
        case System.Data.DbType.Int32:
        case System.Data.DbType.Int64: return "integer";
        case System.Data.DbType.Double:
        case System.Data.DbType.Decimal: return "double";
        // Every type not listed, such as Single, is named "string".
        default: return "string";
      }
    }
  }

  /// <summary>A point in time (UTC) read from text or a Unix timestamp.</summary>
  internal class TokenBuffer {
    private DateTime value;

    public TokenBuffer() : this(DateTime.UtcNow) {
    }

    private TokenBuffer(DateTime value) { this.value = value; }

    public static TokenBuffer P() { return new TokenBuffer(DateTime.UtcNow); }

    public static TokenBuffer p(string text, bool a, bool b) {
      if (StringUtil.wb(text)) {
        throw new FormatException("No date given.");
      }
      double seconds;
      if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) {
        // Plain numbers are read as Unix seconds before any date format is tried, and the fraction
        // is dropped, so "86400.9" is exactly one day after the epoch.
        return E((long)seconds, true);
      }
      // A trailing offset like "+0200" is rewritten to "+02:00", so "T10:00:00+0200" parses and is
      // stored as 08:00 UTC.
      text = Regex.Replace(text.Trim(), "([+-]\\d\\d)(\\d\\d)$", "$1:$2");
      // Text with no offset is taken as UTC, not local time.
      return new TokenBuffer(DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
    }

    public TokenBuffer h(string text, bool a, bool b) { return p(text, a, b); }

    public TokenBuffer Y(string text) { return p(text, false, true); }

    public static TokenBuffer n(string text, string format) {
      return new TokenBuffer(DateTime.ParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal));
    }

    public static TokenBuffer E(long seconds, bool utc) { return new TokenBuffer(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds)); }

    /// <summary>Seconds since 1970-01-01 UTC.</summary>
    public long yf() { return (long)(value - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds; }

    public int b(TokenBuffer other) { return value.CompareTo(other.value); }

    public void K(int days) { value = value.AddDays(days); }

    public string P(string format) {
      if (StringUtil.wb(format)) {
        // With no format, values render as "yyyy-MM-dd HH:mm:ss".
        format = "yyyy-MM-dd HH:mm:ss";
      }
      // The kind is forced to UTC, so "zzz" renders "+00:00". A "zzzz" in the format is reduced to
      // "zzz".
      return DateTime.SpecifyKind(value, DateTimeKind.Utc).ToString(format.Replace("zzzz", "zzz"), CultureInfo.InvariantCulture);
    }

    public string G() { return P("yyyy-MM-dd"); }

    public string d() { return P("HH:mm:ss"); }
  }
}
