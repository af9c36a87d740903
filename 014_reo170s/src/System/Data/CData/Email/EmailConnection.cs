using System;
using System.Text;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using CData.Email;
using System.Threading;
namespace System.Data.CData.Email {
	/// <summary>
	/// The EmailConnection class represents the connection to the Email provider. This is the primary class of the ADO.NET Provider for Email and is all that is needed for accessing Email API data.
	/// </summary>
	[LicenseProvider(typeof(EmailConnectionExtraValues))]
	[ToolboxItem("System.Data.CData.Email.EmailConnectionToolboxItem, System.Data.CData.Email.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	[Designer("System.Data.CData.Email.EmailConnectionDesigner, System.Data.CData.Email.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]  
	public class EmailConnection : EmailCoreConnection, IDbConnection, IDisposable, ICloneable {
    private string rtk;
    private System.ComponentModel.License lob;
    private static readonly object licenseManagerLock = new Object();

		[DefaultValue("CData ADO.NET Provider for Email 2017 - www.cdata.example")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutEmailConnectionTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string About{
			get {
				return String.Format("CData ADO.NET Provider for Email 2017 [Build 6634]");
			}
			set {
			}
		}
		
		internal override string GetDataSourceProductName() {
		  return "CData ADO.NET Provider for Email 2017";
		}
		
		internal override string GetDataSourceProductVersion() {
		  return "17.0.6634.0";
		}

		/// <summary>
		/// Initializes settings to access Email databases.
		/// </summary>
		static EmailConnection() {
			// Runs once before any instance is created, so configuration is initialized with "en"
			// before the first connection exists.
			global::CData.Email.EmailConnectionConfiguration.Initialize("en");
		}
		
		/// <summary>
		/// Initializes a new EmailConnection class.
		/// </summary>
		public EmailConnection() : this("") {
		}
		
		/// <summary>
		/// Instance destructor method.
		/// </summary>
		~EmailConnection() {
		}
		
		/// <summary>
		/// Initializes a new EmailConnection class with the connection string specified in the ConnectionString property of the given EmailConnectionStringBuilder value.
		/// </summary>
		/// <param name="settings">The EmailConnectionStringBuilder containing the connection string for this EmailConnection.</param>
		public EmailConnection(EmailConnectionStringBuilder settings) : this(settings.ConnectionString, null) {
		}

		public EmailConnection(EmailConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
		}

		
		/// <summary>
		/// Initializes a new EmailConnection class using the given connection string.
		/// </summary>
		/// <param name="connectionString">The connection string to be used for the connection.</param>
		public EmailConnection(string connectionString) : this(connectionString, null) {
		}
		
		internal EmailConnectionStringBuilder connString = new EmailConnectionStringBuilder();
		
    private bool rtk_pass = false;
    /// <summary>
    /// -1 means no license check has filled in the remaining days yet.
    /// </summary>
    private int daysLeft = -1;
    public EmailConnection(string connectionString, string rtk) {
      // The connection string is assigned first so that later license steps can read settings such
      // as RTK from connString.
      ConnectionString = connectionString;

			if (Type.GetType("Mono.Runtime") != null) {
				rtk_pass = true;
				return;
			}
				if (rtk != null) {
					this.rtk = rtk;
					// An explicitly supplied key is checked immediately and marks the instance as
					// passed, so CheckLicense will not repeat the check.
					AssemblyLicenseCheck.runtimeKey(13, typeof(EmailConnection), rtk, ref daysLeft);
					rtk_pass = true;
				} else {
					if (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime){
            // LicenseManager's context is process-wide. Holding the monitor on its type while
            // swapping and locking the context keeps concurrent constructors from seeing each
            // other's temporary context.
            bool lockTaken = false;
            try{
              Monitor.Enter(typeof(System.ComponentModel.LicenseManager), ref lockTaken);
              LicenseContext licenseContext = System.ComponentModel.LicenseManager.CurrentContext;
              try {
                System.ComponentModel.LicenseManager.CurrentContext = new ProviderLicenseContext();
                System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                System.ComponentModel.LicenseManager.Validate(typeof(EmailConnection), this);
              }  catch (Exception ex) {
              }        
              finally {
                // Unlock must precede restoring CurrentContext, because the context cannot be
                // replaced while it is locked with licenseManagerLock.
                System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                // The caller's original license context is always put back, whether or not
                // validation succeeded.
                System.ComponentModel.LicenseManager.CurrentContext = licenseContext;
              } //try/catch
            }
            finally{
              // Exit only if Enter actually took the lock, so a failed Enter does not cause a
              // SynchronizationLockException.
              if (lockTaken){
                Monitor.Exit(typeof(System.ComponentModel.LicenseManager));
              }
            }
					} else {
						// Outside runtime usage mode, validation runs against the current context
						// directly without the swap above.
						lob = System.ComponentModel.LicenseManager.Validate(typeof(EmailConnection), this);
					} //if/else
				}//if/else
    }

		/// <summary>
		///Fires when the connection logs a message.
		/// </summary>
		new public event EmailCoreConnection.LogEventHandler Log
		{
			add
			{
				// Each added handler re-registers this connection as the internal log listener.
				logHandler += value;
				internalConnection.SetLogListener(this);
			}
			remove
			{
				internalConnection.SetLogListener(null);
				logHandler -= value;
			}
		}
		

		/// <summary>
		///Stores a runtime license.
		/// </summary>
		[Browsable(false)]
		[Category("Email")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense
		{
			get
			{ 
        // The key is fetched lazily on first read and cached in rtk. If the lookup throws, the
        // getter returns an empty string instead of null.
        if (rtk != null && rtk.Length > 0){
          return rtk;
        } else {
          try {
            int daysLeft = 0;
            rtk = AssemblyLicenseCheck.getLicenseKey(13, typeof(EmailConnection), ref daysLeft);
          } catch (Exception e) {}
          return rtk == null ? "" : rtk;
        }
			}
			set
			{
        // Null or empty values leave the stored key unchanged.
        if (value != null && value.Length > 0) {
          rtk = value;
        }
        // The single value "-" clears the stored key, so the next read looks it up again.
        if (value == "-") rtk = null;
      }
		}
		

		/// <summary>
		/// The connection string for Email.  <br />
		/// The connection string used to establish the initial connection. The exact connection string to use depends on the data source; for more information, please refer to the ConnectionString property of the EmailConnectionStringBuilder class.
		/// </summary>
		public override string ConnectionString{
			get {
				return (String) connString.ConnectionString;
			}
			set {
				// Any cached last-result data is discarded whenever the connection string changes.
				ClearLastResult();
				connString.ConnectionString = value;
			}
		}

		/// <summary>
		/// The time to wait while trying to establish a connection before terminating the attempt and generating an exception.
		/// </summary>
		public override int ConnectionTimeout{
			get {
			  return internalConnection.GetTimeout();
			}
		}

		/// <summary>
		/// The name of the current database after a connection is opened, or the database name specified in the connection string before the connection is opened.
		/// </summary>
		public override string Database{
			get {
				return "";
			}
		}

		/// <summary>
		/// The name of Email.
		/// </summary>
		public override string DataSource{
			get {
				return "CData ADO.NET Provider for Email 2017";
			}
		}

		/// <summary>
		/// The provider factory associated with the connection.
		/// </summary>
		protected override DbProviderFactory DbProviderFactory {
      get {
        return ProviderFactory;
      }
		}

		/// <summary>
		/// Returns the appropriate DbProviderFactory implementation.
		/// </summary>
		public EmailProviderFactory ProviderFactory {
			get {
				return EmailProviderFactory.Instance;
			}
		}

		/// <summary>
		/// The version of the CData ADO.NET Provider for Email 2017.
		/// </summary>
		public override string ServerVersion{
			get {
				return "17.0.6634.0";
			}
		}

		/// <summary>
		/// The current state of the connection.
		/// </summary>
		public override ConnectionState State{
			get {
        // Bitwise AND of Open with the chosen value yields Open when connected and Closed (zero)
        // otherwise, so no other ConnectionState flag is ever reported.
        return (ConnectionState.Open & (internalConnection.IsConnected() ? ConnectionState.Open : ConnectionState.Closed));  
			}
		}

		/// <summary>
		/// Starts a transaction.
		/// </summary>
		/// <returns>A EmailTransaction object representing the new transaction.</returns>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel){
			// Delegates to the public overload, so the transaction-support check also applies to
			// DbConnection.BeginTransaction.
			return BeginTransaction(isolationLevel);
		}
		/// <summary>
		/// Registers a function.
		/// </summary>
		/// <param name="function">User defined function.</param>
		public static new void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
			// The function is registered in a static registry shared by every connection in the
			// process.
			FunctionRegistry.Add(function);
		}

		/// <summary>
		/// Starts a transaction with a specified isolation level.
		/// </summary>
		/// <param name="isolationLevel">Specifies the isolation level for the transaction.</param>
		/// <returns>A EmailTransaction object representing the new transaction.</returns>
		public EmailTransaction BeginTransaction(IsolationLevel isolationLevel) {
			// When the configuration does not enable transactions, a plain EmailTransaction is
			// returned without opening the connection or contacting the server.
			if (ProviderConfiguration.Instance.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
				try {
					// Beginning a transaction opens a closed connection implicitly.
					if (this.State != ConnectionState.Open) {
						this.Open();
					}
					// The isolation level must be set before BeginTransaction so that it applies
					// to the new transaction.
					internalConnection.SetIsolationLevel((int) isolationLevel);
					internalConnection.BeginTransaction();
				} catch (Exception e) {
					throw EmailException.ExceptionWithConnection(e);
				}  
				return new EmailTransaction(this, isolationLevel);
			}
			return new EmailTransaction(this);
		}
		
		/// <summary>
		/// Enlists in the specified transaction as a distributed transaction.
		/// </summary>
		/// <param name="transaction">A reference to an existing System.Transactions.Transaction in which to enlist.</param>
		public override void EnlistTransaction(System.Transactions.Transaction transaction){
		}

		/// <summary>
		/// Changes the current database for an open Connection object.
		/// </summary>
		/// <param name="databaseName">The name of the database to use.</param>
		public override void ChangeDatabase(String databaseName) {
		} //ChangeDatabase
		
		/// <summary>
		/// Closes the connection to the database.
		/// </summary>
		public override void Close() {
			try {
        // As in Open, StateChange is raised only if base.Close actually changed the state.
        ConnectionState originalState = State;
				base.Close();
        if (originalState != State) OnStateChange(new StateChangeEventArgs(originalState, State));
			} catch (Exception e) {
				throw EmailException.ExceptionWithConnection(e);
			}
		}

		/// <summary>
		/// Creates and returns a command object associated with the connection.
		/// </summary>
		/// <returns>A EmailCommand object.</returns>
		protected override DbCommand CreateDbCommand() {
			DbCommand command = new EmailCommand("", this);
			return command;
		} //CreateDbCommand
		
		/// <summary>
		/// Creates and returns a EmailCommand object associated with the EmailConnection.
		/// </summary>
		/// <returns>A EmailCommand object.</returns>
		public new EmailCommand CreateCommand() {
			EmailCommand command = new EmailCommand("", this);
			return command;
		} //CreateCommand
    
		/// <summary>
		/// Opens a database connection with the property settings specified by the ConnectionString.
		/// </summary>
		public override void Open() {
			if (internalConnection.IsConnected()) {
				// Opening a connection that is already open fails with code 200 rather than being
				// ignored.
				throw EmailException.ExceptionWithCode(200);
			}
			try {
				// Each setting is copied from the connection string only when the internal
				// connection has no value for it yet. A value set earlier through
				// SetConnectionProperty therefore wins over the connection string.
				if (internalConnection.GetConnectionProperty("AutoCache") == null) internalConnection.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
				if (internalConnection.GetConnectionProperty("CacheConnection") == null) internalConnection.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
				if (internalConnection.GetConnectionProperty("CacheLocation") == null) internalConnection.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
				if (internalConnection.GetConnectionProperty("CacheMetadata") == null) internalConnection.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
				if (internalConnection.GetConnectionProperty("CacheProvider") == null) internalConnection.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
				if (internalConnection.GetConnectionProperty("CacheQueryResult") == null) internalConnection.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
				if (internalConnection.GetConnectionProperty("EmailService") == null) internalConnection.SetConnectionProperty("EmailService", connString.EmailService.ToString());
				if (internalConnection.GetConnectionProperty("FirewallPassword") == null) internalConnection.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
				if (internalConnection.GetConnectionProperty("FirewallPort") == null) internalConnection.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
				if (internalConnection.GetConnectionProperty("FirewallServer") == null) internalConnection.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
				if (internalConnection.GetConnectionProperty("FirewallType") == null) internalConnection.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
				if (internalConnection.GetConnectionProperty("FirewallUser") == null) internalConnection.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
				if (internalConnection.GetConnectionProperty("IncludeMessage") == null) internalConnection.SetConnectionProperty("IncludeMessage", connString.IncludeMessage.ToString());
				if (internalConnection.GetConnectionProperty("IsHTML") == null) internalConnection.SetConnectionProperty("IsHTML", connString.IsHTML.ToString());
				if (internalConnection.GetConnectionProperty("KeepAlive") == null) internalConnection.SetConnectionProperty("KeepAlive", connString.KeepAlive.ToString());
				if (internalConnection.GetConnectionProperty("ListMailboxes") == null) internalConnection.SetConnectionProperty("ListMailboxes", connString.ListMailboxes.ToString());
				if (internalConnection.GetConnectionProperty("Location") == null) internalConnection.SetConnectionProperty("Location", connString.Location.ToString());
				if (internalConnection.GetConnectionProperty("Logfile") == null) internalConnection.SetConnectionProperty("Logfile", connString.Logfile.ToString());
				if (internalConnection.GetConnectionProperty("MaxItems") == null) internalConnection.SetConnectionProperty("MaxItems", connString.MaxItems.ToString());
				if (internalConnection.GetConnectionProperty("MaxLogFileSize") == null) internalConnection.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
				if (internalConnection.GetConnectionProperty("Offline") == null) internalConnection.SetConnectionProperty("Offline", connString.Offline.ToString());
				if (internalConnection.GetConnectionProperty("Other") == null) internalConnection.SetConnectionProperty("Other", connString.Other.ToString());
				if (internalConnection.GetConnectionProperty("Password") == null) internalConnection.SetConnectionProperty("Password", connString.Password.ToString());
				if (internalConnection.GetConnectionProperty("PoolIdleTimeout") == null) internalConnection.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
				if (internalConnection.GetConnectionProperty("PoolMaxSize") == null) internalConnection.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
				if (internalConnection.GetConnectionProperty("PoolWaitTime") == null) internalConnection.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
				if (internalConnection.GetConnectionProperty("Port") == null) internalConnection.SetConnectionProperty("Port", connString.Port.ToString());
				if (internalConnection.GetConnectionProperty("Protocol") == null) internalConnection.SetConnectionProperty("Protocol", connString.Protocol.ToString());
				if (internalConnection.GetConnectionProperty("ProxyAuthScheme") == null) internalConnection.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
				if (internalConnection.GetConnectionProperty("ProxyAutoDetect") == null) internalConnection.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
				if (internalConnection.GetConnectionProperty("ProxyExceptions") == null) internalConnection.SetConnectionProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
				if (internalConnection.GetConnectionProperty("ProxyPassword") == null) internalConnection.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
				if (internalConnection.GetConnectionProperty("ProxyPort") == null) internalConnection.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
				if (internalConnection.GetConnectionProperty("ProxyServer") == null) internalConnection.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
				if (internalConnection.GetConnectionProperty("ProxySSLType") == null) internalConnection.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
				if (internalConnection.GetConnectionProperty("ProxyUser") == null) internalConnection.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
				if (internalConnection.GetConnectionProperty("PseudoColumns") == null) internalConnection.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
				if (internalConnection.GetConnectionProperty("Readonly") == null) internalConnection.SetConnectionProperty("Readonly", connString.Readonly.ToString());
				if (internalConnection.GetConnectionProperty("RTK") == null) internalConnection.SetConnectionProperty("RTK", connString.RTK.ToString());
				if (internalConnection.GetConnectionProperty("Server") == null) internalConnection.SetConnectionProperty("Server", connString.Server.ToString());
				if (internalConnection.GetConnectionProperty("SMTPPort") == null) internalConnection.SetConnectionProperty("SMTPPort", connString.SMTPPort.ToString());
				if (internalConnection.GetConnectionProperty("SMTPServer") == null) internalConnection.SetConnectionProperty("SMTPServer", connString.SMTPServer.ToString());
				if (internalConnection.GetConnectionProperty("SSLServerCert") == null) internalConnection.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
				if (internalConnection.GetConnectionProperty("SupportEnhancedSQL") == null) internalConnection.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
				if (internalConnection.GetConnectionProperty("Tables") == null) internalConnection.SetConnectionProperty("Tables", connString.Tables.ToString());
				if (internalConnection.GetConnectionProperty("Timeout") == null) internalConnection.SetConnectionProperty("Timeout", connString.Timeout.ToString());
				if (internalConnection.GetConnectionProperty("UIDMode") == null) internalConnection.SetConnectionProperty("UIDMode", connString.UIDMode.ToString());
				if (internalConnection.GetConnectionProperty("UseConnectionPooling") == null) internalConnection.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
				if (internalConnection.GetConnectionProperty("User") == null) internalConnection.SetConnectionProperty("User", connString.User.ToString());
				if (internalConnection.GetConnectionProperty("Verbosity") == null) internalConnection.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
				if (internalConnection.GetConnectionProperty("Views") == null) internalConnection.SetConnectionProperty("Views", connString.Views.ToString());
				// Unlike the named settings above, these extra properties are always written and
				// overwrite any value already present.
				foreach (KeyValuePair<string, string> property in connString.UndocumentedProperties) {
					internalConnection.SetConnectionProperty(property.Key, property.Value);
				}
        // The state is captured before and compared after base.Open, so StateChange fires only on
        // a real transition and never for a no-op.
        ConnectionState originalState = this.State;
				base.Open();
        if (originalState != State) OnStateChange(new StateChangeEventArgs(originalState, State));
			} catch (ArgumentException ae) {
				throw;
			} catch (DbException dbe) {
				throw;
			} catch (Exception e) {
				throw EmailException.ExceptionWithConnection(e);
			}
		}
		
		internal void CheckLicense()
		{
      // The check runs at most once per instance. rtk_pass stays false until a check completes
      // without throwing.
      if (!rtk_pass)
      {
        // The RTK from the connection string is used only when no key was supplied through the
        // constructor or the RuntimeLicense property.
        if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk))
          rtk = connString.RTK;
        if (LicensePolicy.LicensePolicyEnabled())
        {
			LicensePolicy.runtimeKey(13, typeof(EmailConnection), rtk, ref daysLeft);
			// Only a positive count of 30 days or fewer sets DemoDelay to 50. Zero, negative or
			// larger values leave it unchanged.
			if (daysLeft > 0 && daysLeft <= 30)
            {
                internalConnection.DemoDelay = 50;
            }
        }
        else
        {
          AssemblyLicenseCheck.runtimeKey(13, typeof(EmailConnection), rtk, ref daysLeft);
        }
        rtk_pass = true;
      } 
		}
		/// <summary>
		/// Returns a Hashtable describing the last operation executed in the EmailConnection.
		/// </summary>
		/// <returns>A Hashtable describing the last operation executed in the EmailConnection.</returns>
		public Hashtable GetLastResult() {
			return GetLastResultTable();
		}
		
