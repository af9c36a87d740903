/*
 * Serves connection-property metadata for one of four fixed product tables through a cursor that
 * walks a flat string array in steps of eleven strings. The constructor picks a table by matching
 * the lowercased product name. MoveNext moves to the next entry: any entry, or only entries whose
 * visible field is "true" when all entries were not requested. The Get methods then read single
 * fields of the entry at the cursor. A caller must see MoveNext return true before reading, and
 * Reset rewinds the same table and filter to before the first entry.
 */
using System;
using System.IO;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Security.Principal;
using System.Threading;
namespace App.Markup {
/// <summary>
/// Implements the non-generic IEnumerator contract only in part. MoveNext and Reset work, but
/// Current throws, so callers read each entry through the typed Get methods. The class declares no
/// IEnumerable, so an instance cannot go straight into foreach and is driven by hand, typically as
/// while (e.MoveNext()) { e.GetName(); ... }.
/// </summary>
class ProviderPropertyEnumerator: IEnumerator {
	/// <summary>
	/// Flat table read by position, not by name, eleven strings per entry: 0 name, 1 display label,
	/// 2 default value, 3 comma-separated allowed values (empty when free-form, e.g.
	/// "Horizontal,Vertical" for Orientation), 4 description, 5 required flag, 6 category, 7 data
	/// type, 8 visible flag, 9 hidden flag, 10 sensitive flag. The 39 entries make 429 strings. The
	/// length must stay a multiple of eleven, or the field-8 read in FindNext can run off the end.
	/// Every entry here has visible "true", so both modes yield all 39 entries, in array order.
	/// </summary>
	internal readonly string[] AdoProperties = new string[] {
	"AllowFormula","Allow Formula","true","","Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.","false","Data","bool","true","false","false", 
	"AutoCache","Auto Cache","false","","Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .","false","Caching","bool","true","false","false", 
	"BufferChanges","Buffer Changes","true","","Indicates whether to hold changes to the data in memory until the connection is closed.","false","Connection","bool","true","false","false", 
	"CacheConnection","Cache Connection","","","The connection string for the cache database. This property is always used in conjunction with CacheProvider . Setting both properties will override the value set for CacheLocation for caching data.","false","Caching","string","true","false","false", 
	"CacheLocation","Cache Location","%APPDATA%\\EvdeFen\\Excel Data Provider","","Specifies the path to the cache when caching to a file.","false","Caching","string","true","false","false", 
	"CacheMetadata","Cache Metadata","false","","This property determines whether or not to cache the table metadata to a file store.","false","Caching","bool","true","false","false", 
	"CacheProvider","Cache Provider","","","The name of the provider to be used to cache data.","false","Caching","string","true","false","false", 
	"CacheTolerance","Cache Tolerance","600","","The tolerance for stale data in the cache specified in seconds when using AutoCache .","false","Caching","string","true","false","false", 
	"ConnectionLifeTime","Connection Life Time","0","","The maximum lifetime of a connection in seconds. Once the time has elapsed, the connection object is disposed.","false","","string","true","false","false",
	"DefineTables","Define Tables","","","Map Excel ranges to table names.","false","Connection","string","true","false","false", 
	"EmptyValueMode","Empty Value Mode","ReadAsEmpty","ReadAsEmpty,ReadAsNull","Indicates whether to read the empty values as empty or as null.","false","Data","string","true","false","false",
	"ExcelFile","Excel File","","","The location of an Excel file.","true","Connection","string","true","false","false",
	"HasCrossSheetReferences","Has Cross Sheet References","false","","Indicates how cross sheet references are handled.","false","Data","bool","true","false","false",
	"Header","Header","true","","Indicates whether the first row should be used as a column header.","false","Connection","string","true","false","false", 
	"IgnoreCalcError","Ignore Calc Error","false","","Indicates whether to ignore errors that occurred during the calculation.","false","Data","bool","true","false","false", 
	"Location","Location","%APPDATA%\\EvdeFen\\Excel Data Provider\\Schema","","A path to the directory that contains the schema files defining tables, views, and stored procedures.","false","Schema","string","true","false","false", 
	"Logfile","Logfile","","","A path to the log file.","false","Logging","string","true","false","false", 
	"MaxLogFileSize","Max Log File Size","100MB","","A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.","false","Logging","string","true","false","false",
	"MaxRows","Max Rows","-1","","Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.","false","","string","true","false","false", 
	"NullValueMode","Null Value Mode","ReadAsNull","ReadAsNull,ReadAsEmpty","Indicates whether to read empty cells as null or as empty.","false","Data","string","true","false","false",
	"Offline","Offline","false","","Use offline mode to get the data from the cache instead of the live source.","false","Caching","bool","true","false","false",
	"Orientation","Orientation","Vertical","Horizontal,Vertical","Indicates whether the data in Excel is laid out horizontally or vertically.","false","Connection","string","true","false","false", 
	"Other","Other","","","These hidden properties are used only in specific use cases.","false","","string","true","false","false", 
	"PoolIdleTimeout","Pool Idle Timeout","","","The allowed idle time for a connection before it is closed.","false","","string","true","false","false",
	"PoolMaxSize","Pool Max Size","100","","The maximum connections in the pool.","false","","string","true","false","false", 
	"PoolMinSize","Pool Min Size","1","","The minimum number of connections in the pool.","false","","string","true","false","false", 
	"PoolWaitTime","Pool Wait Time","","","The max seconds to wait for an available connection.","false","","string","true","false","false", 
	"PseudoColumns","Pseudo Columns","","","This property indicates whether or not to include pseudo columns as columns to the table.","false","","string","true","false","false",
	"Readonly","Readonly","false","","You can use this property to enforce read-only access to Excel from the provider.","false","","bool","true","false","false",
	"Recalculate","Recalculate","true","","Indicates whether to recalculate all formulas when data is read.","false","Data","bool","true","false","false", 
	"RowScanDepth","Row Scan Depth","15","","Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.","false","","string","true","false","false", 
	"RTK","RTK","","","The runtime key used for licensing.","false","","string","true","false","false", 
	"ShowEmptyRows","Show Empty Rows","false","","Indicates whether or not the empty rows should be pushed.","false","","bool","true","false","false", 
	"SupportEnhancedSQL","Support Enhanced SQL","true","","This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.","false","","bool","true","false","false", 
	"Tables","Tables","","","This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.","false","Schema","string","true","false","false", 
	"TypeDetectionScheme","Type Detection Scheme","ColumnFormat","None,RowScan,ColumnFormat","Determines how the provider detects the data types of columns.","false","","string","true","false","false", 
	"UseConnectionPooling","Use Connection Pooling","False","","This property enables connection pooling.","false","","bool","true","false","false",
	"Verbosity","Verbosity","1","","The verbosity level that determines the amount of detail included in the log file.","false","Logging","string","true","false","false", 
	"Views","Views","","","Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.","false","Schema","string","true","false","false"
	};
	/// <summary>
	/// Same eleven-field layout, with 125 entries (1375 strings). Only the first 17 entries have
	/// visible "true"; the other 108 have "false" and an empty description. Without includeAll the
	/// enumerator yields those 17. The 18th MoveNext then probes all 108 hidden entries before it
	/// returns false. Entries come out in array order, so moving a line here changes the order
	/// callers see.
	/// </summary>
	internal readonly string[] CloudHubProperties = new string[] {
	"AllowFormula","Allow Formula","true","","Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.","false","Data","bool","true","false","false", 
	"BufferChanges","Buffer Changes","true","","Indicates whether to hold changes to the data in memory until the connection is closed.","false","Connection","bool","true","false","false", 
	"DefineTables","Define Tables","","","Map Excel ranges to table names.","false","Connection","string","true","false","false", 
	"EmptyValueMode","Empty Value Mode","ReadAsEmpty","ReadAsEmpty,ReadAsNull","Indicates whether to read the empty values as empty or as null.","false","Data","string","true","false","false",
	"ExcelFile","Excel File","","","The location of an Excel file.","true","Connection","string","true","false","false",
	"HasCrossSheetReferences","Has Cross Sheet References","false","","Indicates how cross sheet references are handled.","false","Data","bool","true","false","false",
	"Header","Header","true","","Indicates whether the first row should be used as a column header.","false","Connection","string","true","false","false", 
	"IgnoreCalcError","Ignore Calc Error","false","","Indicates whether to ignore errors that occurred during the calculation.","false","Data","bool","true","false","false", 
	"MaxRows","Max Rows","-1","","Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.","false","","string","true","false","false", 
	"NullValueMode","Null Value Mode","ReadAsNull","ReadAsNull,ReadAsEmpty","Indicates whether to read empty cells as null or as empty.","false","Data","string","true","false","false",
	"Orientation","Orientation","Vertical","Horizontal,Vertical","Indicates whether the data in Excel is laid out horizontally or vertically.","false","Connection","string","true","false","false", 
	"PseudoColumns","Pseudo Columns","","","This property indicates whether or not to include pseudo columns as columns to the table.","false","","string","true","false","false",
	"Recalculate","Recalculate","true","","Indicates whether to recalculate all formulas when data is read.","false","Data","bool","true","false","false", 
	"RowScanDepth","Row Scan Depth","15","","Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.","false","","string","true","false","false", 
	"ShowEmptyRows","Show Empty Rows","false","","Indicates whether or not the empty rows should be pushed.","false","","bool","true","false","false", 
	"SupportEnhancedSQL","Support Enhanced SQL","true","","This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.","false","","bool","true","false","false", 
	"TypeDetectionScheme","Type Detection Scheme","ColumnFormat","None,RowScan,ColumnFormat","Determines how the provider detects the data types of columns.","false","","string","true","false","false", 
	"AutoCache","Auto Cache","false","","","false","Caching","bool","false","false","false", 
	"CacheConnection","Cache Connection","","","","false","Caching","string","false","false","false", 
	"CacheLocation","Cache Location","","","","false","Caching","string","false","false","false", 
	"CacheMetadata","Cache Metadata","false","","","false","Caching","bool","false","false","false", 
	"CacheProvider","Cache Provider","","","","false","Caching","string","false","false","false", 
	"CacheTolerance","Cache Tolerance","600","","","false","Caching","string","false","false","false", 
	"Location","Location","","","","false","Schema","string","false","false","false", 
	"Logfile","Logfile","","","","false","Logging","string","false","false","false", 
	"MaxLogFileSize","Max Log File Size","100MB","","","false","Logging","string","false","false","false",
	"Offline","Offline","false","","","false","Caching","bool","false","false","false",
	"Other","Other","","","","false","","string","false","false","false", 
	"PoolIdleTimeout","Pool Idle Timeout","","","","false","","string","false","false","false",
	"PoolMaxSize","Pool Max Size","100","","","false","","string","false","false","false", 
	"PoolMinSize","Pool Min Size","1","","","false","","string","false","false","false", 
	"PoolWaitTime","Pool Wait Time","","","","false","","string","false","false","false", 
	"Readonly","Readonly","false","","","false","","bool","false","false","false",
	"RTK","RTK","","","","false","","string","false","false","false", 
	"Tables","Tables","","","","false","Schema","string","false","false","false", 
	"Verbosity","Verbosity","1","","","false","Logging","string","false","false","false", 
	"Views","Views","","","","false","Schema","string","false","false","false", 
	"AllowLoadLocalInfile","Allow Load Local Infile","","","","false","","string","false","false","false",
	"AllowLocalInfile","Allow Local Infile","","","","false","","string","false","false","false",
	"AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","false","","","false","","bool","false","false","false",
	"BooleanAsBit","Boolean As Bit","True","","","false","","bool","false","false","false",
	"BooleanColumnSize","Boolean Column Size","","","","false","","string","false","false","false",
	"CacheCommandTimeout","Cache Command Timeout","300","","","false","Caching","string","false","false","false",
	"CacheOptions","Cache Options","","","","false","Caching","string","false","false","false",
	"CacheSchema","Cache Schema","","","","false","Caching","string","false","false","false",
	"CacheStatusConnection","Cache Status Connection","","","","false","Caching","string","false","false","false",
	"CacheStatusProvider","Cache Status Provider","","","","false","Caching","string","false","false","false",
	"CacheTransactionSize","Cache Transaction Size","","","","false","Caching","string","false","false","false",
	"CallbackURL","Callback URL","","","","false","OAuth","string","false","false","false",
	"Charset","Charset","","","","false","","string","false","false","false",
	"CheckPromptMode","Check Prompt Mode","True","","","false","","bool","false","false","false",
	"Class","Class","","","","false","","string","false","false","false",
	"ClientCulture","Client Culture","","","","false","","string","false","false","false",
	"ConnectTimeout","Connect Timeout","","","","false","","string","false","false","false",
	"ContentBidiFormatStr","Content Bidi Format Str","","","","false","","string","false","false","false",
	"ConvertDatetimeToGMT","Convert Datetime To GMT","","","","false","","bool","false","false","false",
	"Culture","Culture","","","","false","","string","false","false","false",
	"Database","Database","","","","false","","string","false","false","false",
	"DateStringFormat","Date String Format","","","","false","","string","false","false","false",
	"DateTimeStringFormat","Date Time String Format","","","","false","","string","false","false","false",
	"DefaultColumnSize","Default Column Size","","","","false","","string","false","false","false",
	"DefaultDecimalPrecision","Default Decimal Precision","","","","false","","string","false","false","false",
	"DefaultDecimalScale","Default Decimal Scale","","","","false","","string","false","false","false",
	"DefaultTimestampScale","Default Timestamp Scale","","","","false","","string","false","false","false",
	"DisableTelemetry","Disable Telemetry","","","","false","","string","false","false","false",
	"Driver","Driver","","","","false","","string","false","false","false",
	"EmptyDateValue","Empty Date Value","","","","false","","string","false","false","false",
	"EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","false","","","false","","bool","false","false","false",
	"EnableMultipeSyncs","Enable Multipe Syncs","false","","","false","","bool","false","false","false",
	"EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","false","","","false","","bool","false","false","false",
	"EncAlgo","Enc Algo","","","","false","","string","false","false","false",
	"EncIV","Enc IV","","","","false","","string","false","false","false",
	"EncKey","Enc Key","","","","false","","string","false","false","false",
	"EncKeyLen","Enc Key Len","","","","false","","string","false","false","false",
	"ExcludeEmbeddedSchemas","Exclude Embedded Schemas","False","","","false","","string","false","false","false",
	"ExecuteStoredProcForSchema","Execute Stored Proc For Schema","True","","","false","","string","false","false","false",
	"HideConnectionStringInLog","Hide Connection String In Log","false","","","false","","bool","false","false","false",
	"IgnoreDimensionLimit","Ignore Dimension Limit","false","","","false","other","bool","false","false","false",
	"IgnoreTypeErrors","Ignore Type Errors","","","","false","","string","false","false","false",
	"IgnoreTypes","Ignore Types","","","","false","","string","false","false","false",
	"IncludeSynonyms","Include Synonyms","","","","false","","string","false","false","false",
	"Jar","Jar","","","","false","","string","false","false","false",
	"JdbcDriverClassName","Jdbc Driver Class Name","","","","false","","string","false","false","false",
	"JdbcURL","Jdbc URL","","","","false","","string","false","false","false",
	"LogPrefix","Log Prefix","","","","false","Logging","string","false","false","false",
	"MaxKeyColumnSize","Max Key Column Size","","","","false","","string","false","false","false",
	"MaxPrecision","Max Precision","","","","false","","string","false","false","false",
	"MaxThreads","Max Threads","5","","","false","","string","false","false","false",
	"MetadataBidiFormatStr","Metadata Bidi Format Str","","","","false","","string","false","false","false",
	"MinimumDateTime","Minimum Date Time","","","","false","","bool","false","false","false",
	"OAuthTokenLeaseTime","OAuth Token Lease Time","0","","","false","","int","false","false","false",
	"OdaDriverClass","Oda Driver Class","","","","false","","string","false","false","false",
	"OdaJndiName","Oda Jndi Name","","","","false","","string","false","false","false",
	"OdaPassword","Oda Password","","","","false","","string","false","false","false",
	"OdaPropertyConfigId","Oda Property Config Id","","","","false","","string","false","false","false",
	"OdaURL","Oda URL","","","","false","","string","false","false","false",
	"OdaUser","Oda User","","","","false","","string","false","false","false",
	"OEMKey","OEM Key","","","","false","","string","false","false","false",
	"Password","Password","","","","false","","string","false","false","false",
	"PreferredDateFormats","Preferred Date Formats","","","","false","","string","false","false","false",
	"PreloadDataLocation","Preload Data Location","","","","false","","string","false","false","false",
	"Prompt","Prompt","","","","false","","string","false","false","false",
	"QueryCache","Query Cache","","","","false","Caching","string","false","false","false",
	"RemarksReporting","Remarks Reporting","","","","false","","string","false","false","false",
	"ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","false","","","false","","bool","false","false","false",
	"ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","false","","","false","","bool","false","false","false",
	"ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","false","","","false","Caching","bool","false","false","false",
	"ReplicateInterval","Replicate Interval","","","","false","Caching","string","false","false","false",
	"ReplicateStartDate","Replicate Start Date","","","","false","Caching","string","false","false","false",
	"ReturnCatalog","Return Catalog","","","","false","","bool","false","false","false",
	"ReturnSchema","Return Schema","","","","false","","bool","false","false","false",
	"ReturnViewsAsTables","Return Views As Tables","","","","false","","string","false","false","false",
	"SchemaCacheDuration","Schema Cache Duration","3600","","","false","","string","false","false","false",
	"SelectMethod","Select Method","","","","false","","string","false","false","false",
	"SetBigStringTryClob","Set Big String Try Clob","","","","false","","bool","false","false","false",
	"SSLCert","SSL Cert","","","","false","","string","false","false","false",
	"SupportAccessLinkedMode","Support Access Linked Mode","True","","","false","","bool","false","false","false",
	"ThrowsKeyNotFound","Throws Key Not Found","","","","false","","bool","false","false","false",
	"TimeStringFormat","Time String Format","","","","false","","string","false","false","false",
	"TransactionAsBatch","Transaction As Batch","false","","","false","","bool","false","false","false",
	"URL","URL","","","","false","","string","false","false","false",
	"UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","","","","false","","string","false","false","false",
	"User","User","","","","false","","string","false","false","false",
	"Username","Username","1","","","false","","string","false","false","false",
	"ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","False","","","false","","string","false","false","false"
	};
	/// <summary>
	/// Same layout, with 119 entries (1309 strings): the first 31 are visible and the last 88 are
	/// hidden. This visible block keeps caching, logging and schema entries such as AutoCache,
	/// Logfile and Tables. CacheConnection, CacheProvider, ConnectionLifeTime and the Pool entries
	/// do not appear at all, so even includeAll never returns them. CacheLocation and Location
	/// default to "" here rather than to the %APPDATA% paths in AdoProperties.
	/// </summary>
	internal readonly string[] ApiServerProperties = new string[] {
	"AllowFormula","Allow Formula","true","","Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.","false","Data","bool","true","false","false", 
	"AutoCache","Auto Cache","false","","Automatically caches the results of SELECT queries into a cache database specified by either CacheLocation or both of CacheConnection and CacheProvider .","false","Caching","bool","true","false","false", 
	"BufferChanges","Buffer Changes","true","","Indicates whether to hold changes to the data in memory until the connection is closed.","false","Connection","bool","true","false","false", 
	"CacheLocation","Cache Location","","","Specifies the path to the cache when caching to a file.","false","Caching","string","true","false","false", 
	"CacheMetadata","Cache Metadata","false","","This property determines whether or not to cache the table metadata to a file store.","false","Caching","bool","true","false","false", 
	"CacheTolerance","Cache Tolerance","600","","The tolerance for stale data in the cache specified in seconds when using AutoCache .","false","Caching","string","true","false","false", 
	"DefineTables","Define Tables","","","Map Excel ranges to table names.","false","Connection","string","true","false","false", 
	"EmptyValueMode","Empty Value Mode","ReadAsEmpty","ReadAsEmpty,ReadAsNull","Indicates whether to read the empty values as empty or as null.","false","Data","string","true","false","false",
	"ExcelFile","Excel File","","","The location of an Excel file.","true","Connection","string","true","false","false",
	"HasCrossSheetReferences","Has Cross Sheet References","false","","Indicates how cross sheet references are handled.","false","Data","bool","true","false","false",
	"Header","Header","true","","Indicates whether the first row should be used as a column header.","false","Connection","string","true","false","false", 
	"IgnoreCalcError","Ignore Calc Error","false","","Indicates whether to ignore errors that occurred during the calculation.","false","Data","bool","true","false","false", 
	"Location","Location","","","A path to the directory that contains the schema files defining tables, views, and stored procedures.","false","Schema","string","true","false","false", 
	"Logfile","Logfile","","","A path to the log file.","false","Logging","string","true","false","false", 
	"MaxLogFileSize","Max Log File Size","100MB","","A string specifying the maximum size in bytes for a log file (for example, 10 MB). When the limit is hit, a new log is created in the same folder with the date and time appended to the end.","false","Logging","string","true","false","false",
	"MaxRows","Max Rows","-1","","Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.","false","","string","true","false","false", 
	"NullValueMode","Null Value Mode","ReadAsNull","ReadAsNull,ReadAsEmpty","Indicates whether to read empty cells as null or as empty.","false","Data","string","true","false","false",
	"Offline","Offline","false","","Use offline mode to get the data from the cache instead of the live source.","false","Caching","bool","true","false","false",
	"Orientation","Orientation","Vertical","Horizontal,Vertical","Indicates whether the data in Excel is laid out horizontally or vertically.","false","Connection","string","true","false","false", 
	"Other","Other","","","These hidden properties are used only in specific use cases.","false","","string","true","false","false", 
	"PseudoColumns","Pseudo Columns","","","This property indicates whether or not to include pseudo columns as columns to the table.","false","","string","true","false","false",
	"Readonly","Readonly","false","","You can use this property to enforce read-only access to Excel from the provider.","false","","bool","true","false","false",
	"Recalculate","Recalculate","true","","Indicates whether to recalculate all formulas when data is read.","false","Data","bool","true","false","false", 
	"RowScanDepth","Row Scan Depth","15","","Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.","false","","string","true","false","false", 
	"RTK","RTK","","","The runtime key used for licensing.","false","","string","true","false","false", 
	"ShowEmptyRows","Show Empty Rows","false","","Indicates whether or not the empty rows should be pushed.","false","","bool","true","false","false", 
	"SupportEnhancedSQL","Support Enhanced SQL","true","","This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.","false","","bool","true","false","false", 
	"Tables","Tables","","","This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.","false","Schema","string","true","false","false", 
	"TypeDetectionScheme","Type Detection Scheme","ColumnFormat","None,RowScan,ColumnFormat","Determines how the provider detects the data types of columns.","false","","string","true","false","false", 
	"Verbosity","Verbosity","1","","The verbosity level that determines the amount of detail included in the log file.","false","Logging","string","true","false","false", 
	"Views","Views","","","Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.","false","Schema","string","true","false","false",
	"AllowLoadLocalInfile","Allow Load Local Infile","","","","false","","string","false","false","false",
	"AllowLocalInfile","Allow Local Infile","","","","false","","string","false","false","false",
	"AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","false","","","false","","bool","false","false","false",
	"BooleanAsBit","Boolean As Bit","True","","","false","","bool","false","false","false",
	"BooleanColumnSize","Boolean Column Size","","","","false","","string","false","false","false",
	"CacheCommandTimeout","Cache Command Timeout","300","","","false","Caching","string","false","false","false",
	"CacheOptions","Cache Options","","","","false","Caching","string","false","false","false",
	"CacheSchema","Cache Schema","","","","false","Caching","string","false","false","false",
	"CacheStatusConnection","Cache Status Connection","","","","false","Caching","string","false","false","false",
	"CacheStatusProvider","Cache Status Provider","","","","false","Caching","string","false","false","false",
	"CacheTransactionSize","Cache Transaction Size","","","","false","Caching","string","false","false","false",
	"CallbackURL","Callback URL","","","","false","OAuth","string","false","false","false",
	"Charset","Charset","","","","false","","string","false","false","false",
	"CheckPromptMode","Check Prompt Mode","True","","","false","","bool","false","false","false",
	"Class","Class","","","","false","","string","false","false","false",
	"ClientCulture","Client Culture","","","","false","","string","false","false","false",
	"ConnectTimeout","Connect Timeout","","","","false","","string","false","false","false",
	"ContentBidiFormatStr","Content Bidi Format Str","","","","false","","string","false","false","false",
	"ConvertDatetimeToGMT","Convert Datetime To GMT","","","","false","","bool","false","false","false",
	"Culture","Culture","","","","false","","string","false","false","false",
	"Database","Database","","","","false","","string","false","false","false",
	"DateStringFormat","Date String Format","","","","false","","string","false","false","false",
	"DateTimeStringFormat","Date Time String Format","","","","false","","string","false","false","false",
	"DefaultColumnSize","Default Column Size","","","","false","","string","false","false","false",
	"DefaultDecimalPrecision","Default Decimal Precision","","","","false","","string","false","false","false",
	"DefaultDecimalScale","Default Decimal Scale","","","","false","","string","false","false","false",
	"DefaultTimestampScale","Default Timestamp Scale","","","","false","","string","false","false","false",
	"DisableTelemetry","Disable Telemetry","","","","false","","string","false","false","false",
	"Driver","Driver","","","","false","","string","false","false","false",
	"EmptyDateValue","Empty Date Value","","","","false","","string","false","false","false",
	"EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","false","","","false","","bool","false","false","false",
	"EnableMultipeSyncs","Enable Multipe Syncs","false","","","false","","bool","false","false","false",
	"EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","false","","","false","","bool","false","false","false",
	"EncAlgo","Enc Algo","","","","false","","string","false","false","false",
	"EncIV","Enc IV","","","","false","","string","false","false","false",
	"EncKey","Enc Key","","","","false","","string","false","false","false",
	"EncKeyLen","Enc Key Len","","","","false","","string","false","false","false",
	"ExcludeEmbeddedSchemas","Exclude Embedded Schemas","False","","","false","","string","false","false","false",
	"ExecuteStoredProcForSchema","Execute Stored Proc For Schema","True","","","false","","string","false","false","false",
	"HideConnectionStringInLog","Hide Connection String In Log","false","","","false","","bool","false","false","false",
	"IgnoreDimensionLimit","Ignore Dimension Limit","false","","","false","other","bool","false","false","false",
	"IgnoreTypeErrors","Ignore Type Errors","","","","false","","string","false","false","false",
	"IgnoreTypes","Ignore Types","","","","false","","string","false","false","false",
	"IncludeSynonyms","Include Synonyms","","","","false","","string","false","false","false",
	"Jar","Jar","","","","false","","string","false","false","false",
	"JdbcDriverClassName","Jdbc Driver Class Name","","","","false","","string","false","false","false",
	"JdbcURL","Jdbc URL","","","","false","","string","false","false","false",
	"LogPrefix","Log Prefix","","","","false","Logging","string","false","false","false",
	"MaxKeyColumnSize","Max Key Column Size","","","","false","","string","false","false","false",
	"MaxPrecision","Max Precision","","","","false","","string","false","false","false",
	"MaxThreads","Max Threads","5","","","false","","string","false","false","false",
	"MetadataBidiFormatStr","Metadata Bidi Format Str","","","","false","","string","false","false","false",
	"MinimumDateTime","Minimum Date Time","","","","false","","bool","false","false","false",
	"OAuthTokenLeaseTime","OAuth Token Lease Time","0","","","false","","int","false","false","false",
	"OdaDriverClass","Oda Driver Class","","","","false","","string","false","false","false",
	"OdaJndiName","Oda Jndi Name","","","","false","","string","false","false","false",
	"OdaPassword","Oda Password","","","","false","","string","false","false","false",
	"OdaPropertyConfigId","Oda Property Config Id","","","","false","","string","false","false","false",
	"OdaURL","Oda URL","","","","false","","string","false","false","false",
	"OdaUser","Oda User","","","","false","","string","false","false","false",
	"OEMKey","OEM Key","","","","false","","string","false","false","false",
	"Password","Password","","","","false","","string","false","false","false",
	"PreferredDateFormats","Preferred Date Formats","","","","false","","string","false","false","false",
	"PreloadDataLocation","Preload Data Location","","","","false","","string","false","false","false",
	"Prompt","Prompt","","","","false","","string","false","false","false",
	"QueryCache","Query Cache","","","","false","Caching","string","false","false","false",
	"RemarksReporting","Remarks Reporting","","","","false","","string","false","false","false",
	"ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","false","","","false","","bool","false","false","false",
	"ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","false","","","false","","bool","false","false","false",
	"ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","false","","","false","Caching","bool","false","false","false",
	"ReplicateInterval","Replicate Interval","","","","false","Caching","string","false","false","false",
	"ReplicateStartDate","Replicate Start Date","","","","false","Caching","string","false","false","false",
	"ReturnCatalog","Return Catalog","","","","false","","bool","false","false","false",
	"ReturnSchema","Return Schema","","","","false","","bool","false","false","false",
	"ReturnViewsAsTables","Return Views As Tables","","","","false","","string","false","false","false",
	"SchemaCacheDuration","Schema Cache Duration","3600","","","false","","string","false","false","false",
	"SelectMethod","Select Method","","","","false","","string","false","false","false",
	"SetBigStringTryClob","Set Big String Try Clob","","","","false","","bool","false","false","false",
	"SSLCert","SSL Cert","","","","false","","string","false","false","false",
	"SupportAccessLinkedMode","Support Access Linked Mode","True","","","false","","bool","false","false","false",
	"ThrowsKeyNotFound","Throws Key Not Found","","","","false","","bool","false","false","false",
	"TimeStringFormat","Time String Format","","","","false","","string","false","false","false",
	"TransactionAsBatch","Transaction As Batch","false","","","false","","bool","false","false","false",
	"URL","URL","","","","false","","string","false","false","false",
	"UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","","","","false","","string","false","false","false",
	"User","User","","","","false","","string","false","false","false",
	"Username","Username","1","","","false","","string","false","false","false",
	"ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","False","","","false","","string","false","false","false"
	};
	/// <summary>
	/// Same layout, with 125 entries (1375 strings): the first 21 are visible and the last 104
	/// hidden. The visible set is CloudHubProperties' 17 plus Location, Other, Tables and Views.
	/// The caching, logging, pool, Readonly and RTK entries exist only in the hidden part, so they
	/// appear only when includeAll is true.
	/// </summary>
	internal readonly string[] DataSyncProperties = new string[] {
	"AllowFormula","Allow Formula","true","","Whether or not to treat values starting with an equals (=) sign as formulas during inserts and updates.","false","Data","bool","true","false","false", 
	"BufferChanges","Buffer Changes","true","","Indicates whether to hold changes to the data in memory until the connection is closed.","false","Connection","bool","true","false","false", 
	"DefineTables","Define Tables","","","Map Excel ranges to table names.","false","Connection","string","true","false","false", 
	"EmptyValueMode","Empty Value Mode","ReadAsEmpty","ReadAsEmpty,ReadAsNull","Indicates whether to read the empty values as empty or as null.","false","Data","string","true","false","false",
	"ExcelFile","Excel File","","","The location of an Excel file.","true","Connection","string","true","false","false",
	"HasCrossSheetReferences","Has Cross Sheet References","false","","Indicates how cross sheet references are handled.","false","Data","bool","true","false","false",
	"Header","Header","true","","Indicates whether the first row should be used as a column header.","false","Connection","string","true","false","false", 
	"IgnoreCalcError","Ignore Calc Error","false","","Indicates whether to ignore errors that occurred during the calculation.","false","Data","bool","true","false","false", 
	"Location","Location","","","A path to the directory that contains the schema files defining tables, views, and stored procedures.","false","Schema","string","true","false","false", 
	"MaxRows","Max Rows","-1","","Limits the number of rows returned rows when no aggregation or group by is used in the query. This helps avoid performance issues at design time.","false","","string","true","false","false", 
	"NullValueMode","Null Value Mode","ReadAsNull","ReadAsNull,ReadAsEmpty","Indicates whether to read empty cells as null or as empty.","false","Data","string","true","false","false",
	"Orientation","Orientation","Vertical","Horizontal,Vertical","Indicates whether the data in Excel is laid out horizontally or vertically.","false","Connection","string","true","false","false", 
	"Other","Other","","","These hidden properties are used only in specific use cases.","false","","string","true","false","false", 
	"PseudoColumns","Pseudo Columns","","","This property indicates whether or not to include pseudo columns as columns to the table.","false","","string","true","false","false",
	"Recalculate","Recalculate","true","","Indicates whether to recalculate all formulas when data is read.","false","Data","bool","true","false","false", 
	"RowScanDepth","Row Scan Depth","15","","Set this property to control the number of rows scanned when TypeDetectionScheme is set to RowScan.","false","","string","true","false","false", 
	"ShowEmptyRows","Show Empty Rows","false","","Indicates whether or not the empty rows should be pushed.","false","","bool","true","false","false", 
	"SupportEnhancedSQL","Support Enhanced SQL","true","","This property enhances SQL functionality beyond what can be supported through the API directly, by enabling in-memory client-side processing.","false","","bool","true","false","false", 
	"Tables","Tables","","","This property restricts the tables reported to a subset of the available tables. For example, Tables=TableA,TableB,TableC.","false","Schema","string","true","false","false", 
	"TypeDetectionScheme","Type Detection Scheme","ColumnFormat","None,RowScan,ColumnFormat","Determines how the provider detects the data types of columns.","false","","string","true","false","false", 
	"Views","Views","","","Restricts the views reported to a subset of the available tables. For example, Views=ViewA,ViewB,ViewC.","false","Schema","string","true","false","false", 
	"AutoCache","Auto Cache","false","","","false","Caching","bool","false","false","false", 
	"CacheConnection","Cache Connection","","","","false","Caching","string","false","false","false", 
	"CacheLocation","Cache Location","","","","false","Caching","string","false","false","false", 
	"CacheMetadata","Cache Metadata","false","","","false","Caching","bool","false","false","false", 
	"CacheProvider","Cache Provider","","","","false","Caching","string","false","false","false", 
	"CacheTolerance","Cache Tolerance","600","","","false","Caching","string","false","false","false", 
	"Logfile","Logfile","","","","false","Logging","string","false","false","false", 
	"MaxLogFileSize","Max Log File Size","100MB","","","false","Logging","string","false","false","false",
	"Offline","Offline","false","","","false","Caching","bool","false","false","false",
	"PoolIdleTimeout","Pool Idle Timeout","","","","false","","string","false","false","false",
	"PoolMaxSize","Pool Max Size","100","","","false","","string","false","false","false", 
	"PoolMinSize","Pool Min Size","1","","","false","","string","false","false","false", 
	"PoolWaitTime","Pool Wait Time","","","","false","","string","false","false","false", 
	"Readonly","Readonly","false","","","false","","bool","false","false","false",
	"RTK","RTK","","","","false","","string","false","false","false", 
	"Verbosity","Verbosity","1","","","false","Logging","string","false","false","false", 
	"AllowLoadLocalInfile","Allow Load Local Infile","","","","false","","string","false","false","false",
	"AllowLocalInfile","Allow Local Infile","","","","false","","string","false","false","false",
	"AllowReadOnlyColumnsInUpdate","Allow Read Only Columns In Update","false","","","false","","bool","false","false","false",
	"BooleanAsBit","Boolean As Bit","True","","","false","","bool","false","false","false",
	"BooleanColumnSize","Boolean Column Size","","","","false","","string","false","false","false",
	"CacheCommandTimeout","Cache Command Timeout","300","","","false","Caching","string","false","false","false",
	"CacheOptions","Cache Options","","","","false","Caching","string","false","false","false",
	"CacheSchema","Cache Schema","","","","false","Caching","string","false","false","false",
	"CacheStatusConnection","Cache Status Connection","","","","false","Caching","string","false","false","false",
	"CacheStatusProvider","Cache Status Provider","","","","false","Caching","string","false","false","false",
	"CacheTransactionSize","Cache Transaction Size","","","","false","Caching","string","false","false","false",
	"CallbackURL","Callback URL","","","","false","OAuth","string","false","false","false",
	"Charset","Charset","","","","false","","string","false","false","false",
	"CheckPromptMode","Check Prompt Mode","True","","","false","","bool","false","false","false",
	"Class","Class","","","","false","","string","false","false","false",
	"ClientCulture","Client Culture","","","","false","","string","false","false","false",
	"ConnectTimeout","Connect Timeout","","","","false","","string","false","false","false",
	"ContentBidiFormatStr","Content Bidi Format Str","","","","false","","string","false","false","false",
	"ConvertDatetimeToGMT","Convert Datetime To GMT","","","","false","","bool","false","false","false",
	"Culture","Culture","","","","false","","string","false","false","false",
	"Database","Database","","","","false","","string","false","false","false",
	"DateStringFormat","Date String Format","","","","false","","string","false","false","false",
	"DateTimeStringFormat","Date Time String Format","","","","false","","string","false","false","false",
	"DefaultColumnSize","Default Column Size","","","","false","","string","false","false","false",
	"DefaultDecimalPrecision","Default Decimal Precision","","","","false","","string","false","false","false",
	"DefaultDecimalScale","Default Decimal Scale","","","","false","","string","false","false","false",
	"DefaultTimestampScale","Default Timestamp Scale","","","","false","","string","false","false","false",
	"DisableTelemetry","Disable Telemetry","","","","false","","string","false","false","false",
	"Driver","Driver","","","","false","","string","false","false","false",
	"EmptyDateValue","Empty Date Value","","","","false","","string","false","false","false",
	"EnableLooseCriteriaEvaluation","Enable Loose Criteria Evaluation","false","","","false","","bool","false","false","false",
	"EnableMultipeSyncs","Enable Multipe Syncs","false","","","false","","bool","false","false","false",
	"EnablePowerBICriteriaModifier","Enable Power BI Criteria Modifier","false","","","false","","bool","false","false","false",
	"EncAlgo","Enc Algo","","","","false","","string","false","false","false",
	"EncIV","Enc IV","","","","false","","string","false","false","false",
	"EncKey","Enc Key","","","","false","","string","false","false","false",
	"EncKeyLen","Enc Key Len","","","","false","","string","false","false","false",
	"ExcludeEmbeddedSchemas","Exclude Embedded Schemas","False","","","false","","string","false","false","false",
	"ExecuteStoredProcForSchema","Execute Stored Proc For Schema","True","","","false","","string","false","false","false",
	"HideConnectionStringInLog","Hide Connection String In Log","false","","","false","","bool","false","false","false",
	"IgnoreDimensionLimit","Ignore Dimension Limit","false","","","false","other","bool","false","false","false",
	"IgnoreTypeErrors","Ignore Type Errors","","","","false","","string","false","false","false",
	"IgnoreTypes","Ignore Types","","","","false","","string","false","false","false",
	"IncludeSynonyms","Include Synonyms","","","","false","","string","false","false","false",
	"Jar","Jar","","","","false","","string","false","false","false",
	"JdbcDriverClassName","Jdbc Driver Class Name","","","","false","","string","false","false","false",
	"JdbcURL","Jdbc URL","","","","false","","string","false","false","false",
	"LogPrefix","Log Prefix","","","","false","Logging","string","false","false","false",
	"MaxKeyColumnSize","Max Key Column Size","","","","false","","string","false","false","false",
	"MaxPrecision","Max Precision","","","","false","","string","false","false","false",
	"MaxThreads","Max Threads","5","","","false","","string","false","false","false",
	"MetadataBidiFormatStr","Metadata Bidi Format Str","","","","false","","string","false","false","false",
	"MinimumDateTime","Minimum Date Time","","","","false","","bool","false","false","false",
	"OAuthTokenLeaseTime","OAuth Token Lease Time","0","","","false","","int","false","false","false",
	"OdaDriverClass","Oda Driver Class","","","","false","","string","false","false","false",
	"OdaJndiName","Oda Jndi Name","","","","false","","string","false","false","false",
	"OdaPassword","Oda Password","","","","false","","string","false","false","false",
	"OdaPropertyConfigId","Oda Property Config Id","","","","false","","string","false","false","false",
	"OdaURL","Oda URL","","","","false","","string","false","false","false",
	"OdaUser","Oda User","","","","false","","string","false","false","false",
	"OEMKey","OEM Key","","","","false","","string","false","false","false",
	"Password","Password","","","","false","","string","false","false","false",
	"PreferredDateFormats","Preferred Date Formats","","","","false","","string","false","false","false",
	"PreloadDataLocation","Preload Data Location","","","","false","","string","false","false","false",
	"Prompt","Prompt","","","","false","","string","false","false","false",
	"QueryCache","Query Cache","","","","false","Caching","string","false","false","false",
	"RemarksReporting","Remarks Reporting","","","","false","","string","false","false","false",
	"ReplaceInvalidDatesWithNull","Replace Invalid Dates With Null","false","","","false","","bool","false","false","false",
	"ReplaceInvalidTypesWithNull","Replace Invalid Types With Null","false","","","false","","bool","false","false","false",
	"ReplicateIgnoreDeletedErrors","Replicate Ignore Deleted Errors","false","","","false","Caching","bool","false","false","false",
	"ReplicateInterval","Replicate Interval","","","","false","Caching","string","false","false","false",
	"ReplicateStartDate","Replicate Start Date","","","","false","Caching","string","false","false","false",
	"ReturnCatalog","Return Catalog","","","","false","","bool","false","false","false",
	"ReturnSchema","Return Schema","","","","false","","bool","false","false","false",
	"ReturnViewsAsTables","Return Views As Tables","","","","false","","string","false","false","false",
	"SchemaCacheDuration","Schema Cache Duration","3600","","","false","","string","false","false","false",
	"SelectMethod","Select Method","","","","false","","string","false","false","false",
	"SetBigStringTryClob","Set Big String Try Clob","","","","false","","bool","false","false","false",
	"SSLCert","SSL Cert","","","","false","","string","false","false","false",
	"SupportAccessLinkedMode","Support Access Linked Mode","True","","","false","","bool","false","false","false",
	"ThrowsKeyNotFound","Throws Key Not Found","","","","false","","bool","false","false","false",
	"TimeStringFormat","Time String Format","","","","false","","string","false","false","false",
	"TransactionAsBatch","Transaction As Batch","false","","","false","","bool","false","false","false",
	"URL","URL","","","","false","","string","false","false","false",
	"UseCacheInAccessLinkedMode","Use Cache In Access Linked Mode","","","","false","","string","false","false","false",
	"User","User","","","","false","","string","false","false","false",
	"Username","Username","1","","","false","","string","false","false","false",
	"ValidateStoredProcedureParameters","Validate Stored Procedure Parameters","False","","","false","","string","false","false","false"
	};
	/// <summary>
	/// The product name exactly as passed, casing included; matching works on a lowercased copy
	/// made in the constructor.
	/// </summary>
	private string product;
	/// <summary>
	/// Index in selected of the first field (the name) of the current entry. It is always a
	/// multiple of eleven: it starts at -11, and MoveNext only ever sets it to a row that FindNext
	/// reached in steps of eleven. Only MoveNext moves it forward and only Reset moves it back.
	/// </summary>
	private int cursor;
	/// <summary>
	/// Candidate entry index written by FindNext. MoveNext copies it into cursor only when FindNext
	/// succeeds, so a failed search leaves cursor on the last entry returned.
	/// </summary>
	private int row;
	/// <summary>
	/// Reference to one of the four table arrays of this same instance, not a copy. It stays null
	/// when the product name is null or matches no key, and MoveNext then returns false on every
	/// call.
	/// </summary>
	private readonly string[] selected;
	/// <summary>
	/// When true, FindNext accepts every entry. When false, it accepts only entries whose field 8
	/// equals "true" under the ordinal, case-sensitive comparison of string.Equals, so a value of
	/// "True" would be skipped.
	/// </summary>
	private bool showAll;
	/// <summary>
	/// includeAll picks between returning every entry and only visible ones. The name is matched
	/// case-insensitively against four keys by lowercasing it first. For example "CloudHub" becomes
	/// "cloudhub" and selects CloudHubProperties, while "cloud hub" or " ado" match nothing and
	/// leave the enumerator empty.
	/// </summary>
	public ProviderPropertyEnumerator(string productName, bool includeAll) {
		product = productName;
		// Positions the cursor one whole entry before index 0, so that the first probe in
		// FindNext, cursor + 11, lands exactly on the first entry's name.
		cursor = -11;
		showAll = includeAll;
		// A null name skips matching entirely, which avoids calling ToLower on null and leaves
		// selected null.
		if(product != null) {
			// ToLower follows the current culture; every key compared below is lowercase ASCII.
			string lowered = product.ToLower();
			// Parallel to tables below: the key at position i selects the table at tables[i].
			// Adding a product needs a key and a table at the same index, and the size 4 given to
			// tables must grow with it.
			string[] products = new string[]{"ado", "cloudhub", "apiserver", "datasync"};
			string[][] tables = new string[4][];
			tables[0] = AdoProperties;
			tables[1] = CloudHubProperties;
			tables[2] = ApiServerProperties;
			tables[3] = DataSyncProperties;
			// Linear search over the four keys. The first exact match wins, and when no key
			// matches the loop simply ends with selected still null.
			for(int index = 0; index < products.Length; index++) {
				if(products[index].Equals(lowered)) {
					// Assigning the readonly field is allowed here because this runs inside the
					// constructor.
					selected = tables[index];
					// The four keys are distinct, so leaving early only saves the remaining
					// comparisons and cannot change which table is chosen.
					break;
				}
			}
		}
	}
	/// <summary>
	/// Explicit interface member, so it can only be reached through an IEnumerator-typed reference.
	/// </summary>
	object IEnumerator.Current {
		get {
			// Thrown on every access, so any generic code that reads Current fails; entry data is
			// available only through the Get methods.
			throw new NotSupportedException();
		}
	}
	/// <summary>
	/// Advances to the next acceptable entry and reports whether one exists. After a false result,
	/// further calls keep returning false, because cursor stays on the last entry and every later
	/// scan starts from there.
	/// </summary>
	public bool MoveNext() {
		// FindNext only searches and writes row. Committing the move here keeps cursor unchanged
		// when the search fails.
		if(FindNext()) {
			// From here on the Get methods read the newly found entry. For example, after the
			// first call on AdoProperties, cursor is 0 and GetName returns "AllowFormula".
			cursor = row;
			return true;
		} else {
			// Returned when selected is null, when the table is exhausted, or when no later entry
			// is visible.
			return false;
		}
	}
	/// <summary>
	/// Rewinds to before the first entry without touching selected or showAll, so the next MoveNext
	/// replays the same sequence from the start.
	/// </summary>
	public void Reset() {
		// row is left as it was, but FindNext overwrites it before MoveNext uses it again, so the
		// old value never leaks into cursor.
		cursor = -11;
	}
	/// <summary>
	/// Each Get method reads selected at a fixed offset from cursor, which points at the entry's
	/// first field (its name): the field of the entry layout described on AdoProperties (name 0,
	/// label 1, default 2, description 4, required flag 5, category 6, data type 7, visible 8,
	/// then the hidden and sensitive flags). They are valid only after MoveNext has
	/// returned true. Before that, cursor is -11, and the index would be negative and throw. When
	/// selected is null, the read throws as well.
	/// </summary>
	public string GetName() {
		// Offset 0 is the key name without spaces, e.g. "MaxRows". Its label at offset 1 is "Max
		// Rows".
		return selected[cursor + 0];
	}
	/// <summary>
	/// The stored label. In the shown tables it is the name with spaces between words, e.g.
	/// "OAuthTokenLeaseTime" becomes "OAuth Token Lease Time". It is read from the table, not
	/// computed from the name.
	/// </summary>
	public string GetDisplayName() {
		return selected[cursor + 1];
	}
	/// <summary>
	/// Returns the flag as text, not as a bool. In each shown table only ExcelFile carries "true"
	/// here; every other entry has "false".
	/// </summary>
	public string GetIsRequired() {
		return selected[cursor + 5];
	}
	/// <summary>
	/// The default as raw text, possibly "". Numbers and sizes stay strings, such as "-1" for
	/// MaxRows and "100MB" for MaxLogFileSize. Boolean defaults vary in case, e.g. "False" for
	/// UseConnectionPooling against "false" elsewhere. The %APPDATA% in AdoProperties'
	/// CacheLocation and Location defaults comes back unexpanded.
	/// </summary>
	public string GetDefaultValue() {
		return selected[cursor + 2];
	}
	/// <summary>
	/// Offset 4 holds the description. It is "" for every hidden entry of CloudHubProperties,
	/// ApiServerProperties and DataSyncProperties, so a caller showing all entries gets blank
	/// descriptions for those.
	/// </summary>
	public string GetDescription() {
		return selected[cursor + 4];
	}
	/// <summary>
	/// Offset 9, separate from the visible flag at offset 8 that FindNext filters on. Every entry
	/// in the shown tables has "false" here.
	/// </summary>
	public string GetIsHidden() {
		return selected[cursor + 9];
	}
	/// <summary>
	/// Offset 6 may be "" (e.g. MaxRows), and its values are not uniform in case:
	/// IgnoreDimensionLimit has "other" in lowercase beside "Data", "Caching" and so on.
	/// </summary>
	public string GetCategory() {
		return selected[cursor + 6];
	}
	/// <summary>
	/// The type name as text. In the shown tables it is "bool", "string" or "int", and "int"
	/// appears only for OAuthTokenLeaseTime. Numeric settings such as CacheTolerance ("600") are
	/// still typed "string".
	/// </summary>
	public string GetDataType() {
		return selected[cursor + 7];
	}
	/// <summary>
	/// Offset 8 is the field FindNext tests. When includeAll is false, every entry this enumerator
	/// returns has "true" here.
	/// </summary>
	public string GetIsVisible() {
		return selected[cursor + 8];
	}
	/// <summary>
	/// Offset 10 is the last field of an entry. Every entry in the shown tables has "false" here.
	/// </summary>
	public string GetIsSensitive() {
		return selected[cursor + 10];
	}
	/// <summary>
	/// Looks ahead from cursor one entry at a time without moving cursor. It stores the first
	/// acceptable entry's index in row and returns true. Worked case for CloudHubProperties without
	/// includeAll: the first call probes index 0 and finds field 8 "true", giving row 0. After 17
	/// successful calls cursor is 176. The next call probes indices 187 through 1364 and finds only
	/// "false". At offset 1199 the test 176 + 1199 &lt; 1375 fails, so it returns false.
	/// </summary>
	private bool FindNext() {
		// With no table chosen there is nothing to scan, and the method falls through to return
		// false.
		if(selected != null) {
			// Starts one whole entry past cursor, so the current entry is never returned twice in
			// a row.
			int offset = 11;
			// The bound is checked on the entry's first field only. This is sufficient because
			// each table length is a multiple of eleven, so every field of an entry whose name is
			// in range is also in range.
			while(cursor + offset < selected.Length) {
				// In include-all mode the first probe is always accepted, so each successful
				// MoveNext steps exactly eleven strings and the scan never loops more than once.
				if(showAll) {
					row = cursor + offset;
					return true;
				} else if("true".Equals(selected[cursor + offset + 8])) {
					row = cursor + offset;
					return true;
				}
				// Moves the probe to the next entry's name. The loop continues until an entry is
				// accepted or the probe passes the end of the table.
				offset += 11;
			}
		}
		// Reached when selected is null or no acceptable entry remains. row keeps its earlier
		// value, and MoveNext leaves cursor untouched.
		return false;
	}
}
}
