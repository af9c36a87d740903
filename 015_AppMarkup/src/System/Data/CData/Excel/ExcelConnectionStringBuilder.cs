/*
 * Builds and parses connection strings for a data provider by keeping a typed backing field for
 * each of 40 known keywords and copying every property change into the base
 * DbConnectionStringBuilder dictionary under the keyword's spaced display name. The indexer,
 * TryGetValue and TrySetValue strip whitespace from the key and lowercase it, so "Cache Location",
 * "CacheLocation" and "cachelocation" all reach the same property. Other keys are accepted only if
 * they appear in a fixed lowercase list of extra names, and their values live in a separate,
 * lazily created dictionary rather than in the base. ConnectionString is rebuilt on every read,
 * first from the Keys order and then from those extra entries. On write, the text passes pair by
 * pair through a reader and a writer before it reaches the base setter. Clear and Remove restore
 * fields to the same defaults their DefaultValue attributes declare, which keeps the field state
 * and the base dictionary in step.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data.Common;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Globalization;
using App.Markup;

namespace System.Data.CData.Excel
{
  /// <summary>
  /// The class-level TypeConverter and DefaultProperty attributes are read by component-model
  /// tooling such as property grids, and DefaultProperty makes AutoCache the property selected by
  /// default. Each public property below pairs a private field with a string copy in the base
  /// dictionary. The RefreshProperties.All attribute on every property asks such tooling to
  /// re-query all properties after any one of them changes.
  /// </summary>
  [TypeConverter(typeof(ExcelConnectionStringBuilderPropertySorter))]
  [DefaultProperty("AutoCache")]
  public class ExcelConnectionStringBuilder : DbConnectionStringBuilder
  {
    /// <summary>
    /// Backing fields, one per known keyword. They hold the typed value that TryGetValue returns
    /// and that ConnectionString serializes, while the base dictionary holds a string copy under
    /// the display name. Left alone, the bool fields would start false and the string fields null,
    /// so the constructor calls Clear to give them their declared defaults before anything reads
    /// them.
    /// </summary>
    private bool _AllowFormula;
    private bool _AutoCache;
    private bool _BufferChanges;
    private string _CacheConnection;
    private string _CacheLocation;
    private bool _CacheMetadata;
    private bool _CacheQueryResult;
    private string _CacheProvider;
    private string _CacheTolerance;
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
    private string _MaxRows;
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
    private bool _ShowEmptyRows;
    private bool _SupportEnhancedSQL;
    private string _Tables;
    private string _TypeDetectionScheme;
    private bool _UseConnectionPooling;
    private string _Verbosity;
    private string _Views;
    
    /// <summary>
    /// Values for keys found in the extra-name list, keyed by the normalized form (whitespace
    /// removed, lowercased). The dictionary is created lazily by UndocumentedProperties and set
    /// back to null by Clear, so every read must go through that property rather than this field.
    /// </summary>
    private Dictionary<String, String> _undocumentedProperties; 
    /// <summary>
    /// Per-instance copy of the extra-name list, filled on first use by
    /// ProviderUndocumentedPropertyList. Clear does not reset it.
    /// </summary>
    private List<String> _providerUndocumentedPropertyList;
    /// <summary>
    /// Passing an empty string routes through Clear and then the empty-string branch of the
    /// ConnectionString setter. That leaves every property at its default and gives the base an
    /// empty connection string.
    /// </summary>
    public ExcelConnectionStringBuilder() : this("")
    {
    }

    /// <summary>
    /// Lazily built, read-only list of the spaced display names returned by Keys. Its order is the
    /// order in which ConnectionString writes the known keywords.
    /// </summary>
    private ReadOnlyCollection<string> _validKeyWords = null;

    /// <summary>
    /// Case-insensitive ordinal comparer used for every keyword match in Remove, ContainsKey,
    /// TryGetValue and TrySetValue, so "AUTO CACHE" and "auto cache" compare equal without any
    /// culture-specific rules.
    /// </summary>
    private StringComparer _comparer = StringComparer.OrdinalIgnoreCase;
    /// <summary>
    /// Clear runs first so the fields hold their defaults and the base is empty before the supplied
    /// string is applied. Any keyword the string does not mention therefore keeps its declared
    /// default.
    /// </summary>
    public ExcelConnectionStringBuilder(string connString)
    {
      Clear();
      ConnectionString = connString;
    }

    /// <summary>
    /// The connection string containing the connection properties for the Excel Data Provider.
    /// </summary>
    public string ConnectionString
    {
       // Rebuilds the string from the current property values, not from the text stored in the
       // base. Known keywords come first, in Keys order and each under its lowercased display
       // name, followed by any extra-name entries in list order.
       get {
        ConnectionStringWriter writer = new ConnectionStringWriter();
        foreach (string keyword in Keys)
        {
          // Keys holds display names such as "Auto Cache". Lowercasing gives "auto cache", which
          // still matches the base entry because the base dictionary compares keys
          // case-insensitively, and which TryGetValue reduces to "autocache".
          string lowerKeyword = keyword.ToLowerInvariant();
          // The base ShouldSerialize answers whether the base dictionary holds an entry for the
          // keyword, which here means a property setter has run since the last Clear or Remove.
          // Defaults that were never assigned are therefore left out. The TryGetValue call
          // confirms that the keyword maps to a property and discards the value.
          if (ShouldSerialize(lowerKeyword) && TryGetValue(lowerKeyword, out _))
          {
            // The value is read again through the indexer and formatted with the invariant
            // culture, so a bool becomes "True" or "False". For example, after AutoCache is set to
            // true the writer receives "auto cache" and "True". A null value is passed on as null.
            writer.C(lowerKeyword, (this[lowerKeyword] == null) ? null : Convert.ToString(this[lowerKeyword], System.Globalization.CultureInfo.InvariantCulture));
          }
        }
        // An extra-name entry is written only when its name is in the provider list and has a
        // stored value. Entries that UndocumentedProperties holds under other keys are not written
        // here.
        foreach (string key in ProviderUndocumentedPropertyList)
        {
          string lowerkey = key.ToLowerInvariant();
          if ((UndocumentedProperties.ContainsKey(lowerkey)))
          {
            writer.C(lowerkey, UndocumentedProperties[lowerkey]);
          }
        }
        // With nothing set and no extra entries, no pairs reach the writer before P is called.
        return writer.P();
      }
      // Null or empty input goes straight to the base setter. Any other text is read pair by pair
      // and rewritten before the base setter sees it.
      set
      {
        
        if (string.IsNullOrEmpty(value))
        {
          base.ConnectionString = value;
        }
        else
        {
          // The loop runs until reader.l() yields null, handing each pair's E and M to the writer
          // in the order read. The writer's P output then replaces the base connection string.
          ConnectionStringReader reader = new ConnectionStringReader(value);
          ConnectionStringWriter writer = new ConnectionStringWriter();
          KeywordPair pair;
          
          while ((pair = reader.l()) != null) {
            writer.C(pair.E, pair.M);
          }  
          base.ConnectionString = writer.P();
        }
      }
    }
    
        /// <summary>
        /// Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.
        /// </summary>
        [Description("Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.")]
        [Category("Data")]
        [DisplayName("Allow Formula")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AllowFormula {
            // Returns the field as-is. TryGetValue reaches it through the normalized key
            // "allowformula", whatever spacing or case the caller used.
            get {
                bool allowformula_ = _AllowFormula;
                return allowformula_;
            }
        	// Stores the flag and copies it into the base dictionary under "Allow Formula" as
        	// "True" or "False". The default is true, so after Clear the base has no entry and
        	// ConnectionString omits this keyword until the setter runs, even when it is set to
        	// true.
        	set {
            _AllowFormula = value;
            SetValue("Allow Formula", value);
        }
      }

    /// <summary>
    /// Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .
    /// 
    /// </summary>
    [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
        [Category("Caching")]
        [DisplayName("Auto Cache")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool AutoCache {
            get {
                bool autocache_ = _AutoCache;
                return autocache_;
            }
        	// When set through the indexer with a string, TrySetValue first applies
        	// Convert.ToBoolean. That accepts "true" or "FALSE" in any case but throws
        	// FormatException for text like "yes" or "1", and in that case this setter never runs.
        	set {
            _AutoCache = value;
            SetValue("Auto Cache", value);
        }
      }

    /// <summary>
    /// Indicates whether to hold changes to the data in memory until the connection is closed.
    /// 
    /// </summary>
    [Category("Connection")]
        [DisplayName("Buffer Changes")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Indicates whether to hold changes to the data in memory until the connection is closed.")]
        [DefaultValue(true)]
        public bool BufferChanges {
            get {
                bool bufferchanges_ = _BufferChanges;
                return bufferchanges_;
            }
        	// Default true. Remove("Buffer Changes") restores true only when the base held an
        	// entry, so removing a keyword that was never set returns false and leaves the field
        	// unchanged.
        	set {
            _BufferChanges = value;
            SetValue("Buffer Changes", value);
        }
      }

    /// <summary>
    /// The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.
    /// 
    /// </summary>
    [Description("The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.")]
        [Category("Caching")]
        [DisplayName("Cache Connection")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string CacheConnection {
            get {
                string cacheconnection_ = _CacheConnection;
                return cacheconnection_;
            }
        	// String properties copy the value into the base unchanged. A null assigned through
        	// the indexer has already become "" in TrySetValue's Convert.ToString, so the base
        	// stores an empty string rather than null.
        	set {
            _CacheConnection = value;
            SetValue("Cache Connection", value);
        }
      }

    /// <summary>
    /// Specifies the path to the cache when caching to a file.
    /// 
    /// </summary>
    [Description("Specifies the path to the cache when caching to a file.")]
        [Category("Caching")]
        [DisplayName("Cache Location")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("%APPDATA%\\CData\\Excel Data Provider")]
        public string CacheLocation {
            get {
                string cachelocation_ = _CacheLocation;
                return cachelocation_;
            }
        	// The default path is kept exactly as written, environment-variable syntax included.
        	// No expansion or path check happens in this builder.
        	set {
            _CacheLocation = value;
            SetValue("Cache Location", value);
        }
      }

    /// <summary>
    /// This property determines whether or not to cache the table metadata to a file store.
    /// 
    /// </summary>
    [Category("Caching")]
        [DisplayName("Cache Metadata")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property determines whether or not to cache the table metadata to a file store.")]
        [DefaultValue(false)]
        public bool CacheMetadata {
            get {
                bool cachemetadata_ = _CacheMetadata;
                return cachemetadata_;
            }
        	// Reachable as "CacheMetadata", "Cache Metadata" or "cache metadata". ContainsKey
        	// accepts the first two spellings directly, and TryGetValue and TrySetValue accept any
        	// of them after normalization.
        	set {
            _CacheMetadata = value;
            SetValue("Cache Metadata", value);
        }
      }

    /// <summary>
    /// Whether to cache the results of SELECT queries into the cache database (from 009's copy of this builder).
    /// </summary>
    [Category("Caching")]
        [DisplayName("Cache Query Result")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .")]
        [DefaultValue(false)]
        public bool CacheQueryResult {
            // Returns the field. It is copied into the base under the display name "Cache Query
            // Result" and normalized to "cachequeryresult" for lookups.
            get {
                bool cachequeryresult_ = _CacheQueryResult;
                return cachequeryresult_;
            }
        	set {
            _CacheQueryResult = value;
            SetValue("Cache Query Result", value);
        }
      }

    /// <summary>
    /// The name of the provider to be used to cache data.
    /// 
    /// </summary>
    [Description("The name of the provider to be used to cache data.")]
        [Category("Caching")]
        [DisplayName("Cache Provider")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string CacheProvider {
            get {
                string cacheprovider_ = _CacheProvider;
                return cacheprovider_;
            }
        	// Default empty. Like every string keyword, the value is stored as given without any
        	// check against other caching settings.
        	set {
            _CacheProvider = value;
            SetValue("Cache Provider", value);
        }
      }

    /// <summary>
    /// The tolerance for stale data in the cache specified in seconds when using AutoCache .
    /// 
    /// </summary>
    [Category("Caching")]
        [DisplayName("Cache Tolerance")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The tolerance for stale data in the cache specified in seconds when using AutoCache .")]
        [DefaultValue("600")]
        public string CacheTolerance {
            // The tolerance is held as text, "600" by default, and never parsed here. A value such
            // as "abc" is stored and serialized unchanged.
            get {
                string cachetolerance_ = _CacheTolerance;
                return cachetolerance_;
            }
        	set {
            _CacheTolerance = value;
            SetValue("Cache Tolerance", value);
        }
      }

    /// <summary>
    /// The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.
    /// 
    /// </summary>
    [Description("The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.")]
        [Category("")]
        [DisplayName("Connection Life Time")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("0")]
        public string ConnectionLifeTime {
            get {
                string connectionlifetime_ = _ConnectionLifeTime;
                return connectionlifetime_;
            }
        	// Default "0", kept as text. The empty Category attribute places it in an unnamed
        	// category in property tooling.
        	set {
            _ConnectionLifeTime = value;
            SetValue("Connection Life Time", value);
        }
      }

    /// <summary>
    /// Map Excel ranges to table names.
    /// 
    /// </summary>
    [Category("Connection")]
        [DisplayName("Define Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Map Excel ranges to table names.")]
        [DefaultValue("")]
        public string DefineTables {
            get {
                string definetables_ = _DefineTables;
                return definetables_;
            }
        	// The whole mapping is a single string. This builder does not split or validate the
        	// ranges it contains.
        	set {
            _DefineTables = value;
            SetValue("Define Tables", value);
        }
      }

    /// <summary>
    /// Indicates whether to read the empty values as empty or as null.
    /// 
    /// </summary>
    [CandidateValueAttribute("ReadAsEmpty,ReadAsNull")]
        [Category("Data")]
        [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
        [DisplayName("Empty Value Mode")]
        [Description("Indicates whether to read the empty values as empty or as null.")]
        [DefaultValue("ReadAsEmpty")]
        [RefreshProperties(RefreshProperties.All)]
        public string EmptyValueMode {
            // Returns the stored text, which need not be one of the candidate values.
            get {
                string emptyvaluemode_ = _EmptyValueMode;
                return emptyvaluemode_;
            }
        	// The CandidateValueAttribute lists "ReadAsEmpty,ReadAsNull", but the setter does not
        	// check against it, so any string is stored and written out.
        	set {
            _EmptyValueMode = value;
            SetValue("Empty Value Mode", value);
        }
      }

    /// <summary>
    /// The location of an Excel file.
    /// 
    /// </summary>
    [Description("The location of an Excel file.")]
        [Category("Connection")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [DisplayName("Excel File")]
        [RefreshProperties(RefreshProperties.All)]
        [MyBrowsable]
        [DefaultValue("")]
        public string ExcelFile {
            get {
                string excelfile_ = _ExcelFile;
                return excelfile_;
            }
        	// Default empty. The Editor and MyBrowsable attributes affect only design-time
        	// tooling, and the setter stores whatever path text it receives.
        	set {
            _ExcelFile = value;
            SetValue("Excel File", value);
        }
      }

    /// <summary>
    /// Indicates how cross sheet references are handled.
    /// 
    /// </summary>
    [Description("Indicates how cross sheet references are handled.")]
        [Category("Data")]
        [DefaultValue(false)]
        [DisplayName("Has Cross Sheet References")]
        [RefreshProperties(RefreshProperties.All)]
        public bool HasCrossSheetReferences {
            get {
                bool hascrosssheetreferences_ = _HasCrossSheetReferences;
                return hascrosssheetreferences_;
            }
        	// A bool keyword, so it serializes as "True" or "False". Its compact spelling
        	// "HasCrossSheetReferences" is also accepted by ContainsKey.
        	set {
            _HasCrossSheetReferences = value;
            SetValue("Has Cross Sheet References", value);
        }
      }

    /// <summary>
    /// Indicates whether the first row should be used as a column header.
    /// 
    /// </summary>
    [Description("Indicates whether the first row should be used as a column header.")]
        [Category("Connection")]
        [DefaultValue("true")]
        [DisplayName("Header")]
        [RefreshProperties(RefreshProperties.All)]
        public string Header {
            // Unlike the bool keywords, Header is a string whose default is the text "true".
            get {
                string header_ = _Header;
                return header_;
            }
        	// Because Header is a string, a value set through the indexer is stored as-is with no
        	// Convert.ToBoolean step. "no" is accepted here even though it would throw for a bool
        	// keyword such as Offline.
        	set {
            _Header = value;
            SetValue("Header", value);
        }
      }

    /// <summary>
    /// Indicates whether to ignore errors that occurred during the calculation.
    /// 
    /// </summary>
    [Description("Indicates whether to ignore errors that occurred during the calculation.")]
        [Category("Data")]
        [DisplayName("Ignore Calc Error")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool IgnoreCalcError {
            get {
                bool ignorecalcerror_ = _IgnoreCalcError;
                return ignorecalcerror_;
            }
        	// Default false. After Remove("Ignore Calc Error") succeeds, the field returns to
        	// false and the base entry is gone.
        	set {
            _IgnoreCalcError = value;
            SetValue("Ignore Calc Error", value);
        }
      }

    /// <summary>
    /// A path to the directory that contains the schema files defining tables, views, and stored procedures.
    /// 
    /// </summary>
    [Description("A path to the directory that contains the schema files defining tables, views, and stored procedures.")]
        [Category("Schema")]
        [Editor(typeof(FolderSelector), typeof(UITypeEditor))]
        [DisplayName("Location")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("%APPDATA%\\CData\\Excel Data Provider\\Schema")]
        public string Location {
            get {
                string location_ = _Location;
                return location_;
            }
        	// "Location" has no spaced variant, so the two comparisons for it in ContainsKey test
        	// the same string. The default directory text is stored verbatim.
        	set {
            _Location = value;
            SetValue("Location", value);
        }
      }

    /// <summary>
    /// A path to the log file.
    /// 
    /// </summary>
    [Description("A path to the log file.")]
        [Category("Logging")]
        [Editor(typeof(FileSelector), typeof(UITypeEditor))]
        [DisplayName("Logfile")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("")]
        public string Logfile {
            get {
                string logfile_ = _Logfile;
                return logfile_;
            }
        	// Default empty. Whatever path text is supplied is copied into the base under
        	// "Logfile".
        	set {
            _Logfile = value;
            SetValue("Logfile", value);
        }
      }

    /// <summary>
    /// A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.
    /// 
    /// </summary>
    [Category("Logging")]
        [DisplayName("Max Log File Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.")]
        [DefaultValue("100MB")]
        public string MaxLogFileSize {
            get {
                string maxlogfilesize_ = _MaxLogFileSize;
                return maxlogfilesize_;
            }
        	// The size is text with a unit, "100MB" by default, and is never converted to a number
        	// here.
        	set {
            _MaxLogFileSize = value;
            SetValue("Max Log File Size", value);
        }
      }

    /// <summary>
    /// Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.
    /// 
    /// </summary>
    [Description("Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.")]
        [Category("")]
        [DisplayName("Max Rows")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("-1")]
        public string MaxRows {
            get {
                string maxrows_ = _MaxRows;
                return maxrows_;
            }
        	// Default "-1", held as text. A numeric value set through the indexer, such as the int
        	// 500, becomes "500" via Convert.ToString in TrySetValue.
        	set {
            _MaxRows = value;
            SetValue("Max Rows", value);
        }
      }

    /// <summary>
    /// Indicates whether to read empty cells as null or as empty.
    /// 
    /// </summary>
    [Description("Indicates whether to read empty cells as null or as empty.")]
        [Category("Data")]
        [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
        [CandidateValueAttribute("ReadAsNull,ReadAsEmpty")]
        [DisplayName("Null Value Mode")]
        [DefaultValue("ReadAsNull")]
        [RefreshProperties(RefreshProperties.All)]
        public string NullValueMode {
            get {
                string nullvaluemode_ = _NullValueMode;
                return nullvaluemode_;
            }
        	// Any string is stored, whether or not it matches the candidate list
        	// "ReadAsNull,ReadAsEmpty".
        	set {
            _NullValueMode = value;
            SetValue("Null Value Mode", value);
        }
      }

    /// <summary>
    /// Use offline mode to get the data from the cache instead of the live source.
    /// 
    /// </summary>
    [Category("Caching")]
        [DisplayName("Offline")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Use offline mode to get the data from the cache instead of the live source.")]
        [DefaultValue(false)]
        public bool Offline {
            get {
                bool offline_ = _Offline;
                return offline_;
            }
        	// Default false. Setting it through the indexer with null gives false, because
        	// Convert.ToBoolean of a null object returns false.
        	set {
            _Offline = value;
            SetValue("Offline", value);
        }
      }

    /// <summary>
    /// Indicates whether the data in Excel is laid out horizontally or vertically.
    /// 
    /// </summary>
    [Description("Indicates whether the data in Excel is laid out horizontally or vertically.")]
        [Category("Connection")]
        [DefaultValue("Vertical")]
        [CandidateValueAttribute("Horizontal,Vertical")]
        [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
        [DisplayName("Orientation")]
        [RefreshProperties(RefreshProperties.All)]
        public string Orientation {
            get {
                string orientation_ = _Orientation;
                return orientation_;
            }
        	// The candidate values are "Horizontal,Vertical", but the setter does not enforce
        	// them.
        	set {
            _Orientation = value;
            SetValue("Orientation", value);
        }
      }

    /// <summary>
    /// These hidden properties are used only in specific use cases.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Other")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("These hidden properties are used only in specific use cases.")]
        [DefaultValue("")]
        public string Other {
            get {
                string other_ = _Other;
                return other_;
            }
        	// Stored as one opaque string under "Other". Its contents are not split into further
        	// keywords.
        	set {
            _Other = value;
            SetValue("Other", value);
        }
      }

    /// <summary>
    /// The allowed idle time for a connection before it is closed.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Pool Idle Timeout")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The allowed idle time for a connection before it is closed.")]
        [DefaultValue("")]
        public string PoolIdleTimeout {
            get {
                string poolidletimeout_ = _PoolIdleTimeout;
                return poolidletimeout_;
            }
        	// Default empty. Like the other pool settings it is held as text and not parsed.
        	set {
            _PoolIdleTimeout = value;
            SetValue("Pool Idle Timeout", value);
        }
      }

    /// <summary>
    /// The maximum connections in the pool.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Pool Max Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The maximum connections in the pool.")]
        [DefaultValue("100")]
        public string PoolMaxSize {
            get {
                string poolmaxsize_ = _PoolMaxSize;
                return poolmaxsize_;
            }
        	// Default "100". The builder does not compare this value with PoolMinSize, and each is
        	// stored as given.
        	set {
            _PoolMaxSize = value;
            SetValue("Pool Max Size", value);
        }
      }

    /// <summary>
    /// The minimum number of connections in the pool.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Pool Min Size")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The minimum number of connections in the pool.")]
        [DefaultValue("1")]
        public string PoolMinSize {
            get {
                string poolminsize_ = _PoolMinSize;
                return poolminsize_;
            }
        	// Default "1", held as text.
        	set {
            _PoolMinSize = value;
            SetValue("Pool Min Size", value);
        }
      }

    /// <summary>
    /// The max seconds to wait for an available connection.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Pool Wait Time")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The max seconds to wait for an available connection.")]
        [DefaultValue("")]
        public string PoolWaitTime {
            get {
                string poolwaittime_ = _PoolWaitTime;
                return poolwaittime_;
            }
        	// Default empty, so ConnectionString includes it only after the setter has run.
        	set {
            _PoolWaitTime = value;
            SetValue("Pool Wait Time", value);
        }
      }

    /// <summary>
    /// This property indicates whether or not to include pseudo columns as columns to the table.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Pseudo Columns")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property indicates whether or not to include pseudo columns as columns to the table.")]
        [DefaultValue("")]
        public string PseudoColumns {
            get {
                string pseudocolumns_ = _PseudoColumns;
                return pseudocolumns_;
            }
        	// Default empty. The value is stored and serialized exactly as given.
        	set {
            _PseudoColumns = value;
            SetValue("Pseudo Columns", value);
        }
      }

    /// <summary>
    /// You can use this property to enforce read-only access to Excel from the provider.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("Readonly")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("You can use this property to enforce read-only access to Excel from the provider.")]
        [DefaultValue(false)]
        public bool Readonly {
            get {
                bool readonly_ = _Readonly;
                return readonly_;
            }
        	// The normalized key is "readonly". ContainsKey compares the same single word twice
        	// because the keyword has no spaced form.
        	set {
            _Readonly = value;
            SetValue("Readonly", value);
        }
      }

    /// <summary>
    /// Indicates whether to recalculate all formulas when data is read.
    /// 
    /// </summary>
    [Description("Indicates whether to recalculate all formulas when data is read.")]
        [Category("Data")]
        [DisplayName("Recalculate")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        public bool Recalculate {
            get {
                bool recalculate_ = _Recalculate;
                return recalculate_;
            }
        	// Default true. Like AllowFormula and SupportEnhancedSQL, it is reset to true rather
        	// than false by Clear and Remove.
        	set {
            _Recalculate = value;
            SetValue("Recalculate", value);
        }
      }

    /// <summary>
    /// Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.
    /// 
    /// </summary>
    [Description("Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.")]
        [Category("")]
        [DisplayName("Row Scan Depth")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue("15")]
        public string RowScanDepth {
            get {
                string rowscandepth_ = _RowScanDepth;
                return rowscandepth_;
            }
        	// Default "15", held as text. The builder does not tie it to the value of
        	// TypeDetectionScheme.
        	set {
            _RowScanDepth = value;
            SetValue("Row Scan Depth", value);
        }
      }

    /// <summary>
    /// The runtime key used for licensing.
    /// 
    /// </summary>
    [Category("")]
        [DisplayName("RTK")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("The runtime key used for licensing.")]
        [DefaultValue("")]
        public string RTK {
            get {
                string rtk_ = _RTK;
                return rtk_;
            }
        	// Stored like any string keyword. Once set, it is written out by ConnectionString
        	// under "rtk".
        	set {
            _RTK = value;
            SetValue("RTK", value);
        }
      }

    /// <summary>
    /// Indicates whether or not the empty rows should be pushed.
    /// 
    /// </summary>
    [Description("Indicates whether or not the empty rows should be pushed.")]
        [Category("")]
        [DisplayName("Show Empty Rows")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool ShowEmptyRows {
            get {
                bool showemptyrows_ = _ShowEmptyRows;
                return showemptyrows_;
            }
        	// Default false. The base copy is "True" or "False" after any assignment.
        	set {
            _ShowEmptyRows = value;
            SetValue("Show Empty Rows", value);
        }
      }

    /// <summary>
    /// This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.
    /// 
    /// </summary>
    [Description("This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.")]
        [Category("")]
        [DisplayName("Support Enhanced SQL")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(true)]
        public bool SupportEnhancedSQL {
            get {
                bool supportenhancedsql_ = _SupportEnhancedSQL;
                return supportenhancedsql_;
            }
        	// The lowercased, whitespace-free key used for matching is "supportenhancedsql".
        	set {
            _SupportEnhancedSQL = value;
            SetValue("Support Enhanced SQL", value);
        }
      }

    /// <summary>
    /// This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.
    /// 
    /// </summary>
    [Category("Schema")]
        [DisplayName("Tables")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.")]
        [DefaultValue("")]
        public string Tables {
            get {
                string tables_ = _Tables;
                return tables_;
            }
        	// A comma-separated list such as "TableA,TableB" is kept as one string. Nothing here
        	// splits it or checks the names.
        	set {
            _Tables = value;
            SetValue("Tables", value);
        }
      }

    /// <summary>
    /// Determines how the provider detects the data types of columns.
    /// 
    /// </summary>
    [Description("Determines how the provider detects the data types of columns.")]
        [CandidateValueAttribute("None,RowScan,ColumnFormat")]
        [Category("")]
        [DisplayName("Type Detection Scheme")]
        [DefaultValue("ColumnFormat")]
        [RefreshProperties(RefreshProperties.All)]
        [TypeConverter(typeof(ExcelConnectionStringBuilderConverter))]
        public string TypeDetectionScheme {
            get {
                string typedetectionscheme_ = _TypeDetectionScheme;
                return typedetectionscheme_;
            }
        	// Any string is stored, not only the listed candidates "None,RowScan,ColumnFormat".
        	set {
            _TypeDetectionScheme = value;
            SetValue("Type Detection Scheme", value);
        }
      }

    /// <summary>
    /// This property enables connection pooling.
    /// 
    /// </summary>
    [Description("This property enables connection pooling.")]
        [Category("")]
        [DisplayName("Use Connection Pooling")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.All)]
        public bool UseConnectionPooling {
            get {
                bool useconnectionpooling_ = _UseConnectionPooling;
                return useconnectionpooling_;
            }
        	// Default false. Reachable as "UseConnectionPooling" or "Use Connection Pooling".
        	set {
            _UseConnectionPooling = value;
            SetValue("Use Connection Pooling", value);
        }
      }

    /// <summary>
    /// The verbosity level that determines the amount of detail included in the log file.
    /// 
    /// </summary>
    [Description("The verbosity level that determines the amount of detail included in the log file.")]
        [Category("Logging")]
        [DisplayName("Verbosity")]
        [DefaultValue("1")]
        [RefreshProperties(RefreshProperties.All)]
        public string Verbosity {
            get {
                string verbosity_ = _Verbosity;
                return verbosity_;
            }
        	// Default "1", held as text rather than as a number.
        	set {
            _Verbosity = value;
            SetValue("Verbosity", value);
        }
      }

    /// <summary>
    /// Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.
    /// 
    /// </summary>
    [Category("Schema")]
        [DisplayName("Views")]
        [RefreshProperties(RefreshProperties.All)]
        [Description("Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.")]
        [DefaultValue("")]
        public string Views {
            get {
                string views_ = _Views;
                return views_;
            }
        	// Like Tables, a comma-separated list is stored as one string. This is the last
        	// keyword in Keys, so it is serialized last among the known keywords.
        	set {
            _Views = value;
            SetValue("Views", value);
        }
      }

    /// <summary>
    /// Keys are accepted in any spacing or case because TryGetValue and TrySetValue normalize them.
    /// An unrecognized keyword makes both accessors throw the ArgumentException built by
    /// InvalidKeyword instead of returning null.
    /// </summary>
    public override object this[string key] {
      get {
        object value = null;
        // Returns the typed property value (a boxed bool or a string), or null for an extra-name
        // key that has no stored value.
        if (TryGetValue(key, out value))
          return value;
        throw InvalidKeyword(key);
      }
      set {
        // TrySetValue converts the value to the target property's type first. For a bool keyword,
        // a non-boolean string throws FormatException from Convert.ToBoolean rather than the
        // keyword exception.
        if (!TrySetValue(key, value))
          throw InvalidKeyword(key);
      }
    }
    
    /// <summary>
    /// Writes the fields directly instead of going through the setters, so nothing is copied into
    /// the base dictionary. Each value matches the property's DefaultValue attribute and the reset
    /// value used in Remove.
    /// </summary>
    public override void Clear () {
      _AllowFormula = true;
      _AutoCache = false;
      _BufferChanges = true;
      _CacheConnection = "";
      _CacheLocation = "%APPDATA%\\CData\\Excel Data Provider";
      _CacheMetadata = false;
      _CacheQueryResult = false;
      _CacheProvider = "";
      _CacheTolerance = "600";
      _ConnectionLifeTime = "0";
      _DefineTables = "";
      _EmptyValueMode = "ReadAsEmpty";
      _ExcelFile = "";
      _HasCrossSheetReferences = false;
      _Header = "true";
      _IgnoreCalcError = false;
      _Location = "%APPDATA%\\CData\\Excel Data Provider\\Schema";
      _Logfile = "";
      _MaxLogFileSize = "100MB";
      _MaxRows = "-1";
      _NullValueMode = "ReadAsNull";
      _Offline = false;
      _Orientation = "Vertical";
      _Other = "";
      _PoolIdleTimeout = "";
      _PoolMaxSize = "100";
      _PoolMinSize = "1";
      _PoolWaitTime = "";
      _PseudoColumns = "";
      _Readonly = false;
      _Recalculate = true;
      _RowScanDepth = "15";
      _RTK = "";
      _ShowEmptyRows = false;
      _SupportEnhancedSQL = true;
      _Tables = "";
      _TypeDetectionScheme = "ColumnFormat";
      _UseConnectionPooling = false;
      _Verbosity = "1";
      _Views = "";
      // Dropping the dictionary discards every extra-name value. The next access through
      // UndocumentedProperties creates a new, empty dictionary.
      _undocumentedProperties = null;
      // Emptying the base removes every stored entry, so ShouldSerialize is false for all keywords
      // and ConnectionString passes no pairs to the writer until something is set again.
      base.Clear();
      return;
    }

    /// <summary>
    /// Gets an ICollection that contains the keys of the ExcelConnectionStringBuilder.
    /// </summary>
    public override ICollection Keys {
      // Built once per instance on the first read and cached afterwards. The list holds only the
      // 40 display names, so extra-name keys and entries that exist only in the base never appear
      // in Keys.
      get {
        if (_validKeyWords == null)
        {
          List<string> kwds = new List<string>();
          kwds.Add("Allow Formula");
          kwds.Add("Auto Cache");
          kwds.Add("Buffer Changes");
          kwds.Add("Cache Connection");
          kwds.Add("Cache Location");
          kwds.Add("Cache Metadata");
          kwds.Add("Cache Query Result");
          kwds.Add("Cache Provider");
          kwds.Add("Cache Tolerance");
          kwds.Add("Connection Life Time");
          kwds.Add("Define Tables");
          kwds.Add("Empty Value Mode");
          kwds.Add("Excel File");
          kwds.Add("Has Cross Sheet References");
          kwds.Add("Header");
          kwds.Add("Ignore Calc Error");
          kwds.Add("Location");
          kwds.Add("Logfile");
          kwds.Add("Max Log File Size");
          kwds.Add("Max Rows");
          kwds.Add("Null Value Mode");
          kwds.Add("Offline");
          kwds.Add("Orientation");
          kwds.Add("Other");
          kwds.Add("Pool Idle Timeout");
          kwds.Add("Pool Max Size");
          kwds.Add("Pool Min Size");
          kwds.Add("Pool Wait Time");
          kwds.Add("Pseudo Columns");
          kwds.Add("Readonly");
          kwds.Add("Recalculate");
          kwds.Add("Row Scan Depth");
          kwds.Add("RTK");
          kwds.Add("Show Empty Rows");
          kwds.Add("Support Enhanced SQL");
          kwds.Add("Tables");
          kwds.Add("Type Detection Scheme");
          kwds.Add("Use Connection Pooling");
          kwds.Add("Verbosity");
          kwds.Add("Views");
          // Wrapping the array in a ReadOnlyCollection stops callers from adding or removing names
          // in the cached list.
          _validKeyWords = new ReadOnlyCollection<string>(kwds.ToArray());
        }
        return _validKeyWords;
      }
    }

    /// <summary>
    /// Removes the entry with the specified key from the ExcelConnectionStringBuilder instance.
    /// </summary>
    /// <param name="key">The key of the entry to remove.</param>
    /// <returns>true if the key existed within the connection string and was removed, false if the key did not exist.</returns>
    public override bool Remove(string key)
    {
      // Matches only the spaced display name, because that is the key SetValue uses in the base.
      // "AllowFormula" without a space matches no branch and returns false. A field is reset only
      // when base.Remove reports that an entry existed, so removing an unset keyword changes
      // nothing.
      if (0 == _comparer.Compare(key, "Allow Formula") && base.Remove(key))
      {
        // For example, after AllowFormula = false, Remove("allow formula") deletes the base entry
        // and sets the field back to true, and ConnectionString stops writing the keyword.
        _AllowFormula = true;
        return true;
      }
      if (0 == _comparer.Compare(key, "Auto Cache") && base.Remove(key))
      {
        _AutoCache = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Buffer Changes") && base.Remove(key))
      {
        _BufferChanges = true;
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Connection") && base.Remove(key))
      {
        _CacheConnection = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Location") && base.Remove(key))
      {
        // Restores the same default path text that Clear assigns.
        _CacheLocation = "%APPDATA%\\CData\\Excel Data Provider";
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Metadata") && base.Remove(key))
      {
        _CacheMetadata = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Query Result") && base.Remove(key))
      {
        _CacheQueryResult = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Provider") && base.Remove(key))
      {
        _CacheProvider = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Cache Tolerance") && base.Remove(key))
      {
        _CacheTolerance = "600";
        return true;
      }
      if (0 == _comparer.Compare(key, "Connection Life Time") && base.Remove(key))
      {
        _ConnectionLifeTime = "0";
        return true;
      }
      if (0 == _comparer.Compare(key, "Define Tables") && base.Remove(key))
      {
        _DefineTables = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Empty Value Mode") && base.Remove(key))
      {
        _EmptyValueMode = "ReadAsEmpty";
        return true;
      }
      if (0 == _comparer.Compare(key, "Excel File") && base.Remove(key))
      {
        _ExcelFile = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Has Cross Sheet References") && base.Remove(key))
      {
        _HasCrossSheetReferences = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Header") && base.Remove(key))
      {
        _Header = "true";
        return true;
      }
      if (0 == _comparer.Compare(key, "Ignore Calc Error") && base.Remove(key))
      {
        _IgnoreCalcError = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Location") && base.Remove(key))
      {
        // Restores the same default schema directory text that Clear assigns.
        _Location = "%APPDATA%\\CData\\Excel Data Provider\\Schema";
        return true;
      }
      if (0 == _comparer.Compare(key, "Logfile") && base.Remove(key))
      {
        _Logfile = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Max Log File Size") && base.Remove(key))
      {
        _MaxLogFileSize = "100MB";
        return true;
      }
      if (0 == _comparer.Compare(key, "Max Rows") && base.Remove(key))
      {
        _MaxRows = "-1";
        return true;
      }
      if (0 == _comparer.Compare(key, "Null Value Mode") && base.Remove(key))
      {
        _NullValueMode = "ReadAsNull";
        return true;
      }
      if (0 == _comparer.Compare(key, "Offline") && base.Remove(key))
      {
        _Offline = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Orientation") && base.Remove(key))
      {
        _Orientation = "Vertical";
        return true;
      }
      if (0 == _comparer.Compare(key, "Other") && base.Remove(key))
      {
        _Other = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Pool Idle Timeout") && base.Remove(key))
      {
        _PoolIdleTimeout = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Pool Max Size") && base.Remove(key))
      {
        _PoolMaxSize = "100";
        return true;
      }
      if (0 == _comparer.Compare(key, "Pool Min Size") && base.Remove(key))
      {
        _PoolMinSize = "1";
        return true;
      }
      if (0 == _comparer.Compare(key, "Pool Wait Time") && base.Remove(key))
      {
        _PoolWaitTime = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Pseudo Columns") && base.Remove(key))
      {
        _PseudoColumns = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Readonly") && base.Remove(key))
      {
        _Readonly = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Recalculate") && base.Remove(key))
      {
        _Recalculate = true;
        return true;
      }
      if (0 == _comparer.Compare(key, "Row Scan Depth") && base.Remove(key))
      {
        _RowScanDepth = "15";
        return true;
      }
      if (0 == _comparer.Compare(key, "RTK") && base.Remove(key))
      {
        _RTK = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Show Empty Rows") && base.Remove(key))
      {
        _ShowEmptyRows = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Support Enhanced SQL") && base.Remove(key))
      {
        _SupportEnhancedSQL = true;
        return true;
      }
      if (0 == _comparer.Compare(key, "Tables") && base.Remove(key))
      {
        _Tables = "";
        return true;
      }
      if (0 == _comparer.Compare(key, "Type Detection Scheme") && base.Remove(key))
      {
        _TypeDetectionScheme = "ColumnFormat";
        return true;
      }
      if (0 == _comparer.Compare(key, "Use Connection Pooling") && base.Remove(key))
      {
        _UseConnectionPooling = false;
        return true;
      }
      if (0 == _comparer.Compare(key, "Verbosity") && base.Remove(key))
      {
        _Verbosity = "1";
        return true;
      }
      if (0 == _comparer.Compare(key, "Views") && base.Remove(key))
      {
        _Views = "";
        return true;
      }
      // Extra-name keys and unknown keys end here with false. Remove never touches
      // UndocumentedProperties.
      return false;
    }

    /// <summary>
    /// Determines if the specified key is contained within the ExcelConnectionStringBuilder.
    /// </summary>
    /// <returns> true if the ExcelConnectionStringBuilder contains an element with the the specified key; otherwise false.</returns>
    public override bool ContainsKey(string keyword)
    {
      // Returns true for each known keyword in its compact or spaced form, whether or not a value
      // has been set, so it reports whether the keyword is recognized rather than whether it has a
      // value. Unlike TryGetValue, it does not strip whitespace, so "Auto  Cache" with two spaces
      // fails these checks.
      if (0 == _comparer.Compare(keyword, "AllowFormula") || 0 == _comparer.Compare(keyword, "Allow Formula"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "AutoCache") || 0 == _comparer.Compare(keyword, "Auto Cache"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "BufferChanges") || 0 == _comparer.Compare(keyword, "Buffer Changes"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheConnection") || 0 == _comparer.Compare(keyword, "Cache Connection"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheLocation") || 0 == _comparer.Compare(keyword, "Cache Location"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheMetadata") || 0 == _comparer.Compare(keyword, "Cache Metadata"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheQueryResult") || 0 == _comparer.Compare(keyword, "Cache Query Result"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheProvider") || 0 == _comparer.Compare(keyword, "Cache Provider"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "CacheTolerance") || 0 == _comparer.Compare(keyword, "Cache Tolerance"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "ConnectionLifeTime") || 0 == _comparer.Compare(keyword, "Connection Life Time"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "DefineTables") || 0 == _comparer.Compare(keyword, "Define Tables"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "EmptyValueMode") || 0 == _comparer.Compare(keyword, "Empty Value Mode"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "ExcelFile") || 0 == _comparer.Compare(keyword, "Excel File"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "HasCrossSheetReferences") || 0 == _comparer.Compare(keyword, "Has Cross Sheet References"))
      {
        return true;
      }
      // For single-word keywords such as Header, both comparisons test the same string, and either
      // one gives the same answer.
      if (0 == _comparer.Compare(keyword, "Header") || 0 == _comparer.Compare(keyword, "Header"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "IgnoreCalcError") || 0 == _comparer.Compare(keyword, "Ignore Calc Error"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Location") || 0 == _comparer.Compare(keyword, "Location"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Logfile") || 0 == _comparer.Compare(keyword, "Logfile"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "MaxLogFileSize") || 0 == _comparer.Compare(keyword, "Max Log File Size"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "MaxRows") || 0 == _comparer.Compare(keyword, "Max Rows"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "NullValueMode") || 0 == _comparer.Compare(keyword, "Null Value Mode"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Offline") || 0 == _comparer.Compare(keyword, "Offline"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Orientation") || 0 == _comparer.Compare(keyword, "Orientation"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Other") || 0 == _comparer.Compare(keyword, "Other"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "PoolIdleTimeout") || 0 == _comparer.Compare(keyword, "Pool Idle Timeout"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "PoolMaxSize") || 0 == _comparer.Compare(keyword, "Pool Max Size"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "PoolMinSize") || 0 == _comparer.Compare(keyword, "Pool Min Size"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "PoolWaitTime") || 0 == _comparer.Compare(keyword, "Pool Wait Time"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "PseudoColumns") || 0 == _comparer.Compare(keyword, "Pseudo Columns"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Readonly") || 0 == _comparer.Compare(keyword, "Readonly"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Recalculate") || 0 == _comparer.Compare(keyword, "Recalculate"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "RowScanDepth") || 0 == _comparer.Compare(keyword, "Row Scan Depth"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "RTK") || 0 == _comparer.Compare(keyword, "RTK"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "ShowEmptyRows") || 0 == _comparer.Compare(keyword, "Show Empty Rows"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "SupportEnhancedSQL") || 0 == _comparer.Compare(keyword, "Support Enhanced SQL"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Tables") || 0 == _comparer.Compare(keyword, "Tables"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "TypeDetectionScheme") || 0 == _comparer.Compare(keyword, "Type Detection Scheme"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "UseConnectionPooling") || 0 == _comparer.Compare(keyword, "Use Connection Pooling"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Verbosity") || 0 == _comparer.Compare(keyword, "Verbosity"))
      {
        return true;
      }
      if (0 == _comparer.Compare(keyword, "Views") || 0 == _comparer.Compare(keyword, "Views"))
      {
        return true;
      }
      // Any other key, including extra-name keys whose values live only in UndocumentedProperties,
      // is answered by the base dictionary, which holds entries written to the base such as those
      // from SetValue.
      return base.ContainsKey(keyword);
    }

    /// <summary>
    /// Builds the exception but does not throw it; both indexer accessors throw the returned value.
    /// The message comes from passing the format string and the keyword to
    /// LicenseExceptionFactory.u.
    /// </summary>
    ArgumentException InvalidKeyword(string keyword)
    {
      return new ArgumentException(LicenseExceptionFactory.u("Keyword not supported: '{0}'", new object[] { keyword }));
    }

    void SetValue(string key, object value)
    {
      // Copies the value into the base dictionary under the display name that the calling property
      // passes. The bool and string values passed here format the same in any culture, as "True",
      // "False" or the string itself. A null value is passed to the base as null.
      base[key] = (value == null) ? null : Convert.ToString(value);
    }

    /// <summary>
    /// Maps any spelling of a known keyword to its property and returns the current typed value,
    /// then falls back to the extra-name list. The out value is set to null up front because every
    /// return path, including false, must assign it.
    /// </summary>
    public override bool TryGetValue(string key, out object value)
    {
      // The pattern "\s+" removes every run of whitespace anywhere in the key, not only at the
      // ends, so "Max Log File Size" becomes "MaxLogFileSize".
      key = regex.Replace(key, string.Empty);
      // The invariant culture keeps the result independent of the thread culture. The lowercase
      // form is also required for the case-sensitive list and dictionary lookups at the end.
      key = key.ToLowerInvariant();
      value = null;
      if (0 == _comparer.Compare(key, "allowformula"))
      {
        value = AllowFormula;
        return true;
      }
      if (0 == _comparer.Compare(key, "autocache"))
      {
        value = AutoCache;
        return true;
      }
      if (0 == _comparer.Compare(key, "bufferchanges"))
      {
        value = BufferChanges;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection"))
      {
        value = CacheConnection;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation"))
      {
        value = CacheLocation;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata"))
      {
        value = CacheMetadata;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachequeryresult"))
      {
        value = CacheQueryResult;
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheprovider"))
      {
        value = CacheProvider;
        return true;
      }
      if (0 == _comparer.Compare(key, "cachetolerance"))
      {
        value = CacheTolerance;
        return true;
      }
      if (0 == _comparer.Compare(key, "connectionlifetime"))
      {
        value = ConnectionLifeTime;
        return true;
      }
      if (0 == _comparer.Compare(key, "definetables"))
      {
        value = DefineTables;
        return true;
      }
      if (0 == _comparer.Compare(key, "emptyvaluemode"))
      {
        value = EmptyValueMode;
        return true;
      }
      if (0 == _comparer.Compare(key, "excelfile"))
      {
        value = ExcelFile;
        return true;
      }
      if (0 == _comparer.Compare(key, "hascrosssheetreferences"))
      {
        value = HasCrossSheetReferences;
        return true;
      }
      if (0 == _comparer.Compare(key, "header"))
      {
        value = Header;
        return true;
      }
      if (0 == _comparer.Compare(key, "ignorecalcerror"))
      {
        value = IgnoreCalcError;
        return true;
      }
      if (0 == _comparer.Compare(key, "location"))
      {
        value = Location;
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile"))
      {
        value = Logfile;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize"))
      {
        value = MaxLogFileSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "maxrows"))
      {
        value = MaxRows;
        return true;
      }
      if (0 == _comparer.Compare(key, "nullvaluemode"))
      {
        value = NullValueMode;
        return true;
      }
      if (0 == _comparer.Compare(key, "offline"))
      {
        value = Offline;
        return true;
      }
      if (0 == _comparer.Compare(key, "orientation"))
      {
        value = Orientation;
        return true;
      }
      if (0 == _comparer.Compare(key, "other"))
      {
        value = Other;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolidletimeout"))
      {
        value = PoolIdleTimeout;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolmaxsize"))
      {
        value = PoolMaxSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolminsize"))
      {
        value = PoolMinSize;
        return true;
      }
      if (0 == _comparer.Compare(key, "poolwaittime"))
      {
        value = PoolWaitTime;
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns"))
      {
        value = PseudoColumns;
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly"))
      {
        value = Readonly;
        return true;
      }
      if (0 == _comparer.Compare(key, "recalculate"))
      {
        value = Recalculate;
        return true;
      }
      if (0 == _comparer.Compare(key, "rowscandepth"))
      {
        value = RowScanDepth;
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk"))
      {
        value = RTK;
        return true;
      }
      if (0 == _comparer.Compare(key, "showemptyrows"))
      {
        value = ShowEmptyRows;
        return true;
      }
      if (0 == _comparer.Compare(key, "supportenhancedsql"))
      {
        value = SupportEnhancedSQL;
        return true;
      }
      if (0 == _comparer.Compare(key, "tables"))
      {
        value = Tables;
        return true;
      }
      if (0 == _comparer.Compare(key, "typedetectionscheme"))
      {
        value = TypeDetectionScheme;
        return true;
      }
      if (0 == _comparer.Compare(key, "useconnectionpooling"))
      {
        value = UseConnectionPooling;
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity"))
      {
        value = Verbosity;
        return true;
      }
      if (0 == _comparer.Compare(key, "views"))
      {
        value = Views;
        return true;
      }
      // An extra-name key returns true even without a stored value, in which case the out value is
      // null. For example, "Connect Timeout" reduces to "connecttimeout", which is in the list.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        value = UndocumentedProperties.ContainsKey(key) ? UndocumentedProperties[key] : null;
        return true;
      }
      else if (key.StartsWith("_persist_")) {
        UndocumentedProperties[key] = Convert.ToString(value);
        return true;
      }
      // Any other key returns false, and the indexer getter turns that into an ArgumentException.
      return false;
    }
  
    /// <summary>
    /// Created lazily, so an instance that never uses extra-name keys never allocates the
    /// dictionary. It uses the default case-sensitive comparer, which is enough because every key
    /// is normalized to lowercase before it is stored.
    /// </summary>
    internal Dictionary<String, String> UndocumentedProperties 
    {
      get
      {
        if ((_undocumentedProperties == null))
        {
          _undocumentedProperties = new Dictionary<String, String>();
        }
        return _undocumentedProperties;
      }
    }

    /// <summary>
    /// List.Contains here is a linear, case-sensitive search. All entries are lowercase with no
    /// spaces, which matches the normalized form that TryGetValue and TrySetValue produce.
    /// </summary>
    private List<String> ProviderUndocumentedPropertyList
    {
      get
      {
        if ((_providerUndocumentedPropertyList == null))
        {
          _providerUndocumentedPropertyList = GetDefaultUndocumentedPropertyList();
        }
        return _providerUndocumentedPropertyList;
      }
    }

    
    /// <summary>
    /// Returns a new list on each call, so each builder instance owns its own copy. New entries
    /// must be lowercase and contain no whitespace, or normalized keys will never match them.
    /// </summary>
    private static List<String> GetDefaultUndocumentedPropertyList()
    {
      List<string> undocumentedProperties = new List<string>(new string[] {
        "allowloadlocalinfile",
        "allowlocalinfile",
        "allowreadonlycolumnsinupdate",
        "batchsize",
        "booleanasbit",
        "booleancolumnsize",
        "cachecommandtimeout",
        "cachedriver",
        "cacheoptions",
        "cacheschema",
        "cachestatusconnection",
        "cachestatusprovider",
        "cachetransactionsize",
        "callbackurl",
        "charset",
        "checkpromptmode",
        "class",
        "clientculture",
        "connectonopen",
        "connecttimeout",
        "contentbidiformatstr",
        "convertdatetimetogmt",
        "culture",
        "database",
        "datestringformat",
        "datetimestringformat",
        "defaultcolumnsize",
        "defaultdecimalprecision",
        "defaultdecimalscale",
        "defaultdomain",
        "defaulttimestampscale",
        "directquerylimit",
        "disabletelemetry",
        "driver",
        "emptydatevalue",
        "enableforeignkeydetection",
        "enableloosecriteriaevaluation",
        "enablemultipesyncs",
        "enablepowerbicriteriamodifier",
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
        "includesynonyms",
        "jar",
        "jdbcdriverclassname",
        "jdbcurl",
        "limitkeysize",
        "logprefix",
        "maptoint",
        "maptolongvarchar",
        "maptowvarchar",
        "maximumcolumnsize",
        "maxkeycolumnsize",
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
        "oemkey",
        "password",
        "preferreddateformats",
        "preloaddatalocation",
        "prompt",
        "querycache",
        "remarksreporting",
        "replaceinvaliddateswithnull",
        "replaceinvalidtypeswithnull",
        "replicateignoredeletederrors",
        "replicateinterval",
        "replicatestartdate",
        "returncatalog",
        "returnschema",
        "returnviewsastables",
        "schemacacheduration",
        "selectmethod",
        "setbigstringtryclob",
        "sslcert",
        "supportaccesslinkedmode",
        "throwskeynotfound",
        "timestringformat",
        "transactionasbatch",
        "uppercaseidentifiers",
        "url",
        "usecacheinaccesslinkedmode",
        "user",
        "username",
        "validatestoredprocedureparameters"
      });

      return undocumentedProperties;
    }

    /// <summary>
    /// Uses the same normalization as TryGetValue and converts the value to the property's type
    /// before calling its setter, which then updates the field and the base. For bool keywords,
    /// Convert.ToBoolean gives false for null, true for the int 1, and throws on strings other than
    /// "true" or "false". For string keywords, Convert.ToString gives "" for null.
    /// </summary>
    private bool TrySetValue(string key, object value)
    {
      key = regex.Replace(key, string.Empty);
      key = key.ToLowerInvariant();
      if (0 == _comparer.Compare(key, "allowformula"))
      {
        // Assigning through the property rather than the field is what copies the new value into
        // the base, which ShouldSerialize then sees when ConnectionString is read.
        AllowFormula = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "autocache"))
      {
        AutoCache = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "bufferchanges"))
      {
        BufferChanges = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheconnection"))
      {
        CacheConnection = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachelocation"))
      {
        CacheLocation = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachemetadata"))
      {
        CacheMetadata = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachequeryresult"))
      {
        CacheQueryResult = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cacheprovider"))
      {
        CacheProvider = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "cachetolerance"))
      {
        CacheTolerance = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "connectionlifetime"))
      {
        ConnectionLifeTime = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "definetables"))
      {
        DefineTables = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "emptyvaluemode"))
      {
        EmptyValueMode = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "excelfile"))
      {
        ExcelFile = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "hascrosssheetreferences"))
      {
        HasCrossSheetReferences = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "header"))
      {
        Header = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "ignorecalcerror"))
      {
        IgnoreCalcError = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "location"))
      {
        Location = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "logfile"))
      {
        Logfile = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maxlogfilesize"))
      {
        MaxLogFileSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "maxrows"))
      {
        MaxRows = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "nullvaluemode"))
      {
        NullValueMode = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "offline"))
      {
        Offline = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "orientation"))
      {
        Orientation = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "other"))
      {
        Other = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolidletimeout"))
      {
        PoolIdleTimeout = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolmaxsize"))
      {
        PoolMaxSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolminsize"))
      {
        PoolMinSize = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "poolwaittime"))
      {
        PoolWaitTime = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "pseudocolumns"))
      {
        PseudoColumns = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "readonly"))
      {
        Readonly = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "recalculate"))
      {
        Recalculate = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "rowscandepth"))
      {
        RowScanDepth = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "rtk"))
      {
        RTK = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "showemptyrows"))
      {
        ShowEmptyRows = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "supportenhancedsql"))
      {
        SupportEnhancedSQL = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "tables"))
      {
        Tables = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "typedetectionscheme"))
      {
        TypeDetectionScheme = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "useconnectionpooling"))
      {
        UseConnectionPooling = Convert.ToBoolean(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "verbosity"))
      {
        Verbosity = Convert.ToString(value);
        return true;
      }
      if (0 == _comparer.Compare(key, "views"))
      {
        Views = Convert.ToString(value);
        return true;
      }
      // Extra-name keys are stored only in UndocumentedProperties, never in the base dictionary.
      // Setting the same key a second time overwrites the earlier value.
      if (ProviderUndocumentedPropertyList.Contains(key))
      {
        if (UndocumentedProperties.ContainsKey(key))
        {
          UndocumentedProperties[key] = Convert.ToString(value);
        }
        else
        {
          UndocumentedProperties.Add(key, Convert.ToString(value));
        }
        return true;
      }

            // Unknown keys, including ones that start with "_persist_", return false, so the
            // indexer setter throws for them.
            return false;
    }

    /// <summary>
    /// Regex "\s+"
    /// </summary>
    private static Regex regex = new Regex("\\s+");
  }
}
