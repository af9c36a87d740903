using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Data.CData.Email;
using System.Text.RegularExpressions;
namespace System.Data.CData.Email
{
	/// <summary>
	/// A strongly typed connection string builder for the Email ADO.NET Provider.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderPropertySorter))]
	[System.ComponentModel.DefaultProperty("Protocol")]
	public partial class EmailConnectionStringBuilder : DbConnectionStringBuilder
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="EmailConnectionStringBuilder"/> class.
		/// </summary>
		public EmailConnectionStringBuilder()
			: this("")
		{
		}

		/// <summary>
		/// Built lazily by the Keys getter and reused afterwards. Its order is the order in which
		/// options are written out by ConnectionString.
		/// </summary>
		private ReadOnlyCollection<string> _validKeyWords = null;
		/// <summary>
		/// Ignores case but not whitespace. Callers that accept spaced names strip the whitespace
		/// first.
		/// </summary>
		private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;

		/// <summary>
		/// Initializes a new instance of the <see cref="EmailConnectionStringBuilder"/> class and 
		/// optionally uses the supplied string to set the initial connection string. 
		/// </summary>
		/// <param name="connString">The initial connection string. May be null or empty.</param>
		public EmailConnectionStringBuilder(string connString) 
		{
		    // The fields must hold their defaults before the string is applied. Keys missing from
		    // the string then read back as the defaults listed in Clear.
		    this.Clear();
		    // This uses the new ConnectionString setter declared in the extended part of this
		    // class. A null or empty string leaves every option at its default. Each pair in a
		    // non-empty string goes through this class's indexer, so an unknown keyword throws
		    // ArgumentException from the constructor.
		    ConnectionString = connString;
		}

		/// <summary>
		/// Gets or sets the value associated with the specified key.
		/// </summary>
		/// <param name="key">The key of the item to get or set.</param>
		/// <value>The value of the item corresponding to the key</value>
		/// <exception cref="System.ArgumentNullException">key is null.</exception>
		/// <exception cref="System.ArgumentException">key does not exist.</exception>
		public override object this[string key]
		{
		    // Returns a typed value: bool for the boolean options and string for everything else.
		    // Hidden options return null while unset, but they still count as found. A null key
		    // throws from the whitespace strip in TryGetValue.
		    get
		    {
		        object value = null;
                // The lookup ignores case and whitespace, so "Proxy Port", "proxyport" and "PROXY
                // PORT" all match. Any key that is neither a listed option nor a hidden option is
                // treated as unsupported.
                if (TryGetValue(key, out value))
		            return value;
                else
		            throw InvalidKeyword(key);
		    }
		    // Boolean options go through Convert.ToBoolean. "true" and "False" work, and null
		    // becomes false. A string such as "yes" throws FormatException rather than returning
		    // false.
		    set
		    {
		        // TrySetValue returns false only for an unknown key. Conversion errors escape as
		        // exceptions and never reach the InvalidKeyword path.
		        bool success = TrySetValue(key, value);
                if (!success)
                    throw InvalidKeyword(key);
		    }
		}

		/// <summary>
		/// Clears the contents of the builder.
		/// </summary>
		public override void Clear() 
		{
			// Every default below must match the DefaultValue attribute on its property and the
			// reset value in Remove. The grid compares against the attribute, so a mismatch would
			// show a cleared value as changed.
			base.Clear();
			_AutoCache = false;
			_CacheConnection = "";
			_CacheLocation = "";
			_CacheMetadata = false;
			_CacheProvider = "";
			_CacheQueryResult = false;
			// This is one of the few options whose default is not empty. Remove resets it to
			// "Other" as well.
			_EmailService = "Other";
			_FirewallPassword = "";
			_FirewallPort = "";
			_FirewallServer = "";
			_FirewallType = "NONE";
			_FirewallUser = "";
			_IncludeMessage = false;
			_IsHTML = true;
			_KeepAlive = true;
			_ListMailboxes = "All";
			_Location = "";
			_Logfile = "";
			// Numeric options are kept as strings. "100" is stored as text, and no range is
			// checked here.
			_MaxItems = "100";
			_MaxLogFileSize = "";
			_Offline = false;
			_Other = "";
			_Password = "";
			_PoolIdleTimeout = "";
			_PoolMaxSize = "100";
			_PoolWaitTime = "";
			_Port = "";
			_Protocol = "IMAP";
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
			_Server = "";
			_SMTPPort = "25";
			_SMTPServer = "";
			_SSLServerCert = "";
			_SupportEnhancedSQL = true;
			_Tables = "";
			_Timeout = "60";
			_UIDMode = false;
			_UseConnectionPooling = false;
			_User = "";
			_Verbosity = "1";
			_Views = "";
			// Dropping the dictionary discards every hidden option. The UndocumentedProperties
			// getter recreates it empty on next use.
			_undocumentedProperties = null;
		}

		#region Properties

		/// <summary>
		/// Gets an ICollection that contains the keys in the <see cref="EmailConnectionStringBuilder"/>.
		/// </summary>
		/// <value>An ICollection that contains the keys in the <see cref="EmailConnectionStringBuilder"/>.</value> 
		public override System.Collections.ICollection Keys
		{
			// Only the documented options are listed, in their spaced display form. Hidden options
			// never appear here, even after they are set.
			get
			{
		        // The list is built on first use and never rebuilt. A key added to TryGetValue
		        // must also be added here, or ConnectionString will never write it out.
		        if (_validKeyWords == null)
		        {
		            var keys = new List<string>();
                    keys.Add("Auto Cache");
                    keys.Add("Cache Connection");
                    keys.Add("Cache Location");
                    keys.Add("Cache Metadata");
                    keys.Add("Cache Provider");
                    keys.Add("Cache Query Result");
                    keys.Add("Email Service");
                    keys.Add("Firewall Password");
                    keys.Add("Firewall Port");
                    keys.Add("Firewall Server");
                    keys.Add("Firewall Type");
                    keys.Add("Firewall User");
                    keys.Add("Include Message");
                    keys.Add("Is HTML");
                    keys.Add("Keep Alive");
                    keys.Add("List Mailboxes");
                    keys.Add("Location");
                    keys.Add("Logfile");
                    keys.Add("Max Items");
                    keys.Add("Max Log File Size");
                    keys.Add("Offline");
                    keys.Add("Other");
                    keys.Add("Password");
                    keys.Add("Pool Idle Timeout");
                    keys.Add("Pool Max Size");
                    keys.Add("Pool Wait Time");
                    keys.Add("Port");
                    keys.Add("Protocol");
                    keys.Add("Proxy Auth Scheme");
                    keys.Add("Proxy Auto Detect");
                    keys.Add("Proxy Exceptions");
                    keys.Add("Proxy Password");
                    keys.Add("Proxy Port");
                    keys.Add("Proxy Server");
                    keys.Add("Proxy SSL Type");
                    keys.Add("Proxy User");
                    keys.Add("Pseudo Columns");
                    keys.Add("Readonly");
                    keys.Add("RTK");
                    keys.Add("Server");
                    keys.Add("SMTP Port");
                    keys.Add("SMTP Server");
                    keys.Add("SSL Server Cert");
                    keys.Add("Support Enhanced SQL");
                    keys.Add("Tables");
                    keys.Add("Timeout");
                    keys.Add("UID Mode");
                    keys.Add("Use Connection Pooling");
                    keys.Add("User");
                    keys.Add("Verbosity");
                    keys.Add("Views");
		            // This is a read-only wrapper, so callers cannot add keys to the shared list.
		            _validKeyWords = new ReadOnlyCollection<string>(keys.ToArray());
		        }
			    // The same instance is returned on every call. It is not locked, so two threads
			    // reading it for the first time may each build a list.
			    return _validKeyWords;
			}
		}

