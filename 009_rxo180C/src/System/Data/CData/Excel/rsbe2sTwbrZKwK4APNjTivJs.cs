/*
 * Exposes an Excel data source as an ADO.NET connection by wrapping a connection-string builder
 * and an inherited underlying object, conn, to which state, logging, sync events, transactions and
 * schema queries are forwarded. Construction stores the connection string and runs license
 * validation, either on a supplied runtime key or through LicenseManager, which calls the
 * ExcelConnectionExtraValues provider named in the class attribute. Open copies each named builder
 * setting into conn where conn has no value yet, then sets every undocumented pair, calls the base
 * Open and raises StateChange when the state actually flips. Other exceptions are wrapped by a
 * shared exception helper before they leave most public methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Data.Common;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.Versioning;
using System.Security.Permissions;
using System.Transactions;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace System.Data.CData.Excel {
  // Summary:
  //     Represents a connection to a Excel.
  [Designer("System.Data.CData.Excel.ExcelConnectionDesigner, System.Data.CData.Excel.Designer, Version=18.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  [LicenseProvider(typeof(ExcelConnectionExtraValues))]
  [ToolboxItem("System.Data.CData.Excel.ExcelConnectionToolboxItem, System.Data.CData.Excel.Designer, Version=18.0.0.40, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf")]
  public class ExcelConnection : global::EvdeFen.Sql.DbConnection, IDbConnection, IDisposable, ICloneable {
    /// <summary>
    /// Runtime license key, set by the two-argument constructor, by the RuntimeLicense setter, by
    /// CheckLicense from the connection string's RTK, or generated lazily by the RuntimeLicense
    /// getter; Clone passes it on.
    /// </summary>
    private String rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate in the non-runtime constructor branch; stays
    /// null when a key is supplied or in the runtime branch, whose Validate result is discarded.
    /// </summary>
    private License lob;
    /// <summary>
    /// Token for LicenseManager.LockContext and UnlockContext; while locked,
    /// LicenseManager.CurrentContext can only be changed by the holder of this same object, so the
    /// swapped context cannot be altered mid-validation.
    /// </summary>
    static readonly object licenseManagerLock = new object();

    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    [DefaultValue("CData ADO.NET Provider for Excel 2018 - www.provider.example")]
    [Editor(typeof(AboutExcelConnectionTypeEditor), typeof(UITypeEditor))]
    public String About {
      // Getter returns a fixed text and the setter discards its value, so the property grid can
      // show the entry and open AboutExcelConnectionTypeEditor without changing any state.
      get {
        return "CData ADO.NET Provider for Excel 2018 [Build 6705]";
      }
      set { }
    }
    
    

    internal override string GetDataSourceProductName() {
      return "CData ADO.NET Provider for Excel 2018";
    }

    internal override string GetDataSourceProductVersion() {
      return "18.0.6705.0";
    }

    // Summary:
    //     Initializes static members of the ExcelConnection class.
    static ExcelConnection()
    {
      // A static constructor runs once before the type is first used, so the culture default is
      // set before any instance is built.
      com.cdata.util.CultureHelper.SetDefaultCulture("en");
    }

    // Summary:
    //     Initializes a new instance of the ExcelConnection class.
    public ExcelConnection() : this("") {

    }

    /// <summary>
    /// Finalizer body is empty; declaring a finalizer still makes each instance survive one extra
    /// garbage collection before its memory is reclaimed.
    /// </summary>
    ~ExcelConnection() {
    }

    // Summary:
    //     Initializes a new instance of the ExcelConnection class with the specified
    //     connection string or license key.
    //
    // Parameters:
    //   settings:
    //     The connection properties used to open the Excel store.
    public ExcelConnection(ExcelConnectionStringBuilder settings) : this(settings.ConnectionString, null) {
    }

    /// <summary>
    /// A non-null rtk sends the main constructor down the direct-key branch instead of
    /// LicenseManager; the one-argument builder overload passes null instead.
    /// </summary>
    public ExcelConnection(ExcelConnectionStringBuilder settings, string rtk) : this(settings.ConnectionString, rtk) {
    }

    // Summary:
    //     Initializes a new instance of the ExcelConnection class with the specified
    //     connection string or license key.
    //
    // Parameters:
    //   connectionString:
    //     The connection properties used to open the Excel store.
    public ExcelConnection(string connectionString) : this (connectionString, null)
    {

    }

    #region Helpers

    #endregion

    #region Properties

    // Summary:
    //     The ExcelConnectionStringBuilder used to connect to Excel.
    internal ExcelConnectionStringBuilder connString = new ExcelConnectionStringBuilder();
    /// <summary>
    /// Becomes true once a key has been validated, either by the explicit-key constructor or by
    /// CheckLicense, which makes CheckLicense validate at most once per instance.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Written by reference by the validators and stays -1 until one of them runs; CheckLicense
    /// reads it to decide whether to raise conn.AlertLevel.
    /// </summary>
    private int daysLeft = -1;

    // Summary:
    //     Initializes a new instance of the ExcelConnection class with the specified
    //     connection string or license key.
    //
    // Parameters:
    //   connection string or license key:
    //     The connection properties used to open the Excel store.
    public ExcelConnection(string connectionString, string rtk) {
      // Goes through the ConnectionString setter, so the closed-state check runs even here on a
      // fresh instance.
      ConnectionString = connectionString;
      if (rtk != null) {
        this.rtk = rtk;
        // Any exception from ValidateKey propagates out of the constructor; rtk_pass is set only
        // after the call returns, so CheckLicense will not validate again.
        com.cdata.util.licensing.LicenseValidator.ValidateKey(14, typeof(ExcelConnection), rtk, ref daysLeft);
        this.rtk_pass = true; }
      else {
        // In runtime usage mode, validation runs under a temporary runtime license context, and
        // every failure is ignored so construction still succeeds.
        if (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
          // CurrentContext is process-wide, so this lock serialises concurrent constructors around
          // the swap and restore of the context.
          lock (typeof(LicenseManager)) {
            LicenseContext currentContext = LicenseManager.CurrentContext;
            try {
              LicenseManager.CurrentContext = new com.cdata.util.licensing.RuntimeLicenseContext();
              LicenseManager.LockContext (licenseManagerLock);
              // Validate asks the provider from the LicenseProvider attribute,
              // ExcelConnectionExtraValues.GetLicense, passing this instance, which lets the
              // provider push a saved key into RuntimeLicense; the returned license is not kept.
              LicenseManager.Validate(typeof(ExcelConnection), this);
            }
            catch (Exception) {
              // Not a runtime license/no design-time license found; ignore.
            }
            finally {
              // Unlock comes before restoring the saved context, because the restore would be
              // refused while the context is locked; UnlockContext must receive the same object
              // given to LockContext.
              LicenseManager.UnlockContext (licenseManagerLock);
              LicenseManager.CurrentContext = currentContext;
            }
          }
        }
        else {
          // Outside runtime mode, Validate throws LicenseException when the provider returns no
          // license, and that exception is not caught here.
          lob = LicenseManager.Validate(typeof(ExcelConnection), this);
        }
      }
    }
    // Summary:
    //     Raised when the message is written to the message log.
    #region Log

    public event global::EvdeFen.Sql.DbConnection.LogHandler Log {
      // Adding a handler also registers this connection as the log listener on conn; removing any
      // handler sets that listener to null before the delegate is detached.
      add { this.m_LogEvent += value; conn.SetLogListener(this);
      }
      remove { conn.SetLogListener(null); this.m_LogEvent -= value; }
    }
    #endregion

    #region SyncAPI
    /// <summary>
    /// Delegate.Combine on a null field simply returns the new handler; every add also calls
    /// conn.EnableSyncEvents, while remove only detaches the delegate and makes no call on conn.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformSchema {
      add {
        this.SchemaTransform = (SyncTransformEventHandler)Delegate.Combine(this.SchemaTransform, value);
        conn.EnableSyncEvents(this);
      }
      remove {
        this.SchemaTransform = (SyncTransformEventHandler)Delegate.Remove(this.SchemaTransform, value);
      }
    }
    /// <summary>
    /// Same pattern as SyncTransformSchema, applied to the row-level handler list.
    /// </summary>
    public event SyncTransformEventHandler SyncTransformRow {
      add {
        this.RowTransform = (SyncTransformEventHandler)Delegate.Combine(this.RowTransform, value);
        conn.EnableSyncEvents(this);
      }
      remove {
        this.RowTransform = (SyncTransformEventHandler)Delegate.Remove(this.RowTransform, value);
      }
    }
    #endregion SyncAPI

    // Summary:
    //     The license key for the Excel.
    [Category("Excel")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      // A stored non-empty key is returned as is; otherwise a key is generated and cached in rtk,
      // and generation failures are swallowed. Example: rtk is null and GenerateKey throws, so rtk
      // stays null and "" is returned.
      get { 
        String result;

        if (rtk != null && rtk.Length > 0) {
          result = rtk;
        } else {
          try {
            int days = 0;
            rtk = com.cdata.util.licensing.LicenseValidator.GenerateKey(14, typeof(ExcelConnection), ref days);
          }
          catch (Exception) {}
          
          result = rtk == null ? "" : rtk;
        }

        return result;
      }

      // Null and "" are ignored, so the current key is kept. "-" is first stored, since its length
      // is 1, and is then cleared to null, which acts as a reset.
      set { 
        if (value != null && value.Length > 0) {
          rtk = value;
        }

        if (value == "-") {
          rtk = null;    
        }
      }
    }

    public bool CheckRuntimeLicense {
      get {
        // A CheckKey result of 0 maps to true and every other result to false; it reads rtk as
        // currently stored, without the generation step the RuntimeLicense getter performs.
        int IsLicenseValid = com.cdata.util.licensing.LicenseValidator.CheckKey(14, rtk);
        if (IsLicenseValid == 0)
          return true;
        else
          return false;
      }
    }

    // Summary:
    //     The string used to open the connection.
    public override string ConnectionString {
      get { return connString.ConnectionString; }
      set
      {
        // The builder is reparsed only after the inherited closed-state check; Open later reads
        // the builder's typed values from it.
        EnsureConnectionIsClosed();
        connString.ConnectionString = value;
      }
    }

    // Summary:
    //     The time to wait while establishing a connection before terminating the
    //     attempt and generating an error.
    public override int ConnectionTimeout {
      // Read from conn on each call rather than from the builder's value.
      get { return conn.GetConnectionTimeout(); }
    }

    // Summary:
    //     Always empty.
    public override string Database {
      // Empty string regardless of the connection string; ChangeDatabase below does nothing
      // either.
      get { return ""; }
    }

    // Summary:
    //     Always CData ADO.NET Provider for Excel 2018.
    public override string DataSource {
      get { return "CData ADO.NET Provider for Excel 2018"; }
    }

    protected override DbProviderFactory DbProviderFactory
    {
      get { return ProviderFactory; }
    }

    public ExcelProviderFactory ProviderFactory
    {
      get { return ExcelProviderFactory.Instance; }
    }

    // Summary:
    //     The version of the provider.
    public override string ServerVersion {
      get { return "18.0.6705.0"; }
    }

    // Summary:
    //     The current ExcelConnection state.
    public override ConnectionState State {
      // Computed from conn.IsOpen on every read, so only Open or Closed is ever reported.
      get { return conn.IsOpen() ? ConnectionState.Open : ConnectionState.Closed; }
    }

    /// <summary>
    /// DbConnection.BeginTransaction calls this override, which forwards to the typed overload
    /// below.
    /// </summary>
    protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
    {
      return BeginTransaction(isolationLevel);
    }

    #endregion

    #region Methods

    // Summary:
    //     Registers a function for use in queries; this allows you to immediately use a function without restarting the application.
    //
    // Parameters:
    //   function:
    //     Custom scalar function.
    public static void RegisterFunction(global::EvdeFen.Sql.IFunction function) {
      // Static call that works without any connection instance and leaves this class's state
      // unchanged.
      global::EvdeFen.Sql.FunctionRegistry.Register(function);
    }

    // Summary:
    //     Starts a database transaction.
    //
    // Parameters:
    //   isolationLevel:
    //     The isolation level of the transaction.
    //
    // Returns:
    //     An object representing the new transaction.
    public ExcelTransaction BeginTransaction(IsolationLevel isolationLevel) {
      // The SupportTransaction option defaults to false; in that case conn is not touched and a
      // transaction object without an isolation level is returned. When it is true, the connection
      // is opened if needed and the enum is passed as its int value, for example ReadCommitted
      // gives 4096.
      if (global::EvdeFen.Sql.DbConfig.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if (State != ConnectionState.Open) { Open(); }
          conn.SetIsolationLevel((int)isolationLevel);
          conn.BeginTransaction();
        } catch (Exception ex) {
          throw com.cdata.util.ExceptionHelper.Wrap(ex);
        }
        return new ExcelTransaction(this, isolationLevel);
      } 
      return new ExcelTransaction(this);
    }

    // Summary:
    //     Does nothing; enlisting in a transaction is not supported.
    //
    // Parameters:
    //   transaction:
    //     unused.
    public override void EnlistTransaction(Transaction transaction) {
    }

    // Summary:
    //     Does nothing.
    //
    // Parameters:
    //   databaseName:
    //     unused.
    public override void ChangeDatabase(String databaseName) {
    }

    // Summary:
    //     Closes the connection to the database.
    public override void Close() {
      // State is captured before base.Close and StateChange is raised only when it differs
      // afterwards, so closing an already-closed connection raises no event.
      try {
        ConnectionState old = State;
        base.Close();
        if (old != State) {
          OnStateChange(new StateChangeEventArgs(old, State));
        }
        
      } catch (Exception ex) {
        throw com.cdata.util.ExceptionHelper.Wrap(ex);
      }
      
    }

    /// <summary>
    /// DbConnection.CreateCommand calls this override; the command starts with empty text and is
    /// bound to this connection.
    /// </summary>
    protected override DbCommand CreateDbCommand()
    {
      return new ExcelCommand("", this);
    }

    // Summary:
    //     Creates a new ExcelCommand around a query and saved connection.
    //
    // Returns:    
    //     An object representing the new command.
    public ExcelCommand CreateCommand() {
      return new ExcelCommand("", this);}

    // Summary:
    //     Opens a database connection with the property settings specified by the
    //     ConnectionString.
    public override void Open() {
      // This check sits outside the try, so helper error 200 for an already-open connection is
      // thrown as created and is not wrapped, and no settings are copied.
      if (conn.IsOpen()) throw com.cdata.util.ExceptionHelper.Create(200);
      try {
        // Each named setting is copied only when conn returns null for it, so values set earlier
        // on conn take precedence over the builder; every value is passed as its ToString text.
        if (conn.GetConnectionProperty("AllowFormula") == null)
          conn.SetConnectionProperty("AllowFormula", connString.AllowFormula.ToString());
        if (conn.GetConnectionProperty("AutoCache") == null)
          conn.SetConnectionProperty("AutoCache", connString.AutoCache.ToString());
        if (conn.GetConnectionProperty("BufferChanges") == null)
          conn.SetConnectionProperty("BufferChanges", connString.BufferChanges.ToString());
        if (conn.GetConnectionProperty("CacheConnection") == null)
          conn.SetConnectionProperty("CacheConnection", connString.CacheConnection.ToString());
        if (conn.GetConnectionProperty("CacheLocation") == null)
          conn.SetConnectionProperty("CacheLocation", connString.CacheLocation.ToString());
        if (conn.GetConnectionProperty("CacheMetadata") == null)
          conn.SetConnectionProperty("CacheMetadata", connString.CacheMetadata.ToString());
        if (conn.GetConnectionProperty("CacheProvider") == null)
          conn.SetConnectionProperty("CacheProvider", connString.CacheProvider.ToString());
        if (conn.GetConnectionProperty("CacheQueryResult") == null)
          conn.SetConnectionProperty("CacheQueryResult", connString.CacheQueryResult.ToString());
        if (conn.GetConnectionProperty("DefineTables") == null)
          conn.SetConnectionProperty("DefineTables", connString.DefineTables.ToString());
        if (conn.GetConnectionProperty("EmptyValueMode") == null)
          conn.SetConnectionProperty("EmptyValueMode", connString.EmptyValueMode.ToString());
        if (conn.GetConnectionProperty("ExcelFile") == null)
          conn.SetConnectionProperty("ExcelFile", connString.ExcelFile.ToString());
        if (conn.GetConnectionProperty("HasCrossSheetReferences") == null)
          conn.SetConnectionProperty("HasCrossSheetReferences", connString.HasCrossSheetReferences.ToString());
        if (conn.GetConnectionProperty("Header") == null)
          conn.SetConnectionProperty("Header", connString.Header.ToString());
        if (conn.GetConnectionProperty("IgnoreCalcError") == null)
          conn.SetConnectionProperty("IgnoreCalcError", connString.IgnoreCalcError.ToString());
        if (conn.GetConnectionProperty("Location") == null)
          conn.SetConnectionProperty("Location", connString.Location.ToString());
        if (conn.GetConnectionProperty("Logfile") == null)
          conn.SetConnectionProperty("Logfile", connString.Logfile.ToString());
        if (conn.GetConnectionProperty("MaxLogFileSize") == null)
          conn.SetConnectionProperty("MaxLogFileSize", connString.MaxLogFileSize.ToString());
        if (conn.GetConnectionProperty("NullValueMode") == null)
          conn.SetConnectionProperty("NullValueMode", connString.NullValueMode.ToString());
        if (conn.GetConnectionProperty("Offline") == null)
          conn.SetConnectionProperty("Offline", connString.Offline.ToString());
        if (conn.GetConnectionProperty("Orientation") == null)
          conn.SetConnectionProperty("Orientation", connString.Orientation.ToString());
        if (conn.GetConnectionProperty("Other") == null)
          conn.SetConnectionProperty("Other", connString.Other.ToString());
        if (conn.GetConnectionProperty("PoolIdleTimeout") == null)
          conn.SetConnectionProperty("PoolIdleTimeout", connString.PoolIdleTimeout.ToString());
        if (conn.GetConnectionProperty("PoolMaxSize") == null)
          conn.SetConnectionProperty("PoolMaxSize", connString.PoolMaxSize.ToString());
        if (conn.GetConnectionProperty("PoolWaitTime") == null)
          conn.SetConnectionProperty("PoolWaitTime", connString.PoolWaitTime.ToString());
        if (conn.GetConnectionProperty("PseudoColumns") == null)
          conn.SetConnectionProperty("PseudoColumns", connString.PseudoColumns.ToString());
        if (conn.GetConnectionProperty("Readonly") == null)
          conn.SetConnectionProperty("Readonly", connString.Readonly.ToString());
        if (conn.GetConnectionProperty("Recalculate") == null)
          conn.SetConnectionProperty("Recalculate", connString.Recalculate.ToString());
        if (conn.GetConnectionProperty("RowScanDepth") == null)
          conn.SetConnectionProperty("RowScanDepth", connString.RowScanDepth.ToString());
        if (conn.GetConnectionProperty("RTK") == null)
          conn.SetConnectionProperty("RTK", connString.RTK.ToString());
        if (conn.GetConnectionProperty("SupportEnhancedSQL") == null)
          conn.SetConnectionProperty("SupportEnhancedSQL", connString.SupportEnhancedSQL.ToString());
        if (conn.GetConnectionProperty("Tables") == null)
          conn.SetConnectionProperty("Tables", connString.Tables.ToString());
        if (conn.GetConnectionProperty("TypeDetectionScheme") == null)
          conn.SetConnectionProperty("TypeDetectionScheme", connString.TypeDetectionScheme.ToString());
        if (conn.GetConnectionProperty("UseConnectionPooling") == null)
          conn.SetConnectionProperty("UseConnectionPooling", connString.UseConnectionPooling.ToString());
        if (conn.GetConnectionProperty("Verbosity") == null)
          conn.SetConnectionProperty("Verbosity", connString.Verbosity.ToString());
        if (conn.GetConnectionProperty("Views") == null)
          conn.SetConnectionProperty("Views", connString.Views.ToString());
        // Undocumented pairs are set without the null check and after the named ones, so they
        // override both conn's earlier values and the builder's.
        foreach (KeyValuePair<string, string> setting in connString.UndocumentedProperties)
        {
          conn.SetConnectionProperty(setting.Key, setting.Value);
        }

        // Same state comparison as in Close, so StateChange is raised only when base.Open actually
        // changes the state.
        ConnectionState old = State;
        base.Open();
        if (old != State) {
          OnStateChange(new StateChangeEventArgs(old, State));
        }
        
      } catch (System.ArgumentException) {
        throw;
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw com.cdata.util.ExceptionHelper.Wrap(ex);
      }
    }

    /// <summary>
    /// If no key has passed yet, the connection string's RTK is used only when rtk is empty. With a
    /// trial active, 1 to 30 days left sets conn.AlertLevel to 50: 12 days sets it, while 0 or 45
    /// days leave it unchanged. rtk_pass is set only after validation returns, so a throwing
    /// validator leaves it false and the next call validates again.
    /// </summary>
    internal void CheckLicense() {
      if (!rtk_pass) {
        if (!(string.IsNullOrEmpty(connString.RTK)) && string.IsNullOrEmpty(rtk))
          rtk = connString.RTK;
        if (com.cdata.util.licensing.TrialLicense.IsActive()) {
          com.cdata.util.licensing.TrialLicense.Validate(14, typeof(ExcelConnection), rtk, ref daysLeft);
          if (daysLeft > 0 && daysLeft <= 30)
            conn.AlertLevel = 50;
        } else {
          com.cdata.util.licensing.LicenseValidator.ValidateKey(14, typeof(ExcelConnection), rtk, ref daysLeft);
        }
        rtk_pass = true;
      }
    }

    public Hashtable GetLastResult() {
      return GetLastResultInternal();
    }

    public void TestConnection() {
        TestConnectionInternal();
    }

    /// <summary>
    /// Calls conn.SetPropertyValue, not the SetConnectionProperty method of conn that Open uses to
    /// fill unset values.
    /// </summary>
    public void SetConnectionProperty(string name, Object value) {
        conn.SetPropertyValue(name, value);
    }

    // Summary:
    //     Returns the supported collections in the underlying database.
    //
    // Returns:
    //     Returns the supported collections in the underlying database.
    public override DataTable GetSchema() {
      // With no argument, the list of available collections is requested.
      return GetSchema(global::EvdeFen.Sql.SchemaNames.MetaDataCollections);
    }

    // Summary:
    //     Returns the supported collections in the underlying database.
    //
    // Parameters:
    //   collectionName:
    //     Returns the supported collections. Any unrecognized collectionName values
    //     throw ArgumentException.
    //
    // Returns:
    //     Returns the supported collections.
    public override DataTable GetSchema(string collection) {
      // A null restrictions array is passed on to the two-argument overload.
      return GetSchema(collection, null);
    }

    // Summary:
    //     Returns the supported collections in the underlying database.
    //
    // Parameters:
    //   collectionName:
    //     Returns the supported collections. Any unrecognized collectionName values
    //     throw ArgumentException.
    //
    //   restrictionValues:
    //     An array of tests to combine to filter the results
    // Returns:
    //     Returns the supported collections.
    public override DataTable GetSchema(string collection, string[] restrictions) {
      // Only DbException passes through unchanged; an ArgumentException from GetSchemaInternal is
      // wrapped here, unlike in Open.
      try {
        return GetSchemaInternal(collection, restrictions);
      } catch (DbException) {
        throw;
      } catch (Exception ex) {
        throw com.cdata.util.ExceptionHelper.Wrap(ex);
      }
    }

    // Summary:
    //     Commits a database transaction.
    public virtual void CommitTransaction() {
      // Nothing happens when SupportTransaction is off. Otherwise the connection must be open;
      // helper error 201 is thrown inside the try, so it is wrapped like any other failure.
      if (global::EvdeFen.Sql.DbConfig.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if (State != ConnectionState.Open) throw com.cdata.util.ExceptionHelper.Create(201);
          conn.CommitTransaction();
        } catch (Exception ex) {
          throw com.cdata.util.ExceptionHelper.Wrap(ex);
        }
      }
    }

    // Summary:
    //     Rolls back a transaction from a pending state.
    public virtual void RollbackTransaction() {
      // Same option gate and open-state rule as CommitTransaction, ending with a rollback on conn.
      if (global::EvdeFen.Sql.DbConfig.Current.GetConfigAsBoolean(global::EvdeFen.Sql.DbOptions.SupportTransaction, false)) {
        try {
          if (State != ConnectionState.Open) throw com.cdata.util.ExceptionHelper.Create(201);

          conn.RollbackTransaction();
        } catch (Exception ex) {
          throw com.cdata.util.ExceptionHelper.Wrap(ex);
        }
      }
    }

    public string Config(string config) {
      // The raw text is wrapped in a ConfigMessage, and the base Config reply is returned
      // unchanged.
      global::EvdeFen.Sql.ConfigMessage message = new global::EvdeFen.Sql.ConfigMessage(config);
      string retString = base.Config(message);
      return retString;
    }

    public static void ClearPool(System.Data.CData.Excel.ExcelConnection connection)
    {
      // Does nothing for a null connection or when no default pool exists; otherwise it hands the
      // inherited Connection object back to the default pool.
      if (connection != null && com.cdata.util.ConnectionPool.Default != null)
        com.cdata.util.ConnectionPool.Default.ReleaseConn(connection.Connection);
    }

    public static void ClearAllPools()
    {
      // Acts on the shared default pool and not on any particular connection.
      if (com.cdata.util.ConnectionPool.Default != null)
        com.cdata.util.ConnectionPool.Default.ClearAll();
    }
    #endregion

    public object Clone() {
      // The clone starts from the constructor, not from this object's state; a non-null rtk
      // triggers immediate ValidateKey, a null one goes through LicenseManager again, and event
      // handlers are not copied.
      return new ExcelConnection(ConnectionString, this.rtk);
    }
  }

  /// <summary>
  /// License provider that LicenseManager.Validate calls for ExcelConnection; it returns a saved
  /// key's license at runtime, and otherwise tries to create and save a key.
  /// </summary>
  internal sealed class ExcelConnectionExtraValues : LicenseProvider {
    public override License GetLicense (LicenseContext context, Type type, Object instance, bool allowExceptions)
    {
      int daysLeft = 0;
      com.cdata.util.licensing.CDataLicense lob = null;
      if (null == context) {
        // A null license makes LicenseManager.Validate throw LicenseException.
        return null;
      }
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedLicenseKey = context.GetSavedLicenseKey(type, null);
        if (savedLicenseKey != null) {
          // The saved key plus a trailing NUL is encoded with the system default encoding to build
          // the license, and the key is also pushed into the instance's RuntimeLicense; the cast
          // assumes the instance is an ExcelConnection.
          byte[] bytes = Encoding.Default.GetBytes(savedLicenseKey + "\0");
          lob = new com.cdata.util.licensing.CDataLicense(bytes);
          ExcelConnection ExcelConnectionLicense = (ExcelConnection)instance;
          ExcelConnectionLicense.RuntimeLicense = savedLicenseKey;
        }
        if (lob != null) {
          return lob;
        }
      }
      // Reached when no saved key exists or outside runtime mode; trial or regular key generation
      // is tried, any exception leaves key null, and a non-null key is stored in the context.
      if (lob == null) {
        string key = null;
        try {
          if (com.cdata.util.licensing.TrialLicense.IsActive()) {
            key = com.cdata.util.licensing.TrialLicense.GetKey(1, type, ref daysLeft);
          } else {
            key = com.cdata.util.licensing.LicenseValidator.GenerateKey(1, type, ref daysLeft); 
          }
        } catch (Exception) {}
        if (key != null) {
          context.SetSavedLicenseKey(type, key);
        }
      }
      // A license object is returned even when no key was produced, so Validate does not throw on
      // this path.
      return new com.cdata.util.licensing.CDataLicense(null);
    }
  }

  /// <summary>
  /// ComVisible(false) hides this editor type from COM clients.
  /// </summary>
  [ComVisible(false)]
  public class AboutExcelConnectionTypeEditor : com.cdata.util.AboutOleDbTypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Shows the About dialog through the inherited helper and returns the helper's result as the
      // edited value.
      return ShowAbout(0, context, provider, value);
    }
  }
}
