using System;
using System.Collections.Generic;
using System.Data.Common;

namespace System.Data.CData.Twitter {
  /// <summary>
  /// The connection string of TwitterConnection: the documented keywords as properties (an unset one
  /// reads as its default); any other keyword (for example APIBaseURL, the service address) is an
  /// undocumented property handed to the connection as it is.
  /// </summary>
  public sealed class TwitterConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Keyword names are compared ignoring case. A new property also needs its keyword here, or its
    /// value is reported again in UndocumentedProperties.
    /// </summary>
    static readonly HashSet<string> keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "AccountId", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheQueryResult", "CallbackURL", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "InitiateOAuth", "Location", "Logfile", "MaxLogFileSize", "MaxRateLimitDelay", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthClientId", "OAuthClientSecret", "OAuthSettingsLocation", "Offline", "Other", "Password", "PoolIdleTimeout", "PoolMaxSize", "PoolWaitTime", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "RTK", "SearchTerms", "SSLServerCert", "StreamPageSize", "StreamTimeout", "SupportEnhancedSQL", "Tables", "Timeout", "UseAppOnlyAuthentication", "UseConnectionPooling", "User", "Verbosity", "Views" };

    public TwitterConnectionStringBuilder() { }
    /// <summary>
    /// A malformed connection string throws ArgumentException from the base builder's parser.
    /// </summary>
    public TwitterConnectionStringBuilder(string connectionString) { ConnectionString = connectionString; }

    /// <summary>
    /// A missing key and a key stored as null both give the default. Any other value is turned into
    /// text with Convert.ToString.
    /// </summary>
    string GetString(string keyword, string defaultValue) {
      object value;
      return TryGetValue(keyword, out value) && value != null ? Convert.ToString(value) : defaultValue;
    }

    public IEnumerable<KeyValuePair<string, string>> UndocumentedProperties {
      get {
        List<KeyValuePair<string, string>> extra = new List<KeyValuePair<string, string>>();
        // A new list is built on every read, so later changes to the builder do not alter a list
        // already returned. Values are handed on as text.
        foreach (string key in Keys)
          if (!keywords.Contains(key))
            extra.Add(new KeyValuePair<string, string>(key, Convert.ToString(this[key])));
        return extra;
      }
    }

    public string AccountId { get { return GetString("AccountId", ""); } set { this["AccountId"] = value; } }
    /// <summary>
    /// bool.Parse accepts only "true" or "false" in any case, with surrounding spaces. A stored
    /// "yes" or "1" throws FormatException when read, not when set. A bool written by the setter
    /// reads back as "True", which parses.
    /// </summary>
    public bool AutoCache { get { return bool.Parse(GetString("AutoCache", "false")); } set { this["AutoCache"] = value; } }
    public string CacheConnection { get { return GetString("CacheConnection", ""); } set { this["CacheConnection"] = value; } }
    public string CacheLocation { get { return GetString("CacheLocation", ""); } set { this["CacheLocation"] = value; } }
    public bool CacheMetadata { get { return bool.Parse(GetString("CacheMetadata", "false")); } set { this["CacheMetadata"] = value; } }
    public string CacheProvider { get { return GetString("CacheProvider", ""); } set { this["CacheProvider"] = value; } }
    public bool CacheQueryResult { get { return bool.Parse(GetString("CacheQueryResult", "false")); } set { this["CacheQueryResult"] = value; } }
    public string CallbackURL { get { return GetString("CallbackURL", ""); } set { this["CallbackURL"] = value; } }
    public string FirewallPassword { get { return GetString("FirewallPassword", ""); } set { this["FirewallPassword"] = value; } }
    /// <summary>
    /// int.Parse throws FormatException for non-numeric text and OverflowException for values
    /// outside the int range, again only on read. An unset key reads as the default text, for
    /// example "0".
    /// </summary>
    public int FirewallPort { get { return int.Parse(GetString("FirewallPort", "0")); } set { this["FirewallPort"] = value; } }
    public string FirewallServer { get { return GetString("FirewallServer", ""); } set { this["FirewallServer"] = value; } }
    public string FirewallType { get { return GetString("FirewallType", "NONE"); } set { this["FirewallType"] = value; } }
    public string FirewallUser { get { return GetString("FirewallUser", ""); } set { this["FirewallUser"] = value; } }
    public string InitiateOAuth { get { return GetString("InitiateOAuth", "OFF"); } set { this["InitiateOAuth"] = value; } }
    public string Location { get { return GetString("Location", ""); } set { this["Location"] = value; } }
    public string Logfile { get { return GetString("Logfile", ""); } set { this["Logfile"] = value; } }
    /// <summary>
    /// The size stays text with its unit (default "100MB") and is not parsed here.
    /// </summary>
    public string MaxLogFileSize { get { return GetString("MaxLogFileSize", "100MB"); } set { this["MaxLogFileSize"] = value; } }
    public int MaxRateLimitDelay { get { return int.Parse(GetString("MaxRateLimitDelay", "0")); } set { this["MaxRateLimitDelay"] = value; } }
    public string OAuthAccessToken { get { return GetString("OAuthAccessToken", ""); } set { this["OAuthAccessToken"] = value; } }
    public string OAuthAccessTokenSecret { get { return GetString("OAuthAccessTokenSecret", ""); } set { this["OAuthAccessTokenSecret"] = value; } }
    public string OAuthClientId { get { return GetString("OAuthClientId", ""); } set { this["OAuthClientId"] = value; } }
    public string OAuthClientSecret { get { return GetString("OAuthClientSecret", ""); } set { this["OAuthClientSecret"] = value; } }
    public string OAuthSettingsLocation { get { return GetString("OAuthSettingsLocation", ""); } set { this["OAuthSettingsLocation"] = value; } }
    public bool Offline { get { return bool.Parse(GetString("Offline", "false")); } set { this["Offline"] = value; } }
    public string Other { get { return GetString("Other", ""); } set { this["Other"] = value; } }
    public string Password { get { return GetString("Password", ""); } set { this["Password"] = value; } }
    public int PoolIdleTimeout { get { return int.Parse(GetString("PoolIdleTimeout", "60")); } set { this["PoolIdleTimeout"] = value; } }
    public int PoolMaxSize { get { return int.Parse(GetString("PoolMaxSize", "100")); } set { this["PoolMaxSize"] = value; } }
    public int PoolWaitTime { get { return int.Parse(GetString("PoolWaitTime", "60")); } set { this["PoolWaitTime"] = value; } }
    public string ProxyAuthScheme { get { return GetString("ProxyAuthScheme", "BASIC"); } set { this["ProxyAuthScheme"] = value; } }
    public bool ProxyAutoDetect { get { return bool.Parse(GetString("ProxyAutoDetect", "false")); } set { this["ProxyAutoDetect"] = value; } }
    public string ProxyExceptions { get { return GetString("ProxyExceptions", ""); } set { this["ProxyExceptions"] = value; } }
    public string ProxyPassword { get { return GetString("ProxyPassword", ""); } set { this["ProxyPassword"] = value; } }
    public int ProxyPort { get { return int.Parse(GetString("ProxyPort", "80")); } set { this["ProxyPort"] = value; } }
    public string ProxyServer { get { return GetString("ProxyServer", ""); } set { this["ProxyServer"] = value; } }
    public string ProxySSLType { get { return GetString("ProxySSLType", "AUTO"); } set { this["ProxySSLType"] = value; } }
    public string ProxyUser { get { return GetString("ProxyUser", ""); } set { this["ProxyUser"] = value; } }
    public string PseudoColumns { get { return GetString("PseudoColumns", ""); } set { this["PseudoColumns"] = value; } }
    public bool Readonly { get { return bool.Parse(GetString("Readonly", "false")); } set { this["Readonly"] = value; } }
    public string RTK { get { return GetString("RTK", ""); } set { this["RTK"] = value; } }
    public string SearchTerms { get { return GetString("SearchTerms", ""); } set { this["SearchTerms"] = value; } }
    public string SSLServerCert { get { return GetString("SSLServerCert", ""); } set { this["SSLServerCert"] = value; } }
    public int StreamPageSize { get { return int.Parse(GetString("StreamPageSize", "100")); } set { this["StreamPageSize"] = value; } }
    public int StreamTimeout { get { return int.Parse(GetString("StreamTimeout", "0")); } set { this["StreamTimeout"] = value; } }
    /// <summary>
    /// This is the only bool keyword whose default is true; leaving it unset enables it.
    /// </summary>
    public bool SupportEnhancedSQL { get { return bool.Parse(GetString("SupportEnhancedSQL", "true")); } set { this["SupportEnhancedSQL"] = value; } }
    public string Tables { get { return GetString("Tables", ""); } set { this["Tables"] = value; } }
    public int Timeout { get { return int.Parse(GetString("Timeout", "60")); } set { this["Timeout"] = value; } }
    public bool UseAppOnlyAuthentication { get { return bool.Parse(GetString("UseAppOnlyAuthentication", "false")); } set { this["UseAppOnlyAuthentication"] = value; } }
    public bool UseConnectionPooling { get { return bool.Parse(GetString("UseConnectionPooling", "false")); } set { this["UseConnectionPooling"] = value; } }
    public string User { get { return GetString("User", ""); } set { this["User"] = value; } }
    /// <summary>
    /// Verbosity is kept as text, default "1", and is not range-checked here.
    /// </summary>
    public string Verbosity { get { return GetString("Verbosity", "1"); } set { this["Verbosity"] = value; } }
    public string Views { get { return GetString("Views", ""); } set { this["Views"] = value; } }
  }
}
