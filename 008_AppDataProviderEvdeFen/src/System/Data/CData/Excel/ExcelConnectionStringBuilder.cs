/*
 * Builds and reads connection strings for an Excel data provider, holding 37 documented settings
 * in typed fields and a separate list of extra lowercase keys in a side dictionary. Each typed
 * property setter writes its field and then mirrors the value as text into the base
 * DbConnectionStringBuilder dictionary under a spaced name such as "Excel File". The indexer
 * strips whitespace from a key, lowercases it, and routes it to TryGetValue or TrySetValue. Those
 * methods try the typed names first and the undocumented list second, and any other key raises
 * ArgumentException. Clear, Remove and the DefaultValue attributes each repeat the default of
 * every setting, so all three must agree.
 */
using App.DataProvider.EvdeFen;

using System;
using System.ComponentModel;
using System.Data.Common;
using System.Drawing.Design;
using System.IO;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections.ObjectModel;
using System.Collections;

namespace System.Data.CData.Excel {
  /// <summary>
  /// A strongly-typed connection string builder for the provider.
  /// Use this class to construct syntactically correct connection strings, optionally constraining the valid keywords and associated value ranges.
  /// </summary>
  /// <example>
  /// '<code language='CSharp'>
  /// //This sample illustrates some basic setup. The property list below is not exhaustive--be sure to configure any required settings.
  /// var cs = new ExcelConnectionStringBuilder();
  /// //Specify the location of your Excel file.
  /// cs.ExcelFile = @"C:\path\to\my\excel\file.xls";   // <--- SPECIFY EXCEL FILE LOCATION
  /// //Set values for any other necessary properties.
  /// cs.OtherProperty = "...";  
  /// using(var conn = new ExcelConnection(cs.ConnectionString)){
  ///   //...
  /// }
  /// </code>
  /// </example>
  [System.ComponentModel.DefaultProperty("AutoCache")]
  [System.ComponentModel.TypeConverter(typeof(ExcelConnectionStringBuilderPropertySorter))]
  public class ExcelConnectionStringBuilder : DbConnectionStringBuilder {

    /// <summary>
    /// Backing fields for the typed properties, in the same alphabetical order as Keys. Their
    /// defaults are set by Clear and restored one at a time by Remove. Outside those two methods,
    /// they are written only through the property setters, which also copy the value into the base
    /// dictionary. That keeps the field and the serialized entry in step.
    /// </summary>
    private bool _AllowFormula;
    private bool _AutoCache;
    private bool _BufferChanges;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private string _CacheProvider;
    private bool _CacheQueryResult;
    /// <summary>
    /// Numeric and size settings such as this one, the pool sizes, RowScanDepth and Verbosity are
    /// kept as raw strings. Nothing in this class parses them, so a value like "abc" is stored and
    /// emitted unchanged.
    /// </summary>
    private string _ConnectionLifeTime;
    private string _DefineTables;
    private string _EmptyValueMode;
    private string _ExcelFile;
    private bool _HasCrossSheetReferences;
    private string _Header;
    private bool _IgnoreCalcError;
    private string _Location;
    private string _Logfile;
    private string _MaxLogFileSize;
    private string _NullValueMode;
    private bool _Offline;
    private string _Orientation;
    private string _Other;
    private string _PoolIdleTimeout;
    private string _PoolMaxSize;
    private string _PoolMinSize;
    private string _PoolWaitTime;
    private string _PseudoColumns;
    private bool _Readonly;
    private bool _Recalculate;
    private string _RowScanDepth;
    private string _RTK;
    private bool _SupportEnhancedSQL;
    private string _Tables;
    private string _TypeDetectionScheme;
    private bool _UseConnectionPooling;
    private string _Verbosity;
    private string _Views;

    /// <summary>
    /// Holds the values of listed but untyped keys, keyed by their lowercase, space-free form (for
    /// example "user"). The dictionary is created on first access through UndocumentedProperties
    /// and dropped by Clear. These entries never reach the base dictionary, so base lookups and the
    /// base ConnectionString getter do not see them.
    /// </summary>
    private Dictionary<string, string> _undocumentedProperties;
    /// <summary>
    /// Whitelist of the untyped keys that TrySetValue will accept. It is filled lazily from
    /// GetDefaultUndocumentedPropertyList, and each instance gets its own list.
    /// </summary>
    private List<string> _providerUndocumentedPropertyList;
    

    /// <summary>
    /// Passing the empty string means the ConnectionString setter takes its null-or-empty branch,
    /// so a new builder starts with every field at its default and nothing set in the base
    /// dictionary.
    /// </summary>
    public ExcelConnectionStringBuilder() : this("") { }

    /// <summary>
    /// ExcelConnectionStringBuilder constructor that takes a connection string.
    /// </summary>
    /// <example>
    /// '<code language='CSharp'>
    /// //This sample illustrates some basic setup. The property list below is not exhaustive--be sure to configure any required settings.
    /// var cs = new ExcelConnectionStringBuilder("Excel File='C:\path\to\my\excel\file.xlsx';");
    /// using(var conn = new ExcelConnection(cs.ConnectionString)){
    ///   //...
    /// }
    /// </code>
    /// </example>
    public ExcelConnectionStringBuilder(string connString) {
      // Reset the fields and the side dictionary before parsing, so any key missing from
      // connString keeps its default value.
      this.Clear();
      // This assignment uses this class's ConnectionString property, not the base one. The input
      // is first normalized through ConnectionStringParser and ConnectionStringWriter and only
      // then handed to the base.
      this.ConnectionString = connString;
    }
    /// <summary>
    /// Cache for the Keys property. It is built on first read and kept for the life of the
    /// instance, including across Clear.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
    /// <summary>
    /// Matches runs of whitespace of any length. TryGetValue and TrySetValue replace every match
    /// with nothing, so "Excel File", "ExcelFile" and "Excel   File" all reduce to "excelfile"
    /// after lowercasing.
    /// </summary>
    static Regex regex = new Regex(@"\s+");
    /// <summary>
    /// Case-insensitive ordinal comparison, used for all keyword matching. TryGetValue and
    /// TrySetValue lowercase the key anyway; Remove and ContainsKey rely on this comparer alone to
    /// ignore case.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;


