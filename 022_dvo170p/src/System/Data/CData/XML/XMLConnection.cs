/*
 * Exposes an internal connection object, reached through conn and inherited from Base, as an
 * ADO.NET connection for XML data. Settings are parsed into connString; Open copies each named
 * setting into conn only where conn holds no value yet, then applies the undocumented properties,
 * opens through the base class and raises StateChange when the state moved. The constructors pick
 * a license route: on Mono none is run, a caller-supplied runtime key is checked directly, and
 * otherwise the component LicenseManager is used. CheckLicense runs key validation only while no
 * route has passed. Transaction calls reach conn only when the SupportTransaction option is
 * enabled; otherwise BeginTransaction returns an XMLTransaction that never touched conn, and
 * commit and rollback do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Transactions;
using ProviderCore;
using EvdeFen.Sql;

namespace System.Data.CData.XML {
  /// <summary>
  /// The toolbox item and designer are resolved by assembly-qualified name from a separate designer
  /// assembly, and the LicenseProvider attribute makes LicenseManager.Validate consult
  /// XMLConnectionExtraValues for this type.
  /// </summary>
  [ToolboxItem("System.Data.CData.XML.XMLConnectionToolboxItem, System.Data.CData.XML.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"), Designer("System.Data.CData.XML.XMLConnectionDesigner, System.Data.CData.XML.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf"), LicenseProvider(typeof(XMLConnectionExtraValues))]
  public class XMLConnection : Base, IDbConnection, IDisposable, ICloneable
  {

    #region [Base Extended]
    /// <summary>
    /// The setter discards every value, so the getter always returns the fixed build text; the
    /// Editor attribute opens AboutXMLConnectionTypeEditor when the property is edited in a
    /// designer.
    /// </summary>
    [DefaultValue("CData ADO.NET Provider for XML 2017 - www.provider.example")]
    [Editor(typeof(AboutXMLConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {
        return "CData ADO.NET Provider for XML 2017 [Build 6634]";
      }
      set {
      }
    }

    internal override string GetDataSourceProductName()
    {
      return "CData ADO.NET Provider for XML 2017";
    }

    /// <summary>
    /// ServerVersion returns this same string, so the two always agree.
    /// </summary>
    internal override string GetDataSourceProductVersion()
    {
      return "17.0.6634.0";
    }
    #endregion

    #region [Instantiation]

    /// <summary>
    /// Holds the parsed connection settings; the ConnectionString property reads and writes through
    /// it, and Open reads its typed properties one by one.
    /// </summary>
    internal XMLConnectionStringBuilder connString = new XMLConnectionStringBuilder();

    /// <summary>
    /// Receives the license returned by LicenseManager.Validate when the constructor runs outside
    /// runtime usage mode.
    /// </summary>
    private License lob;
    /// <summary>
    /// Passed to LockContext and UnlockContext; the static constructor assigns it before any
    /// instance exists, so those calls never receive null.
    /// </summary>
    private static readonly object licenseManagerLock;

    static XMLConnection()
    {
      licenseManagerLock = new object();
      CultureTable.SetCheck("en");
    }

    /// Create a new XMLConnection object.
    public XMLConnection()
      : this("")
    {
    }
    /// Destructor for XMLConnection. Ensures that we release unmanaged resources when garbage collected.
    ~XMLConnection()
    {
    }

    /// Create a new XMLConnection object with the given connection settings.
    ///The connection settings
    public XMLConnection(XMLConnectionStringBuilder settings)
      : this(settings.ConnectionString, (string)null)
    {
    }

    /// <summary>
    /// Lets a caller pass a runtime key alongside the builder's connection string; the key takes
    /// the direct validation route in the main constructor.
    /// </summary>
    public XMLConnection(XMLConnectionStringBuilder settings, string rtk)
      : this(settings.ConnectionString, rtk)
    {
    }

    /// Create a new XMLConnection object with the given connection string.
    ///The connection string
    public XMLConnection(string connectionString)
      : this(connectionString, null)
    {
    }

    /// <summary>
    /// Becomes true once any license route has passed; CheckLicense does nothing while it is true.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Stays -1 until a Validate call fills it by reference; CheckLicense reads it to decide
    /// whether to shorten the connection timeout.
    /// </summary>
    int daysLeft = -1;

    public XMLConnection(string connectionString, string rtk)
    {
      // The connection string is stored before any license work, so connString is populated even
      // when the license check below throws.
      this.ConnectionString = connectionString;
      // A Mono runtime is detected by the presence of the Mono.Runtime type, and the license is
      // marked as passed without any validation.
      if (Type.GetType("Mono.Runtime") != null)
      {
        rtk_pass = true;
      }
      else if (rtk != null)
      {
        // Storing the key lets RuntimeLicense and Clone reuse it; rtk_pass is set only after
        // Validate returns, so a throwing Validate propagates out of the constructor and leaves
        // nothing marked as passed.
        this.rtk = rtk;
        LicenseKeys.Validate(13, typeof(XMLConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
      else
      {
        if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
        {
          // Locking on the LicenseManager type serializes the swap of the process-wide
          // CurrentContext, so two constructors cannot interleave their save and restore.
          lock (typeof(LicenseManager))
          {
            // Assign a new context to bypass SetLicense requirement.
            LicenseContext currentContext = LicenseManager.CurrentContext;
            try
            {
              LicenseManager.CurrentContext = new RuntimeLicenseContext();
              // Ensure that licenseManagerLock is not null as Lock will throw an ArgumentNullException.
              LicenseManager.LockContext(licenseManagerLock);
              // Validate asks XMLConnectionExtraValues for a license; any exception is caught,
              // which leaves rtk_pass false so CheckLicense still validates a key later.
              LicenseManager.Validate(typeof(XMLConnection), this);
            }
            catch (Exception ex) { }
            finally
            {
              // Unlocking must come before restoring, because LicenseManager refuses to change
              // CurrentContext while the context is locked; the finally block restores the
              // caller's context on both success and failure.
              LicenseManager.UnlockContext(licenseManagerLock);
              LicenseManager.CurrentContext = currentContext;
            }
          }
        }
        else
        {
          // At design time the license from XMLConnectionExtraValues is validated directly, and no
          // exception is caught here.
          lob = LicenseManager.Validate(typeof(XMLConnection), this);
        }
      }
    }
    #endregion

    #region [Specific]
    /// <summary>
    /// Adding a handler registers this connection as conn's log target; removing one clears that
    /// target with OnLog(null) before the handler leaves log.
    /// </summary>
    public event Base.Log Log
    {
      add
      {
        this.log += value;
        this.conn.OnLog(this);
      }
      remove
      {
        this.conn.OnLog(null);
        this.log -= value;
      }
    }

    /// <summary>
    /// Filled by the constructor, the RuntimeLicense setter, the getter's lookup, or by
    /// CheckLicense from the connection string's RTK value.
    /// </summary>
    private string rtk;
    /// Runtime license key (derived automatically from the development license).
    [Category("XML"), DefaultValue(""), Description("Runtime license key (derived automatically from the development license)."), Browsable(false),
	DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
	]
    public string RuntimeLicense
    {
      // Returns the stored key when it is non-empty; otherwise looks one up, caches it in rtk and
      // returns an empty string instead of null, including when the lookup throws.
      get
      {
        if (rtk != null && rtk.Length > 0)
        {
          return rtk;
        }
        else
        {
          try
          {
            // This local shadows the daysLeft field, so a lookup from the getter never changes the
            // value CheckLicense examines.
            int daysLeft = 0;
            rtk = LicenseKeys.GetKey(13, typeof(XMLConnection), ref daysLeft);
          }
          catch (Exception ex)
          {
          }
          return rtk == null ? "" : rtk;
        }
      }
      // Null or empty values leave the current key unchanged; "-" is first stored and then cleared
      // to null, so the next get performs a fresh lookup.
      set
      {
        if (value != null && value.Length > 0)
        {
          rtk = value;
        }
        if (value == "-")
        {
          rtk = null;
        }
      }
    }
    #endregion

    #region [DbConnection overrides]
    public override string ConnectionString
    {
      get
      {
        return this.connString.ConnectionString;
      }
      set
      {
        CheckConnectionOpen();
        // Assigning reparses the whole string into connString; conn picks these values up only on
        // the next Open, and only for properties it does not already hold.
        connString.ConnectionString = value;
      }
    }

    public override int ConnectionTimeout
    {
      get
      {
        // Reads the timeout held by conn, which CheckLicense can set to 50.
        return this.conn.ConnectionTimeout;
      }
    }

    public override string Database
    {
      get
      {
        // Always empty, and ChangeDatabase below ignores its argument, so the database cannot be
        // switched.
        return "";
      }
    }

    public override string DataSource
    {
      get
      {
        return "CData ADO.NET Provider for XML 2017";
      }
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get
      {
        // Returns the shared XMLProviderFactory.Instance, never a per-connection factory.
        return ProviderFactory;
      }
    }
    public XMLProviderFactory ProviderFactory
    {
      get { return XMLProviderFactory.Instance; }
    }

    public override string ServerVersion
    {
      get
      {
        return this.GetDataSourceProductVersion();
      }
    }

    public override ConnectionState State
    {
      get
      {
        // Only Open or Closed is ever reported, derived from conn.IsConnected on each read.
        return this.conn.IsConnected() ? ConnectionState.Open : ConnectionState.Closed;
      }
    }
    /// <summary>
    /// Routes the DbConnection transaction entry point to the typed BeginTransaction so both paths
    /// follow the same option check.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return (DbTransaction)BeginTransaction(isolationLevel);
    }


    /// <summary>
    /// Static, so registering a custom function needs no connection instance.
    /// </summary>
    public static void RegisterFunction(IFunction function)
    {
      CustomExtension.RegisterFunction(function);
    }

    /// <summary>
    /// With the option enabled, a closed connection is opened implicitly, the isolation level goes
    /// to conn as its enum's integer value (ReadCommitted becomes 4096), and any failure, including
    /// one from Open, is wrapped by ErrorFactory.
    /// </summary>
    public XMLTransaction BeginTransaction(IsolationLevel isolationLevel)
    {
      if (DefaultConnection.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
      {
        try
        {
          if (State != ConnectionState.Open)
          {
            Open();
          }
          this.conn.BeginTransaction((int)isolationLevel);
          this.conn.LogTransaction();
        }
        catch (Exception ex)
        {
          throw ErrorFactory.Wrap(ex);
        }

        return new XMLTransaction(this, isolationLevel);
      }
      else
      {
        // With the option disabled, conn is neither opened nor told about a transaction, and the
        // isolation level is not passed on.
        return new XMLTransaction(this);
      }
    }

    /// <summary>
    /// Ambient System.Transactions transactions are ignored; this body is empty.
    /// </summary>
    public override void EnlistTransaction(Transaction transaction)
    {
    }
    public override void ChangeDatabase(string databaseName)
    {
    }
    public override void Close()
    {
      try
      {
        // The state is captured before closing so StateChange fires only when it really changes;
        // closing an already-closed connection raises nothing.
        ConnectionState previousState = this.State;
        base.Close();
        if (previousState != this.State)
        {
          OnStateChange(new StateChangeEventArgs(previousState, this.State));
        }
      }
      catch (Exception ex)
      {
        throw ErrorFactory.Wrap(ex);
      }
    }

    protected override DbCommand CreateDbCommand()
    {
      // Both command factories return a command with empty text that is bound to this connection.
      return new XMLCommand("", this);
    }
    public XMLCommand CreateCommand()
    {
      return new XMLCommand("", this);
    }

    /// Open a connection to the XML API.
    /// All connection properties must be set before open is called.
    /// if the connection is already open
    public override void Open()
    {
      // Opening a connection that is already open throws ErrorFactory error 200 before any setting
      // is copied.
      if (this.conn.IsConnected())
      {
        throw ErrorFactory.Create(200);
      }
      try
      {
        // Each setting follows the same rule: conn keeps any value it already holds, and
        // connString fills only the gaps, converted to text with ToString.
        if (this.conn.GetConnectionProperty("AuthScheme") == null)
        {
          this.conn.SetConnectionProperty("AuthScheme", connString.AuthScheme.ToString());
        }
        if (this.conn.GetConnectionProperty("AutoCache") == null)
        {
          this.conn.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
        }
        if (this.conn.GetConnectionProperty("CacheConnection") == null)
        {
          this.conn.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
        }
        if (this.conn.GetConnectionProperty("CacheLocation") == null)
        {
          this.conn.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
        }
        if (this.conn.GetConnectionProperty("CacheMetadata") == null)
        {
          this.conn.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
        }
        if (this.conn.GetConnectionProperty("CacheProvider") == null)
        {
          this.conn.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
        }
        if (this.conn.GetConnectionProperty("CacheQueryResult") == null)
        {
          this.conn.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
        }
        if (this.conn.GetConnectionProperty("CallbackURL") == null)
        {
          this.conn.SetConnectionProperty("CallbackURL", connString.CallbackURL.ToString());
        }
        if (this.conn.GetConnectionProperty("CustomHeaders") == null)
        {
          this.conn.SetConnectionProperty("CustomHeaders", connString.CustomHeaders.ToString());
        }
        if (this.conn.GetConnectionProperty("CustomUrlParams") == null)
        {
          this.conn.SetConnectionProperty("CustomUrlParams", connString.CustomUrlParams.ToString());
        }
        if (this.conn.GetConnectionProperty("FirewallPassword") == null)
        {
          this.conn.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
        }
        if (this.conn.GetConnectionProperty("FirewallPort") == null)
        {
          this.conn.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
        }
        if (this.conn.GetConnectionProperty("FirewallServer") == null)
        {
          this.conn.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
        }
        if (this.conn.GetConnectionProperty("FirewallType") == null)
        {
          this.conn.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
        }
        if (this.conn.GetConnectionProperty("FirewallUser") == null)
        {
          this.conn.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
        }
        if (this.conn.GetConnectionProperty("GenerateSchemaFiles") == null)
        {
          this.conn.SetConnectionProperty("GenerateSchemaFiles", connString.GenerateSchemaFiles.ToString());
        }
        if (this.conn.GetConnectionProperty("InitiateOAuth") == null)
        {
          this.conn.SetConnectionProperty("InitiateOAuth", connString.InitiateOAuth.ToString());
        }
        if (this.conn.GetConnectionProperty("Location") == null)
        {
          this.conn.SetConnectionProperty("Location", connString.Location.ToString());
        }
        if (this.conn.GetConnectionProperty("Logfile") == null)
        {
          this.conn.SetConnectionProperty("Logfile", connString.Logfile.ToString());
        }
        if (this.conn.GetConnectionProperty("MaxLogFileSize") == null)
        {
          this.conn.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthAccessToken") == null)
        {
          this.conn.SetConnectionProperty("OAuthAccessToken", connString.OAuthAccessToken.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthAccessTokenSecret") == null)
        {
          this.conn.SetConnectionProperty("OAuthAccessTokenSecret", connString.OAuthAccessTokenSecret.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthAccessTokenURL") == null)
        {
          this.conn.SetConnectionProperty("OAuthAccessTokenURL", connString.OAuthAccessTokenURL.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthAuthorizationURL") == null)
        {
          this.conn.SetConnectionProperty("OAuthAuthorizationURL", connString.OAuthAuthorizationURL.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthClientId") == null)
        {
          this.conn.SetConnectionProperty("OAuthClientId", connString.OAuthClientId.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthClientSecret") == null)
        {
          this.conn.SetConnectionProperty("OAuthClientSecret", connString.OAuthClientSecret.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthGrantType") == null)
        {
          this.conn.SetConnectionProperty("OAuthGrantType", connString.OAuthGrantType.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthParams") == null)
        {
          this.conn.SetConnectionProperty("OAuthParams", connString.OAuthParams.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthRefreshToken") == null)
        {
          this.conn.SetConnectionProperty("OAuthRefreshToken", connString.OAuthRefreshToken.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthRefreshTokenURL") == null)
        {
          this.conn.SetConnectionProperty("OAuthRefreshTokenURL", connString.OAuthRefreshTokenURL.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthRequestTokenURL") == null)
        {
          this.conn.SetConnectionProperty("OAuthRequestTokenURL", connString.OAuthRequestTokenURL.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthSettingsLocation") == null)
        {
          this.conn.SetConnectionProperty("OAuthSettingsLocation", connString.OAuthSettingsLocation.ToString());
        }
        if (this.conn.GetConnectionProperty("OAuthVersion") == null)
        {
          this.conn.SetConnectionProperty("OAuthVersion", connString.OAuthVersion.ToString());
        }
        if (this.conn.GetConnectionProperty("Offline") == null)
        {
          this.conn.SetConnectionProperty("Offline", connString.Offline.ToString());
        }
        if (this.conn.GetConnectionProperty("Other") == null)
        {
          this.conn.SetConnectionProperty("Other", connString.Other.ToString());
        }
        if (this.conn.GetConnectionProperty("Password") == null)
        {
          this.conn.SetConnectionProperty("Password", connString.Password.ToString());
        }
        if (this.conn.GetConnectionProperty("PoolIdleTimeout") == null)
        {
          this.conn.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
        }
        if (this.conn.GetConnectionProperty("PoolMaxSize") == null)
        {
          this.conn.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
        }
        if (this.conn.GetConnectionProperty("PoolWaitTime") == null)
        {
          this.conn.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyAuthScheme") == null)
        {
          this.conn.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyAutoDetect") == null)
        {
          this.conn.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyExceptions") == null)
        {
          this.conn.SetConnectionProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyPassword") == null)
        {
          this.conn.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyPort") == null)
        {
          this.conn.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyServer") == null)
        {
          this.conn.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxySSLType") == null)
        {
          this.conn.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
        }
        if (this.conn.GetConnectionProperty("ProxyUser") == null)
        {
          this.conn.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
        }
        if (this.conn.GetConnectionProperty("PseudoColumns") == null)
        {
          this.conn.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
        }
        if (this.conn.GetConnectionProperty("Readonly") == null)
        {
          this.conn.SetConnectionProperty("Readonly", connString.Readonly.ToString());
        }
        if (this.conn.GetConnectionProperty("RTK") == null)
        {
          this.conn.SetConnectionProperty("RTK", connString.RTK.ToString());
        }
        if (this.conn.GetConnectionProperty("SSLServerCert") == null)
        {
          this.conn.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
        }
        if (this.conn.GetConnectionProperty("SupportEnhancedSQL") == null)
        {
          this.conn.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
        }
        if (this.conn.GetConnectionProperty("Tables") == null)
        {
          this.conn.SetConnectionProperty("Tables", connString.Tables.ToString());
        }
        if (this.conn.GetConnectionProperty("Timeout") == null)
        {
          this.conn.SetConnectionProperty("Timeout", connString.Timeout.ToString());
        }
        if (this.conn.GetConnectionProperty("URI") == null)
        {
          this.conn.SetConnectionProperty("URI", connString.URI.ToString());
        }
        if (this.conn.GetConnectionProperty("UseConnectionPooling") == null)
        {
          this.conn.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
        }
        if (this.conn.GetConnectionProperty("User") == null)
        {
          this.conn.SetConnectionProperty("User", connString.User.ToString());
        }
        if (this.conn.GetConnectionProperty("Verbosity") == null)
        {
          this.conn.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
        }
        if (this.conn.GetConnectionProperty("Views") == null)
        {
          this.conn.SetConnectionProperty("Views", connString.Views.ToString());
        }
        if (this.conn.GetConnectionProperty("XPath") == null)
        {
          this.conn.SetConnectionProperty("XPath", connString.XPath.ToString());
        }

        // Undocumented properties are applied after the named ones and without the null check, so
        // they overwrite any named property with the same key.
        foreach (KeyValuePair<string, string> kvp in connString.UndocumentedProperties)
        {
          this.conn.SetConnectionProperty(kvp.Key, kvp.Value);
        }

        // As in Close, StateChange fires only when base.Open actually changed the state.
        var previousState = this.State;
        base.Open();
        if (previousState != this.State)
        {
          OnStateChange(new StateChangeEventArgs(previousState, this.State));
        }
      }
      catch (ArgumentException ex)
      {
        throw;
      }
      catch (System.Data.Common.DbException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw ErrorFactory.Wrap(ex);
      }
    }

    /// <summary>
    /// Runs the key check at most until it succeeds once. Without a stored key, the connection
    /// string's RTK value is adopted first. Through the license client, a result of 1 to 30 days
    /// left sets conn's timeout to 50, so 30 days gives 50 while 0 or 31 leaves it unchanged. If
    /// Validate throws, rtk_pass stays false and the next call repeats the check.
    /// </summary>
    internal void CheckLicense()
    {
      if (!rtk_pass)
      {
        if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk))
        {
          rtk = connString.RTK;
        }
        if (LicenseClient.IsClient())
        {
          LicenseClient.Validate(13, typeof(XMLConnection), rtk, ref daysLeft);
          if (daysLeft > 0 && daysLeft <= 30)
          {
            this.conn.connectionTimeout = 50;
          }
        }
        else
        {
          LicenseKeys.Validate(13, typeof(XMLConnection), rtk, ref daysLeft);
        }
        rtk_pass = true;
      }
    }

    #endregion

    #region [Additional Methods]
    public Hashtable GetLastResult()
    {
      // Returns the property table that the base class kept from the last operation.
      return this.GetLastProperties();
    }
    public void TestConnection()
    {
      this.RunConnectionTest();
    }
    public void SetConnectionProperty(string name, object value)
    {
      // Goes to conn.SetProperty, a different method from the SetConnectionProperty calls that
      // Open makes on conn.
      this.conn.SetProperty(name, value);
    }

    public override DataTable GetSchema()
    {
      // With no argument the MetaData collection is returned, and no restrictions are applied.
      return GetSchema(SchemaCollections.MetaData);
    }

    public override DataTable GetSchema(string collection)
    {
      return GetSchema(collection, null);
    }

    public override DataTable GetSchema(string collection, string[] restrictions)
    {
      try
      {
        // DbException passes through unchanged, and any other exception is wrapped by
        // ErrorFactory.
        return this.GetDataTableBySchema(collection, restrictions);
      }
      catch (System.Data.Common.DbException ex)
      {
        throw;
      }
      catch (Exception ex)
      {
        throw ErrorFactory.Wrap(ex);
      }
    }

    public virtual void CommitTransaction()
    {
      // With the option disabled this returns silently. Error 201 for a connection that is not
      // open is thrown inside the try, so it also goes through ErrorFactory.Wrap.
      if (DefaultConnection.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
      {
        try
        {
          if (State != ConnectionState.Open)
          {
            throw ErrorFactory.Create(201);
          }
          this.conn.CommitTransaction();
        }
        catch (Exception ex)
        {
          throw ErrorFactory.Wrap(ex);
        }
      }

    }

    public virtual void RollbackTransaction()
    {
      // Follows the same rules as CommitTransaction: silent when the option is off, error 201 when
      // not open, and every failure wrapped.
      if (DefaultConnection.Config.GetConfigAsBoolean(DbOptions.SupportTransaction, false))
      {
        try
        {
          if (State != ConnectionState.Open)
          {
            throw ErrorFactory.Create(201);
          }

          this.conn.RollbackTransaction();
        }
        catch (Exception ex)
        {
          throw ErrorFactory.Wrap(ex);
        }
      }

    }

    public string Config(string config)
    {
      // Wraps the raw text in a CommandExchange and returns the base class's result for it.
      CommandExchange exchange = new CommandExchange(config);
      return this.ExecuteConfig(exchange);
    }


    public static void ClearPool(XMLConnection connection)
    {
      // A null connection is ignored; otherwise only this connection's internal connection is
      // released from the shared Base.pool.
      if (connection != null)
      {
        Base.pool.ReleaseConn(connection.GetInternalConnection());
      }
    }

    public static void ClearAllPools()
    {
      // Static and instance-independent, so it acts on the whole shared Base.pool.
      Base.pool.ClearAll();
    }

    #endregion

    #region [Clonnable Methods]
    public object Clone()
    {
      // Only the connection string and stored key carry over, so the copy starts closed with no
      // log handlers; a null rtk sends it through the LicenseManager route again.
      return new XMLConnection(this.ConnectionString, rtk);
    }

    #endregion
  }
}
