using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using System.Globalization;

namespace System.Data.CData.JSON {
  /// <summary>
  /// The connection string of a JSONConnection: one typed property for each connection property
  /// JSONConnection.Open passes on; any other keyword is kept as an undocumented property.
  /// </summary>
  [TypeConverter(typeof(JSONConnectionStringBuilderPropertySorter))]
  public class JSONConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// Every keyword with a typed property below must be listed here, or it also shows up in
    /// UndocumentedProperties. Lookup ignores case, as the builder's keys do.
    /// </summary>
    private static readonly HashSet<string> Known = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "AuthScheme", "AutoCache", "CacheConnection", "CacheLocation", "CacheMetadata", "CacheProvider", "CacheQueryResult", "CallbackURL", "CustomHeaders", "CustomUrlParams", "FirewallPassword", "FirewallPort", "FirewallServer", "FirewallType", "FirewallUser", "GenerateSchemaFiles", "InitiateOAuth", "JSONPath", "Location", "Logfile", "MaxLogFileSize", "OAuthAccessToken", "OAuthAccessTokenSecret", "OAuthAccessTokenURL", "OAuthAuthorizationURL", "OAuthClientId", "OAuthClientSecret", "OAuthGrantType", "OAuthParams", "OAuthRefreshToken", "OAuthRefreshTokenURL", "OAuthRequestTokenURL", "OAuthSettingsLocation", "OAuthVersion", "Offline", "Other", "Password", "PoolIdleTimeout", "PoolMaxSize", "PoolWaitTime", "ProxyAuthScheme", "ProxyAutoDetect", "ProxyExceptions", "ProxyPassword", "ProxyPort", "ProxyServer", "ProxySSLType", "ProxyUser", "PseudoColumns", "Readonly", "RowScanDepth", "RTK", "SSLServerCert", "SupportEnhancedSQL", "Tables", "Timeout", "URI", "UseConnectionPooling", "User", "Verbosity", "Views" };

    public JSONConnectionStringBuilder() {
    }

    public JSONConnectionStringBuilder(string connectionString) {
      // The string is parsed at once; malformed syntax throws from DbConnectionStringBuilder here,
      // not later at Open.
      ConnectionString = connectionString;
    }

    private string GetString(string key, string defaultValue) {
      object value;
      // A keyword set to null counts as absent, so the caller's default is returned.
      return TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : defaultValue;
    }

    private bool GetBool(string key, bool defaultValue) {
      string value = GetString(key, null);
      bool result;
      // Only "true" and "false" in any case parse, and a bool set through a property reads back as
      // "True" or "False". Values such as "1" or "yes" silently give the default.
      return value != null && bool.TryParse(value, out result) ? result : defaultValue;
    }

    private int GetInt(string key, int defaultValue) {
      string value = GetString(key, null);
      int result;
      // Parsed with the invariant culture. Text that is not an integer or overflows int gives the
      // default; for example, ProxyPort=80a reads as 80.
      return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    /// <summary>The keywords of the connection string that are not one of the properties above.</summary>
    [Browsable(false)]
    public IEnumerable<KeyValuePair<string, string>> UndocumentedProperties {
      get {
        List<KeyValuePair<string, string>> others = new List<KeyValuePair<string, string>>();
        // Keys come back in the builder's stored form; anything not in Known is returned as text,
        // with an empty string for a null value.
        foreach (string key in Keys) {
          if (!Known.Contains(key))
            others.Add(new KeyValuePair<string, string>(key, GetString(key, "")));
        }
        return others;
      }
    }

    /// <summary>
    /// Each DefaultValue attribute must equal the fallback passed to the getter, or the property
    /// grid reports a stored default as changed. Assigning null removes the keyword rather than
    /// storing an empty value.
    /// </summary>
    [DisplayName("AuthScheme")][Category("JSON")][DefaultValue("NONE")]
    public string AuthScheme { get { return GetString("AuthScheme", "NONE"); } set { this["AuthScheme"] = value; } }

    [DisplayName("AutoCache")][Category("JSON")][DefaultValue(false)]
    public bool AutoCache { get { return GetBool("AutoCache", false); } set { this["AutoCache"] = value; } }

    [DisplayName("CacheConnection")][Category("JSON")][DefaultValue("")]
    public string CacheConnection { get { return GetString("CacheConnection", ""); } set { this["CacheConnection"] = value; } }

    [DisplayName("CacheLocation")][Category("JSON")][DefaultValue("")]
    public string CacheLocation { get { return GetString("CacheLocation", ""); } set { this["CacheLocation"] = value; } }

    [DisplayName("CacheMetadata")][Category("JSON")][DefaultValue(false)]
    public bool CacheMetadata { get { return GetBool("CacheMetadata", false); } set { this["CacheMetadata"] = value; } }

    [DisplayName("CacheProvider")][Category("JSON")][DefaultValue("")]
    public string CacheProvider { get { return GetString("CacheProvider", ""); } set { this["CacheProvider"] = value; } }

    [DisplayName("CacheQueryResult")][Category("JSON")][DefaultValue(false)]
    public bool CacheQueryResult { get { return GetBool("CacheQueryResult", false); } set { this["CacheQueryResult"] = value; } }

    [DisplayName("CallbackURL")][Category("JSON")][DefaultValue("")]
    public string CallbackURL { get { return GetString("CallbackURL", ""); } set { this["CallbackURL"] = value; } }

    [DisplayName("CustomHeaders")][Category("JSON")][DefaultValue("")]
    public string CustomHeaders { get { return GetString("CustomHeaders", ""); } set { this["CustomHeaders"] = value; } }

    [DisplayName("CustomUrlParams")][Category("JSON")][DefaultValue("")]
    public string CustomUrlParams { get { return GetString("CustomUrlParams", ""); } set { this["CustomUrlParams"] = value; } }

    [DisplayName("FirewallPassword")][Category("JSON")][DefaultValue("")]
    public string FirewallPassword { get { return GetString("FirewallPassword", ""); } set { this["FirewallPassword"] = value; } }

    /// <summary>
    /// A missing or unparsable port reads as 0; no range check is made here.
    /// </summary>
    [DisplayName("FirewallPort")][Category("JSON")][DefaultValue(0)]
    public int FirewallPort { get { return GetInt("FirewallPort", 0); } set { this["FirewallPort"] = value; } }

    [DisplayName("FirewallServer")][Category("JSON")][DefaultValue("")]
    public string FirewallServer { get { return GetString("FirewallServer", ""); } set { this["FirewallServer"] = value; } }

    [DisplayName("FirewallType")][Category("JSON")][DefaultValue("NONE")]
    public string FirewallType { get { return GetString("FirewallType", "NONE"); } set { this["FirewallType"] = value; } }

    [DisplayName("FirewallUser")][Category("JSON")][DefaultValue("")]
    public string FirewallUser { get { return GetString("FirewallUser", ""); } set { this["FirewallUser"] = value; } }

    /// <summary>
    /// Kept as text; which values are accepted is decided where the connection reads it, not here.
    /// </summary>
    [DisplayName("GenerateSchemaFiles")][Category("JSON")][DefaultValue("Never")]
    public string GenerateSchemaFiles { get { return GetString("GenerateSchemaFiles", "Never"); } set { this["GenerateSchemaFiles"] = value; } }

    [DisplayName("InitiateOAuth")][Category("JSON")][DefaultValue("OFF")]
    public string InitiateOAuth { get { return GetString("InitiateOAuth", "OFF"); } set { this["InitiateOAuth"] = value; } }

    [DisplayName("JSONPath")][Category("JSON")][DefaultValue("")]
    public string JSONPath { get { return GetString("JSONPath", ""); } set { this["JSONPath"] = value; } }

    [DisplayName("Location")][Category("JSON")][DefaultValue("")]
    public string Location { get { return GetString("Location", ""); } set { this["Location"] = value; } }

    [DisplayName("Logfile")][Category("JSON")][DefaultValue("")]
    public string Logfile { get { return GetString("Logfile", ""); } set { this["Logfile"] = value; } }

    /// <summary>
    /// The size is text with a unit, as in the default "100MB", and is not parsed here.
    /// </summary>
    [DisplayName("MaxLogFileSize")][Category("JSON")][DefaultValue("100MB")]
    public string MaxLogFileSize { get { return GetString("MaxLogFileSize", "100MB"); } set { this["MaxLogFileSize"] = value; } }

    [DisplayName("OAuthAccessToken")][Category("JSON")][DefaultValue("")]
    public string OAuthAccessToken { get { return GetString("OAuthAccessToken", ""); } set { this["OAuthAccessToken"] = value; } }

    [DisplayName("OAuthAccessTokenSecret")][Category("JSON")][DefaultValue("")]
    public string OAuthAccessTokenSecret { get { return GetString("OAuthAccessTokenSecret", ""); } set { this["OAuthAccessTokenSecret"] = value; } }

    [DisplayName("OAuthAccessTokenURL")][Category("JSON")][DefaultValue("")]
    public string OAuthAccessTokenURL { get { return GetString("OAuthAccessTokenURL", ""); } set { this["OAuthAccessTokenURL"] = value; } }

    [DisplayName("OAuthAuthorizationURL")][Category("JSON")][DefaultValue("")]
    public string OAuthAuthorizationURL { get { return GetString("OAuthAuthorizationURL", ""); } set { this["OAuthAuthorizationURL"] = value; } }

    [DisplayName("OAuthClientId")][Category("JSON")][DefaultValue("")]
    public string OAuthClientId { get { return GetString("OAuthClientId", ""); } set { this["OAuthClientId"] = value; } }

    [DisplayName("OAuthClientSecret")][Category("JSON")][DefaultValue("")]
    public string OAuthClientSecret { get { return GetString("OAuthClientSecret", ""); } set { this["OAuthClientSecret"] = value; } }

    [DisplayName("OAuthGrantType")][Category("JSON")][DefaultValue("CODE")]
    public string OAuthGrantType { get { return GetString("OAuthGrantType", "CODE"); } set { this["OAuthGrantType"] = value; } }

    [DisplayName("OAuthParams")][Category("JSON")][DefaultValue("")]
    public string OAuthParams { get { return GetString("OAuthParams", ""); } set { this["OAuthParams"] = value; } }

    [DisplayName("OAuthRefreshToken")][Category("JSON")][DefaultValue("")]
    public string OAuthRefreshToken { get { return GetString("OAuthRefreshToken", ""); } set { this["OAuthRefreshToken"] = value; } }

    [DisplayName("OAuthRefreshTokenURL")][Category("JSON")][DefaultValue("")]
    public string OAuthRefreshTokenURL { get { return GetString("OAuthRefreshTokenURL", ""); } set { this["OAuthRefreshTokenURL"] = value; } }

    [DisplayName("OAuthRequestTokenURL")][Category("JSON")][DefaultValue("")]
    public string OAuthRequestTokenURL { get { return GetString("OAuthRequestTokenURL", ""); } set { this["OAuthRequestTokenURL"] = value; } }

    [DisplayName("OAuthSettingsLocation")][Category("JSON")][DefaultValue("")]
    public string OAuthSettingsLocation { get { return GetString("OAuthSettingsLocation", ""); } set { this["OAuthSettingsLocation"] = value; } }

    [DisplayName("OAuthVersion")][Category("JSON")][DefaultValue("2.0")]
    public string OAuthVersion { get { return GetString("OAuthVersion", "2.0"); } set { this["OAuthVersion"] = value; } }

    [DisplayName("Offline")][Category("JSON")][DefaultValue(false)]
    public bool Offline { get { return GetBool("Offline", false); } set { this["Offline"] = value; } }

    /// <summary>
    /// Other is a known keyword, so its value never appears among the undocumented properties even
    /// though it is free text.
    /// </summary>
    [DisplayName("Other")][Category("JSON")][DefaultValue("")]
    public string Other { get { return GetString("Other", ""); } set { this["Other"] = value; } }

    [DisplayName("Password")][Category("JSON")][DefaultValue("")]
    public string Password { get { return GetString("Password", ""); } set { this["Password"] = value; } }

    /// <summary>
    /// PoolIdleTimeout, PoolMaxSize and PoolWaitTime are plain integers; negative or zero values
    /// pass through unchanged.
    /// </summary>
    [DisplayName("PoolIdleTimeout")][Category("JSON")][DefaultValue(60)]
    public int PoolIdleTimeout { get { return GetInt("PoolIdleTimeout", 60); } set { this["PoolIdleTimeout"] = value; } }

    [DisplayName("PoolMaxSize")][Category("JSON")][DefaultValue(100)]
    public int PoolMaxSize { get { return GetInt("PoolMaxSize", 100); } set { this["PoolMaxSize"] = value; } }

    [DisplayName("PoolWaitTime")][Category("JSON")][DefaultValue(60)]
    public int PoolWaitTime { get { return GetInt("PoolWaitTime", 60); } set { this["PoolWaitTime"] = value; } }

    [DisplayName("ProxyAuthScheme")][Category("JSON")][DefaultValue("BASIC")]
    public string ProxyAuthScheme { get { return GetString("ProxyAuthScheme", "BASIC"); } set { this["ProxyAuthScheme"] = value; } }

    [DisplayName("ProxyAutoDetect")][Category("JSON")][DefaultValue(false)]
    public bool ProxyAutoDetect { get { return GetBool("ProxyAutoDetect", false); } set { this["ProxyAutoDetect"] = value; } }

    [DisplayName("ProxyExceptions")][Category("JSON")][DefaultValue("")]
    public string ProxyExceptions { get { return GetString("ProxyExceptions", ""); } set { this["ProxyExceptions"] = value; } }

    [DisplayName("ProxyPassword")][Category("JSON")][DefaultValue("")]
    public string ProxyPassword { get { return GetString("ProxyPassword", ""); } set { this["ProxyPassword"] = value; } }

    /// <summary>
    /// A missing or unparsable port reads as 80.
    /// </summary>
    [DisplayName("ProxyPort")][Category("JSON")][DefaultValue(80)]
    public int ProxyPort { get { return GetInt("ProxyPort", 80); } set { this["ProxyPort"] = value; } }

    [DisplayName("ProxyServer")][Category("JSON")][DefaultValue("")]
    public string ProxyServer { get { return GetString("ProxyServer", ""); } set { this["ProxyServer"] = value; } }

    [DisplayName("ProxySSLType")][Category("JSON")][DefaultValue("AUTO")]
    public string ProxySSLType { get { return GetString("ProxySSLType", "AUTO"); } set { this["ProxySSLType"] = value; } }

    [DisplayName("ProxyUser")][Category("JSON")][DefaultValue("")]
    public string ProxyUser { get { return GetString("ProxyUser", ""); } set { this["ProxyUser"] = value; } }

    [DisplayName("PseudoColumns")][Category("JSON")][DefaultValue("")]
    public string PseudoColumns { get { return GetString("PseudoColumns", ""); } set { this["PseudoColumns"] = value; } }

    [DisplayName("Readonly")][Category("JSON")][DefaultValue(false)]
    public bool Readonly { get { return GetBool("Readonly", false); } set { this["Readonly"] = value; } }

    /// <summary>
    /// Falls back to 100 when missing or not an integer; a negative value is returned as given.
    /// </summary>
    [DisplayName("RowScanDepth")][Category("JSON")][DefaultValue(100)]
    public int RowScanDepth { get { return GetInt("RowScanDepth", 100); } set { this["RowScanDepth"] = value; } }

    [DisplayName("RTK")][Category("JSON")][DefaultValue("")]
    public string RTK { get { return GetString("RTK", ""); } set { this["RTK"] = value; } }

    [DisplayName("SSLServerCert")][Category("JSON")][DefaultValue("")]
    public string SSLServerCert { get { return GetString("SSLServerCert", ""); } set { this["SSLServerCert"] = value; } }

    /// <summary>
    /// This is the one flag whose default is true; only an explicit "false" turns it off.
    /// </summary>
    [DisplayName("SupportEnhancedSQL")][Category("JSON")][DefaultValue(true)]
    public bool SupportEnhancedSQL { get { return GetBool("SupportEnhancedSQL", true); } set { this["SupportEnhancedSQL"] = value; } }

    [DisplayName("Tables")][Category("JSON")][DefaultValue("")]
    public string Tables { get { return GetString("Tables", ""); } set { this["Tables"] = value; } }

    /// <summary>
    /// Timeout falls back to 60 when missing or not an integer.
    /// </summary>
    [DisplayName("Timeout")][Category("JSON")][DefaultValue(60)]
    public int Timeout { get { return GetInt("Timeout", 60); } set { this["Timeout"] = value; } }

    [DisplayName("URI")][Category("JSON")][DefaultValue("")]
    public string URI { get { return GetString("URI", ""); } set { this["URI"] = value; } }

    [DisplayName("UseConnectionPooling")][Category("JSON")][DefaultValue(false)]
    public bool UseConnectionPooling { get { return GetBool("UseConnectionPooling", false); } set { this["UseConnectionPooling"] = value; } }

    [DisplayName("User")][Category("JSON")][DefaultValue("")]
    public string User { get { return GetString("User", ""); } set { this["User"] = value; } }

    /// <summary>
    /// Verbosity is stored and returned as text, so "1" and "01" are different values to this
    /// builder.
    /// </summary>
    [DisplayName("Verbosity")][Category("JSON")][DefaultValue("1")]
    public string Verbosity { get { return GetString("Verbosity", "1"); } set { this["Verbosity"] = value; } }

    [DisplayName("Views")][Category("JSON")][DefaultValue("")]
    public string Views { get { return GetString("Views", ""); } set { this["Views"] = value; } }
  }
}
