/*
 * Ties a connection-string builder to the inherited base connection and runs license checks around
 * it. Assigning ConnectionString stores the text in connString. Open copies each named setting
 * from connString into the base's property store when the store has nothing for that key, adds the
 * undocumented properties, and then calls base.Open, raising StateChange if the state changed.
 * Construction handles licensing: under Mono it is skipped, an explicit runtime key goes straight
 * to HzO.v, and otherwise LicenseManager runs the nested license provider, while CheckLicense does
 * its own one-time pass guarded by rtk_pass. Transaction begin, commit and rollback do real work
 * only when the SupportTransaction config option is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using System.Transactions;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using brabetix;
using EvdeFen.Sql;
namespace System.Data.CData.DynamicsCRM {
    //CData .NET Data Provider Connection
    ///<summary>
    ///Type editor for the About property of the DynamicsCRMConnection class.
    ///</summary>
    [ComVisible(false)]
    public class AboutDynamicsCRMConnectionTypeEditor: brabetix.Htm {
        /// <summary>
        /// The editor arguments are passed on unchanged, with 0 in front, and whatever Q returns
        /// becomes the property's new value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return Q(0, context, provider, value);
        }
    }
    
    ///<summary>
    ///License provider for the DynamicsCRMConnection class.
    ///</summary>
    internal sealed class DynamicsCRMConnectionExtraValues : LicenseProvider {
        ///<summary>
        /// Gets the license in the specified context for an instance of the specified type.
        ///</summary>
        public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
            // daysLeft exists only to be passed by ref to the key lookups below; this method never
            // reads it afterwards.
            int daysLeft = 0;
            HzC defaultLicense = null;
            // With no context there is nowhere to read or save a key, so no license is returned.
            if (null == context) {
                return null;
            } else if (context.UsageMode == LicenseUsageMode.Runtime) {
                // At runtime a key saved in the context for this type wins: its default-encoding
                // bytes plus a trailing NUL build the license, and the same key is pushed onto the
                // connection through RuntimeLicense. The instance must be a DynamicsCRMConnection
                // or the cast throws.
                String runtimelic = context.GetSavedLicenseKey(type, null);
                if (runtimelic != null) {
                    defaultLicense = new HzC(Encoding.Default.GetBytes(runtimelic + "\0"));
                    DynamicsCRMConnection c = (DynamicsCRMConnection)instance;
                    c.RuntimeLicense = runtimelic;
                }
                if (defaultLicense != null) {
                    return defaultLicense;
                }
            } 
            // Reached in design mode, or at runtime when no key was saved. HzH.g() chooses which
            // lookup to use, and any exception from either is swallowed, so lic just stays null.
            if (defaultLicense == null) {
                String lic = null;
                try {
					if (HzH.g())
						lic = HzH.J(1, type, ref daysLeft);
					else
						lic = HzO.d(1, type, ref daysLeft);
                } catch (Exception) {
                }
                // A key that was found is saved in the context, so a later runtime call takes the
                // saved-key branch above.
                if (lic != null) {
                    context.SetSavedLicenseKey(type, lic);
                }
            }
            // Every path except a null context ends with a non-null license, so
            // LicenseManager.Validate gets a license back here even when no key was found.
            return new HzC(null);
        }
    }
    /// <summary>
    ///The DynamicsCRMConnection represents a connection to Dynamics CRM.
    ///</summary>
	[DesignerAttribute("System.Data.CData.DynamicsCRM.DynamicsCRMConnectionDesigner, System.Data.CData.DynamicsCRM.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	[ToolboxItem("System.Data.CData.DynamicsCRM.DynamicsCRMConnectionToolboxItem, System.Data.CData.DynamicsCRM.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
	[LicenseProvider(typeof(DynamicsCRMConnectionExtraValues))]
    public class DynamicsCRMConnection : brabetix.LO, System.Data.IDbConnection, IDisposable, ICloneable
    {
		/////<summary>
		//Reference to the runtime key.
		/////</summary>
		private string rtk;
		/// <summary>
		/// Holds the license that LicenseManager.Validate returns in the constructor's non-runtime
		/// branch.
		/// </summary>
		private License lob;
        /// <summary>
        /// Used as the key for LockContext and UnlockContext; only a caller passing this same
        /// object can unlock the context that the constructor locks.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Runs once, before the first instance is built or any static member is used.
        /// </summary>
        static DynamicsCRMConnection(){
            brabetix.JQ.g("en");
        }

        /////<summary>
		//Initializes a new instance of the DynamicsCRMConnection.
		/////</summary>
		public DynamicsCRMConnection() : this("") {}

        ~DynamicsCRMConnection() {

        }

		/////<summary>
		//Initializes a new instance of the DynamicsCRMConnection with the given settings.
		/////</summary>
        /////<param name="settings">The Dynamics CRM connection settings.</param>
		public DynamicsCRMConnection(DynamicsCRMConnectionStringBuilder settings) : this(settings.ConnectionString, null) {}
        /////<summary>
		//Initializes a new instance of the DynamicsCRMConnection with the given connection properties.
		/////</summary>
        /////<param name="settings">The Dynamics CRM connection settings.</param>
        /////<param name="rtk">The runtime license key.</param>
		public DynamicsCRMConnection(DynamicsCRMConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {}
		/////<summary>
		//Initializes a new instance of the DynamicsCRMConnection with the given connection string.
		/////</summary>
        /////<param name="connectionString">The Dynamics CRM connection string.</param>
		public DynamicsCRMConnection(string connectionString) : this(connectionString, null) {}

		        /// <summary>
		        /// Each instance gets its own builder. ConnectionString reads and writes it, Open
		        /// copies settings from it, and CheckLicense may read its RTK.
		        /// </summary>
		        internal DynamicsCRMConnectionStringBuilder connString = new DynamicsCRMConnectionStringBuilder();
		
		/// <summary>
		/// Becomes true under Mono, after an explicit key was passed to the constructor, or after
		/// CheckLicense has run; while it is true, CheckLicense does nothing.
		/// </summary>
		private bool rtk_pass = false;
                /// <summary>
                /// Starts at -1 and is filled by ref by the license calls; CheckLicense reads it to
                /// decide whether to set m.F.
                /// </summary>
                private int daysLeft = -1;

		/////<summary>
		//Initializes a new instance of the DynamicsCRMConnection with the given connection string.
		/////</summary>
        /////<param name="connectionString">The Dynamics CRM connection string.</param>
        /////<param name="rtk">The runtime license key.</param>
		public DynamicsCRMConnection(string connectionString, string rtk) : base() {
			// The connection string is stored before any license work, so connString already holds
			// it when CheckLicense later looks for an RTK there.
			ConnectionString = connectionString;

            // Type.GetType("Mono.Runtime") is non-null only on Mono. There every license step is
            // skipped, and CheckLicense is disabled as well.
            if (Type.GetType("Mono.Runtime") != null) {
                rtk_pass = true;
            } else {
			// An explicit key is stored on the instance and handed to HzO.v with code 74, and the
			// instance is then marked as passed.
			if (rtk != null) {
				this.rtk = rtk;
				HzO.v(74, typeof(DynamicsCRMConnection), rtk, ref daysLeft);
                    rtk_pass = true;
			} else {
                // With no explicit key at runtime, validation goes through LicenseManager under a
                // temporary context of type Htt.
                if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    bool lockTaken = false;
                    try {
                        // CurrentContext is shared process-wide, so threads swapping it are
                        // serialised on a monitor over typeof(LicenseManager). lockTaken makes
                        // sure Exit runs only if Enter actually took the lock.
                        System.Threading.Monitor.Enter(typeof(LicenseManager), ref lockTaken);
                        // The caller's context is kept so it can be put back in the finally block.
                        LicenseContext currentContext = LicenseManager.CurrentContext;
                        try {
                            // CurrentContext can only be replaced while it is unlocked, so it is
                            // set before LockContext; the lock then stops other code from changing
                            // it during Validate.
                            LicenseManager.CurrentContext = new brabetix.Htt();
                            LicenseManager.LockContext(licenseManagerLock);
                            // Any exception from Validate, such as a LicenseException, is
                            // swallowed here, so building a connection at runtime does not fail at
                            // this step.
                            LicenseManager.Validate(typeof(DynamicsCRMConnection), this);
                        } catch (Exception) {
                        } finally {
                            // The unlock must come first: setting CurrentContext while it is
                            // locked throws InvalidOperationException.
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = currentContext;
                        }
                    }
                    finally {
                        if (lockTaken) {
                            System.Threading.Monitor.Exit(typeof(LicenseManager));
                        }
                    }
                } else {
				// In design mode Validate is not wrapped, so a LicenseException propagates out of
				// the constructor; the returned license is kept in lob.
				lob = LicenseManager.Validate(typeof(DynamicsCRMConnection), this);
			}
		 }
                }
		}
		
		/////<summary>
		//Event for clientside tracing of protocol activity.
		/////</summary>		
		public event vJ Log {
			// A new handler is attached to the backing o event before this connection is passed to
			// m.P. Removing a handler passes null to m.P before detaching it.
			add { this.o += value;
				m.P(this);
			}
			remove { m.P(null);
				this.o -= value;
			}
		}
		/////<summary>
		//The runtime license key.
		/////</summary>
		[Browsable(false), Category("DynamicsCRM"), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
		    // A non-empty cached key is returned as is. Otherwise HzO.d is tried with code 74 and
		    // its result is cached, failures are swallowed, and null comes back as "".
		    get {
                int daysLeft = 0;
               if (this.rtk != null && this.rtk.Length > 0) {
                    return this.rtk;
                } else {
                    try {
                        this.rtk = HzO.d(74, typeof(DynamicsCRMConnection), ref daysLeft);
                    } catch (Exception) {
                    }
                    return this.rtk == null ? "" : this.rtk;
                }
            }
            // A null or empty value is ignored, so "" cannot clear the key. Only "-" resets it: it
            // is first stored and then replaced with null, so the getter looks the key up again.
            set {
                if (value != null && value.Length > 0) {
                    this.rtk = value;
                }
                if (value == "-") {
                    this.rtk = null;
                 }
            }
        }

		/////<summary>
		//Information about the component.
		/////</summary>
		[DefaultValue("CData ADO.NET Provider for Dynamics CRM 2017 - www.dataprovider.example")]
		[Editor(typeof(AboutDynamicsCRMConnectionTypeEditor), typeof(UITypeEditor))]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
        public string About { 
			// Always reports the same fixed text; assignments are discarded.
			get {
				return "CData ADO.NET Provider for Dynamics CRM 2017 [Build 6634]";
			} 
			set {} 
		}

		/// <summary>
		/// The product name and version reported to the base class are fixed strings.
		/// </summary>
		internal override string GetDataSourceProductName() {
			return "CData ADO.NET Provider for Dynamics CRM 2017";
		}

		internal override string GetDataSourceProductVersion() {
			return "17.0.6634.0";
		}

        /////<summary>
		//The connection string for establishing a connection.
		/////</summary>
		public override string ConnectionString {
			// Reads and writes go only through connString.
			get {
				return connString.ConnectionString;
			}
			set {
				// y() runs while connString still holds the previous string; the new value is
				// stored after it.
				y();
				connString.ConnectionString = value;
			}
		}
		
		/////<summary>
		//The connection timeout.
		/////</summary>
		public override int ConnectionTimeout { 
			// The timeout comes from m.Cn(), not from the connection string.
			get {
				return m.Cn();
			} 
		}
		/////<summary>
		//The database.
		/////</summary>
		public override string Database {
			// Always empty; ChangeDatabase below does nothing.
			get {
				return "";
			}
		}
		
		/////<summary>
		//The data source.
		/////</summary>
		public override string DataSource {
			get {
				return "CData ADO.NET Provider for Dynamics CRM 2017";
			}
		}

		/////<summary>
		//The provider factory.
		/////</summary>
		protected override DbProviderFactory DbProviderFactory {
			// Both factory properties return the same shared DynamicsCRMProviderFactory.Instance.
			get {
                DbProviderFactory p = ProviderFactory;
                return p;
			}
		}
		/////<summary>
		//The factory for this provider.
		/////</summary>
		public DynamicsCRMProviderFactory ProviderFactory {
			get {
				return DynamicsCRMProviderFactory.Instance;
			}
		}
		/////<summary>
		//The current version of CData ADO.NET Provider for Dynamics CRM 2017.
		/////</summary>
		public override string ServerVersion {
			get {
				return "17.0.6634.0";
			}
		}

		/////<summary>
		//The current state of the connection.
		/////</summary>
		public override ConnectionState State {
			get {
				// Only two states are ever reported: Open when m.e() is true and Closed otherwise.
				// Open uses the same test to reject a second open.
				return (m.e() ? ConnectionState.Open : ConnectionState.Closed);
			}
		}

		        /////<summary>
//Begins a database transaction.
/////</summary>
/////<returns>A DynamicsCRMTransaction object representing the new transaction.</returns>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) {
            // Forwards to the typed BeginTransaction, so the base DbConnection.BeginTransaction
            // gives the same result as the typed call.
            DbTransaction t = BeginTransaction(isolationLevel);
            return t;
        }

		/////<summary>
                //Globally registers a function with the connection.
                /////</summary>
		public static void RegisterFunction(IFunction function) {
			// The function goes to the static PG.A, not to this instance.
			PG.A(function);
		}

                
        /////<summary>
		//Begins a Dynamics CRM transaction.
		/////</summary>
/////<returns>A DynamicsCRMTransaction object representing the new transaction.</returns>
        public DynamicsCRMTransaction BeginTransaction(IsolationLevel isolationLevel) {
            // When SupportTransaction is false, which is also the result when it is unset, nothing
            // is sent and a transaction with no isolation level is returned. When it is true, the
            // connection is opened if needed, the isolation level is passed to m.t as an int, m.CX
            // runs, and any failure is rethrown through Htx.r.
            if (brabetix.HOv.S.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try {
                    if (State != ConnectionState.Open) {
                        Open();
                    }
                    
                    m.t((int)isolationLevel);
                    m.CX();
                } catch (Exception e) {
                    throw Htx.r(e);
                }
                return new DynamicsCRMTransaction(this, isolationLevel);
            } else {
            return new DynamicsCRMTransaction(this);
        }
        }

		/// <summary>
		/// Ambient System.Transactions transactions are accepted and ignored.
		/// </summary>
		public override void EnlistTransaction(Transaction transaction) {}
		/////<summary>
		//Changes the current database.
		/////</summary>
		/////<param name="databaseName">The new database name.</param>
		public override void ChangeDatabase(string databaseName) {
		}
		/////<summary>
		//Closes the connection.
		/////</summary>
		public override void Close() {
            // The state is captured before base.Close, so StateChange fires only on a real change,
            // such as Open to Closed; closing an already closed connection raises nothing.
            try {
                ConnectionState state = State;
                
                    base.Close();
                
                if (state != State) {
                    OnStateChange(new StateChangeEventArgs(state, State));
                }
			} catch (Exception e) {
				throw Htx.r(e);
			}
		}
 
         /////<summary>
         //Creates a Dynamics CRM command.
         /////</summary>
        /////<returns>A DynamicsCRMCommand object.</returns>
        protected override DbCommand CreateDbCommand() {
            // Both command factories return a command with empty text that is bound to this
            // connection.
            return new DynamicsCRMCommand("", this);
        }
		/////<summary>
		//Creates a Dynamics CRM command.
		/////</summary>
		/////<returns>A DynamicsCRMCommand object.</returns>
		public DynamicsCRMCommand CreateCommand() {
			return new DynamicsCRMCommand("", this);
		}
		
		/////<summary>
		//Initializes a connection to the Dynamics CRM Server based on the specified connection string.
		/////</summary>
		public override void Open() {
            // Opening a connection that is already open throws Htx.b(200) before any property is
            // copied.
            if (m.e()) {
                throw Htx.b(200);
            }
            try {
                // Every setting below follows the same rule: it is copied from connString as a
                // string only when m.b returns null for its key, and a non-null result leaves that
                // key untouched.
                if (m.b("AuthScheme") == null) {
                    m.SetConnectionProperty("AuthScheme", connString.AuthScheme.ToString());
                }
                
                if (m.b("AutoCache") == null) {
                    m.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
                }
                
                if (m.b("CacheConnection") == null) {
                    m.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
                }
                
                if (m.b("CacheLocation") == null) {
                    m.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
                }
                
                if (m.b("CacheMetadata") == null) {
                    m.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
                }
                
                if (m.b("CacheProvider") == null) {
                    m.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
                }
                
                if (m.b("CacheQueryResult") == null) {
                    m.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
                }
                
                if (m.b("CacheTolerance") == null) {
                    m.SetConnectionProperty("CacheTolerance", connString.CacheTolerance.ToString());
                }
                
                if (m.b("CallerId") == null) {
                    m.SetConnectionProperty("CallerId", connString.CallerId.ToString());
                }
                
                if (m.b("CRMVersion") == null) {
                    m.SetConnectionProperty("CRMVersion", connString.CRMVersion.ToString());
                }
                
                if (m.b("DefaultPrecision") == null) {
                    m.SetConnectionProperty("DefaultPrecision", connString.DefaultPrecision.ToString());
                }
                
                if (m.b("DeviceCredentialLocation") == null) {
                    m.SetConnectionProperty("DeviceCredentialLocation", connString.DeviceCredentialLocation.ToString());
                }
                
                if (m.b("DeviceCredentialPassword") == null) {
                    m.SetConnectionProperty("DeviceCredentialPassword", connString.DeviceCredentialPassword.ToString());
                }
                
                if (m.b("DeviceName") == null) {
                    m.SetConnectionProperty("DeviceName", connString.DeviceName.ToString());
                }
                
                if (m.b("DevicePassword") == null) {
                    m.SetConnectionProperty("DevicePassword", connString.DevicePassword.ToString());
                }
                
                if (m.b("FirewallPassword") == null) {
                    m.SetConnectionProperty("FirewallPassword", connString.FirewallPassword.ToString());
                }
                
                if (m.b("FirewallPort") == null) {
                    m.SetConnectionProperty("FirewallPort", connString.FirewallPort.ToString());
                }
                
                if (m.b("FirewallServer") == null) {
                    m.SetConnectionProperty("FirewallServer", connString.FirewallServer.ToString());
                }
                
                if (m.b("FirewallType") == null) {
                    m.SetConnectionProperty("FirewallType", connString.FirewallType.ToString());
                }
                
                if (m.b("FirewallUser") == null) {
                    m.SetConnectionProperty("FirewallUser", connString.FirewallUser.ToString());
                }
                
                if (m.b("IncludeCalculatedColumns") == null) {
                    m.SetConnectionProperty("IncludeCalculatedColumns", connString.IncludeCalculatedColumns.ToString());
                }
                
                if (m.b("InternetFacingDeployment") == null) {
                    m.SetConnectionProperty("InternetFacingDeployment", connString.InternetFacingDeployment.ToString());
                }
                
                if (m.b("Location") == null) {
                    m.SetConnectionProperty("Location", connString.Location.ToString());
                }
                
                if (m.b("Logfile") == null) {
                    m.SetConnectionProperty("Logfile", connString.Logfile.ToString());
                }
                
                if (m.b("MaxLogFileSize") == null) {
                    m.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
                }
                
                if (m.b("Offline") == null) {
                    m.SetConnectionProperty("Offline", connString.Offline.ToString());
                }
                
                if (m.b("OrganizationName") == null) {
                    m.SetConnectionProperty("OrganizationName", connString.OrganizationName.ToString());
                }
                
                if (m.b("Other") == null) {
                    m.SetConnectionProperty("Other", connString.Other.ToString());
                }
                
                if (m.b("Pagesize") == null) {
                    m.SetConnectionProperty("Pagesize", connString.Pagesize.ToString());
                }
                
                if (m.b("Password") == null) {
                    m.SetConnectionProperty("Password", connString.Password.ToString());
                }
                
                if (m.b("PoolIdleTimeout") == null) {
                    m.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
                }
                
                if (m.b("PoolMaxSize") == null) {
                    m.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
                }
                
                if (m.b("PoolWaitTime") == null) {
                    m.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
                }
                
                if (m.b("ProxyAuthScheme") == null) {
                    m.SetConnectionProperty("ProxyAuthScheme", connString.ProxyAuthScheme.ToString());
                }
                
                if (m.b("ProxyAutoDetect") == null) {
                    m.SetConnectionProperty("ProxyAutoDetect", connString.ProxyAutoDetect.ToString());
                }
                
                if (m.b("ProxyExceptions") == null) {
                    m.SetConnectionProperty("ProxyExceptions", connString.ProxyExceptions.ToString());
                }
                
                if (m.b("ProxyPassword") == null) {
                    m.SetConnectionProperty("ProxyPassword", connString.ProxyPassword.ToString());
                }
                
                if (m.b("ProxyPort") == null) {
                    m.SetConnectionProperty("ProxyPort", connString.ProxyPort.ToString());
                }
                
                if (m.b("ProxyServer") == null) {
                    m.SetConnectionProperty("ProxyServer", connString.ProxyServer.ToString());
                }
                
                if (m.b("ProxySSLType") == null) {
                    m.SetConnectionProperty("ProxySSLType", connString.ProxySSLType.ToString());
                }
                
                if (m.b("ProxyUser") == null) {
                    m.SetConnectionProperty("ProxyUser", connString.ProxyUser.ToString());
                }
                
                if (m.b("PseudoColumns") == null) {
                    m.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
                }
                
                if (m.b("QueryMethod") == null) {
                    m.SetConnectionProperty("QueryMethod", connString.QueryMethod.ToString());
                }
                
                if (m.b("QueryPassthrough") == null) {
                    m.SetConnectionProperty("QueryPassthrough", connString.QueryPassthrough.ToString());
                }
                
                if (m.b("Readonly") == null) {
                    m.SetConnectionProperty("Readonly", connString.Readonly.ToString());
                }
                
                // The RTK copied here is the same connString value that CheckLicense falls back on
                // when the instance has no key.
                if (m.b("RTK") == null) {
                    m.SetConnectionProperty("RTK", connString.RTK.ToString());
                }
                
                if (m.b("SSLCert") == null) {
                    m.SetConnectionProperty("SSLCert", connString.SSLCert.ToString());
                }
                
                if (m.b("SSLServerCert") == null) {
                    m.SetConnectionProperty("SSLServerCert", connString.SSLServerCert.ToString());
                }
                
                if (m.b("STSURL") == null) {
                    m.SetConnectionProperty("STSURL", connString.STSURL.ToString());
                }
                
                if (m.b("SupportEnhancedSQL") == null) {
                    m.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
                }
                
                if (m.b("Tables") == null) {
                    m.SetConnectionProperty("Tables", connString.Tables.ToString());
                }
                
                if (m.b("Timeout") == null) {
                    m.SetConnectionProperty("Timeout", connString.Timeout.ToString());
                }
                
                if (m.b("Url") == null) {
                    m.SetConnectionProperty("Url", connString.Url.ToString());
                }
                
                if (m.b("UseConnectionPooling") == null) {
                    m.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
                }
                
                if (m.b("UseDisplayNames") == null) {
                    m.SetConnectionProperty("UseDisplayNames", connString.UseDisplayNames.ToString());
                }
                
                if (m.b("UseNameForPicklistValue") == null) {
                    m.SetConnectionProperty("UseNameForPicklistValue", connString.UseNameForPicklistValue.ToString());
                }
                
                if (m.b("User") == null) {
                    m.SetConnectionProperty("User", connString.User.ToString());
                }
                
                if (m.b("UseSimpleNames") == null) {
                    m.SetConnectionProperty("UseSimpleNames", connString.UseSimpleNames.ToString());
                }
                
                if (m.b("Verbosity") == null) {
                    m.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
                }
                
                if (m.b("Views") == null) {
                    m.SetConnectionProperty("Views", connString.Views.ToString());
                }
                
                
                // Undocumented properties come after the named ones and skip the null check, so
                // each of them is always set.
                foreach (KeyValuePair<string,string> o in connString.UndocumentedProperties) {
                    m.SetConnectionProperty(o.Key, o.Value);
                }
                
                // Same before-and-after state comparison as Close; StateChange fires only if
                // base.Open changed the state.
                ConnectionState cs = State;
                    base.Open();
                if (cs != State) {
                    OnStateChange(new StateChangeEventArgs(cs, State));
                }
            } catch (ArgumentException) {
                throw;
            } catch (DbException) {
                throw;
            } catch (Exception ex) {
                throw Htx.r(ex);
            }
		}

		/// <summary>
		/// Runs at most once per instance. If the instance has no key but the connection string has
		/// an RTK, that RTK is used. On the HzH path, a daysLeft from 1 to 30 sets m.F to 50: 15
		/// sets it, while 0 or 31 leaves it unchanged.
		/// </summary>
		internal void CheckLicense() {
			if (!rtk_pass) {
				if (!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(this.rtk)) {
					this.rtk = connString.RTK;
				}
				if (HzH.g()) {
					HzH.i(74, typeof(DynamicsCRMConnection), rtk, ref daysLeft);
						if (daysLeft > 0 && daysLeft <= 30) {
							m.F = 50;
					}
				} else {
				HzO.v(74, typeof(DynamicsCRMConnection), rtk, ref daysLeft);
			}
                // The flag is set whichever branch ran, so the checks are not repeated on later
                // calls.
                rtk_pass = true;
            }
		}
               /////<summary>
//Returns the execution information of the last call.
/////</summary>
/////<returns>A hashtable containing the execution information.</returns>
        public Hashtable GetLastResult() {
			// Returns whatever O() produces, unchanged.
			return O();
		}
		
		/////<summary>
//Tests the connection.
/////</summary>
        public void TestConnection() {
			v();
		}
		
		/////<summary>
//Sets various connection properties.
/////</summary>
		public void SetConnectionProperty(string name, object value) {
			// Forwards the pair to m.w, which is not the m.SetConnectionProperty call that Open
			// uses.
			m.w(name, value);
		}
		
		/////<summary>
//Retrieves schema information from the Dynamics CRM provider.
/////</summary>
        /////<remarks>Utilize this special method to obtain schema information from the Dynamics CRM Provider.</remarks>
        /////<returns>A data table containing information on available Metadata collections.</returns>
		public override DataTable GetSchema() {
			// With no collection given, LG.E is requested; the single-argument overload passes
			// null restrictions.
			return GetSchema(brabetix.LG.E);
		}
		
		public override DataTable GetSchema(string collection) {
            return GetSchema(collection, null);
        }
		/////<summary>
//Retrieves schema information from the Dynamics CRM provider.
/////</summary>
        /////<param name="collection">The collection to retrieve the schema for.</param>
        /////<param name="restrictions">The restrictions to apply to the schema definition.</param>
        /////<returns>A data table containing the requested schema information.</returns>
		public override DataTable GetSchema(string collection, string[] restrictions) {
            // DbException passes through unchanged; anything else is wrapped through Htx.r.
            try {
                return e(collection, restrictions);
            } catch (DbException) {
                throw;
            } catch (Exception ex) {
                throw Htx.r(ex);
            }
        }
        ///<summary>
        ///Commits the database transaction.
        ///</summary>
		public virtual void CommitTransaction() {
            // When SupportTransaction is false this does nothing and does not fail, even on a
            // closed connection. When it is true, a closed connection throws Htx.b(201), which the
            // catch below then wraps through Htx.r.
            if (brabetix.HOv.S.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
            try {
                if (State != ConnectionState.Open) {
                    throw Htx.b(201);
                }
                
                m.CC();
            } catch (Exception e) {
                throw Htx.r(e);
                }
            }
        }
        ///<summary>
        ///Rolls back a transaction from a pending state.
        ///</summary>
		public virtual void RollbackTransaction() {
            // Follows the same rules as CommitTransaction, but calls m.Ce.
            if (brabetix.HOv.S.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
            try {
                if (State != ConnectionState.Open) {
                    throw Htx.b(201);
                }
                
                m.Ce();
            } catch (Exception e) {
                throw Htx.r(e);
                }
            }
        }
        ///<summary>
        ///Executes DynamicsCRM generic configuration commands.
        ///</summary>
        ///<returns>A string containing the result.</returns>
		/// <param name="config">The configuration command to execute.</param>
		public string Config(string config) {
			// The command text is wrapped in a CKQ, and the string that u returns is passed back.
			CKQ cfg = new CKQ(config);
                    return u(cfg);
                }
                /////<summary>
                //Releases a specific connection from the connection pool.
                /////</summary>
		/////<param name="connection">The connection to release.</param>
                public static void ClearPool(DynamicsCRMConnection connection) {
			// A null connection is ignored; otherwise connection.K() is passed to ReleaseConn on
			// the shared LO.E.
			if (connection != null) {
				LO.E.ReleaseConn(connection.K());
			}
		}
                /////<summary>
                //Releases all the connections from the connection pool.
                /////</summary>
                public static void ClearAllPools() {
			// Clears every entry of the shared LO.E, so it affects all connections.
			LO.E.ClearAll();
		}
		#region ICloneable Members

		/// <summary>
		/// The clone is rebuilt from the current connection string and key. A non-null rtk takes
		/// the explicit-key path in the constructor, while a null one repeats the LicenseManager
		/// validation.
		/// </summary>
		public object Clone() {
			return new DynamicsCRMConnection(ConnectionString, rtk);
		}

		#endregion
	}
}
