/*
 * Keeps a connection string in two synchronized forms: a typed backing field for each documented
 * keyword, and the inherited string store of DbConnectionStringBuilder. Each property setter
 * writes its field and then mirrors the value into the base store through SetValue. As a result,
 * the base store records which keywords were set explicitly, while the fields always hold a usable
 * value or its default. The indexer, TryGetValue and TrySetValue map any spelling of a keyword,
 * ignoring spaces and case, onto those properties. A fixed list of hidden lowercase keywords is
 * kept apart in a side dictionary, and reading ConnectionString rebuilds the text from the set
 * keywords plus the hidden ones.
 */
using System;
using System.Collections;
using System.Data.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using EvdeFen.ApacheHBase.Core;
namespace System.Data.CData.ApacheHBase
{
	/// <summary>
	/// Provides a simple way to create and manage the contents of connection strings used by the <see cref="System.Data.CData.ApacheHBase.ApacheHBaseConnection"/> class.
	/// </summary>
	[System.ComponentModel.DefaultProperty("Server")]
	[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class ApacheHBaseConnectionStringBuilder : DbConnectionStringBuilder
	{

		#region Fields

		/// <summary>
		/// Backing fields, one per documented keyword. Clear fills every one with its default, so a
		/// field always holds a value, while the base store holds an entry only for keywords that
		/// were set. The two can therefore differ: after Clear, _Port is "8080" but the base store
		/// has no Port entry, and the ConnectionString getter writes no port.
		/// </summary>
		private string _AuthScheme;
		private bool _AutoCache;
		private string _CacheConnection;
		private string _CacheLocation;
		private bool _CacheMetadata;
		private string _CacheProvider;
		private bool _CacheQueryResult;
		private string _FirewallPassword;
		private string _FirewallPort;
		private string _FirewallServer;
		private string _FirewallType;
		private string _FirewallUser;
		private string _KerberosSPN;
		private string _Location;
		private string _Logfile;
		private string _MaxLogFileSize;
		private bool _Offline;
		private string _Other;
		private string _PageSize;
		private string _Password;
		private string _PoolIdleTimeout;
		private string _PoolMaxSize;
		private string _PoolWaitTime;
		private string _Port;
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
		private string _RowScanDepth;
		private string _RTK;
		private string _Server;
		private string _SSLServerCert;
		private bool _SupportEnhancedSQL;
		private string _Tables;
		private string _Timeout;
		private string _TypeDetectionScheme;
		private bool _UseConnectionPooling;
		private string _User;
		private string _Verbosity;
		private string _Views;
		#endregion Fields

		/// <summary>
		/// Values of the hidden keywords, keyed by their lowercase, space-free name and stored as
		/// strings. It is null until first reached through UndocumentedProperties, and Clear sets
		/// it back to null, so hidden values set before a new connection string is assigned do not
		/// carry over.
		/// </summary>
		Dictionary<string, string> _undocumentedProperties;

		/// <summary>
		/// Lazily filled list of hidden keyword names taken from
		/// GetDefaultUndocumentedPropertyList; unlike the dictionary above, Clear never resets it.
		/// </summary>
		List<string> _providerUndocumentedPropertyList;

		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ApacheHBaseConnectionStringBuilder"/> class.
		/// </summary>
		public ApacheHBaseConnectionStringBuilder() : this("") { }		
		
		#endregion Constructors
		
		#region Private Functions

		#region Instance Fields

		/// <summary>
		/// Cached result of the Keys getter, built on first read and never rebuilt; Clear leaves it
		/// in place.
		/// </summary>
		ReadOnlyCollection<string> _validKeyWords = null;

		/// <summary>
		/// Case-insensitive ordinal comparer used to match keyword names in Remove, TryGetValue and
		/// TrySetValue. In Remove it is the only normalization applied, because spaces are not
		/// stripped there.
		/// </summary>
		StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		#endregion Instance Fields

		#endregion //Private Functions

		/// <summary>
		/// Initializes a new instance of the <see cref="System.Data.CData.ApacheHBase.ApacheHBaseConnectionStringBuilder"/> class. The initial content of the connection string is set by specifying a  connection string.
		/// </summary>
		/// <param name="connString">An initial connection string.</param>
		public ApacheHBaseConnectionStringBuilder(String connString)
			: base()
		{
			// Clear runs first so every backing field holds its default before any pair is
			// applied; the connection string then overrides only the keywords it names. The
			// parameterless constructor passes "", which takes the empty branch of the setter and
			// leaves every default in place.
			Clear();
			// Assigns through this class's ConnectionString rather than the base one, so the text
			// is reparsed and rewritten pair by pair before the base builder sees it.
			this.ConnectionString = connString;
		}
		
		#region Public Properties

		/// <summary>
		/// Gets or sets the connection string.
		/// </summary>
		public string ConnectionString
		{
			// Builds the text in a fixed order: first the documented keywords in the order Keys
			// lists them, then the hidden keywords in list order. Only keywords with an entry in
			// the base store are written, so defaults never set explicitly are left out. The
			// property is declared without override, so it hides the inherited one: code holding
			// the object as a DbConnectionStringBuilder reaches the base getter and setter
			// instead.
			get
			{
				// A fresh writer is used on every read, so the result always reflects the
				// builder's state at that moment and nothing is cached between reads.
				ConnStringWriter sb = new ConnStringWriter();

				foreach (string key in this.Keys)
				{
					// Keys yields display names such as "Proxy SSL Type"; the lowercase form
					// "proxy ssl type", with its spaces kept, is the name written to the output.
					string lowerKey = key.ToLowerInvariant();
					object val;

					// ShouldSerialize asks the base store whether the keyword was set. The base
					// store matches names case-insensitively, so the lowercase form still finds
					// the entry stored as "Proxy SSL Type". TryGetValue then strips the spaces and
					// succeeds for every documented name.
					if (ShouldSerialize(lowerKey) && TryGetValue(lowerKey, out val))
					{
						// The value is re-read through the indexer and formatted with the
						// invariant culture, so a bool field becomes "True" or "False". For
						// example, after Readonly = true the writer receives the pair ("readonly",
						// "True"); a null value is passed on as null.
						sb.Add(lowerKey, this[lowerKey] ==  null ? null : Convert.ToString(this[lowerKey], System.Globalization.CultureInfo.InvariantCulture));
					}
				}

				// Hidden keywords are never in Keys or the base store, so they need this second
				// pass. Only names with a dictionary entry are written; for example, after
				// this["Batch Size"] = 50 the output gains ("batchsize", "50").
				foreach (string key in this.ProviderUndocumentedPropertyList)
				{
					// Lowercasing matches the form TrySetValue uses for dictionary keys; the
					// built-in list entries are already lowercase, so for them it changes nothing.
					string lowerKey = key.ToLowerInvariant();

					if (this.UndocumentedProperties.ContainsKey(lowerKey))
					{
						sb.Add(lowerKey, this.UndocumentedProperties[lowerKey]);
					}
				}

				return sb.Build();
			}
			// Normalizes incoming text by parsing it into name/value pairs, writing them back out,
			// and handing the result to the base setter.
			set
			{
				// Null and empty strings skip the parser and go straight to the base setter, which
				// clears the builder and leaves it with no entries.
				if (String.IsNullOrEmpty(value))
				{
					base.ConnectionString = value;
				}
				else
				{
					// Pairs come out of the parser one at a time until Next returns null, and each
					// is added unchanged to a fresh writer. No keyword is checked at this stage;
					// an unknown one fails only later, when the base setter applies it through the
					// indexer and gets an ArgumentException.
					ConnStringParser cp = new ConnStringParser(value);
					NameValue nv;
					ConnStringWriter sb = new ConnStringWriter();

					while ((nv = cp.Next()) != null)
					{
						sb.Add(nv.Name, nv.Value);
					}

					// The base setter clears the builder, which runs this class's Clear, resets
					// every field and drops hidden values. It then applies each pair through the
					// overridden indexer, so every keyword reaches TrySetValue and the matching
					// property setter. For example, "Port=443;Readonly=true" leaves _Port "443"
					// and _Readonly true, with all other fields at their defaults.
					base.ConnectionString = sb.Build();
				}
				
			}
		}

		/// <summary>
		/// The scheme used for authentication. Accepted entries are NONE, BASIC, and NEGOTIATE (Kerberos). NONE is the default.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Auth Scheme")]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("NONE,BASIC,NEGOTIATE")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The scheme used for authentication. Accepted entries are NONE, BASIC, and NEGOTIATE (Kerberos). NONE is the default.")]
		public string AuthScheme
		{
			get { return _AuthScheme; }
			// Every property setter follows this pattern: store the typed field, then mirror the
			// value into the base store under the spaced display name. The value is not checked
			// against the CandidateValue list, so AuthScheme = "KERBEROS" is stored as given. A
			// null string is handed to SetValue as null rather than converted.
			set { _AuthScheme = value; SetValue("Auth Scheme", value); }
		}

		/// <summary>
		/// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Auto Cache")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]
		public bool AutoCache
		{
			get { return _AutoCache; }
			// Bool properties go through the same SetValue, so the base store holds their text
			// form: AutoCache = true stores "True" under "Auto Cache". When that text is applied
			// again, TrySetValue parses it back with Convert.ToBoolean.
			set { _AutoCache = value; SetValue("Auto Cache", value); }
		}

		/// <summary>
		/// The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Connection")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
		public string CacheConnection
		{
			get { return _CacheConnection; }
			// Holds a whole connection string of its own as one value. Nothing in this class
			// checks it or relates it to CacheProvider or CacheLocation; each of the three is
			// stored independently.
			set { _CacheConnection = value; SetValue("Cache Connection", value); }
		}

		/// <summary>
		/// Specifies the path to the cache when caching to a file.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Location")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
		public string CacheLocation
		{
			get { return _CacheLocation; }
			set { _CacheLocation = value; SetValue("Cache Location", value); }
		}

		/// <summary>
		/// Whether or not to cache the table metadata to a file store.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Metadata")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Whether or not to cache the table metadata to a file store.")]
		public bool CacheMetadata
		{
			get { return _CacheMetadata; }
			// Defaults to false in Clear and Remove, matching its DefaultValue attribute; setting
			// it to false explicitly still creates a base entry, so "False" then appears in the
			// generated string.
			set { _CacheMetadata = value; SetValue("Cache Metadata", value); }
		}

		/// <summary>
		/// The name of the provider to be used to cache data.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Provider")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("The name of the provider to be used to cache data.")]
		public string CacheProvider
		{
			get { return _CacheProvider; }
			set { _CacheProvider = value; SetValue("Cache Provider", value); }
		}

		/// <summary>
		/// With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Cache Query Result")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
		public bool CacheQueryResult
		{
			get { return _CacheQueryResult; }
			set { _CacheQueryResult = value; SetValue("Cache Query Result", value); }
		}

		/// <summary>
		/// A password used to authenticate to a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Password")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("A password used to authenticate to a proxy-based firewall.")]
		public string FirewallPassword
		{
			get { return _FirewallPassword; }
			// Stored and serialized like any other string. PasswordPropertyText only masks the
			// value in a property grid, so once set the ConnectionString getter writes it out in
			// full.
			set { _FirewallPassword = value; SetValue("Firewall Password", value); }
		}

		/// <summary>
		/// The TCP port for a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Port")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("The TCP port for a proxy-based firewall.")]
		public string FirewallPort
		{
			get { return _FirewallPort; }
			// Ports are kept as strings with no numeric check, so "abc" is accepted and passed on
			// unchanged. The empty default is written out only if it was set explicitly.
			set { _FirewallPort = value; SetValue("Firewall Port", value); }
		}

		/// <summary>
		/// The name or IP address of a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Server")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("The name or IP address of a proxy-based firewall.")]
		public string FirewallServer
		{
			get { return _FirewallServer; }
			set { _FirewallServer = value; SetValue("Firewall Server", value); }
		}

		/// <summary>
		/// The protocol used by a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall Type")]
		[System.ComponentModel.DefaultValue("NONE")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("The protocol used by a proxy-based firewall.")]
		public string FirewallType
		{
			get { return _FirewallType; }
			// The CandidateValue attribute lists choices for designers, but the setter accepts any
			// string; "socks5" in lower case is stored exactly as typed.
			set { _FirewallType = value; SetValue("Firewall Type", value); }
		}

		/// <summary>
		/// The user name to use to authenticate with a proxy-based firewall.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Firewall User")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Firewall")]
		[System.ComponentModel.Description("The user name to use to authenticate with a proxy-based firewall.")]
		public string FirewallUser
		{
			get { return _FirewallUser; }
			set { _FirewallUser = value; SetValue("Firewall User", value); }
		}

		/// <summary>
		/// The Service Principal Name for the Kerberos Domain Controller.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Kerberos SPN")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Kerberos")]
		[System.ComponentModel.Description("The Service Principal Name for the Kerberos Domain Controller.")]
		public string KerberosSPN
		{
			get { return _KerberosSPN; }
			set { _KerberosSPN = value; SetValue("Kerberos SPN", value); }
		}

		/// <summary>
		/// A path to the directory that contains the schema files defining tables, views, and stored procedures.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.Editor(typeof(System.Data.CData.ApacheHBase.FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DisplayName("Location")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
		public string Location
		{
			get { return _Location; }
			// Takes a directory path, which a designer picks through the FolderSelector editor;
			// the setter stores the path text without checking that it exists.
			set { _Location = value; SetValue("Location", value); }
		}

		/// <summary>
		/// A path to the log file.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Logfile")]
		[System.ComponentModel.Editor(typeof(System.Data.CData.ApacheHBase.FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("A path to the log file.")]
		public string Logfile
		{
			get { return _Logfile; }
			// A designer picks this path through the FileSelector editor; the setter stores it
			// unchanged, and it needs no existing file.
			set { _Logfile = value; SetValue("Logfile", value); }
		}

		/// <summary>
		/// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Max Log File Size")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
		public string MaxLogFileSize
		{
			get { return _MaxLogFileSize; }
			// Kept as text such as "10MB"; this class does no parsing or unit conversion on it.
			set { _MaxLogFileSize = value; SetValue("Max Log File Size", value); }
		}

		/// <summary>
		/// Use offline mode to get the data from the cache instead of the live source.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Offline")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Caching")]
		[System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
		public bool Offline
		{
			get { return _Offline; }
			set { _Offline = value; SetValue("Offline", value); }
		}

		/// <summary>
		/// The other parameters necessary to connect to a data source, such as username and password, when applicable.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Other")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
		public string Other
		{
			get { return _Other; }
			// Treated as one opaque value: the builder neither splits it nor interprets any
			// settings it may carry.
			set { _Other = value; SetValue("Other", value); }
		}

		/// <summary>
		/// The number of results to return per page from Apache HBase.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Page Size")]
		[System.ComponentModel.DefaultValue("10000")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The number of results to return per page from Apache HBase.")]
		public string PageSize
		{
			get { return _PageSize; }
			// The default text "10000" appears in three places: the DefaultValue attribute, Clear
			// and Remove. Changing one without the others makes a fresh builder and a removed key
			// disagree.
			set { _PageSize = value; SetValue("Page Size", value); }
		}

		/// <summary>
		/// The password used to authenticate to Apache HBase.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Password")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The password used to authenticate to Apache HBase.")]
		public string Password
		{
			get { return _Password; }
			// Like every set keyword, it is written by the ConnectionString getter in plain text.
			set { _Password = value; SetValue("Password", value); }
		}

		/// <summary>
		/// The allowed idle time for a connection.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pool Idle Timeout")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The allowed idle time for a connection.")]
		public string PoolIdleTimeout
		{
			get { return _PoolIdleTimeout; }
			set { _PoolIdleTimeout = value; SetValue("Pool Idle Timeout", value); }
		}

		/// <summary>
		/// The maximum connections in the pool.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pool Max Size")]
		[System.ComponentModel.DefaultValue("100")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The maximum connections in the pool.")]
		public string PoolMaxSize
		{
			get { return _PoolMaxSize; }
			// Numeric in meaning but held as a string. Its default "100" is shared with Clear and
			// Remove, and no range check is made, so "0" or "-5" is stored as given.
			set { _PoolMaxSize = value; SetValue("Pool Max Size", value); }
		}

		/// <summary>
		/// The max seconds to wait for an available connection.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pool Wait Time")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The max seconds to wait for an available connection.")]
		public string PoolWaitTime
		{
			get { return _PoolWaitTime; }
			set { _PoolWaitTime = value; SetValue("Pool Wait Time", value); }
		}

		/// <summary>
		/// The port for the Apache HBase REST server.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Port")]
		[System.ComponentModel.DefaultValue("8080")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The port for the Apache HBase REST server.")]
		[MyBrowsable]
		public string Port
		{
			get { return _Port; }
			// The default "8080" is restored by both Clear and Remove("Port"). Remove("port") also
			// matches, because the comparison there ignores case.
			set { _Port = value; SetValue("Port", value); }
		}

		/// <summary>
		/// The authentication type to use to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auth Scheme")]
		[System.ComponentModel.DefaultValue("BASIC")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("The authentication type to use to authenticate to the ProxyServer proxy.")]
		public string ProxyAuthScheme
		{
			get { return _ProxyAuthScheme; }
			// Default "BASIC" in Clear and Remove; any text is accepted, whatever the
			// CandidateValue list says.
			set { _ProxyAuthScheme = value; SetValue("Proxy Auth Scheme", value); }
		}

		/// <summary>
		/// This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Auto Detect")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.")]
		public bool ProxyAutoDetect
		{
			get { return _ProxyAutoDetect; }
			// One of two bool keywords whose default is true, the other being SupportEnhancedSQL;
			// Clear and Remove set it back to true, not false.
			set { _ProxyAutoDetect = value; SetValue("Proxy Auto Detect", value); }
		}

		/// <summary>
		/// A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Exceptions")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .")]
		public string ProxyExceptions
		{
			get { return _ProxyExceptions; }
			// Held as a single string; the semicolon-separated list is not split or validated
			// here.
			set { _ProxyExceptions = value; SetValue("Proxy Exceptions", value); }
		}

		/// <summary>
		/// A password to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Password")]
		[System.ComponentModel.PasswordPropertyText(true)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("A password to be used to authenticate to the ProxyServer proxy.")]
		public string ProxyPassword
		{
			get { return _ProxyPassword; }
			set { _ProxyPassword = value; SetValue("Proxy Password", value); }
		}

		/// <summary>
		/// The TCP port the ProxyServer proxy is running on.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Port")]
		[System.ComponentModel.DefaultValue("80")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("The TCP port the ProxyServer proxy is running on.")]
		public string ProxyPort
		{
			get { return _ProxyPort; }
			// Default "80" lives in Clear and Remove as well as in the attribute, and keeps to the
			// same string convention as the other ports.
			set { _ProxyPort = value; SetValue("Proxy Port", value); }
		}

		/// <summary>
		/// The hostname or IP address of a proxy to route HTTP traffic through.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy Server")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("The hostname or IP address of a proxy to route HTTP traffic through.")]
		public string ProxyServer
		{
			get { return _ProxyServer; }
			set { _ProxyServer = value; SetValue("Proxy Server", value); }
		}

		/// <summary>
		/// The SSL type to use when connecting to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy SSL Type")]
		[System.ComponentModel.DefaultValue("AUTO")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("The SSL type to use when connecting to the ProxyServer proxy.")]
		public string ProxySSLType
		{
			get { return _ProxySSLType; }
			// Default "AUTO"; Clear and Remove both restore it.
			set { _ProxySSLType = value; SetValue("Proxy SSL Type", value); }
		}

		/// <summary>
		/// A user name to be used to authenticate to the ProxyServer proxy.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Proxy User")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Proxy")]
		[System.ComponentModel.Description("A user name to be used to authenticate to the ProxyServer proxy.")]
		public string ProxyUser
		{
			get { return _ProxyUser; }
			set { _ProxyUser = value; SetValue("Proxy User", value); }
		}

		/// <summary>
		/// Indicates whether or not to include pseudo columns as columns to the table.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Pseudo Columns")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
		public string PseudoColumns
		{
			get { return _PseudoColumns; }
			set { _PseudoColumns = value; SetValue("Pseudo Columns", value); }
		}

		/// <summary>
		/// You can use this property to enforce read-only access to Apache HBase from the provider.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Readonly")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("You can use this property to enforce read-only access to Apache HBase from the provider.")]
		public bool Readonly
		{
			get { return _Readonly; }
			// Only records the flag; nothing in this class enforces read-only behaviour.
			set { _Readonly = value; SetValue("Readonly", value); }
		}

		/// <summary>
		/// The number of rows to scan to determine columns for the table.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Row Scan Depth")]
		[System.ComponentModel.DefaultValue("100")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The number of rows to scan to determine columns for the table.")]
		public string RowScanDepth
		{
			get { return _RowScanDepth; }
			// Held as text with default "100"; TryGetValue returns that default even before the
			// key is set.
			set { _RowScanDepth = value; SetValue("Row Scan Depth", value); }
		}

		/// <summary>
		/// The runtime key used for licensing.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("RTK")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The runtime key used for licensing.")]
		public string RTK
		{
			get { return _RTK; }
			set { _RTK = value; SetValue("RTK", value); }
		}

		/// <summary>
		/// The host name or IP address of the Apache HBase REST server.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Server")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The host name or IP address of the Apache HBase REST server.")]
		[MyBrowsable]
		public string Server
		{
			get { return _Server; }
			// The class's DefaultProperty attribute names this property, so a property grid
			// selects it first when the builder is shown.
			set { _Server = value; SetValue("Server", value); }
		}

		/// <summary>
		/// The certificate to be accepted from the server when connecting using TLS/SSL.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("SSL Server Cert")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The certificate to be accepted from the server when connecting using TLS/SSL.")]
		[System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string SSLServerCert
		{
			get { return _SSLServerCert; }
			// Edited in a designer with a multiline text editor, so the value may span several
			// lines; it is stored without change.
			set { _SSLServerCert = value; SetValue("SSL Server Cert", value); }
		}

		/// <summary>
		/// Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Support Enhanced SQL")]
		[System.ComponentModel.DefaultValue(true)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
		public bool SupportEnhancedSQL
		{
			get { return _SupportEnhancedSQL; }
			// Defaults to true; Remove("Support Enhanced SQL") restores true rather than false.
			set { _SupportEnhancedSQL = value; SetValue("Support Enhanced SQL", value); }
		}

		/// <summary>
		/// Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Tables")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
		public string Tables
		{
			get { return _Tables; }
			// Comma-separated names kept as one string, for example "TableA,TableB"; this class
			// does not split them.
			set { _Tables = value; SetValue("Tables", value); }
		}

		/// <summary>
		/// The value in seconds until the timeout error is thrown, canceling the operation.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Timeout")]
		[System.ComponentModel.DefaultValue("60")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("The value in seconds until the timeout error is thrown, canceling the operation.")]
		public string Timeout
		{
			get { return _Timeout; }
			// Seconds as text, default "60". this["Timeout"] returns "60" even before anything is
			// set, because TryGetValue reads the field rather than the base store.
			set { _Timeout = value; SetValue("Timeout", value); }
		}

		/// <summary>
		/// Determines how to determine the data type of columns.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Type Detection Scheme")]
		[System.ComponentModel.DefaultValue("RowScan")]
		[System.ComponentModel.TypeConverterAttribute(typeof(ApacheHBaseConnectionStringBuilderConverter))]
		[CandidateValue("None,RowScan")]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Determines how to determine the data type of columns.")]
		public string TypeDetectionScheme
		{
			get { return _TypeDetectionScheme; }
			// The candidates are mixed case ("None", "RowScan"), and the setter keeps whatever
			// case it is given.
			set { _TypeDetectionScheme = value; SetValue("Type Detection Scheme", value); }
		}

		/// <summary>
		/// Enables connection pooling.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Use Connection Pooling")]
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("")]
		[System.ComponentModel.Description("Enables connection pooling.")]
		public bool UseConnectionPooling
		{
			get { return _UseConnectionPooling; }
			// The pool size, wait and idle keywords are stored independently of this flag; this
			// class does not tie them together.
			set { _UseConnectionPooling = value; SetValue("Use Connection Pooling", value); }
		}

		/// <summary>
		/// The user who is authenticating to Apache HBase.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("User")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Authentication")]
		[System.ComponentModel.Description("The user who is authenticating to Apache HBase.")]
		public string User
		{
			get { return _User; }
			set { _User = value; SetValue("User", value); }
		}

		/// <summary>
		/// The verbosity level that determines the amount of detail included in the log file.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Verbosity")]
		[System.ComponentModel.DefaultValue("1")]
		[System.ComponentModel.Category("Logging")]
		[System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
		public string Verbosity
		{
			get { return _Verbosity; }
			// Verbosity is a string with default "1"; no numeric range is enforced.
			set { _Verbosity = value; SetValue("Verbosity", value); }
		}

		/// <summary>
		/// Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.
		/// </summary>
		[System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
		[System.ComponentModel.DisplayName("Views")]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Category("Schema")]
		[System.ComponentModel.Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
		public string Views
		{
			get { return _Views; }
			// The last documented keyword; adding a keyword means touching the field list, a
			// property, Clear, Keys, Remove, TryGetValue and TrySetValue.
			set { _Views = value; SetValue("Views", value); }
		}

		#endregion Public Properties

		#region Public Methods

		/// <summary>
		/// Retrieves or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">key to retreive or set the value for.</param>
		public override object this[string key]
		{
			// Lookups never consult the base store. A documented keyword returns its field, set or
			// not, and a hidden keyword returns its stored string or null. Only a name that maps
			// to nothing throws.
			get
			{
				object value = null;

				if (TryGetValue(key, out value))
				{
					return value;
				}
				else 
				{
					// The exception carries the key as the caller wrote it, because TryGetValue
					// normalizes only its own copy of the parameter; for example, this["Colour"]
					// raises "Keyword not supported: 'Colour'".
					throw InvalidKeyword(key);
				}
			}
			// Routes every write through TrySetValue, which converts the value to the property's
			// type and calls the typed setter, so the field and the base store stay in step. An
			// unknown key throws after nothing has changed.
			set
			{
				if (!TrySetValue(key, value))
				{
					throw InvalidKeyword(key);
				}
			}
		}

		/// <summary>
		/// Clears the contents of the <see cref="ApacheHBaseConnectionStringBuilder"/> instance.
		/// </summary>
		public override void Clear()
		{
			// Resets every field to the value its DefaultValue attribute names, which is also the
			// value Remove restores, then empties the base store. The cached Keys list and the
			// hidden keyword list survive.
			_AuthScheme = "NONE";
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheQueryResult = false;
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_KerberosSPN = "";
			_Location = "";
			_Logfile = "";
			_MaxLogFileSize = "";
			_Offline = false;
			_Other = "";
			_PageSize = "10000";
			_Password = "";
			_PoolIdleTimeout = "";
			_PoolMaxSize = "100";
			_PoolWaitTime = "";
			_Port = "8080";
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
			_RowScanDepth = "100";
			_RTK = "";
			_Server = "";
			_SSLServerCert = "";
			_SupportEnhancedSQL = true;
			_Tables = "";
			_Timeout = "60";
			_TypeDetectionScheme = "RowScan";
			_UseConnectionPooling = false;
			_User = "";
			_Verbosity = "1";
			_Views = "";
			// Nulling the dictionary rather than emptying it lets the UndocumentedProperties
			// getter build a new empty one on next access.
			_undocumentedProperties = null;
			// Runs after the fields are reset and leaves the base store with no entries, so the
			// ConnectionString getter writes nothing until a property is set again.
			base.Clear();
		}

		/// <summary>
		/// Returns an <see cref="System.Collections.ICollection"/> that contains the keys in the <see cref="ApacheHBaseConnectionStringBuilder"/>.
		/// </summary>
		public override ICollection Keys
		{
			// Returns every documented display name, set or not, in a fixed order that the
			// ConnectionString getter follows; hidden keywords are not included. The list is built
			// once on first read.
			get
			{
				if (_validKeyWords == null)
				{
					List<string> keywords = new List<string>();

					keywords.Add("Auth Scheme");
					keywords.Add("Auto Cache");
					keywords.Add("Cache Connection");
					keywords.Add("Cache Location");
					keywords.Add("Cache Metadata");
					keywords.Add("Cache Provider");
					keywords.Add("Cache Query Result");
					keywords.Add("Firewall Password");
					keywords.Add("Firewall Port");
					keywords.Add("Firewall Server");
					keywords.Add("Firewall Type");
					keywords.Add("Firewall User");
					keywords.Add("Kerberos SPN");
					keywords.Add("Location");
					keywords.Add("Logfile");
					keywords.Add("Max Log File Size");
					keywords.Add("Offline");
					keywords.Add("Other");
					keywords.Add("Page Size");
					keywords.Add("Password");
					keywords.Add("Pool Idle Timeout");
					keywords.Add("Pool Max Size");
					keywords.Add("Pool Wait Time");
					keywords.Add("Port");
					keywords.Add("Proxy Auth Scheme");
					keywords.Add("Proxy Auto Detect");
					keywords.Add("Proxy Exceptions");
					keywords.Add("Proxy Password");
					keywords.Add("Proxy Port");
					keywords.Add("Proxy Server");
					keywords.Add("Proxy SSL Type");
					keywords.Add("Proxy User");
					keywords.Add("Pseudo Columns");
					keywords.Add("Readonly");
					keywords.Add("Row Scan Depth");
					keywords.Add("RTK");
					keywords.Add("Server");
					keywords.Add("SSL Server Cert");
					keywords.Add("Support Enhanced SQL");
					keywords.Add("Tables");
					keywords.Add("Timeout");
					keywords.Add("Type Detection Scheme");
					keywords.Add("Use Connection Pooling");
					keywords.Add("User");
					keywords.Add("Verbosity");
					keywords.Add("Views");
					// Wrapped as read-only, so callers cannot add or remove names through the
					// returned collection. The order of the Add calls above is the order of pairs
					// in the generated string.
					_validKeyWords = new ReadOnlyCollection<string>(keywords.ToArray());
				}
				return _validKeyWords;
			}
		}

		/// <summary>
		/// Removes the entry with the specified key from the <see cref="System.Data.CData.ApacheHBase.ApacheHBaseConnectionStringBuilder"/> instance.
		/// </summary>
		/// <param name="key">key to use to lookup.</param>
		/// <returns><strong>true</strong> if the key was found and removed;<strong>false</strong> otherwise.</returns>
		public override bool Remove(string key)
		{
			// Each test matches the display name ignoring case but not spaces, so "auth scheme"
			// matches and "authscheme" does not. A match also needs base.Remove to succeed,
			// meaning the keyword must have been set. Only then is the field reset to its default
			// and true returned.
			if (_comparer.Compare(key, "Auth Scheme") == 0 && base.Remove(key)) 
			{
				_AuthScheme = "NONE";
				return true; 
			}
			if (_comparer.Compare(key, "Auto Cache") == 0 && base.Remove(key)) 
			{
				_AutoCache = false;
				return true; 
			}
			if (_comparer.Compare(key, "Cache Connection") == 0 && base.Remove(key)) 
			{
				_CacheConnection = "";
				return true; 
			}
			if (_comparer.Compare(key, "Cache Location") == 0 && base.Remove(key)) 
			{
				_CacheLocation = "";
				return true; 
			}
			if (_comparer.Compare(key, "Cache Metadata") == 0 && base.Remove(key)) 
			{
				_CacheMetadata = false;
				return true; 
			}
			if (_comparer.Compare(key, "Cache Provider") == 0 && base.Remove(key)) 
			{
				_CacheProvider = "";
				return true; 
			}
			if (_comparer.Compare(key, "Cache Query Result") == 0 && base.Remove(key)) 
			{
				_CacheQueryResult = false;
				return true; 
			}
			if (_comparer.Compare(key, "Firewall Password") == 0 && base.Remove(key)) 
			{
				_FirewallPassword = "";
				return true; 
			}
			if (_comparer.Compare(key, "Firewall Port") == 0 && base.Remove(key)) 
			{
				_FirewallPort = "";
				return true; 
			}
			if (_comparer.Compare(key, "Firewall Server") == 0 && base.Remove(key)) 
			{
				_FirewallServer = "";
				return true; 
			}
			// A matching name that was never set makes base.Remove return false, so the chain
			// falls through every later test and ends in false, leaving the field untouched.
			if (_comparer.Compare(key, "Firewall Type") == 0 && base.Remove(key)) 
			{
				_FirewallType = "NONE";
				return true; 
			}
			if (_comparer.Compare(key, "Firewall User") == 0 && base.Remove(key)) 
			{
				_FirewallUser = "";
				return true; 
			}
			if (_comparer.Compare(key, "Kerberos SPN") == 0 && base.Remove(key)) 
			{
				_KerberosSPN = "";
				return true; 
			}
			if (_comparer.Compare(key, "Location") == 0 && base.Remove(key)) 
			{
				_Location = "";
				return true; 
			}
			if (_comparer.Compare(key, "Logfile") == 0 && base.Remove(key)) 
			{
				_Logfile = "";
				return true; 
			}
			if (_comparer.Compare(key, "Max Log File Size") == 0 && base.Remove(key)) 
			{
				_MaxLogFileSize = "";
				return true; 
			}
			if (_comparer.Compare(key, "Offline") == 0 && base.Remove(key)) 
			{
				_Offline = false;
				return true; 
			}
			if (_comparer.Compare(key, "Other") == 0 && base.Remove(key)) 
			{
				_Other = "";
				return true; 
			}
			if (_comparer.Compare(key, "Page Size") == 0 && base.Remove(key)) 
			{
				_PageSize = "10000";
				return true; 
			}
			if (_comparer.Compare(key, "Password") == 0 && base.Remove(key)) 
			{
				_Password = "";
				return true; 
			}
			if (_comparer.Compare(key, "Pool Idle Timeout") == 0 && base.Remove(key)) 
			{
				_PoolIdleTimeout = "";
				return true; 
			}
			if (_comparer.Compare(key, "Pool Max Size") == 0 && base.Remove(key)) 
			{
				_PoolMaxSize = "100";
				return true; 
			}
			if (_comparer.Compare(key, "Pool Wait Time") == 0 && base.Remove(key)) 
			{
				_PoolWaitTime = "";
				return true; 
			}
			if (_comparer.Compare(key, "Port") == 0 && base.Remove(key)) 
			{
				_Port = "8080";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Auth Scheme") == 0 && base.Remove(key)) 
			{
				_ProxyAuthScheme = "BASIC";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Auto Detect") == 0 && base.Remove(key)) 
			{
				// The reset value follows each keyword's default, so here it is true; bool
				// defaults are not all false.
				_ProxyAutoDetect = true;
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Exceptions") == 0 && base.Remove(key)) 
			{
				_ProxyExceptions = "";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Password") == 0 && base.Remove(key)) 
			{
				_ProxyPassword = "";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Port") == 0 && base.Remove(key)) 
			{
				_ProxyPort = "80";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy Server") == 0 && base.Remove(key)) 
			{
				_ProxyServer = "";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy SSL Type") == 0 && base.Remove(key)) 
			{
				_ProxySSLType = "AUTO";
				return true; 
			}
			if (_comparer.Compare(key, "Proxy User") == 0 && base.Remove(key)) 
			{
				_ProxyUser = "";
				return true; 
			}
			if (_comparer.Compare(key, "Pseudo Columns") == 0 && base.Remove(key)) 
			{
				_PseudoColumns = "";
				return true; 
			}
			if (_comparer.Compare(key, "Readonly") == 0 && base.Remove(key)) 
			{
				_Readonly = false;
				return true; 
			}
			if (_comparer.Compare(key, "Row Scan Depth") == 0 && base.Remove(key)) 
			{
				_RowScanDepth = "100";
				return true; 
			}
			if (_comparer.Compare(key, "RTK") == 0 && base.Remove(key)) 
			{
				_RTK = "";
				return true; 
			}
			if (_comparer.Compare(key, "Server") == 0 && base.Remove(key)) 
			{
				_Server = "";
				return true; 
			}
			if (_comparer.Compare(key, "SSL Server Cert") == 0 && base.Remove(key)) 
			{
				_SSLServerCert = "";
				return true; 
			}
			if (_comparer.Compare(key, "Support Enhanced SQL") == 0 && base.Remove(key)) 
			{
				_SupportEnhancedSQL = true;
				return true; 
			}
			if (_comparer.Compare(key, "Tables") == 0 && base.Remove(key)) 
			{
				_Tables = "";
				return true; 
			}
			if (_comparer.Compare(key, "Timeout") == 0 && base.Remove(key)) 
			{
				_Timeout = "60";
				return true; 
			}
			if (_comparer.Compare(key, "Type Detection Scheme") == 0 && base.Remove(key)) 
			{
				_TypeDetectionScheme = "RowScan";
				return true; 
			}
			if (_comparer.Compare(key, "Use Connection Pooling") == 0 && base.Remove(key)) 
			{
				_UseConnectionPooling = false;
				return true; 
			}
			if (_comparer.Compare(key, "User") == 0 && base.Remove(key)) 
			{
				_User = "";
				return true; 
			}
			if (_comparer.Compare(key, "Verbosity") == 0 && base.Remove(key)) 
			{
				_Verbosity = "1";
				return true; 
			}
			// Hidden keywords are not handled here, so Remove("batchsize") returns false and
			// leaves the dictionary entry in place; only Clear drops it.
			if (_comparer.Compare(key, "Views") == 0 && base.Remove(key)) 
			{
				_Views = "";
				return true; 
			}
			// Reached both for names this class does not know and for known names that had no
			// entry in the base store.
			return false;
		}

		#endregion Public Methods

		#region Private Functions
		/// <summary>
		/// Builds the exception but does not throw it, so callers write throw InvalidKeyword(key).
		/// The message embeds the key unchanged, for example "Keyword not supported: 'Foo'".
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
			return new ArgumentException(String.Format("Keyword not supported: '{0}'", keyword));


		}

		/// <summary>
		/// Mirrors a property into the base store under its spaced display name. Non-null values
		/// become text through Convert.ToString in the current culture, for example true becomes
		/// "True", while null is passed through as null. Because it writes base[key] directly, it
		/// does not re-enter this class's indexer or TrySetValue.
		/// </summary>
		private void SetValue(string key, object value) 
		{
			base[key] = null == value ? null : Convert.ToString(value);
		}
		#endregion Private Functions


		#region TryGetValue

		/// <summary>
		/// Retrieves a value corresponding to the supplied key from this <see cref="System.Data.CData.ApacheHBase.ApacheHBaseConnectionStringBuilder"/>.
		/// </summary>
		/// <param name="key">The key of the item to retrieve.</param>
		/// <param name="value">The value corresponding to <em>keyword</em>.</param>
		/// <returns><strong>true</strong> if <em>keyword</em> was found within the connection string, <strong>false</strong> otherwise.</returns>
		public override bool TryGetValue(String key, out Object value)
		{
            // Deletes all whitespace and lowercases the key, so "Proxy SSL Type", "proxyssltype"
            // and "PROXY SSL TYPE" all become "proxyssltype". This happens before any match, so
            // the comparisons below use space-free lowercase names. A null key makes Regex.Replace
            // throw ArgumentNullException.
            key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();		
			// Starts as null so that a miss returns false with a null value.
			value = null;

			// Documented keywords are matched first, one test each. A hit returns the property's
			// current value boxed as an object, either a string or a bool, which is the default if
			// the keyword was never set.
			if (_comparer.Compare(key, "authscheme") == 0) 
			{
				value = this.AuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0) 
			{
				// Bool keywords come back boxed as bool, not as text, so comparing the result with
				// "True" by Equals gives false; the ConnectionString getter converts them itself.
				value = this.AutoCache;
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0) 
			{
				value = this.CacheConnection;
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0) 
			{
				value = this.CacheLocation;
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0) 
			{
				value = this.CacheMetadata;
				return true;
			}
			if (_comparer.Compare(key, "cacheprovider") == 0) 
			{
				value = this.CacheProvider;
				return true;
			}
			if (_comparer.Compare(key, "cachequeryresult") == 0) 
			{
				value = this.CacheQueryResult;
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0) 
			{
				value = this.FirewallPassword;
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0) 
			{
				value = this.FirewallPort;
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0) 
			{
				value = this.FirewallServer;
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0) 
			{
				value = this.FirewallType;
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0) 
			{
				value = this.FirewallUser;
				return true;
			}
			if (_comparer.Compare(key, "kerberosspn") == 0) 
			{
				value = this.KerberosSPN;
				return true;
			}
			if (_comparer.Compare(key, "location") == 0) 
			{
				value = this.Location;
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0) 
			{
				value = this.Logfile;
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0) 
			{
				value = this.MaxLogFileSize;
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0) 
			{
				value = this.Offline;
				return true;
			}
			if (_comparer.Compare(key, "other") == 0) 
			{
				value = this.Other;
				return true;
			}
			if (_comparer.Compare(key, "pagesize") == 0) 
			{
				value = this.PageSize;
				return true;
			}
			if (_comparer.Compare(key, "password") == 0) 
			{
				value = this.Password;
				return true;
			}
			if (_comparer.Compare(key, "poolidletimeout") == 0) 
			{
				value = this.PoolIdleTimeout;
				return true;
			}
			if (_comparer.Compare(key, "poolmaxsize") == 0) 
			{
				value = this.PoolMaxSize;
				return true;
			}
			if (_comparer.Compare(key, "poolwaittime") == 0) 
			{
				value = this.PoolWaitTime;
				return true;
			}
			if (_comparer.Compare(key, "port") == 0) 
			{
				value = this.Port;
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0) 
			{
				value = this.ProxyAuthScheme;
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0) 
			{
				value = this.ProxyAutoDetect;
				return true;
			}
			if (_comparer.Compare(key, "proxyexceptions") == 0) 
			{
				value = this.ProxyExceptions;
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0) 
			{
				value = this.ProxyPassword;
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0) 
			{
				value = this.ProxyPort;
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0) 
			{
				value = this.ProxyServer;
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0) 
			{
				value = this.ProxySSLType;
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0) 
			{
				value = this.ProxyUser;
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0) 
			{
				value = this.PseudoColumns;
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0) 
			{
				value = this.Readonly;
				return true;
			}
			if (_comparer.Compare(key, "rowscandepth") == 0) 
			{
				value = this.RowScanDepth;
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0) 
			{
				value = this.RTK;
				return true;
			}
			if (_comparer.Compare(key, "server") == 0) 
			{
				value = this.Server;
				return true;
			}
			if (_comparer.Compare(key, "sslservercert") == 0) 
			{
				value = this.SSLServerCert;
				return true;
			}
			if (_comparer.Compare(key, "supportenhancedsql") == 0) 
			{
				value = this.SupportEnhancedSQL;
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0) 
			{
				value = this.Tables;
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0) 
			{
				value = this.Timeout;
				return true;
			}
			if (_comparer.Compare(key, "typedetectionscheme") == 0) 
			{
				value = this.TypeDetectionScheme;
				return true;
			}
			if (_comparer.Compare(key, "useconnectionpooling") == 0) 
			{
				value = this.UseConnectionPooling;
				return true;
			}
			if (_comparer.Compare(key, "user") == 0) 
			{
				value = this.User;
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0) 
			{
				value = this.Verbosity;
				return true;
			}
			if (_comparer.Compare(key, "views") == 0) 
			{
				value = this.Views;
				return true;
			}
		// The key was lower-cased above, so the list's case-sensitive lookup finds a hidden
		// keyword written in any case.
		if (this.ProviderUndocumentedPropertyList.Contains(key)) 
		{
			// A hidden keyword that is known but never set still reports success, with a null
			// value. The ConnectionString getter skips such a keyword because it checks the
			// dictionary, not this result.
			if (this.UndocumentedProperties.ContainsKey(key)) 
				value = this.UndocumentedProperties[key]; 
			else 
				value = null; 
			return true; 
		}
			// Reached only for names that are neither documented nor hidden; the indexer turns
			// this false into an ArgumentException.
			return false;
		}

		/// <summary>
		/// Side store for hidden keywords, created on demand so that a builder which never uses
		/// them holds no dictionary. It uses the default case-sensitive comparer, which is why
		/// every key written to it is lowercased first.
		/// </summary>
		internal Dictionary<string, string> UndocumentedProperties
		{
			get
			{
			
				if (_undocumentedProperties == null) 
					_undocumentedProperties = new Dictionary<string, string>(); 
				return _undocumentedProperties; 
			}
		}

		#endregion

		#region ProviderUndocumentedPropertyList

		/// <summary>
		/// Built on first use from GetDefaultUndocumentedPropertyList and kept for the life of the
		/// builder.
		/// </summary>
		private List<string> ProviderUndocumentedPropertyList
		{
			get
			{
				if (_providerUndocumentedPropertyList == null) 
					_providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList(); 
				return _providerUndocumentedPropertyList;
			}
		}

		/// <summary>
		/// Each entry must be lowercase and contain no spaces, because lookups use List.Contains,
		/// which compares exactly, against a key already stripped and lowercased; an entry such as
		/// "Batch Size" could never match. Each call returns a new list, so one builder's list is
		/// never shared with another.
		/// </summary>
		private static List<string> GetDefaultUndocumentedPropertyList() 
		{ 
			return new List<string>(
				new string[]{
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
					"kerberoskdc",
					"kerberosrealm",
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
					"usecacheinaccesslinkedmode"}); 
		}

		#endregion

		#region TrySetValue
		/// <summary>
		/// Applies a write after the same normalization as TryGetValue. A documented keyword's
		/// value is converted and assigned through the typed property, whose setter updates both
		/// the field and the base store. String keys use Convert.ToString, so null becomes ""
		/// rather than null: this["Server"] = null leaves Server "" with an entry in the base
		/// store.
		/// </summary>
		private bool TrySetValue(String key, Object value)
		{
			// Whitespace is removed anywhere in the key, not only at the ends, so "Po rt" is
			// accepted as "port".
			key = System.Text.RegularExpressions.Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();

			if (_comparer.Compare(key, "authscheme") == 0) 
			{
				this.AuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "autocache") == 0) 
			{
				// Convert.ToBoolean accepts bool values and the strings "true" and "false" in any
				// case; an int 1 becomes true, while text such as "1" or "yes" throws
				// FormatException before the property changes.
				this.AutoCache = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "cacheconnection") == 0) 
			{
				this.CacheConnection = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachelocation") == 0) 
			{
				this.CacheLocation = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachemetadata") == 0) 
			{
				this.CacheMetadata = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "cacheprovider") == 0) 
			{
				this.CacheProvider = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "cachequeryresult") == 0) 
			{
				this.CacheQueryResult = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallpassword") == 0) 
			{
				this.FirewallPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallport") == 0) 
			{
				this.FirewallPort = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewallserver") == 0) 
			{
				this.FirewallServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewalltype") == 0) 
			{
				this.FirewallType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "firewalluser") == 0) 
			{
				this.FirewallUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "kerberosspn") == 0) 
			{
				this.KerberosSPN = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "location") == 0) 
			{
				this.Location = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "logfile") == 0) 
			{
				this.Logfile = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "maxlogfilesize") == 0) 
			{
				this.MaxLogFileSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "offline") == 0) 
			{
				this.Offline = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "other") == 0) 
			{
				this.Other = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "pagesize") == 0) 
			{
				this.PageSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "password") == 0) 
			{
				this.Password = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "poolidletimeout") == 0) 
			{
				this.PoolIdleTimeout = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "poolmaxsize") == 0) 
			{
				this.PoolMaxSize = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "poolwaittime") == 0) 
			{
				this.PoolWaitTime = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "port") == 0) 
			{
				// Numbers are turned into text, so this["Port"] = 443 stores "443".
				this.Port = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyauthscheme") == 0) 
			{
				this.ProxyAuthScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyautodetect") == 0) 
			{
				this.ProxyAutoDetect = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyexceptions") == 0) 
			{
				this.ProxyExceptions = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxypassword") == 0) 
			{
				this.ProxyPassword = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyport") == 0) 
			{
				this.ProxyPort = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyserver") == 0) 
			{
				this.ProxyServer = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyssltype") == 0) 
			{
				this.ProxySSLType = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "proxyuser") == 0) 
			{
				this.ProxyUser = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "pseudocolumns") == 0) 
			{
				this.PseudoColumns = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "readonly") == 0) 
			{
				this.Readonly = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "rowscandepth") == 0) 
			{
				this.RowScanDepth = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "rtk") == 0) 
			{
				this.RTK = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "server") == 0) 
			{
				this.Server = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "sslservercert") == 0) 
			{
				this.SSLServerCert = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "supportenhancedsql") == 0) 
			{
				this.SupportEnhancedSQL = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "tables") == 0) 
			{
				this.Tables = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "timeout") == 0) 
			{
				this.Timeout = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "typedetectionscheme") == 0) 
			{
				this.TypeDetectionScheme = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "useconnectionpooling") == 0) 
			{
				this.UseConnectionPooling = Convert.ToBoolean(value);
				return true;
			}
			if (_comparer.Compare(key, "user") == 0) 
			{
				this.User = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "verbosity") == 0) 
			{
				this.Verbosity = Convert.ToString(value);
				return true;
			}
			if (_comparer.Compare(key, "views") == 0) 
			{
				this.Views = Convert.ToString(value);
				return true;
			}
		// Hidden keywords are stored only in the side dictionary, never in the base store, so they
		// do not appear in the base key set. A repeated write replaces the earlier value.
		if (this.ProviderUndocumentedPropertyList.Contains(key)) 
		{ 
			if (this.UndocumentedProperties.ContainsKey(key)) 
				this.UndocumentedProperties[key] = Convert.ToString(value); 
			else 
				this.UndocumentedProperties.Add(key, Convert.ToString(value)); 
			// Returns true for any listed hidden keyword, whatever the value, including null,
			// which is stored as "".
			return true; 
		}
			// An unknown name changes nothing; the indexer then throws.
			return false;
		}

		#endregion
	}
}
