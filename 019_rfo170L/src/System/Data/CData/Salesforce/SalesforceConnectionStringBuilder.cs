/*
 * Keeps Salesforce provider connection settings in two matching forms: a typed backing field per
 * setting, and the text pairs held by the DbConnectionStringBuilder base store. Each property
 * setter writes its field and then, through SetValue, the base entry under the spaced display
 * name. The indexer, TryGetValue and TrySetValue accept a name in any spacing or case by stripping
 * whitespace and then comparing without regard to case. A fixed list of extra lowercase names is
 * kept apart in UndocumentedProperties. The ConnectionString getter rebuilds text from assigned
 * keys plus stored extras, and its setter normalizes text before the base class reapplies it.
 */
namespace System.Data.CData.Salesforce
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Text.RegularExpressions;
    using System.Data.CData.Salesforce.UI;
    using System.ComponentModel.Design;
    using System.Drawing.Design;

    /// <summary>
    /// The SalesforceConnectionStringBuilder provides a simple way to create and manage the contents of connection strings used by
    /// the DbConnection class.
    /// </summary>
    [TypeConverter(typeof(SalesforceConnectionStringBuilderPropertySorter))]
    [DefaultProperty("User")]
    public class SalesforceConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// Typed backing fields, one per documented setting. Property getters read only these, so a
        /// field holds a value even when the base store has no entry for it. None of them has an
        /// initializer; their defaults are assigned in Clear. The constructor must therefore run
        /// Clear before anything reads them, or strings would be null and bools false regardless of
        /// the DefaultValue attributes.
        /// </summary>
        private bool _AllOrNone;
        private string _APIVersion;
        private bool _AutoCache;
        private string _BulkPollingInterval;
        private string _BulkQueryTimeout;
        private string _CacheConnection;
        private string _CacheLocation;
        private bool _CacheMetadata;
        private string _CacheProvider;
        private bool _CacheQueryResult;
        private string _CacheTolerance;
        private string _CallbackURL;
        private string _FirewallPassword;
        private string _FirewallPort;
        private string _FirewallServer;
        private string _FirewallType;
        private string _FirewallUser;
        private string _InitiateOAuth;
        private string _Location;
        private string _Logfile;
        private string _LoginURL;
        private string _MaxLogFileSize;
        private string _OAuthAccessToken;
        private string _OAuthClientId;
        private string _OAuthClientSecret;
        private string _OAuthRefreshToken;
        private string _OAuthServerUrl;
        private string _OAuthSettingsLocation;
        private bool _Offline;
        private string _Other;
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
        private bool _Readonly;
        private string _RTK;
        private string _SecurityToken;
        private string _SessionTimeout;
        private string _SSLClientCert;
        private string _SSLClientCertPassword;
        private string _SSLClientCertSubject;
        private string _SSLClientCertType;
        private string _SSLServerCert;
        private string _SSOLoginUrl;
        private string _SSOProperties;
        private string _SSOTokenUrl;
        private bool _SupportEnhancedSQL;
        private string _Tables;
        private string _Timeout;
        private bool _UseBulkAPI;
        private bool _UseConnectionPooling;
        private string _User;
        private bool _UseSandbox;
        private string _Verbosity;
        private string _Views;
        /// <summary>
        /// Values for the extra names in ProviderUndocumentedPropertyList, keyed by the
        /// whitespace-free lowercase name. It is created lazily by UndocumentedProperties and set
        /// back to null by Clear. These values are never written to the base store, so only the
        /// ConnectionString getter and TryGetValue ever see them; base members such as ContainsKey
        /// or Count do not.
        /// </summary>
        private Dictionary<string, string> _undocumentedProperties;
        /// <summary>
        /// Cached copy of the accepted extra names, filled on first use from
        /// GetDefaultUndocumentedPropertyList and kept for the builder's lifetime.
        /// </summary>
        private List<string> _providerUndocumentedPropertyList;

        /// <summary>
        /// Initializes a new instance of the SalesforceConnectionStringBuilder class.
        /// </summary>
        public SalesforceConnectionStringBuilder() : this("")
        {
        }

        /// <summary>
        /// Per-instance cache for the Keys property. It stays null until Keys is first read and is
        /// never reset afterwards, not even by Clear.
        /// </summary>
        private ReadOnlyCollection<string> _validKeyWords = null;
	    /// <summary>
	    /// Ordinal, case-insensitive comparer shared by Remove, TryGetValue and TrySetValue.
	    /// Because TryGetValue and TrySetValue strip whitespace first, 'Proxy SSL Type',
	    /// 'proxyssltype' and 'PROXYSSLTYPE' all reach the same setting there. Remove compares the
	    /// display name with its spaces intact.
	    /// </summary>
	    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
        
        /// <summary>
        /// Initializes a new instance of the SalesforceConnectionStringBuilder class. The new instance is 
        /// based on the DbConnectionStringBuilder and allows manipulation of the connection string that is associated
        /// with the SalesforceDataAdapter.
        /// </summary>
        /// <param name="connString">The basis for the object's internal connection string.</param>
        public SalesforceConnectionStringBuilder(string connString)
        {
            // Clear must come first: it gives every backing field its default and empties the base
            // store. The parameterless constructor passes an empty string here, and the
            // ConnectionString setter hands that straight to the base class.
            Clear();
            // This assignment uses the ConnectionString declared in this class, not the base one,
            // so non-empty text is normalized by ConnectionStringParser first.
            ConnectionString = connString;
        }
        
        /// <summary>
        /// Gets the connection string assoicated with the SalesforceConnectionStringBuilder.
        /// </summary>
        public string ConnectionString
        {
            // Rebuilds the text on every read rather than returning the base string. Because this
            // property hides the base one instead of overriding it, code holding the object as a
            // DbConnectionStringBuilder reaches the base version instead. Keys yields the 64
            // spaced display names, and the base ShouldSerialize passes only names that have an
            // entry in the base store. Settings left at their defaults are therefore omitted. For
            // example, after User = "x" and AllOrNone = true, only 'user' and 'all or none' are
            // added.
            get{
                var tc = new TokenCollection();
                foreach(string key in Keys)
                {
                    // Lowercasing does not stop the lookups from matching. The base store compares
                    // keys without regard to case, and TryGetValue drops the spaces and also
                    // ignores case.
                    string keyname = key.ToLowerInvariant();
                    object value;
                    // The value is then read again through the indexer, which calls TryGetValue
                    // once more and returns the typed property value. A bool is formatted with the
                    // invariant culture, so AllOrNone = true becomes the text True.
                    if(ShouldSerialize(keyname) && TryGetValue(keyname, out value))
                        tc.Add(keyname, this[keyname] == null ? null : Convert.ToString(this[keyname], System.Globalization.CultureInfo.InvariantCulture));
                }
                // Extras are appended after the documented keys, in list order, and only for names
                // that have a value in UndocumentedProperties. Since these values never reach the
                // base store, ShouldSerialize cannot be used to test them.
                foreach(var key in ProviderUndocumentedPropertyList){
                    string keyname = key.ToLowerInvariant(); 
                    if(UndocumentedProperties.ContainsKey(keyname))
                        tc.Add(keyname, UndocumentedProperties[keyname]);
                }
				string s = tc.ToString();
                return s;
            }
            set{
	            // Null or empty text skips the parser. The base setter still clears the builder
	            // through the Clear override here, so every field returns to its default and all
	            // extras are dropped.
	            if (string.IsNullOrEmpty(value))
	            {
	                base.ConnectionString = value;
	            }
				else
				{
					// ConnectionStringParser splits the incoming text into key/value tokens.
					// Re-emitting them through TokenCollection rewrites the text before the base
					// class parses it again.
					var pa = new ConnectionStringParser(value);
                    Token t;
					var tc = new TokenCollection();
					// get_next_token returns null once the text is used up, which ends the loop. A
					// key that appears twice is passed to TokenCollection twice.
					while((t  = pa.get_next_token()) != null)
					{
						tc.Add(t.key, t.val);
					}
					// The base setter clears the builder through the Clear override here, then
					// assigns each parsed pair through the overridden indexer. That is how the
					// typed fields and the extra values get filled from text. A keyword that
					// TrySetValue does not recognise makes the indexer throw ArgumentException,
					// and so does bool text that Convert.ToBoolean rejects.
					base.ConnectionString = tc.ToString();
				}
            }
        }
         
		/// <summary>
		/// A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.
		/// </summary>
		[Description("A boolean indicating if you would like all inserts, updates, or deletes to fail in a request if even a single record fails.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("All Or None")]
		[DefaultValue(false)]
        [Category("")]
		public bool AllOrNone
		{
			// Reads only the field. After Clear this returns false even though the base store has
			// no 'All Or None' entry yet, which is why the ConnectionString getter leaves it out.
			get {
				return _AllOrNone;
			}
			// Writing the field and then SetValue keeps the typed value and the base entry in
			// step. Text arriving through TrySetValue has already gone through Convert.ToBoolean,
			// so the text 'true' sets this to true.
			set {
				_AllOrNone = value;
				SetValue("All Or None", value);
			}
		}
		/// <summary>
		/// The version of the Salesforce API used.
		/// </summary>
		[Description("The version of the Salesforce API used.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("API Version")]
		[DefaultValue("40.0")]
        [Category("")]
		public string APIVersion
		{
			get {
				return _APIVersion;
			}
			// Stored as text under 'API Version'. No format check happens here, so any string is
			// kept. Clear and Remove both restore 40.0, matching the DefaultValue attribute.
			set {
				_APIVersion = value;
				SetValue("API Version", value);
			}
		}
		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .
		/// </summary>
		[Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
		[DisplayName("Auto Cache")]
		[DefaultValue(false)]
		public bool AutoCache
		{
			get {
				return _AutoCache;
			}
			// The field keeps the bool itself, while the base store receives the text from
			// Convert.ToString, for example True or False.
			set {
				_AutoCache = value;
				SetValue("Auto Cache", value);
			}
		}
		/// <summary>
		/// The time interval in milliseconds between requests that check the availability of the bulk query response. The default value is 500 ms.
		/// </summary>
		[Description("The time interval in milliseconds between requests that check the availability of the bulk query response. The default value is 500 ms.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Bulk Polling Interval")]
		[DefaultValue("500")]
        [Category("")]
		public string BulkPollingInterval
		{
			get {
				return _BulkPollingInterval;
			}
			// Kept as a string although it describes milliseconds, so a non-numeric value is
			// stored unchanged. The default 500 comes from Clear and Remove.
			set {
				_BulkPollingInterval = value;
				SetValue("Bulk Polling Interval", value);
			}
		}
		/// <summary>
		/// The timeout in minutes for which the provider will wait for a bulk query response.  The default value is 25 minutes.
		/// </summary>
		[Description("The timeout in minutes for which the provider will wait for a bulk query response.  The default value is 25 minutes.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[DisplayName("Bulk Query Timeout")]
		[DefaultValue("25")]
        [Category("")]
		public string BulkQueryTimeout
		{
			get {
				return _BulkQueryTimeout;
			}
			// Minutes held as text. Clear and Remove set 25, which has to stay equal to the
			// DefaultValue attribute so that a designer treats a reset value as the default.
			set {
				_BulkQueryTimeout = value;
				SetValue("Bulk Query Timeout", value);
			}
		}
		/// <summary>
		/// The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Connection")]
		[DefaultValue("")]
		public string CacheConnection
		{
			get {
				return _CacheConnection;
			}
			// An empty string is a real entry: assigning "" stores an empty value under 'Cache
			// Connection' and makes the key serialize. Assigning null removes the entry instead.
			set {
				_CacheConnection = value;
				SetValue("Cache Connection", value);
			}
		}
		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[Description("Specifies the path to the cache when caching to a file.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Location")]
		[DefaultValue("")]
		public string CacheLocation
		{
			get {
				return _CacheLocation;
			}
			// Follows the same empty-versus-null rule as the other string settings. The field
			// takes whatever value is passed, null included.
			set {
				_CacheLocation = value;
				SetValue("Cache Location", value);
			}
		}
		/// <summary>
		/// Whether or not to cache the table metadata to a file store.
		/// </summary>
		[Description("Whether or not to cache the table metadata to a file store.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
		[DisplayName("Cache Metadata")]
		[DefaultValue(false)]
		public bool CacheMetadata
		{
			get {
				return _CacheMetadata;
			}
			// When set through the indexer, a null value becomes false because TrySetValue uses
			// Convert.ToBoolean. Text other than true or false makes that conversion throw
			// FormatException before this setter runs.
			set {
				_CacheMetadata = value;
				SetValue("Cache Metadata", value);
			}
		}
		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[Description("The name of the provider to be used to cache data.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Cache Provider")]
		[DefaultValue("")]
		public string CacheProvider
		{
			get {
				return _CacheProvider;
			}
			// Stored under 'Cache Provider'. This class makes no cross-check between this value
			// and CacheConnection or CacheLocation.
			set {
				_CacheProvider = value;
				SetValue("Cache Provider", value);
			}
		}
		/// <summary>
		/// With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.
		/// </summary>
		[Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
		[DisplayName("Cache Query Result")]
		[DefaultValue(false)]
		public bool CacheQueryResult
		{
			get {
				return _CacheQueryResult;
			}
			// The builder records this independently of AutoCache and does not check how the two
			// are combined.
			set {
				_CacheQueryResult = value;
				SetValue("Cache Query Result", value);
			}
		}
		/// <summary>
		/// The tolerance for stale data in the cache specified in seconds when using AutoCache .
		/// </summary>
		[Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("Caching")]
		[DisplayName("Cache Tolerance")]
		[DefaultValue("600")]
		public string CacheTolerance
		{
			get {
				return _CacheTolerance;
			}
			// Seconds held as text. The default 600 is restored by Clear and by Remove.
			set {
				_CacheTolerance = value;
				SetValue("Cache Tolerance", value);
			}
		}
		/// <summary>
		/// The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.
		/// </summary>
		[Description("The OAuth callback URL to return to when authenticating. This value must match the callback URL you specify in your app settings.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("Callback URL")]
		[DefaultValue("http://localhost:33333")]
		public string CallbackURL
		{
			get {
				return _CallbackURL;
			}
			// Clear and Remove reset this to the localhost default shown in the attribute. The
			// setter does not check that the text is a URL.
			set {
				_CallbackURL = value;
				SetValue("Callback URL", value);
			}
		}
		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.
		/// </summary>
		[PasswordPropertyText(true)]
		[Description("A password used to authenticate to a proxy-based firewall.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall Password")]
		[DefaultValue("")]
		public string FirewallPassword
		{
			get {
				return _FirewallPassword;
			}
			// PasswordPropertyText only masks the value in property-editing UI. The value itself
			// is kept as plain text in the field and the base store, and it appears in the
			// ConnectionString output once assigned.
			set {
				_FirewallPassword = value;
				SetValue("Firewall Password", value);
			}
		}
		/// <summary>
		/// The TCP port for a proxy-based firewall.
		/// </summary>
		[Description("The TCP port for a proxy-based firewall.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall Port")]
		[DefaultValue("")]
		public string FirewallPort
		{
			get {
				return _FirewallPort;
			}
			// A port number kept as text with an empty default, so an unset port reads back as an
			// empty string rather than a number.
			set {
				_FirewallPort = value;
				SetValue("Firewall Port", value);
			}
		}
		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
		[Description("The name or IP address of a proxy-based firewall.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall Server")]
		[DefaultValue("")]
		public string FirewallServer
		{
			get {
				return _FirewallServer;
			}
			// Name or address kept as free text with an empty default.
			set {
				_FirewallServer = value;
				SetValue("Firewall Server", value);
			}
		}
		/// <summary>
		/// The protocol used by a proxy-based firewall.
		/// </summary>
		[Description("The protocol used by a proxy-based firewall.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[DisplayName("Firewall Type")]
		[DefaultValue("NONE")]
		public string FirewallType
		{
			get {
				return _FirewallType;
			}
			// The CandidateValue list and the converter are attached for editing only. The setter
			// accepts any string, so a value outside NONE, TUNNEL, SOCKS4 and SOCKS5 is stored
			// unchanged, in whatever case it was given.
			set {
				_FirewallType = value;
				SetValue("Firewall Type", value);
			}
		}
		/// <summary>
		/// The user name to use to authenticate with a proxy-based firewall.
		/// </summary>
		[Description("The user name to use to authenticate with a proxy-based firewall.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Firewall")]
		[DisplayName("Firewall User")]
		[DefaultValue("")]
		public string FirewallUser
		{
			get {
				return _FirewallUser;
			}
			// Free text with an empty default, written under 'Firewall User'.
			set {
				_FirewallUser = value;
				SetValue("Firewall User", value);
			}
		}
		/// <summary>
		/// Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.
		/// </summary>
		[Description("Set this property to initiate the process to obtain or refresh the OAuth access token when you connect.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("OFF,GETANDREFRESH,REFRESH")]
		[DisplayName("Initiate OAuth")]
		[DefaultValue("OFF")]
		public string InitiateOAuth
		{
			get {
				return _InitiateOAuth;
			}
			// As with the other choice lists, OFF, GETANDREFRESH and REFRESH are not enforced
			// here. Case is kept exactly as given.
			set {
				_InitiateOAuth = value;
				SetValue("Initiate OAuth", value);
			}
		}
		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Editor(typeof(FolderSelector), typeof(UITypeEditor))]
		[Category("Schema")]
		[DisplayName("Location")]
		[DefaultValue("")]
		public string Location
		{
			get {
				return _Location;
			}
			// The folder editor applies only inside a designer. Code may assign any path text, and
			// nothing checks that the directory exists.
			set {
				_Location = value;
				SetValue("Location", value);
			}
		}
		/// <summary>
		/// A path to the log file.
		/// </summary>
		[Description("A path to the log file.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Editor(typeof(FileSelector), typeof(UITypeEditor))]
		[Category("Logging")]
		[DisplayName("Logfile")]
		[DefaultValue("")]
		public string Logfile
		{
			get {
				return _Logfile;
			}
			// The file editor is for designer use only. Any path text is accepted and stored under
			// 'Logfile'.
			set {
				_Logfile = value;
				SetValue("Logfile", value);
			}
		}
		/// <summary>
		/// URL to the Salesforce server used for logging in.
		/// </summary>
		[Description("URL to the Salesforce server used for logging in.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Login URL")]
		[DefaultValue("")]
		public string LoginURL
		{
			get {
				return _LoginURL;
			}
			// Free text with an empty default. No relation to UseSandbox is checked here.
			set {
				_LoginURL = value;
				SetValue("Login URL", value);
			}
		}
		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		/// </summary>
		[Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Logging")]
		[DisplayName("Max Log File Size")]
		[DefaultValue("")]
		public string MaxLogFileSize
		{
			get {
				return _MaxLogFileSize;
			}
			// Free text such as 10MB. No size parsing happens in this class.
			set {
				_MaxLogFileSize = value;
				SetValue("Max Log File Size", value);
			}
		}
		/// <summary>
		/// The access token for connecting using OAuth.
		/// </summary>
		[Description("The access token for connecting using OAuth.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Access Token")]
		[DefaultValue("")]
		public string OAuthAccessToken
		{
			get {
				return _OAuthAccessToken;
			}
			// Token values are held as ordinary strings and serialize like any other setting once
			// assigned.
			set {
				_OAuthAccessToken = value;
				SetValue("OAuth Access Token", value);
			}
		}
		/// <summary>
		/// The client Id assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Client Id")]
		[DefaultValue("")]
		public string OAuthClientId
		{
			get {
				return _OAuthClientId;
			}
			// Free text with an empty default, written under 'OAuth Client Id'.
			set {
				_OAuthClientId = value;
				SetValue("OAuth Client Id", value);
			}
		}
		/// <summary>
		/// The client secret assigned when you register your application with an OAuth authorization server.
		/// </summary>
		[Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Client Secret")]
		[DefaultValue("")]
		public string OAuthClientSecret
		{
			get {
				return _OAuthClientSecret;
			}
			// Unlike the password settings, this carries no PasswordPropertyText attribute, so
			// property-editing UI shows it unmasked.
			set {
				_OAuthClientSecret = value;
				SetValue("OAuth Client Secret", value);
			}
		}
		/// <summary>
		/// The OAuth refresh token for the corresponding OAuth access token.
		/// </summary>
		[Description("The OAuth refresh token for the corresponding OAuth access token.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Refresh Token")]
		[DefaultValue("")]
		public string OAuthRefreshToken
		{
			get {
				return _OAuthRefreshToken;
			}
			// Plain string with an empty default. As with the access token, it is serialized once
			// assigned.
			set {
				_OAuthRefreshToken = value;
				SetValue("OAuth Refresh Token", value);
			}
		}
		/// <summary>
		/// The server URL to use if authenticating with OAuth.
		/// </summary>
		[Description("The server URL to use if authenticating with OAuth.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Server Url")]
		[DefaultValue("")]
		public string OAuthServerUrl
		{
			get {
				return _OAuthServerUrl;
			}
			// Free text with an empty default. No URL check is made here.
			set {
				_OAuthServerUrl = value;
				SetValue("OAuth Server Url", value);
			}
		}
		/// <summary>
		/// The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH.
		/// </summary>
		[Description("The location of the settings file where OAuth values are saved when InitiateOAuth is set to GETANDREFRESH or REFRESH.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("OAuth")]
		[DisplayName("OAuth Settings Location")]
		[DefaultValue("%APPDATA%\\CData\\Salesforce Data Provider\\OAuthSettings.txt")]
		public string OAuthSettingsLocation
		{
			get {
				return _OAuthSettingsLocation;
			}
			// The default path contains an environment-variable token that is stored as literal
			// text. Nothing in this class expands it.
			set {
				_OAuthSettingsLocation = value;
				SetValue("OAuth Settings Location", value);
			}
		}
		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[Description("Use offline mode to get the data from the cache instead of the live source.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Caching")]
		[DisplayName("Offline")]
		[DefaultValue(false)]
		public bool Offline
		{
			get {
				return _Offline;
			}
			// Bool setting with default false. Through the indexer it accepts the same inputs as
			// every other bool: Convert.ToBoolean's.
			set {
				_Offline = value;
				SetValue("Offline", value);
			}
		}
		/// <summary>
		/// The other parameters necessary to connect to a data source, such as username and password, when applicable.
		/// </summary>
		[Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Other")]
		[DefaultValue("")]
		public string Other
		{
			get {
				return _Other;
			}
			// Stored as one opaque string under 'Other'. This class does not split it into further
			// pairs.
			set {
				_Other = value;
				SetValue("Other", value);
			}
		}
		/// <summary>
		/// The password of the Salesforce account used to authenticate to the Salesforce server.
		/// </summary>
		[Description("The password of the Salesforce account used to authenticate to the Salesforce server.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Password")]
		[DefaultValue("")]
		[MyBrowsable]
		[PasswordPropertyText(true)]
		public string Password
		{
			get {
				return _Password;
			}
			// Masked in editing UI only. It is stored like any string setting and becomes part of
			// the ConnectionString output once assigned.
			set {
				_Password = value;
				SetValue("Password", value);
			}
		}
		/// <summary>
		/// The allowed idle time for a connection.
		/// </summary>
		[Description("The allowed idle time for a connection.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Pool Idle Timeout")]
		[DefaultValue("")]
		public string PoolIdleTimeout
		{
			get {
				return _PoolIdleTimeout;
			}
			// Free text with an empty default, written under 'Pool Idle Timeout'.
			set {
				_PoolIdleTimeout = value;
				SetValue("Pool Idle Timeout", value);
			}
		}
		/// <summary>
		/// The maximum connections in the pool.
		/// </summary>
		[Description("The maximum connections in the pool.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Pool Max Size")]
		[DefaultValue("100")]
		public string PoolMaxSize
		{
			get {
				return _PoolMaxSize;
			}
			// Kept as text. Clear and Remove restore 100.
			set {
				_PoolMaxSize = value;
				SetValue("Pool Max Size", value);
			}
		}
		/// <summary>
		/// The max seconds to wait for an available connection.
		/// </summary>
		[Description("The max seconds to wait for an available connection.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("")]
		[DisplayName("Pool Wait Time")]
		[DefaultValue("")]
		public string PoolWaitTime
		{
			get {
				return _PoolWaitTime;
			}
			// Seconds kept as text with an empty default.
			set {
				_PoolWaitTime = value;
				SetValue("Pool Wait Time", value);
			}
		}
		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		/// </summary>
		[Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[DisplayName("Proxy Auth Scheme")]
		[DefaultValue("BASIC")]
		public string ProxyAuthScheme
		{
			get {
				return _ProxyAuthScheme;
			}
			// BASIC is the default set by Clear and Remove. The listed schemes are not enforced by
			// the setter.
			set {
				_ProxyAuthScheme = value;
				SetValue("Proxy Auth Scheme", value);
			}
		}
		/// <summary>
		/// This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
		/// </summary>
		[Description("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Auto Detect")]
		[DefaultValue(true)]
		public bool ProxyAutoDetect
		{
			get {
				return _ProxyAutoDetect;
			}
			// One of only two bool settings whose default is true; the other is
			// SupportEnhancedSQL. Clear and Remove restore true, so after Remove("Proxy Auto
			// Detect") the getter returns true.
			set {
				_ProxyAutoDetect = value;
				SetValue("Proxy Auto Detect", value);
			}
		}
		/// <summary>
		/// A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .
		/// </summary>
		[Description("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Exceptions")]
		[DefaultValue("")]
		public string ProxyExceptions
		{
			get {
				return _ProxyExceptions;
			}
			// Kept as a single string. This class does not split the list.
			set {
				_ProxyExceptions = value;
				SetValue("Proxy Exceptions", value);
			}
		}
		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Description("A password to be used to authenticate to the ProxyServer proxy.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Password")]
		[DefaultValue("")]
		[PasswordPropertyText(true)]
		public string ProxyPassword
		{
			get {
				return _ProxyPassword;
			}
			// Masked in editing UI only, and stored as plain text like the other password
			// settings.
			set {
				_ProxyPassword = value;
				SetValue("Proxy Password", value);
			}
		}
		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		/// </summary>
		[Description("The TCP port the ProxyServer proxy is running on.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Port")]
		[DefaultValue("80")]
		public string ProxyPort
		{
			get {
				return _ProxyPort;
			}
			// Kept as text. Clear and Remove restore 80.
			set {
				_ProxyPort = value;
				SetValue("Proxy Port", value);
			}
		}
		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		/// </summary>
		[Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy Server")]
		[DefaultValue("")]
		public string ProxyServer
		{
			get {
				return _ProxyServer;
			}
			// Free text with an empty default, written under 'Proxy Server'.
			set {
				_ProxyServer = value;
				SetValue("Proxy Server", value);
			}
		}
		/// <summary>
		/// The SSL type to use when connecting to the ProxyServer proxy.
		/// </summary>
		[Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[DisplayName("Proxy SSL Type")]
		[DefaultValue("AUTO")]
		public string ProxySSLType
		{
			get {
				return _ProxySSLType;
			}
			// AUTO is restored by Clear and Remove. The setter accepts values outside the
			// candidate list.
			set {
				_ProxySSLType = value;
				SetValue("Proxy SSL Type", value);
			}
		}
		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Proxy")]
		[DisplayName("Proxy User")]
		[DefaultValue("")]
		public string ProxyUser
		{
			get {
				return _ProxyUser;
			}
			// Free text with an empty default, written under 'Proxy User'.
			set {
				_ProxyUser = value;
				SetValue("Proxy User", value);
			}
		}
		/// <summary>
		/// Indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Pseudo Columns")]
		[DefaultValue("")]
		public string PseudoColumns
		{
			get {
				return _PseudoColumns;
			}
			// Typed as a string, so TrySetValue passes values through Convert.ToString and any
			// text is kept as given.
			set {
				_PseudoColumns = value;
				SetValue("Pseudo Columns", value);
			}
		}
		/// <summary>
		/// You can use this property to enforce read-only access to Salesforce from the provider.
		/// </summary>
		[Description("You can use this property to enforce read-only access to Salesforce from the provider.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Readonly")]
		[DefaultValue(false)]
		public bool Readonly
		{
			get {
				return _Readonly;
			}
			// Bool with default false. The builder only records it; nothing here acts on it.
			set {
				_Readonly = value;
				SetValue("Readonly", value);
			}
		}
		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[Description("The runtime key used for licensing.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("RTK")]
		[DefaultValue("")]
		public string RTK
		{
			get {
				return _RTK;
			}
			// Stored as opaque text with an empty default.
			set {
				_RTK = value;
				SetValue("RTK", value);
			}
		}
		/// <summary>
		/// The security token used to authenticate access to the Salesforce account.
		/// </summary>
		[Description("The security token used to authenticate access to the Salesforce account.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Security Token")]
		[DefaultValue("")]
		[MyBrowsable]
		public string SecurityToken
		{
			get {
				return _SecurityToken;
			}
			// Free text with an empty default, written under 'Security Token'.
			set {
				_SecurityToken = value;
				SetValue("Security Token", value);
			}
		}
		/// <summary>
		/// The time in minutes for which a Salesforce login session is reused.
		/// </summary>
		[Description("The time in minutes for which a Salesforce login session is reused.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Session Timeout")]
		[DefaultValue("10")]
		public string SessionTimeout
		{
			get {
				return _SessionTimeout;
			}
			// Minutes kept as text. Clear and Remove restore 10.
			set {
				_SessionTimeout = value;
				SetValue("Session Timeout", value);
			}
		}
		/// <summary>
		/// The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).
		/// </summary>
		[Description("The TLS/SSL client certificate store for SSL Client Authentication (2-way SSL).")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
		[Category("SSL")]
		[DisplayName("SSL Client Cert")]
		[DefaultValue("")]
		public string SSLClientCert
		{
			get {
				return _SSLClientCert;
			}
			// The multiline editor lets designer users enter line breaks. The setter stores the
			// text unchanged.
			set {
				_SSLClientCert = value;
				SetValue("SSL Client Cert", value);
			}
		}
		/// <summary>
		/// The password for the TLS/SSL client certificate.
		/// </summary>
		[Description("The password for the TLS/SSL client certificate.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[PasswordPropertyText(true)]
		[Category("SSL")]
		[DisplayName("SSL Client Cert Password")]
		[DefaultValue("")]
		public string SSLClientCertPassword
		{
			get {
				return _SSLClientCertPassword;
			}
			// Masked in editing UI only. Stored as plain text like the other password settings.
			set {
				_SSLClientCertPassword = value;
				SetValue("SSL Client Cert Password", value);
			}
		}
		/// <summary>
		/// The subject of the TLS/SSL client certificate.
		/// </summary>
		[Description("The subject of the TLS/SSL client certificate.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("SSL")]
		[DisplayName("SSL Client Cert Subject")]
		[DefaultValue("*")]
		public string SSLClientCertSubject
		{
			get {
				return _SSLClientCertSubject;
			}
			// Clear and Remove restore the single asterisk shown in the DefaultValue attribute.
			set {
				_SSLClientCertSubject = value;
				SetValue("SSL Client Cert Subject", value);
			}
		}
		/// <summary>
		/// The type of key store containing the TLS/SSL client certificate.
		/// </summary>
		[Description("The type of key store containing the TLS/SSL client certificate.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("SSL")]
		[TypeConverter(typeof(SalesforceConnectionStringBuilderConverter))]
		[CandidateValue("USER,MACHINE,PFXFILE,PFXBLOB,JKSFILE,JKSBLOB,PEMKEY_FILE,PEMKEY_BLOB,PUBLIC_KEY_FILE,PUBLIC_KEY_BLOB,SSHPUBLIC_KEY_FILE,SSHPUBLIC_KEY_BLOB,P7BFILE,PPKFILE,XMLFILE,XMLBLOB")]
		[DisplayName("SSL Client Cert Type")]
		[DefaultValue("")]
		public string SSLClientCertType
		{
			get {
				return _SSLClientCertType;
			}
			// The default is an empty string rather than one of the listed candidate values. Any
			// string is accepted.
			set {
				_SSLClientCertType = value;
				SetValue("SSL Client Cert Type", value);
			}
		}
		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Editor(typeof(MultilineStringEditor), typeof(UITypeEditor))]
        [Category("")]
		[DisplayName("SSL Server Cert")]
		[DefaultValue("")]
		public string SSLServerCert
		{
			get {
				return _SSLServerCert;
			}
			// Multiline text accepted unchanged, with an empty default.
			set {
				_SSLServerCert = value;
				SetValue("SSL Server Cert", value);
			}
		}
		/// <summary>
		/// The identity provider's login URL.
		/// </summary>
		[Description("The identity provider's login URL.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("SSO")]
		[DisplayName("SSO Login Url")]
		[DefaultValue("")]
		public string SSOLoginUrl
		{
			get {
				return _SSOLoginUrl;
			}
			// Free text with an empty default, written under 'SSO Login Url'.
			set {
				_SSOLoginUrl = value;
				SetValue("SSO Login Url", value);
			}
		}
		/// <summary>
		/// Additional properties required to connect to the identity provider in a semicolon-separated list.
		/// </summary>
		[Description("Additional properties required to connect to the identity provider in a semicolon-separated list.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("SSO")]
		[DisplayName("SSO Properties")]
		[DefaultValue("")]
		public string SSOProperties
		{
			get {
				return _SSOProperties;
			}
			// A semicolon-separated list kept as one string. The builder does not split it.
			set {
				_SSOProperties = value;
				SetValue("SSO Properties", value);
			}
		}
		/// <summary>
		/// The Salesforce OAuth 2.0 token endpoint for the identity provider.
		/// </summary>
		[Description("The Salesforce OAuth 2.0 token endpoint for the identity provider.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("SSO")]
		[DisplayName("SSO Token Url")]
		[DefaultValue("")]
		public string SSOTokenUrl
		{
			get {
				return _SSOTokenUrl;
			}
			// Free text with an empty default, written under 'SSO Token Url'.
			set {
				_SSOTokenUrl = value;
				SetValue("SSO Token Url", value);
			}
		}
		/// <summary>
		/// Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
		/// </summary>
		[Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Support Enhanced SQL")]
		[DefaultValue(true)]
		public bool SupportEnhancedSQL
		{
			get {
				return _SupportEnhancedSQL;
			}
			// Defaults to true in Clear and Remove, matching the attribute. Assigning false stores
			// the text False.
			set {
				_SupportEnhancedSQL = value;
				SetValue("Support Enhanced SQL", value);
			}
		}
		/// <summary>
		/// Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.
		/// </summary>
		[Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Schema")]
		[DisplayName("Tables")]
		[DefaultValue("")]
		public string Tables
		{
			get {
				return _Tables;
			}
			// A comma-separated list kept as one string. Nothing here checks the names against
			// real tables.
			set {
				_Tables = value;
				SetValue("Tables", value);
			}
		}
		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Timeout")]
		[DefaultValue("60")]
		public string Timeout
		{
			get {
				return _Timeout;
			}
			// Seconds kept as text. Clear and Remove restore 60.
			set {
				_Timeout = value;
				SetValue("Timeout", value);
			}
		}
		/// <summary>
		/// Whether to use the synchronous SOAP API or the asynchronous Bulk API.
		/// </summary>
		[Description("Whether to use the synchronous SOAP API or the asynchronous Bulk API.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Use Bulk API")]
		[DefaultValue(false)]
		public bool UseBulkAPI
		{
			get {
				return _UseBulkAPI;
			}
			// Bool with default false, written under 'Use Bulk API'.
			set {
				_UseBulkAPI = value;
				SetValue("Use Bulk API", value);
			}
		}
		/// <summary>
		/// Enables connection pooling.
		/// </summary>
		[Description("Enables connection pooling.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
        [Category("")]
		[DisplayName("Use Connection Pooling")]
		[DefaultValue(false)]
		public bool UseConnectionPooling
		{
			get {
				return _UseConnectionPooling;
			}
			// Bool with default false. The builder only records the flag.
			set {
				_UseConnectionPooling = value;
				SetValue("Use Connection Pooling", value);
			}
		}
		/// <summary>
		/// The username of the Salesforce account used to authenticate to the server.
		/// </summary>
		[Description("The username of the Salesforce account used to authenticate to the server.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("User")]
		[DefaultValue("")]
		[MyBrowsable]
		public string User
		{
			get {
				return _User;
			}
			// Free text with an empty default. It is the property marked by DefaultProperty on the
			// class.
			set {
				_User = value;
				SetValue("User", value);
			}
		}
		/// <summary>
		/// A boolean determining if the connection should be made to a Salesforce sandbox account.
		/// </summary>
		[Description("A boolean determining if the connection should be made to a Salesforce sandbox account.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Authentication")]
		[DisplayName("Use Sandbox")]
		[DefaultValue(false)]
		[MyBrowsable]
		public bool UseSandbox
		{
			get {
				return _UseSandbox;
			}
			// Bool with default false, written under 'Use Sandbox'.
			set {
				_UseSandbox = value;
				SetValue("Use Sandbox", value);
			}
		}
		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[Description("The verbosity level that determines the amount of detail included in the log file.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Logging")]
		[DisplayName("Verbosity")]
		[DefaultValue("1")]
		public string Verbosity
		{
			get {
				return _Verbosity;
			}
			// Kept as text. Clear and Remove restore 1, and no range check is made.
			set {
				_Verbosity = value;
				SetValue("Verbosity", value);
			}
		}
		/// <summary>
		/// Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.
		/// </summary>
		[Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
		[RefreshPropertiesAttribute(RefreshProperties.All)]
		[Category("Schema")]
		[DisplayName("Views")]
		[DefaultValue("")]
		public string Views
		{
			get {
				return _Views;
			}
			// Like Tables, a comma-separated list held as one string.
			set {
				_Views = value;
				SetValue("Views", value);
			}
		}

        /// <summary>
        /// Gets or sets the value associated with the specified key.
        /// </summary>
        public override object this[string key]
        {
            // Any name TryGetValue recognises returns a value, including settings never assigned.
            // These yield their typed defaults: a bool or a string. Extras that were never stored
            // yield null. Only an unrecognised name throws.
            get {
                object value = null;
	            if (TryGetValue(key, out value))
	            {
	                return value;
	            }
				else
				{
					throw InvalidKeyword(key);
				}
			}
            // A recognised name is routed to the matching property, so the field and the base
            // entry change together. An unrecognised name throws ArgumentException instead of
            // being stored.
            set {
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
        }

        /// <summary>
        /// Clears the contents of the SalesforceConnectionStringBuilder.
        /// </summary>
        public override void Clear()
        {
            {
				// Each default here must equal both the property's DefaultValue attribute and the
				// value Remove restores for the same key. The three copies are kept in step by
				// hand, so changing one means changing all three.
				_AllOrNone = false;
				_APIVersion = "40.0";
				_AutoCache = false;
				_BulkPollingInterval = "500";
				_BulkQueryTimeout = "25";
				_CacheConnection = "";
				_CacheLocation = "";
				_CacheMetadata = false;
				_CacheProvider = "";
				_CacheQueryResult = false;
				_CacheTolerance = "600";
				_CallbackURL = "http://localhost:33333";
				_FirewallPassword = "";
				_FirewallPort = "";
				_FirewallServer = "";
				_FirewallType = "NONE";
				_FirewallUser = "";
				_InitiateOAuth = "OFF";
				_Location = "";
				_Logfile = "";
				_LoginURL = "";
				_MaxLogFileSize = "";
				_OAuthAccessToken = "";
				_OAuthClientId = "";
				_OAuthClientSecret = "";
				_OAuthRefreshToken = "";
				_OAuthServerUrl = "";
				_OAuthSettingsLocation = "%APPDATA%\\CData\\Salesforce Data Provider\\OAuthSettings.txt";
				_Offline = false;
				_Other = "";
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
				_Readonly = false;
				_RTK = "";
				_SecurityToken = "";
				_SessionTimeout = "10";
				_SSLClientCert = "";
				_SSLClientCertPassword = "";
				_SSLClientCertSubject = "*";
				_SSLClientCertType = "";
				_SSLServerCert = "";
				_SSOLoginUrl = "";
				_SSOProperties = "";
				_SSOTokenUrl = "";
				_SupportEnhancedSQL = true;
				_Tables = "";
				_Timeout = "60";
				_UseBulkAPI = false;
				_UseConnectionPooling = false;
				_User = "";
				_UseSandbox = false;
				_Verbosity = "1";
				_Views = "";
	            // Dropping the dictionary discards every extra value. UndocumentedProperties
	            // creates an empty one on its next use.
	            _undocumentedProperties = null;
	            // Empties the base store last. Afterwards ShouldSerialize is false for every key,
	            // so the ConnectionString getter emits no documented pairs.
	            base.Clear();
            }
        }

        /// <summary>
        /// Gets an System.Collections.ICollection that contains the keys
        /// of System.Data.CData.Salesforce.SalesforceConnectionStringBuilder.
        /// </summary>
        public override System.Collections.ICollection Keys
        {
            get{
	            // Lists the 64 spaced display names, the same strings the setters pass to
	            // SetValue. The extra names are not included, so code that enumerates Keys never
	            // sees them.
	            if (_validKeyWords == null)
	            {
		            var validKeys = new List<string>();
					validKeys.Add("All Or None");
					validKeys.Add("API Version");
					validKeys.Add("Auto Cache");
					validKeys.Add("Bulk Polling Interval");
					validKeys.Add("Bulk Query Timeout");
					validKeys.Add("Cache Connection");
					validKeys.Add("Cache Location");
					validKeys.Add("Cache Metadata");
					validKeys.Add("Cache Provider");
					validKeys.Add("Cache Query Result");
					validKeys.Add("Cache Tolerance");
					validKeys.Add("Callback URL");
					validKeys.Add("Firewall Password");
					validKeys.Add("Firewall Port");
					validKeys.Add("Firewall Server");
					validKeys.Add("Firewall Type");
					validKeys.Add("Firewall User");
					validKeys.Add("Initiate OAuth");
					validKeys.Add("Location");
					validKeys.Add("Logfile");
					validKeys.Add("Login URL");
					validKeys.Add("Max Log File Size");
					validKeys.Add("OAuth Access Token");
					validKeys.Add("OAuth Client Id");
					validKeys.Add("OAuth Client Secret");
					validKeys.Add("OAuth Refresh Token");
					validKeys.Add("OAuth Server Url");
					validKeys.Add("OAuth Settings Location");
					validKeys.Add("Offline");
					validKeys.Add("Other");
					validKeys.Add("Password");
					validKeys.Add("Pool Idle Timeout");
					validKeys.Add("Pool Max Size");
					validKeys.Add("Pool Wait Time");
					validKeys.Add("Proxy Auth Scheme");
					validKeys.Add("Proxy Auto Detect");
					validKeys.Add("Proxy Exceptions");
					validKeys.Add("Proxy Password");
					validKeys.Add("Proxy Port");
					validKeys.Add("Proxy Server");
					validKeys.Add("Proxy SSL Type");
					validKeys.Add("Proxy User");
					validKeys.Add("Pseudo Columns");
					validKeys.Add("Readonly");
					validKeys.Add("RTK");
					validKeys.Add("Security Token");
					validKeys.Add("Session Timeout");
					validKeys.Add("SSL Client Cert");
					validKeys.Add("SSL Client Cert Password");
					validKeys.Add("SSL Client Cert Subject");
					validKeys.Add("SSL Client Cert Type");
					validKeys.Add("SSL Server Cert");
					validKeys.Add("SSO Login Url");
					validKeys.Add("SSO Properties");
					validKeys.Add("SSO Token Url");
					validKeys.Add("Support Enhanced SQL");
					validKeys.Add("Tables");
					validKeys.Add("Timeout");
					validKeys.Add("Use Bulk API");
					validKeys.Add("Use Connection Pooling");
					validKeys.Add("User");
					validKeys.Add("Use Sandbox");
					validKeys.Add("Verbosity");
					validKeys.Add("Views");
		            // The list is wrapped read-only so callers cannot add or remove names. It is
		            // built once per instance and reused on every later read.
		            _validKeyWords = new ReadOnlyCollection<string>(validKeys.ToArray());
	            }
				return _validKeyWords;
            }
        }

        /// <summary>
        /// Removes the entry with the specified key from the SalesforceConnectionStringBuilder instance.
        /// </summary>
        /// <param name="key">The key of the key/value pair to be removed from the connection string in this SalesforceConnectionStringBuilder.</param>
        /// <returns><b>true</b> if the key existed within the connection string and was removed; <b>false</b> if the key did not exist.</returns>
        public override bool Remove(string key)
        {
			// Here the key must match a display name including its spaces, though case is ignored.
			// Remove("All Or None") works, but Remove("allornone") fails every test and returns
			// false. A field is reset only when base.Remove reports that an entry existed, so
			// removing a setting that was never assigned returns false.
			if (_comparer.Compare(key, "All Or None") == 0 && base.Remove("All Or None")) { _AllOrNone = false; return true; }
			if (_comparer.Compare(key, "API Version") == 0 && base.Remove("API Version")) { _APIVersion = "40.0"; return true; }
			if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove("Auto Cache")) { _AutoCache = false; return true; }
			if (_comparer.Compare(key, "Bulk Polling Interval") == 0 && base.Remove("Bulk Polling Interval")) { _BulkPollingInterval = "500"; return true; }
			if (_comparer.Compare(key, "Bulk Query Timeout") == 0 && base.Remove("Bulk Query Timeout")) { _BulkQueryTimeout = "25"; return true; }
			if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove("Cache Connection")) { _CacheConnection = ""; return true; }
			if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove("Cache Location")) { _CacheLocation = ""; return true; }
			if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove("Cache Metadata")) { _CacheMetadata = false; return true; }
			if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove("Cache Provider")) { _CacheProvider = ""; return true; }
			if (_comparer.Compare(key, "Cache Query Result") == 0 && base.Remove("Cache Query Result")) { _CacheQueryResult = false; return true; }
			if (_comparer.Compare(key, "Cache Tolerance") == 0 && base.Remove("Cache Tolerance")) { _CacheTolerance = "600"; return true; }
			if (_comparer.Compare(key, "Callback URL") == 0 && base.Remove("Callback URL")) { _CallbackURL = "http://localhost:33333"; return true; }
			if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove("Firewall Password")) { _FirewallPassword = ""; return true; }
			if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove("Firewall Port")) { _FirewallPort = ""; return true; }
			if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove("Firewall Server")) { _FirewallServer = ""; return true; }
			if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove("Firewall Type")) { _FirewallType = "NONE"; return true; }
			if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove("Firewall User")) { _FirewallUser = ""; return true; }
			if (_comparer.Compare(key, "Initiate OAuth") == 0 && base.Remove("Initiate OAuth")) { _InitiateOAuth = "OFF"; return true; }
			if (_comparer.Compare(key, "Location") == 0 && base.Remove("Location")) { _Location = ""; return true; }
			if (_comparer.Compare(key, "Logfile") == 0 && base.Remove("Logfile")) { _Logfile = ""; return true; }
			if (_comparer.Compare(key, "Login URL") == 0 && base.Remove("Login URL")) { _LoginURL = ""; return true; }
			if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove("Max Log File Size")) { _MaxLogFileSize = ""; return true; }
			if (_comparer.Compare(key, "OAuth Access Token") == 0 && base.Remove("OAuth Access Token")) { _OAuthAccessToken = ""; return true; }
			if (_comparer.Compare(key, "OAuth Client Id") == 0 && base.Remove("OAuth Client Id")) { _OAuthClientId = ""; return true; }
			if (_comparer.Compare(key, "OAuth Client Secret") == 0 && base.Remove("OAuth Client Secret")) { _OAuthClientSecret = ""; return true; }
			if (_comparer.Compare(key, "OAuth Refresh Token") == 0 && base.Remove("OAuth Refresh Token")) { _OAuthRefreshToken = ""; return true; }
			if (_comparer.Compare(key, "OAuth Server Url") == 0 && base.Remove("OAuth Server Url")) { _OAuthServerUrl = ""; return true; }
			if (_comparer.Compare(key, "OAuth Settings Location") == 0 && base.Remove("OAuth Settings Location")) { _OAuthSettingsLocation = "%APPDATA%\\CData\\Salesforce Data Provider\\OAuthSettings.txt"; return true; }
			if (_comparer.Compare(key, "Offline") == 0 && base.Remove("Offline")) { _Offline = false; return true; }
			if (_comparer.Compare(key, "Other") == 0 && base.Remove("Other")) { _Other = ""; return true; }
			if (_comparer.Compare(key, "Password") == 0 && base.Remove("Password")) { _Password = ""; return true; }
			if (_comparer.Compare(key, "Pool Idle Timeout") == 0 && base.Remove("Pool Idle Timeout")) { _PoolIdleTimeout = ""; return true; }
			if (_comparer.Compare(key, "Pool Max Size") == 0 && base.Remove("Pool Max Size")) { _PoolMaxSize = "100"; return true; }
			if (_comparer.Compare(key, "Pool Wait Time") == 0 && base.Remove("Pool Wait Time")) { _PoolWaitTime = ""; return true; }
			if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove("Proxy Auth Scheme")) { _ProxyAuthScheme = "BASIC"; return true; }
			if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove("Proxy Auto Detect")) { _ProxyAutoDetect = true; return true; }
			if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove("Proxy Exceptions")) { _ProxyExceptions = ""; return true; }
			if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove("Proxy Password")) { _ProxyPassword = ""; return true; }
			if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove("Proxy Port")) { _ProxyPort = "80"; return true; }
			if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove("Proxy Server")) { _ProxyServer = ""; return true; }
			if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove("Proxy SSL Type")) { _ProxySSLType = "AUTO"; return true; }
			if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove("Proxy User")) { _ProxyUser = ""; return true; }
			if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove("Pseudo Columns")) { _PseudoColumns = ""; return true; }
			if (_comparer.Compare(key, "Readonly") == 0 && base.Remove("Readonly")) { _Readonly = false; return true; }
			if (_comparer.Compare(key, "RTK") == 0 && base.Remove("RTK")) { _RTK = ""; return true; }
			if (_comparer.Compare(key, "Security Token") == 0 && base.Remove("Security Token")) { _SecurityToken = ""; return true; }
			if (_comparer.Compare(key, "Session Timeout") == 0 && base.Remove("Session Timeout")) { _SessionTimeout = "10"; return true; }
			if (_comparer.Compare(key, "SSL Client Cert") == 0 && base.Remove("SSL Client Cert")) { _SSLClientCert = ""; return true; }
			if (_comparer.Compare(key, "SSL Client Cert Password") == 0 && base.Remove("SSL Client Cert Password")) { _SSLClientCertPassword = ""; return true; }
			if (_comparer.Compare(key, "SSL Client Cert Subject") == 0 && base.Remove("SSL Client Cert Subject")) { _SSLClientCertSubject = "*"; return true; }
			if (_comparer.Compare(key, "SSL Client Cert Type") == 0 && base.Remove("SSL Client Cert Type")) { _SSLClientCertType = ""; return true; }
			if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove("SSL Server Cert")) { _SSLServerCert = ""; return true; }
			if (_comparer.Compare(key, "SSO Login Url") == 0 && base.Remove("SSO Login Url")) { _SSOLoginUrl = ""; return true; }
			if (_comparer.Compare(key, "SSO Properties") == 0 && base.Remove("SSO Properties")) { _SSOProperties = ""; return true; }
			if (_comparer.Compare(key, "SSO Token Url") == 0 && base.Remove("SSO Token Url")) { _SSOTokenUrl = ""; return true; }
			if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove("Support Enhanced SQL")) { _SupportEnhancedSQL = true; return true; }
			if (_comparer.Compare(key, "Tables") == 0 && base.Remove("Tables")) { _Tables = ""; return true; }
			if (_comparer.Compare(key, "Timeout") == 0 && base.Remove("Timeout")) { _Timeout = "60"; return true; }
			if (_comparer.Compare(key, "Use Bulk API") == 0 && base.Remove("Use Bulk API")) { _UseBulkAPI = false; return true; }
			if (_comparer.Compare(key, "Use Connection Pooling") == 0 && base.Remove("Use Connection Pooling")) { _UseConnectionPooling = false; return true; }
			if (_comparer.Compare(key, "User") == 0 && base.Remove("User")) { _User = ""; return true; }
			if (_comparer.Compare(key, "Use Sandbox") == 0 && base.Remove("Use Sandbox")) { _UseSandbox = false; return true; }
			if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove("Verbosity")) { _Verbosity = "1"; return true; }
			if (_comparer.Compare(key, "Views") == 0 && base.Remove("Views")) { _Views = ""; return true; }
            // Extra names are not handled here. Removing one returns false, and its value stays in
            // UndocumentedProperties.
            return false;
        }
        
        /// <summary>
        /// Builds the exception but does not throw it; the indexer throws it. For example, an
        /// unknown name Foo produces the message Keyword not supported: 'Foo'.
        /// </summary>
        private Exception InvalidKeyword(string keyword){
			string message = "Keyword not supported: '{0}'";
			return new ArgumentException(string.Format(message, keyword));
        }

        /// <summary>
        /// Writes through the base indexer, which the override in this class does not intercept,
        /// straight into the base store under the spaced display name. Convert.ToString here uses
        /// the current culture. For the bools and strings the setters pass, that gives True, False
        /// or the text itself.
        /// </summary>
        private void SetValue(string key, object value)
		{
            base[key] = value == null ? null : Convert.ToString(value); //assigning a null-string will remove the key altogether further down the pipe (in DbConnectionStringBuilder)
        }

        /// <summary>
        /// Retrieves a value corresponding to the supplied key from this 
        /// SalesforceConnectionStringBuilder.
        /// </summary>
        /// <param name="key">The key of the item to retrieve.</param>
        /// <param name="value">The value corresponding to the keyword.</param>
        /// <returns><b>true</b> if keyword was found within the connection string, <b>false</b> otherwise.</returns>
        /// <exception cref="T:System.ArgumentNullException">Key is a null reference (Nothing in Visual Basic).</exception>
        public override bool TryGetValue(string key, out object value)
        {
	        // Whitespace is removed before matching, so 'Proxy SSL Type', 'proxy ssl type' and
	        // 'ProxySSLType' all reach the same branch. A null key makes Regex.Replace throw
	        // ArgumentNullException.
	        key = Regex.Replace(key, @"\s+", string.Empty);
	        value = null;
	        // Each branch returns the boxed, typed property value and reports true whether or not
	        // the setting was ever assigned. The base store is not consulted, so this never tells
	        // whether a key would be serialized.
	        if (_comparer.Compare(key, "allornone") == 0) { value =AllOrNone; return true; }
			if (_comparer.Compare(key, "apiversion") == 0) { value =APIVersion; return true; }
			if (_comparer.Compare(key, "autocache") == 0) { value =AutoCache; return true; }
			if (_comparer.Compare(key, "bulkpollinginterval") == 0) { value =BulkPollingInterval; return true; }
			if (_comparer.Compare(key, "bulkquerytimeout") == 0) { value =BulkQueryTimeout; return true; }
			if (_comparer.Compare(key, "cacheconnection") == 0) { value =CacheConnection; return true; }
			if (_comparer.Compare(key, "cachelocation") == 0) { value =CacheLocation; return true; }
			if (_comparer.Compare(key, "cachemetadata") == 0) { value =CacheMetadata; return true; }
			if (_comparer.Compare(key, "cacheprovider") == 0) { value =CacheProvider; return true; }
			if (_comparer.Compare(key, "cachequeryresult") == 0) { value =CacheQueryResult; return true; }
			if (_comparer.Compare(key, "cachetolerance") == 0) { value =CacheTolerance; return true; }
			if (_comparer.Compare(key, "callbackurl") == 0) { value =CallbackURL; return true; }
			if (_comparer.Compare(key, "firewallpassword") == 0) { value =FirewallPassword; return true; }
			if (_comparer.Compare(key, "firewallport") == 0) { value =FirewallPort; return true; }
			if (_comparer.Compare(key, "firewallserver") == 0) { value =FirewallServer; return true; }
			if (_comparer.Compare(key, "firewalltype") == 0) { value =FirewallType; return true; }
			if (_comparer.Compare(key, "firewalluser") == 0) { value =FirewallUser; return true; }
			if (_comparer.Compare(key, "initiateoauth") == 0) { value =InitiateOAuth; return true; }
			if (_comparer.Compare(key, "location") == 0) { value =Location; return true; }
			if (_comparer.Compare(key, "logfile") == 0) { value =Logfile; return true; }
			if (_comparer.Compare(key, "loginurl") == 0) { value =LoginURL; return true; }
			if (_comparer.Compare(key, "maxlogfilesize") == 0) { value =MaxLogFileSize; return true; }
			if (_comparer.Compare(key, "oauthaccesstoken") == 0) { value =OAuthAccessToken; return true; }
			if (_comparer.Compare(key, "oauthclientid") == 0) { value =OAuthClientId; return true; }
			if (_comparer.Compare(key, "oauthclientsecret") == 0) { value =OAuthClientSecret; return true; }
			if (_comparer.Compare(key, "oauthrefreshtoken") == 0) { value =OAuthRefreshToken; return true; }
			if (_comparer.Compare(key, "oauthserverurl") == 0) { value =OAuthServerUrl; return true; }
			if (_comparer.Compare(key, "oauthsettingslocation") == 0) { value =OAuthSettingsLocation; return true; }
			if (_comparer.Compare(key, "offline") == 0) { value =Offline; return true; }
			if (_comparer.Compare(key, "other") == 0) { value =Other; return true; }
			if (_comparer.Compare(key, "password") == 0) { value =Password; return true; }
			if (_comparer.Compare(key, "poolidletimeout") == 0) { value =PoolIdleTimeout; return true; }
			if (_comparer.Compare(key, "poolmaxsize") == 0) { value =PoolMaxSize; return true; }
			if (_comparer.Compare(key, "poolwaittime") == 0) { value =PoolWaitTime; return true; }
			if (_comparer.Compare(key, "proxyauthscheme") == 0) { value =ProxyAuthScheme; return true; }
			if (_comparer.Compare(key, "proxyautodetect") == 0) { value =ProxyAutoDetect; return true; }
			if (_comparer.Compare(key, "proxyexceptions") == 0) { value =ProxyExceptions; return true; }
			if (_comparer.Compare(key, "proxypassword") == 0) { value =ProxyPassword; return true; }
			if (_comparer.Compare(key, "proxyport") == 0) { value =ProxyPort; return true; }
			if (_comparer.Compare(key, "proxyserver") == 0) { value =ProxyServer; return true; }
			if (_comparer.Compare(key, "proxyssltype") == 0) { value =ProxySSLType; return true; }
			if (_comparer.Compare(key, "proxyuser") == 0) { value =ProxyUser; return true; }
			if (_comparer.Compare(key, "pseudocolumns") == 0) { value =PseudoColumns; return true; }
			if (_comparer.Compare(key, "readonly") == 0) { value =Readonly; return true; }
			if (_comparer.Compare(key, "rtk") == 0) { value =RTK; return true; }
			if (_comparer.Compare(key, "securitytoken") == 0) { value =SecurityToken; return true; }
			if (_comparer.Compare(key, "sessiontimeout") == 0) { value =SessionTimeout; return true; }
			if (_comparer.Compare(key, "sslclientcert") == 0) { value =SSLClientCert; return true; }
			if (_comparer.Compare(key, "sslclientcertpassword") == 0) { value =SSLClientCertPassword; return true; }
			if (_comparer.Compare(key, "sslclientcertsubject") == 0) { value =SSLClientCertSubject; return true; }
			if (_comparer.Compare(key, "sslclientcerttype") == 0) { value =SSLClientCertType; return true; }
			if (_comparer.Compare(key, "sslservercert") == 0) { value =SSLServerCert; return true; }
			if (_comparer.Compare(key, "ssologinurl") == 0) { value =SSOLoginUrl; return true; }
			if (_comparer.Compare(key, "ssoproperties") == 0) { value =SSOProperties; return true; }
			if (_comparer.Compare(key, "ssotokenurl") == 0) { value =SSOTokenUrl; return true; }
			if (_comparer.Compare(key, "supportenhancedsql") == 0) { value =SupportEnhancedSQL; return true; }
			if (_comparer.Compare(key, "tables") == 0) { value =Tables; return true; }
			if (_comparer.Compare(key, "timeout") == 0) { value =Timeout; return true; }
			if (_comparer.Compare(key, "usebulkapi") == 0) { value =UseBulkAPI; return true; }
			if (_comparer.Compare(key, "useconnectionpooling") == 0) { value =UseConnectionPooling; return true; }
			if (_comparer.Compare(key, "user") == 0) { value =User; return true; }
			if (_comparer.Compare(key, "usesandbox") == 0) { value =UseSandbox; return true; }
			if (_comparer.Compare(key, "verbosity") == 0) { value =Verbosity; return true; }
			if (_comparer.Compare(key, "views") == 0) { value =Views; return true; }
			// The extra-name lookup uses List.Contains with its default case-sensitive comparison,
			// so only lowercase names match: 'batchsize' is found but 'BatchSize' is not. A listed
			// name with no stored value still returns true, with null.
			if (ProviderUndocumentedPropertyList.Contains(key)) { if(UndocumentedProperties.ContainsKey(key)) value = UndocumentedProperties[key]; else value = null; return true; }
            // Any other name returns false with value null, which the indexer turns into an
            // ArgumentException.
            return false;
        }

		/// <summary>
		/// A user defined value, used to set advanced connection string properties not exposed as members of the builder
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			// Created on first access, including after every Clear. The dictionary compares keys
			// with case sensitivity, which matches TrySetValue, since that method only stores
			// lowercase listed names.
			get { 
				if(_undocumentedProperties == null) _undocumentedProperties = new Dictionary<string, string>();
				return _undocumentedProperties;
			}
		}
		
        /// <summary>
        /// The names of the advanced properties the provider accepts besides the documented ones
        /// </summary>
        private List<string> ProviderUndocumentedPropertyList
        {
            get {
                // Filled once per instance. Clear does not reset it, so the accepted extra names
                // stay the same for the builder's lifetime.
                if (_providerUndocumentedPropertyList == null){
                    _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
                } 
                return _providerUndocumentedPropertyList;
            }
        }       
        
        /// <summary>
        /// Returns a new list on each call, so builders never share one. Every entry is lowercase
        /// and contains no spaces. That is the only form TryGetValue and TrySetValue can match
        /// after stripping whitespace, so a new name added here must follow the same form.
        /// </summary>
        private static List<string> GetDefaultUndocumentedPropertyList()
        {
			return new List<string>(new string[]{
				"accesstoken",
				"allowreadonlycolumnsinupdate",
				"batchsize",
				"booleanasbit",
				"cachecommandtimeout",
				"cachedriver",
				"cacheoptions",
				"cachetransactionsize",
				"charset",
				"checkpromptmode",
				"clientculture",
				"connectonopen",
				"connecttimeout",
				"contentbidiformatstr",
				"convertdatetimetogmt",
				"culture",
				"defaultcolumnsize",
				"enableforeignkeydetection",
				"enablemultipesyncs",
				"encalgo",
				"enciv",
				"enckey",
				"enckeylen",
				"excludeembeddedschemas",
				"executestoredprocforschema",
				"ignoretypeerrors",
				"ignoretypes",
				"includedualtable",
				"limitkeysize",
				"maptoint",
				"maptolongvarchar",
				"maptowvarchar",
				"maximumcolumnsize",
				"maxprecision",
				"maxthreads",
				"metadatabidiformatstr",
				"minimumdatetime",
				"oauthtokenleasetime",
				"oauthverifier",
				"odadriverclass",
				"odajndiname",
				"odapassword",
				"odapropertyconfigid",
				"odaurl",
				"odauser",
				"preloaddatalocation",
				"querycache",
				"replaceinvaliddateswithnull",
				"replaceinvalidtypeswithnull",
				"replicateignoredeletederrors",
				"replicateinterval",
				"replicatestartdate",
				"schemacacheduration",
				"setbigstringtryclob",
				"sslcert",
				"supportaccesslinkedmode",
				"uppercaseidentifiers",
				"url",
				"usecacheinaccesslinkedmode",
			});
		}
		
        private bool TrySetValue(string key, object value)
        {
	        // Mirrors TryGetValue: whitespace is stripped and the compact name is compared without
	        // regard to case. The value is then converted to the property's type and passed to its
	        // setter, which also updates the base store.
	        key = Regex.Replace(key, @"\s+", string.Empty);
	        
	        // Convert.ToBoolean accepts a bool, a number (nonzero means true) or the text true or
	        // false in any case. Null gives false. Other text, such as yes, throws
	        // FormatException, which reaches the caller of the indexer.
	        if (_comparer.Compare(key, "allornone") == 0) { AllOrNone = Convert.ToBoolean(value); return true; }
			// Convert.ToString on an object turns null into an empty string. Assigning null
			// through the indexer therefore stores "" and keeps the entry, whereas assigning null
			// to the property directly sends null to SetValue.
			if (_comparer.Compare(key, "apiversion") == 0) { APIVersion = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "autocache") == 0) { AutoCache = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "bulkpollinginterval") == 0) { BulkPollingInterval = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "bulkquerytimeout") == 0) { BulkQueryTimeout = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "cacheconnection") == 0) { CacheConnection = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "cachelocation") == 0) { CacheLocation = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "cachemetadata") == 0) { CacheMetadata = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "cacheprovider") == 0) { CacheProvider = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "cachequeryresult") == 0) { CacheQueryResult = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "cachetolerance") == 0) { CacheTolerance = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "callbackurl") == 0) { CallbackURL = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "firewallpassword") == 0) { FirewallPassword = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "firewallport") == 0) { FirewallPort = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "firewallserver") == 0) { FirewallServer = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "firewalltype") == 0) { FirewallType = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "firewalluser") == 0) { FirewallUser = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "initiateoauth") == 0) { InitiateOAuth = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "location") == 0) { Location = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "logfile") == 0) { Logfile = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "loginurl") == 0) { LoginURL = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "maxlogfilesize") == 0) { MaxLogFileSize = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthaccesstoken") == 0) { OAuthAccessToken = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthclientid") == 0) { OAuthClientId = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthclientsecret") == 0) { OAuthClientSecret = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthrefreshtoken") == 0) { OAuthRefreshToken = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthserverurl") == 0) { OAuthServerUrl = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "oauthsettingslocation") == 0) { OAuthSettingsLocation = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "offline") == 0) { Offline = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "other") == 0) { Other = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "password") == 0) { Password = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "poolidletimeout") == 0) { PoolIdleTimeout = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "poolmaxsize") == 0) { PoolMaxSize = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "poolwaittime") == 0) { PoolWaitTime = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyauthscheme") == 0) { ProxyAuthScheme = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyautodetect") == 0) { ProxyAutoDetect = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "proxyexceptions") == 0) { ProxyExceptions = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxypassword") == 0) { ProxyPassword = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyport") == 0) { ProxyPort = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyserver") == 0) { ProxyServer = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyssltype") == 0) { ProxySSLType = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "proxyuser") == 0) { ProxyUser = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "pseudocolumns") == 0) { PseudoColumns = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "readonly") == 0) { Readonly = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "rtk") == 0) { RTK = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "securitytoken") == 0) { SecurityToken = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sessiontimeout") == 0) { SessionTimeout = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sslclientcert") == 0) { SSLClientCert = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sslclientcertpassword") == 0) { SSLClientCertPassword = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sslclientcertsubject") == 0) { SSLClientCertSubject = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sslclientcerttype") == 0) { SSLClientCertType = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "sslservercert") == 0) { SSLServerCert = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "ssologinurl") == 0) { SSOLoginUrl = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "ssoproperties") == 0) { SSOProperties = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "ssotokenurl") == 0) { SSOTokenUrl = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "supportenhancedsql") == 0) { SupportEnhancedSQL = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "tables") == 0) { Tables = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "timeout") == 0) { Timeout = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "usebulkapi") == 0) { UseBulkAPI = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "useconnectionpooling") == 0) { UseConnectionPooling = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "user") == 0) { User = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "usesandbox") == 0) { UseSandbox = Convert.ToBoolean(value); return true; }
			if (_comparer.Compare(key, "verbosity") == 0) { Verbosity = Convert.ToString(value); return true; }
			if (_comparer.Compare(key, "views") == 0) { Views = Convert.ToString(value); return true; }
			// Extra values bypass the base store and are saved as text in UndocumentedProperties;
			// a second assignment overwrites the first. For example, this["batchsize"] = 100
			// matches the list and stores the text 100. this["Batch Size"] strips to BatchSize,
			// misses the list and throws.
			if (ProviderUndocumentedPropertyList.Contains(key)) { UndocumentedProperties[key] = Convert.ToString(value); return true; }
	        // Unknown names return false without changing anything; the indexer then throws.
	        return false;
        }
    }
}
