/*
 * Implements an ADO.NET connection for an Access provider on top of a generic base connection
 * class. Settings live in a connection-string builder, and the work is forwarded to an inner
 * connection object returned by GetConnection. The constructor stores the connection string and
 * then runs a license check; its path depends on the runtime, on whether an explicit runtime key
 * was given, and on the LicenseManager usage mode. CheckLicense finishes that check later if the
 * constructor did not. Open copies builder settings into the inner connection and raises
 * StateChange when the state flips, and the transaction calls act only when the SupportTransaction
 * option is true.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data.Common;
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Data;
using global::System.Drawing;
using global::System.Drawing.Design;
using ProviderCore;
using global::System.IO;
using global::System.Runtime.InteropServices;
using global::System.Security;
using global::System.Text;
using global::System.Threading;
using global::System.Windows.Forms;
using global::EvdeFen.Sql;
using global::System.Transactions;
using global::System.Resources;
using System.Data.SqlTypes;

namespace System.Data.CData.Access
{
    /// <summary>
    /// The designer types are named by assembly-qualified string, so they load from a separate
    /// designer assembly. The license provider attribute makes LicenseManager.Validate use
    /// AccessConnectionExtraValues for this type.
    /// </summary>
    [ToolboxItem("System.Data.CData.Access.AccessConnectionToolboxItem, System.Data.CData.Access.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    [Designer("System.Data.CData.Access.AccessConnectionDesigner, System.Data.CData.Access.Designer, Version=17.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
    [global::System.ComponentModel.LicenseProviderAttribute(typeof(AccessConnectionExtraValues))]
    public class AccessConnection : CDataConnection<AccessCommand>, IDbConnection, IDisposable, ICloneable
    {
        /// <summary>
        /// Runtime key. It can be set by the constructor or the RuntimeLicense setter, or copied
        /// from the connection string's RTK in CheckLicense, and Clone passes it on.
        /// </summary>
        private string rtk;

        /// <summary>
        /// Runs once per application domain, before any instance is built, so provider messages are
        /// ready for the first exception.
        /// </summary>
        static AccessConnection()
        {
            AccessProviderMessages.Initialize("en");
        }

        /// <summary>
        /// Passes an empty connection string and a null key to the main constructor, so the license
        /// check there takes one of its branches that do not use a key.
        /// </summary>
        public AccessConnection() : this("")
        {
        }

        ~AccessConnection()
        {
        }

        // Constructor with settings.
        public AccessConnection(AccessConnectionStringBuilder settings) : this(settings.ConnectionString, null) { }

        // Constructor with settings and a RTK.
        public AccessConnection(AccessConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) { }

        /// <summary>
        /// Chains to the main constructor with no runtime key.
        /// </summary>
        public AccessConnection(string connectionString) : this(connectionString, null) { }

        /// <summary>
        /// The getter returns a fixed build string and the setter discards any value. The property
        /// grid can show the text while the editor opens the About dialog.
        /// </summary>
        [DefaultValue("CData ADO.NET Provider for Access 2017 - www.vendor.example")]
        [ParenthesizePropertyName(true)]
        [Description("Information about the component. Click to visit the product web page.")]
        [Editor(typeof(AboutAccessConnectionTypeEditor), typeof(UITypeEditor))]
        public string About
        {
            get
            {
                var value = "CData ADO.NET Provider for Access 2017 [Build 6634]";
                return value;
            }

            set
            {
            }
        }

        // Used as connection info.
        internal override string GetDataSourceProductName()
        {
            var value = "CData ADO.NET Provider for Access 2017";
            return value;
        }

        // Used as connection info.
        internal override string GetDataSourceProductVersion()
        {
            var value = "17.0.6634.0";
            return value;
        }

        /// <summary>
        /// Holds every connection setting. ConnectionString reads and writes it, and Open copies
        /// its typed properties into the inner connection.
        /// </summary>
        internal AccessConnectionStringBuilder connString = new AccessConnectionStringBuilder();

        /// <include file='docs.xml' path='docs/events[@name="Log"]/*'/>'
        public event Log Log
        {
            // Adds the handler first, then registers this connection as the inner connection's log
            // listener so log data reaches OnLog.
            add
            {
                // A connection or command can register to receive log data, but not both.
                OnLog += value;
                GetConnection().SetLogListener(this);
            }

            remove
            {
                // Clears the inner connection's listener before removing the handler.
                GetConnection().SetLogListener(null);
                OnLog -= value;
            }
        }

        [global::System.ComponentModel.DefaultValue("")]
        [global::System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [global::System.ComponentModel.Category("Access")]
        [global::System.ComponentModel.Browsable(false)]
        [global::System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
        public string RuntimeLicense {
            // Returns a cached non-empty key at once. Otherwise it asks LicenseHandler for a key
            // and caches the result; any exception is swallowed and a null key comes back as "".
            get {
                try {
                  if(rtk != null && rtk.Length > 0)
                    return rtk;
                  
                  int licType = 0;
                  rtk = LicenseHandler.GetRuntimeLicenseKey(15, typeof(AccessConnection), ref licType);
                }
                catch (Exception ex) { }

                return rtk == null ? "" : rtk;
              }
            // Null or empty values are ignored. The value "-" first sets rtk to "-" and then to
            // null by the next check, which clears the key.
            set {
              if(value != null && value.Length > 0)
                this.rtk = value;
              if(value == "-")
                this.rtk = null;
            }
        }

        /// <summary>
        /// Becomes true once a license check has passed, and CheckLicense does nothing after that.
        /// daysLeft stays -1 until a check fills it by ref.
        /// </summary>
        bool rtk_pass = false;
        int daysLeft = -1;
        // Main constructor.
        public AccessConnection(string connectionString, string rtk) : base()
        {
            ConnectionString = connectionString;

            if(Type.GetType("Mono.Runtime") != null) {
              rtk_pass = true;
            } else if(rtk != null) {
                this.rtk = rtk;
                // Checks the explicit key and records the days left. If the check throws, the
                // constructor fails before rtk_pass is set.
                LicenseHandler.CheckWinRuntime(15, typeof(AccessConnection), rtk, ref daysLeft);
                rtk_pass = true;
            } else if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                // Locking on the LicenseManager type makes concurrent constructors swap the shared
                // license context one at a time. LockContext stops other code from changing it
                // during Validate.
                lock (typeof(LicenseManager)) {
                  var currentContext = LicenseManager.CurrentContext;
                  try {
                    LicenseManager.CurrentContext = new CDataRuntimeLicenseContext();
                    LicenseManager.LockContext(licenseManagerLock);
                    LicenseManager.Validate(typeof(AccessConnection), this);
                  }
                  catch (Exception ex) { } // In case a suppressing license context was used
                  finally {
                    LicenseManager.UnlockContext(licenseManagerLock);
                    LicenseManager.CurrentContext = currentContext;
                  }
                }
            }
            else {
                // At design time the License returned by Validate is kept in lob; here validation
                // failures are not caught.
                this.lob = LicenseManager.Validate(typeof(AccessConnection), this);
            }
        }

        /// <summary>
        /// The same object must be passed to LockContext and UnlockContext; a different one would
        /// not release the lock.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();
        private License lob = null;

        /// <summary>Get or set the connection string.</summary>
        /// <exception cref="InvalidOperationException">
        /// Only settable when not open.
        /// </exception>
        public override string ConnectionString {
            get {
                string value = connString.ConnectionString;
                return value;
            }
            // EnsureConfigurable runs before the builder changes, so an open connection throws
            // (per the documented InvalidOperationException) and the stored string stays as it
            // was.
            set { // disallow while open
                EnsureConfigurable();
                connString.ConnectionString = value;
            }
        }

        /// <summary>Gets the number of seconds to wait for the host to connect before failing.</summary>
        /// <value>A number of seconds.</value>
        public override int ConnectionTimeout {
            // Read from the inner connection, not from the builder.
            get {
                var value = GetConnection().GetConnectionTimeout();
                return value;
            }
        }

        /// <summary>A Database value; always empty.</summary>
        public override string Database {
            get {
                string value = "";
                return value;
            }
        }

        // DataSource used as identifier of the Provider.
        public override string DataSource {
            get {
                string value = "CData ADO.NET Provider for Access 2017";
                return value;
            }
        }

        // Used as component type.
        protected override System.Data.Common.DbProviderFactory DbProviderFactory {
            // Returns the shared AccessProviderFactory singleton through the typed ProviderFactory
            // property.
            get {
                System.Data.Common.DbProviderFactory value = ProviderFactory;
                return value;
            }
        }

        public AccessProviderFactory ProviderFactory {
            get {
                AccessProviderFactory value = AccessProviderFactory.Instance;
                return value;
            }
        }

        /// <summary>Gets a string that represents the version of the server to which the object is connected.</summary>
        /// <value>The version of the provider.</value>
        public override string ServerVersion {
            get {
                var value = "17.0.6634.0";
                return value;
            }
        }

        /// <summary>Indicates the state of the <see cref="AccessConnection">Connection</see>.</summary>
        /// <value>A <see cref="System.Data.ConnectionState">ConnectionState</see> value.</value>
        public override ConnectionState State {
            // Only Open or Closed can be reported, depending on whether the inner connection
            // reports itself connected.
            get {
                ConnectionState value = GetConnection().IsConnected() ? ConnectionState.Open : ConnectionState.Closed;
                return value;
            }
        }

        // Used when a DbTransaction is needed (instead of the specific one).
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // Returns the typed AccessTransaction as a DbTransaction, so the generic and typed
            // entry points share one code path.
            var value = BeginTransaction(isolationLevel);
            return value;
        }

        /// <include file='docs.xml' path='docs/method[@name="RegisterFunction"]/*'/>
        public static void RegisterFunction(IFunction function)
        {
            // Static, so the function goes into the shared Functions registry and is not tied to
            // one connection.
            Functions.RegisterFunction(function);
        }

        /// <summary>
        /// When SupportTransaction is true, it opens the connection if needed and passes the
        /// isolation level as its enum integer. For example, Serializable goes in as 1048576. It
        /// then begins the transaction, and any failure is wrapped by ExceptionHandler.
        /// </summary>
        public AccessTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            AccessTransaction value;

            if (Options.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try
                {
                    if (State != ConnectionState.Open)
                    {
                        Open();
                    }

                    GetConnection().SetTransactionIsolation((int)isolationLevel);
                    GetConnection().BeginTransaction();
                }
                catch (Exception ex)
                {
                    throw ExceptionHandler.ProcessException(ex);
                }

                value = new AccessTransaction(this, isolationLevel);
            } else {
                // With transactions unsupported, it returns a transaction built without an
                // isolation level. The inner connection is not touched and the connection is not
                // opened.
                value = new AccessTransaction(this);
            }

            return value;
        }

        /// <exclude />
        /// <include file='docs.xml' path='docs/method[@name="EnlistTransaction"]/*'/>
        public override void EnlistTransaction(Transaction transaction)
        {
        }

        /// <include file='docs.xml' path='docs/method[@name="ChangeDatabase"]/*'/>
        public override void ChangeDatabase(string databaseName)
        {
        }

        /// <include file='docs.xml' path='docs/method[@name="Close"]/*'/>
        public override void Close()
        {
            try
            {
                // The state is captured before base.Close. StateChange is raised only if it
                // changed, so closing a closed connection raises nothing.
                ConnectionState state = State;
                base.Close();
                if (state != State)
                {
                    OnStateChange(new StateChangeEventArgs(state, State));
                }
            }
            catch (Exception ex)
            {
                throw ExceptionHandler.ProcessException(ex);
            }
        }

        // Used as the default.
        protected override DbCommand CreateDbCommand()
        {
            // Both factory methods create commands with empty text bound to this connection.
            // CreateCommand hides the base method to return the typed command.
            DbCommand value = new AccessCommand("", this);
            return value;
        }

        /// <include file='docs.xml' path='docs/method[@name="CreateCommand"]/*'/>
        public new AccessCommand CreateCommand()
        {
            AccessCommand value = new AccessCommand("", this);
            return value;
        }

        /// <include file='docs.xml' path='docs/method[@name="Open"]/*'/>
        /// <exception cref="AccessException">
        /// Already open, or a connection-level error occurred while opening the connection.
        /// </exception>
        // Start using the connection.
        public override void Open()
        {
            // Fails with the exception built from code 200 when already connected, before any
            // property is copied.
            if (GetConnection().IsConnected())
            {
                throw ExceptionHandler.CreateException(200);
            }

            try
            {
                // Only properties still null on the inner connection are filled from the builder,
                // each as its ToString text. A property that already has a value keeps it, even if
                // the builder now differs.
                if (GetConnection().GetConnectionProperty("DataSource") == null) {
                    GetConnection().SetConnectionProperty("DataSource", connString.DataSource.ToString());
                }
                if (GetConnection().GetConnectionProperty("Location") == null) {
                    GetConnection().SetConnectionProperty("Location", connString.Location.ToString());
                }
                if (GetConnection().GetConnectionProperty("Logfile") == null) {
                    GetConnection().SetConnectionProperty("Logfile", connString.Logfile.ToString());
                }
                if (GetConnection().GetConnectionProperty("MaxLogFileSize") == null) {
                    GetConnection().SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
                }
                if (GetConnection().GetConnectionProperty("Offline") == null) {
                    GetConnection().SetConnectionProperty("Offline", connString.Offline.ToString());
                }
                if (GetConnection().GetConnectionProperty("Other") == null) {
                    GetConnection().SetConnectionProperty("Other", connString.Other.ToString());
                }
                if (GetConnection().GetConnectionProperty("PoolIdleTimeout") == null) {
                    GetConnection().SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
                }
                if (GetConnection().GetConnectionProperty("PoolMaxSize") == null) {
                    GetConnection().SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
                }
                if (GetConnection().GetConnectionProperty("PoolWaitTime") == null) {
                    GetConnection().SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
                }
                if (GetConnection().GetConnectionProperty("RTK") == null) {
                    GetConnection().SetConnectionProperty("RTK", connString.RTK.ToString());
                }
                if (GetConnection().GetConnectionProperty("SupportEnhancedSQL") == null) {
                    GetConnection().SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
                }
                if (GetConnection().GetConnectionProperty("Tables") == null) {
                    GetConnection().SetConnectionProperty("Tables", connString.Tables.ToString());
                }
                if (GetConnection().GetConnectionProperty("UseConnectionPooling") == null) {
                    GetConnection().SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
                }
                if (GetConnection().GetConnectionProperty("Verbosity") == null) {
                    GetConnection().SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
                }
                if (GetConnection().GetConnectionProperty("Views") == null) {
                    GetConnection().SetConnectionProperty("Views", connString.Views.ToString());
                }
                // Undocumented builder properties are set without the null check and after the
                // typed ones, so the same name here overwrites a value set above.
                foreach (var pair in connString.UndocumentedProperties) {
                    GetConnection().SetConnectionProperty(pair.Key, pair.Value);
                }

                // The state before base.Open is compared with the state after, so StateChange
                // fires only on a real transition.
                ConnectionState state = State;
                base.Open();
                if (state != State)
                {
                    OnStateChange(new StateChangeEventArgs(state, State));
                }
            }
            catch (ArgumentException)
            {
                throw; // all other exceptions should already have been handled earlier in the call chain
            }
            catch (DbException)
            {
                throw; // all other exceptions should already have been handled earlier in the call chain
            }
            catch (Exception ex)
            {
                throw ExceptionHandler.ProcessException(ex);
            }
        }

        // This only has to be called once per connection.
        internal void CheckLicense()
        {
            // Skipped once rtk_pass is true. A connection-string RTK is used only when no key is
            // held yet.
            if (!rtk_pass)
            {
                if(!string.IsNullOrEmpty(connString.RTK) && string.IsNullOrEmpty(rtk)) {
                    rtk = connString.RTK;
                }
                if (DeployedLicenseHandler.IsDeployed())
                {
                    // For a deployed install, 1 to 30 days left sets the inner connection's
                    // LogLevel to 50. Both comparisons use the non-short-circuit &, which gives
                    // the same result as &&.
                    DeployedLicenseHandler.CheckDeployedWinRuntime(15, typeof(AccessConnection), rtk, ref daysLeft);
                    if (daysLeft > 0 & daysLeft <=30){
                        GetConnection().LogLevel = 50;
                    }
                }
                else
                {
                    LicenseHandler.CheckWinRuntime(15, typeof(AccessConnection), rtk, ref daysLeft);
                }

                // Reached only if the chosen check returned without throwing; after a failure the
                // next call repeats the check.
                rtk_pass = true;
            }
        }


        /// <include file='docs.xml' path='docs/method[@name="GetLastResult"]/*'/>
        public Hashtable GetLastResult() { 
            // Returns the base class's DDLog table.
            var value = GetDDLog();
            return value;
        }

        /// <summary>Tests the connection.</summary>
        public void TestConnection() {
            // Forwards to the base class's TestConnectionInternal.
            TestConnectionInternal();
        }

        /// <summary>
        /// Set a connection value.
        /// </summary>
        public void SetConnectionProperty(string name, object value) { 
            // Writes through SetProperty on the inner connection, a different call from the
            // SetConnectionProperty that Open uses.
            GetConnection().SetProperty(name, value);
        }

        /// <include file='docs.xml' path='docs/method[@name="GetSchema"]/GetSchemaTestingConnectionDbConnectionSchemaRestriction/*'/>
        public override DataTable GetSchema() {
            // With no arguments it lists the available schema collections; with only a collection
            // name it passes null restrictions.
            DataTable value = GetSchema(SchemaCollectionNames.MetaDataCollections);
            return value;
        }

        /// <include file='docs.xml' path='docs/method[@name="GetSchema"]/GetSchemaStringPresentErrorsArray1DbSchemaEnumeration/*'/>
        public override DataTable GetSchema(string collection) {
            DataTable value = GetSchema(collection, null);
            return value;
        }

        /// <include file='docs.xml' path='docs/method[@name="GetSchema"]/GetSchemaStringStringArray2/*'/>
        public override DataTable GetSchema(string collection, string[] restrictions) {
            // DbException passes through unchanged, and any other exception is wrapped by
            // ExceptionHandler.
            try
            {
                return GetDataTable(collection, restrictions);
            }
            catch (DbException)
            {
                throw; // all other exceptions should already have been handled earlier in the call chain
            }
            catch (Exception ex)
            {
                throw ExceptionHandler.ProcessException(ex);
            }
        }

        /// <include file='docs.xml' path='docs/method[@name="CommitTransaction"]/*'/>
        public virtual void CommitTransaction() {
            // Does nothing when transactions are unsupported. When supported and the connection is
            // not open, the code-201 exception is thrown and then passed through ProcessException
            // by the surrounding catch.
            if (Options.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try
                {
                    if (State != ConnectionState.Open)
                    {
                        throw ExceptionHandler.CreateException(201);
                    }
                    GetConnection().Commit();
                }
                catch (Exception ex)
                {
                    throw ExceptionHandler.ProcessException(ex);
                }
            }
        }

        /// <include file='docs.xml' path='docs/method[@name="RollbackTransaction"]/*'/>
        public virtual void RollbackTransaction() {
            // Follows the same rules as CommitTransaction, calling Rollback instead.
            if (Options.GetConfigAsBoolean(DbOptions.SupportTransaction, false)) {
                try
                {
                    if (State != ConnectionState.Open)
                    {
                        throw ExceptionHandler.CreateException(201);
                    }
                    GetConnection().Rollback();
                }
                catch (Exception ex)
                {
                    throw ExceptionHandler.ProcessException(ex);
                }
            }
        }

        // Configure the provider.
        public string Config(string config) { 
            // Parses the text into a NameValue and returns whatever GetValueOrProcessCommand
            // produces for it.
            NameValue kv = new NameValue(config);
            var value = GetValueOrProcessCommand(kv);
            return value;
        }

        /// <summary>
        /// Clears a connection from the connection pool.
        /// </summary>
        /// <param name="connection">The connection to clear from the pool.</param>
        public static void ClearPool(AccessConnection connection)
        {
            // A null connection is ignored; otherwise its inner connection is handed to
            // PoolManager for release.
            if (connection != null)
            {
                PoolManager.ReleaseConn(connection.GetConnection());
            }
        }


        /// <summary>
        /// Clears all connections from the connection pool.
        /// </summary>
        public static void ClearAllPools()
        {
            // Clears every pool held by PoolManager, not only this connection's.
            PoolManager.ClearAll();
        }

        public object Clone()
        {
            // Goes through the main constructor again, so the new object repeats the license
            // logic. It starts with only the connection string and key; handlers and open state
            // are not carried over.
            object value = new AccessConnection(ConnectionString, rtk);
            return value;
        }
    }

    /// <summary>
    /// License provider used by LicenseManager.Validate for AccessConnection through the class
    /// attribute.
    /// </summary>
    internal sealed class AccessConnectionExtraValues : LicenseProvider
    {
        /// <summary>
        /// A null context returns null. In runtime mode a saved key wins: it is wrapped with a
        /// trailing NUL in the default encoding, pushed into the connection's RuntimeLicense, and
        /// returned.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            int licType = 0;
            License retLicense = null;

            if (null == context)
            {
                return null;
            }

            if (context.UsageMode == LicenseUsageMode.Runtime)
            {
                var license = context.GetSavedLicenseKey(type, null);
                if (license != null) {
                    retLicense = new CDataLicense(Encoding.Default.GetBytes(license + "\0"));
                    // The cast assumes the instance being validated is an AccessConnection.
                    var conn = (AccessConnection)instance;
                    conn.RuntimeLicense = license;
                }
                if (retLicense != null) return retLicense;
            }

            // Without a saved key, it looks one up from the deployed or the regular handler,
            // swallowing errors. Any key found is saved in the context for later calls.
            if (retLicense == null)
            {
                string licenseKey = null;
                try
                {
                    if (DeployedLicenseHandler.IsDeployed())
                    {
                        licenseKey = DeployedLicenseHandler.GetRuntimeLicenseKey(1, type, ref licType);
                    }
                    else
                    {
                        licenseKey = LicenseHandler.GetRuntimeLicenseKey(1, type, ref licType);
                    }
                }
                catch (Exception ex) { } 
                if (licenseKey != null) context.SetSavedLicenseKey(type, licenseKey);
            }
            // The license is built from null whether or not a key was found, so any non-null
            // context gets a non-null license.
            retLicense = new CDataLicense(null);
            return retLicense;
        }

      }

  [ComVisible(false)]
  public class AboutAccessConnectionTypeEditor : CDataAboutTypeEditor
  {
    /// <summary>
    /// Shows the About dialog with argument 0 and returns the dialog's result as the edited value.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      var result = ShowAboutDialog(0, context, provider, value);
      return result;
    }
  }
}