		/// <summary>
		/// Tests whether a connection can be made using the current connection properties. 
		/// </summary>
		public void TestConnection(){
			TestConnectionInternal();			
		}
	
		/// <summary>
		/// Updates the value of connection property specified in the "name" parameter with the value in the "value" parameter.
		/// </summary>
		/// <param name="name">The name of the connection property to be modified.</param>
		/// <param name="value">The value used to update the value of the connection parameter specified in the "name" parameter.</param>
		public void SetConnectionProperty(string name, object value) {
			// Properties set here take precedence over connection-string values when Open fills in
			// defaults.
			internalConnection.SetProperty(name, value);
		}
    
		/// <summary>
		/// Returns schema information for the data source of this EmailConnection.
		/// </summary>
		/// <returns>A DataTable that contains schema information.</returns>
		public override DataTable GetSchema() {
			// With no argument, the list of available metadata collections is returned.
			return GetSchema(SchemaCollectionNames.MetaDataCollections);
		}
		
		/// <summary>
		/// Returns schema information for the data source of this EmailConnection using the specified string for the schema name.
		/// </summary>
		/// <param name="collection">Specifies the name of the schema to return.</param>
		/// <returns>A DataTable that contains schema information.</returns>
		public override DataTable GetSchema(string collection) {
			return GetSchema(collection, null);
		}
		
