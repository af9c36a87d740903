/*
 * Exposes the connection settings of an Access provider as a DbConnectionStringBuilder with
 * fifteen typed properties. Each property is backed by a private field and mirrored into the base
 * dictionary under its display keyword. A further fixed list of lowercase, space-free keywords is
 * accepted through the indexer and held in a separate dictionary outside the base one. Keywords
 * arriving through the indexer, TryGetValue or the ConnectionString setter lose their whitespace,
 * are lowercased, and are then dispatched to the matching property. The ConnectionString getter
 * rebuilds the string from the documented keywords present in the base dictionary, followed by any
 * stored undocumented ones.
 */
namespace System.Data.CData.Access {
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Transactions;
  using System.Windows.Forms;
  using System.Globalization;
  using System.ComponentModel;
  using System.Data.Common;
  using System.Drawing.Design;
  using System.Text.RegularExpressions;
  
  /// <summary>
  /// The sorter sets the order of properties in a designer grid, and Offline is the property the
  /// grid selects first.
  /// </summary>
  [TypeConverter(typeof(AccessConnectionStringBuilderPropertySorter))]
  [DefaultProperty("Offline")]
  public class AccessConnectionStringBuilder : DbConnectionStringBuilder {
    
    /// <summary>
    /// Each of the fifteen fields below holds the typed value of one property; its property setter
    /// also writes a string copy into the base dictionary, and Clear and Remove put the default
    /// back.
    /// </summary>
    private string _DataSource;
    
    private string _Location;
    
    private string _Logfile;
    
    private string _MaxLogFileSize;
    
    private bool _Offline;
    
    private string _Other;
    
    private string _PoolIdleTimeout;
    
    private string _PoolMaxSize;
    
    private string _PoolWaitTime;
    
    private string _RTK;
    
    private bool _SupportEnhancedSQL;
    
    private string _Tables;
    
    private bool _UseConnectionPooling;
    
    private string _Verbosity;
    
    private string _Views;
    
    /// <summary>
    /// Values for keywords from the undocumented list, keyed by their lowercase, space-free form;
    /// created on first use and discarded by Clear.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    
    /// <summary>
    /// The allowed undocumented keywords, built once per instance from
    /// GetDefaultUndocumentedPropertyList.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;
    
    /// <summary>
    /// Cached result of Keys; stays null until Keys is first read.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;
    
    /// <summary>
    /// Ordinal, case-insensitive comparison used by Remove, TryGetValue and TrySetValue to match
    /// keywords.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    
    public AccessConnectionStringBuilder() : 
        this("") {
    }
    
    public AccessConnectionStringBuilder(string connString) {
      
      // Clear runs first so every field holds its default before any keyword from connString is
      // applied; keywords absent from the string keep those defaults.
      Clear();
      ConnectionString = connString;
    }
    
    public new string ConnectionString {
      // Emits documented keywords in Keys order, lowercased (for example "Data Source" becomes
      // "data source"). Only keywords that ShouldSerialize reports as present in the base
      // dictionary are emitted, which is the case once a property setter has run, even with the
      // default value. Values are converted with the invariant culture, so booleans appear as True
      // or False.
      get {
        
        dcp170D.Yo builder = new dcp170D.Yo();
        foreach (string key in Keys) {
          
          string lowered = key.ToLowerInvariant();
          object current;
          if ((ShouldSerialize(lowered) && TryGetValue(lowered, out current))) {
            
            builder.s(lowered, ((this[lowered] == null) ? null : Convert.ToString(this[lowered], CultureInfo.InvariantCulture)));
          }
        }
        
        // Undocumented keywords follow in the order of the fixed list, and only those that have
        // been given a value; they are never part of Keys.
        foreach (string key in ProviderUndocumentedPropertyList) {
          
          string lowered = key.ToLowerInvariant();
          if (UndocumentedProperties.ContainsKey(lowered)) {
            
            builder.s(lowered, UndocumentedProperties[lowered]);
          }
        }
        
        return builder.X();
      }
      // A non-empty string is parsed into pairs and rebuilt before it reaches the base setter. The
      // base setter clears the builder and assigns each keyword through the overridden indexer, so
      // an unknown keyword raises the ArgumentException from InvalidKeyword.
      set {
        
        // Null or empty goes straight to the base, which clears the builder through the overridden
        // Clear and so restores every default.
        if (string.IsNullOrEmpty(value)) {
          
          base.ConnectionString = value;
        } else {
          
          dcp170D.YM parser = new dcp170D.YM(value);
          dcp170D.Yo builder = new dcp170D.Yo();
          dcp170D.Yl pair;
          while (((pair = parser.i()) != null)) {
            
            builder.s(pair.D, pair.G);
          }
          
          base.ConnectionString = builder.X();
        }
      }
    }
    
