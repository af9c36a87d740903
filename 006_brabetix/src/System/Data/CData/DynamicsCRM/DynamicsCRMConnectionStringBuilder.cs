/*
 * Holds the connection settings for the Dynamics CRM provider as a DbConnectionStringBuilder. Each
 * documented keyword has a typed backing field and a property, and every property setter also
 * writes a string copy into the base dictionary under the keyword's spaced display name. The
 * indexer, TryGetValue and TrySetValue accept a keyword in any letter case and with any whitespace
 * and send it to the matching property. Keywords that match no property fall back to a fixed list
 * of extra lower-case names, whose values sit in a separate string dictionary. Clear supplies the
 * defaults and Remove restores them. The ConnectionString getter rebuilds the string from the
 * keywords that have been set, followed by the extra keywords that have values, so adding a
 * keyword means keeping the field, property, Clear, Keys, Remove, TryGetValue and TrySetValue in
 * step.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.Text.RegularExpressions;

namespace System.Data.CData.DynamicsCRM {

  /// <summary>
  /// DefaultProperty makes CRMVersion the property a property grid selects first. For each keyword
  /// below, three strings must be identical and spaced: the DisplayName text, the key passed to
  /// SetValue and the entry in Keys. The compact lower-case form of that string is what TryGetValue
  /// and TrySetValue compare against. Changing one of these without the others breaks the round
  /// trip between the typed property and the connection string.
  /// </summary>
  [System.ComponentModel.DefaultProperty("CRMVersion")]
  [System.ComponentModel.TypeConverter(typeof(DynamicsCRMConnectionStringBuilderPropertySorter))]
  public class DynamicsCRMConnectionStringBuilder : DbConnectionStringBuilder {
    /// <summary>
    /// One backing field per documented keyword. The getters read only these fields, so the fields,
    /// not the base dictionary's strings, hold the typed values. Clear and Remove assign the same
    /// defaults that each property's DefaultValue attribute shows. The fields have no initializers,
    /// so they depend on Clear for those defaults.
    /// </summary>
    private string _AuthScheme;
    private bool _AutoCache;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _CacheProvider;
    private bool _CacheQueryResult;
    private string _CacheTolerance;
    private string _CallerId;
    private string _CRMVersion;
    private string _DefaultPrecision;
    private string _DeviceCredentialLocation;
    private string _DeviceCredentialPassword;
    private string _DeviceName;
    private string _DevicePassword;
    private string _FirewallPassword;
    private string _FirewallPort;
    private string _FirewallServer;
    private string _FirewallType;
    private string _FirewallUser;
    private bool _IncludeCalculatedColumns;
    private bool _InternetFacingDeployment;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private bool _Offline;
    private string _OrganizationName;
    private string _Other;
    private string _Pagesize;
    private string _Password;
    private string _PoolIdleTimeout;
    private string _PoolMaxSize;
    private string _PoolWaitTime;
    private string _ProxyAuthScheme;
    private bool _ProxyAutoDetect;
    private string _ProxyExceptions;
    private string _ProxyPassword;
    private string _ProxyPort;
    private string _ProxyServer;
    private string _ProxySSLType;
    private string _ProxyUser;
    private string _PseudoColumns;
    private string _QueryMethod;
    private bool _QueryPassthrough;
    private bool _Readonly;
    private string _RTK;
    private string _SSLCert;
    private string _SSLServerCert;
    private string _STSURL;
    private bool _SupportEnhancedSQL;
    private string _Tables;
    private string _Timeout;
    private string _Url;
    private bool _UseConnectionPooling;
    private bool _UseDisplayNames;
    private bool _UseNameForPicklistValue;
    private string _User;
    private bool _UseSimpleNames;
    private string _Verbosity;
    private string _Views;
    /// <summary>
    /// Values of the extra keywords, keyed by the lower-case name with whitespace removed. It stays
    /// null until the UndocumentedProperties getter first creates it. Clear sets it back to null,
    /// which drops every stored extra value at once. These values never enter the base dictionary.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties = null;
    /// <summary>
    /// Names of the allowed extra keywords. The list is built on first use from
    /// GetDefaultUndocumentedPropertyList and kept for the life of the instance; Clear does not
    /// reset it.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;

    /// <summary>
    /// Delegates with an empty string, so a new builder has only the Clear defaults and an empty
    /// base dictionary.
    /// </summary>
    public DynamicsCRMConnectionStringBuilder() : this("") { }


    /// <summary>
    /// Cache for the Keys getter: it is built on the first read and the same read-only collection
    /// is returned afterwards.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Ordinal, case-insensitive comparer used by Remove, TryGetValue and TrySetValue, so
    /// "AUTHSCHEME" and "authscheme" reach the same branch. Because it is ordinal, the result does
    /// not depend on the current culture.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

    /// <summary>
    /// Clear must run first. Without it, string keywords would read as null and boolean ones as
    /// false instead of their defaults. The ConnectionString assignment then applies whatever the
    /// string sets on top of those defaults.
    /// </summary>
    public DynamicsCRMConnectionStringBuilder(string connString) {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// Declared without override, so it hides the non-virtual base property. Code that holds this
    /// object through a DbConnectionStringBuilder reference uses the base ConnectionString instead
    /// of these accessors.
    /// </summary>
    public string ConnectionString {
      get {
        // Rebuilds the string from the builder's state instead of returning the base value. A
        // documented keyword is written only if the base dictionary has an entry for it. A keyword
        // left at its default is therefore omitted, while one explicitly set to its default is
        // still written. For example, after AuthScheme = "BASIC" on a fresh builder, the loop adds
        // ("auth scheme", "BASIC") and skips Timeout, although its field holds "60".
        CDataConnectionStringWriter parser = new CDataConnectionStringWriter();
        // Keys yields the documented keywords in its fixed list order, so that order is also the
        // order in which they are written.
        foreach (string key in Keys) {
          // The lowered name keeps its space, for example "auth scheme". TryGetValue strips
          // whitespace before comparing, so it still resolves to the authscheme branch.
          // ShouldSerialize still finds the "Auth Scheme" entry stored by SetValue, because the
          // base dictionary compares keywords without regard to case.
          string lowerKey = key.ToLowerInvariant();
          // For documented keywords TryGetValue always returns true, so ShouldSerialize alone
          // decides whether a keyword is written.
          if (ShouldSerialize(lowerKey) && (TryGetValue(lowerKey, out _))) {
            // The value comes from the typed field through the indexer, not from the base
            // dictionary's string. It is converted with the invariant culture, so a boolean is
            // written as "True" or "False". A field holding null is passed to the writer as null.
            parser.Add(lowerKey, this[lowerKey] == null ? null : Convert.ToString(this[lowerKey], System.Globalization.CultureInfo.InvariantCulture));
          }
        }
        // Extra keywords go after all documented ones, in the order of the allowed-name list. Only
        // names that have an entry in UndocumentedProperties are written. They are never in the
        // base dictionary, so the first loop cannot emit them.
        foreach (string key in ProviderUndocumentedPropertyList) {
          string lowerKey = key.ToLowerInvariant();
          // The names in GetDefaultUndocumentedPropertyList are already lower case, the same form
          // TrySetValue stores, so lowering them here changes nothing for that list.
          if (UndocumentedProperties.ContainsKey(lowerKey))
            parser.Add(lowerKey, UndocumentedProperties[lowerKey]);
        }
        // Quoting, escaping and separators are whatever the writer produces from the pairs added
        // above.
        return parser.GetConnectionString();
      }
      set {
        // Null or empty input goes straight to the base setter, which clears the builder and so
        // reaches the overridden Clear. The CData parser is not run on it.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // Non-empty input is read pair by pair with the CData parser and re-emitted by the writer,
        // so the base setter parses the writer's output rather than the caller's text. The base
        // setter clears the builder and passes each parsed keyword to the indexer, which is how
        // the typed fields receive their values. An unknown keyword therefore ends in the
        // indexer's ArgumentException.
        CDataConnectionStringParser parser = new CDataConnectionStringParser(value);
        CDataConnectionStringWriter builder = new CDataConnectionStringWriter();

        CDataConnectionStringEntry kv;
        // GetNextKeyValue returns null when no pairs remain. Every entry read is handed to the
        // writer in order, so any handling of repeated keys is up to the writer and the base
        // setter.
        while ((kv = parser.GetNextKeyValue()) != null) {
          builder.Add(kv.Key, kv.Value);
        }

        // An ArgumentException raised by the indexer while the base setter applies the keywords
        // propagates out of this setter, and out of the constructor when called from there.
        base.ConnectionString = builder.GetConnectionString();
      }
    }

    /// <summary>
    /// The same pattern holds for each keyword property. The setter accepts any string, and nothing
    /// in this class compares the value with the CandidateValue list. The TypeConverter and
    /// CandidateValue attributes only affect how a designer presents the property.
    /// </summary>
    [DisplayName("Auth Scheme")]
    [Description("The authentication scheme used. Accepted entries are NTLM, BASIC, DIGEST, NONE, and KERBEROSDELEGATION." +
      "")]
    [Category("Authentication")]
    [DefaultValue("NTLM")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("NTLM,BASIC,DIGEST,NONE,KERBEROSDELEGATION")]
    public string AuthScheme {
      // TryGetValue and the ConnectionString getter both read the keyword through this getter, so
      // the field is the value they see.
      get {
        string value = _AuthScheme;
        return value;
      }
      // The field is written first, then its string copy goes into the base dictionary. The base
      // entry is what makes ShouldSerialize true, so a value kept only in the field would be left
      // out of ConnectionString.
      set {
        _AuthScheme = value;
        SetValue("Auth Scheme", value);
      }
    }

    /// <summary>
    /// Boolean keywords keep a bool in the field but a string in the base dictionary: SetValue
    /// stores the text "True" or "False". Through the indexer, Convert.ToBoolean accepts "true" or
    /// "FALSE" in any case. Text such as "1" or "yes" throws FormatException before the field
    /// changes.
    /// </summary>
    [DisplayName("Auto Cache")]
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool AutoCache {
      get {
        bool value = _AutoCache;
        return value;
      }
      set {
        _AutoCache = value;
        SetValue("Auto Cache", value);
      }
    }

    /// <summary>
    /// Like the other string keywords, the default here is an empty string. A null assigned through
    /// the indexer arrives as an empty string, because Convert.ToString returns an empty string for
    /// null.
    /// </summary>
    [DisplayName("Cache Connection")]
    [Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [Category("Caching")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheConnection {
      get {
        string value = _CacheConnection;
        return value;
      }
      set {
        _CacheConnection = value;
        SetValue("Cache Connection", value);
      }
    }

    [DisplayName("Cache Location")]
    [Description("Specifies the path to the cache when caching to a file.")]
    [Category("Caching")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheLocation {
      get {
        string value = _CacheLocation;
        return value;
      }
      set {
        _CacheLocation = value;
        SetValue("Cache Location", value);
      }
    }

    [DisplayName("Cache Metadata")]
    [Description("Whether or not to cache the table metadata to a file store.")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheMetadata {
      get {
        bool value = _CacheMetadata;
        return value;
      }
      set {
        _CacheMetadata = value;
        SetValue("Cache Metadata", value);
      }
    }

    [DisplayName("Cache Provider")]
    [Description("The name of the provider to be used to cache data.")]
    [Category("Caching")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheProvider {
      get {
        string value = _CacheProvider;
        return value;
      }
      set {
        _CacheProvider = value;
        SetValue("Cache Provider", value);
      }
    }

    /// <summary>
    /// Stored and reported as a plain flag. Nothing in this class links it to AutoCache or checks
    /// the two together.
    /// </summary>
    [DisplayName("Cache Query Result")]
    [Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool CacheQueryResult {
      get {
        bool value = _CacheQueryResult;
        return value;
      }
      set {
        _CacheQueryResult = value;
        SetValue("Cache Query Result", value);
      }
    }

    /// <summary>
    /// Numeric settings such as this one are kept as text, "600" by default. Nothing here parses
    /// them or checks their range, so any string is stored and written back unchanged.
    /// </summary>
    [DisplayName("Cache Tolerance")]
    [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
    [Category("Caching")]
    [DefaultValue("600")]
    [RefreshProperties(RefreshProperties.All)]
    public string CacheTolerance {
      get {
        string value = _CacheTolerance;
        return value;
      }
      set {
        _CacheTolerance = value;
        SetValue("Cache Tolerance", value);
      }
    }

    /// <summary>
    /// An empty Category string groups this keyword with the others that also have an empty
    /// category in a property grid.
    /// </summary>
    [DisplayName("Caller Id")]
    [Description("The Id of a user to impersonate when inserting or updating new records.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string CallerId {
      get {
        string value = _CallerId;
        return value;
      }
      set {
        _CallerId = value;
        SetValue("Caller Id", value);
      }
    }

    /// <summary>
    /// The default "CRM2011+" contains a plus sign. The value is stored and returned as given, and
    /// any quoting of it in the output is left to the writer.
    /// </summary>
    [DisplayName("CRM Version")]
    [Description("The type of Dynamics CRM server to which you are connecting. Accepted entries are CRM2011+, CRMOnline.")]
    [Category("Authentication")]
    [DefaultValue("CRM2011+")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("CRM2011+,CRMOnline")]
    [MyBrowsable]
    public string CRMVersion {
      get {
        string value = _CRMVersion;
        return value;
      }
      // Assigning through the property or through the indexer keys "crmversion" or "CRM Version"
      // updates both the field and the base entry "CRM Version".
      set {
        _CRMVersion = value;
        SetValue("CRM Version", value);
      }
    }

    /// <summary>
    /// Holds either digits or "Auto" as text. No conversion or range check happens here, so a value
    /// such as "7" is stored as readily as "2".
    /// </summary>
    [DisplayName("Default Precision")]
    [Description("The currency precision that is used for pricing throughout the system. Valid values are 0-4 and Auto. If the value is Auto, the default value will be retrieved from the Dynamics CRM server.")]
    [Category("")]
    [DefaultValue("2")]
    [RefreshProperties(RefreshProperties.All)]
    public string DefaultPrecision {
      get {
        string value = _DefaultPrecision;
        return value;
      }
      set {
        _DefaultPrecision = value;
        SetValue("Default Precision", value);
      }
    }

    /// <summary>
    /// The file-selector editor only affects how a designer picks the value. The builder stores the
    /// path text without checking that the file exists.
    /// </summary>
    [DisplayName("Device Credential Location")]
    [Description("The path to a file where device credentials are stored. If the file does not exist or is empty a new set of credentials will be generated and stored in that file.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string DeviceCredentialLocation {
      get {
        string value = _DeviceCredentialLocation;
        return value;
      }
      set {
        _DeviceCredentialLocation = value;
        SetValue("Device Credential Location", value);
      }
    }

    /// <summary>
    /// PasswordPropertyText masks the value in a property grid. The ConnectionString getter still
    /// writes it like any other keyword that has a base entry.
    /// </summary>
    [DisplayName("Device Credential Password")]
    [Description("The password used to encrypt or decrypt the credentials stored in the credentials file.")]
    [Category("")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string DeviceCredentialPassword {
      get {
        string value = _DeviceCredentialPassword;
        return value;
      }
      set {
        _DeviceCredentialPassword = value;
        SetValue("Device Credential Password", value);
      }
    }

    /// <summary>
    /// Kept separately from DevicePassword. Each has its own field, base entry and branches, so
    /// setting one never changes the other.
    /// </summary>
    [DisplayName("Device Name")]
    [Description("The device name used to authenticate along with a Windows Live Id.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string DeviceName {
      get {
        string value = _DeviceName;
        return value;
      }
      set {
        _DeviceName = value;
        SetValue("Device Name", value);
      }
    }

    [DisplayName("Device Password")]
    [Description("The device password used to authenticate along with a Windows Live Id.")]
    [Category("")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string DevicePassword {
      get {
        string value = _DevicePassword;
        return value;
      }
      set {
        _DevicePassword = value;
        SetValue("Device Password", value);
      }
    }

    [DisplayName("Firewall Password")]
    [Description("A password used to authenticate to a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPassword {
      get {
        string value = _FirewallPassword;
        return value;
      }
      set {
        _FirewallPassword = value;
        SetValue("Firewall Password", value);
      }
    }

    /// <summary>
    /// Ports are strings here. This one defaults to an empty string, while ProxyPort defaults to
    /// "80".
    /// </summary>
    [DisplayName("Firewall Port")]
    [Description("The TCP port for a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallPort {
      get {
        string value = _FirewallPort;
        return value;
      }
      set {
        _FirewallPort = value;
        SetValue("Firewall Port", value);
      }
    }

    [DisplayName("Firewall Server")]
    [Description("The name or IP address of a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallServer {
      get {
        string value = _FirewallServer;
        return value;
      }
      set {
        _FirewallServer = value;
        SetValue("Firewall Server", value);
      }
    }

    /// <summary>
    /// The default "NONE" is an ordinary string value, not an empty one, so a reset through Clear
    /// or Remove puts "NONE" back into the field.
    /// </summary>
    [DisplayName("Firewall Type")]
    [Description("The protocol used by a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("NONE")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
    public string FirewallType {
      get {
        string value = _FirewallType;
        return value;
      }
      set {
        _FirewallType = value;
        SetValue("Firewall Type", value);
      }
    }

    [DisplayName("Firewall User")]
    [Description("The user name to use to authenticate with a proxy-based firewall.")]
    [Category("Firewall")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string FirewallUser {
      get {
        string value = _FirewallUser;
        return value;
      }
      set {
        _FirewallUser = value;
        SetValue("Firewall User", value);
      }
    }

    /// <summary>
    /// The default is true, so Remove and Clear set this back to true rather than false. A caller
    /// who wants it off must set false explicitly, and that setting is then written to the
    /// connection string.
    /// </summary>
    [DisplayName("Include Calculated Columns")]
    [Description("This option controls whether the driver returns the Calculated Columns defined on a table. Only applicable for CRM 2015+.")]
    [Category("")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool IncludeCalculatedColumns {
      get {
        bool value = _IncludeCalculatedColumns;
        return value;
      }
      set {
        _IncludeCalculatedColumns = value;
        SetValue("Include Calculated Columns", value);
      }
    }

    [DisplayName("Internet Facing Deployment")]
    [Description("Whether you are connecting to an Internet Facing Deployment (IFD) for CRM.")]
    [Category("Authentication")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool InternetFacingDeployment {
      get {
        bool value = _InternetFacingDeployment;
        return value;
      }
      set {
        _InternetFacingDeployment = value;
        SetValue("Internet Facing Deployment", value);
      }
    }

    /// <summary>
    /// The folder-selector editor is for designers only. The builder keeps the path as text without
    /// touching the file system.
    /// </summary>
    [DisplayName("Location")]
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [Category("Schema")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    public string Location {
      get {
        string value = _Location;
        return value;
      }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }

    [DisplayName("Logfile")]
    [Description("A path to the log file.")]
    [Category("Logging")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    public string Logfile {
      get {
        string value = _Logfile;
        return value;
      }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }

    /// <summary>
    /// A size written as text such as "10MB" is not parsed here; the string passes through to the
    /// connection string unchanged.
    /// </summary>
    [DisplayName("Max Log File Size")]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    [Category("Logging")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string MaxLogFileSize {
      get {
        string value = _MaxLogFileSize;
        return value;
      }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }

    [DisplayName("Offline")]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    [Category("Caching")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Offline {
      get {
        bool value = _Offline;
        return value;
      }
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }

    [DisplayName("Organization Name")]
    [Description("The name of the organization. In Dynamics CRM 4.0 without IFD, the organization is specified in the URL; for example, http://website/organizationname. In Dynamics CRM 4.0 with IFD, this property must be set. In other versions of CRM, this property is optional.")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string OrganizationName {
      get {
        string value = _OrganizationName;
        return value;
      }
      set {
        _OrganizationName = value;
        SetValue("Organization Name", value);
      }
    }

    /// <summary>
    /// A single keyword whose value is free text. The builder does not split it or look inside it,
    /// so its contents are stored and written as one value.
    /// </summary>
    [DisplayName("Other")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Other {
      get {
        string value = _Other;
        return value;
      }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }

    /// <summary>
    /// Defaults to "500" as text, and Clear and Remove restore that same text.
    /// </summary>
    [DisplayName("Pagesize")]
    [Description("The number of rows to return per page from the data source.")]
    [Category("")]
    [DefaultValue("500")]
    [RefreshProperties(RefreshProperties.All)]
    public string Pagesize {
      get {
        string value = _Pagesize;
        return value;
      }
      set {
        _Pagesize = value;
        SetValue("Pagesize", value);
      }
    }

    /// <summary>
    /// Password, Url, User and CRMVersion carry MyBrowsable. Apart from that attribute they follow
    /// the same field, SetValue and lookup pattern as every other keyword.
    /// </summary>
    [DisplayName("Password")]
    [Description("The password used to authenticate to the Dynamics CRM site.")]
    [Category("Authentication")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string Password {
      get {
        string value = _Password;
        return value;
      }
      set {
        _Password = value;
        SetValue("Password", value);
      }
    }

    [DisplayName("Pool Idle Timeout")]
    [Description("The allowed idle time for a connection.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolIdleTimeout {
      get {
        string value = _PoolIdleTimeout;
        return value;
      }
      set {
        _PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }

    /// <summary>
    /// Defaults to "100" as text. UseConnectionPooling is a separate keyword, and nothing here
    /// checks one against the other.
    /// </summary>
    [DisplayName("Pool Max Size")]
    [Description("The maximum connections in the pool.")]
    [Category("")]
    [DefaultValue("100")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolMaxSize {
      get {
        string value = _PoolMaxSize;
        return value;
      }
      set {
        _PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }

    [DisplayName("Pool Wait Time")]
    [Description("The max seconds to wait for an available connection.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PoolWaitTime {
      get {
        string value = _PoolWaitTime;
        return value;
      }
      set {
        _PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }

    [DisplayName("Proxy Auth Scheme")]
    [Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DefaultValue("BASIC")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
    public string ProxyAuthScheme {
      get {
        string value = _ProxyAuthScheme;
        return value;
      }
      set {
        _ProxyAuthScheme = value;
        SetValue("Proxy Auth Scheme", value);
      }
    }

    /// <summary>
    /// Defaults to true, like IncludeCalculatedColumns, so removing the keyword turns
    /// auto-detection back on.
    /// </summary>
    [DisplayName("Proxy Auto Detect")]
    [Description("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
    [Category("Proxy")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool ProxyAutoDetect {
      get {
        bool value = _ProxyAutoDetect;
        return value;
      }
      set {
        _ProxyAutoDetect = value;
        SetValue("Proxy Auto Detect", value);
      }
    }

    /// <summary>
    /// The value is one string. Whatever separators it contains are kept as part of the value and
    /// are not split by the builder.
    /// </summary>
    [DisplayName("Proxy Exceptions")]
    [Description("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .")]
    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyExceptions {
      get {
        string value = _ProxyExceptions;
        return value;
      }
      set {
        _ProxyExceptions = value;
        SetValue("Proxy Exceptions", value);
      }
    }

    [DisplayName("Proxy Password")]
    [Description("A password to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DefaultValue("")]
    [PasswordPropertyText(true)]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPassword {
      get {
        string value = _ProxyPassword;
        return value;
      }
      set {
        _ProxyPassword = value;
        SetValue("Proxy Password", value);
      }
    }

    /// <summary>
    /// Defaults to "80" as text and is not checked as a number.
    /// </summary>
    [DisplayName("Proxy Port")]
    [Description("The TCP port the ProxyServer proxy is running on.")]
    [Category("Proxy")]
    [DefaultValue("80")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyPort {
      get {
        string value = _ProxyPort;
        return value;
      }
      set {
        _ProxyPort = value;
        SetValue("Proxy Port", value);
      }
    }

    [DisplayName("Proxy Server")]
    [Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyServer {
      get {
        string value = _ProxyServer;
        return value;
      }
      set {
        _ProxyServer = value;
        SetValue("Proxy Server", value);
      }
    }

    [DisplayName("Proxy SSL Type")]
    [Description("The SSL type to use when connecting to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DefaultValue("AUTO")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
    public string ProxySSLType {
      get {
        string value = _ProxySSLType;
        return value;
      }
      set {
        _ProxySSLType = value;
        SetValue("Proxy SSL Type", value);
      }
    }

    [DisplayName("Proxy User")]
    [Description("A user name to be used to authenticate to the ProxyServer proxy.")]
    [Category("Proxy")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string ProxyUser {
      get {
        string value = _ProxyUser;
        return value;
      }
      set {
        _ProxyUser = value;
        SetValue("Proxy User", value);
      }
    }

    [DisplayName("Pseudo Columns")]
    [Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string PseudoColumns {
      get {
        string value = _PseudoColumns;
        return value;
      }
      set {
        _PseudoColumns = value;
        SetValue("Pseudo Columns", value);
      }
    }

    /// <summary>
    /// Defaults to "FetchXML". Like the other choice lists, the value is not compared with its
    /// candidates when set.
    /// </summary>
    [DisplayName("Query Method")]
    [Description("The method to use when querying data from Dynamics CRM. In most cases FetchXML will work with all tables.")]
    [Category("")]
    [DefaultValue("FetchXML")]
    [RefreshProperties(RefreshProperties.All)]
    [TypeConverter(typeof(DynamicsCRMConnectionStringBuilderConverter))]
    [CandidateValue("FetchXML,QueryExpression")]
    public string QueryMethod {
      get {
        string value = _QueryMethod;
        return value;
      }
      set {
        _QueryMethod = value;
        SetValue("Query Method", value);
      }
    }

    /// <summary>
    /// A flag like the others. The builder does not relate it to QueryMethod.
    /// </summary>
    [DisplayName("Query Passthrough")]
    [Description("This option passes the Fetch XML query to Dynamics CRM as-is.")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool QueryPassthrough {
      get {
        bool value = _QueryPassthrough;
        return value;
      }
      set {
        _QueryPassthrough = value;
        SetValue("Query Passthrough", value);
      }
    }

    [DisplayName("Readonly")]
    [Description("You can use this property to enforce read-only access to Dynamics CRM from the provider.")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool Readonly {
      get {
        bool value = _Readonly;
        return value;
      }
      set {
        _Readonly = value;
        SetValue("Readonly", value);
      }
    }

    [DisplayName("RTK")]
    [Description("The runtime key used for licensing.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string RTK {
      get {
        string value = _RTK;
        return value;
      }
      set {
        _RTK = value;
        SetValue("RTK", value);
      }
    }

    [DisplayName("SSL Cert")]
    [Description("The certificate used for client authentication.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string SSLCert {
      get {
        string value = _SSLCert;
        return value;
      }
      set {
        _SSLCert = value;
        SetValue("SSL Cert", value);
      }
    }

    /// <summary>
    /// The multiline editor allows line breaks in the value. They are stored as given, and any
    /// escaping of them in the connection string is left to the writer.
    /// </summary>
    [DisplayName("SSL Server Cert")]
    [Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
    [Category("")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor))]
    public string SSLServerCert {
      get {
        string value = _SSLServerCert;
        return value;
      }
      set {
        _SSLServerCert = value;
        SetValue("SSL Server Cert", value);
      }
    }

    /// <summary>
    /// The display name has no spaces, so its compact lookup form is simply "stsurl" and the Remove
    /// key must be "STSURL" in any case.
    /// </summary>
    [DisplayName("STSURL")]
    [Description("The URL of the security token service (STS). This value is detected automatically.")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string STSURL {
      get {
        string value = _STSURL;
        return value;
      }
      set {
        _STSURL = value;
        SetValue("STSURL", value);
      }
    }

    [DisplayName("Support Enhanced SQL")]
    [Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
    [Category("")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSQL {
      get {
        bool value = _SupportEnhancedSQL;
        return value;
      }
      set {
        _SupportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }

    [DisplayName("Tables")]
    [Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
    [Category("Schema")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Tables {
      get {
        string value = _Tables;
        return value;
      }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }

    /// <summary>
    /// Seconds as text, "60" by default. This string is returned by the property; nothing here
    /// converts it to a number.
    /// </summary>
    [DisplayName("Timeout")]
    [Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
    [Category("")]
    [DefaultValue("60")]
    [RefreshProperties(RefreshProperties.All)]
    public string Timeout {
      get {
        string value = _Timeout;
        return value;
      }
      set {
        _Timeout = value;
        SetValue("Timeout", value);
      }
    }

    /// <summary>
    /// Stored as given, without URL parsing or normalization.
    /// </summary>
    [DisplayName("Url")]
    [Description("The root URL of the organization. For example, a CRM 4.0 or CRM 2011 URL will resemble http://MySite/MyOrganization. For CRM Online, the URL will resemble https://myOrg.crm.dynamics.com/.")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string Url {
      get {
        string value = _Url;
        return value;
      }
      set {
        _Url = value;
        SetValue("Url", value);
      }
    }

    [DisplayName("Use Connection Pooling")]
    [Description("Enables connection pooling.")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseConnectionPooling {
      get {
        bool value = _UseConnectionPooling;
        return value;
      }
      set {
        _UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }

    [DisplayName("Use Display Names")]
    [Description("Boolean determining if the display names for the columns should be used instead of the API names.")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseDisplayNames {
      get {
        bool value = _UseDisplayNames;
        return value;
      }
      set {
        _UseDisplayNames = value;
        SetValue("Use Display Names", value);
      }
    }

    [DisplayName("Use Name For Picklist Value")]
    [Description("Boolean determining if the string value should be used for picklist field values instead of integers.")]
    [Category("")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseNameForPicklistValue {
      get {
        bool value = _UseNameForPicklistValue;
        return value;
      }
      set {
        _UseNameForPicklistValue = value;
        SetValue("Use Name For Picklist Value", value);
      }
    }

    /// <summary>
    /// Lookups compare whole strings, so "user" matches only this keyword and never
    /// "usesimplenames" or "usenameforpicklistvalue".
    /// </summary>
    [DisplayName("User")]
    [Description("The user who is authenticating to the Dynamics CRM site.")]
    [Category("Authentication")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [MyBrowsable]
    public string User {
      get {
        string value = _User;
        return value;
      }
      set {
        _User = value;
        SetValue("User", value);
      }
    }

    [DisplayName("Use Simple Names")]
    [Description("Boolean determining if simple names should be used for tables and columns.")]
    [Category("")]
    [DefaultValue(false)]
    [RefreshProperties(RefreshProperties.All)]
    public bool UseSimpleNames {
      get {
        bool value = _UseSimpleNames;
        return value;
      }
      set {
        _UseSimpleNames = value;
        SetValue("Use Simple Names", value);
      }
    }

    [DisplayName("Verbosity")]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [Category("Logging")]
    [DefaultValue("1")]
    [RefreshProperties(RefreshProperties.All)]
    public string Verbosity {
      get {
        string value = _Verbosity;
        return value;
      }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }

    /// <summary>
    /// Like Tables, the comma-separated list is one string to the builder and is not split.
    /// </summary>
    [DisplayName("Views")]
    [Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
    [Category("Schema")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    public string Views {
      get {
        string value = _Views;
        return value;
      }
      set {
        _Views = value;
        SetValue("Views", value);
      }
    }


    /// <summary>
    /// Returns the boxed typed value: a bool for boolean keywords, a string for the rest, and a
    /// string or null for extra keywords. An unknown keyword throws ArgumentException instead of
    /// returning null.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }
        throw InvalidKeyword(key);
      }
      // Conversion happens inside TrySetValue before any property is assigned. A value that cannot
      // be converted to bool therefore throws without changing the field or the base entry.
      set {
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }

    /// <summary>
    /// Resets the typed fields, the undocumented values and the base dictionary. The constructor
    /// calls this before any keyword is set.
    /// </summary>
    public override void Clear() {
      // The base dictionary is emptied first, so right after Clear no documented keyword counts as
      // set. The ConnectionString getter then writes nothing from its first loop.
      base.Clear();
      _AuthScheme = "NTLM";
      _AutoCache = false;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheQueryResult = false;
      _CacheTolerance = "600";
      _CallerId = "";
      _CRMVersion = "CRM2011+";
      _DefaultPrecision = "2";
      _DeviceCredentialLocation = "";
      _DeviceCredentialPassword = "";
      _DeviceName = "";
      _DevicePassword = "";
      _FirewallPassword = "";
      _FirewallPort = "";
      _FirewallServer = "";
      _FirewallType = "NONE";
      _FirewallUser = "";
      _IncludeCalculatedColumns = true;
      _InternetFacingDeployment = false;
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _Offline = false;
      _OrganizationName = "";
      _Other = "";
      _Pagesize = "500";
      _Password = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolWaitTime = "";
      _ProxyAuthScheme = "BASIC";
      _ProxyAutoDetect = true;
      _ProxyExceptions = "";
      _ProxyPassword = "";
      _ProxyPort = "80";
      _ProxyServer = "";
      _ProxySSLType = "AUTO";
      _ProxyUser = "";
      _PseudoColumns = "";
      _QueryMethod = "FetchXML";
      _QueryPassthrough = false;
      _Readonly = false;
      _RTK = "";
      _SSLCert = "";
      _SSLServerCert = "";
      _STSURL = "";
      _SupportEnhancedSQL = true;
      _Tables = "";
      _Timeout = "60";
      _Url = "";
      _UseConnectionPooling = false;
      _UseDisplayNames = false;
      _UseNameForPicklistValue = true;
      _User = "";
      _UseSimpleNames = false;
      _Verbosity = "1";
      _Views = "";
      // The dictionary is dropped rather than emptied. The UndocumentedProperties getter creates a
      // new empty one on the next access. The allowed-name list is left as it is.
      _undocumentedProperties = null;
    }

    public override ICollection Keys {
      get {
        // Returns every documented keyword, set or not, as spaced display names in this list's
        // order. Extra keywords are not included, so they must be reached by name through the
        // indexer.
        if (_validKeyWords == null) {
          List<string> kwlist = new List<string>();
          kwlist.Add("Auth Scheme");
          kwlist.Add("Auto Cache");
          kwlist.Add("Cache Connection");
          kwlist.Add("Cache Location");
          kwlist.Add("Cache Metadata");
          kwlist.Add("Cache Provider");
          kwlist.Add("Cache Query Result");
          kwlist.Add("Cache Tolerance");
          kwlist.Add("Caller Id");
          kwlist.Add("CRM Version");
          kwlist.Add("Default Precision");
          kwlist.Add("Device Credential Location");
          kwlist.Add("Device Credential Password");
          kwlist.Add("Device Name");
          kwlist.Add("Device Password");
          kwlist.Add("Firewall Password");
          kwlist.Add("Firewall Port");
          kwlist.Add("Firewall Server");
          kwlist.Add("Firewall Type");
          kwlist.Add("Firewall User");
          kwlist.Add("Include Calculated Columns");
          kwlist.Add("Internet Facing Deployment");
          kwlist.Add("Location");
          kwlist.Add("Logfile");
          kwlist.Add("Max Log File Size");
          kwlist.Add("Offline");
          kwlist.Add("Organization Name");
          kwlist.Add("Other");
          kwlist.Add("Pagesize");
          kwlist.Add("Password");
          kwlist.Add("Pool Idle Timeout");
          kwlist.Add("Pool Max Size");
          kwlist.Add("Pool Wait Time");
          kwlist.Add("Proxy Auth Scheme");
          kwlist.Add("Proxy Auto Detect");
          kwlist.Add("Proxy Exceptions");
          kwlist.Add("Proxy Password");
          kwlist.Add("Proxy Port");
          kwlist.Add("Proxy Server");
          kwlist.Add("Proxy SSL Type");
          kwlist.Add("Proxy User");
          kwlist.Add("Pseudo Columns");
          kwlist.Add("Query Method");
          kwlist.Add("Query Passthrough");
          kwlist.Add("Readonly");
          kwlist.Add("RTK");
          kwlist.Add("SSL Cert");
          kwlist.Add("SSL Server Cert");
          kwlist.Add("STSURL");
          kwlist.Add("Support Enhanced SQL");
          kwlist.Add("Tables");
          kwlist.Add("Timeout");
          kwlist.Add("Url");
          kwlist.Add("Use Connection Pooling");
          kwlist.Add("Use Display Names");
          kwlist.Add("Use Name For Picklist Value");
          kwlist.Add("User");
          kwlist.Add("Use Simple Names");
          kwlist.Add("Verbosity");
          kwlist.Add("Views");
          // Wrapped as read-only, so the returned collection cannot be used to add or drop
          // keywords.
          _validKeyWords = new ReadOnlyCollection<string>(kwlist.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Matches the key against the spaced display name without stripping whitespace. "auth scheme"
    /// or "AUTH SCHEME" therefore work, while the compact "AuthScheme" that the indexer accepts
    /// matches no branch and returns false.
    /// </summary>
    public override bool Remove(string key) {
      // The field is reset only when base.Remove actually removed an entry. For an unset keyword
      // the call falls through the remaining branches and returns false, leaving the field as it
      // was.
      if (0 == _comparer.Compare("Auth Scheme", key) && base.Remove(key)) {
        _AuthScheme = "NTLM";
        return true;
      }
      if (0 == _comparer.Compare("Auto Cache", key) && base.Remove(key)) {
        _AutoCache = false;
        return true;
      }
      if (0 == _comparer.Compare("Cache Connection", key) && base.Remove(key)) {
        _CacheConnection = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Location", key) && base.Remove(key)) {
        _CacheLocation = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Metadata", key) && base.Remove(key)) {
        _CacheMetadata = false;
        return true;
      }
      if (0 == _comparer.Compare("Cache Provider", key) && base.Remove(key)) {
        _CacheProvider = "";
        return true;
      }
      if (0 == _comparer.Compare("Cache Query Result", key) && base.Remove(key)) {
        _CacheQueryResult = false;
        return true;
      }
      if (0 == _comparer.Compare("Cache Tolerance", key) && base.Remove(key)) {
        _CacheTolerance = "600";
        return true;
      }
      if (0 == _comparer.Compare("Caller Id", key) && base.Remove(key)) {
        _CallerId = "";
        return true;
      }
      if (0 == _comparer.Compare("CRM Version", key) && base.Remove(key)) {
        _CRMVersion = "CRM2011+";
        return true;
      }
      if (0 == _comparer.Compare("Default Precision", key) && base.Remove(key)) {
        _DefaultPrecision = "2";
        return true;
      }
      if (0 == _comparer.Compare("Device Credential Location", key) && base.Remove(key)) {
        _DeviceCredentialLocation = "";
        return true;
      }
      if (0 == _comparer.Compare("Device Credential Password", key) && base.Remove(key)) {
        _DeviceCredentialPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("Device Name", key) && base.Remove(key)) {
        _DeviceName = "";
        return true;
      }
      if (0 == _comparer.Compare("Device Password", key) && base.Remove(key)) {
        _DevicePassword = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Password", key) && base.Remove(key)) {
        _FirewallPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Port", key) && base.Remove(key)) {
        _FirewallPort = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Server", key) && base.Remove(key)) {
        _FirewallServer = "";
        return true;
      }
      if (0 == _comparer.Compare("Firewall Type", key) && base.Remove(key)) {
        _FirewallType = "NONE";
        return true;
      }
      if (0 == _comparer.Compare("Firewall User", key) && base.Remove(key)) {
        _FirewallUser = "";
        return true;
      }
      // Resets to true, matching Clear, not to false like most boolean keywords.
      if (0 == _comparer.Compare("Include Calculated Columns", key) && base.Remove(key)) {
        _IncludeCalculatedColumns = true;
        return true;
      }
      if (0 == _comparer.Compare("Internet Facing Deployment", key) && base.Remove(key)) {
        _InternetFacingDeployment = false;
        return true;
      }
      if (0 == _comparer.Compare("Location", key) && base.Remove(key)) {
        _Location = "";
        return true;
      }
      if (0 == _comparer.Compare("Logfile", key) && base.Remove(key)) {
        _Logfile = "";
        return true;
      }
      if (0 == _comparer.Compare("Max Log File Size", key) && base.Remove(key)) {
        _MaxLogFileSize = "";
        return true;
      }
      if (0 == _comparer.Compare("Offline", key) && base.Remove(key)) {
        _Offline = false;
        return true;
      }
      if (0 == _comparer.Compare("Organization Name", key) && base.Remove(key)) {
        _OrganizationName = "";
        return true;
      }
      if (0 == _comparer.Compare("Other", key) && base.Remove(key)) {
        _Other = "";
        return true;
      }
      if (0 == _comparer.Compare("Pagesize", key) && base.Remove(key)) {
        _Pagesize = "500";
        return true;
      }
      if (0 == _comparer.Compare("Password", key) && base.Remove(key)) {
        _Password = "";
        return true;
      }
      if (0 == _comparer.Compare("Pool Idle Timeout", key) && base.Remove(key)) {
        _PoolIdleTimeout = "";
        return true;
      }
      if (0 == _comparer.Compare("Pool Max Size", key) && base.Remove(key)) {
        _PoolMaxSize = "100";
        return true;
      }
      if (0 == _comparer.Compare("Pool Wait Time", key) && base.Remove(key)) {
        _PoolWaitTime = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Auth Scheme", key) && base.Remove(key)) {
        _ProxyAuthScheme = "BASIC";
        return true;
      }
      // Also resets to true, as do SupportEnhancedSQL and UseNameForPicklistValue further down.
      if (0 == _comparer.Compare("Proxy Auto Detect", key) && base.Remove(key)) {
        _ProxyAutoDetect = true;
        return true;
      }
      if (0 == _comparer.Compare("Proxy Exceptions", key) && base.Remove(key)) {
        _ProxyExceptions = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Password", key) && base.Remove(key)) {
        _ProxyPassword = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Port", key) && base.Remove(key)) {
        _ProxyPort = "80";
        return true;
      }
      if (0 == _comparer.Compare("Proxy Server", key) && base.Remove(key)) {
        _ProxyServer = "";
        return true;
      }
      if (0 == _comparer.Compare("Proxy SSL Type", key) && base.Remove(key)) {
        _ProxySSLType = "AUTO";
        return true;
      }
      if (0 == _comparer.Compare("Proxy User", key) && base.Remove(key)) {
        _ProxyUser = "";
        return true;
      }
      if (0 == _comparer.Compare("Pseudo Columns", key) && base.Remove(key)) {
        _PseudoColumns = "";
        return true;
      }
      if (0 == _comparer.Compare("Query Method", key) && base.Remove(key)) {
        _QueryMethod = "FetchXML";
        return true;
      }
      if (0 == _comparer.Compare("Query Passthrough", key) && base.Remove(key)) {
        _QueryPassthrough = false;
        return true;
      }
      if (0 == _comparer.Compare("Readonly", key) && base.Remove(key)) {
        _Readonly = false;
        return true;
      }
      if (0 == _comparer.Compare("RTK", key) && base.Remove(key)) {
        _RTK = "";
        return true;
      }
      if (0 == _comparer.Compare("SSL Cert", key) && base.Remove(key)) {
        _SSLCert = "";
        return true;
      }
      if (0 == _comparer.Compare("SSL Server Cert", key) && base.Remove(key)) {
        _SSLServerCert = "";
        return true;
      }
      if (0 == _comparer.Compare("STSURL", key) && base.Remove(key)) {
        _STSURL = "";
        return true;
      }
      if (0 == _comparer.Compare("Support Enhanced SQL", key) && base.Remove(key)) {
        _SupportEnhancedSQL = true;
        return true;
      }
      if (0 == _comparer.Compare("Tables", key) && base.Remove(key)) {
        _Tables = "";
        return true;
      }
      if (0 == _comparer.Compare("Timeout", key) && base.Remove(key)) {
        _Timeout = "60";
        return true;
      }
      if (0 == _comparer.Compare("Url", key) && base.Remove(key)) {
        _Url = "";
        return true;
      }
      if (0 == _comparer.Compare("Use Connection Pooling", key) && base.Remove(key)) {
        _UseConnectionPooling = false;
        return true;
      }
      if (0 == _comparer.Compare("Use Display Names", key) && base.Remove(key)) {
        _UseDisplayNames = false;
        return true;
      }
      if (0 == _comparer.Compare("Use Name For Picklist Value", key) && base.Remove(key)) {
        _UseNameForPicklistValue = true;
        return true;
      }
      if (0 == _comparer.Compare("User", key) && base.Remove(key)) {
        _User = "";
        return true;
      }
      if (0 == _comparer.Compare("Use Simple Names", key) && base.Remove(key)) {
        _UseSimpleNames = false;
        return true;
      }
      if (0 == _comparer.Compare("Verbosity", key) && base.Remove(key)) {
        _Verbosity = "1";
        return true;
      }
      if (0 == _comparer.Compare("Views", key) && base.Remove(key)) {
        _Views = "";
        return true;
      }
      // Reached for unknown keys, for compact spellings and for extra keywords alike. Extra values
      // are not removed here and stay in UndocumentedProperties until Clear runs.
      return false;
    }

    /// <summary>
    /// Builds the exception rather than throwing it, so each caller writes throw
    /// InvalidKeyword(key) and the throw stays visible at the call site. For key "foo" the message
    /// reads Keyword not supported: 'foo'.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(string.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Stores the string form under the display name. This uses the current culture, unlike the
    /// invariant conversion in the ConnectionString getter. For the bool and string values passed
    /// in, both produce the same text.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = (value == null ? null : Convert.ToString(value));
    }

    public override bool TryGetValue(string key, out object value) {
      // Removes all whitespace first, so "Auth Scheme", "auth scheme" and "AuthScheme" reach the
      // same branch. A null key makes Regex.Replace throw ArgumentNullException. Documented
      // keywords always return true with the field's current value, even when unset, so true here
      // does not mean the keyword appears in the connection string.
      key = Regex.Replace(key, @"\s+", string.Empty);
      // Set before any check so that the out value is null on every false return.
      value = null;
      // Each branch compares the stripped key with the compact lower-case keyword as a whole
      // string. The order of the branches therefore does not change which one matches.
      if (0 == _comparer.Compare(key, "authscheme")) {
        value = AuthScheme;
        return true;
      }
      if (0 == _comparer.Compare(key, "autocache")) {
        value = AutoCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
        value = CacheConnection;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation")) {
        value = CacheLocation;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata")) {
        value = CacheMetadata;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheprovider")) {
        value = CacheProvider;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachequeryresult")) {
        value = CacheQueryResult;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachetolerance")) {
        value = CacheTolerance;
        return true;
      }
      if (0 == _comparer.Compare(key, "callerid")) {
        value = CallerId;
        return true;
      }
      if (0 == _comparer.Compare(key, "crmversion")) {
        value = CRMVersion;
        return true;
      }
      if (0 == _comparer.Compare(key, "defaultprecision")) {
        value = DefaultPrecision;
        return true;
      }
      if (0 == _comparer.Compare(key, "devicecredentiallocation")) {
        value = DeviceCredentialLocation;
        return true;
      }
      if (0 == _comparer.Compare(key, "devicecredentialpassword")) {
        value = DeviceCredentialPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "devicename")) {
        value = DeviceName;
        return true;
      }
      if (0 == _comparer.Compare(key, "devicepassword")) {
        value = DevicePassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallpassword")) {
        value = FirewallPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallport")) {
        value = FirewallPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallserver")) {
        value = FirewallServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalltype")) {
        value = FirewallType;
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalluser")) {
        value = FirewallUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "includecalculatedcolumns")) {
        value = IncludeCalculatedColumns;
        return true;
      }
      if (0 == _comparer.Compare(key, "internetfacingdeployment")) {
        value = InternetFacingDeployment;
        return true;
      }
      if (0 == _comparer.Compare(key, "location")) {
        value = Location;
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile")) {
        value = Logfile;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        value = MaxLogFileSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "offline")) {
        value = Offline;
        return true;
      }
      if (0 == _comparer.Compare(key, "organizationname")) {
        value = OrganizationName;
        return true;
      }
      if (0 == _comparer.Compare(key, "other")) {
        value = Other;
        return true;
      }
      if (0 == _comparer.Compare(key, "pagesize")) {
        value = Pagesize;
        return true;
      }
      // Returns the field through the property, so an unset password yields an empty string, not
      // null.
      if (0 == _comparer.Compare(key, "password")) {
        value = Password;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolidletimeout")) {
        value = PoolIdleTimeout;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolmaxsize")) {
        value = PoolMaxSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolwaittime")) {
        value = PoolWaitTime;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyauthscheme")) {
        value = ProxyAuthScheme;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyautodetect")) {
        value = ProxyAutoDetect;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyexceptions")) {
        value = ProxyExceptions;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxypassword")) {
        value = ProxyPassword;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyport")) {
        value = ProxyPort;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyserver")) {
        value = ProxyServer;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyssltype")) {
        value = ProxySSLType;
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyuser")) {
        value = ProxyUser;
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns")) {
        value = PseudoColumns;
        return true;
      }
      if (0 == _comparer.Compare(key, "querymethod")) {
        value = QueryMethod;
        return true;
      }
      if (0 == _comparer.Compare(key, "querypassthrough")) {
        value = QueryPassthrough;
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly")) {
        value = Readonly;
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk")) {
        value = RTK;
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        value = SSLCert;
        return true;
      }
      if (0 == _comparer.Compare(key, "sslservercert")) {
        value = SSLServerCert;
        return true;
      }
      if (0 == _comparer.Compare(key, "stsurl")) {
        value = STSURL;
        return true;
      }
      if (0 == _comparer.Compare(key, "supportenhancedsql")) {
        value = SupportEnhancedSQL;
        return true;
      }
      if (0 == _comparer.Compare(key, "tables")) {
        value = Tables;
        return true;
      }
      if (0 == _comparer.Compare(key, "timeout")) {
        value = Timeout;
        return true;
      }
      if (0 == _comparer.Compare(key, "url")) {
        value = Url;
        return true;
      }
      if (0 == _comparer.Compare(key, "useconnectionpooling")) {
        value = UseConnectionPooling;
        return true;
      }
      if (0 == _comparer.Compare(key, "usedisplaynames")) {
        value = UseDisplayNames;
        return true;
      }
      if (0 == _comparer.Compare(key, "usenameforpicklistvalue")) {
        value = UseNameForPicklistValue;
        return true;
      }
      // A whole-string match, so "User Name" stripped to "username" does not land here and falls
      // through to the extra-keyword list, where it is not listed either.
      if (0 == _comparer.Compare(key, "user")) {
        value = User;
        return true;
      }
      if (0 == _comparer.Compare(key, "usesimplenames")) {
        value = UseSimpleNames;
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        value = Verbosity;
        return true;
      }
      if (0 == _comparer.Compare(key, "views")) {
        value = Views;
        return true;
      }
      // The list entries are lower case, so the key is lowered before the lookup. Such a keyword
      // returns true with a null value when it has not been set, so callers cannot tell "unset"
      // from "not found" by the result alone.
      key = key.ToLowerInvariant();
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key))
          value = UndocumentedProperties[key];
        else
          value = null;
        // True with a null value means the name is allowed but nothing has been stored for it.
        return true;
      }
      // Neither a documented nor an allowed extra keyword. The indexer turns this result into
      // ArgumentException.
      return false;
    }

    /// <summary>
    /// Created on demand, so the ConnectionString getter and TryGetValue can query it without null
    /// checks. Being internal, it can be used directly elsewhere in the assembly. Its default
    /// comparer is case-sensitive, so a key added in a case other than lower would not be found by
    /// the lowered lookups here.
    /// </summary>
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        if (_undocumentedProperties == null) {
          _undocumentedProperties = new Dictionary<string, string>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// List.Contains compares exactly and case-sensitively, which is why both lookups lower the key
    /// before calling it.
    /// </summary>
    private List<string> ProviderUndocumentedPropertyList {
      get {
        if (_providerUndocumentedPropertyList == null) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    private static List<string> GetDefaultUndocumentedPropertyList() {
      // A new list is returned on each call, so every builder owns its copy. Each name is lower
      // case with no spaces, which is the form a key takes after TryGetValue or TrySetValue strips
      // whitespace and lowers it. For example, "Batch Size" becomes "batchsize" and is found here.
      var undocumentedPropertyList = new List<string>(new string[] { "allowreadonlycolumnsinupdate", "batchsize", "booleanasbit", "cachecommandtimeout", "cachedriver", "cacheoptions", "cachetransactionsize", "charset", "checkpromptmode", "clientculture", "connectonopen", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "defaultcolumnsize", "enableforeignkeydetection", "enablemultipesyncs", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "getlookupfields", "ignoretypeerrors", "ignoretypes", "includedualtable", "limitkeysize", "maptoint", "maptolongvarchar", "maptowvarchar", "maximumcolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthtokenleasetime", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "preloaddatalocation", "querycache", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "setbigstringtryclob", "supportaccesslinkedmode", "uppercaseidentifiers", "usecacheinaccesslinkedmode" });
      return undocumentedPropertyList;
    }

    private bool TrySetValue(string key, object value) {
      // Uses the same whitespace stripping and comparison as TryGetValue. String keywords go
      // through Convert.ToString, so null becomes an empty string. Boolean keywords go through
      // Convert.ToBoolean, so null becomes false and text other than true or false in any case
      // throws FormatException. Assignment goes through the property, so the field and the base
      // dictionary change together.
      key = Regex.Replace(key, @"\s+", string.Empty);
      if (0 == _comparer.Compare(key, "authscheme")) {
        AuthScheme = Convert.ToString(value);
        return true;
      }
      // Example: the indexer key "Auto Cache" with value "true" strips to "AutoCache", matches
      // here and sets AutoCache to true. SetValue then stores "True" under "Auto Cache".
      if (0 == _comparer.Compare(key, "autocache")) {
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection")) {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation")) {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata")) {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheprovider")) {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachequeryresult")) {
        CacheQueryResult = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachetolerance")) {
        CacheTolerance = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "callerid")) {
        CallerId = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "crmversion")) {
        CRMVersion = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "defaultprecision")) {
        DefaultPrecision = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "devicecredentiallocation")) {
        DeviceCredentialLocation = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "devicecredentialpassword")) {
        DeviceCredentialPassword = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "devicename")) {
        DeviceName = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "devicepassword")) {
        DevicePassword = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallpassword")) {
        FirewallPassword = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallport")) {
        FirewallPort = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewallserver")) {
        FirewallServer = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalltype")) {
        FirewallType = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "firewalluser")) {
        FirewallUser = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "includecalculatedcolumns")) {
        IncludeCalculatedColumns = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "internetfacingdeployment")) {
        InternetFacingDeployment = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "location")) {
        Location = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile")) {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize")) {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "offline")) {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "organizationname")) {
        OrganizationName = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "other")) {
        Other = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "pagesize")) {
        Pagesize = Convert.ToString(value);
        return true;
      }
      // Any object is accepted and turned into text; a number such as 1234 is stored as "1234".
      if (0 == _comparer.Compare(key, "password")) {
        Password = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolidletimeout")) {
        PoolIdleTimeout = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolmaxsize")) {
        PoolMaxSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolwaittime")) {
        PoolWaitTime = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyauthscheme")) {
        ProxyAuthScheme = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyautodetect")) {
        ProxyAutoDetect = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyexceptions")) {
        ProxyExceptions = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxypassword")) {
        ProxyPassword = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyport")) {
        ProxyPort = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyserver")) {
        ProxyServer = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyssltype")) {
        ProxySSLType = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "proxyuser")) {
        ProxyUser = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns")) {
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "querymethod")) {
        QueryMethod = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "querypassthrough")) {
        QueryPassthrough = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly")) {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk")) {
        RTK = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sslcert")) {
        SSLCert = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "sslservercert")) {
        SSLServerCert = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "stsurl")) {
        STSURL = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "supportenhancedsql")) {
        SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "tables")) {
        Tables = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "timeout")) {
        Timeout = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "url")) {
        Url = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "useconnectionpooling")) {
        UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "usedisplaynames")) {
        UseDisplayNames = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "usenameforpicklistvalue")) {
        UseNameForPicklistValue = Convert.ToBoolean(value);
        return true;
      }
      // Assigning through the indexer key "user" updates both _User and the base entry "User", so
      // the keyword is then written by the ConnectionString getter.
      if (0 == _comparer.Compare(key, "user")) {
        User = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "usesimplenames")) {
        UseSimpleNames = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity")) {
        Verbosity = Convert.ToString(value);
        return true;
      }
      // The last documented branch. A key that gets past it is tried against the extra-keyword
      // list below.
      if (0 == _comparer.Compare(key, "views")) {
        Views = Convert.ToString(value);
        return true;
      }
      // The same lower-case lookup as in TryGetValue. An allowed key is added on first set and
      // overwritten after that, so a duplicate key in a connection string keeps the last value.
      key = key.ToLowerInvariant();
      // A value assigned here always becomes a string, so a number given through the indexer is
      // read back as text.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        if (UndocumentedProperties.ContainsKey(key))
          UndocumentedProperties[key] = Convert.ToString(value);
        else
          UndocumentedProperties.Add(key, Convert.ToString(value));
        // Extra values bypass SetValue, so they never enter the base dictionary. Only the
        // ConnectionString getter's second loop writes them.
        return true;
      }
      // Unknown keyword. The indexer setter throws ArgumentException, and no field, base entry or
      // extra value has been changed.
      return false;
    }
  }
}
