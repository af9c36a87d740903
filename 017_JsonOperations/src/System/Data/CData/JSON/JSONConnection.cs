using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Transactions;
namespace System.Data.CData.JSON {
  ///<summary>
  ///The JSONConnection class provides a means of connecting to a JSON data source.
  ///</summary>
  ///<remarks>
  ///<para>
  ///The <see cref="ConnectionString">ConnectionString</see> property of the JSONConnection class is used to configure a connection
  ///when a connection object is instantiated.
  ///</para>
  ///<para>
  ///The following example illustrates the most basic use of the JSONConnection class: create a connection and
  ///open it.
  ///<code>
  ///JSONConnection conn = new JSONConnection();
  ///conn.ConnectionString = "InitiateOAuth=GETANDREFRESH;OAuthClientId='myoauthclientid';OAuthClientSecret='myoauthclientsecret';CallbackURL='http://localhost:33333';AuthScheme='oAuth';";
  ///conn.Open();
  ///</code>
  ///</para>
  ///<para>
  ///<b>Connections</b>
  ///</para>
  ///<para>
  ///Pooled connections can be released with calls to the
  ///<see cref="ClearPool">ClearPool</see> and
  ///<see cref="ClearAllPools">ClearAllPools</see> methods.
  ///</para>
  ///<para>
  ///<b>Transactions</b>
  ///</para>
  ///<para>
  ///The data provider allows you to explicitly manage transactions with the
  ///<see cref="CommitTransaction">CommitTransaction</see> and
  ///<see cref="RollbackTransaction">RollbackTransaction</see> methods.
  ///</para>
  ///</remarks>
  [ToolboxItem("System.Data.CData.JSON.JSONConnectionToolboxItem, System.Data.CData.JSON.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [LicenseProvider(typeof(JSONConnectionExtraValues))]
  [Designer("System.Data.CData.JSON.JSONConnectionDesigner, System.Data.CData.JSON.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class JSONConnection:global::JsonOperations.ProviderBase,IDbConnection,IDisposable,ICloneable {
    /// <summary> About </summary>
    [Description("Information about the component. Click to visit the product web page.")][DefaultValue("CData ADO.NET Provider for JSON 2017 - www.jsonprovider.example")][ParenthesizePropertyName(true)][Editor(typeof(AboutJSONConnectionTypeEditor),typeof(UITypeEditor))]
    public string About {
     get { return "CData ADO.NET Provider for JSON 2017 [Build 6634]"; }
     set {  }
    }

    internal override string GetDataSourceProductName() {
      return "CData ADO.NET Provider for JSON 2017";
    }

    internal override string GetDataSourceProductVersion() {
      return "17.0.6634.0";
    }

  ~JSONConnection() {
  }

  static JSONConnection() {
  global::JsonOperations.Localizer.t("en");
  }

  internal JSONConnectionStringBuilder connString = new JSONConnectionStringBuilder();
  private string rtk;
  private bool rtk_pass = false;
  private int daysLeft = -1;

    private System.ComponentModel.License lob;
    private static readonly object licenseManagerLock = new object();

    ///<summary>
    ///Creates a JSONConnection with default properties.
    ///</summary>
    public JSONConnection() : this("") {
    }

    /// <summary>
    ///Creates a JSONConnection using an instantiated JSONConnectionStringBuilder.
    ///</summary>
    /// <param name="settings">The JSONConnectionStringBuilder used to create the connection.</param>
    public JSONConnection(JSONConnectionStringBuilder settings) : this(settings.ConnectionString) {
    }

    /// <summary>
    ///Creates a JSONConnection using an instantiated JSONConnectionStringBuilder.
    ///</summary>
    /// <param name="settings">The JSONConnectionStringBuilder used to create the connection.</param>
    /// <param name="rtk">The runtime license key to use when creating the connection.</param>
    public JSONConnection(JSONConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
    }

    ///<summary>
    ///Creates a JSONConnection using the specified connection string.
    ///</summary>
    /// <param name="connectionString">The connection string to use.</param>
    ///<example>
    ///<code>
    ///JSONConnection conn = new JSONConnection("InitiateOAuth=GETANDREFRESH;OAuthClientId='myoauthclientid';OAuthClientSecret='myoauthclientsecret';CallbackURL='http://localhost:33333';AuthScheme='oAuth';");
    ///conn.Open();
    ///</code>
    ///</example>
    public JSONConnection(string connectionString) : this(connectionString, null) {
    }

    ///<summary>
    ///Creates a JSONConnection using the specified connection string.
    ///</summary>
    /// <param name="connectionString">The connection string to use.</param>
    /// <param name="rtk">The runtime license key to use when creating the connection.</param>
    ///<example>
    ///<code>
    ///JSONConnection conn = new JSONConnection("InitiateOAuth=GETANDREFRESH;OAuthClientId='myoauthclientid';OAuthClientSecret='myoauthclientsecret';CallbackURL='http://localhost:33333';AuthScheme='oAuth';", "myruntimekey");
    ///conn.Open();
    ///</code>
    ///</example>
    public JSONConnection(string connectionString, string rtk) {
      // The connection string is assigned before any license check, so settings are stored even
      // when a check below throws.
      ConnectionString = connectionString;
      // The Mono.Runtime type exists only under Mono, so the license check is skipped there
      // entirely.
      if (Type.GetType("Mono.Runtime") != null) {
        rtk_pass = true; // skip rtk for mono (no designer)
      }
      else if (rtk != null)
      {
        // An explicit key is kept so Clone and the RuntimeLicense getter can return it without
        // deriving one again.
        this.rtk = rtk;
        // daysLeft is passed by reference and can be updated by the validator; it starts at -1.
        global::JsonOperations.LicenseValidator.S(17, typeof(JSONConnection), rtk, ref daysLeft);
        rtk_pass = true;
      }
      else if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // LicenseManager.CurrentContext is process-wide, so swapping it is serialized on the
        // LicenseManager type to keep concurrent constructors from seeing each other's context.
        lock(typeof(LicenseManager)) {
          // The caller's context is saved here and put back in the finally block, so the swap
          // never leaks out of this constructor.
          var oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new global::JsonOperations.LicenseResolver();
            // LockContext blocks other code from replacing the context while Validate runs;
            // UnlockContext must use the same lock object or it throws.
            LicenseManager.LockContext(licenseManagerLock);
            // Any exception from Validate is discarded by the catch below, so runtime construction
            // continues when validation fails; rtk_pass stays false and CheckLicense runs later.
            LicenseManager.Validate(typeof(JSONConnection), this);
          }
          catch (Exception) {
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // At design time the license object is kept in lob; an exception from Validate here
        // propagates out of the constructor.
        lob = LicenseManager.Validate(typeof(JSONConnection), this);
      }
    }

    ///<summary>
    ///Occurs when the provider writes a log message.
    ///</summary>
    public event global::JsonOperations.ProviderBase.LogEventHandler Log {
      // The base handler field s is updated before ajw is told about this connection, so ajw sees
      // the new handler as soon as it is registered.
      add {
        s += value;
        ajw.Y(this);
      }
      remove {
        // ajw is detached before the handler is removed, even when other handlers remain
        // subscribed.
        ajw.Y(null);
        s -= value;
      }
    }

    ///<summary>
    ///Gets or sets the runtime license key of the JSONConnection.
    ///</summary>
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("JSON")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // A non-empty key already held is returned unchanged; otherwise one is derived and cached in
      // rtk.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        // A failure while deriving the key is discarded, and the getter then returns an empty
        // string rather than null.
        try {
          int tr = 0;
          rtk = global::JsonOperations.LicenseValidator.a(17, typeof(JSONConnection), ref tr);
        }
        catch (Exception ) {
        }
        return rtk != null ? rtk : "";
      }
      set {
        // Null and empty values are ignored, so a key cannot be cleared by assigning an empty
        // string.
        if (value != null && value.Length > 0)
          rtk = value;
        // Only the literal "-" resets the key to null, so the next get derives it again.
        if (value == "-")
          rtk = null; // initialize for code gen
      }
    }

    ///<summary>
    ///The connection string that specifies connection properties.
    ///</summary>
    ///<value>
    ///Type: <subspecies>String</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///JSONConnection conn = new JSONConnection();
    ///conn.ConnectionString = "InitiateOAuth=GETANDREFRESH;OAuthClientId='myoauthclientid';OAuthClientSecret='myoauthclientsecret';CallbackURL='http://localhost:33333';AuthScheme='oAuth';";
    ///conn.Open();
    ///</code>
    ///</example>
    ///<remarks>
    ///<para>
    ///<b>Connection String Format</b>
    ///</para>
    ///<para>
    ///The ConnectionString property is similar to an ODBC connection string, which is a semicolon-separated list of
    ///name-value pairs, using the full name of each connection property. For example:
    ///</para>
    ///<para>
    ///InitiateOAuth=GETANDREFRESH;OAuthClientId='myoauthclientid';OAuthClientSecret='myoauthclientsecret';CallbackURL='http://localhost:33333';AuthScheme='oAuth';
    ///</para>
    ///</remarks>
    public override string ConnectionString {
      get {
        return connString.ConnectionString;
      }
      set {
        // F runs before the new string is stored; the string builder only receives the value
        // afterwards.
        F();
        connString.ConnectionString = value;
      }
    }

    ///<summary>
    ///Gets the time in seconds to wait while trying to establish a connection before terminating the attempt and generating an error.
    ///</summary>
    ///<value>
    ///Type: <subspecies>Int32</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///int timeout = conn.ConnectionTimeout;
    ///</code>
    ///</example>
    public override int ConnectionTimeout {
      // The timeout comes from ajw, not from the connection string builder.
      get { return ajw.gt(); }
    }

    ///<summary>
    ///Gets the current database for a connection. This is always an empty string.
    ///</summary>
    ///<value>
    ///Type: <subspecies>String</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///String database = conn.Database;
    ///</code>
    ///</example>
    public override String Database { get { return ""; } }

    ///<summary>
    ///Gets the name of the data source, which is the product name of the provider.
    ///</summary>
    ///<value>
    ///Type: <subspecies>String</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///String dataSource = conn.DataSource;
    ///</code>
    ///</example>
    public override String DataSource { get { return "CData ADO.NET Provider for JSON 2017"; } }

    /// <summary>
    /// Gets the <see cref="DbProviderFactory"/> for this <see cref="DbConnection"/>.
    /// </summary>
    /// <remarks>
    /// <para>The factory will be an instance of <see cref="JSONProviderFactory"/>.</para>
    /// </remarks>
    protected override DbProviderFactory DbProviderFactory {
      get {
        return ProviderFactory;
      }
    }

    ///<summary>
    ///Gets the provider factory of this connection.
    ///</summary>
    public JSONProviderFactory ProviderFactory {
      get {
        return JSONProviderFactory.Instance;
      }
    }

    ///<summary>
    ///Gets a string that contains the version of the provider.
    ///</summary>
    ///<value>
    ///Type: <subspecies>String</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///String serverVersion = conn.ServerVersion;
    ///</code>
    ///</example>
    public override String ServerVersion {
      get { return "17.0.6634.0"; }
    }

    ///<summary>
    ///Gets a string that describes the state of the connection.
    ///</summary>
    ///<value>
    ///Type: <subspecies>ConnectionState</subspecies>
    ///</value>
    ///<example>
    ///<code>
    ///ConnectionState cs = conn.State;
    ///</code>
    ///</example>
    ///<remarks>
    ///<para>
    ///The State property can be either Open or Closed.
    ///</para>
    ///</remarks>
    public override ConnectionState State {
      // Only Open and Closed are reported; there is no Connecting or Broken state.
      get { return ajw.g() ? ConnectionState.Open : ConnectionState.Closed; }
    }

    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
      return BeginTransaction(isolationLevel);
    }

    ///<summary>
    ///Registers a custom function with the provider.
    ///</summary>
    ///<param name="function">The function used to evaluate calls to it within a query.</param>
    public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
      global::JsonOperations.FunctionRegistry.g(function);
    }