		/// <summary>
		/// Returns schema information for the data source of this EmailConnection using the specified string for the schema name.
		/// </summary>
		/// <param name="collection">Specifies the name of the schema to return. Should be one of the values returned from GetSchema().MetaDataCollections .</param>
		/// <param name="restrictions">Specifies a set of restriction values for the requested schema. Must be one of {String Catalog, String Owner, String Table, String ColumnName}. Available restrictions per schema are available from GetSchema().Restrictions </param>
		/// <returns>A DataTable that contains schema information.</returns>
		public override DataTable GetSchema(string collection, string[] restrictions) {
			try {
				// DbException passes through unchanged; any other failure is wrapped with
				// connection details.
				return GetSchemaInternal(collection, restrictions);
			} catch (DbException dbe) {
				throw;
			} catch (Exception e) {
				throw EmailException.ExceptionWithConnection(e);
			}
		}
		
		/// <summary>
		/// Commits a transaction.
		/// </summary>
		public virtual void CommitTransaction() {
			// When transactions are not enabled, commit does nothing and never fails.
			if (ProviderConfiguration.Instance.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
				try {
					// Commit requires an open connection. The code 201 error thrown here is also
					// passed through ExceptionWithConnection by the catch below.
					if (this.State != ConnectionState.Open) {
						throw EmailException.ExceptionWithCode(201);
					}
					internalConnection.Commit();
				} catch (Exception e) {
					throw EmailException.ExceptionWithConnection(e);
				}
			}
		}
    
