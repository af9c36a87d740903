/*
 * Implements the ADO.NET connection for the Twitter provider on top of AssetPaths.ConnectionBase,
 * whose core object holds the live connection state. The constructor stores the connection string
 * in connString and then settles licensing in one of three ways: a Mono runtime check, a runtime
 * key passed in, or LicenseManager working with the nested TwitterConnectionExtraValues provider.
 * Any of these can set rtk_pass, and CheckLicense validates later if none did. Open copies each
 * connString setting into core only where core has no value yet, then lets the base class open.
 * Transactions, Close, Open and GetSchema convert non-ADO exceptions through ProviderErrors.Wrap,
 * and the type editor hooks the About property into the designer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Windows.Forms;
using System.Transactions;
using System.ComponentModel;
using System.Drawing.Design;
using EvdeFen.Sql;
namespace System.Data.CData.Twitter {
  #region Connection
  /// <summary>
  /// LicenseProviderAttribute makes the LicenseManager.Validate calls in the constructor go to
  /// TwitterConnectionExtraValues.GetLicense. The toolbox item and designer are named by
  /// assembly-qualified strings, so this assembly needs no compile-time reference to the designer
  /// assembly.
  /// </summary>
  [LicenseProviderAttribute(typeof(TwitterConnectionExtraValues))]
  [System.ComponentModel.ToolboxItem("System.Data.CData.Twitter.TwitterConnectionToolboxItem, System.Data.CData.Twitter.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [System.ComponentModel.Designer("System.Data.CData.Twitter.TwitterConnectionDesigner, System.Data.CData.Twitter.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class TwitterConnection : AssetPaths.ConnectionBase, IDbConnection, IDisposable, ICloneable {
    /// <summary>
    /// Runtime license key. It is set by the constructor argument, the RuntimeLicense setter, the
    /// RTK connection setting in CheckLicense, or the RuntimeLicense getter. Clone passes it on to
    /// the copy.
    /// </summary>
    string rtk;
    /// <summary>
    /// Holds the License from LicenseManager.Validate, but only on the non-runtime path; the
    /// runtime-mode path discards its result.
    /// </summary>
    System.ComponentModel.License license;
    /// <summary>
    /// Token for LicenseManager.LockContext/UnlockContext. While it holds the lock, no other code
    /// can replace CurrentContext during the temporary runtime context swap.
    /// </summary>
    static readonly object licenseManagerLock = new object();
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("CData ADO.NET Provider for Twitter 2017 - www.provider.example")]
    [Editor(typeof(AboutTwitterConnectionTypeEditor), typeof(UITypeEditor))]
 
    public string About { get { return "CData ADO.NET Provider for Twitter 2017 [Build 6634]"; } set {return;} }
    internal override string GetDataSourceProductName() { 
      return "CData ADO.NET Provider for Twitter 2017";
    }
    internal override string GetDataSourceProductVersion() { 
      return "17.0.6634.0";
    }
    /// <summary>
    /// Runs once per AppDomain before the type is first used. It initializes shared provider
    /// resources with the "en" argument.
    /// </summary>
    static TwitterConnection() {
      AssetPaths.ProviderResources.Initialize("en" ); 
    }

    /// <summary>
    /// Every public constructor chains into the (string, string) constructor, where the real work
    /// happens.
    /// </summary>
    public TwitterConnection() : this("") { }
    ~ TwitterConnection() {     }
    /// <summary>
    /// Only the builder's ConnectionString is copied; the builder object is not kept, so later
    /// edits to it do not reach this connection. A null builder throws NullReferenceException
    /// before any constructor body runs.
    /// </summary>
    public TwitterConnection(TwitterConnectionStringBuilder settings) : this(settings.ConnectionString, null) {}
    public TwitterConnection(TwitterConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}
    public TwitterConnection (string connectionString) : this(connectionString, null) { }

    /// <summary>
    /// The field initializer runs before the constructor body, so the first ConnectionString
    /// assignment already has a builder to parse into.
    /// </summary>
    internal TwitterConnectionStringBuilder connString = new TwitterConnectionStringBuilder();
    /// <summary>
    /// The connection string is applied first, and licensing is decided afterwards. Only one branch
    /// runs: Mono, an explicit key, runtime usage mode, or design mode.
    /// </summary>
    public TwitterConnection (string connectionString, string rtk) {
      ConnectionString = connectionString;
      // On Mono the key checks here are skipped, and rtk_pass is set, so CheckLicense also does
      // nothing later.
      if (Type.GetType("Mono.Runtime") != null) {
        this.rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        // Validate can update daysLeft through ref. Any exception it throws is not caught here and
        // escapes the constructor.
        AssetPaths.LicenseKeyValidator.Validate(13 , typeof(TwitterConnection), rtk, ref daysLeft);
        this.rtk_pass = true;
      }
      else if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type keeps concurrent constructors from interleaving their
        // context swaps.
        lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new AssetPaths.RuntimeLicenseContext(); 
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            // The returned License is not stored, and an exception is caught and ignored. In that
            // case rtk_pass stays false and CheckLicense validates later.
            System.ComponentModel.LicenseManager.Validate(typeof(TwitterConnection), this);
          }catch(Exception){}
          finally {
            // Unlocking must come first, because setting LicenseManager.CurrentContext while it is
            // locked throws InvalidOperationException.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock); 
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // In design mode the result is kept. LicenseManager.Validate throws LicenseException if
        // the provider returns no license.
        this.license = System.ComponentModel.LicenseManager.Validate(typeof(TwitterConnection), this);
      }
    }
    

    /// <summary>
    /// Adding a handler attaches this connection to core as its logger. Removing any handler
    /// detaches the logger, even if other handlers remain in logHandlers.
    /// </summary>
    public event AssetPaths.ConnectionBase.CDataLogEventHandler Log { 
      add {logHandlers += value;
        core.AttachLogger(this); }
      remove { core.AttachLogger(null); 
        logHandlers -= value; 
      }
    }
    /// <summary>
    /// Stays -1 until a validator writes it through ref. CheckLicense reads it after the alternate
    /// validator runs.
    /// </summary>
    int daysLeft = -1;
    /// <summary>
    /// Once true, CheckLicense returns immediately, so validation happens at most once per instance
    /// after success.
    /// </summary>
    bool rtk_pass = false;
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("Twitter")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    public string RuntimeLicense {
      // A non-empty rtk is returned as is. Otherwise a key is requested from LicenseKeyValidator
      // and cached in rtk. The getter returns "" when no key comes back or the call throws.
      get { if (rtk != null && rtk.Length > 0) {return rtk;} else { int pos = 0; 
          try{ 
            rtk = AssetPaths.LicenseKeyValidator.Validate(13, typeof(TwitterConnection), ref pos);
          }catch(Exception) {} 
          return (rtk == null ? "" : rtk);
        }
      }
      // Null or empty leaves rtk unchanged. "-" is first stored and then cleared to null by the
      // second test, which makes "-" the way to reset the key.
      set{
        if(value != null && value.Length > 0)
          rtk = value;
        if(value == "-")
          rtk = null;      }
    }
		
    #region DbConnection
    /// <summary>
    /// OnConnectionStringChanging runs before the new text is parsed into connString. The parsed
    /// values reach core only in Open.
    /// </summary>
    public override string ConnectionString {
      get { return connString.ConnectionString; }
      set {OnConnectionStringChanging();
       
       connString.ConnectionString = value; }
    }
    public override int ConnectionTimeout {
      // The timeout is read from core, not from the parsed connString.
      get { return core.GetConnectionTimeout(); }
    }
    public override string Database {
      get { return ""; }
    }
    public override string DataSource {
      get { return "CData ADO.NET Provider for Twitter 2017"; }
    }
    /// <summary>
    /// Both providers' factory properties return the same TwitterProviderFactory.Instance.
    /// </summary>
    protected override System.Data.Common.DbProviderFactory DbProviderFactory { get { return ProviderFactory; } }
    public TwitterProviderFactory ProviderFactory { get { return TwitterProviderFactory.Instance; } }
    public override string ServerVersion {
      get { return "17.0.6634.0"; }
    }
    /// <summary>
    /// Derived from core.IsOpen alone, so only Open or Closed is ever reported.
    /// </summary>
    public override System.Data.ConnectionState State {
      get { return (core.IsOpen()) ? ConnectionState.Open : ConnectionState.Closed; }
    }
    /// <summary>
    /// Routes DbConnection.BeginTransaction to the typed overload below, so both entry points
    /// behave alike.
    /// </summary>
    protected override System.Data.Common.DbTransaction BeginDbTransaction(System.Data.IsolationLevel isolationLevel) {
      return BeginTransaction((IsolationLevel)isolationLevel);
    }
    #endregion

    /// <summary>
    /// Static, so the registration goes to AssetPaths.FunctionRegistry rather than to any one
    /// connection.
    /// </summary>
    public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
      AssetPaths.FunctionRegistry.Register(function);
    }

		/// <summary>
		/// With the SupportTransaction option off (the default passed is false), core is not
		/// touched and a TwitterTransaction without an isolation level is returned. With it on, the
		/// method opens the connection if needed, sets the isolation level before beginning, and
		/// wraps any failure.
		/// </summary>
		public TwitterTransaction BeginTransaction (System.Data.IsolationLevel isolationLevel) {
      if(AssetPaths.ProviderSettings.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if(State != ConnectionState.Open) 
            Open();
          core.SetIsolationLevel((int)isolationLevel);
          core.BeginTransaction();
        } catch (Exception ex) {
          throw AssetPaths.ProviderErrors.Wrap(ex);
        }

        return new TwitterTransaction(this, isolationLevel);
      } else {
        return new TwitterTransaction(this);
      }
    }

    public override void EnlistTransaction(System.Transactions.Transaction transaction) {}

    public override void ChangeDatabase(string databaseName) {}

    /// <summary>
    /// The old state is captured before base.Close, so StateChange fires only on a real transition;
    /// closing an already closed connection raises no event.
    /// </summary>
    public override void Close() {
      try {
        System.Data.ConnectionState oldState = State;
        base.Close();
        if(oldState != State) 
          OnStateChange(new StateChangeEventArgs(oldState, State));
      } catch(Exception ex) {
        throw AssetPaths.ProviderErrors.Wrap(ex);
      }
    }
    
    /// <summary>
    /// Both command factories return a command with empty text bound to this connection.
    /// </summary>
    protected override System.Data.Common.DbCommand CreateDbCommand() {
      return new TwitterCommand("", this);}

    public TwitterCommand CreateCommand() {
      return new TwitterCommand("", this); }

    /// <summary>
    /// An already open connection throws the code-200 error before the try block, so that error is
    /// not passed through Wrap.
    /// </summary>
    public override void Open() {
      if(core.IsOpen()) {
        throw AssetPaths.ProviderErrors.FromCode(200); }
      // Each setting is copied only when core returns null for it, so a value core already holds
      // is kept. For example, if core already has "60" for Timeout, connString.Timeout is not
      // applied.
      try {
        // Set internal connection properties
        if(core.GetConnectionProperty("AccountId") == null)
          core.SetConnectionProperty("AccountId", connString.AccountId.ToString());
        if(core.GetConnectionProperty("AutoCache") == null)
          core.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
        if(core.GetConnectionProperty("CacheConnection") == null)
          core.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
        if(core.GetConnectionProperty("CacheLocation") == null)
          core.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
        if(core.GetConnectionProperty("CacheMetadata") == null)
          core.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
        if(core.GetConnectionProperty("CacheProvider") == null)
          core.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
        if(core.GetConnectionProperty("CacheQueryResult") == null)
          core.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
        if(core.GetConnectionProperty("CallbackURL") == null)
          core.SetConnectionProperty("CallbackURL", connString.CallbackURL.ToString());
        if(core.GetConnectionProperty("FirewallPassword") == null)
          core.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
        if(core.GetConnectionProperty("FirewallPort") == null)
          core.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
        if(core.GetConnectionProperty("FirewallServer") == null)
          core.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
        if(core.GetConnectionProperty("FirewallType") == null)
          core.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
        if(core.GetConnectionProperty("FirewallUser") == null)
          core.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
        if(core.GetConnectionProperty("InitiateOAuth") == null)
          core.SetConnectionProperty("InitiateOAuth", connString.InitiateOAuth.ToString());
        if(core.GetConnectionProperty("Location") == null)
          core.SetConnectionProperty("Location", connString.Location.ToString());
        if(core.GetConnectionProperty("Logfile") == null)
          core.SetConnectionProperty("Logfile", connString.Logfile.ToString());
        if(core.GetConnectionProperty("MaxLogFileSize") == null)
          core.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
        if(core.GetConnectionProperty("MaxRateLimitDelay") == null)
          core.SetConnectionProperty("MaxRateLimitDelay", connString.MaxRateLimitDelay.ToString());
        if(core.GetConnectionProperty("OAuthAccessToken") == null)
          core.SetConnectionProperty("OAuthAccessToken", connString.OAuthAccessToken.ToString());
        if(core.GetConnectionProperty("OAuthAccessTokenSecret") == null)
          core.SetConnectionProperty("OAuthAccessTokenSecret", connString.OAuthAccessTokenSecret.ToString());
        if(core.GetConnectionProperty("OAuthClientId") == null)
          core.SetConnectionProperty("OAuthClientId", connString.OAuthClientId.ToString());
        if(core.GetConnectionProperty("OAuthClientSecret") == null)
          core.SetConnectionProperty("OAuthClientSecret", connString.OAuthClientSecret.ToString());
        if(core.GetConnectionProperty("OAuthSettingsLocation") == null)
          core.SetConnectionProperty("OAuthSettingsLocation", connString.OAuthSettingsLocation.ToString());
        if(core.GetConnectionProperty("Offline") == null)
          core.SetConnectionProperty("Offline", connString.Offline.ToString());
        if(core.GetConnectionProperty("Other") == null)
          core.SetConnectionProperty("Other", connString.Other.ToString());
        if(core.GetConnectionProperty("Password") == null)
          core.SetConnectionProperty("Password", connString.Password.ToString());
        if(core.GetConnectionProperty("PoolIdleTimeout") == null)
          core.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
        if(core.GetConnectionProperty("PoolMaxSize") == null)
          core.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
        if(core.GetConnectionProperty("PoolWaitTime") == null)
          core.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
        if(core.GetConnectionProperty("ProxyAuthScheme") == null)
          core.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
        if(core.GetConnectionProperty("ProxyAutoDetect") == null)
          core.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
        if(core.GetConnectionProperty("ProxyExceptions") == null)
          core.SetConnectionProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
        if(core.GetConnectionProperty("ProxyPassword") == null)
          core.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
        if(core.GetConnectionProperty("ProxyPort") == null)
          core.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
        if(core.GetConnectionProperty("ProxyServer") == null)
          core.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
        if(core.GetConnectionProperty("ProxySSLType") == null)
          core.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
        if(core.GetConnectionProperty("ProxyUser") == null)
          core.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
        if(core.GetConnectionProperty("PseudoColumns") == null)
          core.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
        if(core.GetConnectionProperty("Readonly") == null)
          core.SetConnectionProperty("Readonly", connString.Readonly.ToString());
        if(core.GetConnectionProperty("RTK") == null)
          core.SetConnectionProperty("RTK", connString.RTK.ToString());
        if(core.GetConnectionProperty("SearchTerms") == null)
          core.SetConnectionProperty("SearchTerms", connString.SearchTerms.ToString());
        if(core.GetConnectionProperty("SSLServerCert") == null)
          core.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
        if(core.GetConnectionProperty("StreamPageSize") == null)
          core.SetConnectionProperty("StreamPageSize", connString.StreamPageSize.ToString());
        if(core.GetConnectionProperty("StreamTimeout") == null)
          core.SetConnectionProperty("StreamTimeout", connString.StreamTimeout.ToString());
        if(core.GetConnectionProperty("SupportEnhancedSQL") == null)
          core.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
        if(core.GetConnectionProperty("Tables") == null)
          core.SetConnectionProperty("Tables", connString.Tables.ToString());
        if(core.GetConnectionProperty("Timeout") == null)
          core.SetConnectionProperty("Timeout", connString.Timeout.ToString());
        if(core.GetConnectionProperty("UseAppOnlyAuthentication") == null)
          core.SetConnectionProperty("UseAppOnlyAuthentication", connString.UseAppOnlyAuthentication.ToString());
        if(core.GetConnectionProperty("UseConnectionPooling") == null)
          core.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
        if(core.GetConnectionProperty("User") == null)
          core.SetConnectionProperty("User", connString.User.ToString());
        if(core.GetConnectionProperty("Verbosity") == null)
          core.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
        if(core.GetConnectionProperty("Views") == null)
          core.SetConnectionProperty("Views", connString.Views.ToString());

        // Undocumented properties are set unconditionally and after the listed ones, so they
        // override values core already had.
        foreach (KeyValuePair<string, string> pair in connString.UndocumentedProperties)
          core.SetConnectionProperty(pair.Key, pair.Value);
        
        // The state is captured before base.Open so StateChange fires only when the state actually
        // changes.
        System.Data.ConnectionState oldState = State;
        base.Open();
        if(oldState != State) {
          OnStateChange(new StateChangeEventArgs(oldState, State));
        }
      } catch (ArgumentException) {
        throw;
      }  catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw AssetPaths.ProviderErrors.Wrap(ex);
      }
    }
    
    /// <summary>
    /// Validation runs once per instance. The RTK connection setting is used only when no key was
    /// supplied earlier. With the alternate validator active, daysLeft from 1 to 30 sets
    /// core.trialLimit to 50: daysLeft 12 sets it, while 0, -1 or 45 do not.
    /// </summary>
    internal void CheckLicense() {
      if(!this.rtk_pass) {
        if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk))
          rtk = connString.RTK;
        if(AssetPaths.AlternateLicenseValidator.IsActive()) {
          AssetPaths.AlternateLicenseValidator.Validate(13, typeof(TwitterConnection), rtk, ref daysLeft); 
          if(daysLeft > 0 & daysLeft <= 30) {
            core.trialLimit = 50;
          }

        } else {
          AssetPaths.LicenseKeyValidator.Validate(13, typeof(TwitterConnection), rtk, ref daysLeft);
        }
        this.rtk_pass = true;
      }
    }

    /// <summary>
    /// Delegates to the base class's RetrieveLastResult.
    /// </summary>
    public Hashtable GetLastResult() {return RetrieveLastResult();}

    /// <summary>
    /// Tests the underlying connection.
    /// </summary>
    public void TestConnection() {RunConnectionTest(); }

    /// <summary>
    /// Goes through core.SetPropertyValue. Open uses core.SetConnectionProperty instead.
    /// </summary>
    public void SetConnectionProperty(string name, object value) {
      core.SetPropertyValue(name, value); }

    /// <summary>
    /// The no-argument form returns the Tables metadata collection.
    /// </summary>
    public override DataTable GetSchema() {
      return GetSchema(AssetPaths.DbMetaDataCollectionNames.Tables);}

    public override DataTable GetSchema(string collection) {
      return GetSchema(collection, null);}

    /// <summary>
    /// DbException passes through unchanged; any other failure from BuildSchema is wrapped.
    /// </summary>
    public override System.Data.DataTable GetSchema(string collection, string[] restrictions) {
      try {
        return BuildSchema(collection, restrictions);
      } catch (DbException) {
        throw;
      } 
      catch(Exception ex) {
        throw AssetPaths.ProviderErrors.Wrap(ex);
      }
    }
    
    /// <summary>
    /// With SupportTransaction off, this does nothing. With it on, the connection must be open; the
    /// code-201 error is raised inside the try block and is itself passed through Wrap.
    /// </summary>
    public virtual void CommitTransaction() {
      if(AssetPaths.ProviderSettings.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if(State != ConnectionState.Open) {
            throw AssetPaths.ProviderErrors.FromCode(201);}
          core.CommitTransaction();
        } catch (Exception ex) {
          throw AssetPaths.ProviderErrors.Wrap(ex);
        }
      }
    }

    /// <summary>
    /// Same rules as CommitTransaction: it does nothing when transactions are off and requires an
    /// open connection when they are on.
    /// </summary>
    public virtual void RollbackTransaction() {
      if(AssetPaths.ProviderSettings.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if(State != ConnectionState.Open) {
            throw AssetPaths.ProviderErrors.FromCode(201);}
          core.RollbackTransaction();
        } catch (Exception ex) {
          throw AssetPaths.ProviderErrors.Wrap(ex);
        }
      }
    }

    /// <summary>
    /// Parses the text into ConfigArguments and returns whatever ApplyConfig produces for it.
    /// </summary>
    public string Config(string config) {
      AssetPaths.ConfigArguments args = new AssetPaths.ConfigArguments(config);
      return ApplyConfig(args);
    }

    /// <summary>
    /// A null connection is ignored. Otherwise the connection's pooled connection is released from
    /// the shared pool.
    /// </summary>
    public static void ClearPool(TwitterConnection connection) {
      if(connection != null) {
        AssetPaths.ConnectionBase.ConnectionPool.ReleaseConn(connection.GetPooledConnection());
      }
    }
    
    /// <summary>
    /// Static; clears the shared pool through ConnectionBase.ConnectionPool.ClearAll.
    /// </summary>
    public static void ClearAllPools() {
      AssetPaths.ConnectionBase.ConnectionPool.ClearAll();
    }

    #region ICloneable
    /// <summary>
    /// The copy is built from the connection string and rtk only, so it runs its own licensing
    /// branch and starts with no Log handlers.
    /// </summary>
    public object Clone() {
      return new TwitterConnection(ConnectionString, rtk);
    }
    #endregion
 }
  #endregion

  #region TwitterConnectionExtraValues
  /// <summary>
  /// The LicenseProvider named by TwitterConnection's LicenseProviderAttribute; LicenseManager
  /// calls it during validation.
  /// </summary>
  internal sealed class TwitterConnectionExtraValues : LicenseProvider {
    /// <summary>
    /// A null context returns null. In runtime mode a saved key produces a license directly;
    /// otherwise the method tries to obtain and save a key, then returns a license built from null.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
      int pos = 0;
      AssetPaths.TwitterConnectionLicense license = null;

      if(null == context) {
        return null;
      } else if(context.UsageMode == LicenseUsageMode.Runtime) {
        // A saved key is turned into its bytes with a trailing NUL for the license. It is also
        // written into the instance's RuntimeLicense, which gives CheckLicense a key through rtk.
        // The cast assumes the instance is a TwitterConnection.
        string key = context.GetSavedLicenseKey(type, null);
        if(key != null) {
          license = new AssetPaths.TwitterConnectionLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
          TwitterConnection c = (TwitterConnection)instance;
          c.RuntimeLicense = key;
        }

        if (license != null) {
          return license;
        }
      }

      // Reached in design mode, or in runtime mode with no saved key. The key comes from whichever
      // validator is active, and any exception is caught and ignored.
      if (license == null) {
        string key = null;
        try {
          if (AssetPaths.AlternateLicenseValidator.IsActive()) {
            key = AssetPaths.AlternateLicenseValidator.RetrieveKey(1, type, ref pos); 
          } else {
            key = AssetPaths.LicenseKeyValidator.Validate(1, type, ref pos);
          }
        } catch(Exception) {}
        // Only a non-null key is saved into the context for this type.
        if(key != null) {
          context.SetSavedLicenseKey(type, key); 
        }
      }

      // Reached whether or not a key was found, so from here a non-null license is returned.
      return new AssetPaths.TwitterConnectionLicense(null);
    }
  }
  #endregion

  #region AboutTwitterConnectionTypeEditor
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutTwitterConnectionTypeEditor : AssetPaths.DbProviderServicesTypeEditor {
    /// <summary>
    /// Forwards to the base EditValue, adding the leading 0 argument.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return EditValue(0,context, provider, value);
    }
  }
#endregion
}