    ///<summary>
    ///Starts a database transaction.
    ///</summary>
    ///<param name="isolationLevel">Specifies the transaction locking behavior for the connection.</param>
    ///<returns>
    ///A JSONTransaction object representing the new transaction.
    ///</returns>
    ///<remarks>
    ///<para>
    /// If transaction support is enabled, the connection is opened if needed and a transaction with the given
    /// isolation level is started. Otherwise, a JSONTransaction object without an isolation level is returned.
    /// <see cref="CommitTransaction">CommitTransaction</see> and
    /// <see cref="RollbackTransaction">RollbackTransaction</see> should be used to commit or roll back a transaction.
    ///</para>
    ///</remarks>
    public JSONTransaction BeginTransaction(IsolationLevel isolationLevel) {
      // With transaction support off, no connection is opened and a transaction object without an
      // isolation level is returned.
      if (global::JsonOperations.ProviderRegistry.DbOptions.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          // Beginning a transaction opens a closed connection implicitly, and the connection is
          // not closed again on failure.
          if (State != ConnectionState.Open) {
            Open();
          }

          // The isolation level is passed to ajw before x starts the transaction.
          ajw.U((int)isolationLevel);
          ajw.x();
        }
        catch (Exception e) {
          // Every failure, including one from Open, is rewrapped by ErrorFactory.c.
          throw global::JsonOperations.ErrorFactory.c(e);
        }
        return new JSONTransaction(this, isolationLevel);
      } else {
        return new JSONTransaction(this);
      }
    }

    ///<summary>
    ///Distributed transactions are not supported; this method has no effect.
    ///</summary>
    ///<param name="transaction">A reference to an existing System.Transactions.Transaction.</param>
    public override void EnlistTransaction(Transaction transaction) {
    }

    ///<summary>
    ///Changing the database is not supported; this method has no effect.
    ///</summary>
    ///<param name="databaseName">The name of the database to use instead of the current database.</param>
    public override void ChangeDatabase(string databaseName) {
    }

    ///<summary>
    ///Closes a JSONConnection object.
    ///</summary>
    ///<remarks>
    ///<para>
    ///Raises the StateChange event if the state of the connection changed.
    ///</para>
    ///</remarks>
    public override void Close() {
      try {
        // State is read before and after the base close so StateChange is raised only on an actual
        // transition, and closing an already closed connection raises nothing.
        ConnectionState previousState = State;
        base.Close();
        if (previousState != State) {
          OnStateChange(new StateChangeEventArgs(previousState, State));
        }
      }
      catch (Exception e) {
        throw global::JsonOperations.ErrorFactory.c(e);
      }
    }

    /// <summary>
    /// Creates and returns a <see cref="DbCommand"/> object associated with the <see cref="DbConnection"/>.
    /// </summary>
    /// <returns>A <see cref="DbCommand"/> object.</returns>
    /// <remarks>
    /// <para>Sets <see cref="DbCommand.Connection"/> to the current connection.</para>
    /// </remarks>
    protected override DbCommand CreateDbCommand() {
      // The command starts with empty text and is bound to this connection.
      return new JSONCommand("", this);
    }

    /// <summary>
    /// Creates and returns a <see cref="JSONCommand"/> object associated with the <see cref="DbConnection"/>.
    /// </summary>
    /// <returns>A <see cref="JSONCommand"/> object.</returns>
    /// <remarks>
    /// <para>Sets <see cref="JSONCommand.Connection"/> to the current connection.</para>
    /// </remarks>
    public JSONCommand CreateCommand() {
      return new JSONCommand("", this);
    }

    /// <summary>
    /// Opens a database connection with the property settings specified by the <see cref="DbConnection.ConnectionString">ConnectionString</see>.
    /// </summary>
    public override void Open() {
      // Opening a connection that is already open is an error, not a no-op.
      if (ajw.g()) {
        throw global::JsonOperations.ErrorFactory.k(200);
      }

      try {
        // Each property is copied from the builder only when ajw has no value for it yet, so
        // values set earlier through SetConnectionProperty win over the connection string.
        if ((ajw.B("AuthScheme")) == null)
        {
          // ToString is called on every builder property, so each must be non-null for Open to
          // succeed.
          ajw.SetConnectionProperty("AuthScheme", this.connString.AuthScheme.ToString());
        }

        if ((ajw.B("AutoCache")) == null)
        {
          ajw.SetConnectionProperty("AutoCache", this.connString.AutoCache.ToString());
        }

        if ((ajw.B("CacheConnection")) == null)
        {
          ajw.SetConnectionProperty("CacheConnection", this.connString.CacheConnection.ToString());
        }

        if ((ajw.B("CacheLocation")) == null)
        {
          ajw.SetConnectionProperty("CacheLocation", this.connString.CacheLocation.ToString());
        }

        if ((ajw.B("CacheMetadata")) == null)
        {
          ajw.SetConnectionProperty("CacheMetadata", this.connString.CacheMetadata.ToString());
        }

        if ((ajw.B("CacheProvider")) == null)
        {
          ajw.SetConnectionProperty("CacheProvider", this.connString.CacheProvider.ToString());
        }

        if ((ajw.B("CacheQueryResult")) == null)
        {
          ajw.SetConnectionProperty("CacheQueryResult", this.connString.CacheQueryResult.ToString());
        }

        if ((ajw.B("CallbackURL")) == null)
        {
          ajw.SetConnectionProperty("CallbackURL", this.connString.CallbackURL.ToString());
        }

        if ((ajw.B("CustomHeaders")) == null)
        {
          ajw.SetConnectionProperty("CustomHeaders", this.connString.CustomHeaders.ToString());
        }

        if ((ajw.B("CustomUrlParams")) == null)
        {
          ajw.SetConnectionProperty("CustomUrlParams", this.connString.CustomUrlParams.ToString());
        }

        if ((ajw.B("FirewallPassword")) == null)
        {
          ajw.SetConnectionProperty("FirewallPassword", this.connString.FirewallPassword.ToString());
        }

        if ((ajw.B("FirewallPort")) == null)
        {
          ajw.SetConnectionProperty("FirewallPort", this.connString.FirewallPort.ToString());
        }

        if ((ajw.B("FirewallServer")) == null)
        {
          ajw.SetConnectionProperty("FirewallServer", this.connString.FirewallServer.ToString());
        }

        if ((ajw.B("FirewallType")) == null)
        {
          ajw.SetConnectionProperty("FirewallType", this.connString.FirewallType.ToString());
        }

        if ((ajw.B("FirewallUser")) == null)
        {
          ajw.SetConnectionProperty("FirewallUser", this.connString.FirewallUser.ToString());
        }

        if ((ajw.B("GenerateSchemaFiles")) == null)
        {
          ajw.SetConnectionProperty("GenerateSchemaFiles", this.connString.GenerateSchemaFiles.ToString());
        }

        if ((ajw.B("InitiateOAuth")) == null)
        {
          ajw.SetConnectionProperty("InitiateOAuth", this.connString.InitiateOAuth.ToString());
        }

        if ((ajw.B("JSONPath")) == null)
        {
          ajw.SetConnectionProperty("JSONPath", this.connString.JSONPath.ToString());
        }

        if ((ajw.B("Location")) == null)
        {
          ajw.SetConnectionProperty("Location", this.connString.Location.ToString());
        }

        if ((ajw.B("Logfile")) == null)
        {
          ajw.SetConnectionProperty("Logfile", this.connString.Logfile.ToString());
        }

        if ((ajw.B("MaxLogFileSize")) == null)
        {
          ajw.SetConnectionProperty("MaxLogFileSize", this.connString.MaxLogFileSize.ToString());
        }

        if ((ajw.B("OAuthAccessToken")) == null)
        {
          ajw.SetConnectionProperty("OAuthAccessToken", this.connString.OAuthAccessToken.ToString());
        }

        if ((ajw.B("OAuthAccessTokenSecret")) == null)
        {
          ajw.SetConnectionProperty("OAuthAccessTokenSecret", this.connString.OAuthAccessTokenSecret.ToString());
        }

        if ((ajw.B("OAuthAccessTokenURL")) == null)
        {
          ajw.SetConnectionProperty("OAuthAccessTokenURL", this.connString.OAuthAccessTokenURL.ToString());
        }

        if ((ajw.B("OAuthAuthorizationURL")) == null)
        {
          ajw.SetConnectionProperty("OAuthAuthorizationURL", this.connString.OAuthAuthorizationURL.ToString());
        }

        if ((ajw.B("OAuthClientId")) == null)
        {
          ajw.SetConnectionProperty("OAuthClientId", this.connString.OAuthClientId.ToString());
        }

        if ((ajw.B("OAuthClientSecret")) == null)
        {
          ajw.SetConnectionProperty("OAuthClientSecret", this.connString.OAuthClientSecret.ToString());
        }

        if ((ajw.B("OAuthGrantType")) == null)
        {
          ajw.SetConnectionProperty("OAuthGrantType", this.connString.OAuthGrantType.ToString());
        }

        if ((ajw.B("OAuthParams")) == null)
        {
          ajw.SetConnectionProperty("OAuthParams", this.connString.OAuthParams.ToString());
        }

        if ((ajw.B("OAuthRefreshToken")) == null)
        {
          ajw.SetConnectionProperty("OAuthRefreshToken", this.connString.OAuthRefreshToken.ToString());
        }

        if ((ajw.B("OAuthRefreshTokenURL")) == null)
        {
          ajw.SetConnectionProperty("OAuthRefreshTokenURL", this.connString.OAuthRefreshTokenURL.ToString());
        }

        if ((ajw.B("OAuthRequestTokenURL")) == null)
        {
          ajw.SetConnectionProperty("OAuthRequestTokenURL", this.connString.OAuthRequestTokenURL.ToString());
        }

        if ((ajw.B("OAuthSettingsLocation")) == null)
        {
          ajw.SetConnectionProperty("OAuthSettingsLocation", this.connString.OAuthSettingsLocation.ToString());
        }

        if ((ajw.B("OAuthVersion")) == null)
        {
          ajw.SetConnectionProperty("OAuthVersion", this.connString.OAuthVersion.ToString());
        }

        if ((ajw.B("Offline")) == null)
        {
          ajw.SetConnectionProperty("Offline", this.connString.Offline.ToString());
        }

        if ((ajw.B("Other")) == null)
        {
          ajw.SetConnectionProperty("Other", this.connString.Other.ToString());
        }

        if ((ajw.B("Password")) == null)
        {
          ajw.SetConnectionProperty("Password", this.connString.Password.ToString());
        }

        if ((ajw.B("PoolIdleTimeout")) == null)
        {
          ajw.SetConnectionProperty("PoolIdleTimeout", this.connString.PoolIdleTimeout.ToString());
        }

        if ((ajw.B("PoolMaxSize")) == null)
        {
          ajw.SetConnectionProperty("PoolMaxSize", this.connString.PoolMaxSize.ToString());
        }

        if ((ajw.B("PoolWaitTime")) == null)
        {
          ajw.SetConnectionProperty("PoolWaitTime", this.connString.PoolWaitTime.ToString());
        }

        if ((ajw.B("ProxyAuthScheme")) == null)
        {
          ajw.SetConnectionProperty("ProxyAuthScheme", this.connString.ProxyAuthScheme.ToString());
        }

        if ((ajw.B("ProxyAutoDetect")) == null)
        {
          ajw.SetConnectionProperty("ProxyAutoDetect", this.connString.ProxyAutoDetect.ToString());
        }

        if ((ajw.B("ProxyExceptions")) == null)
        {
          ajw.SetConnectionProperty("ProxyExceptions", this.connString.ProxyExceptions.ToString());
        }

        if ((ajw.B("ProxyPassword")) == null)
        {
          ajw.SetConnectionProperty("ProxyPassword", this.connString.ProxyPassword.ToString());
        }

        if ((ajw.B("ProxyPort")) == null)
        {
          ajw.SetConnectionProperty("ProxyPort", this.connString.ProxyPort.ToString());
        }

        if ((ajw.B("ProxyServer")) == null)
        {
          ajw.SetConnectionProperty("ProxyServer", this.connString.ProxyServer.ToString());
        }

        if ((ajw.B("ProxySSLType")) == null)
        {
          ajw.SetConnectionProperty("ProxySSLType", this.connString.ProxySSLType.ToString());
        }

        if ((ajw.B("ProxyUser")) == null)
        {
          ajw.SetConnectionProperty("ProxyUser", this.connString.ProxyUser.ToString());
        }

        if ((ajw.B("PseudoColumns")) == null)
        {
          ajw.SetConnectionProperty("PseudoColumns", this.connString.PseudoColumns.ToString());
        }

        if ((ajw.B("Readonly")) == null)
        {
          ajw.SetConnectionProperty("Readonly", this.connString.Readonly.ToString());
        }

        if ((ajw.B("RowScanDepth")) == null)
        {
          ajw.SetConnectionProperty("RowScanDepth", this.connString.RowScanDepth.ToString());
        }

        // RTK is passed along with the other properties; CheckLicense reads it from the builder
        // separately.
        if ((ajw.B("RTK")) == null)
        {
          ajw.SetConnectionProperty("RTK", this.connString.RTK.ToString());
        }

        if ((ajw.B("SSLServerCert")) == null)
        {
          ajw.SetConnectionProperty("SSLServerCert", this.connString.SSLServerCert.ToString());
        }

        if ((ajw.B("SupportEnhancedSQL")) == null)
        {
          ajw.SetConnectionProperty("SupportEnhancedSQL", this.connString.SupportEnhancedSQL.ToString());
        }

        if ((ajw.B("Tables")) == null)
        {
          ajw.SetConnectionProperty("Tables", this.connString.Tables.ToString());
        }

        if ((ajw.B("Timeout")) == null)
        {
          ajw.SetConnectionProperty("Timeout", this.connString.Timeout.ToString());
        }

        if ((ajw.B("URI")) == null)
        {
          ajw.SetConnectionProperty("URI", this.connString.URI.ToString());
        }

        if ((ajw.B("UseConnectionPooling")) == null)
        {
          ajw.SetConnectionProperty("UseConnectionPooling", this.connString.UseConnectionPooling.ToString());
        }

        if ((ajw.B("User")) == null)
        {
          ajw.SetConnectionProperty("User", this.connString.User.ToString());
        }

        if ((ajw.B("Verbosity")) == null)
        {
          ajw.SetConnectionProperty("Verbosity", this.connString.Verbosity.ToString());
        }

        if ((ajw.B("Views")) == null)
        {
          ajw.SetConnectionProperty("Views", this.connString.Views.ToString());
        }

        // Undocumented properties are applied last and without the null check, so they overwrite
        // any value ajw already holds for the same name.
        foreach (KeyValuePair<String, String> kvp in connString.UndocumentedProperties)
          ajw.SetConnectionProperty(kvp.Key, kvp.Value);

        // State is sampled around base.Open so StateChange fires only when the state really
        // changes.
        var previousState = State;
        base.Open();
        if (previousState != State) {
          OnStateChange(new StateChangeEventArgs(previousState, State));
        }

      }
      catch (ArgumentException)
      {
        // ArgumentException and DbException pass through unchanged; only other exceptions are
        // wrapped.
        throw;
      }
      catch (DbException)
      {
        throw;
      }
      catch (Exception e) {
        throw global::JsonOperations.ErrorFactory.c(e);
      }
    }

    internal void CheckLicense() {
      // rtk_pass makes the check run at most once per instance; constructors that accept a key or
      // run under Mono set it up front.
      if (!rtk_pass) {
        // A key from the connection string is used only when no key was given to the constructor
        // or obtained from the designer.
        if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
          rtk = connString.RTK;
        }
        if (global::JsonOperations.OnlineLicenseValidator.v()) {
          global::JsonOperations.OnlineLicenseValidator.t(17, typeof(JSONConnection), rtk, ref daysLeft);
          // Only a remaining period of 1 to 30 days sets ajw.O to 50; 0, negative values and
          // anything above 30 leave it alone.
          if (daysLeft > 0 && daysLeft <= 30) {
            ajw.O = 50;
          }
        }
        else {
          global::JsonOperations.LicenseValidator.S(17, typeof(JSONConnection), rtk, ref daysLeft);
        }
        // The flag is set only after validation returns, so a check that throws is retried on the
        // next call.
        rtk_pass = true;
      }
    }

    ///<summary>
    ///Returns information about the last operation.
    ///</summary>
    ///<returns>
    ///The metadata for the last operation, as a Hashtable.
    ///</returns>
    public Hashtable GetLastResult() {
      // The result comes from the base class S and describes whichever operation ran last on this
      // connection.
      return S();
    }

    ///<summary>
    ///Tests the connection to the data source using the parameters specified in the connection string.  You may
    ///use this method to confirm that the connection and authentication information are valid.
    ///</summary>
    public void TestConnection() {
      o();
    }

    ///<summary>
    ///Sets a connection-related property.
    ///</summary>
    ///<param name='name'>The connection property name (case-insensitive).</param>
    ///<param name='value'>The connection property value (null resets property to default).</param>
    ///<remarks>
    ///<para>
    ///This method may be used to set an arbitrary property that may or may not correspond to a specific connection
    ///property. It may be used to access undocumented connection properties.
    ///</para>
    ///</remarks>
    public void SetConnectionProperty(String name, Object value) {
      // A null value resets the property to its default, which lets Open fill it from the
      // connection string again.
      ajw.p(name, value);
    }

    /// <summary>
    /// Returns schema information for the data source of this <see cref="DbConnection"/>.
    /// </summary>
    /// <returns>A <see cref="DataTable"/> that contains schema information.</returns>
    /// <remarks>
    /// <para>Returns the metadata collections of the provider.</para>
    /// </remarks>
    public override DataTable GetSchema() {
      return GetSchema(global::JsonOperations.SchemaCollections.f);
    }

    /// <summary>
    /// Returns schema information for the data source of this <see cref="DbConnection"/> using the specified string for the schema name.
    /// </summary>
    /// <param name="collection">Specifies the name of the schema to return.</param>
    /// <returns>A <see cref="DataTable"/> that contains schema information.</returns>
    /// <remarks>
    /// <para>Returns the same info as GetSchema(collectionName, null)</para>
    /// </remarks>
    public override DataTable GetSchema(String collection) {
      return GetSchema(collection, null);
    }

    /// <summary>
    /// Returns schema information for the data source of this <see cref="DbConnection"/> using the specified string for the schema name and the specified string array for the restriction values.
    /// </summary>
    /// <param name="collection">Specifies the name of the schema to return.</param>
    /// <param name="restrictions">Specifies a set of restriction values for the requested the schema.</param>
    /// <returns>A <see cref="DataTable"/> that contains schema information.</returns>
    public override DataTable GetSchema(String collection, String[] restrictions) {
      try {
        // DbException passes through; any other error is wrapped by ErrorFactory.c.
        return t(collection, restrictions);
      }
      catch (DbException)
      {
        throw;
      }
      catch (Exception e) {
        throw global::JsonOperations.ErrorFactory.c(e);
      }
    }

    /// <summary>
    ///   Commits the database transaction.
    /// </summary>
    /// <remarks>
    ///   This method is used to commit a database transaction.  It has no effect if the data provider
    ///   transaction support has been disabled.
    /// </remarks>
    public virtual void CommitTransaction() {
      if (global::JsonOperations.ProviderRegistry.DbOptions.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          // Commit, unlike BeginTransaction, never opens the connection; a closed connection
          // raises error 201, which is then wrapped by the catch below.
          if (State != ConnectionState.Open) {
            throw global::JsonOperations.ErrorFactory.k(201);
          }

          ajw.I();
        }
        catch (Exception e) {
          throw global::JsonOperations.ErrorFactory.c(e);
        }
      }
    }

    /// <summary>
    ///   Rolls back the database transaction.
    /// </summary>
    /// <remarks>
    ///   This method is used to roll back a database transaction.  It has no effect if the data provider
    ///   transaction support has been disabled.
    /// </remarks>
    public virtual void RollbackTransaction() {
      // Rollback follows the same rules as commit: nothing happens with support off, and a closed
      // connection is an error.
      if (global::JsonOperations.ProviderRegistry.DbOptions.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if (State != ConnectionState.Open) {
            throw global::JsonOperations.ErrorFactory.k(201);
          }

          ajw.J();
        }
        catch (Exception e) {
          throw global::JsonOperations.ErrorFactory.c(e);
        }
      }
    }

    ///<summary>
    ///Return the result of a configuration command as a string.
    ///</summary>
    ///<param name="config">Configuration variables to set in semicolon-separated name=value string format.</param>
    public string Config(string config) {
      return J(new global::JsonOperations.ConfigSettings(config));
    }

    /// <summary>
    /// Releases the connection to the data source associated with the connection object.
    /// </summary>
    /// <param name='connection'>The connection to release.</param>
    public static void ClearPool(JSONConnection connection) {
      if (connection != null) {
        // Only the pool entry identified by this connection's H value is released; a null
        // connection is ignored.
        global::JsonOperations.ProviderBase.ajv.ReleaseConn(connection.H());
      }
    }

    /// <summary>
    /// Releases all connections to all data sources.
    /// </summary>
    public static void ClearAllPools() {
      global::JsonOperations.ProviderBase.ajv.ClearAll();
    }

    /// <summary>
    /// Creates and returns a copy of this class.
    /// </summary>
    /// <returns>A copy of this class.</returns>
    public Object Clone() {
      // The clone gets the same string and key but runs its own constructor, so license and
      // connection state are not shared.
      return new JSONConnection(ConnectionString, rtk);
    }
  }
}

