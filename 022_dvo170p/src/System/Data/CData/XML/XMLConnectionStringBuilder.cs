using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;

namespace System.Data.CData.XML
{
	/// <summary>
	/// A strongly typed connection string builder for the XML ADO.NET Provider. Every documented
	/// option is a property read by XMLConnection.Open; any other key is kept and handed on as an
	/// undocumented property.
	/// </summary>
	[TypeConverter(typeof(XMLConnectionStringBuilderPropertySorter))]
	[DefaultProperty("URI")]
	public class XMLConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>Documented options and their defaults; booleans are parsed on read.</summary>
		private static readonly string[,] options = {
			{"AuthScheme", "BASIC"}, {"AutoCache", "false"}, {"CacheConnection", ""}, {"CacheLocation", ""},
			{"CacheMetadata", "false"}, {"CacheProvider", ""}, {"CacheQueryResult", "false"}, {"CallbackURL", ""},
			{"CustomHeaders", ""}, {"CustomUrlParams", ""}, {"FirewallPassword", ""}, {"FirewallPort", ""},
			{"FirewallServer", ""}, {"FirewallType", "NONE"}, {"FirewallUser", ""}, {"GenerateSchemaFiles", "Never"},
			{"InitiateOAuth", "OFF"}, {"Location", ""}, {"Logfile", ""}, {"MaxLogFileSize", "100MB"},
			{"OAuthAccessToken", ""}, {"OAuthAccessTokenSecret", ""}, {"OAuthAccessTokenURL", ""}, {"OAuthAuthorizationURL", ""},
			{"OAuthClientId", ""}, {"OAuthClientSecret", ""}, {"OAuthGrantType", "CODE"}, {"OAuthParams", ""},
			{"OAuthRefreshToken", ""}, {"OAuthRefreshTokenURL", ""}, {"OAuthRequestTokenURL", ""}, {"OAuthSettingsLocation", ""},
			{"OAuthVersion", "Disabled"}, {"Offline", "false"}, {"Other", ""}, {"Password", ""},
			{"PoolIdleTimeout", "60"}, {"PoolMaxSize", "100"}, {"PoolWaitTime", "60"}, {"ProxyAuthScheme", "BASIC"},
			{"ProxyAutoDetect", "false"}, {"ProxyExceptions", ""}, {"ProxyPassword", ""}, {"ProxyPort", "80"},
			{"ProxyServer", ""}, {"ProxySSLType", "AUTO"}, {"ProxyUser", ""}, {"PseudoColumns", ""},
			{"Readonly", "false"}, {"RTK", ""}, {"SSLServerCert", ""}, {"SupportEnhancedSQL", "true"},
			{"Tables", ""}, {"Timeout", "60"}, {"URI", ""}, {"UseConnectionPooling", "false"},
			{"User", ""}, {"Verbosity", "1"}, {"Views", ""}, {"XPath", ""}
		};

		/// <summary>
		/// An empty string gives a builder with no keys, so every documented option reads as its
		/// default.
		/// </summary>
		public XMLConnectionStringBuilder() : this("") { }

		public XMLConnectionStringBuilder(string connString)
		{
			// The base class parses the text, and malformed text throws ArgumentException.
			// Documented keys are filed under their canonical spelling by the indexer below.
			ConnectionString = connString;
		}

		/// <summary>Returns the documented spelling of a key, ignoring case and blanks; null if undocumented.</summary>
		private static string Documented(string key)
		{
			// Blanks are stripped before matching, so "Cache Location" and "cachelocation" both
			// find "CacheLocation". A null key throws here.
			string bare = key.Replace(" ", "");
			for (int i = 0; i < options.GetLength(0); i++)
			{
				// This is a linear scan of about sixty entries, run on every get and set.
				if (string.Equals(options[i, 0], bare, StringComparison.OrdinalIgnoreCase))
					return options[i, 0];
			}
			// Null means "keep the key as written and treat it as undocumented".
			return null;
		}

		public override object this[string keyword]
		{
			get
			{
				object value;
				// Unlike the base indexer, reading an unknown key never throws. An unset
				// undocumented key reads as null, and a documented one reads as its default.
				TryGetValue(keyword, out value);
				return value;
			}
			set
			{
				// Storing under the canonical spelling keeps "Proxy Port" and "ProxyPort" as one
				// entry, so UndocumentedProperties never lists a documented option twice.
				string name = Documented(keyword) ?? keyword;
				// Null removes the key, so the option falls back to its default on the next read.
				if (value == null)
					base.Remove(name);
				else
					base[name] = value;
			}
		}

