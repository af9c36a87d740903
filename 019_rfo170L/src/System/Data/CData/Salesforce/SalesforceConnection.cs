/*
 * Exposes a Salesforce data source as an ADO.NET connection by wrapping a shared engine that the
 * base provider class holds. The constructor stores the connection string and checks the license,
 * either with an explicit runtime key or through LicenseManager, which calls the LicenseProvider
 * class declared in this file. Open copies every connection-string setting into the engine that
 * the engine does not already hold, then lets the base class connect. Open/closed state is never
 * cached here; it is read from the engine each time. Transactions are only forwarded to the engine
 * when the SupportTransaction configuration option is on; otherwise they are inert objects.
 */
namespace System.Data.CData.Salesforce {
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Data;
  using System.Data.Common;
  using System.Drawing.Design;
  using System.IO;

  using CData;
  using global::EvdeFen.Sql;
  using global::CData.Internal;

  [DesignerAttribute("System.Data.CData.Salesforce.SalesforceConnectionDesigner, System.Data.CData.Salesforce.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [LicenseProvider(typeof(SalesforceConnectionExtraValues))]
  [ToolboxItem("System.Data.CData.Salesforce.SalesforceConnectionToolboxItem, System.Data.CData.Salesforce.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class SalesforceConnection : DbConnectionProvider, IDbConnection, IDisposable, ICloneable {
  /// <summary>
  /// Runtime license key for this instance; it is filled by the constructor, the RuntimeLicense
  /// setter, the license provider or the connection string, and is read by CheckLicense and Clone.
  /// </summary>
  private String rtk;
  /// <summary>
  /// Holds the License returned by LicenseManager.Validate, set only on the design-time path of the
  /// constructor.
  /// </summary>
  private License lob;
  /// <summary>
  /// Passed to LicenseManager.LockContext and UnlockContext so that only this code can change the
  /// license context while the runtime context is swapped in.
  /// </summary>
  private static readonly Object licenseManagerLock = new Object();
  
  [ParenthesizePropertyName(true)]
  [DefaultValueAttribute("CData ADO.NET Provider for Salesforce 2017 - www.cdata.com")]
  [DescriptionAttribute("Information about the component. Click to visit the product web page.")]
  
  [global::System.ComponentModel.EditorAttribute(typeof(AboutSalesforceConnectionTypeEditor), typeof(UITypeEditor))]
  	  public String About{
  		get {
  			return "CData ADO.NET Provider for Salesforce 2017 [Build 6656]";
  		}
  		set {}
  	}

  internal override string GetDataSourceProductName(){
   return "CData ADO.NET Provider for Salesforce 2017"; 
  }

  internal override string GetDataSourceProductVersion(){ 
   return "17.0.6656.0"; 
  }
  /// <summary>
  /// Runs once per process before the first instance is built, so every connection uses English for
  /// its localized messages.
  /// </summary>
  static SalesforceConnection() {
   {
    Localization.SetLanguage("en");
   }
  }
  /// <summary>
  /// Delegates to the main constructor with an empty connection string and no runtime key, which
  /// sends licensing down the LicenseManager path.
  /// </summary>
  public SalesforceConnection() : this("") {}

  ~SalesforceConnection() {
  }

  public SalesforceConnection(SalesforceConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }

  public SalesforceConnection(SalesforceConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) { }

  public SalesforceConnection(String connectionString) : this(connectionString, null) { }

  /// <summary>
  /// Parsed form of ConnectionString; Open reads each setting from it, and CheckLicense reads its
  /// RTK value.
  /// </summary>
  internal SalesforceConnectionStringBuilder connString =
    new SalesforceConnectionStringBuilder();
  
  /// <summary>
  /// Becomes true once a key has passed validation, so CheckLicense does its work only once per
  /// instance.
  /// </summary>
  bool rtk_pass = false;
  /// <summary>
  /// Passed by reference to the validators, which write the remaining license days into it; -1
  /// means no validation has yet written a value.
  /// </summary>
  private Int32 daysLeft=-1;

  public SalesforceConnection(String connectionString, String rtk) {
    // Assigning the property runs ResetEngine before the string is stored, so the engine is also
    // reset during construction.
    ConnectionString = connectionString;
    
    // With an explicit key, validation happens at once and rtk_pass is set, so a later
    // CheckLicense does nothing; a failed Validate throws out of the constructor before rtk_pass
    // is set.
    if(rtk != null){
      this.rtk = rtk;
      LicenseKeys.Validate(14,typeof(SalesforceConnection),rtk, ref daysLeft);
      rtk_pass = true;
    }else{

      // At runtime the process-wide LicenseManager context is replaced for one Validate call, so
      // the Monitor lock on typeof(LicenseManager) serialises constructors running on other
      // threads.
      if(LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
        bool lockTaken = false;
        try {
          System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
          // Saved so that the finally block can restore the caller's context even when Validate
          // throws.
          LicenseContext licenseContext = LicenseManager.CurrentContext;

          try {
            LicenseManager.CurrentContext = new RuntimeLicenseContext();
            LicenseManager.LockContext(licenseManagerLock);
            // Validate calls SalesforceConnectionExtraValues.GetLicense through the
            // LicenseProvider attribute, which may set RuntimeLicense on this instance; any
            // exception here is swallowed, and the key is checked later by CheckLicense.
            LicenseManager.Validate(typeof(SalesforceConnection), this);
          }
          catch(Exception) {
          }
          finally {
            // Unlocks before the old context is restored, because LicenseManager rejects a change
            // to CurrentContext while it is locked.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = licenseContext;
          }
        }
        finally {
          if (lockTaken) {
            System.Threading.Monitor.Exit(typeof(LicenseManager));
          }
        }
      }else{
        // At design time the result is kept, and a failed validation throws to the caller.
        this.lob = LicenseManager.Validate(typeof(SalesforceConnection), this);
      }
    }
  }

  /// <summary>
  /// Adding a handler combines it into amr and registers this connection as the engine's logger;
  /// removing one clears the engine's logger and then takes the handler out.
  /// </summary>
  public event LogEventHandler Log {
    add {
      amr += value;
      Engine.SetLogger(this);
    }
    remove {
      Engine.SetLogger(null);
      amr -= value;
    }
  }

  /// <summary>
  /// Adding either sync-transform handler registers this connection with the engine; removing one
  /// only changes the handler list.
  /// </summary>
  public event SyncTransformEventHandler SyncTransformSchema {
    add { ams += value; Engine.SetSyncTransformer(this); }
    remove { ams -= value; }
  }

  public event SyncTransformEventHandler SyncTransformRow {
    add { amt += value; Engine.SetSyncTransformer(this); }
    remove { amt -= value; }
  }
  
  [Browsable(false)]
  [DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
  [CategoryAttribute("Salesforce")]
  [DefaultValueAttribute("")]
  [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      if(rtk != null && rtk.Length > 0) {
        return rtk;
      } else {
        try {
          int isValid = 0;
          rtk = LicenseKeys.GetRuntimeKey(14, typeof(SalesforceConnection), ref isValid);
        } catch (Exception) {
        }
        return (rtk == null) ? "" : rtk;
      }
    } set {
      // Null or empty values leave the current key unchanged, so an empty assignment cannot clear
      // it.
      if(value != null && value.Length > 0) {
        rtk = value;
      }

      // The value "-" is first stored by the check above and then replaced by null here, which
      // makes the next read try to derive a key again.
      if(value == "-") {
        rtk = null;
      }
    }
  }

  /// <summary>
  /// Computed from the engine on every read, so a connection the engine drops is reported as Closed
  /// without a call to Close.
  /// </summary>
  public override ConnectionState State {
    get {
      return Engine.IsConnected() ? ConnectionState.Open : ConnectionState.Closed;
    }
  }
    
  public override string ConnectionString {
    get {
      return connString.ConnectionString;
    }
    // The engine is reset before the new string is parsed, so settings copied into it by an
    // earlier Open do not carry over to the new string.
    set {
      ResetEngine();
      connString.ConnectionString = value;
    }
  }
  
  public override int ConnectionTimeout {
    get { return Engine.GetConnectionTimeout(); }
  }
  
  public override string Database {
    get { return ""; }
  }

  public override string DataSource {
    get { return "CData ADO.NET Provider for Salesforce 2017"; }
  }
  
  protected override DbProviderFactory DbProviderFactory {
    get { return ProviderFactory; }
  }

  public SalesforceProviderFactory ProviderFactory {
    get { return SalesforceProviderFactory.Instance; }
  }

  public override String ServerVersion {
    get { return "17.0.6656.0"; }
  }

  protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
    return BeginTransaction(isolationLevel);
  }

  public static void RegisterFunction(IFunction function) {
    FunctionRegistry.Register(function);
  }

  /// <summary>
  /// With SupportTransaction off (the default), the transaction is returned without a call to the
  /// engine and without opening the connection. With it on, a closed connection is opened first,
  /// the isolation level is passed as its integer value, and any failure is wrapped.
  /// </summary>
  public SalesforceTransaction BeginTransaction(IsolationLevel isolationLevel) {
    if(Configuration.Settings.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
      try {
        if (State != ConnectionState.Open) Open();
        Engine.SetIsolationLevel((int)isolationLevel);
        Engine.BeginTransaction();
      } catch(Exception e) {
        throw ProviderExceptions.Wrap(e);
      }

      return new SalesforceTransaction(this, isolationLevel);
    } else {
      return new SalesforceTransaction(this);
    }
  }

  public override void EnlistTransaction(System.Transactions.Transaction transaction) {}

  public override void ChangeDatabase(string databaseName) {}

  /// <summary>
  /// State is read before and after base.Close, and StateChange fires only on a real change, so
  /// closing an already closed connection raises no event.
  /// </summary>
  public override void Close() {
    try {
      ConnectionState finalState = State;
      base.Close();
      if(finalState != State) {
        OnStateChange(new StateChangeEventArgs(finalState, State));
      }
    } catch(Exception e) {
      throw ProviderExceptions.Wrap(e);
    }
  }

  protected override DbCommand CreateDbCommand() {
    return new SalesforceCommand("", this);
  }
  
  public SalesforceCommand CreateCommand() {
    return new SalesforceCommand("", this);
  }

  /// <summary>
  /// Opening while the engine reports a connection throws error 200 instead of reconnecting.
  /// </summary>
  public override void Open() {
    if(Engine.IsConnected()) {
      throw ProviderExceptions.Create(200);
    }
    try {

      // Each setting is copied only when the engine has no value under that name, so a value set
      // earlier through SetConnectionProperty is not overwritten by the connection string.
      if(Engine.GetConnectionProperty("AllOrNone")==null)
        Engine.SetConnectionProperty("AllOrNone", connString.AllOrNone.ToString());
      if(Engine.GetConnectionProperty("APIVersion")==null)
        Engine.SetConnectionProperty("APIVersion", connString.APIVersion.ToString());
      if(Engine.GetConnectionProperty("AutoCache")==null)
        Engine.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
      if(Engine.GetConnectionProperty("BulkPollingInterval")==null)
        Engine.SetConnectionProperty("BulkPollingInterval", connString.BulkPollingInterval.ToString());
      if(Engine.GetConnectionProperty("BulkQueryTimeout")==null)
        Engine.SetConnectionProperty("BulkQueryTimeout", connString.BulkQueryTimeout.ToString());
      if(Engine.GetConnectionProperty("CacheConnection")==null)
        Engine.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
      if(Engine.GetConnectionProperty("CacheLocation")==null)
        Engine.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
      if(Engine.GetConnectionProperty("CacheMetadata")==null)
        Engine.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
      if(Engine.GetConnectionProperty("CacheProvider")==null)
        Engine.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
      if(Engine.GetConnectionProperty("CacheQueryResult")==null)
        Engine.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
      if(Engine.GetConnectionProperty("CacheTolerance")==null)
        Engine.SetConnectionProperty("CacheTolerance", connString.CacheTolerance.ToString());
      if(Engine.GetConnectionProperty("CallbackURL")==null)
        Engine.SetConnectionProperty("CallbackURL", connString.CallbackURL.ToString());
      if(Engine.GetConnectionProperty("FirewallPassword")==null)
        Engine.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
      if(Engine.GetConnectionProperty("FirewallPort")==null)
        Engine.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
      if(Engine.GetConnectionProperty("FirewallServer")==null)
        Engine.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
      if(Engine.GetConnectionProperty("FirewallType")==null)
        Engine.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
      if(Engine.GetConnectionProperty("FirewallUser")==null)
        Engine.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
      if(Engine.GetConnectionProperty("InitiateOAuth")==null)
        Engine.SetConnectionProperty("InitiateOAuth", connString.InitiateOAuth.ToString());
      if(Engine.GetConnectionProperty("Location")==null)
        Engine.SetConnectionProperty("Location", connString.Location.ToString());
      if(Engine.GetConnectionProperty("Logfile")==null)
        Engine.SetConnectionProperty("Logfile", connString.Logfile.ToString());
      if(Engine.GetConnectionProperty("LoginURL")==null)
        Engine.SetConnectionProperty("LoginURL", connString.LoginURL.ToString());
      if(Engine.GetConnectionProperty("MaxLogFileSize")==null)
        Engine.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
      if(Engine.GetConnectionProperty("OAuthAccessToken")==null)
        Engine.SetConnectionProperty("OAuthAccessToken", connString.OAuthAccessToken.ToString());
      if(Engine.GetConnectionProperty("OAuthClientId")==null)
        Engine.SetConnectionProperty("OAuthClientId", connString.OAuthClientId.ToString());
      if(Engine.GetConnectionProperty("OAuthClientSecret")==null)
        Engine.SetConnectionProperty("OAuthClientSecret", connString.OAuthClientSecret.ToString());
      if(Engine.GetConnectionProperty("OAuthRefreshToken")==null)
        Engine.SetConnectionProperty("OAuthRefreshToken", connString.OAuthRefreshToken.ToString());
      if(Engine.GetConnectionProperty("OAuthServerUrl")==null)
        Engine.SetConnectionProperty("OAuthServerUrl", connString.OAuthServerUrl.ToString());
      if(Engine.GetConnectionProperty("OAuthSettingsLocation")==null)
        Engine.SetConnectionProperty("OAuthSettingsLocation", connString.OAuthSettingsLocation.ToString());
      if(Engine.GetConnectionProperty("Offline")==null)
        Engine.SetConnectionProperty("Offline", connString.Offline.ToString());
      if(Engine.GetConnectionProperty("Other")==null)
        Engine.SetConnectionProperty("Other", connString.Other.ToString());
      if(Engine.GetConnectionProperty("Password")==null)
        Engine.SetConnectionProperty("Password", connString.Password.ToString());
      if(Engine.GetConnectionProperty("PoolIdleTimeout")==null)
        Engine.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
      if(Engine.GetConnectionProperty("PoolMaxSize")==null)
        Engine.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
      if(Engine.GetConnectionProperty("PoolWaitTime")==null)
        Engine.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
      if(Engine.GetConnectionProperty("ProxyAuthScheme")==null)
        Engine.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
      if(Engine.GetConnectionProperty("ProxyAutoDetect")==null)
        Engine.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
      if(Engine.GetConnectionProperty("ProxyExceptions")==null)
        Engine.SetConnectionProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
      if(Engine.GetConnectionProperty("ProxyPassword")==null)
        Engine.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
      if(Engine.GetConnectionProperty("ProxyPort")==null)
        Engine.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
      if(Engine.GetConnectionProperty("ProxyServer")==null)
        Engine.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
      if(Engine.GetConnectionProperty("ProxySSLType")==null)
        Engine.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
      if(Engine.GetConnectionProperty("ProxyUser")==null)
        Engine.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
      if(Engine.GetConnectionProperty("PseudoColumns")==null)
        Engine.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
      if(Engine.GetConnectionProperty("Readonly")==null)
        Engine.SetConnectionProperty("Readonly", connString.Readonly.ToString());
      if(Engine.GetConnectionProperty("RTK")==null)
        Engine.SetConnectionProperty("RTK", connString.RTK.ToString());
      if(Engine.GetConnectionProperty("SecurityToken")==null)
        Engine.SetConnectionProperty("SecurityToken", connString.SecurityToken.ToString());
      if(Engine.GetConnectionProperty("SessionTimeout")==null)
        Engine.SetConnectionProperty("SessionTimeout", connString.SessionTimeout.ToString());
      if(Engine.GetConnectionProperty("SSLClientCert")==null)
        Engine.SetConnectionProperty("SSLClientCert", connString.SSLClientCert.ToString());
      if(Engine.GetConnectionProperty("SSLClientCertPassword")==null)
        Engine.SetConnectionProperty("SSLClientCertPassword", connString.SSLClientCertPassword.ToString());
      if(Engine.GetConnectionProperty("SSLClientCertSubject")==null)
        Engine.SetConnectionProperty("SSLClientCertSubject", connString.SSLClientCertSubject.ToString());
      if(Engine.GetConnectionProperty("SSLClientCertType")==null)
        Engine.SetConnectionProperty("SSLClientCertType", connString.SSLClientCertType.ToString());
      if(Engine.GetConnectionProperty("SSLServerCert")==null)
        Engine.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
      if(Engine.GetConnectionProperty("SSOLoginUrl")==null)
        Engine.SetConnectionProperty("SSOLoginUrl", connString.SSOLoginUrl.ToString());
      if(Engine.GetConnectionProperty("SSOProperties")==null)
        Engine.SetConnectionProperty("SSOProperties", connString.SSOProperties.ToString());
      if(Engine.GetConnectionProperty("SSOTokenUrl")==null)
        Engine.SetConnectionProperty("SSOTokenUrl", connString.SSOTokenUrl.ToString());
      if(Engine.GetConnectionProperty("SupportEnhancedSQL")==null)
        Engine.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
      if(Engine.GetConnectionProperty("Tables")==null)
        Engine.SetConnectionProperty("Tables", connString.Tables.ToString());
      if(Engine.GetConnectionProperty("Timeout")==null)
        Engine.SetConnectionProperty("Timeout", connString.Timeout.ToString());
      if(Engine.GetConnectionProperty("UseBulkAPI")==null)
        Engine.SetConnectionProperty("UseBulkAPI", connString.UseBulkAPI.ToString());
      if(Engine.GetConnectionProperty("UseConnectionPooling")==null)
        Engine.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
      if(Engine.GetConnectionProperty("User")==null)
        Engine.SetConnectionProperty("User", connString.User.ToString());
      if(Engine.GetConnectionProperty("UseSandbox")==null)
        Engine.SetConnectionProperty("UseSandbox", connString.UseSandbox.ToString());
      if(Engine.GetConnectionProperty("Verbosity")==null)
        Engine.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
      if(Engine.GetConnectionProperty("Views")==null)
        Engine.SetConnectionProperty("Views", connString.Views.ToString());
      // Unlike the named settings above, undocumented properties are written without that check
      // and overwrite any earlier engine value of the same name.
      foreach (KeyValuePair<String, String> pair in connString.UndocumentedProperties) {
        Engine.SetConnectionProperty(pair.Key, pair.Value);
      }

      // Same pattern as Close: StateChange is raised only if base.Open actually changed the state
      // reported by the engine.
      ConnectionState initialState = State;
      base.Open();
      if(initialState != State) {
        OnStateChange(new StateChangeEventArgs(initialState, State));
      }
    } catch(ArgumentException){
      throw;
    } catch(DbException){
      throw;
    } catch(Exception e) {
      throw ProviderExceptions.Wrap(e);
    }
  }

  /// <summary>
  /// Runs validation only while rtk_pass is false. rtk_pass is set after the validator calls, so a
  /// validator that throws leaves it false and the next call validates again.
  /// </summary>
  internal void CheckLicense(){ 
    if(!rtk_pass){
        // A key set through the constructor or RuntimeLicense takes precedence; the connection
        // string's RTK is used only when rtk is null or empty.
        if(!String.IsNullOrEmpty(connString.RTK) && String.IsNullOrEmpty(rtk)){ 
          rtk = connString.RTK;
        }

        if(LicenseService.IsAvailable()){
          LicenseService.Validate(14,typeof(SalesforceConnection),rtk,ref daysLeft);

          // Only a positive count of at most 30 raises the warning level: for example daysLeft 12
          // sets level 50, while 0, 31 or the initial -1 leave it unchanged.
          if(daysLeft > 0 && daysLeft <= 30){
            Engine.LicenseWarningLevel = 50;
          }
        }else{
          LicenseKeys.Validate(14,typeof(SalesforceConnection),rtk,ref daysLeft);
        }

        rtk_pass = true;
    }
  }

  public System.Collections.Hashtable GetLastResult() {
    return GetLastResultCore();
  }

  public void TestConnection(){ TestConnectionCore(); }
  
  /// <summary>
  /// Writes straight to the engine; Open then skips the connection-string value for any name set
  /// this way.
  /// </summary>
  public void SetConnectionProperty(string name, object value) {
    Engine.SetConnectionPropertyValue(name, value);
  }

  /// <summary>
  /// Both shorter overloads end here: no argument means SchemaCollections.Default, and the
  /// restrictions are null.
  /// </summary>
  public override System.Data.DataTable GetSchema() {
    return GetSchema(SchemaCollections.Default);
  }
  
  public override System.Data.DataTable GetSchema(string collection) {
    return GetSchema(collection, null);
  }
  
  public override System.Data.DataTable GetSchema(string collection, string[] restrictions) {
    try {
      return GetSchemaCore(collection, restrictions);
    } catch(DbException) {
      throw;
    } catch(Exception e) {
      throw ProviderExceptions.Wrap(e);
    }
  }

  /// <summary>
  /// Does nothing when SupportTransaction is off. When it is on, the code-201 exception for a
  /// connection that is not open is thrown inside the try, so it also passes through
  /// ProviderExceptions.Wrap.
  /// </summary>
  public virtual void CommitTransaction() {
    if(Configuration.Settings.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
      try {
        if (State != ConnectionState.Open) {
          throw ProviderExceptions.Create(201);
        }
        Engine.CommitTransaction();
      } catch(Exception e) {
        throw ProviderExceptions.Wrap(e);
      }
    }
  }

  /// <summary>
  /// Same rules as CommitTransaction: a no-op unless SupportTransaction is on, and error 201 if the
  /// connection is not open.
  /// </summary>
  public virtual void RollbackTransaction() {
    if(Configuration.Settings.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
      try {
        if (State != ConnectionState.Open) {
          throw ProviderExceptions.Create(201);
        }
        Engine.RollbackTransaction();
      } catch(Exception e) {
        throw ProviderExceptions.Wrap(e);
      }
    }
  }
  
  /// <summary>
  /// Parses the text into a ProviderConfig and returns whatever string ApplyConfig produces for it.
  /// </summary>
  public string Config(string config) {
	  ProviderConfig c = new ProviderConfig(config);
	  return ApplyConfig(c);
  }
  
  /// <summary>
  /// A null connection or a missing default pool makes this a no-op; otherwise only the pool entry
  /// returned by GetPoolConnection is released.
  /// </summary>
  public static void ClearPool(SalesforceConnection connection) {
    if(connection != null) {
      if(ConnectionPool.DefaultPool != null) {
        ConnectionPool.DefaultPool.ReleaseConn(connection.GetPoolConnection());
      }
    }
  }

  public static void ClearAllPools() {
    if(ConnectionPool.DefaultPool != null) {
      ConnectionPool.DefaultPool.ClearAll();
    }
  }

  /// <summary>
  /// The copy gets the same connection string and key but none of this instance's event handlers. A
  /// null rtk sends the clone through the LicenseManager path again; a non-null one is checked by
  /// LicenseKeys.Validate.
  /// </summary>
  public object Clone() {
    return new SalesforceConnection(ConnectionString, rtk);
  }
}


/// <summary>
/// LicenseManager.Validate calls GetLicense for SalesforceConnection through the LicenseProvider
/// attribute on that class. A null context returns null, which makes LicenseManager.Validate throw.
/// </summary>
internal sealed class SalesforceConnectionExtraValues : LicenseProvider {
  public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
    int isValid = 0;
    ProviderLicense extraLicense = null;
    if(null == context) {
      return null;
    }
    // At runtime, a saved key becomes a license built from its default-encoded bytes with a
    // trailing NUL character, and the key is pushed into the instance's RuntimeLicense. The cast
    // requires the instance to be a SalesforceConnection.
    if(context.UsageMode == LicenseUsageMode.Runtime) {
      string key = context.GetSavedLicenseKey(type, null);
      if(null != key) { 
        extraLicense = new ProviderLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
        SalesforceConnection conn = (SalesforceConnection) instance;
        conn.RuntimeLicense = key;
      }
      if(null != extraLicense) {
        return extraLicense;
      }
    }
  
    // Reached at design time, and at runtime when no saved key exists. A key is requested from
    // LicenseService when it is available, otherwise from LicenseKeys, and lookup failures are
    // swallowed.
    if(null == extraLicense) {
      string key = null;
      try {
        if(LicenseService.IsAvailable()){
          key = LicenseService.GetLicenseKey(1,type,ref isValid);
        }else{
          key = LicenseKeys.GetRuntimeKey(1, type, ref isValid);
        }
      } catch(Exception) { 
      }
  
      if(null != key) {
        // Stores the key in the context, so a runtime context that reads the saved keys can return
        // it to the runtime branch above.
        context.SetSavedLicenseKey(type,key);
      }
    }

    // Whether or not a key was found, the result is a non-null license, so LicenseManager.Validate
    // does not throw at this point; the key itself is checked later by CheckLicense.
    return new ProviderLicense(null);
  }
}

[global::System.Runtime.InteropServices.ComVisibleAttribute(false)]
public class AboutSalesforceConnectionTypeEditor : AboutTypeEditorBase {
  /// <summary>
  /// Passes a fixed 0 together with the designer context, provider and current value to the shared
  /// EditValueCore and returns its result unchanged.
  /// </summary>
  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    return EditValueCore(0, context, provider, value);
  }
}
}
