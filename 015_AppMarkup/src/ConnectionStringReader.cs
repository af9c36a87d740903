using System;
using System.Text;

namespace App.Markup {
  /// <summary>
  /// One name=value pair read from a connection string: E is the name, M the value.
  /// </summary>
  internal sealed class KeywordPair {
    public string E;
    public string M;

    public KeywordPair(string name, string value) {
      E = name;
      M = value;
    }
  }

  /// <summary>
  /// Reads name=value pairs separated by ';'. A value may be enclosed in double quotes, single quotes
  /// or square brackets, and then may hold ';'.
  /// </summary>
  internal sealed class ConnectionStringReader {
    private readonly string text;
    private int position;

    public ConnectionStringReader(string text) {
      this.text = text ?? "";
    }

    /// <summary>Returns the next pair, or null at the end of the string.</summary>
    public KeywordPair l() {
      while (position < text.Length && (text[position] == ';' || char.IsWhiteSpace(text[position]))) position++;
      // Leading ';' and whitespace are skipped first, so empty entries such as ";;" give no pair,
      // and a trailing ';' ends with null rather than an empty pair.
      if (position >= text.Length) return null;
      int eq = text.IndexOf('=', position);
      if (eq < 0) throw new ArgumentException("Format of the initialization string does not conform to specification starting at index " + position + ".");
      string name = text.Substring(position, eq - position).Trim();
      position = eq + 1;
      while (position < text.Length && char.IsWhiteSpace(text[position])) position++;
      StringBuilder value = new StringBuilder();
      if (position < text.Length && (text[position] == '"' || text[position] == '\'' || text[position] == '[')) {
        // An opening '[' closes on ']'; a quote closes on the same quote.
        char close = text[position] == '[' ? ']' : text[position];
        position++;
        while (position < text.Length) {
          char c = text[position++];
          if (c == close) {
            // Only a doubled quote inside a quoted value stands for one quote, so 'it''s' reads as
            // it's. A doubled ']' is not unescaped, and the first ']' ends the value.
            if (position < text.Length && text[position] == close && close != ']') { value.Append(c); position++; continue; }
            break;
          }
          value.Append(c);
        }
        while (position < text.Length && text[position] != ';') position++;
      } else {
        // An unquoted value runs to the next ';' or the end and is trimmed. The position stays on
        // that ';' so the next call skips it.
        int end = text.IndexOf(';', position);
        if (end < 0) end = text.Length;
        value.Append(text.Substring(position, end - position).Trim());
        position = end;
      }
      return new KeywordPair(name, value.ToString());
    }
  }

  /// <summary>
  /// Writes name=value pairs separated by ';', quoting a value that holds ';', quotes or leading or
  /// trailing spaces.
  /// </summary>
  internal sealed class ConnectionStringWriter {
    private readonly StringBuilder builder = new StringBuilder();

    public void C(string name, string value) {
      if (builder.Length > 0) builder.Append(';');
      builder.Append(name).Append('=');
      // A null value writes "name=" with nothing after it, which reads back as an empty string.
      if (value == null) return;
      // A quoted value doubles each '"', the form the reader turns back into one quote.
      if (value.IndexOfAny(new char[] { ';', '"', '\'' }) >= 0 || value.Trim() != value) {
        builder.Append('"').Append(value.Replace("\"", "\"\"")).Append('"');
      } else {
        builder.Append(value);
      }
    }

    public string P() {
      return builder.ToString();
    }
  }
}
