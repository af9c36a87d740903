using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql {

  /// <summary>One token of SQL text.</summary>
  public class SqlToken {
    private readonly string _value;
    private readonly TokenKind _kind;
    private readonly int _position;

    public SqlToken(string value, TokenKind kind) : this(value, kind, -1) {
    }

    internal SqlToken(string value, TokenKind kind, int position) {
      _value = value;
      _kind = kind;
      _position = position;
    }

    public string Value {
      get { return _value; }
    }

    public TokenKind Kind {
      get { return _kind; }
    }

    /// <summary>Offset of the token in the text, or -1.</summary>
    public int Position {
      get { return _position; }
    }

    /// <summary>
    /// True for a keyword or symbol with this text (ignoring case); identifiers, strings and
    /// parameters do not equal keywords.
    /// </summary>
    public bool Equals(string text) {
      // Only strings and the end token are ruled out. An identifier matches by its unquoted text,
      // so [FROM] equals "FROM", and a parameter matches its own text.
      if (text == null || _kind == TokenKind.Str || _kind == TokenKind.EOF) {
        return false;
      }
      return string.Equals(_value, text, StringComparison.OrdinalIgnoreCase);
    }

    public override string ToString() {
      return _value;
    }
  }

  /// <summary>
  /// Splits SQL text into tokens: identifiers (plain, [quoted], "quoted", `quoted`), 'strings'
  /// with '' escapes, numbers, parameters (@name, :name, ?), and symbols. Comments are skipped.
  /// </summary>
  public class SqlTokenizer {
    private readonly string _text;
    private int _pos;
    private readonly List<SqlToken> _tokens = new List<SqlToken>();
    private int _index;

    public SqlTokenizer(string text) {
      // Null text is treated as empty, so the first token is EOF.
      _text = text ?? "";
    }

    public string GetText() {
      return _text;
    }

    /// <summary>Reads and consumes the next token.</summary>
    public SqlToken NextToken() {
      SqlToken token = Lookahead(0);
      // At the end the index stays put, so every later call gives the same EOF token again.
      if (token.Kind != TokenKind.EOF) {
        _index++;
      }
      return token;
    }

    /// <summary>The next token, without consuming it.</summary>
    public SqlToken LookaheadToken2() {
      return Lookahead(0);
    }

    /// <summary>The token <paramref name="index"/> places ahead (0 = next), without consuming.</summary>
    public SqlToken Lookahead(int index) {
      // Tokens are read from the text only on demand and are kept. Reset can then go back to a
      // mark without reading the text again.
      while (_tokens.Count <= _index + index) {
        if (_tokens.Count > 0 && _tokens[_tokens.Count - 1].Kind == TokenKind.EOF) {
          // Once EOF is read, looking past it gives that same EOF token instead of reading on.
          return _tokens[_tokens.Count - 1];
        }
        _tokens.Add(Read());
      }
      return _tokens[_index + index];
    }

    /// <summary>The current position, to go back to with Reset.</summary>
    internal int Mark() {
      return _index;
    }

    internal void Reset(int mark) {
      _index = mark;
    }

    /// <summary>Consumes the next token, which must be <paramref name="expected"/>.</summary>
    public SqlToken EnsureNextToken(string expected) {
      SqlToken token = NextToken();
      if (!token.Equals(expected)) {
        throw new SqlParseException("Expected [" + expected + "] but found [" + Describe(token) + "]", token.Position);
      }
      return token;
    }

    /// <summary>True when no tokens are left.</summary>
    public bool EOF() {
      return Lookahead(0).Kind == TokenKind.EOF;
    }

    internal static string Describe(SqlToken token) {
      return token.Kind == TokenKind.EOF ? "end of text" : token.Value;
    }

    /// <summary>A token written back as SQL: strings in single quotes, identifiers in brackets where needed.</summary>
    public static string Quote(SqlToken token) {
      switch (token.Kind) {
        case TokenKind.Str:
          return "'" + (token.Value ?? "").Replace("'", "''") + "'";
        case TokenKind.Ident:
          return QuoteIdentifier(token.Value);
        default:
          return token.Value;
      }
    }

    internal static string QuoteIdentifier(string name) {
      if (name == null) {
        return null;
      }
      // Reserved words and names that are not plain get brackets: "order date" gives [order date],
      // "from" gives [from], and "a]b" gives [a]]b].
      if (IsPlainIdentifier(name) && !SqlKeywords.IsReserved(name)) {
        return name;
      }
      return "[" + name.Replace("]", "]]") + "]";
    }

    internal static bool IsPlainIdentifier(string name) {
      // This is stricter than the tokenizer's own rules: '#' and '$' are not allowed here, so
      // "#tmp" gets brackets.
      if (string.IsNullOrEmpty(name) || !(char.IsLetter(name[0]) || name[0] == '_')) {
        return false;
      }
      foreach (char c in name) {
        if (!(char.IsLetterOrDigit(c) || c == '_')) {
          return false;
        }
      }
      return true;
    }

    private SqlToken Read() {
      SkipSpaceAndComments();
      if (_pos >= _text.Length) {
        // The end token sits at the text length, which gives errors at the end a position.
        return new SqlToken("", TokenKind.EOF, _pos);
      }
      int start = _pos;
      char c = _text[_pos];
      if (c == '\'') {
        return new SqlToken(ReadQuoted('\'', '\''), TokenKind.Str, start);
      }
      if (c == '[') {
        return new SqlToken(ReadQuoted('[', ']'), TokenKind.Ident, start);
      }
      if (c == '"') {
        return new SqlToken(ReadQuoted('"', '"'), TokenKind.Ident, start);
      }
      if (c == '`') {
        return new SqlToken(ReadQuoted('`', '`'), TokenKind.Ident, start);
      }
      // A '.' followed by a digit starts a number, so ".5" is one number and not the symbol '.'.
      if (char.IsDigit(c) || (c == '.' && _pos + 1 < _text.Length && char.IsDigit(_text[_pos + 1]))) {
        return new SqlToken(ReadNumber(), TokenKind.Number, start);
      }
      // ':' is a parameter only when a name starts right after it. Otherwise "::" and a lone ':'
      // fall through to the symbols. A lone '@' gives the parameter "@", and "@@name" stays one
      // token.
      if (c == '@' || (c == ':' && _pos + 1 < _text.Length && IsIdentStart(_text[_pos + 1]))) {
        _pos++;
        if (c == '@' && _pos < _text.Length && _text[_pos] == '@') {
          _pos++;
        }
        while (_pos < _text.Length && IsIdentPart(_text[_pos])) {
          _pos++;
        }
        return new SqlToken(_text.Substring(start, _pos - start), TokenKind.Param, start);
      }
      if (c == '?') {
        _pos++;
        return new SqlToken("?", TokenKind.Param, start);
      }
      if (IsIdentStart(c)) {
        while (_pos < _text.Length && IsIdentPart(_text[_pos])) {
          _pos++;
        }
        return new SqlToken(_text.Substring(start, _pos - start), TokenKind.Ident, start);
      }
      if (_pos + 1 < _text.Length) {
        string two = _text.Substring(_pos, 2);
        // The two-character operators are checked before the single-character fallback, so "<>" is
        // not split into '<' and '>'.
        if (two == "<>" || two == "!=" || two == ">=" || two == "<=" || two == "||" || two == "::") {
          _pos += 2;
          return new SqlToken(two, TokenKind.Symbol, start);
        }
      }
      _pos++;
      return new SqlToken(c.ToString(), TokenKind.Symbol, start);
    }

    private static bool IsIdentStart(char c) {
      return char.IsLetter(c) || c == '_' || c == '#' || c == '$';
    }

    private static bool IsIdentPart(char c) {
      return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$';
    }

    private void SkipSpaceAndComments() {
      while (_pos < _text.Length) {
        char c = _text[_pos];
        if (char.IsWhiteSpace(c)) {
          _pos++;
        } else if (c == '-' && _pos + 1 < _text.Length && _text[_pos + 1] == '-') {
          // The newline is left in place and the whitespace branch consumes it on the next pass.
          while (_pos < _text.Length && _text[_pos] != '\n') {
            _pos++;
          }
        } else if (c == '/' && _pos + 1 < _text.Length && _text[_pos + 1] == '*') {
          int end = _text.IndexOf("*/", _pos + 2, StringComparison.Ordinal);
          _pos = end < 0 ? _text.Length : end + 2;
        } else {
          break;
        }
      }
    }

    private string ReadQuoted(char open, char close) {
      int start = _pos;
      _pos++;
      StringBuilder sb = new StringBuilder();
      while (true) {
        if (_pos >= _text.Length) {
          throw new SqlParseException("Unterminated " + (open == '\'' ? "string" : "quoted identifier") + " starting at " + start, start);
        }
        char c = _text[_pos];
        if (c == close) {
          // A doubled closing character is an escape for one of them: 'it''s' gives it's, and
          // [a]]b] gives a]b. The quotes are not part of the value.
          if (_pos + 1 < _text.Length && _text[_pos + 1] == close) {
            sb.Append(close);
            _pos += 2;
            continue;
          }
          _pos++;
          return sb.ToString();
        }
        sb.Append(c);
        _pos++;
      }
    }

    private string ReadNumber() {
      int start = _pos;
      // Every dot is taken, so "1.2.3" becomes one number token.
      while (_pos < _text.Length && (char.IsDigit(_text[_pos]) || _text[_pos] == '.')) {
        _pos++;
      }
      if (_pos < _text.Length && (_text[_pos] == 'e' || _text[_pos] == 'E')) {
        int save = _pos;
        _pos++;
        if (_pos < _text.Length && (_text[_pos] == '+' || _text[_pos] == '-')) {
          _pos++;
        }
        if (_pos < _text.Length && char.IsDigit(_text[_pos])) {
          while (_pos < _text.Length && char.IsDigit(_text[_pos])) {
            _pos++;
          }
        } else {
          // An 'e' not followed by digits is left alone: "1e" gives the number "1", then 'e' is
          // read as an identifier. "1e+5" stays whole.
          _pos = save;
        }
      }
      return _text.Substring(start, _pos - start);
    }
  }

  /// <summary>A syntax error in SQL text.</summary>
  public class SqlParseException : Exception {
    private readonly int _position;

    public SqlParseException(string message, int position) : base(message) {
      _position = position;
    }

    /// <summary>Offset in the text where the error was found, or -1.</summary>
    public int Position {
      get { return _position; }
    }
  }

  /// <summary>Words that end an expression or a name and so cannot be an alias.</summary>
  internal static class SqlKeywords {
    /// <summary>
    /// Lookup ignores case, so "select" counts as reserved too.
    /// </summary>
    private static readonly HashSet<string> _reserved = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
      "SELECT", "FROM", "WHERE", "GROUP", "BY", "HAVING", "ORDER", "LIMIT", "OFFSET", "TOP", "UNION", "ALL",
      "DISTINCT", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "OUTER", "CROSS", "NATURAL", "AND",
      "OR", "NOT", "IN", "IS", "NULL", "LIKE", "BETWEEN", "EXISTS", "INSERT", "INTO", "VALUES", "UPDATE", "SET",
      "DELETE", "UPSERT", "CREATE", "ALTER", "DROP", "TABLE", "CASE", "WHEN", "THEN", "ELSE", "END", "ASC",
      "DESC", "NULLS", "WITH", "CACHE", "REPLICATE", "GETDELETED", "FETCH", "OVER", "PARTITION", "ROWS", "USING"
    };

    internal static bool IsReserved(string word) {
      return word != null && _reserved.Contains(word);
    }
  }
}
