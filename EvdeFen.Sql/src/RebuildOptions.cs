using System;
using System.Text;

namespace EvdeFen.Sql {

  /// <summary>How SqlBuilder writes SQL for a data source: identifier quoting, parameter prefix, paging.</summary>
  public class RebuildOptions {
    /// <summary>The options for SQLite: [quoted] names, @parameters, LIMIT and OFFSET.</summary>
    public static readonly RebuildOptions SQLite = new RebuildOptions("[{0}]", "@", true, false, true, false, false);

    private readonly string _quoteFormat;
    private readonly string _parameterPrefix;
    private readonly bool _useLimit;
    private readonly bool _useTop;
    private readonly bool _useOffset;
    private bool _storesUpperCaseIdentifiers;
    private bool _storesLowercaseIdentifiers;
    private bool _resolveParameterValues;

    public RebuildOptions(string quoteFormat, string parameterPrefix, bool useLimit, bool useTop, bool useOffset,
        bool storesUpperCaseIdentifiers, bool storesLowercaseIdentifiers)
      : this(quoteFormat, parameterPrefix, useLimit, useTop, useOffset, storesUpperCaseIdentifiers, storesLowercaseIdentifiers, false) {
    }

    /// <param name="quoteFormat">Format of a quoted identifier, e.g. "[{0}]" or "\"{0}\"".</param>
    /// <param name="parameterPrefix">Prefix of named parameters ("@", ":") or their format ("@{0}", ":{0}"), or "?" for positional ones.</param>
    /// <param name="resolveParameterValues">Write bound parameter values as literals.</param>
    public RebuildOptions(string quoteFormat, string parameterPrefix, bool useLimit, bool useTop, bool useOffset,
        bool storesUpperCaseIdentifiers, bool storesLowercaseIdentifiers, bool resolveParameterValues) {
      // A null or empty format falls back to "[{0}]" and a null or empty prefix to "@", so neither
      // field is ever empty afterwards.
      _quoteFormat = string.IsNullOrEmpty(quoteFormat) ? "[{0}]" : quoteFormat;
      _parameterPrefix = string.IsNullOrEmpty(parameterPrefix) ? "@" : parameterPrefix;
      _useLimit = useLimit;
      _useTop = useTop;
      _useOffset = useOffset;
      _storesUpperCaseIdentifiers = storesUpperCaseIdentifiers;
      _storesLowercaseIdentifiers = storesLowercaseIdentifiers;
      _resolveParameterValues = resolveParameterValues;
    }

    /// <summary>
    /// Every field is a string or a bool, so the shallow copy shares no mutable state. Setters
    /// called on the copy leave the original unchanged.
    /// </summary>
    internal RebuildOptions Copy() {
      return (RebuildOptions)MemberwiseClone();
    }

    public string GetQuoteFormat() {
      return _quoteFormat;
    }

    public string GetParameterPrefix() {
      return _parameterPrefix;
    }

    public bool GetUseLimit() {
      return _useLimit;
    }

    public bool GetUseTop() {
      return _useTop;
    }

    public bool GetUseOffset() {
      return _useOffset;
    }

    public bool GetStoresUpperCaseIdentifiers() {
      return _storesUpperCaseIdentifiers;
    }

    public void SetStoresUpperCaseIdentifiers(bool value) {
      _storesUpperCaseIdentifiers = value;
    }

    public bool GetStoresLowercaseIdentifiers() {
      return _storesLowercaseIdentifiers;
    }

    public void SetStoresLowercaseIdentifiers(bool value) {
      _storesLowercaseIdentifiers = value;
    }

    public bool GetResolveParameterValues() {
      return _resolveParameterValues;
    }

    public void SetResolveParameterValues(bool value) {
      _resolveParameterValues = value;
    }

    /// <summary>The name in the quote format; a closing quote inside the name is doubled.</summary>
    public string QuoteIdentifier(string name) {
      if (name == null) {
        return null;
      }
      // The closing quote is the text after "{0}": "[{0}]" gives "]", so "a]b" becomes "[a]]b]".
      // It is doubled only when exactly one character follows "{0}".
      int at = _quoteFormat.IndexOf("{0}", StringComparison.Ordinal);
      string close = at >= 0 && at + 3 < _quoteFormat.Length ? _quoteFormat.Substring(at + 3) : "";
      if (close.Length == 1) {
        name = name.Replace(close, close + close);
      }
      return _quoteFormat.Replace("{0}", name);
    }

    /// <summary>Quotes each dot-separated part of the name, e.g. schema.table → [schema].[table].</summary>
    public string QuoteIdentifierWithDot(string name) {
      if (name == null) {
        return null;
      }
      // Every dot splits the name, so a single name that itself contains a dot is quoted as
      // separate parts.
      string[] parts = name.Split('.');
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < parts.Length; i++) {
        if (i > 0) {
          sb.Append('.');
        }
        sb.Append(QuoteIdentifier(parts[i]));
      }
      return sb.ToString();
    }
  }
}
