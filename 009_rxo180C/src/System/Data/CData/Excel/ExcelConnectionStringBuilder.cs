/*
 * Holds the Excel provider's connection settings as 35 typed properties, each backed by a field
 * and mirrored into the DbConnectionStringBuilder store under its spaced display name, plus a
 * fixed list of extra lowercase keywords held only in a side dictionary. TryGetValue and
 * TrySetValue drop whitespace and ignore case, so "Excel File" and "excelfile" reach one property,
 * and the indexer throws for names neither knows. The ConnectionString getter walks Keys and emits
 * keywords the base store holds, then stored extras. Its setter re-writes text through the Utility
 * parser and writer before the base parses it. Clear restores all defaults and runs first in the
 * constructor.
 */
namespace System.Data.CData.Excel {
  using System;
  
  /// <summary>
  /// The ConnectionStringBuilder for the Excel Provider.
  /// </summary>
  [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderPropertySorter))]
  [System.ComponentModel.DefaultProperty("AutoCache")]
  public class ExcelConnectionStringBuilder : System.Data.Common.DbConnectionStringBuilder {
    /// <summary>
    /// Backing value for AllowFormula. Clear and the matching Remove branch both put it back to
    /// true, the same value as its DefaultValue attribute, so those three places must change
    /// together.
    /// </summary>
    private bool _AllowFormula;
    
    /// <summary>
    /// Backing value for AutoCache, false after Clear. TrySetValue fills it from a keyword value
    /// with Convert.ToBoolean, so "true" or "TRUE" work and "yes" raises FormatException.
    /// </summary>
    private bool _AutoCache;
    
    /// <summary>
    /// Backing value for BufferChanges. Unlike most flags here, its reset value in Clear and Remove
    /// is true, not false.
    /// </summary>
    private bool _BufferChanges;
    
    /// <summary>
    /// Backing value for CacheConnection, empty after Clear. Values arriving through TrySetValue
    /// pass through Convert.ToString first, so a null keyword value is stored as an empty string
    /// rather than null.
    /// </summary>
    private string _CacheConnection;
    
    /// <summary>
    /// Backing value for CacheLocation, reset to an empty string. The text is stored as given, with
    /// no path handling in this class.
    /// </summary>
    private string _CacheLocation;
    
    /// <summary>
    /// Backing value for CacheMetadata, reset to false by Clear and by removing the "Cache
    /// Metadata" keyword.
    /// </summary>
    private bool _CacheMetadata;
    
    /// <summary>
    /// Backing value for CacheProvider, empty after Clear. Nothing here ties it to CacheConnection;
    /// each is stored on its own.
    /// </summary>
    private string _CacheProvider;
    
    /// <summary>
    /// Backing value for CacheQueryResult, false after Clear and after a successful Remove of
    /// "Cache Query Result".
    /// </summary>
    private bool _CacheQueryResult;
    
    /// <summary>
    /// Backing value for DefineTables, kept as raw text and reset to an empty string.
    /// </summary>
    private string _DefineTables;
    
    /// <summary>
    /// Backing value for EmptyValueMode, reset to "ReadAsEmpty". Any string is accepted; this class
    /// does not check it against ReadAsEmpty or ReadAsNull.
    /// </summary>
    private string _EmptyValueMode;
    
    /// <summary>
    /// Backing value for ExcelFile, empty after Clear. TryGetValue returns it for "excelfile",
    /// "Excel File" or any spacing or casing of those.
    /// </summary>
    private string _ExcelFile;
    
    /// <summary>
    /// Backing value for HasCrossSheetReferences, false after Clear and set from keywords through
    /// Convert.ToBoolean.
    /// </summary>
    private bool _HasCrossSheetReferences;
    
    /// <summary>
    /// Backing value for Header. It is a string, not a bool, and is reset to the text "true"; a
    /// value such as "TRUE" or "no" is stored unchanged.
    /// </summary>
    private string _Header;
    
    /// <summary>
    /// Backing value for IgnoreCalcError, false after Clear and after removing "Ignore Calc Error".
    /// </summary>
    private bool _IgnoreCalcError;
    
    /// <summary>
    /// Backing value for Location, reset to an empty string. Its keyword is a single word, so the
    /// spaced and unspaced spellings coincide.
    /// </summary>
    private string _Location;
    
    /// <summary>
    /// Backing value for Logfile, kept as the path text given and reset to an empty string.
    /// </summary>
    private string _Logfile;
    
    /// <summary>
    /// Backing value for MaxLogFileSize, held as text such as "10MB". No size parsing happens in
    /// this class, and the reset value is empty.
    /// </summary>
    private string _MaxLogFileSize;
    
    /// <summary>
    /// Backing value for NullValueMode, reset to "ReadAsNull", the opposite default from
    /// EmptyValueMode.
    /// </summary>
    private string _NullValueMode;
    
    /// <summary>
    /// Backing value for Offline, false after Clear and read back as a boxed bool by TryGetValue.
    /// </summary>
    private bool _Offline;
    
    /// <summary>
    /// Backing value for Orientation, reset to "Vertical". Whatever spelling is given is stored as
    /// typed, with no case folding.
    /// </summary>
    private string _Orientation;
    
    /// <summary>
    /// Backing value for Other, an opaque string reset to empty; its content is not split or parsed
    /// here.
    /// </summary>
    private string _Other;
    
    /// <summary>
    /// Backing value for PoolIdleTimeout, text reset to empty. Any number in it is left for
    /// consumers to interpret.
    /// </summary>
    private string _PoolIdleTimeout;
    
    /// <summary>
    /// Backing value for PoolMaxSize, stored by default as the string "100" rather than as an
    /// integer. An integer assigned through the indexer becomes its decimal text, so 50 becomes
    /// "50".
    /// </summary>
    private string _PoolMaxSize;
    
    /// <summary>
    /// Backing value for PoolWaitTime, text reset to empty.
    /// </summary>
    private string _PoolWaitTime;
    
    /// <summary>
    /// Backing value for PseudoColumns, text reset to empty and stored as given.
    /// </summary>
    private string _PseudoColumns;
    
    /// <summary>
    /// Backing value for Readonly, false after Clear. Its keyword is matched as "readonly" once
    /// whitespace is gone.
    /// </summary>
    private bool _Readonly;
    
    /// <summary>
    /// Backing value for Recalculate, one of the flags whose reset value is true.
    /// </summary>
    private bool _Recalculate;
    
    /// <summary>
    /// Backing value for RowScanDepth, held as the text "15" by default. No numeric range is
    /// checked here.
    /// </summary>
    private string _RowScanDepth;
    
    /// <summary>
    /// Backing value for RTK, reset to empty and stored exactly as assigned.
    /// </summary>
    private string _RTK;
    
    /// <summary>
    /// Backing value for SupportEnhancedSQL, true after Clear and matched from "supportenhancedsql"
    /// in any case.
    /// </summary>
    private bool _SupportEnhancedSQL;
    
    /// <summary>
    /// Backing value for Tables, the raw comma-separated text; this class does not split it.
    /// </summary>
    private string _Tables;
    
    /// <summary>
    /// Backing value for TypeDetectionScheme, reset to "ColumnFormat" and not checked against None,
    /// RowScan or ColumnFormat.
    /// </summary>
    private string _TypeDetectionScheme;
    
    /// <summary>
    /// Backing value for UseConnectionPooling, false after Clear; the pool size and timing settings
    /// are separate fields.
    /// </summary>
    private bool _UseConnectionPooling;
    
    /// <summary>
    /// Backing value for Verbosity, the text "1" by default rather than a number.
    /// </summary>
    private string _Verbosity;
    
    /// <summary>
    /// Backing value for Views, the raw comma-separated text reset to empty.
    /// </summary>
    private string _Views;
    
    /// <summary>
    /// Values of the extra keywords from ProviderUndocumentedPropertyList, keyed by the lowercased,
    /// whitespace-free name. UndocumentedProperties creates it on first use, and Clear sets it back
    /// to null. These values never enter the base store, so ShouldSerialize, Remove and Keys do not
    /// see them; only the ConnectionString getter and TryGetValue read them.
    /// </summary>
    private System.Collections.Generic.Dictionary<string, string> _undocumentedProperties;
    
    /// <summary>
    /// Cached list of extra keywords that TrySetValue and TryGetValue accept beyond the 35
    /// properties. It is filled once from GetDefaultUndocumentedPropertyList and never reset, not
    /// even by Clear. Its order is the order those keywords appear at the end of the
    /// ConnectionString output.
    /// </summary>
    private System.Collections.Generic.List<string> _providerUndocumentedPropertyList;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ExcelConnectionStringBuilder"/> class.
    /// </summary>
    public ExcelConnectionStringBuilder() : 
        this("") {
    }
    
    /// <summary>
    /// Cache for the Keys collection, built on the first read and kept for the builder's lifetime.
    /// It holds the spaced display names, which are the same keys SetValue writes into the base
    /// store.
    /// </summary>
    private System.Collections.ObjectModel.ReadOnlyCollection<string> _validKeyWords = null;
    
    /// <summary>
    /// Case-insensitive ordinal comparer behind every keyword match in Remove, ContainsKey,
    /// TryGetValue and TrySetValue. As a field initializer it is set before any constructor body
    /// runs, so it is ready when the constructor parses the initial connection string.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    
    /// <summary>
    /// Initializes a new instance of the <see cref="ExcelConnectionStringBuilder"/> class.
    /// </summary>
    /// <param name="connString">The connection string used for initialization.</param>
    public ExcelConnectionStringBuilder(string connString) {
      // Puts every backing field at its documented default before parsing. Without this call the
      // fields would keep their zero values, so BufferChanges would read false and Header null for
      // any keyword the string omits.
      Clear();
      // Parses the initial text through this class's setter. The parameterless constructor passes
      // an empty string, which takes the setter's empty branch and leaves only the defaults from
      // Clear.
      ConnectionString = connString;
    }
    
    /// <summary>
    /// Gets or sets the string used to open a data store with the Excel Provider.
    /// </summary>
    /// <value>
    /// The syntax for the ConnectionString property is a semicolon-separated list of (name, value) pairs, such as Name=value.  Values can optionally be enclosed by using double-quotes, single-quotes, or square brackets, although such quotes are optional unless the value itself contains semicolons or quotes.  An equals sign (=) within the Name portion of a pair is not supported.  For example:
    ///
    ///"Location=c:\Data;AutoCache=true;Verbosity=3"
    ///</value>
    public string ConnectionString {
      // Rebuilds the string from the current state rather than returning the text last assigned.
      // Documented keywords come first in Keys order, then stored extras in list order, so the
      // output order is fixed: setting ExcelFile before AutoCache still emits "auto cache" ahead
      // of "excel file".
      get {
        var builder = new Utility.ConnectionStringWriter();
        string internalKeyName;
        object value;
        foreach (string keyword in Keys) {
          // The spaced display name is lowercased and used both for the presence check and as the
          // emitted name, so "Row Scan Depth" is written as "row scan depth".
          internalKeyName = keyword.ToLowerInvariant();
          // ShouldSerialize asks the base store whether this keyword was stored, which every
          // property setter does through SetValue. A property never assigned, or removed, is left
          // out even though its field still holds a default. TryGetValue then resolves the spaced
          // name by dropping its spaces.
          if (ShouldSerialize(internalKeyName) && TryGetValue(internalKeyName, out value)) {
            // The value comes from the typed property through the indexer, not from the base
            // store, and is converted with the invariant culture. A bool becomes "True" or
            // "False", a string passes unchanged, and null is passed on as null.
            builder.Append(internalKeyName, this[internalKeyName] == null ? null : System.Convert.ToString(this[internalKeyName], System.Globalization.CultureInfo.InvariantCulture));
          }
        }
        // Extras come after all documented keywords and follow the fixed list order, not the order
        // they were set. A listed keyword that was never set is skipped because the side
        // dictionary has no entry for it.
        foreach (string keyword in ProviderUndocumentedPropertyList) {
          internalKeyName = keyword.ToLowerInvariant();
          // Keys in the side dictionary are already lowercase because TrySetValue lowercases them,
          // so the lowercased list entry is what lets this lookup match.
          if (UndocumentedProperties.ContainsKey(internalKeyName)) {
            builder.Append(internalKeyName, UndocumentedProperties[internalKeyName]);
          }
        }
        string result;
        // Quoting and separators are decided by Utility.ConnectionStringWriter; this getter only
        // supplies name and value pairs.
        result = builder.Build();
        return result;
      }
      // Parses the caller's text with Utility.ConnectionStringParser, writes the pairs back out
      // with Utility.ConnectionStringWriter, and hands that normalized text to the base setter.
      // The base setter replaces the stored pairs and assigns each one through the overridden
      // indexer, which is how the typed fields and the side dictionary receive values. An unknown
      // keyword therefore surfaces as the ArgumentException from InvalidKeyword.
      set {
        // Null and empty text skip the provider parser and go straight to the base setter, which
        // empties the stored keywords.
        if (string.IsNullOrEmpty(value)) {
          base.ConnectionString = value;
        }
        else {
          var conn = new Utility.ConnectionStringParser(value);
          var builder = new Utility.ConnectionStringWriter();
          Utility.ConnectionStringPair pair;
          // Copies pairs in the order the parser yields them until Next returns null, which marks
          // the end of the input.
          while (((pair = conn.Next()) != null)) {
            builder.Append(pair.Key, pair.Value);
          }
          // The base setter parses the writer's output, not the caller's raw text.
          base.ConnectionString = builder.Build();
        }
      }
    }
    
    /// <summary>
    /// Allows you to specify whether or not to treat values starting with an equals (=) sign as formulas.
    /// </summary>
    /// <value>
    /// <para>Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.  Use this when working with Excel as a source.</para>
    /// <para>This property is useful for controlling behavior related to applications that conform to Excel syntax to enter functions in cells.</para>
    /// </value>
    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DisplayName("Allow Formula")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool AllowFormula {
      get {
        bool result;
        // Returns the backing field, not the base store. TryGetValue, and through it the indexer
        // and the ConnectionString getter, read values through these getters.
        result = _AllowFormula;
        return result;
      }
      set {
        _AllowFormula = value;
        // The field is updated before the base store, so both agree when SetValue returns. Writing
        // the key "Allow Formula" marks it as present for ShouldSerialize, so even assigning the
        // default true makes the getter emit "allow formula" with "True".
        SetValue("Allow Formula", value);
      }
    }
    
    /// <summary>
    /// Automatically caches the results of SELECT queries to the cache specified in the connection properties.
    /// </summary>
    /// <value>
    /// <para>Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .</para>
    /// </value>
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider . Configured with CacheQueryResult .")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.DisplayName("Auto Cache")]
    public bool AutoCache {
      get {
        bool result;
        // Read back by TryGetValue as a boxed bool whenever "autocache" or "Auto Cache" is
        // requested.
        result = _AutoCache;
        return result;
      }
      set {
        _AutoCache = value;
        // Stores Convert.ToString(true), which is "True", under "Auto Cache". Only Remove with
        // that spaced name drops it again; Remove("AutoCache") matches no branch and returns
        // false.
        SetValue("Auto Cache", value);
      }
    }
    
    /// <summary>
    /// Whether or not to save to the data file as rows are inserted, updated, or deleted.  
    /// </summary>
    /// <value>
    /// <para>Indicates whether to hold changes to the data in memory until the connection is closed.</para>
    ///
    ///<para>When set to False, the contents of the Excel spreadsheet are updated as rows are inserted, updated, or deleted using the CData.Excel provider.</para>
    ///
    ///<para>If BufferChanges is set to True, the contents of the Excel spreadsheet are not updated until the connection is closed.</para>
    /// </value>
    [System.ComponentModel.DisplayName("Buffer Changes")]
    [System.ComponentModel.Category("Connection")]
    [System.ComponentModel.Description("Indicates whether to hold changes to the data in memory until the connection is closed.")]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool BufferChanges {
      get {
        bool result;
        result = _BufferChanges;
        return result;
      }
      set {
        _BufferChanges = value;
        // A keyword value "false" arrives here as the bool false via Convert.ToBoolean and is
        // stored back as the text "False" under "Buffer Changes".
        SetValue("Buffer Changes", value);
      }
    }
    
    /// <summary>
    /// The connection string for the cache database.
    /// </summary>
    /// <value>
    /// <para>The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.</para>
    /// </value>
    [System.ComponentModel.DisplayName("Cache Connection")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("The connection string for the cache database. Always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("Caching")]
    public string CacheConnection {
      get {
        string result;
        // Returns the field, which Clear sets to an empty string, so it is not null unless null
        // was assigned directly.
        result = _CacheConnection;
        return result;
      }
      set {
        _CacheConnection = value;
        // Stores the string unchanged under "Cache Connection". If it contains semicolons or
        // quotes, any escaping when the string is rebuilt is up to Utility.ConnectionStringWriter,
        // because this class passes the raw value.
        SetValue("Cache Connection", value);
      }
    }
    
    /// <summary>
    /// The path for the file system cache (CacheProvider=file).
    /// </summary>
    /// <value>
    /// <para>Specifies the path to the cache when caching to a file.</para>
    ///
    ///<para>This is always required in conjunction with AutoCache .</para>
    ///
    ///<para><b>App Server</b></para>
    ///<para>When the provider parses the CacheLocation , it will use the path of the domain where the app is hosted as base path. For instance, if the following URL is used to access the sample OData App:</para>
    ///
    ///<para>http://localhost:56016/Sample</para>
    ///
    ///<para>And CacheLocation  is set to:</para>
    ///
    ///<para>/pathfolder/cache</para>
    ///
    ///<para>The provider will derive the base path from the base URL. In the example above, the base URL is http://localhost:56016. Therefore the final absolute cache path will then be:</para>
    ///
    ///<para>http://localhost:56016/pathfolder/cache</para>
    ///
    ///<para>When CacheLocation  has an ambiguous path like:</para>
    ///
    ///<para>../pathfolder/cache</para>
    ///
    ///<para>For security reasons, cache directories should be inside the App Server domain. If it's not, the provider will treat it as a relative path to the App Server domain directory. Therefore, using the previous URL to access the OData app, the derived url would be like this:</para>
    ///
    ///<para>http://localhost:56016/{folder in AppServer domain}/pathfolder/cache</para>
    /// </value>
    [System.ComponentModel.Description("Specifies the path to the cache when caching to a file.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Location")]
    public string CacheLocation {
      get {
        string result;
        result = _CacheLocation;
        return result;
      }
      set {
        _CacheLocation = value;
        // Writes the path text under "Cache Location". A null assigned here is passed on as null,
        // unlike the indexer route, where Convert.ToString turns null into an empty string.
        SetValue("Cache Location", value);
      }
    }
    
    /// <summary>
    /// Whether or not to cache the table metadata to a file store.
    /// </summary>
    /// <value>
    /// Whether or not to cache the table metadata to a file store. Setting CacheMetadata=True caches each table's metadata to disk as it is accessed.
    /// </value>
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.DisplayName("Cache Metadata")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Description("Whether or not to cache the table metadata to a file store.")]
    public bool CacheMetadata {
      get {
        bool result;
        result = _CacheMetadata;
        return result;
      }
      set {
        _CacheMetadata = value;
        // Stored as "True" or "False" under "Cache Metadata". TryGetValue reads the field, so the
        // base store's text only decides whether the keyword is emitted.
        SetValue("Cache Metadata", value);
      }
    }
    
    /// <summary>
    /// The provider used for the cache database connection.
    /// </summary>
    /// <value>
    /// <para>The name of the provider to be used to cache data.</para>
    /// </value>
    [System.ComponentModel.Description("The name of the provider to be used to cache data.")]
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Cache Provider")]
    [System.ComponentModel.DefaultValue("")]
    public string CacheProvider {
      get {
        string result;
        result = _CacheProvider;
        return result;
      }
      set {
        _CacheProvider = value;
        // Written under "Cache Provider". Setting it does not touch CacheConnection or
        // CacheLocation; each keyword is stored independently.
        SetValue("Cache Provider", value);
      }
    }
    
    /// <summary>
    /// Determines whether or not to cache each individual row when reading result sets from a SELECT query.
    /// </summary>
    /// <value>
    /// <para>With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.</para>
    /// </value>
    [System.ComponentModel.Description("With AutoCache set, caches each row read from a SELECT query's results. Without this, the provider will attempt to fully replicate the table before executing the actual query against the replication database.")]
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Cache Query Result")]
    [System.ComponentModel.DefaultValue(false)]
    public bool CacheQueryResult {
      get {
        bool result;
        result = _CacheQueryResult;
        return result;
      }
      set {
        _CacheQueryResult = value;
        // Stored under "Cache Query Result". Through the indexer a non-string such as the integer
        // 1 converts to true, because Convert.ToBoolean treats any non-zero number as true.
        SetValue("Cache Query Result", value);
      }
    }
    
    /// <summary>
    /// Define the tables within the Excel Spreadsheet.
    /// </summary>
    /// <value>
    /// Define the tables within the Excel Spreadsheet.
    /// </value>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Define the tables within the Excel Spreadsheet.")]
    [System.ComponentModel.Category("Connection")]
    [System.ComponentModel.DisplayName("Define Tables")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string DefineTables {
      get {
        string result;
        result = _DefineTables;
        return result;
      }
      set {
        _DefineTables = value;
        // Kept as raw text under "Define Tables"; its inner structure is not parsed here.
        SetValue("Define Tables", value);
      }
    }
    
    /// <summary>
    /// Indicates whether to read the empty values as empty or as null.
    /// </summary>
    /// <value>
    /// Indicates whether to read the empty values as empty or as null.
    /// </value>
    [System.ComponentModel.DisplayName("Empty Value Mode")]
    [CandidateValue("ReadAsEmpty,ReadAsNull")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DefaultValue("ReadAsEmpty")]
    [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
    [System.ComponentModel.Description("Indicates whether to read the empty values as empty or as null.")]
    public string EmptyValueMode {
      get {
        string result;
        result = _EmptyValueMode;
        return result;
      }
      set {
        _EmptyValueMode = value;
        // Written under "Empty Value Mode" exactly as given, so "readasnull" stays lowercase in
        // both the field and the output.
        SetValue("Empty Value Mode", value);
      }
    }
    
    /// <summary>
    /// The location of an Excel file.
    /// </summary>
    /// <value>
    /// <para>The location of an Excel file.</para>
    /// </value>
    [System.ComponentModel.Description("The location of an Excel file.")]
    [System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.Category("Connection")]
    [MyBrowsable]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DisplayName("Excel File")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public string ExcelFile {
      get {
        string result;
        // Returns the stored path. An empty string means none was set, since Clear uses empty
        // rather than null.
        result = _ExcelFile;
        return result;
      }
      set {
        _ExcelFile = value;
        // Writes the path under "Excel File"; the getter emits it as "excel file" with the value
        // unchanged.
        SetValue("Excel File", value);
      }
    }
    
    /// <summary>
    /// Indicates how cross sheet references are handled.
    /// </summary>
    /// <value>
    /// Indicates how cross sheet references are handled.
    /// </value>
    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DisplayName("Has Cross Sheet References")]
    [System.ComponentModel.Description("Indicates how cross sheet references are handled.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    public bool HasCrossSheetReferences {
      get {
        bool result;
        result = _HasCrossSheetReferences;
        return result;
      }
      set {
        _HasCrossSheetReferences = value;
        // Stored under "Has Cross Sheet References". The keyword is also accepted as
        // "hascrosssheetreferences" because TrySetValue compares with whitespace removed.
        SetValue("Has Cross Sheet References", value);
      }
    }
    
    /// <summary>
    /// Describes whether the first row of data includes column names.
    /// </summary>
    /// <value>
    /// Indicates whether the first row should be used as a column header.
    /// </value>
    [System.ComponentModel.DisplayName("Header")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue("true")]
    [System.ComponentModel.Category("Connection")]
    [System.ComponentModel.Description("Indicates whether the first row should be used as a column header.")]
    public string Header {
      get {
        string result;
        // Returns the stored text; no conversion to bool happens on the way out.
        result = _Header;
        return result;
      }
      set {
        _Header = value;
        // Stored under "Header" as the string given, so assigning "false" keeps the text "false",
        // not a bool.
        SetValue("Header", value);
      }
    }
    
    /// <summary>
    /// Indicates whether to ignore errors that occurred during the calculation.
    /// </summary>
    /// <value>
    /// <para>Indicates whether to ignore errors that occurred during the calculation.</para>
    /// </value>
    [System.ComponentModel.DisplayName("Ignore Calc Error")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.Description("Indicates whether to ignore errors that occurred during the calculation.")]
    [System.ComponentModel.DefaultValue(false)]
    public bool IgnoreCalcError {
      get {
        bool result;
        result = _IgnoreCalcError;
        return result;
      }
      set {
        _IgnoreCalcError = value;
        // Stored as "True" or "False" under "Ignore Calc Error". A keyword value that is not a
        // bool string fails in Convert.ToBoolean before reaching this setter.
        SetValue("Ignore Calc Error", value);
      }
    }
    
    /// <summary>
    /// A path to the directory that contains embedded schema files.
    /// </summary>
    /// <value>
    /// <para>A path to the directory that contains the schema files defining tables, views, and stored procedures.</para>
    ///
    ///<para>By default, all files with extensions .rsd and .procs in this directory are considered schema files.</para>
    /// </value>
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Editor(typeof(FolderSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
    [System.ComponentModel.DisplayName("Location")]
    public string Location {
      get {
        string result;
        result = _Location;
        return result;
      }
      set {
        _Location = value;
        // Written under "Location". The name is one word, so its spaced and unspaced spellings are
        // identical.
        SetValue("Location", value);
      }
    }
    
    /// <summary>
    /// Path to the log file.
    /// </summary>
    /// <value>
    /// <para>A path to the log file.</para>
    /// </value>
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Editor(typeof(FileSelector), typeof(System.Drawing.Design.UITypeEditor))]
    [System.ComponentModel.DisplayName("Logfile")]
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.Description("A path to the log file.")]
    public string Logfile {
      get {
        string result;
        result = _Logfile;
        return result;
      }
      set {
        _Logfile = value;
        // Written under "Logfile". ContainsKey accepts only that one spelling, in any case,
        // because both of its comparisons for this name are the same.
        SetValue("Logfile", value);
      }
    }
    
    /// <summary>
    /// The maximum size of a log file.
    /// </summary>
    /// <value>
    /// A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// </value>
    [System.ComponentModel.DisplayName("Max Log File Size")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("A string specifying the maximum size in bytes for a log file (ex: 10MB).  When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
    public string MaxLogFileSize {
      get {
        string result;
        result = _MaxLogFileSize;
        return result;
      }
      set {
        _MaxLogFileSize = value;
        // Stores the size text, for example "10MB", under "Max Log File Size" without converting
        // it to a number.
        SetValue("Max Log File Size", value);
      }
    }
    
    /// <summary>
    /// Indicates whether to read empty cells as null or as empty.
    /// </summary>
    /// <value>
    /// Indicates whether to read empty cells as null or as empty.
    /// </value>
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Null Value Mode")]
    [CandidateValue("ReadAsNull,ReadAsEmpty")]
    [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
    [System.ComponentModel.Description("Indicates whether to read empty cells as null or as empty.")]
    [System.ComponentModel.DefaultValue("ReadAsNull")]
    [System.ComponentModel.Category("Data")]
    public string NullValueMode {
      get {
        string result;
        result = _NullValueMode;
        return result;
      }
      set {
        _NullValueMode = value;
        // Written under "Null Value Mode"; removing that keyword resets the field to "ReadAsNull".
        SetValue("Null Value Mode", value);
      }
    }
    
    /// <summary>
    /// Whether or not you want to use the local cache instead of accessing the underlying data dirctly.
    /// </summary>
    /// <value>
    /// <para>Use offline mode to get the data from the cache instead of the live source.</para>
    ///
    ///<para>When online (Offline=False), the provider will check for updates at whatever frequency is specified by AutoCache.  The provider will check any specified connection pool first for a pooled connection before creating a new connection for an update.</para>
    ///
    ///<para>When offline (Offline=True), the provider always returns the cached data.</para>
    ///
    ///<para>If AutoCache is not configured, the cache is never updated and the provider always returns the cached data.</para>
    /// </value>
    [System.ComponentModel.DisplayName("Offline")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Category("Caching")]
    [System.ComponentModel.Description("Use offline mode to get the data from the cache instead of the live source.")]
    public bool Offline {
      get {
        bool result;
        // Returns false until set; Offline is not derived from any caching keyword here.
        result = _Offline;
        return result;
      }
      set {
        _Offline = value;
        // Stored under "Offline" as "True" or "False". The ConnectionString getter re-derives the
        // text from the field with the invariant culture.
        SetValue("Offline", value);
      }
    }
    
    /// <summary>
    /// Indicates whether the data in Excel is laid out horizontally or vertically.
    /// </summary>
    /// <value>
    /// <para>Indicates whether the data in Excel is laid out horizontally or vertically.</para>
    /// </value>
    [System.ComponentModel.DisplayName("Orientation")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
    [System.ComponentModel.Category("Connection")]
    [CandidateValue("Horizontal,Vertical")]
    [System.ComponentModel.Description("Indicates whether the data in Excel is laid out horizontally or vertically.")]
    [System.ComponentModel.DefaultValue("Vertical")]
    public string Orientation {
      get {
        string result;
        result = _Orientation;
        return result;
      }
      set {
        _Orientation = value;
        // Written under "Orientation" exactly as given; a Remove of that keyword restores
        // "Vertical".
        SetValue("Orientation", value);
      }
    }
    
    /// <summary>
    /// A string partial to define additional settings for a specific provider, such as standard or provider-specific connection properties.
    /// </summary>
    /// <value>
    /// The other parameters necessary to connect to a data source, such as username and password, when applicable.
    /// </value>
    [System.ComponentModel.Description("The other parameters necessary to connect to a data source, such as username and password, when applicable.")]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Other")]
    [System.ComponentModel.DefaultValue("")]
    public string Other {
      get {
        string result;
        result = _Other;
        return result;
      }
      set {
        _Other = value;
        // Stored as one opaque value under "Other". Any pairs inside it are not split into
        // separate keywords here.
        SetValue("Other", value);
      }
    }
    
    /// <summary>
    /// Specifies the allowed idle time for a connection before it closes.
    /// </summary>
    /// <value>
    /// The allowed idle time for a connection.
    /// </value>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DisplayName("Pool Idle Timeout")]
    [System.ComponentModel.Description("The allowed idle time for a connection.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    public string PoolIdleTimeout {
      get {
        string result;
        result = _PoolIdleTimeout;
        return result;
      }
      set {
        _PoolIdleTimeout = value;
        // Written under "Pool Idle Timeout" as text, so an integer 30 given through the indexer
        // becomes "30" via Convert.ToString.
        SetValue("Pool Idle Timeout", value);
      }
    }
    
    /// <summary>
    /// The maximum number of connections allowed in the pool.
    /// </summary>
    /// <value>
    /// The maximum connections in the pool.
    /// </value>
    [System.ComponentModel.Description("The maximum connections in the pool.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Pool Max Size")]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DefaultValue("100")]
    public string PoolMaxSize {
      get {
        string result;
        // Returns text. The default "100" comes from Clear, and any numeric use needs parsing by
        // the caller.
        result = _PoolMaxSize;
        return result;
      }
      set {
        _PoolMaxSize = value;
        // Stored under "Pool Max Size"; removing that keyword puts the field back to "100",
        // matching Clear.
        SetValue("Pool Max Size", value);
      }
    }
    
    /// <summary>
    /// Specifies the maximum number of seconds to wait for an available connection.
    /// </summary>
    /// <value>
    /// The max seconds to wait for an available connection.
    /// </value>
    [System.ComponentModel.DisplayName("Pool Wait Time")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("The max seconds to wait for an available connection.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    public string PoolWaitTime {
      get {
        string result;
        result = _PoolWaitTime;
        return result;
      }
      set {
        _PoolWaitTime = value;
        // Written under "Pool Wait Time"; the keyword "poolwaittime" reaches this setter after
        // whitespace removal.
        SetValue("Pool Wait Time", value);
      }
    }
    
    /// <summary>
    /// Whether or not to include pseudo columns (like NotFound) as columns to the tables.
    /// </summary>
    /// <value>
    /// Indicates whether or not to include pseudo columns as columns to the table.
    /// </value>
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DisplayName("Pseudo Columns")]
    [System.ComponentModel.Description("Indicates whether or not to include pseudo columns as columns to the table.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue("")]
    public string PseudoColumns {
      get {
        string result;
        result = _PseudoColumns;
        return result;
      }
      set {
        _PseudoColumns = value;
        // Written under "Pseudo Columns" as raw text, with no parsing of its content.
        SetValue("Pseudo Columns", value);
      }
    }
    
    /// <summary>
    /// Makes the data source non-editable.
    /// </summary>
    /// <value>
    /// You can use this property to enforce read-only access to Excel from the provider.
    /// </value>
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.DisplayName("Readonly")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.Description("You can use this property to enforce read-only access to Excel from the provider.")]
    public bool Readonly {
      get {
        bool result;
        result = _Readonly;
        return result;
      }
      set {
        _Readonly = value;
        // Stored under "Readonly" as "True" or "False"; the lowercased output name is "readonly".
        SetValue("Readonly", value);
      }
    }
    
    /// <summary>
    /// Indicates whether to recalculate all formulas when data is read.
    /// </summary>
    /// <value>
    /// <para>Indicates whether to recalculate all formulas when data is read.</para>
    /// </value>
    [System.ComponentModel.Category("Data")]
    [System.ComponentModel.DisplayName("Recalculate")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("Indicates whether to recalculate all formulas when data is read.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool Recalculate {
      get {
        bool result;
        result = _Recalculate;
        return result;
      }
      set {
        _Recalculate = value;
        // Stored under "Recalculate". Assigning false explicitly is emitted as "False", whereas a
        // removed keyword drops out and the field returns to true.
        SetValue("Recalculate", value);
      }
    }
    
    /// <summary>
    /// Number of rows to scan to determine the data type of columns for the RowScan type detection scheme.
    /// </summary>
    /// <value>
    /// Set this property to control control the number of rows scanned when TypeDetectionScheme is set to RowScan.
    /// </value>
    [System.ComponentModel.Description("Set this property to control control the number of rows scanned when TypeDetectionScheme is set to RowScan.")]
    [System.ComponentModel.DisplayName("Row Scan Depth")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DefaultValue("15")]
    public string RowScanDepth {
      get {
        string result;
        // Returns the stored text, "15" by default.
        result = _RowScanDepth;
        return result;
      }
      set {
        _RowScanDepth = value;
        // Example: the keyword "Row Scan Depth=30" becomes "RowScanDepth" in TrySetValue, matches
        // "rowscandepth", lands here as "30" and is stored under "Row Scan Depth". The getter
        // later emits "row scan depth" with "30".
        SetValue("Row Scan Depth", value);
      }
    }
    
    /// <summary>
    /// The license key to enable the connection.
    /// </summary>
    /// <value>
    /// The runtime key used for licensing.
    /// </value>
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.DisplayName("RTK")]
    [System.ComponentModel.Description("The runtime key used for licensing.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    public string RTK {
      get {
        string result;
        result = _RTK;
        return result;
      }
      set {
        _RTK = value;
        // Written under the uppercase key "RTK". The rebuilt string names it "rtk", because the
        // getter lowercases every documented name.
        SetValue("RTK", value);
      }
    }
    
    /// <summary>
    /// Enables/Disables enhanced SQL features the API directly.
    /// </summary>
    /// <value>
    /// Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
    /// </value>
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DisplayName("Support Enhanced SQL")]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.Description("Enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
    [System.ComponentModel.DefaultValue(true)]
    public bool SupportEnhancedSQL {
      get {
        bool result;
        // Returns true by default, one of four flags with that default, along with AllowFormula,
        // BufferChanges and Recalculate.
        result = _SupportEnhancedSQL;
        return result;
      }
      set {
        _SupportEnhancedSQL = value;
        // Stored under "Support Enhanced SQL"; the getter emits it as "support enhanced sql".
        SetValue("Support Enhanced SQL", value);
      }
    }
    
    /// <summary>
    /// A comma-separated list of table names.  Only the specified tables are reported.
    /// </summary>
    /// <value>
    /// Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.
    /// </value>
    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.DisplayName("Tables")]
    [System.ComponentModel.Description("Restrict the tables reported to a subset of the available tables. For example: Tables=TableA,TableB,TableC.")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.DefaultValue("")]
    public string Tables {
      get {
        string result;
        result = _Tables;
        return result;
      }
      set {
        _Tables = value;
        // Stored as the comma-separated text under "Tables"; a value with spaces after the commas
        // is kept exactly.
        SetValue("Tables", value);
      }
    }
    
    /// <summary>
    /// Indicates how the column types are handled.
    /// </summary>
    /// <value>
    /// Determines how to determine the data type of columns.
    /// </value>
    [System.ComponentModel.DisplayName("Type Detection Scheme")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.TypeConverterAttribute(typeof(ExcelConnectionStringBuilderConverter))]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.DefaultValue("ColumnFormat")]
    [CandidateValue("None,RowScan,ColumnFormat")]
    [System.ComponentModel.Description("Determines how to determine the data type of columns.")]
    public string TypeDetectionScheme {
      get {
        string result;
        result = _TypeDetectionScheme;
        return result;
      }
      set {
        _TypeDetectionScheme = value;
        // Written under "Type Detection Scheme"; a Remove of that keyword restores "ColumnFormat".
        SetValue("Type Detection Scheme", value);
      }
    }
    
    /// <summary>
    /// Whether or not to use connection pooling.
    /// </summary>
    /// <value>
    /// Enables connection pooling.
    /// </value>
    [System.ComponentModel.DisplayName("Use Connection Pooling")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Category("")]
    [System.ComponentModel.Description("Enables connection pooling.")]
    public bool UseConnectionPooling {
      get {
        bool result;
        result = _UseConnectionPooling;
        return result;
      }
      set {
        _UseConnectionPooling = value;
        // Stored as "True" or "False" under "Use Connection Pooling". The pool size and wait
        // keywords are stored separately and are not affected.
        SetValue("Use Connection Pooling", value);
      }
    }
    
    /// <summary>
    /// Determines the verbosity level for the log file.
    /// </summary>
    /// <value>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// </value>
    [System.ComponentModel.DefaultValue("1")]
    [System.ComponentModel.Category("Logging")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("The verbosity level that determines the amount of detail included in the log file.")]
    [System.ComponentModel.DisplayName("Verbosity")]
    public string Verbosity {
      get {
        string result;
        // Returns the verbosity as text, "1" after Clear.
        result = _Verbosity;
        return result;
      }
      set {
        _Verbosity = value;
        // Written under "Verbosity" as text, so an integer 3 given through the indexer is stored
        // as "3".
        SetValue("Verbosity", value);
      }
    }
    
    /// <summary>
    /// A comma-separated list of view names.  Only the specified views are reported.
    /// </summary>
    /// <value>
    /// Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.
    /// </value>
    [System.ComponentModel.Category("Schema")]
    [System.ComponentModel.RefreshPropertiesAttribute(System.ComponentModel.RefreshProperties.All)]
    [System.ComponentModel.Description("Restrict the views reported to a subset of the available tables. For example: Views=ViewsA,ViewsB,ViewsC.")]
    [System.ComponentModel.DisplayName("Views")]
    [System.ComponentModel.DefaultValue("")]
    public string Views {
      get {
        string result;
        result = _Views;
        return result;
      }
      set {
        _Views = value;
        // Written under "Views" as raw comma-separated text. It is the last documented keyword, so
        // it is emitted just before any extras.
        SetValue("Views", value);
      }
    }
    
    /// <summary>
    /// Gets or sets a keyword by any spelling that TryGetValue and TrySetValue recognize, and
    /// raises ArgumentException for anything else. For example, this["excel file"] and
    /// this["ExcelFile"] both return ExcelFile, this["batchsize"] returns null until that extra
    /// keyword is set, and this["foo"] throws.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        object result;
        // TryGetValue both normalizes the key and fetches the value, so this getter accepts
        // exactly the spellings it does.
        if (TryGetValue(key, out value)) {
          result = value;
        }
        else {
          // The message names the key as the caller passed it, before whitespace removal or
          // lowercasing.
          throw InvalidKeyword(key);
        }
        return result;
      }
      set {
        // Conversion happens inside TrySetValue, so a bool property given text that is not a
        // boolean throws FormatException from Convert.ToBoolean instead of the ArgumentException
        // below.
        bool transferred = TrySetValue(key, value);
        if (!transferred) {
          throw InvalidKeyword(key);
        }
      }
    }
    
    /// <summary>
    /// Resets every backing field to the value in its DefaultValue attribute, discards the extra
    /// keyword values, and empties the base store. Fields go first, then base.Clear, so afterwards
    /// ShouldSerialize is false for every keyword and the ConnectionString getter has no pairs to
    /// write.
    /// </summary>
    public override void Clear() {
      // These literals must match the DefaultValue attributes and the reset values in Remove; for
      // example, Header resets to the string "true" and PoolMaxSize to "100".
      _AllowFormula = true;
      _AutoCache = false;
      _BufferChanges = true;
      _CacheConnection = "";
      _CacheLocation = "";
      _CacheMetadata = false;
      _CacheProvider = "";
      _CacheQueryResult = false;
      _DefineTables = "";
      _EmptyValueMode = "ReadAsEmpty";
      _ExcelFile = "";
      _HasCrossSheetReferences = false;
      _Header = "true";
      _IgnoreCalcError = false;
      _Location = "";
      _Logfile = "";
      _MaxLogFileSize = "";
      _NullValueMode = "ReadAsNull";
      _Offline = false;
      _Orientation = "Vertical";
      _Other = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolWaitTime = "";
      _PseudoColumns = "";
      _Readonly = false;
      _Recalculate = true;
      _RowScanDepth = "15";
      _RTK = "";
      _SupportEnhancedSQL = true;
      _Tables = "";
      _TypeDetectionScheme = "ColumnFormat";
      _UseConnectionPooling = false;
      _Verbosity = "1";
      _Views = "";
      // Dropped rather than emptied; UndocumentedProperties creates a new dictionary on the next
      // access.
      _undocumentedProperties = null;
      // Empties the base store that SetValue writes, removing every presence mark. The extra
      // keyword list and the Keys cache stay as they are, since neither ever changes.
      base.Clear();
    }
    
    /// <summary>
    /// Returns the 35 spaced display names, the same strings SetValue uses as base-store keys. The
    /// extra keywords are not included, so code that enumerates Keys never sees them. The order
    /// here fixes the order of keywords in the rebuilt ConnectionString.
    /// </summary>
    public override System.Collections.ICollection Keys {
      get {
        // Built once and cached; later calls return the same read-only collection.
        if ((_validKeyWords == null)) {
          var validKeyWords = new System.Collections.Generic.List<string>();
          validKeyWords.Add("Allow Formula");
          validKeyWords.Add("Auto Cache");
          validKeyWords.Add("Buffer Changes");
          validKeyWords.Add("Cache Connection");
          validKeyWords.Add("Cache Location");
          validKeyWords.Add("Cache Metadata");
          validKeyWords.Add("Cache Provider");
          validKeyWords.Add("Cache Query Result");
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
          // Copied into an array and wrapped read-only, so callers cannot add or remove names.
          _validKeyWords = new System.Collections.ObjectModel.ReadOnlyCollection<string>(validKeyWords.ToArray());
        }
        return _validKeyWords;
      }
    }
    
    /// <summary>
    /// Removes a documented keyword from the base store and resets its field to the default,
    /// returning true only when the name matched and the base store held it. The name must be the
    /// spaced display form in any case: Remove("excel file") works, Remove("ExcelFile") returns
    /// false. Extra keywords always return false and stay in the side dictionary.
    /// </summary>
    public override bool Remove(string key) {
      bool result;
      // The && short-circuits, so base.Remove runs only for the matching name. If that name was
      // not stored, the chain falls through to the remaining names, none of which can match, and
      // the result is false with the field untouched.
      if ((((_comparer.Compare(key, "Allow Formula") == 0) 
            && base.Remove(key)) 
          == true)) {
        // The reset mirrors Clear, so a removed keyword reads back as its default and is no longer
        // emitted.
        _AllowFormula = true;
        result = true;
      }
      else {
        if ((((_comparer.Compare(key, "Auto Cache") == 0) 
              && base.Remove(key)) 
            == true)) {
          _AutoCache = false;
          result = true;
        }
        else {
          if ((((_comparer.Compare(key, "Buffer Changes") == 0) 
                && base.Remove(key)) 
              == true)) {
            _BufferChanges = true;
            result = true;
          }
          else {
            if ((((_comparer.Compare(key, "Cache Connection") == 0) 
                  && base.Remove(key)) 
                == true)) {
              _CacheConnection = "";
              result = true;
            }
            else {
              if ((((_comparer.Compare(key, "Cache Location") == 0) 
                    && base.Remove(key)) 
                  == true)) {
                _CacheLocation = "";
                result = true;
              }
              else {
                if ((((_comparer.Compare(key, "Cache Metadata") == 0) 
                      && base.Remove(key)) 
                    == true)) {
                  _CacheMetadata = false;
                  result = true;
                }
                else {
                  if ((((_comparer.Compare(key, "Cache Provider") == 0) 
                        && base.Remove(key)) 
                      == true)) {
                    _CacheProvider = "";
                    result = true;
                  }
                  else {
                    if ((((_comparer.Compare(key, "Cache Query Result") == 0) 
                          && base.Remove(key)) 
                        == true)) {
                      _CacheQueryResult = false;
                      result = true;
                    }
                    else {
                      if ((((_comparer.Compare(key, "Define Tables") == 0) 
                            && base.Remove(key)) 
                          == true)) {
                        _DefineTables = "";
                        result = true;
                      }
                      else {
                        if ((((_comparer.Compare(key, "Empty Value Mode") == 0) 
                              && base.Remove(key)) 
                            == true)) {
                          _EmptyValueMode = "ReadAsEmpty";
                          result = true;
                        }
                        else {
                          if ((((_comparer.Compare(key, "Excel File") == 0) 
                                && base.Remove(key)) 
                              == true)) {
                            _ExcelFile = "";
                            result = true;
                          }
                          else {
                            if ((((_comparer.Compare(key, "Has Cross Sheet References") == 0) 
                                  && base.Remove(key)) 
                                == true)) {
                              _HasCrossSheetReferences = false;
                              result = true;
                            }
                            else {
                              if ((((_comparer.Compare(key, "Header") == 0) 
                                    && base.Remove(key)) 
                                  == true)) {
                                _Header = "true";
                                result = true;
                              }
                              else {
                                if ((((_comparer.Compare(key, "Ignore Calc Error") == 0) 
                                      && base.Remove(key)) 
                                    == true)) {
                                  _IgnoreCalcError = false;
                                  result = true;
                                }
                                else {
                                  if ((((_comparer.Compare(key, "Location") == 0) 
                                        && base.Remove(key)) 
                                      == true)) {
                                    _Location = "";
                                    result = true;
                                  }
                                  else {
                                    if ((((_comparer.Compare(key, "Logfile") == 0) 
                                          && base.Remove(key)) 
                                        == true)) {
                                      _Logfile = "";
                                      result = true;
                                    }
                                    else {
                                      if ((((_comparer.Compare(key, "Max Log File Size") == 0) 
                                            && base.Remove(key)) 
                                          == true)) {
                                        _MaxLogFileSize = "";
                                        result = true;
                                      }
                                      else {
                                        if ((((_comparer.Compare(key, "Null Value Mode") == 0) 
                                              && base.Remove(key)) 
                                            == true)) {
                                          _NullValueMode = "ReadAsNull";
                                          result = true;
                                        }
                                        else {
                                          if ((((_comparer.Compare(key, "Offline") == 0) 
                                                && base.Remove(key)) 
                                              == true)) {
                                            _Offline = false;
                                            result = true;
                                          }
                                          else {
                                            if ((((_comparer.Compare(key, "Orientation") == 0) 
                                                  && base.Remove(key)) 
                                                == true)) {
                                              _Orientation = "Vertical";
                                              result = true;
                                            }
                                            else {
                                              if ((((_comparer.Compare(key, "Other") == 0) 
                                                    && base.Remove(key)) 
                                                  == true)) {
                                                _Other = "";
                                                result = true;
                                              }
                                              else {
                                                if ((((_comparer.Compare(key, "Pool Idle Timeout") == 0) 
                                                      && base.Remove(key)) 
                                                    == true)) {
                                                  _PoolIdleTimeout = "";
                                                  result = true;
                                                }
                                                else {
                                                  if ((((_comparer.Compare(key, "Pool Max Size") == 0) 
                                                        && base.Remove(key)) 
                                                      == true)) {
                                                    _PoolMaxSize = "100";
                                                    result = true;
                                                  }
                                                  else {
                                                    if ((((_comparer.Compare(key, "Pool Wait Time") == 0) 
                                                          && base.Remove(key)) 
                                                        == true)) {
                                                      _PoolWaitTime = "";
                                                      result = true;
                                                    }
                                                    else {
                                                      if ((((_comparer.Compare(key, "Pseudo Columns") == 0) 
                                                            && base.Remove(key)) 
                                                          == true)) {
                                                        _PseudoColumns = "";
                                                        result = true;
                                                      }
                                                      else {
                                                        if ((((_comparer.Compare(key, "Readonly") == 0) 
                                                              && base.Remove(key)) 
                                                            == true)) {
                                                          _Readonly = false;
                                                          result = true;
                                                        }
                                                        else {
                                                          if ((((_comparer.Compare(key, "Recalculate") == 0) 
                                                                && base.Remove(key)) 
                                                              == true)) {
                                                            _Recalculate = true;
                                                            result = true;
                                                          }
                                                          else {
                                                            if ((((_comparer.Compare(key, "Row Scan Depth") == 0) 
                                                                  && base.Remove(key)) 
                                                                == true)) {
                                                              _RowScanDepth = "15";
                                                              result = true;
                                                            }
                                                            else {
                                                              if ((((_comparer.Compare(key, "RTK") == 0) 
                                                                    && base.Remove(key)) 
                                                                  == true)) {
                                                                _RTK = "";
                                                                result = true;
                                                              }
                                                              else {
                                                                if ((((_comparer.Compare(key, "Support Enhanced SQL") == 0) 
                                                                      && base.Remove(key)) 
                                                                    == true)) {
                                                                  _SupportEnhancedSQL = true;
                                                                  result = true;
                                                                }
                                                                else {
                                                                  if ((((_comparer.Compare(key, "Tables") == 0) 
                                                                        && base.Remove(key)) 
                                                                      == true)) {
                                                                    _Tables = "";
                                                                    result = true;
                                                                  }
                                                                  else {
                                                                    if ((((_comparer.Compare(key, "Type Detection Scheme") == 0) 
                                                                          && base.Remove(key)) 
                                                                        == true)) {
                                                                      _TypeDetectionScheme = "ColumnFormat";
                                                                      result = true;
                                                                    }
                                                                    else {
                                                                      if ((((_comparer.Compare(key, "Use Connection Pooling") == 0) 
                                                                            && base.Remove(key)) 
                                                                          == true)) {
                                                                        _UseConnectionPooling = false;
                                                                        result = true;
                                                                      }
                                                                      else {
                                                                        if ((((_comparer.Compare(key, "Verbosity") == 0) 
                                                                              && base.Remove(key)) 
                                                                            == true)) {
                                                                          _Verbosity = "1";
                                                                          result = true;
                                                                        }
                                                                        else {
                                                                          if ((((_comparer.Compare(key, "Views") == 0) 
                                                                                && base.Remove(key)) 
                                                                              == true)) {
                                                                            _Views = "";
                                                                            result = true;
                                                                          }
                                                                          else {
                                                                            // Reached for unknown names, for spellings without
                                                                            // the spaces, and for documented names not currently
                                                                            // stored.
                                                                            result = false;
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// Reports whether a keyword name is supported, not whether it has been set. Any documented
    /// name, in its unspaced or spaced form and in any case, gives true even right after Clear;
    /// other names fall back to the base store.
    /// </summary>
    public override bool ContainsKey(string keyword) {
      bool result;
      // Each branch accepts two spellings, such as "AllowFormula" and "allow formula". Unlike
      // TryGetValue it does not strip whitespace, so "Allow  Formula" with two spaces does not
      // match here.
      if ((((_comparer.Compare(keyword, "AllowFormula") == 0) 
            || (_comparer.Compare(keyword, "Allow Formula") == 0)) 
          == true)) {
        result = true;
      }
      else {
        if ((((_comparer.Compare(keyword, "AutoCache") == 0) 
              || (_comparer.Compare(keyword, "Auto Cache") == 0)) 
            == true)) {
          result = true;
        }
        else {
          if ((((_comparer.Compare(keyword, "BufferChanges") == 0) 
                || (_comparer.Compare(keyword, "Buffer Changes") == 0)) 
              == true)) {
            result = true;
          }
          else {
            if ((((_comparer.Compare(keyword, "CacheConnection") == 0) 
                  || (_comparer.Compare(keyword, "Cache Connection") == 0)) 
                == true)) {
              result = true;
            }
            else {
              if ((((_comparer.Compare(keyword, "CacheLocation") == 0) 
                    || (_comparer.Compare(keyword, "Cache Location") == 0)) 
                  == true)) {
                result = true;
              }
              else {
                if ((((_comparer.Compare(keyword, "CacheMetadata") == 0) 
                      || (_comparer.Compare(keyword, "Cache Metadata") == 0)) 
                    == true)) {
                  result = true;
                }
                else {
                  if ((((_comparer.Compare(keyword, "CacheProvider") == 0) 
                        || (_comparer.Compare(keyword, "Cache Provider") == 0)) 
                      == true)) {
                    result = true;
                  }
                  else {
                    if ((((_comparer.Compare(keyword, "CacheQueryResult") == 0) 
                          || (_comparer.Compare(keyword, "Cache Query Result") == 0)) 
                        == true)) {
                      result = true;
                    }
                    else {
                      if ((((_comparer.Compare(keyword, "DefineTables") == 0) 
                            || (_comparer.Compare(keyword, "Define Tables") == 0)) 
                          == true)) {
                        result = true;
                      }
                      else {
                        if ((((_comparer.Compare(keyword, "EmptyValueMode") == 0) 
                              || (_comparer.Compare(keyword, "Empty Value Mode") == 0)) 
                            == true)) {
                          result = true;
                        }
                        else {
                          if ((((_comparer.Compare(keyword, "ExcelFile") == 0) 
                                || (_comparer.Compare(keyword, "Excel File") == 0)) 
                              == true)) {
                            result = true;
                          }
                          else {
                            if ((((_comparer.Compare(keyword, "HasCrossSheetReferences") == 0) 
                                  || (_comparer.Compare(keyword, "Has Cross Sheet References") == 0)) 
                                == true)) {
                              result = true;
                            }
                            else {
                              // Single-word names such as Header repeat the same comparison twice,
                              // so only that one spelling matches.
                              if ((((_comparer.Compare(keyword, "Header") == 0) 
                                    || (_comparer.Compare(keyword, "Header") == 0)) 
                                  == true)) {
                                result = true;
                              }
                              else {
                                if ((((_comparer.Compare(keyword, "IgnoreCalcError") == 0) 
                                      || (_comparer.Compare(keyword, "Ignore Calc Error") == 0)) 
                                    == true)) {
                                  result = true;
                                }
                                else {
                                  if ((((_comparer.Compare(keyword, "Location") == 0) 
                                        || (_comparer.Compare(keyword, "Location") == 0)) 
                                      == true)) {
                                    result = true;
                                  }
                                  else {
                                    if ((((_comparer.Compare(keyword, "Logfile") == 0) 
                                          || (_comparer.Compare(keyword, "Logfile") == 0)) 
                                        == true)) {
                                      result = true;
                                    }
                                    else {
                                      if ((((_comparer.Compare(keyword, "MaxLogFileSize") == 0) 
                                            || (_comparer.Compare(keyword, "Max Log File Size") == 0)) 
                                          == true)) {
                                        result = true;
                                      }
                                      else {
                                        if ((((_comparer.Compare(keyword, "NullValueMode") == 0) 
                                              || (_comparer.Compare(keyword, "Null Value Mode") == 0)) 
                                            == true)) {
                                          result = true;
                                        }
                                        else {
                                          if ((((_comparer.Compare(keyword, "Offline") == 0) 
                                                || (_comparer.Compare(keyword, "Offline") == 0)) 
                                              == true)) {
                                            result = true;
                                          }
                                          else {
                                            if ((((_comparer.Compare(keyword, "Orientation") == 0) 
                                                  || (_comparer.Compare(keyword, "Orientation") == 0)) 
                                                == true)) {
                                              result = true;
                                            }
                                            else {
                                              if ((((_comparer.Compare(keyword, "Other") == 0) 
                                                    || (_comparer.Compare(keyword, "Other") == 0)) 
                                                  == true)) {
                                                result = true;
                                              }
                                              else {
                                                if ((((_comparer.Compare(keyword, "PoolIdleTimeout") == 0) 
                                                      || (_comparer.Compare(keyword, "Pool Idle Timeout") == 0)) 
                                                    == true)) {
                                                  result = true;
                                                }
                                                else {
                                                  if ((((_comparer.Compare(keyword, "PoolMaxSize") == 0) 
                                                        || (_comparer.Compare(keyword, "Pool Max Size") == 0)) 
                                                      == true)) {
                                                    result = true;
                                                  }
                                                  else {
                                                    if ((((_comparer.Compare(keyword, "PoolWaitTime") == 0) 
                                                          || (_comparer.Compare(keyword, "Pool Wait Time") == 0)) 
                                                        == true)) {
                                                      result = true;
                                                    }
                                                    else {
                                                      if ((((_comparer.Compare(keyword, "PseudoColumns") == 0) 
                                                            || (_comparer.Compare(keyword, "Pseudo Columns") == 0)) 
                                                          == true)) {
                                                        result = true;
                                                      }
                                                      else {
                                                        if ((((_comparer.Compare(keyword, "Readonly") == 0) 
                                                              || (_comparer.Compare(keyword, "Readonly") == 0)) 
                                                            == true)) {
                                                          result = true;
                                                        }
                                                        else {
                                                          if ((((_comparer.Compare(keyword, "Recalculate") == 0) 
                                                                || (_comparer.Compare(keyword, "Recalculate") == 0)) 
                                                              == true)) {
                                                            result = true;
                                                          }
                                                          else {
                                                            if ((((_comparer.Compare(keyword, "RowScanDepth") == 0) 
                                                                  || (_comparer.Compare(keyword, "Row Scan Depth") == 0)) 
                                                                == true)) {
                                                              result = true;
                                                            }
                                                            else {
                                                              if ((((_comparer.Compare(keyword, "RTK") == 0) 
                                                                    || (_comparer.Compare(keyword, "RTK") == 0)) 
                                                                  == true)) {
                                                                result = true;
                                                              }
                                                              else {
                                                                if ((((_comparer.Compare(keyword, "SupportEnhancedSQL") == 0) 
                                                                      || (_comparer.Compare(keyword, "Support Enhanced SQL") == 0)) 
                                                                    == true)) {
                                                                  result = true;
                                                                }
                                                                else {
                                                                  if ((((_comparer.Compare(keyword, "Tables") == 0) 
                                                                        || (_comparer.Compare(keyword, "Tables") == 0)) 
                                                                      == true)) {
                                                                    result = true;
                                                                  }
                                                                  else {
                                                                    if ((((_comparer.Compare(keyword, "TypeDetectionScheme") == 0) 
                                                                          || (_comparer.Compare(keyword, "Type Detection Scheme") == 0)) 
                                                                        == true)) {
                                                                      result = true;
                                                                    }
                                                                    else {
                                                                      if ((((_comparer.Compare(keyword, "UseConnectionPooling") == 0) 
                                                                            || (_comparer.Compare(keyword, "Use Connection Pooling") == 0)) 
                                                                          == true)) {
                                                                        result = true;
                                                                      }
                                                                      else {
                                                                        if ((((_comparer.Compare(keyword, "Verbosity") == 0) 
                                                                              || (_comparer.Compare(keyword, "Verbosity") == 0)) 
                                                                            == true)) {
                                                                          result = true;
                                                                        }
                                                                        else {
                                                                          if ((((_comparer.Compare(keyword, "Views") == 0) 
                                                                                || (_comparer.Compare(keyword, "Views") == 0)) 
                                                                              == true)) {
                                                                            result = true;
                                                                          }
                                                                          else {
                                                                            // The base store holds only what SetValue wrote, so
                                                                            // an extra keyword such as "batchsize", kept in the
                                                                            // side dictionary, returns false here even when
                                                                            // TryGetValue finds it.
                                                                            result = base.ContainsKey(keyword);
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// Builds, but does not throw, the ArgumentException that both indexer accessors raise for an
    /// unrecognized keyword. The message is formatted by Utility.Strings.Format with the keyword as
    /// its single argument.
    /// </summary>
    private Exception InvalidKeyword(string keyword) {
      return new ArgumentException(Utility.Strings.Format("Keyword not supported: \'{0}\'", new object[] { keyword }));
    }
    
    /// <summary>
    /// Mirrors a property into the base store under its spaced display name. Presence of that key
    /// is what ShouldSerialize checks and what Remove deletes, so every property setter calls this
    /// after updating its field.
    /// </summary>
    private void SetValue(string key, object value) {
      // Non-null values are stored as text, so a bool true becomes "True"; null is passed through
      // as null.
      base[key] = (value == null ? null : System.Convert.ToString(value));
    }
    
    /// <summary>
    /// Maps any spelling of a keyword to its typed property and returns the value boxed, a bool for
    /// the flags and a string otherwise. Whitespace is removed and the name lowercased first, so
    /// "Cache Location", "CacheLocation" and "cache location" all reach CacheLocation. Listed extra
    /// keywords succeed with their stored text or null; anything else returns false with a null
    /// value.
    /// </summary>
    public override bool TryGetValue(string key, out object value) {
      // Every run of whitespace, tabs included, is deleted, so "Type Detection  Scheme" becomes
      // "TypeDetectionScheme". A null key makes Regex.Replace throw ArgumentNullException.
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", string.Empty);
      // Lowercasing matters only for the extra keywords: the list and the side dictionary compare
      // exactly, while documented names are matched by the case-insensitive comparer anyway.
      key = key.ToLowerInvariant();
      // Set before any branch, so the out value is null on failure.
      value = null;
      bool result;
      if ((_comparer.Compare(key, "allowformula") == 0)) {
        value = this.AllowFormula;
        result = true;
      }
      else {
        if ((_comparer.Compare(key, "autocache") == 0)) {
          value = this.AutoCache;
          result = true;
        }
        else {
          if ((_comparer.Compare(key, "bufferchanges") == 0)) {
            value = this.BufferChanges;
            result = true;
          }
          else {
            if ((_comparer.Compare(key, "cacheconnection") == 0)) {
              value = this.CacheConnection;
              result = true;
            }
            else {
              if ((_comparer.Compare(key, "cachelocation") == 0)) {
                value = this.CacheLocation;
                result = true;
              }
              else {
                if ((_comparer.Compare(key, "cachemetadata") == 0)) {
                  value = this.CacheMetadata;
                  result = true;
                }
                else {
                  if ((_comparer.Compare(key, "cacheprovider") == 0)) {
                    value = this.CacheProvider;
                    result = true;
                  }
                  else {
                    if ((_comparer.Compare(key, "cachequeryresult") == 0)) {
                      value = this.CacheQueryResult;
                      result = true;
                    }
                    else {
                      if ((_comparer.Compare(key, "definetables") == 0)) {
                        value = this.DefineTables;
                        result = true;
                      }
                      else {
                        if ((_comparer.Compare(key, "emptyvaluemode") == 0)) {
                          value = this.EmptyValueMode;
                          result = true;
                        }
                        else {
                          if ((_comparer.Compare(key, "excelfile") == 0)) {
                            value = this.ExcelFile;
                            result = true;
                          }
                          else {
                            if ((_comparer.Compare(key, "hascrosssheetreferences") == 0)) {
                              value = this.HasCrossSheetReferences;
                              result = true;
                            }
                            else {
                              if ((_comparer.Compare(key, "header") == 0)) {
                                value = this.Header;
                                result = true;
                              }
                              else {
                                if ((_comparer.Compare(key, "ignorecalcerror") == 0)) {
                                  value = this.IgnoreCalcError;
                                  result = true;
                                }
                                else {
                                  if ((_comparer.Compare(key, "location") == 0)) {
                                    value = this.Location;
                                    result = true;
                                  }
                                  else {
                                    if ((_comparer.Compare(key, "logfile") == 0)) {
                                      value = this.Logfile;
                                      result = true;
                                    }
                                    else {
                                      if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
                                        value = this.MaxLogFileSize;
                                        result = true;
                                      }
                                      else {
                                        if ((_comparer.Compare(key, "nullvaluemode") == 0)) {
                                          value = this.NullValueMode;
                                          result = true;
                                        }
                                        else {
                                          if ((_comparer.Compare(key, "offline") == 0)) {
                                            value = this.Offline;
                                            result = true;
                                          }
                                          else {
                                            if ((_comparer.Compare(key, "orientation") == 0)) {
                                              value = this.Orientation;
                                              result = true;
                                            }
                                            else {
                                              if ((_comparer.Compare(key, "other") == 0)) {
                                                value = this.Other;
                                                result = true;
                                              }
                                              else {
                                                if ((_comparer.Compare(key, "poolidletimeout") == 0)) {
                                                  value = this.PoolIdleTimeout;
                                                  result = true;
                                                }
                                                else {
                                                  if ((_comparer.Compare(key, "poolmaxsize") == 0)) {
                                                    value = this.PoolMaxSize;
                                                    result = true;
                                                  }
                                                  else {
                                                    if ((_comparer.Compare(key, "poolwaittime") == 0)) {
                                                      value = this.PoolWaitTime;
                                                      result = true;
                                                    }
                                                    else {
                                                      if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
                                                        value = this.PseudoColumns;
                                                        result = true;
                                                      }
                                                      else {
                                                        if ((_comparer.Compare(key, "readonly") == 0)) {
                                                          value = this.Readonly;
                                                          result = true;
                                                        }
                                                        else {
                                                          if ((_comparer.Compare(key, "recalculate") == 0)) {
                                                            value = this.Recalculate;
                                                            result = true;
                                                          }
                                                          else {
                                                            if ((_comparer.Compare(key, "rowscandepth") == 0)) {
                                                              value = this.RowScanDepth;
                                                              result = true;
                                                            }
                                                            else {
                                                              if ((_comparer.Compare(key, "rtk") == 0)) {
                                                                value = this.RTK;
                                                                result = true;
                                                              }
                                                              else {
                                                                if ((_comparer.Compare(key, "supportenhancedsql") == 0)) {
                                                                  value = this.SupportEnhancedSQL;
                                                                  result = true;
                                                                }
                                                                else {
                                                                  if ((_comparer.Compare(key, "tables") == 0)) {
                                                                    value = this.Tables;
                                                                    result = true;
                                                                  }
                                                                  else {
                                                                    if ((_comparer.Compare(key, "typedetectionscheme") == 0)) {
                                                                      value = this.TypeDetectionScheme;
                                                                      result = true;
                                                                    }
                                                                    else {
                                                                      if ((_comparer.Compare(key, "useconnectionpooling") == 0)) {
                                                                        value = this.UseConnectionPooling;
                                                                        result = true;
                                                                      }
                                                                      else {
                                                                        if ((_comparer.Compare(key, "verbosity") == 0)) {
                                                                          value = this.Verbosity;
                                                                          result = true;
                                                                        }
                                                                        else {
                                                                          if ((_comparer.Compare(key, "views") == 0)) {
                                                                            value = this.Views;
                                                                            result = true;
                                                                          }
                                                                          else {
                                                                            // Reached only after all 35 documented names fail;
                                                                            // membership in the fixed list decides whether the
                                                                            // keyword is known at all.
                                                                            if (this.ProviderUndocumentedPropertyList.Contains(key)) {
                                                                              if (this.UndocumentedProperties.ContainsKey(key)) {
                                                                                value = this.UndocumentedProperties[key];
                                                                              }
                                                                              else {
                                                                                // A listed keyword that was never set still counts
                                                                                // as found, so the indexer returns null for it
                                                                                // instead of throwing.
                                                                                value = null;
                                                                              }
                                                                              result = true;
                                                                            }
                                                                            else {
                                                                              // Unknown keyword; the indexer turns this false into
                                                                              // an ArgumentException.
                                                                              result = false;
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
    
    /// <summary>
    /// Side dictionary for extra keyword values, created lazily so that Clear can drop it by
    /// setting the field to null. It uses the default case-sensitive comparer, so every key must
    /// already be lowercased, as TrySetValue and TryGetValue do.
    /// </summary>
    internal System.Collections.Generic.Dictionary<string, string> UndocumentedProperties {
      get {
        if ((this._undocumentedProperties == null)) {
          this._undocumentedProperties = new System.Collections.Generic.Dictionary<string, string>();
        }
        return this._undocumentedProperties;
      }
    }
    
    /// <summary>
    /// The accepted extra keywords, loaded once from GetDefaultUndocumentedPropertyList.
    /// List.Contains compares exactly, which is why callers strip whitespace and lowercase a key
    /// before asking; "Batch Size" becomes "batchsize".
    /// </summary>
    private System.Collections.Generic.List<string> ProviderUndocumentedPropertyList {
      get {
        if ((this._providerUndocumentedPropertyList == null)) {
          this._providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return this._providerUndocumentedPropertyList;
      }
    }
    
    /// <summary>
    /// Returns a new list of extra keyword names, all lowercase with no whitespace so they match
    /// the normalized keys. Adding a name here is enough for TrySetValue, TryGetValue and the
    /// ConnectionString getter to accept and emit it, and its position sets where it appears in the
    /// output.
    /// </summary>
    private static System.Collections.Generic.List<string> GetDefaultUndocumentedPropertyList() {
      return new System.Collections.Generic.List<string>(new string[] {
              "allowreadonlycolumnsinupdate",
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
              "schemacacheduration",
              "selectmethod",
              "setbigstringtryclob",
              "sslcert",
              "supportaccesslinkedmode",
              "uppercaseidentifiers",
              "url",
              "usecacheinaccesslinkedmode",
              "user",
              "username"});
    }
    
    /// <summary>
    /// Assigns a keyword through its typed property and converts the value on the way: flags use
    /// Convert.ToBoolean and the rest Convert.ToString, and the property setter then mirrors the
    /// value into the base store. Listed extra keywords go to the side dictionary instead. Returns
    /// false only when the name is neither documented nor listed; conversion failures propagate as
    /// exceptions.
    /// </summary>
    private bool TrySetValue(string key, object value) {
      // Whitespace is removed but case is kept. The comparer ignores case, so "ALLOWFORMULA" and
      // "Allow Formula" both match "allowformula".
      key = System.Text.RegularExpressions.Regex.Replace(key, "\\s+", string.Empty);
      bool result;
      // Documented names are all checked before the extra list, so a listed extra keyword can
      // never shadow one of the 35 properties.
      if ((_comparer.Compare(key, "allowformula") == 0)) {
        // Convert.ToBoolean accepts bools, numbers (non-zero is true) and the strings "true" or
        // "false" in any case. Null gives false, and text such as "yes" or "1" throws
        // FormatException.
        this.AllowFormula = System.Convert.ToBoolean(value);
        result = true;
      }
      else {
        if ((_comparer.Compare(key, "autocache") == 0)) {
          this.AutoCache = System.Convert.ToBoolean(value);
          result = true;
        }
        else {
          if ((_comparer.Compare(key, "bufferchanges") == 0)) {
            this.BufferChanges = System.Convert.ToBoolean(value);
            result = true;
          }
          else {
            if ((_comparer.Compare(key, "cacheconnection") == 0)) {
              // Convert.ToString turns null into an empty string and other values into their text,
              // so string properties set through keywords never hold null.
              this.CacheConnection = System.Convert.ToString(value);
              result = true;
            }
            else {
              if ((_comparer.Compare(key, "cachelocation") == 0)) {
                this.CacheLocation = System.Convert.ToString(value);
                result = true;
              }
              else {
                if ((_comparer.Compare(key, "cachemetadata") == 0)) {
                  this.CacheMetadata = System.Convert.ToBoolean(value);
                  result = true;
                }
                else {
                  if ((_comparer.Compare(key, "cacheprovider") == 0)) {
                    this.CacheProvider = System.Convert.ToString(value);
                    result = true;
                  }
                  else {
                    if ((_comparer.Compare(key, "cachequeryresult") == 0)) {
                      this.CacheQueryResult = System.Convert.ToBoolean(value);
                      result = true;
                    }
                    else {
                      if ((_comparer.Compare(key, "definetables") == 0)) {
                        this.DefineTables = System.Convert.ToString(value);
                        result = true;
                      }
                      else {
                        if ((_comparer.Compare(key, "emptyvaluemode") == 0)) {
                          this.EmptyValueMode = System.Convert.ToString(value);
                          result = true;
                        }
                        else {
                          if ((_comparer.Compare(key, "excelfile") == 0)) {
                            this.ExcelFile = System.Convert.ToString(value);
                            result = true;
                          }
                          else {
                            if ((_comparer.Compare(key, "hascrosssheetreferences") == 0)) {
                              this.HasCrossSheetReferences = System.Convert.ToBoolean(value);
                              result = true;
                            }
                            else {
                              if ((_comparer.Compare(key, "header") == 0)) {
                                this.Header = System.Convert.ToString(value);
                                result = true;
                              }
                              else {
                                if ((_comparer.Compare(key, "ignorecalcerror") == 0)) {
                                  this.IgnoreCalcError = System.Convert.ToBoolean(value);
                                  result = true;
                                }
                                else {
                                  if ((_comparer.Compare(key, "location") == 0)) {
                                    this.Location = System.Convert.ToString(value);
                                    result = true;
                                  }
                                  else {
                                    if ((_comparer.Compare(key, "logfile") == 0)) {
                                      this.Logfile = System.Convert.ToString(value);
                                      result = true;
                                    }
                                    else {
                                      if ((_comparer.Compare(key, "maxlogfilesize") == 0)) {
                                        this.MaxLogFileSize = System.Convert.ToString(value);
                                        result = true;
                                      }
                                      else {
                                        if ((_comparer.Compare(key, "nullvaluemode") == 0)) {
                                          this.NullValueMode = System.Convert.ToString(value);
                                          result = true;
                                        }
                                        else {
                                          if ((_comparer.Compare(key, "offline") == 0)) {
                                            this.Offline = System.Convert.ToBoolean(value);
                                            result = true;
                                          }
                                          else {
                                            if ((_comparer.Compare(key, "orientation") == 0)) {
                                              this.Orientation = System.Convert.ToString(value);
                                              result = true;
                                            }
                                            else {
                                              if ((_comparer.Compare(key, "other") == 0)) {
                                                this.Other = System.Convert.ToString(value);
                                                result = true;
                                              }
                                              else {
                                                if ((_comparer.Compare(key, "poolidletimeout") == 0)) {
                                                  this.PoolIdleTimeout = System.Convert.ToString(value);
                                                  result = true;
                                                }
                                                else {
                                                  if ((_comparer.Compare(key, "poolmaxsize") == 0)) {
                                                    this.PoolMaxSize = System.Convert.ToString(value);
                                                    result = true;
                                                  }
                                                  else {
                                                    if ((_comparer.Compare(key, "poolwaittime") == 0)) {
                                                      this.PoolWaitTime = System.Convert.ToString(value);
                                                      result = true;
                                                    }
                                                    else {
                                                      if ((_comparer.Compare(key, "pseudocolumns") == 0)) {
                                                        this.PseudoColumns = System.Convert.ToString(value);
                                                        result = true;
                                                      }
                                                      else {
                                                        if ((_comparer.Compare(key, "readonly") == 0)) {
                                                          this.Readonly = System.Convert.ToBoolean(value);
                                                          result = true;
                                                        }
                                                        else {
                                                          if ((_comparer.Compare(key, "recalculate") == 0)) {
                                                            this.Recalculate = System.Convert.ToBoolean(value);
                                                            result = true;
                                                          }
                                                          else {
                                                            if ((_comparer.Compare(key, "rowscandepth") == 0)) {
                                                              this.RowScanDepth = System.Convert.ToString(value);
                                                              result = true;
                                                            }
                                                            else {
                                                              if ((_comparer.Compare(key, "rtk") == 0)) {
                                                                this.RTK = System.Convert.ToString(value);
                                                                result = true;
                                                              }
                                                              else {
                                                                if ((_comparer.Compare(key, "supportenhancedsql") == 0)) {
                                                                  this.SupportEnhancedSQL = System.Convert.ToBoolean(value);
                                                                  result = true;
                                                                }
                                                                else {
                                                                  if ((_comparer.Compare(key, "tables") == 0)) {
                                                                    this.Tables = System.Convert.ToString(value);
                                                                    result = true;
                                                                  }
                                                                  else {
                                                                    if ((_comparer.Compare(key, "typedetectionscheme") == 0)) {
                                                                      this.TypeDetectionScheme = System.Convert.ToString(value);
                                                                      result = true;
                                                                    }
                                                                    else {
                                                                      if ((_comparer.Compare(key, "useconnectionpooling") == 0)) {
                                                                        this.UseConnectionPooling = System.Convert.ToBoolean(value);
                                                                        result = true;
                                                                      }
                                                                      else {
                                                                        if ((_comparer.Compare(key, "verbosity") == 0)) {
                                                                          this.Verbosity = System.Convert.ToString(value);
                                                                          result = true;
                                                                        }
                                                                        else {
                                                                          if ((_comparer.Compare(key, "views") == 0)) {
                                                                            this.Views = System.Convert.ToString(value);
                                                                            result = true;
                                                                          }
                                                                          else {
                                                                            // Lowercased only here, because the list and the
                                                                            // side dictionary compare exactly.
                                                                            key = key.ToLowerInvariant();
                                                                            if (this.ProviderUndocumentedPropertyList.Contains(key)) {
                                                                              // A repeated keyword overwrites the earlier value,
                                                                              // so the last assignment wins.
                                                                              if (this.UndocumentedProperties.ContainsKey(key)) {
                                                                                this.UndocumentedProperties[key] = System.Convert.ToString(value);
                                                                              }
                                                                              else {
                                                                                this.UndocumentedProperties.Add(key, System.Convert.ToString(value));
                                                                              }
                                                                              result = true;
                                                                            }
                                                                            else {
                                                                              // Unlisted names report failure without changing any
                                                                              // state; the indexer then throws.
                                                                              result = false;
                                                                            }
                                                                          }
                                                                        }
                                                                      }
                                                                    }
                                                                  }
                                                                }
                                                              }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return result;
    }
  }
}