    /// <summary>
    /// Provides a means of iterating through list of valid keywords.
    /// </summary>
    public override ICollection Keys {
      get {
        // The list is built only on the first call. Its order decides the order of typed pairs in
        // the ConnectionString output. It holds only the 37 spaced display names, so untyped keys
        // never appear in Keys and the getter has to walk them separately.
        if (_validKeyWords == null) {
          List<string> validKeyWords = new List<string>();
          validKeyWords.Add("Allow Formula");
          validKeyWords.Add("Auto Cache");
          validKeyWords.Add("Buffer Changes");
          validKeyWords.Add("Cache Connection");
          validKeyWords.Add("Cache Location");
          validKeyWords.Add("Cache Metadata");
          validKeyWords.Add("Cache Provider");
          validKeyWords.Add("Cache Query Result");
          validKeyWords.Add("Connection Life Time");
          validKeyWords.Add("Define Tables");
          validKeyWords.Add("Empty Value Mode");
          validKeyWords.Add("Excel File");
          validKeyWords.Add("Has Cross Sheet References");
          validKeyWords.Add("Header");
          validKeyWords.Add("Ignore Calc Error");
          validKeyWords.Add("Location");
          validKeyWords.Add("Logfile");
          validKeyWords.Add("Max Log File Size");
          validKeyWords.Add("Null Value Mode");
          validKeyWords.Add("Offline");
          validKeyWords.Add("Orientation");
          validKeyWords.Add("Other");
          validKeyWords.Add("Pool Idle Timeout");
          validKeyWords.Add("Pool Max Size");
          validKeyWords.Add("Pool Min Size");
          validKeyWords.Add("Pool Wait Time");
          validKeyWords.Add("Pseudo Columns");
          validKeyWords.Add("Readonly");
          validKeyWords.Add("Recalculate");
          validKeyWords.Add("Row Scan Depth");
          validKeyWords.Add("RTK");
          validKeyWords.Add("Support Enhanced SQL");
          validKeyWords.Add("Tables");
          validKeyWords.Add("Type Detection Scheme");
          validKeyWords.Add("Use Connection Pooling");
          validKeyWords.Add("Verbosity");
          validKeyWords.Add("Views");
          // Wrapping a copied array in a ReadOnlyCollection stops callers from adding or removing
          // keywords through the ICollection they get back.
          _validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(validKeyWords.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    ///  The a formatted connection string containing valid, non-default keyword/value pairs.
    /// </summary>
    public string ConnectionString {
      // Rebuilds the string on every read: typed settings come first in Keys order, then untyped
      // ones in whitelist order. All pairs go through ConnectionStringWriter, so quoting and
      // separators are handled there.
      get {
        ConnectionStringWriter sb = new ConnectionStringWriter();
        foreach (string keyword in this.Keys) {
          // Emitted keys are lowercase with spaces, for example "excel file". The setter accepts
          // that form back, because TrySetValue strips spaces and ignores case.
          string key = keyword.ToLowerInvariant();
          object ini;
          // ShouldSerialize asks the base dictionary whether the key is present, ignoring case. An
          // entry exists only after a setter has run since the last Clear or Remove. So an
          // untouched setting is left out even though its field holds a default, while an
          // explicitly assigned default such as AllowFormula = true is written out.
          if (this.ShouldSerialize(key) && this.TryGetValue(key, out ini)) {
            // The indexer reads the value again through TryGetValue, and invariant-culture
            // conversion turns bools into "True" or "False". For example, AllowFormula = false
            // produces the pair ("allow formula", "False"). A string property assigned null is
            // passed on as null.
            sb.AddProp(key, (this[key] == null ? null : Convert.ToString(this[key], System.Globalization.CultureInfo.InvariantCulture)));
          }
        }

        // Untyped keys follow the typed ones. A key is written only if it has a value in
        // UndocumentedProperties, so a listed key that was never assigned is skipped.
        foreach (string keyword in this.ProviderUndocumentedPropertyList ) {
          string key = keyword.ToLowerInvariant();
          // Both the whitelist entries and the dictionary keys are already lowercase and
          // space-free, so the case-sensitive dictionary lookup matches.
          if ( UndocumentedProperties.ContainsKey(key) ) {
            sb.AddProp(key, UndocumentedProperties[key]);
          }
        }

        return sb.ToString();
      }
      set {
        // Null or empty input skips parsing and goes straight to the base setter, which leaves the
        // builder without entries.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
          return;
        }
        // ConnectionStringParser returns one key/value pair per Next call and returns null once
        // the input is used up. Each pair is re-emitted through the writer, so the base setter
        // receives text in the writer's format.
        var props = new ConnectionStringParser(value);
        ConnectionStringPair prop;
        ConnectionStringWriter sb = new ConnectionStringWriter();
        while ((prop = props.Next()) != null) {
          sb.AddProp(prop.Key, prop.Value);
        }
        // DbConnectionStringBuilder's setter clears the builder, which runs this class's Clear,
        // and then assigns each parsed pair through the indexer. Each key therefore reaches
        // TrySetValue, so assigning ConnectionString replaces earlier settings instead of merging
        // with them. A key that is neither typed nor whitelisted throws ArgumentException at this
        // point.
        base.ConnectionString = sb.ToString();
      }
    }

    /// <summary>
    /// Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.
    /// </summary>
      [System.ComponentModel.DisplayName("Allow Formula")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("Data")]
      [System.ComponentModel.DefaultValue(true)]
      [System.ComponentModel.Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
      public bool AllowFormula {
        // Every typed property follows this pattern: the getter returns the field, and the setter
        // stores the field and then calls SetValue with the spaced display name. The DefaultValue
        // attribute, the value set in Clear and the value restored in Remove must match; for this
        // property all three are true.
        get { return _AllowFormula; }
        set {
          _AllowFormula = value;
          // The spaced name passed here is the form Remove recognizes. A bool is stored in the
          // base dictionary as "True" or "False".
          SetValue("Allow Formula", value);
        }
      }

    /// <summary>
    /// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider. Configured with CacheQueryResult.
    /// </summary>
      [System.ComponentModel.DisplayName("Auto Cache")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]

      public bool AutoCache {
        // The class-level DefaultProperty attribute names this property, so designers that honour
        // that attribute select it first.
        get { return _AutoCache; }
        set {
          _AutoCache = value;
          SetValue("Auto Cache", value);
        }
      }

    /// <summary>
    /// Indicates whether to hold changes to the data in memory until the connection is closed.
    /// </summary>
      [System.ComponentModel.Category("Connection")]
      [System.ComponentModel.DisplayName("Buffer Changes")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue(true)]
      [System.ComponentModel.Description("Indicates whether to hold changes to the data in memory until the connection is closed.")]
      public bool BufferChanges {
        get { return _BufferChanges; }
        set {
          _BufferChanges = value;
          SetValue("Buffer Changes", value);
        }
      }

    /// <summary>
    /// The connection string for the cache database. Always used in conjunction with CacheProvider. Setting both properties will override the value set for CacheLocation for caching data.
    /// </summary>
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Cache Connection")]
      public string CacheConnection {
        // CacheConnection, CacheLocation and CacheProvider are stored independently. This class
        // does not check that they are set together or in any particular combination.
        get { return _CacheConnection; }
        set {
          _CacheConnection = value;
          SetValue("Cache Connection", value);
        }
      }

    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// </summary>
      [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
      [System.ComponentModel.DisplayName("Cache Location")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Category("Caching")]
      public string CacheLocation {
        get { return _CacheLocation; }
        set {
          _CacheLocation = value;
          SetValue("Cache Location", value);
        }
      }

    /// <summary>
    /// Whether or not to cache the table metadata to a file store.
    /// </summary>
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.DisplayName("Cache Metadata")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("Whether or not to cache the table metadata to a file store.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool CacheMetadata {
        get { return _CacheMetadata; }
        set {
          _CacheMetadata = value;
          SetValue("Cache Metadata", value);
        }
      }

    /// <summary>
    /// The name of the provider to be used to cache data.
    /// </summary>
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.DisplayName("Cache Provider")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("The name of the provider to be used to cache data.")]
      [System.ComponentModel.DefaultValue("")]
      public string CacheProvider {
        get { return _CacheProvider; }
        set {
          _CacheProvider = value;
          SetValue("Cache Provider", value);
        }
      }

    /// <summary>
    /// With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.
    /// </summary>
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.DisplayName("Cache Query Result")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
      public bool CacheQueryResult {
        get { return _CacheQueryResult; }
        set {
          _CacheQueryResult = value;
          SetValue("Cache Query Result", value);
        }
      }

    /// <summary>
    /// The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.
    /// </summary>
      [System.ComponentModel.Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Connection Life Time")]
      [System.ComponentModel.DefaultValue("0")]
      public string ConnectionLifeTime {
        // The default here and in Clear is the string "0", not a number. Any text assigned is kept
        // as it is.
        get { return _ConnectionLifeTime; }
        set {
          _ConnectionLifeTime = value;
          SetValue("Connection Life Time", value);
        }
      }

    /// <summary>
    /// Define the tables within the Excel Spreadsheet.
    /// </summary>
      [System.ComponentModel.Category("Connection")]
      [System.ComponentModel.DisplayName("Define Tables")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Description("Define the tables within the Excel Spreadsheet.")]
      public string DefineTables {
        get { return _DefineTables; }
        set {
          _DefineTables = value;
          SetValue("Define Tables", value);
        }
      }

    /// <summary>
    /// Indicates whether to read the empty values as empty or as null.
    /// </summary>
      [System.ComponentModel.Category("Data")]
      [System.ComponentModel.DefaultValue("ReadAsEmpty")]
      [System.ComponentModel.TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
      [CandidateValue("ReadAsEmpty,ReadAsNull")]
      [System.ComponentModel.Description("Indicates whether to read the empty values as empty or as null.")]
      [System.ComponentModel.DisplayName("Empty Value Mode")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      public string EmptyValueMode {
        // The CandidateValue list and the TypeConverter only offer these choices to designers.
        // TrySetValue and this setter accept any string, so an unlisted mode is stored unchanged.
        get { return _EmptyValueMode; }
        set {
          _EmptyValueMode = value;
          SetValue("Empty Value Mode", value);
        }
      }

    /// <summary>
    /// The location of an Excel file.
    /// </summary>
      [MyBrowsable]
      [System.ComponentModel.DisplayName("Excel File")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("Connection")]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Description("The location of an Excel file.")]
      [System.ComponentModel.Editor(typeof(FileSelector), typeof(UITypeEditor))]
      public string ExcelFile {
        // The Editor attribute attaches FileSelector as the UITypeEditor for this property in
        // designers. The path is stored as text and is not checked for existence here.
        get { return _ExcelFile; }
        set {
          _ExcelFile = value;
          SetValue("Excel File", value);
        }
      }

    /// <summary>
    /// Indicates how cross sheet references are handled.
    /// </summary>
      [System.ComponentModel.DisplayName("Has Cross Sheet References")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]

      [System.ComponentModel.Category("Data")]
      [System.ComponentModel.Description("Indicates how cross sheet references are handled.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool HasCrossSheetReferences {
        get { return _HasCrossSheetReferences; }
        set {
          _HasCrossSheetReferences = value;
          SetValue("Has Cross Sheet References", value);
        }
      }

    /// <summary>
    /// Indicates whether the first row should be used as a column header.
    /// </summary>
      [System.ComponentModel.Category("Connection")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("true")]
      [System.ComponentModel.DisplayName("Header")]
      [System.ComponentModel.Description("Indicates whether the first row should be used as a column header.")]
      public string Header {
        // Header is a string property even though its default reads "true". Setting it with a bool
        // through the indexer goes through Convert.ToString and stores "True".
        get { return _Header; }
        set {
          _Header = value;
          SetValue("Header", value);
        }
      }

    /// <summary>
    /// Indicates whether to ignore errors that occurred during the calculation.
    /// </summary>
      [System.ComponentModel.DisplayName("Ignore Calc Error")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("Data")]
      [System.ComponentModel.Description("Indicates whether to ignore errors that occurred during the calculation.")]
      [System.ComponentModel.DefaultValue(false)]
      public bool IgnoreCalcError {
        get { return _IgnoreCalcError; }
        set {
          _IgnoreCalcError = value;
          SetValue("Ignore Calc Error", value);
        }
      }

    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// </summary>
      [System.ComponentModel.DisplayName("Location")]
      [System.ComponentModel.Editor(typeof(FolderSelector), typeof(UITypeEditor))]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
      [System.ComponentModel.Category("Schema")]
      public string Location {
        // FolderSelector is attached as the designer editor. Note that TryGetValue reads this
        // property without the this. prefix, unlike the others; the effect is the same.
        get { return _Location; }
        set {
          _Location = value;
          SetValue("Location", value);
        }
      }

    /// <summary>
    /// A path to the log file.
    /// </summary>
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.DisplayName("Logfile")]
      [System.ComponentModel.Category("Logging")]
      [System.ComponentModel.Description("A path to the log file.")]
      [System.ComponentModel.Editor(typeof(FileSelector), typeof(UITypeEditor))]
      public string Logfile {
        get { return _Logfile; }
        set {
          _Logfile = value;
          SetValue("Logfile", value);
        }
      }

    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </summary>
      [System.ComponentModel.DefaultValue("20MB")]
      [System.ComponentModel.Category("Logging")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
      [System.ComponentModel.DisplayName("Max Log File Size")]
      public string MaxLogFileSize {
        // A size text such as "20MB" is kept verbatim. No unit parsing or byte conversion happens
        // in this class.
        get { return _MaxLogFileSize; }
        set {
          _MaxLogFileSize = value;
          SetValue("Max Log File Size", value);
        }
      }

    /// <summary>
    /// Indicates whether to read empty cells as null or as empty.
    /// </summary>
      [System.ComponentModel.DisplayName("Null Value Mode")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
      [System.ComponentModel.Category("Data")]
      [CandidateValue("ReadAsNull,ReadAsEmpty")]
      [System.ComponentModel.Description("Indicates whether to read empty cells as null or as empty.")]
      [System.ComponentModel.DefaultValue("ReadAsNull")]
      public string NullValueMode {
        // This default, "ReadAsNull", sits next to EmptyValueMode, whose default is "ReadAsEmpty".
        // The two properties are stored independently and are not reconciled here.
        get { return _NullValueMode; }
        set {
          _NullValueMode = value;
          SetValue("Null Value Mode", value);
        }
      }

    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// </summary>
      [System.ComponentModel.DisplayName("Offline")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Category("Caching")]
      [System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
      public bool Offline {
        get { return _Offline; }
        set {
          _Offline = value;
          SetValue("Offline", value);
        }
      }

    /// <summary>
    /// Indicates whether the data in Excel is laid out horizontally or vertically.
    /// </summary>
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Orientation")]
      [CandidateValue("Horizontal,Vertical")]
      [System.ComponentModel.TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
      [System.ComponentModel.Description("Indicates whether the data in Excel is laid out horizontally or vertically.")]
      [System.ComponentModel.DefaultValue("Vertical")]
      [System.ComponentModel.Category("Connection")]
      public string Orientation {
        // Orientation, like the other CandidateValue properties, accepts any string through the
        // indexer; "Vertical" is restored by Clear and Remove.
        get { return _Orientation; }
        set {
          _Orientation = value;
          SetValue("Orientation", value);
        }
      }

    /// <summary>
    /// Hidden properties needed only in specific use cases.
    /// </summary>
      [System.ComponentModel.Description("Hidden properties needed only in specific use cases.")]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Other")]
      [System.ComponentModel.DefaultValue("")]
      public string Other {
        // Other is held as one opaque string. It is not split into separate keys, so its content
        // never reaches TrySetValue or the untyped dictionary.
        get { return _Other; }
        set {
          _Other = value;
          SetValue("Other", value);
        }
      }

    /// <summary>
    /// The allowed idle time for a connection.
    /// </summary>
      [System.ComponentModel.Category("")]
      [System.ComponentModel.DisplayName("Pool Idle Timeout")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Description("The allowed idle time for a connection.")]
      public string PoolIdleTimeout {
        get { return _PoolIdleTimeout; }
        set {
          _PoolIdleTimeout = value;
          SetValue("Pool Idle Timeout", value);
        }
      }

    /// <summary>
    /// The maximum connections in the pool.
    /// </summary>
      [System.ComponentModel.Description("The maximum connections in the pool.")]
      [System.ComponentModel.DefaultValue("100")]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Pool Max Size")]
      public string PoolMaxSize {
        // PoolMaxSize ("100") and PoolMinSize ("1") are separate strings. Their relation is not
        // checked here.
        get { return _PoolMaxSize; }
        set {
          _PoolMaxSize = value;
          SetValue("Pool Max Size", value);
        }
      }

    /// <summary>
    /// The minimum number of connections in the pool.
    /// </summary>
      [System.ComponentModel.Category("")]
      [System.ComponentModel.DisplayName("Pool Min Size")]
      [System.ComponentModel.Description("The minimum number of connections in the pool.")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("1")]
      public string PoolMinSize {
        get { return _PoolMinSize; }
        set {
          _PoolMinSize = value;
          SetValue("Pool Min Size", value);
        }
      }

    /// <summary>
    /// The max seconds to wait for an available connection.
    /// </summary>
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.DisplayName("Pool Wait Time")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.Description("The max seconds to wait for an available connection.")]
      public string PoolWaitTime {
        get { return _PoolWaitTime; }
        set {
          _PoolWaitTime = value;
          SetValue("Pool Wait Time", value);
        }
      }

    /// <summary>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </summary>
      [System.ComponentModel.Category("")]
      [System.ComponentModel.DisplayName("Pseudo Columns")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
      public string PseudoColumns {
        get { return _PseudoColumns; }
        set {
          _PseudoColumns = value;
          SetValue("Pseudo Columns", value);
        }
      }

    /// <summary>
    /// You can use this property to enforce read-only access to Excel from the provider.
    /// </summary>
      [System.ComponentModel.Description("You can use this property to enforce read-only access to Excel from the provider.")]
      [System.ComponentModel.DisplayName("Readonly")]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      public bool Readonly {
        get { return _Readonly; }
        set {
          _Readonly = value;
          SetValue("Readonly", value);
        }
      }

    /// <summary>
    /// Indicates whether to recalculate all formulas when data is read.
    /// </summary>
      [System.ComponentModel.DefaultValue(true)]
      [System.ComponentModel.DisplayName("Recalculate")]
      [System.ComponentModel.Description("Indicates whether to recalculate all formulas when data is read.")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Category("Data")]
      public bool Recalculate {
        get { return _Recalculate; }
        set {
          _Recalculate = value;
          SetValue("Recalculate", value);
        }
      }

    /// <summary>
    /// Set this property to control control the number of rows scanned when TypeDetectionScheme is set to RowScan.
    /// </summary>
      [System.ComponentModel.Category("")]
      [System.ComponentModel.DisplayName("Row Scan Depth")]
      [System.ComponentModel.DefaultValue("15")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("Set this property to control control the number of rows scanned when TypeDetectionScheme is set to RowScan.")]
      public string RowScanDepth {
        // The default, "15", is text. It is emitted unchanged and is not tied to
        // TypeDetectionScheme in this class.
        get { return _RowScanDepth; }
        set {
          _RowScanDepth = value;
          SetValue("Row Scan Depth", value);
        }
      }

    /// <summary>
    /// The runtime key used for licensing.
    /// </summary>
      [System.ComponentModel.DisplayName("RTK")]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.Description("The runtime key used for licensing.")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue("")]
      public string RTK {
        // RTK is stored and emitted like any other string setting, so it appears in the
        // ConnectionString output once assigned.
        get { return _RTK; }
        set {
          _RTK = value;
          SetValue("RTK", value);
        }
      }

    /// <summary>
    /// Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
    /// </summary>
      [System.ComponentModel.DisplayName("Support Enhanced SQL")]
      [System.ComponentModel.Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DefaultValue(true)]
      [System.ComponentModel.Category("")]
      public bool SupportEnhancedSQL {
        get { return _SupportEnhancedSQL; }
        set {
          _SupportEnhancedSQL = value;
          SetValue("Support Enhanced SQL", value);
        }
      }

    /// <summary>
    /// Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.
    /// </summary>
      [System.ComponentModel.DisplayName("Tables")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
      [System.ComponentModel.Category("Schema")]
      [System.ComponentModel.DefaultValue("")]
      public string Tables {
        get { return _Tables; }
        set {
          _Tables = value;
          SetValue("Tables", value);
        }
      }

    /// <summary>
    /// Determines how to determine the data type of columns.
    /// </summary>
      [System.ComponentModel.Description("Determines how to determine the data type of columns.")]
      [System.ComponentModel.DisplayName("Type Detection Scheme")]
      [CandidateValue("None,RowScan,ColumnFormat")]
      [System.ComponentModel.DefaultValue("ColumnFormat")]
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
      public string TypeDetectionScheme {
        // The CandidateValue list offers three schemes, with "ColumnFormat" as the default in the
        // attribute, in Clear and in Remove.
        get { return _TypeDetectionScheme; }
        set {
          _TypeDetectionScheme = value;
          SetValue("Type Detection Scheme", value);
        }
      }

    /// <summary>
    /// Enables connection pooling.
    /// </summary>
      [System.ComponentModel.Category("")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("Enables connection pooling.")]
      [System.ComponentModel.DisplayName("Use Connection Pooling")]
      [System.ComponentModel.DefaultValue(false)]
      public bool UseConnectionPooling {
        get { return _UseConnectionPooling; }
        set {
          _UseConnectionPooling = value;
          SetValue("Use Connection Pooling", value);
        }
      }

    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </summary>
      [System.ComponentModel.DefaultValue("1")]
      [System.ComponentModel.Category("Logging")]
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
      [System.ComponentModel.DisplayName("Verbosity")]
      public string Verbosity {
        // Verbosity is kept as the string "1" by default, not as a number.
        get { return _Verbosity; }
        set {
          _Verbosity = value;
          SetValue("Verbosity", value);
        }
      }

    /// <summary>
    /// Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.
    /// </summary>
      [System.ComponentModel.RefreshProperties(System.ComponentModel.RefreshProperties.All)]
      [System.ComponentModel.DisplayName("Views")]
      [System.ComponentModel.DefaultValue("")]
      [System.ComponentModel.Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
      [System.ComponentModel.Category("Schema")]
      public string Views {
        // Views is the last entry in Keys, so when it is set it is the last typed pair before any
        // untyped ones.
        get { return _Views; }
        set {
          _Views = value;
          SetValue("Views", value);
        }
      }


    /// <summary>
    /// Overrides the base indexer so both reading and writing go through this class's keyword
    /// matching instead of straight to the base dictionary.
    /// </summary>
    public override object this[string key] {
      get {
        // TryGetValue returns true for every typed key whether or not it was set, so reading a
        // typed key never throws and returns the field's current value.
        object value = null;
        if (TryGetValue(key, out value)) {
          return value;
        }
        // An unknown key becomes an ArgumentException. A null key fails earlier, inside the
        // Regex.Replace call in TryGetValue.
        throw InvalidKeyword(key);
      }
      set {
        if (!TrySetValue(key, value)) {
          // Writes that match no typed or whitelisted key throw. This is also how an unsupported
          // key in a parsed connection string surfaces.
          throw InvalidKeyword(key);
        }
      }
    }

    /// <summary>
    /// Restores the connection string builder to its default state.
    /// </summary>
    public override void Clear() {
      // Empties the base dictionary first, so no keyword counts as set afterwards and the
      // ConnectionString getter emits nothing for the typed settings.
      base.Clear();
      // The fields are assigned directly rather than through the setters, so restoring the
      // defaults writes nothing into the base dictionary. These values must match each property's
      // DefaultValue attribute and the matching branch in Remove.
      this._AllowFormula = true;
      this._AutoCache = false;
      this._BufferChanges = true;
      this._CacheConnection = "";
      this._CacheLocation = "";
      this._CacheMetadata = false;
      this._CacheProvider = "";
      this._CacheQueryResult = false;
      this._ConnectionLifeTime = "0";
      this._DefineTables = "";
      this._EmptyValueMode = "ReadAsEmpty";
      this._ExcelFile = "";
      this._HasCrossSheetReferences = false;
      this._Header = "true";
      this._IgnoreCalcError = false;
      this._Location = "";
      this._Logfile = "";
      this._MaxLogFileSize = "20MB";
      this._NullValueMode = "ReadAsNull";
      this._Offline = false;
      this._Orientation = "Vertical";
      this._Other = "";
      this._PoolIdleTimeout = "";
      this._PoolMaxSize = "100";
      this._PoolMinSize = "1";
      this._PoolWaitTime = "";
      this._PseudoColumns = "";
      this._Readonly = false;
      this._Recalculate = true;
      this._RowScanDepth = "15";
      this._RTK = "";
      this._SupportEnhancedSQL = true;
      this._Tables = "";
      this._TypeDetectionScheme = "ColumnFormat";
      this._UseConnectionPooling = false;
      this._Verbosity = "1";
      this._Views = "";
      // Dropping the dictionary discards every untyped value. The next access creates an empty
      // one, while the whitelist and the Keys cache are kept.
      _undocumentedProperties = null;   
    }

    /// <summary>
    /// Removes the entry with the specified key from the collection.
    /// </summary>
    /// <returns>
    /// true if the key existed within the collection and was removed; false if the key did not exist.
    /// </returns>
    public override bool Remove(string key) {
            // Matches only the spaced display names, ignoring case. If the base entry existed, it
            // removes it and restores the field to the same default that Clear uses. A space-free
            // spelling such as "ExcelFile" matches no branch here and ends at the final return
            // false.
            if (0 == _comparer.Compare(key, "Allow Formula")) {
              // Returns false when the key was never set. Control then falls through the remaining
              // names, none of which match, and ends at return false.
              if (base.Remove(key))
              {
                // Mirrors the default from Clear, so ConnectionString stops emitting the key and
                // the getter reports the default again.
                this._AllowFormula = true;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Auto Cache")) {
              if (base.Remove(key))
              {
                this._AutoCache = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Buffer Changes")) {
              if (base.Remove(key))
              {
                this._BufferChanges = true;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Cache Connection")) {
              if (base.Remove(key))
              {
                this._CacheConnection = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Cache Location")) {
              if (base.Remove(key))
              {
                this._CacheLocation = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Cache Metadata")) {
              if (base.Remove(key))
              {
                this._CacheMetadata = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Cache Provider")) {
              if (base.Remove(key))
              {
                this._CacheProvider = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Cache Query Result")) {
              if (base.Remove(key))
              {
                this._CacheQueryResult = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Connection Life Time")) {
              if (base.Remove(key))
              {
                this._ConnectionLifeTime = "0";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Define Tables")) {
              if (base.Remove(key))
              {
                this._DefineTables = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Empty Value Mode")) {
              if (base.Remove(key))
              {
                this._EmptyValueMode = "ReadAsEmpty";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Excel File")) {
              if (base.Remove(key))
              {
                this._ExcelFile = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Has Cross Sheet References")) {
              if (base.Remove(key))
              {
                this._HasCrossSheetReferences = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Header")) {
              if (base.Remove(key))
              {
                this._Header = "true";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Ignore Calc Error")) {
              if (base.Remove(key))
              {
                this._IgnoreCalcError = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Location")) {
              if (base.Remove(key))
              {
                this._Location = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Logfile")) {
              if (base.Remove(key))
              {
                this._Logfile = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Max Log File Size")) {
              if (base.Remove(key))
              {
                this._MaxLogFileSize = "20MB";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Null Value Mode")) {
              if (base.Remove(key))
              {
                this._NullValueMode = "ReadAsNull";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Offline")) {
              if (base.Remove(key))
              {
                this._Offline = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Orientation")) {
              if (base.Remove(key))
              {
                this._Orientation = "Vertical";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Other")) {
              if (base.Remove(key))
              {
                this._Other = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Pool Idle Timeout")) {
              if (base.Remove(key))
              {
                this._PoolIdleTimeout = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Pool Max Size")) {
              if (base.Remove(key))
              {
                this._PoolMaxSize = "100";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Pool Min Size")) {
              if (base.Remove(key))
              {
                this._PoolMinSize = "1";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Pool Wait Time")) {
              if (base.Remove(key))
              {
                this._PoolWaitTime = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Pseudo Columns")) {
              if (base.Remove(key))
              {
                this._PseudoColumns = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Readonly")) {
              if (base.Remove(key))
              {
                this._Readonly = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Recalculate")) {
              if (base.Remove(key))
              {
                this._Recalculate = true;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Row Scan Depth")) {
              if (base.Remove(key))
              {
                this._RowScanDepth = "15";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "RTK")) {
              if (base.Remove(key))
              {
                this._RTK = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Support Enhanced SQL")) {
              if (base.Remove(key))
              {
                this._SupportEnhancedSQL = true;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Tables")) {
              if (base.Remove(key))
              {
                this._Tables = "";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Type Detection Scheme")) {
              if (base.Remove(key))
              {
                this._TypeDetectionScheme = "ColumnFormat";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Use Connection Pooling")) {
              if (base.Remove(key))
              {
                this._UseConnectionPooling = false;
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Verbosity")) {
              if (base.Remove(key))
              {
                this._Verbosity = "1";
                return true;
              }
              }
            if (0 == _comparer.Compare(key, "Views")) {
              if (base.Remove(key))
              {
                this._Views = "";
                return true;
              }
              }


      // Reached for unknown keys, for space-free spellings, and for whitelisted untyped keys.
      // Untyped values live in UndocumentedProperties and are left untouched by this method.
      return false;
    }


    /// <summary>
    /// Indicates whether the keyword exists in the collection.
    /// </summary>
    /// <returns>
    /// true if contains the keyword; otherwise, false.
    /// </returns>
    public override bool ContainsKey(string keyword) {

      // Accepts both the space-free and the spaced spelling of each typed keyword, ignoring case.
      // It returns true whether or not the setting has been assigned, so it reports a known
      // keyword rather than a stored entry. Unlike TryGetValue, it does not strip whitespace, so
      // extra spaces inside a name are not matched here.
      if (0 == _comparer.Compare(keyword, "AllowFormula") || 0 == _comparer.Compare(keyword, "Allow Formula")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "AutoCache") || 0 == _comparer.Compare(keyword, "Auto Cache")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "BufferChanges") || 0 == _comparer.Compare(keyword, "Buffer Changes")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "CacheConnection") || 0 == _comparer.Compare(keyword, "Cache Connection")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "CacheLocation") || 0 == _comparer.Compare(keyword, "Cache Location")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "CacheMetadata") || 0 == _comparer.Compare(keyword, "Cache Metadata")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "CacheProvider") || 0 == _comparer.Compare(keyword, "Cache Provider")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "CacheQueryResult") || 0 == _comparer.Compare(keyword, "Cache Query Result")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "ConnectionLifeTime") || 0 == _comparer.Compare(keyword, "Connection Life Time")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "DefineTables") || 0 == _comparer.Compare(keyword, "Define Tables")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "EmptyValueMode") || 0 == _comparer.Compare(keyword, "Empty Value Mode")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "ExcelFile") || 0 == _comparer.Compare(keyword, "Excel File")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "HasCrossSheetReferences") || 0 == _comparer.Compare(keyword, "Has Cross Sheet References")) {
        return true; 
      }
      // For one-word names, both comparisons use the same literal, so the second test repeats the
      // first.
      if (0 == _comparer.Compare(keyword, "Header") || 0 == _comparer.Compare(keyword, "Header")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "IgnoreCalcError") || 0 == _comparer.Compare(keyword, "Ignore Calc Error")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Location") || 0 == _comparer.Compare(keyword, "Location")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Logfile") || 0 == _comparer.Compare(keyword, "Logfile")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "MaxLogFileSize") || 0 == _comparer.Compare(keyword, "Max Log File Size")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "NullValueMode") || 0 == _comparer.Compare(keyword, "Null Value Mode")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Offline") || 0 == _comparer.Compare(keyword, "Offline")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Orientation") || 0 == _comparer.Compare(keyword, "Orientation")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Other") || 0 == _comparer.Compare(keyword, "Other")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "PoolIdleTimeout") || 0 == _comparer.Compare(keyword, "Pool Idle Timeout")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "PoolMaxSize") || 0 == _comparer.Compare(keyword, "Pool Max Size")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "PoolMinSize") || 0 == _comparer.Compare(keyword, "Pool Min Size")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "PoolWaitTime") || 0 == _comparer.Compare(keyword, "Pool Wait Time")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "PseudoColumns") || 0 == _comparer.Compare(keyword, "Pseudo Columns")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Readonly") || 0 == _comparer.Compare(keyword, "Readonly")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Recalculate") || 0 == _comparer.Compare(keyword, "Recalculate")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "RowScanDepth") || 0 == _comparer.Compare(keyword, "Row Scan Depth")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "RTK") || 0 == _comparer.Compare(keyword, "RTK")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "SupportEnhancedSQL") || 0 == _comparer.Compare(keyword, "Support Enhanced SQL")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Tables") || 0 == _comparer.Compare(keyword, "Tables")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "TypeDetectionScheme") || 0 == _comparer.Compare(keyword, "Type Detection Scheme")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "UseConnectionPooling") || 0 == _comparer.Compare(keyword, "Use Connection Pooling")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Verbosity") || 0 == _comparer.Compare(keyword, "Verbosity")) {
        return true; 
      }
      if (0 == _comparer.Compare(keyword, "Views") || 0 == _comparer.Compare(keyword, "Views")) {
        return true; 
      }
      // Anything else is checked against the base dictionary. Untyped values set through the
      // indexer are stored in UndocumentedProperties, not there, so this lookup does not find
      // them.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Builds the exception but does not throw it. Both indexer accessors throw the returned object
    /// themselves.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(System.String.Format("Keyword not supported: '{0}'", keyword));
    }

    /// <summary>
    /// Mirrors a typed value into the base dictionary, which is what ShouldSerialize checks later.
    /// Non-null values go through Convert.ToString, so a bool false is stored as "False". Null is
    /// passed to the base as null.
    /// </summary>
    private void SetValue(string key, object value) {
      base[key] = (value == null ? null : Convert.ToString(value));
    }

    /// <summary>
    /// Retrieves a value corresponding to the supplied key from the ExcelConnectionStringBuilder.
    /// </summary>
    /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
    public override bool TryGetValue(string key, out object value) {
      // Normalizes the key so display names, property names and emitted keys all match. For
      // example, "Max Log File Size" becomes "maxlogfilesize", which returns MaxLogFileSize,
      // "20MB" by default. This step must stay identical to the one in TrySetValue.
      key = regex.Replace(key, string.Empty);
      // Lowercasing is also required for the untyped branch below, where List.Contains and the
      // dictionary compare case-sensitively.
      key = key.ToLowerInvariant();

      // The out value is null whenever the method returns false.
      value = null;
            // Bool settings come back as boxed bools and the rest as strings. Callers that need
            // text, such as the ConnectionString getter, convert with the invariant culture.
            if (0 == _comparer.Compare(key, "allowformula")) {
                value = this.AllowFormula;
                return true;
            }
            if (0 == _comparer.Compare(key, "autocache")) {
                value = this.AutoCache;
                return true;
            }
            if (0 == _comparer.Compare(key, "bufferchanges")) {
                value = this.BufferChanges;
                return true;
            }
            if (0 == _comparer.Compare(key, "cacheconnection")) {
                value = this.CacheConnection;
                return true;
            }
            if (0 == _comparer.Compare(key, "cachelocation")) {
                value = this.CacheLocation;
                return true;
            }
            if (0 == _comparer.Compare(key, "cachemetadata")) {
                value = this.CacheMetadata;
                return true;
            }
            if (0 == _comparer.Compare(key, "cacheprovider")) {
                value = this.CacheProvider;
                return true;
            }
            if (0 == _comparer.Compare(key, "cachequeryresult")) {
                value = this.CacheQueryResult;
                return true;
            }
            if (0 == _comparer.Compare(key, "connectionlifetime")) {
                value = this.ConnectionLifeTime;
                return true;
            }
            if (0 == _comparer.Compare(key, "definetables")) {
                value = this.DefineTables;
                return true;
            }
            if (0 == _comparer.Compare(key, "emptyvaluemode")) {
                value = this.EmptyValueMode;
                return true;
            }
            if (0 == _comparer.Compare(key, "excelfile")) {
                value = this.ExcelFile;
                return true;
            }
            if (0 == _comparer.Compare(key, "hascrosssheetreferences")) {
                value = this.HasCrossSheetReferences;
                return true;
            }
            if (0 == _comparer.Compare(key, "header")) {
                value = this.Header;
                return true;
            }
            if (0 == _comparer.Compare(key, "ignorecalcerror")) {
                value = this.IgnoreCalcError;
                return true;
            }
            if (0 == _comparer.Compare(key, "location")) {
                value = Location;
                return true;
            }
            if (0 == _comparer.Compare(key, "logfile")) {
                value = this.Logfile;
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilesize")) {
                value = this.MaxLogFileSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "nullvaluemode")) {
                value = this.NullValueMode;
                return true;
            }
            if (0 == _comparer.Compare(key, "offline")) {
                value = this.Offline;
                return true;
            }
            if (0 == _comparer.Compare(key, "orientation")) {
                value = this.Orientation;
                return true;
            }
            if (0 == _comparer.Compare(key, "other")) {
                value = this.Other;
                return true;
            }
            if (0 == _comparer.Compare(key, "poolidletimeout")) {
                value = this.PoolIdleTimeout;
                return true;
            }
            if (0 == _comparer.Compare(key, "poolmaxsize")) {
                value = this.PoolMaxSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "poolminsize")) {
                value = this.PoolMinSize;
                return true;
            }
            if (0 == _comparer.Compare(key, "poolwaittime")) {
                value = this.PoolWaitTime;
                return true;
            }
            if (0 == _comparer.Compare(key, "pseudocolumns")) {
                value = this.PseudoColumns;
                return true;
            }
            if (0 == _comparer.Compare(key, "readonly")) {
                value = this.Readonly;
                return true;
            }
            if (0 == _comparer.Compare(key, "recalculate")) {
                value = this.Recalculate;
                return true;
            }
            if (0 == _comparer.Compare(key, "rowscandepth")) {
                value = this.RowScanDepth;
                return true;
            }
            if (0 == _comparer.Compare(key, "rtk")) {
                value = this.RTK;
                return true;
            }
            if (0 == _comparer.Compare(key, "supportenhancedsql")) {
                value = this.SupportEnhancedSQL;
                return true;
            }
            if (0 == _comparer.Compare(key, "tables")) {
                value = this.Tables;
                return true;
            }
            if (0 == _comparer.Compare(key, "typedetectionscheme")) {
                value = this.TypeDetectionScheme;
                return true;
            }
            if (0 == _comparer.Compare(key, "useconnectionpooling")) {
                value = this.UseConnectionPooling;
                return true;
            }
            if (0 == _comparer.Compare(key, "verbosity")) {
                value = this.Verbosity;
                return true;
            }
            if (0 == _comparer.Compare(key, "views")) {
                value = this.Views;
                return true;
            }

      // Typed names are tested first, so a name that appeared in both places would be served by
      // its typed property. Adding a typed keyword therefore means taking it out of the whitelist
      // and updating Keys, Clear, Remove, ContainsKey, TryGetValue and TrySetValue together.
      if (ProviderUndocumentedPropertyList.Contains(key)) {
        if ( UndocumentedProperties.ContainsKey(key)) {
          value = UndocumentedProperties[key];
        } else {
          // A whitelisted key that was never assigned still returns true, with a null value, so
          // the indexer returns null for it instead of throwing.
          value = null;
        }        
        return true;
      }

      // The key is neither typed nor whitelisted, so the indexer getter turns this result into
      // ArgumentException.
      return false;
    }

    // contains final values only of any undocumented properties used that do not yet have an automated property.
    internal Dictionary<string, string> UndocumentedProperties {
      // Created on first use and after Clear, so callers never see null. Code elsewhere in the
      // assembly that writes here must use lowercase, space-free keys, or TryGetValue and the
      // ConnectionString getter will not find the entry.
      get {          
        if ( null == _undocumentedProperties ) {
          _undocumentedProperties = new Dictionary<string,string>();
        }        
        return _undocumentedProperties;
      }
    }

    private List<string> ProviderUndocumentedPropertyList {
      get {
        // Built once per instance. Because each call to the factory returns a new list, changes to
        // one builder's whitelist do not affect other builders.
        if ( null == _providerUndocumentedPropertyList ) {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;        
      }
    }

    // the properties not yet implemented as class properties
    private static List <string> GetDefaultUndocumentedPropertyList() {
      // Returns a new mutable list on each call. Entries must stay lowercase and space-free,
      // because lookups use the normalized key with ordinal List.Contains. This order is the order
      // in which untyped pairs appear in ConnectionString.
      return new List<string>( new string[] {"allowreadonlycolumnsinupdate",
                                             "batchsize",
                                             "booleanasbit",
                                             "cachecommandtimeout",
                                             "cachedriver",
                                             "cacheoptions",
                                             "cachestatusconnection",
                                             "cachestatusprovider",
                                             "cachetransactionsize",
                                             "callbackurl",
                                             "charset",
                                             "checkpromptmode",
                                             "clientculture",
                                             "connectonopen",
                                             "connecttimeout",
                                             "contentbidiformatstr",
                                             "convertdatetimetogmt",
                                             "culture",
                                             "defaultcolumnsize",
                                             "defaultdecimalprecision",
                                             "defaultdecimalscale",
                                             "driver",
                                             "enableforeignkeydetection",
                                             "enablemultipesyncs",
                                             "encalgo",
                                             "enciv",
                                             "enckey",
                                             "enckeylen",
                                             "exceldirectory",
                                             "excludeembeddedschemas",
                                             "executestoredprocforschema",
                                             "hideconnectionstringinlog",
                                             "ignoredimensionlimit",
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
                                             "rowslimitation",
                                             "schemacacheduration",
                                             "selectmethod",
                                             "setbigstringtryclob",
                                             "sslcert",
                                             "supportaccesslinkedmode",
                                             "throwskeynotfound",
                                             "uppercaseidentifiers",
                                             "url",
                                             "usecacheinaccesslinkedmode",
                                             "user",
                                             "username"});
    }

    /// <summary>
    /// Sets the value associated with the supplied key to the supplied value.
    /// </summary>
    /// <returns>true if keyword was found within the connection string, false otherwise.</returns>
    private bool TrySetValue(string key, object value) {
      // Applies the same whitespace removal and lowercasing as TryGetValue, so any key that can be
      // read can also be written. The match order is the same: typed names first, then the
      // whitelist.
      key = regex.Replace(key, string.Empty);
      key = key.ToLowerInvariant();
            if (0 == _comparer.Compare(key, "allowformula")) {
                // Convert.ToBoolean parses strings case-insensitively, so "true" and "False" both
                // work, and a null value yields false. A string such as "1" or "yes" throws
                // FormatException, which propagates out of the indexer and out of the
                // ConnectionString setter.
                this.AllowFormula = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "autocache")) {
                this.AutoCache = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "bufferchanges")) {
                this.BufferChanges = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "cacheconnection")) {
                // Convert.ToString turns a null value into an empty string, so clearing a string
                // setting through the indexer stores "" rather than null.
                this.CacheConnection = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "cachelocation")) {
                this.CacheLocation = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "cachemetadata")) {
                this.CacheMetadata = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "cacheprovider")) {
                this.CacheProvider = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "cachequeryresult")) {
                this.CacheQueryResult = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "connectionlifetime")) {
                this.ConnectionLifeTime = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "definetables")) {
                this.DefineTables = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "emptyvaluemode")) {
                this.EmptyValueMode = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "excelfile")) {
                this.ExcelFile = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "hascrosssheetreferences")) {
                this.HasCrossSheetReferences = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "header")) {
                this.Header = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "ignorecalcerror")) {
                this.IgnoreCalcError = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "location")) {
                this.Location = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "logfile")) {
                this.Logfile = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "maxlogfilesize")) {
                this.MaxLogFileSize = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "nullvaluemode")) {
                this.NullValueMode = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "offline")) {
                this.Offline = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "orientation")) {
                this.Orientation = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "other")) {
                this.Other = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "poolidletimeout")) {
                this.PoolIdleTimeout = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "poolmaxsize")) {
                this.PoolMaxSize = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "poolminsize")) {
                this.PoolMinSize = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "poolwaittime")) {
                this.PoolWaitTime = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "pseudocolumns")) {
                this.PseudoColumns = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "readonly")) {
                this.Readonly = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "recalculate")) {
                this.Recalculate = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "rowscandepth")) {
                this.RowScanDepth = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "rtk")) {
                this.RTK = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "supportenhancedsql")) {
                this.SupportEnhancedSQL = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "tables")) {
                this.Tables = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "typedetectionscheme")) {
                this.TypeDetectionScheme = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "useconnectionpooling")) {
                this.UseConnectionPooling = Convert.ToBoolean(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "verbosity")) {
                this.Verbosity = Convert.ToString(value);
                return true;
            }
            if (0 == _comparer.Compare(key, "views")) {
                this.Views = Convert.ToString(value);
                return true;
            }

      // Whitelisted keys are stored as text under their normalized form. The base dictionary is
      // not touched, so ContainsKey and ShouldSerialize do not see these keys.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key)) {
          // Assigning an existing key again overwrites its previous value; no duplicate entry is
          // created.
          UndocumentedProperties[key] = Convert.ToString(value);
        } else {
          // A null value is stored as "", because Convert.ToString turns null into an empty
          // string.
          UndocumentedProperties.Add(key,Convert.ToString(value));
        }        
        return true;
      }
      // An unrecognized key returns false, and the indexer setter then throws ArgumentException
      // with the key in the message.
      return false;
    }
  }

}