namespace System.Data.CData.JSON {
  /// <summary>
  /// This license provider serves both runtime and design-time validation for JSONConnection.
  /// </summary>
  internal sealed class JSONConnectionExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense (LicenseContext context, Type type, object instance, bool allowExceptions) {
      int tr = 0;
      global::JsonOperations.RuntimeLicense lobExc = null;
      // A null context yields no license, which LicenseManager treats as a failed validation.
      if (null == context) {
        return null;
      } else if (context.UsageMode == LicenseUsageMode.Runtime) {
        // get the stored key
        string savedKey = context.GetSavedLicenseKey(type, null);
        if (savedKey != null) {
          // create the license based on the key
          lobExc = new global::JsonOperations.RuntimeLicense(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          // The instance is cast to JSONConnection, so this provider can only serve that type.
          JSONConnection jsonConn = (JSONConnection)instance;
          jsonConn.RuntimeLicense = savedKey;
        }

        if (lobExc != null) {
          return lobExc;
        }
      }
      // A new key is derived and saved only when no saved key produced a license, such as at
      // design time.
      if (lobExc == null) {
        string tempLicense = null;
        try {
          if (global::JsonOperations.OnlineLicenseValidator.v())
            tempLicense = global::JsonOperations.OnlineLicenseValidator.g(1, type, ref tr);
          else
            tempLicense = global::JsonOperations.LicenseValidator.a(1, type, ref tr);
        }
        catch (Exception ) {
          // do nothing
        }
        // A key is saved only when derivation succeeded; the provider returns a license either
        // way.
        if (tempLicense != null) {
          context.SetSavedLicenseKey(type, tempLicense);
        }
      }
      // This license carries no key data.
      return new global::JsonOperations.RuntimeLicense(null);
    }
  }
}

namespace System.Data.CData.JSON {
  [System.Runtime.InteropServices.ComVisibleAttribute(false)]
  public class AboutJSONConnectionTypeEditor : global::JsonOperations.TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // The first argument 0 selects what H shows for the About property; the returned value comes
      // from H.
      return H(0, context, provider, value);
    }
  }
}