		/// <summary>
		/// Rolls back a transaction.
		/// </summary>
		public virtual void RollbackTransaction() {
			if (ProviderConfiguration.Instance.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
				try {
					// Same open-connection rule as CommitTransaction, with the same wrapping of
					// the code 201 error.
					if (this.State != ConnectionState.Open) {
						throw EmailException.ExceptionWithCode(201);
					}
					internalConnection.Rollback();
				} catch (Exception e) {
					throw EmailException.ExceptionWithConnection(e);
				}
			}
		}
		
		/// <summary>
		/// Executes a configuration command.
		/// </summary>
		/// <param name="config">The command to execute.</param>
		public string Config(string config) {
			ConfigurationRequest request = new ConfigurationRequest(config);			
			return Config_(request);
		}

		/// <summary>
		/// Releases the provided (or static) connector in the provided pool.
		/// </summary>
		/// <param name="connection">Connection to release.</param>
		public static new void ClearPool(EmailConnection connection) {
      // A null connection is ignored. Otherwise only that connection's internal connector is
      // released from the shared pool.
      if(connection != null) global::CData.Email.EmailCoreConnection.pool.ReleaseConn(connection.GetInternalConnection());
		}
		
		/// <summary>
		/// Releases all connectors in all pools.
		/// </summary>
		public static new void ClearAllPools() {
			// Affects the static pool shared by every EmailConnection in the process.
			global::CData.Email.EmailCoreConnection.pool.ClearAll();
		}
		
