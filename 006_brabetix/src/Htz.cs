/*
 * Answers capability questions for a data provider from three fixed tables held in static members
 * of one class. c and f build their tables on their first call, store them in static fields and
 * reuse them on later calls, so only the first call pays the setup cost. d instead rebuilds a flat
 * list of connection-property descriptions on every call and passes it, as one string array, to
 * the GH constructor. No method needs another to run first, because each cached table is created
 * by the method that reads it.
 */
namespace brabetix {
	using StringList = System.Collections.Generic.List<string>;
	using FeatureTable = System.Collections.Generic.Dictionary<string, bool>;

	using System;
	using System.IO;
    using System.Collections.Generic;
    
	/// <summary>
	/// Static-only holder: no instance state is touched, and the two cached tables live in the
	/// static fields declared below, so they are shared by every caller in the process.
	/// </summary>
	internal sealed class Htz
	{
		/// <summary>
		/// Public, mutable static string with a fixed text value; no method in this class reads it.
		/// </summary>
		public static string K = "ADO.NET Provider .NET 4.0";
		/// <summary>
		/// Public, mutable static flag set to true; no method in this class reads it.
		/// </summary>
		public static bool p = true;
		#pragma warning disable 1591

        /// <summary>
        /// Determines if a feature is supported.
        /// </summary>
        /// <param name="featureName">The name of the feature you are checking support for.</param>
        /// <returns>True if the feature specified is supported by this driver, otherwise False.</returns>
		public static bool c(string featureName)
		{
			// A null table means c has not run yet. After the first run the field stays non-null,
			// so the block below fills it only once per process.
			bool cached = !(Htz.supportedFeatures==null);
			if (!cached)
			{
				// The new dictionary is stored in the field before it is filled, and the Add calls
				// then fill that same instance. Add throws on a duplicate key, so each feature
				// name may appear only once in this list.
				Htz.supportedFeatures = new FeatureTable();
				// Every key is lower-case so that it matches the lowered argument at the lookup. A
				// mixed-case key added here could never be found.
				Htz.supportedFeatures.Add("transactions" ,true);
				Htz.supportedFeatures.Add("assignedid"    , true);
				Htz.supportedFeatures.Add("bulkinsert"       , true);
				Htz.supportedFeatures.Add("bulkupdate"       , true);
				Htz.supportedFeatures.Add("bulkdelete"       , true);
				Htz.supportedFeatures.Add("joins", true);
				Htz.supportedFeatures.Add("innerjoins", true);
				Htz.supportedFeatures.Add("outerjoins", true);
				Htz.supportedFeatures.Add("count", true);
				Htz.supportedFeatures.Add("countdistinct", true);
				Htz.supportedFeatures.Add("sum", true);
				Htz.supportedFeatures.Add("avg", true);
				Htz.supportedFeatures.Add("min", true);
				Htz.supportedFeatures.Add("max", true);
				Htz.supportedFeatures.Add("groupby", true);
				Htz.supportedFeatures.Add("orderby", true);
				Htz.supportedFeatures.Add("limit", true);
				Htz.supportedFeatures.Add("like" ,true);
				Htz.supportedFeatures.Add("select" ,true);
				Htz.supportedFeatures.Add("insert" ,true);
				Htz.supportedFeatures.Add("update" ,true);
				Htz.supportedFeatures.Add("upsert" ,true);
				Htz.supportedFeatures.Add("delete" ,true);
				Htz.supportedFeatures.Add("offset" ,true);
				Htz.supportedFeatures.Add("replicate" ,true);
			}
			// Only the presence of the key is tested; the bool stored with it is never read, so a
			// feature listed with false would still count as supported. Lowering the argument
			// makes the check case-insensitive: "BulkInsert" becomes "bulkinsert" and returns
			// true, while "merge" is absent and returns false. A null featureName throws at
			// ToLower before any lookup.
			bool supported = Htz.supportedFeatures.ContainsKey(featureName.ToLower());
			return supported;
		}
		/// <summary>
		/// Cache for f: null until the first call, then the array of operators that every later
		/// call returns.
		/// </summary>
		static string[] sqlOperators ;
		/// <summary>
		/// Cache for c: null until the first call, then a map whose lower-case keys name the
		/// supported features.
		/// </summary>
		static Dictionary<string, bool> supportedFeatures;
#pragma warning restore
        /// <summary>
        /// Gets the list of SQL operators available in the provider.
        /// </summary>
        /// <returns>A list of SQL operators available in the provider.</returns>
        public static string[] f()
		{
			// Same lazy pattern as c: a null field means the operator list has not been built yet.
			bool cached = !(Htz.sqlOperators==null);
			if (!cached)
			{
				// The operators are collected in a list and copied into an array once, so the
				// cached value is a fixed-size array in the order added here.
				StringList t = new StringList();
				t.Add("=");
				t.Add("!=");
				t.Add("<>");
				t.Add("<");
				t.Add(">");
				t.Add("<=");
				t.Add(">=");
				// Some entries are several words long ("IS NULL", "NOT IN"), so a caller cannot
				// split SQL text on spaces and match single tokens against this list.
				t.Add("IS NULL");
				t.Add("IS NOT NULL");
				t.Add("CONTAINS");
				t.Add("LIKE");
				t.Add("NOT LIKE");
				t.Add("IN");
				t.Add("NOT IN");
				// The logical connectives AND and OR are listed along with the comparison
				// operators, so callers get both kinds from one list.
				t.Add("AND");
				t.Add("OR");
				// The field is assigned only after the list is complete, so another reader of the
				// field sees either null or the full array.
				Htz.sqlOperators = t.ToArray();
			}
			// The cached array itself is returned, not a copy, so every call gets the same
			// instance and a change a caller makes to an element is seen by all later calls.
			string[] operators = Htz.sqlOperators;
			return operators;
		}

#pragma warning restore