		public override bool TryGetValue(string keyword, out object value)
		{
			string name = Documented(keyword);
			// A stored value wins over the default. The lookup uses the canonical name when there
			// is one.
			if (base.TryGetValue(name ?? keyword, out value))
				return true;
			// An undocumented key that was never set has no default, so value stays null.
			if (name == null)
				return false;
			// The name came from the table, so exact comparison finds its row. The result is true
			// even though nothing is stored. For example, URI reads "" and Timeout reads "60".
			for (int i = 0; i < options.GetLength(0); i++)
			{
				if (options[i, 0] == name)
					value = options[i, 1];
			}
			return true;
		}

		private string S(string name)
		{
			object value;
			TryGetValue(name, out value);
			// Convert.ToString turns null into "", so the string properties never return null.
			return Convert.ToString(value);
		}

		private bool B(string name)
		{
			string value = S(name);
			// An empty value counts as false. Text that is not "true" or "false" (case ignored)
			// makes Convert.ToBoolean throw FormatException. The bool setters store a bool, whose
			// text "True" parses back.
			return value.Length > 0 && Convert.ToBoolean(value);
		}

		/// <summary>Keys set in the connection string that are not documented options.</summary>
		[Browsable(false)]
		public Dictionary<string, string> UndocumentedProperties
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				// Keys of documented options are stored canonically and skipped. Any other key is
				// copied as a string. The dictionary is rebuilt on each read, so editing it does
				// not change the builder.
				foreach (string key in base.Keys)
				{
					if (Documented(key) == null)
						result[key] = Convert.ToString(base[key]);
				}
				return result;
			}
		}

		/// <summary>
		/// CandidateValue only offers choices to designers. The setter stores any text, so a value
		/// outside the list is kept as given.
		/// </summary>
		[Category("Authentication"), CandidateValue("BASIC,DIGEST,NONE,NTLM,NEGOTIATE"), Description("The scheme used for authentication.")]
		public string AuthScheme { get { return S("AuthScheme"); } set { this["AuthScheme"] = value; } }
		[Category("Caching"), Description("Automatically caches the results of SELECT queries.")]
		public bool AutoCache { get { return B("AutoCache"); } set { this["AutoCache"] = value; } }
		[Category("Caching"), Description("The connection string for the cache database.")]
		public string CacheConnection { get { return S("CacheConnection"); } set { this["CacheConnection"] = value; } }
		[Category("Caching"), Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor)), Description("The path to the cache when caching to a file.")]
		public string CacheLocation { get { return S("CacheLocation"); } set { this["CacheLocation"] = value; } }
		[Category("Caching"), Description("Whether the provider caches table metadata.")]
		public bool CacheMetadata { get { return B("CacheMetadata"); } set { this["CacheMetadata"] = value; } }
		[Category("Caching"), Description("The name of the provider used to cache data.")]
		public string CacheProvider { get { return S("CacheProvider"); } set { this["CacheProvider"] = value; } }
		[Category("Caching"), Description("Whether query results are cached.")]
		public bool CacheQueryResult { get { return B("CacheQueryResult"); } set { this["CacheQueryResult"] = value; } }
		[Category("OAuth"), Description("The OAuth callback URL.")]
		public string CallbackURL { get { return S("CallbackURL"); } set { this["CallbackURL"] = value; } }
		[Category("Miscellaneous"), Description("Other headers as determined by the user (optional).")]
		public string CustomHeaders { get { return S("CustomHeaders"); } set { this["CustomHeaders"] = value; } }
		[Category("Miscellaneous"), Description("The custom query string to be included in the request.")]
		public string CustomUrlParams { get { return S("CustomUrlParams"); } set { this["CustomUrlParams"] = value; } }
		/// <summary>
		/// PasswordPropertyText only masks the value in a property grid. It is still written into
		/// ConnectionString in plain text.
		/// </summary>
		[Category("Firewall"), PasswordPropertyText(true), Description("A password used to authenticate to a proxy-based firewall.")]
		public string FirewallPassword { get { return S("FirewallPassword"); } set { this["FirewallPassword"] = value; } }
		[Category("Firewall"), Description("The TCP port for a proxy-based firewall.")]
		public string FirewallPort { get { return S("FirewallPort"); } set { this["FirewallPort"] = value; } }
		[Category("Firewall"), Description("The name or IP address of a proxy-based firewall.")]
		public string FirewallServer { get { return S("FirewallServer"); } set { this["FirewallServer"] = value; } }
		[Category("Firewall"), CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"), Description("The protocol used by a proxy-based firewall.")]
		public string FirewallType { get { return S("FirewallType"); } set { this["FirewallType"] = value; } }
		[Category("Firewall"), Description("The user name to use to authenticate with a proxy-based firewall.")]
		public string FirewallUser { get { return S("FirewallUser"); } set { this["FirewallUser"] = value; } }
		[Category("Connection"), CandidateValue("Never,OnUse,OnStart"), Description("Indicates the user preference as to when schemas should be generated and saved.")]
		public string GenerateSchemaFiles { get { return S("GenerateSchemaFiles"); } set { this["GenerateSchemaFiles"] = value; } }
		[Category("OAuth"), CandidateValue("OFF,GETANDREFRESH,REFRESH"), Description("Set this property to initiate the process to obtain or refresh the OAuth access token.")]
		public string InitiateOAuth { get { return S("InitiateOAuth"); } set { this["InitiateOAuth"] = value; } }
		[Category("Schema"), Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor)), Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		public string Location { get { return S("Location"); } set { this["Location"] = value; } }
		[Category("Logging"), Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor)), Description("A path to the log file.")]
		public string Logfile { get { return S("Logfile"); } set { this["Logfile"] = value; } }
		/// <summary>
		/// This is a string because the default carries a unit ("100MB"). No size is parsed here.
		/// </summary>
		[Category("Logging"), Description("A string specifying the maximum size in bytes for a log file.")]
		public string MaxLogFileSize { get { return S("MaxLogFileSize"); } set { this["MaxLogFileSize"] = value; } }
		[Category("OAuth"), PasswordPropertyText(true), Description("The access token for connecting using OAuth.")]
		public string OAuthAccessToken { get { return S("OAuthAccessToken"); } set { this["OAuthAccessToken"] = value; } }
		[Category("OAuth"), PasswordPropertyText(true), Description("The OAuth access token secret for connecting using OAuth.")]
		public string OAuthAccessTokenSecret { get { return S("OAuthAccessTokenSecret"); } set { this["OAuthAccessTokenSecret"] = value; } }
		[Category("OAuth"), Description("The URL to retrieve the OAuth access token from.")]
		public string OAuthAccessTokenURL { get { return S("OAuthAccessTokenURL"); } set { this["OAuthAccessTokenURL"] = value; } }
		[Category("OAuth"), Description("The authorization URL for the OAuth service.")]
		public string OAuthAuthorizationURL { get { return S("OAuthAuthorizationURL"); } set { this["OAuthAuthorizationURL"] = value; } }
		[Category("OAuth"), Description("The client Id assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientId { get { return S("OAuthClientId"); } set { this["OAuthClientId"] = value; } }
		[Category("OAuth"), PasswordPropertyText(true), Description("The client secret assigned when you register your application with an OAuth authorization server.")]
		public string OAuthClientSecret { get { return S("OAuthClientSecret"); } set { this["OAuthClientSecret"] = value; } }
		[Category("OAuth"), CandidateValue("CODE,CLIENT,PASSWORD"), Description("The grant type for the OAuth flow.")]
		public string OAuthGrantType { get { return S("OAuthGrantType"); } set { this["OAuthGrantType"] = value; } }
		[Category("OAuth"), Description("A comma-separated list of other parameters to submit in the request for the OAuth access token.")]
		public string OAuthParams { get { return S("OAuthParams"); } set { this["OAuthParams"] = value; } }
		[Category("OAuth"), PasswordPropertyText(true), Description("The OAuth refresh token for the corresponding OAuth access token.")]
		public string OAuthRefreshToken { get { return S("OAuthRefreshToken"); } set { this["OAuthRefreshToken"] = value; } }
		[Category("OAuth"), Description("The URL to refresh the OAuth token from.")]
		public string OAuthRefreshTokenURL { get { return S("OAuthRefreshTokenURL"); } set { this["OAuthRefreshTokenURL"] = value; } }
		[Category("OAuth"), Description("The URL where the provider makes a request to get the OAuth request token.")]
		public string OAuthRequestTokenURL { get { return S("OAuthRequestTokenURL"); } set { this["OAuthRequestTokenURL"] = value; } }
		[Category("OAuth"), Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor)), Description("The location of the settings file where OAuth values are saved.")]
		public string OAuthSettingsLocation { get { return S("OAuthSettingsLocation"); } set { this["OAuthSettingsLocation"] = value; } }
		[Category("OAuth"), CandidateValue("Disabled,1.0,2.0"), Description("The version of OAuth being used.")]
		public string OAuthVersion { get { return S("OAuthVersion"); } set { this["OAuthVersion"] = value; } }
		[Category("Caching"), Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline { get { return B("Offline"); } set { this["Offline"] = value; } }
		[Category("Miscellaneous"), Description("These hidden properties are used only in specific use cases.")]
		public string Other { get { return S("Other"); } set { this["Other"] = value; } }
		[Category("Authentication"), PasswordPropertyText(true), Description("The password used to authenticate to the XML source.")]
		public string Password { get { return S("Password"); } set { this["Password"] = value; } }
		/// <summary>
		/// The pool and timeout options are stored as text and are not checked here. A non-numeric
		/// value stays in the connection string as written.
		/// </summary>
		[Category("Miscellaneous"), Description("The allowed idle time for a connection before it is closed.")]
		public string PoolIdleTimeout { get { return S("PoolIdleTimeout"); } set { this["PoolIdleTimeout"] = value; } }
		[Category("Miscellaneous"), Description("The maximum connections in the pool.")]
		public string PoolMaxSize { get { return S("PoolMaxSize"); } set { this["PoolMaxSize"] = value; } }
		[Category("Miscellaneous"), Description("The max number of seconds to wait for an available connection.")]
		public string PoolWaitTime { get { return S("PoolWaitTime"); } set { this["PoolWaitTime"] = value; } }
		[Category("Proxy"), CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), Description("The authentication type to use to authenticate to the proxy.")]
		public string ProxyAuthScheme { get { return S("ProxyAuthScheme"); } set { this["ProxyAuthScheme"] = value; } }
		[Category("Proxy"), Description("This indicates whether to use the system proxy settings or not.")]
		public bool ProxyAutoDetect { get { return B("ProxyAutoDetect"); } set { this["ProxyAutoDetect"] = value; } }
		[Category("Proxy"), Description("A semicolon separated list of hosts or IPs that are exempt from connecting through the proxy.")]
		public string ProxyExceptions { get { return S("ProxyExceptions"); } set { this["ProxyExceptions"] = value; } }
		[Category("Proxy"), PasswordPropertyText(true), Description("A password to be used to authenticate to the proxy.")]
		public string ProxyPassword { get { return S("ProxyPassword"); } set { this["ProxyPassword"] = value; } }
		[Category("Proxy"), Description("The TCP port the proxy is running on.")]
		public string ProxyPort { get { return S("ProxyPort"); } set { this["ProxyPort"] = value; } }
		[Category("Proxy"), Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		public string ProxyServer { get { return S("ProxyServer"); } set { this["ProxyServer"] = value; } }
		[Category("Proxy"), CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL"), Description("The SSL type to use when connecting to the proxy.")]
		public string ProxySSLType { get { return S("ProxySSLType"); } set { this["ProxySSLType"] = value; } }
		[Category("Proxy"), Description("A user name to be used to authenticate to the proxy.")]
		public string ProxyUser { get { return S("ProxyUser"); } set { this["ProxyUser"] = value; } }
		[Category("Miscellaneous"), Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns { get { return S("PseudoColumns"); } set { this["PseudoColumns"] = value; } }
		[Category("Miscellaneous"), Description("You can use this property to enforce read-only access from the provider.")]
		public bool Readonly { get { return B("Readonly"); } set { this["Readonly"] = value; } }
		/// <summary>
		/// Browsable(false) hides this from property grids. It is still read, written and kept in
		/// ConnectionString like any other option.
		/// </summary>
		[Category("Miscellaneous"), Browsable(false), Description("The runtime key used for licensing.")]
		public string RTK { get { return S("RTK"); } set { this["RTK"] = value; } }
		[Category("SSL"), Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		public string SSLServerCert { get { return S("SSLServerCert"); } set { this["SSLServerCert"] = value; } }
		/// <summary>
		/// This is the only boolean whose default is true, so it reads true until it is explicitly
		/// set to false.
		/// </summary>
		[Category("Miscellaneous"), Description("This option enables the support of enhanced SQL beyond what the API supports.")]
		public bool SupportEnhancedSQL { get { return B("SupportEnhancedSQL"); } set { this["SupportEnhancedSQL"] = value; } }
		[Category("Schema"), Description("Comma-separated list of tables to restrict the tables reported.")]
		public string Tables { get { return S("Tables"); } set { this["Tables"] = value; } }
		[Category("Miscellaneous"), Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout { get { return S("Timeout"); } set { this["Timeout"] = value; } }
		[Category("Connection"), Description("The Uniform Resource Identifier (URI) for the XML resource location.")]
		public string URI { get { return S("URI"); } set { this["URI"] = value; } }
		[Category("Miscellaneous"), Description("This property enables connection pooling.")]
		public bool UseConnectionPooling { get { return B("UseConnectionPooling"); } set { this["UseConnectionPooling"] = value; } }
		[Category("Authentication"), Description("The user name used to authenticate to the XML source.")]
		public string User { get { return S("User"); } set { this["User"] = value; } }
		[Category("Logging"), Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity { get { return S("Verbosity"); } set { this["Verbosity"] = value; } }
		[Category("Schema"), Description("Comma-separated list of views to restrict the views reported.")]
		public string Views { get { return S("Views"); } set { this["Views"] = value; } }
		[Category("Connection"), Description("The XPath of an element that repeats at the same height within the XML document (used to split the document into multiple rows).")]
		public string XPath { get { return S("XPath"); } set { this["XPath"] = value; } }
	}
}