    [DisplayName("Data Source")]
    [MyBrowsable]
    [Description("The full path and name of the MS Access database file.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Database")]
    public string DataSource {
      get {
        return _DataSource;
      }
      // Like every property setter, this writes the field and then the base dictionary; the base
      // dictionary entry is what makes the keyword appear in ConnectionString.
      set {
        _DataSource = value;
        SetValue("Data Source", value);
      }
    }
    
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [Category("Schema")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("Location")]
    [DefaultValue("")]
    [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
    public string Location {
      get {
        return _Location;
      }
      set {
        _Location = value;
        SetValue("Location", value);
      }
    }
    
    [Description("A path to the log file.")]
    [RefreshProperties(RefreshProperties.All)]
    [Editor(typeof(FileSelector), typeof(UITypeEditor))]
    [DisplayName("Logfile")]
    [DefaultValue("")]
    [Category("Logging")]
    public string Logfile {
      get {
        return _Logfile;
      }
      set {
        _Logfile = value;
        SetValue("Logfile", value);
      }
    }
    
    [DisplayName("Max Log File Size")]
    [DefaultValue("")]
    [Category("Logging")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    public string MaxLogFileSize {
      get {
        return _MaxLogFileSize;
      }
      set {
        _MaxLogFileSize = value;
        SetValue("Max Log File Size", value);
      }
    }
    
    [DisplayName("Offline")]
    [RefreshProperties(RefreshProperties.All)]
    [Category("Caching")]
    [DefaultValue(false)]
    [Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get {
        return _Offline;
      }
      // SetValue stores the bool as the string True or False in the base dictionary, while the
      // getter returns the typed field.
      set {
        _Offline = value;
        SetValue("Offline", value);
      }
    }
    
    [DisplayName("Other")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    public string Other {
      get {
        return _Other;
      }
      set {
        _Other = value;
        SetValue("Other", value);
      }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Description("The allowed idle time for a connection.")]
    [DisplayName("Pool Idle Timeout")]
    [DefaultValue("")]
    [Category("")]
    public string PoolIdleTimeout {
      get {
        return _PoolIdleTimeout;
      }
      set {
        _PoolIdleTimeout = value;
        SetValue("Pool Idle Timeout", value);
      }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Description("The maximum connections in the pool.")]
    [Category("")]
    [DefaultValue("100")]
    [DisplayName("Pool Max Size")]
    public string PoolMaxSize {
      get {
        return _PoolMaxSize;
      }
      set {
        _PoolMaxSize = value;
        SetValue("Pool Max Size", value);
      }
    }
    
    [DisplayName("Pool Wait Time")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Category("")]
    [Description("The max seconds to wait for an available connection.")]
    public string PoolWaitTime {
      get {
        return _PoolWaitTime;
      }
      set {
        _PoolWaitTime = value;
        SetValue("Pool Wait Time", value);
      }
    }
    
    [Description("The runtime key used for licensing.")]
    [DefaultValue("")]
    [RefreshProperties(RefreshProperties.All)]
    [DisplayName("RTK")]
    [Category("")]
    public string RTK {
      get {
        return _RTK;
      }
      set {
        _RTK = value;
        SetValue("RTK", value);
      }
    }
    
    [DisplayName("Support Enhanced SQL")]
    [Category("")]
    [Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
    [DefaultValue(true)]
    [RefreshProperties(RefreshProperties.All)]
    public bool SupportEnhancedSQL {
      get {
        return _SupportEnhancedSQL;
      }
      set {
        _SupportEnhancedSQL = value;
        SetValue("Support Enhanced SQL", value);
      }
    }
    
    [Category("Schema")]
    [DisplayName("Tables")]
    [RefreshProperties(RefreshProperties.All)]
    [DefaultValue("")]
    [Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
    public string Tables {
      get {
        return _Tables;
      }
      set {
        _Tables = value;
        SetValue("Tables", value);
      }
    }
    
    [Category("")]
    [DisplayName("Use Connection Pooling")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Enables connection pooling.")]
    [DefaultValue(false)]
    public bool UseConnectionPooling {
      get {
        return _UseConnectionPooling;
      }
      set {
        _UseConnectionPooling = value;
        SetValue("Use Connection Pooling", value);
      }
    }
    
    [RefreshProperties(RefreshProperties.All)]
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
    [DefaultValue("1")]
    [DisplayName("Verbosity")]
    [Category("Logging")]
    public string Verbosity {
      get {
        return _Verbosity;
      }
      set {
        _Verbosity = value;
        SetValue("Verbosity", value);
      }
    }
    
    [DefaultValue("")]
    [DisplayName("Views")]
    [RefreshProperties(RefreshProperties.All)]
    [Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
    [Category("Schema")]
    public string Views {
      get {
        return _Views;
      }
      set {
        _Views = value;
        SetValue("Views", value);
      }
    }
    
    /// <summary>
    /// Unlike TryGetValue, an unknown keyword throws ArgumentException here. An undocumented
    /// keyword that was never set returns null instead of throwing.
    /// </summary>
    public override object this[string key] {
      get {
        
        object value = null;
        if ((TryGetValue(key, out value) == false)) {
          
          throw InvalidKeyword(key);
        }
        
        return value;
      }
      set {
        
        // Setting goes through TrySetValue, so a value such as "yes" for a bool keyword fails in
        // Convert.ToBoolean with a FormatException rather than the keyword error.
        if ((TrySetValue(key, value) == false)) {
          
          throw InvalidKeyword(key);
        }
      }
    }
    
    public override ICollection Keys {
      get {
        
        // The list is built on first access and reused afterwards; its order is the order in which
        // ConnectionString emits documented keywords, and undocumented keywords are not included.
        if ((_validKeyWords == null)) {
          
          List<string> keyWords = new List<string>();
          keyWords.Add("Data Source");
          keyWords.Add("Location");
          keyWords.Add("Logfile");
          keyWords.Add("Max Log File Size");
          keyWords.Add("Offline");
          keyWords.Add("Other");
          keyWords.Add("Pool Idle Timeout");
          keyWords.Add("Pool Max Size");
          keyWords.Add("Pool Wait Time");
          keyWords.Add("RTK");
          keyWords.Add("Support Enhanced SQL");
          keyWords.Add("Tables");
          keyWords.Add("Use Connection Pooling");
          keyWords.Add("Verbosity");
          keyWords.Add("Views");
          _validKeyWords = new ReadOnlyCollection<string>(keyWords.ToArray());
        }
        
        return _validKeyWords;
      }
    }
    
    internal Dictionary<string, string> UndocumentedProperties {
      get {
        
        // Created lazily, so a builder that never receives an undocumented keyword allocates
        // nothing; Clear resets it to null.
        if ((_undocumentedProperties == null)) {
          
          _undocumentedProperties = new Dictionary<string, string>();
        }
        
        return _undocumentedProperties;
      }
    }
    
    private List<string> ProviderUndocumentedPropertyList {
      get {
        
        // Built once per instance and kept across Clear, unlike the dictionary of values.
        if ((_providerUndocumentedPropertyList == null)) {
          
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        
        return _providerUndocumentedPropertyList;
      }
    }
    
    /// <summary>
    /// Resets the fields to the same values the DefaultValue attributes declare, which lets the
    /// designer grid treat them as unchanged. Entries in the base dictionary are removed too.
    /// </summary>
    public override void Clear() {
      
      _DataSource = "";
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _Offline = false;
      _Other = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolWaitTime = "";
      _RTK = "";
      _SupportEnhancedSQL = true;
      _Tables = "";
      _UseConnectionPooling = false;
      _Verbosity = "1";
      _Views = "";
      // Dropping the dictionary removes every stored undocumented value; the next access creates
      // an empty one.
      _undocumentedProperties = null;
      // Emptying the base dictionary means no documented keyword is emitted by the
      // ConnectionString getter until its property is set again.
      base.Clear();
    }
    
    /// <summary>
    /// Matches the exact display keyword, spaces included, case-insensitively, whereas TryGetValue
    /// strips whitespace. Remove("data source") resets the field, but Remove("DataSource") returns
    /// false. A field is reset only when the base dictionary actually held its key, and
    /// undocumented keywords always return false and stay stored.
    /// </summary>
    public override bool Remove(string key) {
      
      if (((_comparer.Compare(key, "Data Source") == 0) && base.Remove(key))) {
        _DataSource = "";
        return true;
      }
      if (((_comparer.Compare(key, "Location") == 0) && base.Remove(key))) {
        _Location = "";
        return true;
      }
      if (((_comparer.Compare(key, "Logfile") == 0) && base.Remove(key))) {
        _Logfile = "";
        return true;
      }
      if (((_comparer.Compare(key, "Max Log File Size") == 0) && base.Remove(key))) {
        _MaxLogFileSize = "";
        return true;
      }
      if (((_comparer.Compare(key, "Offline") == 0) && base.Remove(key))) {
        _Offline = false;
        return true;
      }
      if (((_comparer.Compare(key, "Other") == 0) && base.Remove(key))) {
        _Other = "";
        return true;
      }
      if (((_comparer.Compare(key, "Pool Idle Timeout") == 0) && base.Remove(key))) {
        _PoolIdleTimeout = "";
        return true;
      }
      if (((_comparer.Compare(key, "Pool Max Size") == 0) && base.Remove(key))) {
        _PoolMaxSize = "100";
        return true;
      }
      if (((_comparer.Compare(key, "Pool Wait Time") == 0) && base.Remove(key))) {
        _PoolWaitTime = "";
        return true;
      }
      if (((_comparer.Compare(key, "RTK") == 0) && base.Remove(key))) {
        _RTK = "";
        return true;
      }
      if (((_comparer.Compare(key, "Support Enhanced SQL") == 0) && base.Remove(key))) {
        _SupportEnhancedSQL = true;
        return true;
      }
      if (((_comparer.Compare(key, "Tables") == 0) && base.Remove(key))) {
        _Tables = "";
        return true;
      }
      if (((_comparer.Compare(key, "Use Connection Pooling") == 0) && base.Remove(key))) {
        _UseConnectionPooling = false;
        return true;
      }
      if (((_comparer.Compare(key, "Verbosity") == 0) && base.Remove(key))) {
        _Verbosity = "1";
        return true;
      }
      if (((_comparer.Compare(key, "Views") == 0) && base.Remove(key))) {
        _Views = "";
        return true;
      }
      
      return false;
    }
    
    /// <summary>
    /// Returns the exception rather than throwing it, so the indexer's throw statement raises it;
    /// the message comes from passing the format and the keyword to dcp170D.TY.L.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      
      string format = "Keyword not supported: '{0}'";
      return new ArgumentException(dcp170D.TY.L(format, new object[] {
                  keyword}));
    }
    
    /// <summary>
    /// Writes through base rather than this, so the value lands in the base dictionary without
    /// re-entering TrySetValue and the property setter. This Convert.ToString uses the current
    /// culture.
    /// </summary>
    private void SetValue(string key, object value) {
      
      base[key] = ((value == null) ? null : Convert.ToString(value));
    }
    
    public override bool TryGetValue(string key, out object value) {
      
      // Removing all whitespace and lowercasing lets "Data Source", "DATASOURCE" and "data
      // source" all reach the datasource branch.
      key = Regex.Replace(key, "\\s+", string.Empty).ToLowerInvariant();
      value = null;
      
      // Documented keywords yield the typed property value, a bool for Offline, SupportEnhancedSQL
      // and UseConnectionPooling; false is returned only for keywords that are neither documented
      // nor in the undocumented list.
      if ((_comparer.Compare(key, "datasource") == 0)) {
        value = DataSource;
      } else if ((_comparer.Compare(key, "location") == 0)) {
        value = Location;
      } else if ((_comparer.Compare(key, "logfile") == 0)) {
        value = Logfile;
      } else if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
        value = MaxLogFileSize;
      } else if ((_comparer.Compare(key, "offline") == 0)) {
        value = Offline;
      } else if ((_comparer.Compare(key, "other") == 0)) {
        value = Other;
      } else if ((_comparer.Compare(key, "poolidletimeout") == 0)) {
        value = PoolIdleTimeout;
      } else if ((_comparer.Compare(key, "poolmaxsize") == 0)) {
        value = PoolMaxSize;
      } else if ((_comparer.Compare(key, "poolwaittime") == 0)) {
        value = PoolWaitTime;
      } else if ((_comparer.Compare(key, "rtk") == 0)) {
        value = RTK;
      } else if ((_comparer.Compare(key, "supportenhancedsql") == 0)) {
        value = SupportEnhancedSQL;
      } else if ((_comparer.Compare(key, "tables") == 0)) {
        value = Tables;
      } else if ((_comparer.Compare(key, "useconnectionpooling") == 0)) {
        value = UseConnectionPooling;
      } else if ((_comparer.Compare(key, "verbosity") == 0)) {
        value = Verbosity;
      } else if ((_comparer.Compare(key, "views") == 0)) {
        value = Views;
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        
        // An allowed undocumented keyword that was never set still returns true, with a null
        // value.
        if (UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          value = null;
        }
      } else {
        
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Uses the same normalisation as TryGetValue and assigns through the public property setters,
    /// so each successful set also updates the base dictionary. Convert.ToString turns null into an
    /// empty string. Convert.ToBoolean turns null into false and accepts only strings such as
    /// "true" or "False", throwing FormatException for others.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      
      key = Regex.Replace(key, "\\s+", string.Empty).ToLowerInvariant();
      
      if ((_comparer.Compare(key, "datasource") == 0)) {
        DataSource = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "location") == 0)) {
        Location = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "logfile") == 0)) {
        Logfile = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
        MaxLogFileSize = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "offline") == 0)) {
        Offline = Convert.ToBoolean(value);
      } else if ((_comparer.Compare(key, "other") == 0)) {
        Other = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "poolidletimeout") == 0)) {
        PoolIdleTimeout = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "poolmaxsize") == 0)) {
        PoolMaxSize = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "poolwaittime") == 0)) {
        PoolWaitTime = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "rtk") == 0)) {
        RTK = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "supportenhancedsql") == 0)) {
        SupportEnhancedSQL = Convert.ToBoolean(value);
      } else if ((_comparer.Compare(key, "tables") == 0)) {
        Tables = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "useconnectionpooling") == 0)) {
        UseConnectionPooling = Convert.ToBoolean(value);
      } else if ((_comparer.Compare(key, "verbosity") == 0)) {
        Verbosity = Convert.ToString(value);
      } else if ((_comparer.Compare(key, "views") == 0)) {
        Views = Convert.ToString(value);
      } else if (ProviderUndocumentedPropertyList.Contains(key)) {
        
        // Undocumented values are stored as strings only in this separate dictionary, never in the
        // base dictionary; the ConnectionString getter appends them from here.
        if (UndocumentedProperties.ContainsKey(key)) {
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
      } else {
        
        return false;
      }
      
      return true;
    }
    
    /// <summary>
    /// Entries must stay lowercase and free of spaces, because keys are normalised that way before
    /// List.Contains, which compares ordinally and case-sensitively. A new list is returned on each
    /// call, and each instance caches its own.
    /// </summary>
    private static List<string> GetDefaultUndocumentedPropertyList() {
      
      string[] names = new string[] {
              "allowreadonlycolumnsinupdate",
              "batchsize",
              "booleanasbit",
              "cachecommandtimeout",
              "cacheoptions",
              "cachetransactionsize",
              "charset",
              "checkpromptmode",
              "clientculture",
              "connectonopen",
              "connecttimeout",
              "contentbidiformatstr",
              "convertdatetimetogmt",
              "culture",
              "defaultcolumnsize",
              "enableforeignkeydetection",
              "enablemultipesyncs",
              "encalgo",
              "enciv",
              "enckey",
              "enckeylen",
              "excludeembeddedschemas",
              "executestoredprocforschema",
              "ignoretypeerrors",
              "ignoretypes",
              "includedualtable",
              "limitkeysize",
              "maptoint",
              "maptolongvarchar",
              "maptowvarchar",
              "maximumcolumnsize",
              "maxprecision",
              "maxthreads",
              "metadatabidiformatstr",
              "minimumdatetime",
              "oauthtokenleasetime",
              "odadriverclass",
              "odajndiname",
              "odapassword",
              "odapropertyconfigid",
              "odaurl",
              "odauser",
              "password",
              "preloaddatalocation",
              "querycache",
              "replaceinvaliddateswithnull",
              "replaceinvalidtypeswithnull",
              "replicateignoredeletederrors",
              "replicateinterval",
              "replicatestartdate",
              "schemacacheduration",
              "setbigstringtryclob",
              "sslcert",
              "supportaccesslinkedmode",
              "uppercaseidentifiers",
              "url",
              "usecacheinaccesslinkedmode",
              "user"};
      
      return new List<string>(names);
    }
  }
}