        /// <summary>
        /// Returns a list of all the supported connection properties. 
        /// </summary>
        public static GH d()
		{
			// Flat list of connection-property descriptions, ten strings per property in a fixed
			// order: display name, description, value type ("string" or "bool"), comma-separated
			// allowed values or "", default value, category or "", a "true"/"false" flag, an empty
			// string, "false", and the display name with its spaces removed. Nothing here is
			// cached, so each call builds a new list and a new GH.
			StringList randomName = new StringList();
			// Properties follow each other in blocks of ten, so field j of property i sits at
			// index i*10+j in the final array. Auth Scheme fills indexes 0 to 9; Auto Cache starts
			// at 10; Cache Connection starts at 20, and its compact name "CacheConnection" is at
			// 29.
			randomName.Add("Auth Scheme");
			randomName.Add("The authentication scheme used. Accepted entries are NTLM, BASIC, DIGEST, NONE, and KERBEROSDELEGATION.");
			randomName.Add("string");
			// When the allowed-values field is not empty, the default two entries later is one of
			// its comma-separated items: here "NTLM" is in
			// "NTLM,BASIC,DIGEST,NONE,KERBEROSDELEGATION".
			randomName.Add("NTLM,BASIC,DIGEST,NONE,KERBEROSDELEGATION");
			randomName.Add("NTLM");
			randomName.Add("Authentication");
			// The seventh field of each block is "false" here; it is "true" only for CRM Version,
			// Password, Url and User.
			randomName.Add("false");
			// The eighth and ninth fields are "" and "false" in every block, so positions 7 and 8
			// carry the same values for all properties.
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("AuthScheme");
			randomName.Add("Auto Cache");
			randomName.Add("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .");
			// A "bool" type goes with an empty allowed-values field and a default written as text,
			// here "false".
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("AutoCache");
			randomName.Add("Cache Connection");
			randomName.Add("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheConnection");
			randomName.Add("Cache Location");
			randomName.Add("Specifies the path to the cache when caching to a file.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheLocation");
			randomName.Add("Cache Metadata");
			randomName.Add("Whether or not to cache the table metadata to a file store.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheMetadata");
			randomName.Add("Cache Provider");
			randomName.Add("The name of the provider to be used to cache data.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheProvider");
			randomName.Add("Cache Query Result");
			randomName.Add("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheQueryResult");
			randomName.Add("Cache Tolerance");
			randomName.Add("The tolerance for stale data in the cache specified in seconds when using AutoCache .");
			randomName.Add("string");
			randomName.Add("");
			// Numeric settings are typed "string" and keep their defaults as text, such as "600"
			// here, so any reader that needs a number must parse it.
			randomName.Add("600");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CacheTolerance");
			randomName.Add("Caller Id");
			randomName.Add("The Id of a user to impersonate when inserting or updating new records.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			// An empty category field leaves the property in no group; Caller Id and several
			// others below are listed this way.
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CallerId");
			randomName.Add("CRM Version");
			randomName.Add("The type of Dynamics CRM server to which you are connecting. Accepted entries are CRM2011+, CRMOnline.");
			randomName.Add("string");
			// The "+" in "CRM2011+" is part of the allowed value, and the default on the next line
			// repeats the same text exactly.
			randomName.Add("CRM2011+,CRMOnline");
			randomName.Add("CRM2011+");
			randomName.Add("Authentication");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("CRMVersion");
			randomName.Add("Default Precision");
			randomName.Add("The currency precision that is used for pricing throughout the system. Valid values are 0-4 and Auto. If the value is Auto, the default value will be retrieved from the Dynamics CRM server.");
			randomName.Add("string");
			randomName.Add("");
			// The default "2" is a text value of type "string", not a number, although the
			// description also allows the word Auto.
			randomName.Add("2");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("DefaultPrecision");
			randomName.Add("Device Credential Location");
			randomName.Add("The path to a file where device credentials are stored. If the file does not exist or is empty a new set of credentials will be generated and stored in that file.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("DeviceCredentialLocation");
			randomName.Add("Device Credential Password");
			randomName.Add("The password used to encrypt or decrypt the credentials stored in the credentials file.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("DeviceCredentialPassword");
			randomName.Add("Device Name");
			randomName.Add("The device name used to authenticate along with a Windows Live Id.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("DeviceName");
			randomName.Add("Device Password");
			randomName.Add("The device password used to authenticate along with a Windows Live Id.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("DevicePassword");
			randomName.Add("Firewall Password");
			randomName.Add("A password used to authenticate to a proxy-based firewall.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Firewall");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("FirewallPassword");
			randomName.Add("Firewall Port");
			randomName.Add("The TCP port for a proxy-based firewall.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Firewall");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("FirewallPort");
			randomName.Add("Firewall Server");
			randomName.Add("The name or IP address of a proxy-based firewall.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Firewall");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("FirewallServer");
			randomName.Add("Firewall Type");
			randomName.Add("The protocol used by a proxy-based firewall.");
			randomName.Add("string");
			// The four firewall protocols are listed as one comma-separated string, and the
			// default "NONE" below is one of them.
			randomName.Add("NONE,TUNNEL,SOCKS4,SOCKS5");
			randomName.Add("NONE");
			randomName.Add("Firewall");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("FirewallType");
			randomName.Add("Firewall User");
			randomName.Add("The user name to use to authenticate with a proxy-based firewall.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Firewall");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("FirewallUser");
			randomName.Add("Include Calculated Columns");
			randomName.Add("This option controls whether the driver returns the Calculated Columns defined on a table. Only applicable for CRM 2015+.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("IncludeCalculatedColumns");
			randomName.Add("Internet Facing Deployment");
			randomName.Add("Whether you are connecting to an Internet Facing Deployment (IFD) for CRM.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Authentication");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("InternetFacingDeployment");
			randomName.Add("Location");
			randomName.Add("A path to the directory that contains the schema files defining tables, views, and stored procedures.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Schema");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Location");
			randomName.Add("Logfile");
			randomName.Add("A path to the log file.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Logging");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Logfile");
			randomName.Add("Max Log File Size");
			randomName.Add("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Logging");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("MaxLogFileSize");
			randomName.Add("Offline");
			randomName.Add("Use offline mode to get the data from the cache instead of the live source.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Caching");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Offline");
			randomName.Add("Organization Name");
			randomName.Add("The name of the organization. In Dynamics CRM 4.0 without IFD, the organization is specified in the URL; for example, http://website/organizationname. In Dynamics CRM 4.0 with IFD, this property must be set. In other versions of CRM, this property is optional.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Authentication");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("OrganizationName");
			randomName.Add("Other");
			randomName.Add("The other parameters necessary to connect to a data source, such as username and password, when applicable.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Other");
			randomName.Add("Pagesize");
			randomName.Add("The number of rows to return per page from the data source.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("500");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Pagesize");
			randomName.Add("Password");
			randomName.Add("The password used to authenticate to the Dynamics CRM site.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Authentication");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Password");
			randomName.Add("Pool Idle Timeout");
			randomName.Add("The allowed idle time for a connection.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("PoolIdleTimeout");
			randomName.Add("Pool Max Size");
			randomName.Add("The maximum connections in the pool.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("100");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("PoolMaxSize");
			randomName.Add("Pool Wait Time");
			randomName.Add("The max seconds to wait for an available connection.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("PoolWaitTime");
			randomName.Add("Proxy Auth Scheme");
			randomName.Add("The authentication type to use to authenticate to the ProxyServer proxy.");
			randomName.Add("string");
			// The allowed list starts with "BASIC", and the default "BASIC" is taken from it.
			randomName.Add("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY");
			randomName.Add("BASIC");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyAuthScheme");
			randomName.Add("Proxy Auto Detect");
			randomName.Add("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings.");
			randomName.Add("bool");
			randomName.Add("");
			// Boolean defaults are not written in one casing: "True" here and "False" for Query
			// Passthrough and Use Connection Pooling, against "true"/"false" elsewhere, so a
			// reader comparing them case-sensitively would treat these differently.
			randomName.Add("True");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyAutoDetect");
			randomName.Add("Proxy Exceptions");
			randomName.Add("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer .");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyExceptions");
			randomName.Add("Proxy Password");
			randomName.Add("A password to be used to authenticate to the ProxyServer proxy.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyPassword");
			randomName.Add("Proxy Port");
			randomName.Add("The TCP port the ProxyServer proxy is running on.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("80");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyPort");
			randomName.Add("Proxy Server");
			randomName.Add("The hostname or IP address of a proxy to route HTTP traffic through.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyServer");
			randomName.Add("Proxy SSL Type");
			randomName.Add("The SSL type to use when connecting to the ProxyServer proxy.");
			randomName.Add("string");
			randomName.Add("AUTO,ALWAYS,NEVER,TUNNEL");
			randomName.Add("AUTO");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxySSLType");
			randomName.Add("Proxy User");
			randomName.Add("A user name to be used to authenticate to the ProxyServer proxy.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Proxy");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("ProxyUser");
			randomName.Add("Pseudo Columns");
			randomName.Add("Indicates whether or not to include pseudo columns as columns to the table.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("PseudoColumns");
			randomName.Add("Query Method");
			randomName.Add("The method to use when querying data from Dynamics CRM. In most cases FetchXML will work with all tables.");
			randomName.Add("string");
			// Two query methods are allowed, and the default "FetchXML" is the first of them.
			randomName.Add("FetchXML,QueryExpression");
			randomName.Add("FetchXML");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("QueryMethod");
			randomName.Add("Query Passthrough");
			randomName.Add("This option passes the Fetch XML query to Dynamics CRM as-is.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("False");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("QueryPassthrough");
			randomName.Add("Readonly");
			randomName.Add("You can use this property to enforce read-only access to Dynamics CRM from the provider.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Readonly");
			randomName.Add("RTK");
			randomName.Add("The runtime key used for licensing.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("RTK");
			randomName.Add("SSL Cert");
			randomName.Add("The certificate used for client authentication.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("SSLCert");
			randomName.Add("SSL Server Cert");
			randomName.Add("The certificate to be accepted from the server when connecting using TLS/SSL.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("SSLServerCert");
			randomName.Add("STSURL");
			randomName.Add("The URL of the security token service (STS). This value is detected automatically.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Authentication");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("STSURL");
			randomName.Add("Support Enhanced SQL");
			randomName.Add("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			// The last field always equals the display name with its spaces taken out ("Support
			// Enhanced SQL" becomes "SupportEnhancedSQL"). Acronyms in these names keep their
			// case, as in "SSLServerCert" and "STSURL".
			randomName.Add("SupportEnhancedSQL");
			randomName.Add("Tables");
			randomName.Add("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Schema");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Tables");
			randomName.Add("Timeout");
			randomName.Add("The value in seconds until the timeout error is thrown, canceling the operation.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("60");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Timeout");
			randomName.Add("Url");
			randomName.Add("The root URL of the organization. For example, a CRM 4.0 or CRM 2011 URL will resemble http://MySite/MyOrganization. For CRM Online, the URL will resemble https://myOrg.crm.dynamics.com/.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Authentication");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Url");
			randomName.Add("Use Connection Pooling");
			randomName.Add("Enables connection pooling.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("False");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("UseConnectionPooling");
			randomName.Add("Use Display Names");
			randomName.Add("Boolean determining if the display names for the columns should be used instead of the API names.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("UseDisplayNames");
			randomName.Add("Use Name For Picklist Value");
			randomName.Add("Boolean determining if the string value should be used for picklist field values instead of integers.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("UseNameForPicklistValue");
			randomName.Add("User");
			randomName.Add("The user who is authenticating to the Dynamics CRM site.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Authentication");
			randomName.Add("true");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("User");
			randomName.Add("Use Simple Names");
			randomName.Add("Boolean determining if simple names should be used for tables and columns.");
			randomName.Add("bool");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("UseSimpleNames");
			randomName.Add("Verbosity");
			randomName.Add("The verbosity level that determines the amount of detail included in the log file.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("1");
			randomName.Add("Logging");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			// Verbosity defaults to "1", stored as text in a "string"-typed property in the
			// Logging category.
			randomName.Add("Verbosity");
			randomName.Add("Views");
			randomName.Add("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.");
			randomName.Add("string");
			randomName.Add("");
			randomName.Add("");
			randomName.Add("Schema");
			randomName.Add("false");
			randomName.Add("");
			randomName.Add("false");
			randomName.Add("Views");
			// The list holds 60 blocks, so GH receives an array of 600 strings. Adding or removing
			// a property means adding or removing all ten of its strings together; otherwise the
			// i*10+j positions of every later property shift.
			GH result = new GH(randomName.ToArray());
			return result;
		}
	}
}