		/// <summary>
		/// Returns a clone of this connection.
		/// </summary>
		/// <returns>A clone of this connection.</returns>
		public object Clone(){
			// The clone copies the connection string and runtime key but not the open state, event
			// handlers or properties set through SetConnectionProperty.
			return new EmailConnection(ConnectionString,rtk);
		}
	}
	
	/// <summary>
	/// Provides the values for the licensing context to allow for storing of the license as a value.
	/// </summary>
	internal sealed class EmailConnectionExtraValues : System.ComponentModel.LicenseProvider {
    /// <summary>
    /// Returns null when there is no context. Otherwise it always returns a license, either one
    /// built from a saved key or an empty AssemblyLicense.
    /// </summary>
    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      int daysLeft = 0;
      AssemblyLicense chk = null;
      if (null == context) return null;
      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // At runtime a key saved into the license context takes precedence. It is also pushed into
        // the connection's RuntimeLicense.
        string licenseKey = context.GetSavedLicenseKey(type, null);
        if (licenseKey != null) {
          // The key bytes are NUL-terminated with the system default encoding before being passed
          // to AssemblyLicense.
          chk = new AssemblyLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
          EmailConnection con = (EmailConnection)instance;
          con.RuntimeLicense = licenseKey;  
        }
        if (chk != null) return chk;
      }
      if (chk == null) {
        string licenseKey = null;
				try {
					if (LicensePolicy.LicensePolicyEnabled()) {
						licenseKey = LicensePolicy.localKey(1, type, ref daysLeft);
					} else {
						licenseKey = AssemblyLicenseCheck.getLicenseKey(1, type, ref daysLeft);
					}
        } catch (Exception e) {}
				// A key found at this point is saved into the context so that a later runtime
				// GetLicense call can pick it up.
				if(licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
      }

      return new AssemblyLicense(null);
    }
	}
	/// <summary>
	/// Type editor for the About property.
	/// </summary>
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class AboutEmailConnectionTypeEditor : AboutTypeEditor {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      // The first argument 0 is passed straight to BaseEdit.
      return BaseEdit(0, context, provider, value);
		}
	}
}