		/// <summary>
		/// Removes the entry with the specified key from the EmailConnectionStringBuilder instance.
		/// </summary>
		/// <param name="key">The key of the key/value pair to be removed from the connection string in this EmailConnectionStringBuilder.</param>
		/// <returns>true if the key existed within the connection string and was removed; false if the key did not exist.</returns>
		/// <exception cref="System.ArgumentNullException">key is null.</exception>
		public override bool Remove(string key) 
		{
			// Remove matches only the spaced display name, with case ignored. A key like
			// "autocache" matches no branch and returns false. The field is reset only when the
			// base store actually held the key. If the option was never set, the call returns
			// false and the value stays unchanged. This also holds when the field still has its
			// default value.
			if ((_comparer.Compare(key, "Auto Cache") == 0) && (base.Remove(key)))
			{
		        // This reset value must equal the one in Clear and the DefaultValue attribute, so
		        // a removed option reads back as if it had never been set.
		        _AutoCache = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Cache Connection") == 0) && (base.Remove(key)))
			{
		        _CacheConnection = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Cache Location") == 0) && (base.Remove(key)))
			{
		        _CacheLocation = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Cache Metadata") == 0) && (base.Remove(key)))
			{
		        _CacheMetadata = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Cache Provider") == 0) && (base.Remove(key)))
			{
		        _CacheProvider = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Cache Query Result") == 0) && (base.Remove(key)))
			{
		        _CacheQueryResult = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Email Service") == 0) && (base.Remove(key)))
			{
		        // Like the other non-empty defaults, this must stay in step with Clear and the
		        // DefaultValue attribute.
		        _EmailService = "Other";
		        return true;
			}
			else if ((_comparer.Compare(key, "Firewall Password") == 0) && (base.Remove(key)))
			{
		        _FirewallPassword = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Firewall Port") == 0) && (base.Remove(key)))
			{
		        _FirewallPort = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Firewall Server") == 0) && (base.Remove(key)))
			{
		        _FirewallServer = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Firewall Type") == 0) && (base.Remove(key)))
			{
		        _FirewallType = "NONE";
		        return true;
			}
			else if ((_comparer.Compare(key, "Firewall User") == 0) && (base.Remove(key)))
			{
		        _FirewallUser = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Include Message") == 0) && (base.Remove(key)))
			{
		        _IncludeMessage = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Is HTML") == 0) && (base.Remove(key)))
			{
		        _IsHTML = true;
		        return true;
			}
			else if ((_comparer.Compare(key, "Keep Alive") == 0) && (base.Remove(key)))
			{
		        _KeepAlive = true;
		        return true;
			}
			else if ((_comparer.Compare(key, "List Mailboxes") == 0) && (base.Remove(key)))
			{
		        _ListMailboxes = "All";
		        return true;
			}
			else if ((_comparer.Compare(key, "Location") == 0) && (base.Remove(key)))
			{
		        _Location = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Logfile") == 0) && (base.Remove(key)))
			{
		        _Logfile = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Max Items") == 0) && (base.Remove(key)))
			{
		        _MaxItems = "100";
		        return true;
			}
			else if ((_comparer.Compare(key, "Max Log File Size") == 0) && (base.Remove(key)))
			{
		        _MaxLogFileSize = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Offline") == 0) && (base.Remove(key)))
			{
		        _Offline = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Other") == 0) && (base.Remove(key)))
			{
		        _Other = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Password") == 0) && (base.Remove(key)))
			{
		        _Password = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Pool Idle Timeout") == 0) && (base.Remove(key)))
			{
		        _PoolIdleTimeout = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Pool Max Size") == 0) && (base.Remove(key)))
			{
		        _PoolMaxSize = "100";
		        return true;
			}
			else if ((_comparer.Compare(key, "Pool Wait Time") == 0) && (base.Remove(key)))
			{
		        _PoolWaitTime = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Port") == 0) && (base.Remove(key)))
			{
		        _Port = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Protocol") == 0) && (base.Remove(key)))
			{
		        _Protocol = "IMAP";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Auth Scheme") == 0) && (base.Remove(key)))
			{
		        _ProxyAuthScheme = "BASIC";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Auto Detect") == 0) && (base.Remove(key)))
			{
		        _ProxyAutoDetect = true;
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Exceptions") == 0) && (base.Remove(key)))
			{
		        _ProxyExceptions = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Password") == 0) && (base.Remove(key)))
			{
		        _ProxyPassword = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Port") == 0) && (base.Remove(key)))
			{
		        _ProxyPort = "80";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy Server") == 0) && (base.Remove(key)))
			{
		        _ProxyServer = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy SSL Type") == 0) && (base.Remove(key)))
			{
		        _ProxySSLType = "AUTO";
		        return true;
			}
			else if ((_comparer.Compare(key, "Proxy User") == 0) && (base.Remove(key)))
			{
		        _ProxyUser = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Pseudo Columns") == 0) && (base.Remove(key)))
			{
		        _PseudoColumns = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Readonly") == 0) && (base.Remove(key)))
			{
		        _Readonly = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "RTK") == 0) && (base.Remove(key)))
			{
		        _RTK = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Server") == 0) && (base.Remove(key)))
			{
		        _Server = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "SMTP Port") == 0) && (base.Remove(key)))
			{
		        _SMTPPort = "25";
		        return true;
			}
			else if ((_comparer.Compare(key, "SMTP Server") == 0) && (base.Remove(key)))
			{
		        _SMTPServer = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "SSL Server Cert") == 0) && (base.Remove(key)))
			{
		        _SSLServerCert = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Support Enhanced SQL") == 0) && (base.Remove(key)))
			{
		        _SupportEnhancedSQL = true;
		        return true;
			}
			else if ((_comparer.Compare(key, "Tables") == 0) && (base.Remove(key)))
			{
		        _Tables = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Timeout") == 0) && (base.Remove(key)))
			{
		        _Timeout = "60";
		        return true;
			}
			else if ((_comparer.Compare(key, "UID Mode") == 0) && (base.Remove(key)))
			{
		        _UIDMode = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "Use Connection Pooling") == 0) && (base.Remove(key)))
			{
		        _UseConnectionPooling = false;
		        return true;
			}
			else if ((_comparer.Compare(key, "User") == 0) && (base.Remove(key)))
			{
		        _User = "";
		        return true;
			}
			else if ((_comparer.Compare(key, "Verbosity") == 0) && (base.Remove(key)))
			{
		        _Verbosity = "1";
		        return true;
			}
			else if ((_comparer.Compare(key, "Views") == 0) && (base.Remove(key)))
			{
		        _Views = "";
		        return true;
			}
			else
			{
				// Hidden options are stored only in UndocumentedProperties, never in the base
				// store, so they cannot be removed here. Unknown keys also end up here, returning
				// false instead of throwing.
				return false;
			}
		}
		/// <summary>
		/// This builds the exception but does not throw it. Callers throw the returned value, so
		/// the stack trace starts at their throw site.
		/// </summary>
		private Exception InvalidKeyword(string keyword)
		{
		    return new ArgumentException(CData.Email.SR.Format("Keyword not supported: '{0}'", keyword));
		}
		/// <summary>
		/// Mirrors a typed value into the base store as text. Booleans become "True" or "False"
		/// under Convert.ToString. A null value is passed through as null, which the base store
		/// treats as removal of the key.
		/// </summary>
		private void SetValue(string key, object value)
		{
			// The base store is keyed by the spaced display name. That is why Remove and
			// ShouldSerialize find keys under names like "Auto Cache".
			base[key] = (value == null ? null : Convert.ToString(value));
		}

        /// <summary>
        /// Whitespace is stripped before the lookup, so "Max Log File Size" and "maxlogfilesize"
        /// resolve to the same option. A null key throws ArgumentNullException from Regex.Replace.
        /// A key that matches nothing leaves value as null and returns false.
        /// </summary>
        public override bool TryGetValue(string key, out object value)
        {
            // Remove whitespace from the key
            key = Regex.Replace(key, @"\s+", String.Empty).ToLowerInvariant();

		    // Value is set here so every false return leaves the out parameter null.
		    value = null;

       	    if (_comparer.Compare(key, "autocache") == 0)
       	    {
		        value = AutoCache;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cacheconnection") == 0)
       	    {
		        value = CacheConnection;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachelocation") == 0)
       	    {
		        value = CacheLocation;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachemetadata") == 0)
       	    {
		        value = CacheMetadata;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cacheprovider") == 0)
       	    {
		        value = CacheProvider;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachequeryresult") == 0)
       	    {
		        value = CacheQueryResult;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "emailservice") == 0)
       	    {
		        value = EmailService;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallpassword") == 0)
       	    {
		        value = FirewallPassword;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallport") == 0)
       	    {
		        value = FirewallPort;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallserver") == 0)
       	    {
		        value = FirewallServer;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewalltype") == 0)
       	    {
		        value = FirewallType;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewalluser") == 0)
       	    {
		        value = FirewallUser;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "includemessage") == 0)
       	    {
		        value = IncludeMessage;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "ishtml") == 0)
       	    {
		        value = IsHTML;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "keepalive") == 0)
       	    {
		        value = KeepAlive;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "listmailboxes") == 0)
       	    {
		        value = ListMailboxes;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "location") == 0)
       	    {
		        value = Location;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "logfile") == 0)
       	    {
		        value = Logfile;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "maxitems") == 0)
       	    {
		        value = MaxItems;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "maxlogfilesize") == 0)
       	    {
		        value = MaxLogFileSize;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "offline") == 0)
       	    {
		        value = Offline;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "other") == 0)
       	    {
		        value = Other;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "password") == 0)
       	    {
		        value = Password;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolidletimeout") == 0)
       	    {
		        value = PoolIdleTimeout;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolmaxsize") == 0)
       	    {
		        value = PoolMaxSize;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolwaittime") == 0)
       	    {
		        value = PoolWaitTime;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "port") == 0)
       	    {
		        value = Port;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "protocol") == 0)
       	    {
		        value = Protocol;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyauthscheme") == 0)
       	    {
		        value = ProxyAuthScheme;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyautodetect") == 0)
       	    {
		        value = ProxyAutoDetect;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyexceptions") == 0)
       	    {
		        value = ProxyExceptions;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxypassword") == 0)
       	    {
		        value = ProxyPassword;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyport") == 0)
       	    {
		        value = ProxyPort;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyserver") == 0)
       	    {
		        value = ProxyServer;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyssltype") == 0)
       	    {
		        value = ProxySSLType;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyuser") == 0)
       	    {
		        value = ProxyUser;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "pseudocolumns") == 0)
       	    {
		        value = PseudoColumns;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "readonly") == 0)
       	    {
		        value = Readonly;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "rtk") == 0)
       	    {
		        value = RTK;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "server") == 0)
       	    {
		        value = Server;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "smtpport") == 0)
       	    {
		        value = SMTPPort;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "smtpserver") == 0)
       	    {
		        value = SMTPServer;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "sslservercert") == 0)
       	    {
		        value = SSLServerCert;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "supportenhancedsql") == 0)
       	    {
		        value = SupportEnhancedSQL;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "tables") == 0)
       	    {
		        value = Tables;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "timeout") == 0)
       	    {
		        value = Timeout;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "uidmode") == 0)
       	    {
		        value = UIDMode;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "useconnectionpooling") == 0)
       	    {
		        value = UseConnectionPooling;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "user") == 0)
       	    {
		        value = User;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "verbosity") == 0)
       	    {
		        value = Verbosity;
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "views") == 0)
       	    {
		        value = Views;
		        return true;
       	    }
            else if (ProviderUndocumentedPropertyList.Contains(key))
            {
                // A hidden option that was never set still returns true, with a null value.
                // Callers therefore cannot use the return value to tell "unset" apart from
                // "unknown".
                if (UndocumentedProperties.ContainsKey(key))
                    value = UndocumentedProperties[key];
                else
                    value = null;
                return true;
            }
		   else 
               return false;
        }

		/// <summary>
		/// Holds hidden option values keyed by the lower-case, space-free name. The dictionary uses
		/// the default case-sensitive comparer, so keys must be normalised before they reach it.
		/// </summary>
		private Dictionary<string, string> _undocumentedProperties;

		/// <summary>
		/// Created on first use, so that Clear can drop every hidden value just by nulling the
		/// field.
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

        	/// <summary>
        	/// Filled once per instance from GetDefaultUndocumentedPropertyList.
        	/// </summary>
        	private List<string> _providerUndocumentedPropertyList;

        	/// <summary>
        	/// The names are all lower case with no spaces. Lookups against this list compare
        	/// exactly, so callers must pass keys already stripped of whitespace.
        	/// </summary>
        	private List<string> ProviderUndocumentedPropertyList
        	{
            		get
            		{
                		if (_providerUndocumentedPropertyList == null)
                    			_providerUndocumentedPropertyList = EmailConnectionStringBuilder.GetDefaultUndocumentedPropertyList();
                		return _providerUndocumentedPropertyList;
            		}
        	}

        	/// <summary>
        	/// A new list is built on each call, so one instance changing its copy cannot affect
        	/// another.
        	/// </summary>
        	private static List<string> GetDefaultUndocumentedPropertyList()
        	{
			return new List<string>(
                    			new string [] {"allowreadonlycolumnsinupdate", "batchsize", "booleanasbit", "cachecommandtimeout", "cachedriver", "cacheoptions", "cachetransactionsize", "charset", "checkpromptmode", "clientculture", "connectonopen", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "defaultcolumnsize", "enableforeignkeydetection", "enablemultipesyncs", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "ignoretypeerrors", "ignoretypes", "includedualtable", "limitkeysize", "maptoint", "maptolongvarchar", "maptowvarchar", "maximumcolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "minimumdatetime", "oauthtokenleasetime", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "preloaddatalocation", "querycache", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "schemacacheduration", "setbigstringtryclob", "sslcert", "supportaccesslinkedmode", "uppercaseidentifiers", "url", "usecacheinaccesslinkedmode"});
		}

		/// <summary>
		/// The rules here mirror TryGetValue: whitespace is stripped, case is ignored, and hidden
		/// options are matched last with an exact lower-case comparison. Each documented branch
		/// goes through the public property, so both the field and the base store are updated.
		/// </summary>
		private bool TrySetValue(string key, object value) 
		{
		    // Remove whitespace from the key
		    key = Regex.Replace(key, @"\s+", String.Empty);

       	    if (_comparer.Compare(key, "autocache") == 0)
       	    {
		        // Convert.ToBoolean accepts a bool, a number (non-zero is true) or a
		        // "true"/"false" string. Any other string throws FormatException.
		        AutoCache = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cacheconnection") == 0)
       	    {
		        // Convert.ToString turns a null object into an empty string. A null set through
		        // the indexer is therefore stored as "", and the key stays in the base store.
		        CacheConnection = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachelocation") == 0)
       	    {
		        CacheLocation = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachemetadata") == 0)
       	    {
		        CacheMetadata = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cacheprovider") == 0)
       	    {
		        CacheProvider = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "cachequeryresult") == 0)
       	    {
		        CacheQueryResult = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "emailservice") == 0)
       	    {
		        EmailService = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallpassword") == 0)
       	    {
		        FirewallPassword = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallport") == 0)
       	    {
		        FirewallPort = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewallserver") == 0)
       	    {
		        FirewallServer = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewalltype") == 0)
       	    {
		        FirewallType = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "firewalluser") == 0)
       	    {
		        FirewallUser = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "includemessage") == 0)
       	    {
		        IncludeMessage = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "ishtml") == 0)
       	    {
		        IsHTML = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "keepalive") == 0)
       	    {
		        KeepAlive = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "listmailboxes") == 0)
       	    {
		        ListMailboxes = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "location") == 0)
       	    {
		        Location = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "logfile") == 0)
       	    {
		        Logfile = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "maxitems") == 0)
       	    {
		        MaxItems = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "maxlogfilesize") == 0)
       	    {
		        MaxLogFileSize = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "offline") == 0)
       	    {
		        Offline = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "other") == 0)
       	    {
		        Other = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "password") == 0)
       	    {
		        Password = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolidletimeout") == 0)
       	    {
		        PoolIdleTimeout = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolmaxsize") == 0)
       	    {
		        PoolMaxSize = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "poolwaittime") == 0)
       	    {
		        PoolWaitTime = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "port") == 0)
       	    {
		        Port = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "protocol") == 0)
       	    {
		        Protocol = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyauthscheme") == 0)
       	    {
		        ProxyAuthScheme = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyautodetect") == 0)
       	    {
		        ProxyAutoDetect = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyexceptions") == 0)
       	    {
		        ProxyExceptions = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxypassword") == 0)
       	    {
		        ProxyPassword = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyport") == 0)
       	    {
		        ProxyPort = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyserver") == 0)
       	    {
		        ProxyServer = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyssltype") == 0)
       	    {
		        ProxySSLType = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "proxyuser") == 0)
       	    {
		        ProxyUser = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "pseudocolumns") == 0)
       	    {
		        PseudoColumns = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "readonly") == 0)
       	    {
		        Readonly = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "rtk") == 0)
       	    {
		        RTK = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "server") == 0)
       	    {
		        Server = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "smtpport") == 0)
       	    {
		        SMTPPort = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "smtpserver") == 0)
       	    {
		        SMTPServer = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "sslservercert") == 0)
       	    {
		        SSLServerCert = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "supportenhancedsql") == 0)
       	    {
		        SupportEnhancedSQL = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "tables") == 0)
       	    {
		        Tables = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "timeout") == 0)
       	    {
		        Timeout = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "uidmode") == 0)
       	    {
		        UIDMode = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "useconnectionpooling") == 0)
       	    {
		        UseConnectionPooling = Convert.ToBoolean(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "user") == 0)
       	    {
		        User = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "verbosity") == 0)
       	    {
		        Verbosity = Convert.ToString(value);
		        return true;
       	    }
       	    else if (_comparer.Compare(key, "views") == 0)
       	    {
		        Views = Convert.ToString(value);
		        return true;
       	    }
            else if (ProviderUndocumentedPropertyList.Contains(key.ToLowerInvariant()))
            {
                key = key.ToLowerInvariant();
                // Setting a hidden option a second time overwrites its earlier value and does not
                // add a duplicate entry.
                if (UndocumentedProperties.ContainsKey(key))
                    UndocumentedProperties[key] = Convert.ToString(value);
                else
                    UndocumentedProperties.Add(key, Convert.ToString(value));
                return true;
            }
		   else 
               return false;
        }
/// <summary>
/// Gets or sets the value for Auto Cache.
/// </summary>
/// <value>The value of Auto Cache, or the default value if Auto Cache was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), Description(@"Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult ."), DisplayName("Auto Cache"), DefaultValue(false)][Category("Caching")]
public bool AutoCache {
	// Returns the field and never reads the base store. The field is the source of truth for
	// reads.
	get {
		return _AutoCache;
	}
	// Both the field and the base store must be written. ShouldSerialize checks the base store, so
	// skipping SetValue would silently drop this option from ConnectionString.
	set {
		_AutoCache = value;
		// The name passed here must match the spaced name used in Remove and in the Keys list, or
		// Remove and serialization will miss this option.
		SetValue("Auto Cache", value);
	}
}
	private bool _AutoCache;

/// <summary>
/// Gets or sets the value for Cache Connection.
/// </summary>
/// <value>The value of Cache Connection, or the default value if Cache Connection was not set.</value>
[Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data."), Category("Caching"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(""), DisplayName("Cache Connection")]
public string CacheConnection {
	get {
		return _CacheConnection;
	}
	set {
		// Assigning null stores null in the field and removes the key from the base store. The
		// getter then returns null rather than "".
		_CacheConnection = value;
		SetValue("Cache Connection", value);
	}
}
	private string _CacheConnection;

/// <summary>
/// Gets or sets the value for Cache Location.
/// </summary>
/// <value>The value of Cache Location, or the default value if Cache Location was not set.</value>
[DisplayName("Cache Location"), DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("Caching"), Description("Specifies the path to the cache when caching to a file.")]
public string CacheLocation {
	get {
		return _CacheLocation;
	}
	set {
		_CacheLocation = value;
		SetValue("Cache Location", value);
	}
}
	private string _CacheLocation;

/// <summary>
/// Gets or sets the value for Cache Metadata.
/// </summary>
/// <value>The value of Cache Metadata, or the default value if Cache Metadata was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(false), Description("Whether or not to cache the table metadata to a file store."), Category("Caching"), DisplayName("Cache Metadata")]
public bool CacheMetadata {
	get {
		return _CacheMetadata;
	}
	set {
		_CacheMetadata = value;
		SetValue("Cache Metadata", value);
	}
}
	private bool _CacheMetadata;

/// <summary>
/// Gets or sets the value for Cache Provider.
/// </summary>
/// <value>The value of Cache Provider, or the default value if Cache Provider was not set.</value>
[DisplayName("Cache Provider"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Caching"), Description("The name of the provider to be used to cache data.")]
public string CacheProvider {
	get {
		return _CacheProvider;
	}
	set {
		_CacheProvider = value;
		SetValue("Cache Provider", value);
	}
}
	private string _CacheProvider;

/// <summary>
/// Gets or sets the value for Cache Query Result.
/// </summary>
/// <value>The value of Cache Query Result, or the default value if Cache Query Result was not set.</value>
[DisplayName("Cache Query Result"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(false), Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database."), Category("Caching")]
public bool CacheQueryResult {
	get {
		return _CacheQueryResult;
	}
	set {
		_CacheQueryResult = value;
		SetValue("Cache Query Result", value);
	}
}
	private bool _CacheQueryResult;

/// <summary>
/// Gets or sets the value for Email Service.
/// </summary>
/// <value>The value of Email Service, or the default value if Email Service was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), Category(""), Description("Optimizes the IMAP connection for the service you are working with."), DisplayName("Email Service"), DefaultValue("Other")]
public string EmailService {
	get {
		return _EmailService;
	}
	set {
		_EmailService = value;
		SetValue("Email Service", value);
	}
}
	private string _EmailService;

/// <summary>
/// Gets or sets the value for Firewall Password.
/// </summary>
/// <value>The value of Firewall Password, or the default value if Firewall Password was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), System.ComponentModel.PasswordPropertyText(true), DefaultValue(""), Category("Firewall"), DisplayName("Firewall Password"), Description("A password used to authenticate to a proxy-based firewall.")]
public string FirewallPassword {
	get {
		return _FirewallPassword;
	}
	set {
		_FirewallPassword = value;
		SetValue("Firewall Password", value);
	}
}
	private string _FirewallPassword;

/// <summary>
/// Gets or sets the value for Firewall Port.
/// </summary>
/// <value>The value of Firewall Port, or the default value if Firewall Port was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(""), Category("Firewall"), Description("The TCP port for a proxy-based firewall."), DisplayName("Firewall Port")]
public string FirewallPort {
	get {
		return _FirewallPort;
	}
	set {
		_FirewallPort = value;
		SetValue("Firewall Port", value);
	}
}
	private string _FirewallPort;

/// <summary>
/// Gets or sets the value for Firewall Server.
/// </summary>
/// <value>The value of Firewall Server, or the default value if Firewall Server was not set.</value>
[Description("The name or IP address of a proxy-based firewall."), Category("Firewall"), DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Firewall Server")]
public string FirewallServer {
	get {
		return _FirewallServer;
	}
	set {
		_FirewallServer = value;
		SetValue("Firewall Server", value);
	}
}
	private string _FirewallServer;

/// <summary>
/// Gets or sets the value for Firewall Type.
/// </summary>
/// <value>The value of Firewall Type, or the default value if Firewall Type was not set.</value>
[System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderConverter)), CandidateValue("NONE,TUNNEL,SOCKS4,SOCKS5"), DisplayName("Firewall Type"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Description("The protocol used by a proxy-based firewall."), DefaultValue("NONE"), Category("Firewall")]
public string FirewallType {
	get {
		return _FirewallType;
	}
	set {
		// CandidateValue only limits the choices offered in the grid. Any string is accepted here
		// without checks.
		_FirewallType = value;
		SetValue("Firewall Type", value);
	}
}
	private string _FirewallType;

/// <summary>
/// Gets or sets the value for Firewall User.
/// </summary>
/// <value>The value of Firewall User, or the default value if Firewall User was not set.</value>
[Category("Firewall"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Description("The user name to use to authenticate with a proxy-based firewall."), DisplayName("Firewall User"), DefaultValue("")]
public string FirewallUser {
	get {
		return _FirewallUser;
	}
	set {
		_FirewallUser = value;
		SetValue("Firewall User", value);
	}
}
	private string _FirewallUser;

/// <summary>
/// Gets or sets the value for Include Message.
/// </summary>
/// <value>The value of Include Message, or the default value if Include Message was not set.</value>
[DisplayName("Include Message"), DefaultValue(false), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category(""), Description("Whether to include message body content and attachment data or not.")]
public bool IncludeMessage {
	get {
		return _IncludeMessage;
	}
	set {
		_IncludeMessage = value;
		SetValue("Include Message", value);
	}
}
	private bool _IncludeMessage;

/// <summary>
/// Gets or sets the value for Is HTML.
/// </summary>
/// <value>The value of Is HTML, or the default value if Is HTML was not set.</value>
[Description("Determines whether to return the MesssageBody as HTML or plain-text."), DisplayName("Is HTML"), DefaultValue(true), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("")]
public bool IsHTML {
	get {
		return _IsHTML;
	}
	set {
		_IsHTML = value;
		SetValue("Is HTML", value);
	}
}
	private bool _IsHTML;

/// <summary>
/// Gets or sets the value for Keep Alive.
/// </summary>
/// <value>The value of Keep Alive, or the default value if Keep Alive was not set.</value>
[Category(""), Description("Determines whether to keep the connection alive across instances."), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Keep Alive"), DefaultValue(true)]
public bool KeepAlive {
	get {
		return _KeepAlive;
	}
	set {
		_KeepAlive = value;
		SetValue("Keep Alive", value);
	}
}
	private bool _KeepAlive;

/// <summary>
/// Gets or sets the value for List Mailboxes.
/// </summary>
/// <value>The value of List Mailboxes, or the default value if List Mailboxes was not set.</value>
[Category(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), CandidateValue("All,Subscribed"), DefaultValue("All"), DisplayName("List Mailboxes"), System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderConverter)), Description("Whether to list all mailboxes or just the subscribed IMAP mailboxes. IMAP Only.")]
public string ListMailboxes {
	get {
		return _ListMailboxes;
	}
	set {
		_ListMailboxes = value;
		SetValue("List Mailboxes", value);
	}
}
	private string _ListMailboxes;

/// <summary>
/// Gets or sets the value for Location.
/// </summary>
/// <value>The value of Location, or the default value if Location was not set.</value>
[DisplayName("Location"), Description("A path to the directory that contains the schema files defining tables, views, and stored procedures."), Category("Schema"), DefaultValue(""), System.ComponentModel.Editor(typeof(FolderSelector), typeof(UITypeEditor)), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string Location {
	get {
		return _Location;
	}
	set {
		_Location = value;
		SetValue("Location", value);
	}
}
	private string _Location;

/// <summary>
/// Gets or sets the value for Logfile.
/// </summary>
/// <value>The value of Logfile, or the default value if Logfile was not set.</value>
[System.ComponentModel.Editor(typeof(FileSelector), typeof(UITypeEditor)), DefaultValue(""), Description("A path to the log file."), Category("Logging"), DisplayName("Logfile"), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string Logfile {
	get {
		return _Logfile;
	}
	set {
		_Logfile = value;
		SetValue("Logfile", value);
	}
}
	private string _Logfile;

/// <summary>
/// Gets or sets the value for Max Items.
/// </summary>
/// <value>The value of Max Items, or the default value if Max Items was not set.</value>
[DefaultValue("100"), Category(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Max Items"), Description("Maximum number of items to return.")]
public string MaxItems {
	get {
		return _MaxItems;
	}
	set {
		_MaxItems = value;
		SetValue("Max Items", value);
	}
}
	private string _MaxItems;

/// <summary>
/// Gets or sets the value for Max Log File Size.
/// </summary>
/// <value>The value of Max Log File Size, or the default value if Max Log File Size was not set.</value>
[DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("Logging"), Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end."), DisplayName("Max Log File Size")]
public string MaxLogFileSize {
	get {
		return _MaxLogFileSize;
	}
	set {
		_MaxLogFileSize = value;
		SetValue("Max Log File Size", value);
	}
}
	private string _MaxLogFileSize;

/// <summary>
/// Gets or sets the value for Offline.
/// </summary>
/// <value>The value of Offline, or the default value if Offline was not set.</value>
[Description("Use offline mode to get the data from the cache instead of the live source."), DefaultValue(false), Category("Caching"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Offline")]
public bool Offline {
	get {
		return _Offline;
	}
	set {
		_Offline = value;
		SetValue("Offline", value);
	}
}
	private bool _Offline;

/// <summary>
/// Gets or sets the value for Other.
/// </summary>
/// <value>The value of Other, or the default value if Other was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(""), DisplayName("Other"), Description("The other parameters necessary to connect to a data source, such as username and password, when applicable."), Category("")]
public string Other {
	get {
		return _Other;
	}
	set {
		_Other = value;
		SetValue("Other", value);
	}
}
	private string _Other;

/// <summary>
/// Gets or sets the value for Password.
/// </summary>
/// <value>The value of Password, or the default value if Password was not set.</value>
[System.ComponentModel.PasswordPropertyText(true), Category("Authentication"), DefaultValue(""), Description("The password of the email account used to authenticate."), MyBrowsable, DisplayName("Password"), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string Password {
	get {
		return _Password;
	}
	set {
		// The password is held as plain text in both the field and the base store.
		// PasswordPropertyText only masks it in the grid, and ConnectionString writes it out as it
		// is.
		_Password = value;
		SetValue("Password", value);
	}
}
	private string _Password;

/// <summary>
/// Gets or sets the value for Pool Idle Timeout.
/// </summary>
/// <value>The value of Pool Idle Timeout, or the default value if Pool Idle Timeout was not set.</value>
[DefaultValue(""), Description("The allowed idle time for a connection."), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category(""), DisplayName("Pool Idle Timeout")]
public string PoolIdleTimeout {
	get {
		return _PoolIdleTimeout;
	}
	set {
		_PoolIdleTimeout = value;
		SetValue("Pool Idle Timeout", value);
	}
}
	private string _PoolIdleTimeout;

/// <summary>
/// Gets or sets the value for Pool Max Size.
/// </summary>
/// <value>The value of Pool Max Size, or the default value if Pool Max Size was not set.</value>
[DisplayName("Pool Max Size"), Category(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue("100"), Description("The maximum connections in the pool.")]
public string PoolMaxSize {
	get {
		return _PoolMaxSize;
	}
	set {
		_PoolMaxSize = value;
		SetValue("Pool Max Size", value);
	}
}
	private string _PoolMaxSize;

/// <summary>
/// Gets or sets the value for Pool Wait Time.
/// </summary>
/// <value>The value of Pool Wait Time, or the default value if Pool Wait Time was not set.</value>
[Description("The max seconds to wait for an available connection."), Category(""), DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Pool Wait Time")]
public string PoolWaitTime {
	get {
		return _PoolWaitTime;
	}
	set {
		_PoolWaitTime = value;
		SetValue("Pool Wait Time", value);
	}
}
	private string _PoolWaitTime;

/// <summary>
/// Gets or sets the value for Port.
/// </summary>
/// <value>The value of Port, or the default value if Port was not set.</value>
[DisplayName("Port"), Description("The port of the mail server. The default value is 143 for IMAP and 110 for POP."), Category("Authentication"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(""), MyBrowsable]
public string Port {
	get {
		return _Port;
	}
	set {
		_Port = value;
		SetValue("Port", value);
	}
}
	private string _Port;

/// <summary>
/// Gets or sets the value for Protocol.
/// </summary>
/// <value>The value of Protocol, or the default value if Protocol was not set.</value>
[CandidateValue("IMAP,POP"), System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderConverter)), DisplayName("Protocol"), DefaultValue("IMAP"), Description("The type of email server to connect to."), Category("Authentication"), MyBrowsable, System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string Protocol {
	get {
		return _Protocol;
	}
	set {
		// The value is not checked against the IMAP and POP candidates, and changing it does not
		// adjust Port. An empty Port is passed on unchanged.
		_Protocol = value;
		SetValue("Protocol", value);
	}
}
	private string _Protocol;

/// <summary>
/// Gets or sets the value for Proxy Auth Scheme.
/// </summary>
/// <value>The value of Proxy Auth Scheme, or the default value if Proxy Auth Scheme was not set.</value>
[CandidateValue("BASIC,DIGEST,NONE,NEGOTIATE,NTLM,PROPRIETARY"), DefaultValue("BASIC"), Category("Proxy"), Description("The authentication type to use to authenticate to the ProxyServer proxy."), System.ComponentModel.RefreshProperties(RefreshProperties.All), System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderConverter)), DisplayName("Proxy Auth Scheme")]
public string ProxyAuthScheme {
	get {
		return _ProxyAuthScheme;
	}
	set {
		_ProxyAuthScheme = value;
		SetValue("Proxy Auth Scheme", value);
	}
}
	private string _ProxyAuthScheme;

/// <summary>
/// Gets or sets the value for Proxy Auto Detect.
/// </summary>
/// <value>The value of Proxy Auto Detect, or the default value if Proxy Auto Detect was not set.</value>
[DefaultValue(true), Description("This indicates whether to use the system proxy settings or not. Set ProxyAutoDetect to FALSE to use custom proxy settings. This  takes precedence over other proxy settings."), Category("Proxy"), DisplayName("Proxy Auto Detect"), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public bool ProxyAutoDetect {
	get {
		return _ProxyAutoDetect;
	}
	set {
		_ProxyAutoDetect = value;
		SetValue("Proxy Auto Detect", value);
	}
}
	private bool _ProxyAutoDetect;

/// <summary>
/// Gets or sets the value for Proxy Exceptions.
/// </summary>
/// <value>The value of Proxy Exceptions, or the default value if Proxy Exceptions was not set.</value>
[Category("Proxy"), DefaultValue(""), DisplayName("Proxy Exceptions"), Description("A semicolon separated list of hosts or IPs that will be exempt from connecting through the ProxyServer ."), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string ProxyExceptions {
	get {
		return _ProxyExceptions;
	}
	set {
		_ProxyExceptions = value;
		SetValue("Proxy Exceptions", value);
	}
}
	private string _ProxyExceptions;

/// <summary>
/// Gets or sets the value for Proxy Password.
/// </summary>
/// <value>The value of Proxy Password, or the default value if Proxy Password was not set.</value>
[Category("Proxy"), DisplayName("Proxy Password"), DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), Description("A password to be used to authenticate to the ProxyServer proxy."), System.ComponentModel.PasswordPropertyText(true)]
public string ProxyPassword {
	get {
		return _ProxyPassword;
	}
	set {
		_ProxyPassword = value;
		SetValue("Proxy Password", value);
	}
}
	private string _ProxyPassword;

/// <summary>
/// Gets or sets the value for Proxy Port.
/// </summary>
/// <value>The value of Proxy Port, or the default value if Proxy Port was not set.</value>
[DisplayName("Proxy Port"), DefaultValue("80"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("Proxy"), Description("The TCP port the ProxyServer proxy is running on.")]
public string ProxyPort {
	get {
		return _ProxyPort;
	}
	set {
		_ProxyPort = value;
		SetValue("Proxy Port", value);
	}
}
	private string _ProxyPort;

/// <summary>
/// Gets or sets the value for Proxy Server.
/// </summary>
/// <value>The value of Proxy Server, or the default value if Proxy Server was not set.</value>
[DefaultValue(""), DisplayName("Proxy Server"), Category("Proxy"), Description("The hostname or IP address of a proxy to route HTTP traffic through."), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string ProxyServer {
	get {
		return _ProxyServer;
	}
	set {
		_ProxyServer = value;
		SetValue("Proxy Server", value);
	}
}
	private string _ProxyServer;

/// <summary>
/// Gets or sets the value for Proxy SSL Type.
/// </summary>
/// <value>The value of Proxy SSL Type, or the default value if Proxy SSL Type was not set.</value>
[System.ComponentModel.TypeConverter(typeof(EmailConnectionStringBuilderConverter)), DisplayName("Proxy SSL Type"), CandidateValue("AUTO,ALWAYS,NEVER,TUNNEL"), Description("The SSL type to use when connecting to the ProxyServer proxy."), Category("Proxy"), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue("AUTO")]
public string ProxySSLType {
	get {
		return _ProxySSLType;
	}
	set {
		_ProxySSLType = value;
		SetValue("Proxy SSL Type", value);
	}
}
	private string _ProxySSLType;

/// <summary>
/// Gets or sets the value for Proxy User.
/// </summary>
/// <value>The value of Proxy User, or the default value if Proxy User was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Proxy User"), Description("A user name to be used to authenticate to the ProxyServer proxy."), Category("Proxy"), DefaultValue("")]
public string ProxyUser {
	get {
		return _ProxyUser;
	}
	set {
		_ProxyUser = value;
		SetValue("Proxy User", value);
	}
}
	private string _ProxyUser;

/// <summary>
/// Gets or sets the value for Pseudo Columns.
/// </summary>
/// <value>The value of Pseudo Columns, or the default value if Pseudo Columns was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Pseudo Columns"), Category(""), DefaultValue(""), Description("Indicates whether or not to include pseudo columns as columns to the table.")]
public string PseudoColumns {
	get {
		return _PseudoColumns;
	}
	set {
		_PseudoColumns = value;
		SetValue("Pseudo Columns", value);
	}
}
	private string _PseudoColumns;

/// <summary>
/// Gets or sets the value for Readonly.
/// </summary>
/// <value>The value of Readonly, or the default value if Readonly was not set.</value>
[DisplayName("Readonly"), Description("You can use this property to enforce read-only access to IMAP from the provider."), DefaultValue(false), Category(""), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public bool Readonly {
	get {
		return _Readonly;
	}
	set {
		_Readonly = value;
		SetValue("Readonly", value);
	}
}
	private bool _Readonly;

/// <summary>
/// Gets or sets the value for RTK.
/// </summary>
/// <value>The value of RTK, or the default value if RTK was not set.</value>
[Description("The runtime key used for licensing."), DefaultValue(""), Category(""), DisplayName("RTK"), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string RTK {
	get {
		return _RTK;
	}
	set {
		_RTK = value;
		SetValue("RTK", value);
	}
}
	private string _RTK;

/// <summary>
/// Gets or sets the value for Server.
/// </summary>
/// <value>The value of Server, or the default value if Server was not set.</value>
[Description("The name or address of the mail server."), Category("Authentication"), DefaultValue(""), MyBrowsable, System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Server")]
public string Server {
	get {
		return _Server;
	}
	set {
		_Server = value;
		SetValue("Server", value);
	}
}
	private string _Server;

/// <summary>
/// Gets or sets the value for SMTP Port.
/// </summary>
/// <value>The value of SMTP Port, or the default value if SMTP Port was not set.</value>
[Category("SMTP Configuration"), DefaultValue("25"), System.ComponentModel.RefreshProperties(RefreshProperties.All), MyBrowsable, DisplayName("SMTP Port"), Description("The server port for SMTP (default 25).")]
public string SMTPPort {
	get {
		return _SMTPPort;
	}
	set {
		_SMTPPort = value;
		SetValue("SMTP Port", value);
	}
}
	private string _SMTPPort;

/// <summary>
/// Gets or sets the value for SMTP Server.
/// </summary>
/// <value>The value of SMTP Server, or the default value if SMTP Server was not set.</value>
[MyBrowsable, DisplayName("SMTP Server"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("SMTP Configuration"), DefaultValue(""), Description("The name or address of the mail server (SMTP server).")]
public string SMTPServer {
	get {
		return _SMTPServer;
	}
	set {
		_SMTPServer = value;
		SetValue("SMTP Server", value);
	}
}
	private string _SMTPServer;

/// <summary>
/// Gets or sets the value for SSL Server Cert.
/// </summary>
/// <value>The value of SSL Server Cert, or the default value if SSL Server Cert was not set.</value>
[DefaultValue(""), Category(""), System.ComponentModel.Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(UITypeEditor)), Description("The certificate to be accepted from the server when connecting using TLS/SSL."), DisplayName("SSL Server Cert"), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string SSLServerCert {
	get {
		return _SSLServerCert;
	}
	set {
		_SSLServerCert = value;
		SetValue("SSL Server Cert", value);
	}
}
	private string _SSLServerCert;

/// <summary>
/// Gets or sets the value for Support Enhanced SQL.
/// </summary>
/// <value>The value of Support Enhanced SQL, or the default value if Support Enhanced SQL was not set.</value>
[DisplayName("Support Enhanced SQL"), Category(""), Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing."), System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(true)]
public bool SupportEnhancedSQL {
	get {
		return _SupportEnhancedSQL;
	}
	set {
		_SupportEnhancedSQL = value;
		SetValue("Support Enhanced SQL", value);
	}
}
	private bool _SupportEnhancedSQL;

/// <summary>
/// Gets or sets the value for Tables.
/// </summary>
/// <value>The value of Tables, or the default value if Tables was not set.</value>
[Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC."), DisplayName("Tables"), Category("Schema"), DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public string Tables {
	get {
		return _Tables;
	}
	set {
		_Tables = value;
		SetValue("Tables", value);
	}
}
	private string _Tables;

/// <summary>
/// Gets or sets the value for Timeout.
/// </summary>
/// <value>The value of Timeout, or the default value if Timeout was not set.</value>
[DefaultValue("60"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Description("The value in seconds until the timeout error is thrown, canceling the operation."), Category(""), DisplayName("Timeout")]
public string Timeout {
	get {
		return _Timeout;
	}
	set {
		_Timeout = value;
		SetValue("Timeout", value);
	}
}
	private string _Timeout;

/// <summary>
/// Gets or sets the value for UID Mode.
/// </summary>
/// <value>The value of UID Mode, or the default value if UID Mode was not set.</value>
[System.ComponentModel.RefreshProperties(RefreshProperties.All), DefaultValue(false), DisplayName("UID Mode"), Description("If true, permanent message Ids are used instead of the default temporary Ids."), Category("")]
public bool UIDMode {
	get {
		return _UIDMode;
	}
	set {
		_UIDMode = value;
		SetValue("UID Mode", value);
	}
}
	private bool _UIDMode;

/// <summary>
/// Gets or sets the value for Use Connection Pooling.
/// </summary>
/// <value>The value of Use Connection Pooling, or the default value if Use Connection Pooling was not set.</value>
[Description("Enables connection pooling."), Category(""), DisplayName("Use Connection Pooling"), DefaultValue(false), System.ComponentModel.RefreshProperties(RefreshProperties.All)]
public bool UseConnectionPooling {
	get {
		return _UseConnectionPooling;
	}
	set {
		_UseConnectionPooling = value;
		SetValue("Use Connection Pooling", value);
	}
}
	private bool _UseConnectionPooling;

/// <summary>
/// Gets or sets the value for User.
/// </summary>
/// <value>The value of User, or the default value if User was not set.</value>
[DisplayName("User"), System.ComponentModel.RefreshProperties(RefreshProperties.All), Description("The user of the Email account used to authenticate."), MyBrowsable, DefaultValue(""), Category("Authentication")]
public string User {
	get {
		return _User;
	}
	set {
		_User = value;
		SetValue("User", value);
	}
}
	private string _User;

/// <summary>
/// Gets or sets the value for Verbosity.
/// </summary>
/// <value>The value of Verbosity, or the default value if Verbosity was not set.</value>
[DisplayName("Verbosity"), DefaultValue("1"), Description("The verbosity level that determines the amount of detail included in the log file."), System.ComponentModel.RefreshProperties(RefreshProperties.All), Category("Logging")]
public string Verbosity {
	get {
		return _Verbosity;
	}
	set {
		_Verbosity = value;
		SetValue("Verbosity", value);
	}
}
	private string _Verbosity;

/// <summary>
/// Gets or sets the value for Views.
/// </summary>
/// <value>The value of Views, or the default value if Views was not set.</value>
[DefaultValue(""), System.ComponentModel.RefreshProperties(RefreshProperties.All), DisplayName("Views"), Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC."), Category("Schema")]
public string Views {
	get {
		return _Views;
	}
	set {
		_Views = value;
		SetValue("Views", value);
	}
}
	private string _Views;

	#endregion
	}
}
