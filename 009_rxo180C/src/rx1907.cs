/*
 * Support code for a query layer over spreadsheet files: a qualified-name record, a lazily built
 * namespace scope stack, a string interner, thin wrappers over .NET regular expressions, and the
 * classes that prepare and run a spreadsheet operation. ExcelOperationBase.PrepareParameters
 * gathers the file or stream, connection properties, context values and the parsed SQL statement
 * into one parameter set. ExcelExecuteOperation drives it, then CloseStreams, then a follow-up
 * operation. ExcelQueryBuilder turns rowid conditions into a "#A..:*.." cell range.
 * OperationProviderSelector picks one of three providers from the file, orientation and selected
 * columns, and ExcelDialect parses the "!RTF" terms that steer that choice. The stream registry
 * and its lock are static and shared by every operation, and an opened file handle is kept in the
 * "_excelFileHandle" connection property for later calls.
 */
using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using EvdeFen.Sql;
using System.Text.RegularExpressions;

namespace rxo180C {
 /// <summary>
 /// Holds a name as prefix, local part, namespace URI and the text as written. The no-argument
 /// constructor makes every part an empty string, never null.
 /// </summary>
 internal class QualifiedName {

  public string LocalName;	
  public string Prefix;
  public string NamespaceUri;
  public string RawName;

  public QualifiedName(){
   this.LocalName = "";
  this.Prefix = "";
  this.NamespaceUri = "";
  this.RawName = "";
  
  }

  /// <summary>
  /// With one name, the local and raw name are the same text, and the prefix and namespace stay
  /// empty.
  /// </summary>
  public QualifiedName(string name){
   this.LocalName = name;
  this.Prefix = "";
  this.NamespaceUri = "";
  this.RawName = name;
  
  }
  public QualifiedName(string prefix,string localName,string namespaceUri,string rawName){
   
   this.LocalName = localName;
  this.Prefix = prefix;
  
  this.NamespaceUri = namespaceUri;
  this.RawName = rawName;
  }
  
    }
  /// <summary>
  /// Scopes are created lazily: PushScope only counts a pending scope, and a list is appended to
  /// scopes only when the first item arrives. Scopes that were pushed but stayed empty cost nothing
  /// unless a deeper scope gets an item.
  /// </summary>
  internal sealed class NamespaceScopeStack {
  	IList<CuN> current;
  	/// <summary>
  	/// Counts scopes pushed since the last materialized list that have no list of their own yet.
  	/// </summary>
  	int pendingScopes = 0;
  	List<IList<CuN>> scopes = new List<IList<CuN>>();

	public IList<CuN> GetCurrent() {
		IList<CuN> result = current;
		return result;
	}
	public void Reset() {
		this.scopes.Clear();
		this.current = null;
		this.pendingScopes = 0;
	}
	/// <summary>
	/// Outside any pushed scope, the first Add also creates a root scope.
	/// </summary>
	public void Add(CuN item) {
		if (this.current == null) {
			if (this.pendingScopes > 0) {
				// The innermost pending scope gets the new list, and each pending scope above it
				// gets a null placeholder. That keeps one scopes entry per open scope, so PopScope
				// can remove exactly one entry. For example, two pushes and then an Add give
				// scopes [..., null, list].
				for (int index = 0; index < this.pendingScopes - 1; index++) {
					this.scopes.Add(null);
				}
				this.pendingScopes = 0;
			}
			this.current = new List<CuN>();
			this.scopes.Add(this.current);
		}
		this.current.Add(item);
	}
	public void PushScope() {
		this.current = null;
		this.pendingScopes++;
	}
	/// <summary>
	/// A pop that only cancels a pending scope removes nothing. Once the count reaches zero,
	/// current falls back to the last materialized scope, which may be a null placeholder.
	/// Otherwise the innermost entry is removed.
	/// </summary>
	public void PopScope() {
		bool pendingReleased = false;
		if (this.pendingScopes > 0) {
			this.pendingScopes--;
			if (this.pendingScopes != 0) {
				return;
			}
			pendingReleased = true;
		}
		int count = this.scopes.Count;
		if (!pendingReleased && count > 0) {
			count--;
			this.scopes.RemoveAt(count);
		}
		this.current = (count <= 0) ? null : this.scopes[count - 1];
	}
	/// <summary>
	/// Searches scopes from innermost to outermost and, inside a scope, in insertion order, so an
	/// inner item shadows an outer one with the same b() value. A null key is searched as "". Null
	/// placeholders are skipped, and null is returned when nothing matches.
	/// </summary>
	public CuN Find(string key) {
		if (((key == null))) {
			key = "";
		}
		for (int scopeIndex = this.scopes.Count - 1; scopeIndex >= 0; scopeIndex--) {
			IList<CuN> scope = this.scopes[scopeIndex];
			if (((scope) != null)) {
				for (int itemIndex = 0; itemIndex < ((scope).Count); itemIndex++) {
					CuN item = scope[itemIndex];
					if (key.Equals(item.b())) {
						CuN found = item;
						return found;
					}
				}
			}
		}
		CuN none = null;
		return none;
	}
}

/// <summary>
/// A chained hash table that hands back one shared string instance for equal character runs taken
/// from a StringBuilder. Lookups compare the characters in place, so a new string is allocated only
/// for text not seen before.
/// </summary>
internal sealed class StringInterner {
	Entry[] buckets;
	int count;
	int mask = 0;
	int seed = 0;

	sealed class Entry {
		public string Value;
		public int Hash;
		public Entry Next;
		public Entry(string value, int hash, Entry next) {
			this.Value = value;
			this.Hash = hash;
			this.Next = next;
		}
	}

	public StringInterner() {
		this.mask = 31;
		this.buckets = new Entry[this.mask + 1];
		// Seeding from the tick count makes bucket placement differ between instances and runs, so
		// the order of chains is not reproducible.
		this.seed = Environment.TickCount;
	}

	/// <summary>
	/// An empty or reversed range (end &lt;= start) returns "" without touching the table. The hash
	/// folds in the length and every character, each step shifting the running value left by 7, and
	/// then mixes the high bits down with three subtract-shift steps.
	/// </summary>
	public string Intern(StringBuilder buffer, int start, int end) {
		int length = end - start;
		if (length <= 0) {
			string empty = "";
			return empty;
		}
		int hash = this.seed + length;
		hash += buffer[start] ^ (hash << 7);
		for (int index = start + 1; index < end; index++) {
			hash += buffer[index] ^ (hash << 7);
		}
		hash -= (hash >> 17);
		hash -= (hash >> 11);
		hash -= (hash >> 5);
		// The mask is positive, so even a negative hash gives an index between 0 and mask.
		Entry entry = this.buckets[hash & this.mask];
		while (entry != null) {
			if (entry.Hash == hash && Matches(entry.Value, buffer, start, end)) {
				string existing = entry.Value;
				return existing;
			}
			entry = entry.Next;
		}
		string added = this.Add(buffer.ToString(start, length), hash);
		return added;
	}
	string Add(string value, int hash) {
		int bucket = hash & this.mask;
		Entry entry = new Entry(value, hash, this.buckets[bucket]);
		this.buckets[bucket] = entry;
		// The table grows when the entry count reaches the bucket count. With mask 31, the 32nd
		// Add sees count 31 before its increment, which equals mask, so the table doubles to 64
		// buckets. The next growth comes at the 64th entry.
		if (this.count++ == this.mask) {
			this.Grow();
		}
		string result = value;
		return result;
	}
	/// <summary>
	/// Doubles the bucket array and relinks each existing entry by its stored hash, so no string is
	/// rehashed. Entries are relinked to the head of their new chain, so chain order can change.
	/// </summary>
	void Grow() {
		int newMask = (this.mask << 1) + 1;
		Entry[] newBuckets = new Entry[newMask + 1];
		Entry[] oldBuckets = this.buckets;
		for (int index = 0; index < oldBuckets.Length; index++) {
			var entry = oldBuckets[index];
			while (entry != null) {
				int bucket = entry.Hash & newMask;
				Entry next = entry.Next;
				entry.Next = newBuckets[bucket];
				newBuckets[bucket] = entry;
				entry = next;
			}
		}
		this.buckets = newBuckets;
		this.mask = newMask;
	}
	/// <summary>
	/// Compares the length first and then each character against buffer[start..end).
	/// </summary>
	public static bool Matches(string value, StringBuilder buffer, int start, int end) {
		int length = end - start;
		if (length != value.Length) {
			bool differentLength = false;
			return differentLength;
		}
		for (int index = 0; index < length; index++) {
			if (value[index] != buffer[start + index]) {
				bool differentChar = false;
				return differentChar;
			}
		}
		bool same = true;
		return same;
	}
}

 internal sealed class RegexPattern {
   public RegexPattern(string pattern) : this(pattern, 0) {
		}

	RegexOptions options = RegexOptions.None;
	string pattern = "";

   /// <summary>
   /// Bit 1 selects Singleline, and only if bit 1 is clear does bit 2 select Multiline, so the two
   /// never combine. Bit 4 adds IgnoreCase. For example, flags 7 give Singleline | IgnoreCase |
   /// CultureInvariant. Other bits are ignored.
   /// </summary>
   public RegexPattern(string pattern, int flags) {
			this.options = RegexOptions.None;
			if (((flags & 1) == 1)) {
				this.options |= RegexOptions.Singleline;
			} else
				if (((flags & 2) == 2)) {
					this.options |= RegexOptions.Multiline;
				}
			if (((flags & 4) == 4)) {
				this.options |= RegexOptions.IgnoreCase;
			}
			// CultureInvariant is added whatever the flags, so case-insensitive matching does not
			// follow the current culture.
			this.options |= RegexOptions.CultureInvariant;
			this.pattern = pattern;
		}
		/// <summary>
		/// Every call creates a fresh matcher over the whole input, using the static Regex.Matches.
		/// A null input makes Regex.Matches throw ArgumentNullException.
		/// </summary>
		public RegexMatcher Matcher(string input) {
			RegexMatcher matcher = new RegexMatcher(input, Regex.Matches(input, this.pattern, this.options));
			return matcher;
		}
 }

 /// <summary>
 /// Walks a precomputed MatchCollection one match at a time, keeping the current match and its
 /// start and end offsets.
 /// </summary>
 internal sealed class RegexMatcher {
  MatchCollection matches = null;
  int nextIndex = 0;
  Match current = null;
  int start = 0;
  int end = 0;
  int previousEnd = 0;

  bool found = false;
  string input = "";

  public RegexMatcher(string input, MatchCollection matches) {
			this.input = input;
			this.matches = matches;
			// Reset tells whether the input matched at all (Found) and leaves the first match to
			// the first Find. Group is only valid after Find returned true.
			this.Reset();
		}
		public bool Found() {
			bool result = this.found;
			return result;
		}
		/// <summary>
		/// Each true result moves to the next match, and the previous end offset is remembered
		/// before start and end change. At the end of the collection, current becomes null and
		/// false is returned. Find never wraps around unless Reset is called.
		/// </summary>
		public bool Find() {
			bool hasMatch = false;
			if (this.matches != null) {
				hasMatch = this.nextIndex < this.matches.Count;
				if (hasMatch) {
					this.current = this.matches[this.nextIndex++];
					this.previousEnd = this.end;
					this.start = this.current.Index;
					this.end = this.start + this.current.Length;
				} else {
					this.current = null;
				}
			}
			bool result = hasMatch;
			return result;
		}
		public String Group(int index) {
			string value = this.current.Groups[index].Value;
			return value;
		}
		/// <summary>
		/// Reading Count makes the MatchCollection evaluate every match of the input at this point.
		/// </summary>
		public void Reset() {
			this.nextIndex = 0;
			this.current = null;
			this.start = 0;
			this.end = 0;
			this.previousEnd = 0;
			this.found = this.matches != null && this.matches.Count > 0;
		}
 }

 /// <summary>
 /// Shared base for spreadsheet operations. The context field must be set before PrepareParameters
 /// runs, and PrepareParameters sets the connection, parser, query builder and provider selector
 /// that CloseStreams and subclasses then use.
 /// </summary>
 internal class ExcelOperationBase {
 	
 	protected internal ExcelQueryBuilder queryBuilder;
 	protected internal EvdeFen.Sql.SqlParser parser;
 	
 	protected internal OperationProviderSelector providerSelector;

		/// <summary>
		/// Fills the given parameter set in a fixed order. It takes the file source, copies the
		/// connection options, handles table aliases and the sheet, computes header locations, and
		/// reads criteria, cell range, order and limit from the parsed statement. Last, when the
		/// file is a stream or changes are buffered, it obtains or reuses a file handle. A fresh
		/// ExcelQueryBuilder is made on every call, because GetCellRange keeps row bounds in the
		/// builder.
		/// </summary>
		protected internal void PrepareParameters(NYt parameters) {
			this.queryBuilder = new ExcelQueryBuilder();
			this.connection = (IDataConnection)this.context.ex("connection");
			parser = (SqlParser)this.context.ex("query");
			this.providerSelector = new OperationProviderSelector(this.connection,this.parser);

			object excelFile = ((ul)(object)this.connection).b("ExcelFile");
			bool isStream = false;
			// A string ExcelFile is passed as the "file" and "ExcelFile" parameters. A Stream is
			// put on the context under the same two keys instead. Any other value, including one
			// that fails the WY.Ac check, throws an ExecuteOperationException.
			if ((excelFile is string) && !WY.Ac((string)excelFile)) {
				parameters.fz("file", (string)excelFile);
				parameters.fz("ExcelFile", (string)excelFile);
			} else
				if (((excelFile is Stream))) {
					Stream stream = (Stream)this.ToNativeStream((Stream)excelFile);
					this.context.fA("file", stream);
					this.context.fA("ExcelFile", stream);
					isStream = true;
				} else {
					throw CWV.E("ExecuteOperationException", "You must specify an Excel file: Set the ExcelFile property to an .xlsx file.",new object[0]);
				}
			string allowFormula = this.connection.GetConnectionProperty("AllowFormula");
			if (!WY.Ac(allowFormula)) {
				parameters.fz("AllowFormula", allowFormula);
			}
			string crossSheetReferences = this.connection.GetConnectionProperty("HasCrossSheetReferences");
			if (!WY.Ac(crossSheetReferences)) {
				parameters.fz("HasCrossSheetReferences", crossSheetReferences);
			}
			string logFile = this.connection.GetConnectionProperty("LogFile");
			if (!WY.Ac(logFile)) {
				parameters.fz("LogFile", logFile);
			}
			// ReadOnly is passed only as "true". A false value adds no entry.
			bool readOnly = WY.F(this.connection.GetConnectionProperty("ReadOnly"), false);
			if (readOnly) {
				parameters.fz("ReadOnly", "true");
			}
			bool bufferChanges = WY.F(this.connection.GetConnectionProperty("BufferChanges"), false);
			// CloseFile is "false" for a stream source or when BufferChanges is set, and "true"
			// otherwise.
			if (bufferChanges || isStream) {
				parameters.fz("CloseFile", "false");
			} else {
				parameters.fz("CloseFile", "true");
			}
			string userConnection = this.connection.GetConnectionProperty("_userconnection");
			if (!WY.Ac(userConnection)) {
				parameters.fz("ConnectionId", userConnection);
			}
			string pageSize = this.connection.GetConnectionProperty("PageSize");
			if (!WY.Ac(pageSize)) {
				parameters.fz("Count", pageSize);
			}
			string tempDb = this.connection.GetConnectionProperty("TempDb");
			if (!WY.Ac(tempDb)) {
				parameters.fz("TempDb", tempDb);
			}
			string emptyValueReadMode = this.connection.GetConnectionProperty("EmptyValueMode");
			if (!WY.Ac(emptyValueReadMode)) {
				parameters.fz("EmptyValueMode", emptyValueReadMode);
			}
			string nullValueReadMode = this.connection.GetConnectionProperty("NullValueMode");
			if (!WY.Ac(nullValueReadMode)) {
				parameters.fz("NullValueMode", nullValueReadMode);
			}
			string defineTables = this.connection.GetConnectionProperty("DefineTables");
			// DefineTables is a comma-separated list of alias=definition pairs. A pair is kept
			// only when it splits into exactly two parts that both pass the WY.Ac check. Its
			// definition is run through WY.l with "!" and "#" and stored for the sheet lookup
			// below.
			NCD<string,string> definedTables  = new NCD<string,string>();
			if (!WY.Ac(defineTables)) {
				string[] definitions = WY.r(defineTables, true, ",", true);
				for (int index = 0; index < definitions.Length; index++) {
					string[] pair = WY.r(definitions[index], false, "=", true);
					if (pair.Length == 2 && (!WY.Ac(pair[0]) && !WY.Ac(pair[1]))) {
						pair[1] = WY.l(pair[1],"!","#");
						definedTables.o(pair[0],pair[1]);
						// The index passed with each pair is its position in the original list, so
						// a skipped pair leaves a gap in the indexes.
						parameters.cQ("DefineTableName", pair[0], index);
						parameters.cQ("DefineTableValue", pair[1], index);
					}
				}
			}
			// The context value "Table" is tried first and "TableName" second. A name that matches
			// a DefineTables alias is swapped for its definition before it is passed as "sheet".
			string tableName = this.context.eg("Table");
			if (WY.Ac(tableName)) {
				tableName = this.context.eg("TableName");
			}
			if (!WY.Ac(tableName)) {
				if (definedTables.ContainsKey(tableName)) {
					tableName = definedTables.w(tableName);
				}
				parameters.fz("sheet", tableName);
			}
			// RowId is always passed: first as an empty string, and then the context RowId is
			// passed under the same key when it passes the WY.Ac check.
			parameters.fz("RowId", "");
			string rowId = this.context.eg("RowId");
			if (!WY.Ac(rowId)) {
				parameters.fz("RowId", rowId);
			}
			string enhancedSql = this.connection.GetConnectionProperty("SupportEnhancedSQL");
			if (!WY.Ac(enhancedSql)) {
				parameters.fz("SupportEnhancedSQL", enhancedSql);
			}
			string typeDetectionScheme = this.connection.GetConnectionProperty("TypeDetectionScheme");
			int rowScanDepth = WY.u(this.connection.GetConnectionProperty("RowScanDepth"), 0);
			// Compared in lowercase, an empty scheme or "none" gives RowScanDepth "0", "rowscan"
			// gives the RowScanDepth property parsed with a default of 0, and "columnformat" gives
			// "-1". Any other scheme throws.
			if (!WY.Ac(typeDetectionScheme) && !(typeDetectionScheme).ToLower().Equals("none")) {
				if (((typeDetectionScheme).ToLower().Equals("rowscan"))) {
					parameters.fz("RowScanDepth", "" + rowScanDepth);
				} else
					if (((typeDetectionScheme).ToLower().Equals("columnformat"))) {
						parameters.fz("RowScanDepth", "-1");
					} else {
						throw new Ol("Excel Exception", "Unknown TypeDetectionScheme [" + typeDetectionScheme + "]");
					}
			} else {
				parameters.fz("RowScanDepth", "0");
			}
			string emptyTextMode = this.connection.GetConnectionProperty("EmptyTextMode");
			if (!WY.Ac(emptyTextMode)) {
				parameters.fz("EmptyTextMode", emptyTextMode);
			}
			// Recalculate defaults to "true". IgnoreCalcError and IgnoreDimensionLimit below
			// default to "false".
			string recalculate = this.connection.GetConnectionProperty("Recalculate");
			if (!WY.Ac(recalculate)) {
				parameters.fz("Recalculate", recalculate);
			} else {
				parameters.fz("Recalculate", "true");
			}
			string ignoreCalcError = this.connection.GetConnectionProperty("IgnoreCalcError");
			if (!WY.Ac(ignoreCalcError)) {
				parameters.fz("IgnoreCalcError", ignoreCalcError);
			} else {
				parameters.fz("IgnoreCalcError", "false");
			}
			string ignoreDimensionLimit = this.connection.GetConnectionProperty("IgnoreDimensionLimit");
			if (!WY.Ac(ignoreDimensionLimit)) {
				parameters.fz("IgnoreDimensionLimit", ignoreDimensionLimit);
			} else {
				parameters.fz("IgnoreDimensionLimit", "false");
			}
			string formulaExtension = this.connection.GetConnectionProperty("FormulaExtension");
			if (!WY.Ac(formulaExtension)) {
				parameters.fz("FormulaExtension", formulaExtension);
			}
			// The raw TypeDetectionScheme and RowScanDepth texts are passed as well, and
			// RowScanDepth goes under the same key as the value computed above.
			String typeDetectionValue = this.connection.GetConnectionProperty("TypeDetectionScheme");
			if (!WY.Ac(typeDetectionValue)) {
				parameters.fz("TypeDetectionScheme", typeDetectionValue);
			}
			String rowScanDepthValue = this.connection.GetConnectionProperty("RowScanDepth");
			if (!WY.Ac(rowScanDepthValue)) {
				parameters.fz("RowScanDepth", rowScanDepthValue);
			}
			
			// Header defaults to "false" and Orientation to "vertical". Each property may list
			// per-sheet name=value entries, with a bare value acting as the default for all
			// sheets.
			String header = this.connection.GetConnectionProperty("Header");
			if(WY.Ac(header)) {
				header = "false";
			}
			String orientation = this.connection.GetConnectionProperty("Orientation");
			if(WY.Ac(orientation)) {
				orientation = "vertical";
			}
			NCD<string,string> headerMap = this.ParsePropertyMap(header);
			NCD<string,string> orientationMap = this.ParsePropertyMap(orientation);
			
			// Collects each sheet named in either map once, header map keys first. The entry key
			// used for a bare value is collected too.
			NCu<String> sheetNames = new NCu<String>();
			NkG keys = headerMap.i();
			while(keys.WW()){
				String key = (String)keys.We();
				sheetNames.Add(WY.Ak(key));
			}
			keys = orientationMap.i();
			while(keys.WW()){
				String key = (String)keys.We();
				if(!sheetNames.Contains(WY.Ak(key))){
					sheetNames.Add(WY.Ak(key));
				}
			}
			// Each sheet contributes name, "=", its location and "," through WR, and the ToString
			// result is passed as "headerlocation".
			Nkf headerLocations = new Nkf();
			for(int index=0; index<sheetNames.w();index++){
				String sheetName = sheetNames.Mp(index);
				String location = this.GetHeaderLocation(sheetName,headerMap,orientationMap);
				
				headerLocations.WR(sheetName).WR("=");
				headerLocations.WR(location);
				headerLocations.WR(",");
			}
			parameters.fz("headerlocation",headerLocations.ToString());
			
			// The statement parts are only read when a parser with a statement exists, so a call
			// without a query passes no criteria, range, order or limit.
			if (this.parser != null && this.parser.GetStatement() != null) {
				String resolvedTable = this.queryBuilder.K(this.parser.GetStatement());
				
				SqlTable table = this.parser.GetStatement().GetTable();
				String catalog = table.GetCatalog();
				String schema = table.GetSchema();
				
				// Any exception from column lookup, criteria or cell range is swallowed, so those
				// parameters are just omitted. Criteria already passed before the failure stay.
				// Order and limit come after the try block and are still added.
				try{
				Yk columns = new Yk(Rl.K(this.connection, catalog, schema, resolvedTable));
				
				String criteria = this.queryBuilder.C(this.parser.GetStatement(),columns,true);
				
				if (!WY.Ac(criteria)) {
					parameters.fz("criteria", criteria);
				
				}
				
				String sheet = parameters.et("sheet");
				String sheetHeaderLocation = this.GetHeaderLocation(sheet,headerMap,orientationMap);
				String cellRange = this.queryBuilder.GetCellRange(this.parser, sheetHeaderLocation);
				
				if (!WY.Ac(cellRange)) {
					parameters.fz("cellrange", cellRange);
					// The range is appended to the sheet only when the sheet passes the WY.Ac
					// check and contains no "#", so a sheet that already carries a range keeps it.
					if (WY.Ac(sheet) || !(sheet.IndexOf("#") < 0)) {} else {
						parameters.fz("sheet", sheet + cellRange);
					}
				}
				} catch (Exception) {
				} 
				
				
				String orderBy = this.queryBuilder.T(this.parser.GetStatement(), true);
				if (!WY.Ac(orderBy)) {
					parameters.fz("OrderBy", orderBy);
				}
				String limit = this.queryBuilder.V(this.parser.GetStatement());
				if (!WY.Ac(limit)) {
					parameters.fz("limit", limit);
				}
			}
			// A new handle is opened only when the connection has none. The CbW operation runs
			// with the parameters built so far, and HandleResultReader captures the handle from
			// its result. An empty handle throws. Later operations on the same connection reuse
			// the stored handle.
			if (isStream || bufferChanges) {
				String fileHandle = this.connection.GetConnectionProperty("_excelFileHandle");
				if (WY.Ac(fileHandle)) {
					HandleResultReader handleReader = new HandleResultReader();
                    ((NRl)(object)this.context).cp((NO)new CbW(), parameters, (JR)handleReader);
					if (WY.Ac(handleReader.Handle)) {
						throw CWV.E("ExcelException", "The open operation is failed.",new object[0]);
					}
					parameters.fz("handle", handleReader.Handle);
					try {
						// A failure to store the handle on the connection is rethrown with the
						// original exception attached.
						this.connection.SetConnectionProperty("_excelFileHandle", handleReader.Handle);
					} catch (Exception cause) {
						throw CWV.E("ExcelException", "The open operation is failed.", new object[]{cause});
					}
				} else {
					parameters.fz("handle", fileHandle);
				}
			}
		}
		
		/// <summary>
		/// Acts only when ExcelFile is a Stream. Under the shared lock, it closes and unregisters
		/// any stream kept in OpenStreams under the key for that stream, then closes the ExcelFile
		/// stream itself. Exceptions from either close are ignored.
		/// </summary>
		protected internal void CloseStreams() {
			object excelFile = ((ul)(object)this.connection).b("ExcelFile");
			if(excelFile is Stream) {
				// The registry key is the decimal text of the stream's GetHashCode.
				string key = ((Stream)excelFile).GetHashCode() + "";
				lock(StreamLock){
					if(OpenStreams.ContainsKey(key)){
						Stream stream = (Stream)OpenStreams.V(key);
						try {
							stream.Close();
						} catch (Exception) {}
						OpenStreams.a(key);
					}
					try {
						((Stream)excelFile).Close();
					} catch (Exception) {}
				}
			}
		}

		/// <summary>
		/// Map key under which ParsePropertyMap stores a bare value, used as the fallback for
		/// sheets without their own entry.
		/// </summary>
		private static String DefaultPropertyKey = "default_property_key_name";
		/// <summary>
		/// Static, so the registry and its lock are shared by every operation instance in the
		/// process.
		/// </summary>
		static NkO OpenStreams = new NkO();
		static Object StreamLock = new Object();
		
		Stream ToNativeStream(Stream stream) {
			Stream result = stream;
			return result;
		}
		
		protected internal NRa context = null;
		protected internal IDataConnection connection = null;
		
		/// <summary>
		/// Looks up header and orientation for the sheet, falling back to the default entry and
		/// then to "". Header true (WY.F with default true) gives "Top" when the orientation is
		/// empty or matches "vertical" by WY.MM, and "Left" otherwise. Header false gives "None"
		/// for the same orientations, and "NoneVertical" otherwise.
		/// </summary>
		private String GetHeaderLocation(String sheetName, NCD<string,string> headerMap, NCD<string,string> orientationMap){
			String header;
			
			if(headerMap.ContainsKey(sheetName)){
				header = headerMap.w(sheetName);
			}else{
				if(headerMap.ContainsKey(DefaultPropertyKey)){
					header= headerMap.w(DefaultPropertyKey);
				}else{
					header = "";
				}
			}
			
			String orientation;
		
				if (orientationMap.ContainsKey(sheetName)) {
					orientation = orientationMap.w(sheetName);
				}else{
					if (orientationMap.ContainsKey(DefaultPropertyKey)) {
						orientation = orientationMap.w(DefaultPropertyKey);
					}else {
						orientation = "";
					}
				}
				
				
				String location;
				if(WY.F(header,true)){
					if(WY.Ac(orientation) || WY.MM(orientation,"vertical")){
						
						location = "Top";
					}else{
						location = "Left";
					}
									
				}else{
					if(WY.Ac(orientation) || WY.MM(orientation,"vertical")){
						location = "None";
					}else{
						location = "NoneVertical";
					}				
				}
				
				String result = location;
				return result;
		}
		
		/// <summary>
		/// Splits on "," and then each entry on "=". A one-part entry becomes the default value, a
		/// two-part entry is stored under its key as passed through WY.Ak, and entries with more
		/// parts or a null split are dropped. An empty input, or a null split of the whole value,
		/// gives an empty map.
		/// </summary>
		private NCD<string,string> ParsePropertyMap(String value){
			NCD<string,string> map = new NCD<string,string>();
			if(WY.Ac(value)){
				return map;
			}
			
			String[] entries = WY.i(value,true,',',true,true);
			if(entries==null){
				return map;
			}
			for(int index=0;index<entries.Length; index++){
				String[] pair = WY.i(entries[index],true,'=',true,true);
				if(pair == null){
					continue;
				}
				if(pair.Length==1){
					map.o(DefaultPropertyKey,pair[0]);
				}else
					if(pair.Length==2){
						map.o(WY.Ak(pair[0]),pair[1]);
					}
			}
			NCD<string,string> result = map;
			return result;
		}
 }

 /// <summary>
 /// Runs one prepared spreadsheet call. J returns null.
 /// </summary>
 internal class ExcelExecuteOperation :ExcelOperationBase, NO {
			public String J() {
				String result = null;
				return result;
			}
			public void k(NRa context) {
				this.context = context;
				NYt parameters = MH.P();
				// PrepareParameters must come first, because CloseStreams reads the connection it
				// sets. The streams are closed before the CWW operation is run with the finished
				// parameters through ff.
				this.PrepareParameters(parameters);
				this.CloseStreams();
				((NRl)(object)context).ff((NO)new CWW(), parameters);
			}
	
 }

 /// <summary>
 /// Result callback for the handle-opening operation. Handle stays "" if fn is never called, which
 /// PrepareParameters treats as a failed open.
 /// </summary>
 internal sealed class HandleResultReader : JR {
  public String Handle = "";
  
  public void fn(NYt result) {
			this.Handle = result.et("handle");
		}
 }
 /// <summary>
 /// Pairs CWx for sI with CWa for sB. FormulaOperationProvider uses CWf instead of CWx, and
 /// NoFileOperationProvider uses Cbb instead of CWa.
 /// </summary>
 internal sealed class StandardOperationProvider :CuJ {

		public NO sI() {
			NO operation = new CWx();
			return operation;
		}
		public NO sB() {
			NO operation = new CWa();
			return operation;
		}
 }

 internal sealed class FormulaOperationProvider :CuJ {

		public NO sI() {
			NO operation = new CWf();
			return operation;
		}
		public NO sB() {
			NO operation = new CWa();
			return operation;
		}
 }

 internal sealed class NoFileOperationProvider :CuJ {

		public NO sI() {
			NO operation = new CWx();
			return operation;
		}
		public NO sB() {
			NO operation = new Cbb();
			return operation;
		}
 }

 internal sealed class OperationProviderSelector {
 	 internal static class ColumnInspector{
			private static string RtfSuffix = "!RTF";
			
			/// <summary>
			/// Returns true at the first formula column, or at the first column whose name ends in
			/// "!RTF", for example "Notes!RTF". It returns false for an empty collection.
			/// </summary>
			internal static bool RequiresFormulaSupport(SqlCollection<SqlColumn> columns) {
				bool required = false;
				using (SqlCollectionEnum<SqlColumn> enumerator = columns.GetEnumerator()) {
					while (enumerator.MoveNext()) {
						SqlColumn column = enumerator.Current;
						if ((column is SqlFormulaColumn)) {
							required = true;
							break;
						}
						string columnName = column.GetColumnName();
						if ((columnName.EndsWith(RtfSuffix))) {
							required = true;
							break;
						}
					}
				}
				bool result = required;
				return result;
			}
		}
  
  readonly IDataConnection connection;
		readonly SqlParser parser;
		
		public OperationProviderSelector(IDataConnection connection, SqlParser parser) {
			this.connection = connection;
			this.parser = parser;
		}
		
		/// <summary>
		/// Checks run in this order: no ExcelFile property gives the no-file provider, and a
		/// missing parser gives the formula provider. Then an orientation matching "Horizontal" by
		/// WY.MM or containing "Horizontal" anywhere (case-sensitive) gives the formula provider.
		/// Next, any formula or "!RTF" column in the statement gives the formula provider, and
		/// otherwise the standard provider is used.
		/// </summary>
		public CuJ SelectProvider() {
			string excelFile = this.connection.GetConnectionProperty("ExcelFile");
			if (WY.Ac(excelFile)) {
				CuJ noFile = new NoFileOperationProvider();
				return noFile;
			}
			if (this.parser == null) {
				CuJ noQuery = new FormulaOperationProvider();
				return noQuery;
			}
			if (WY.MM("Horizontal", this.connection.GetConnectionProperty("Orientation"))) {
				CuJ horizontal = new FormulaOperationProvider();
				return horizontal;
			}
			String orientation = this.connection.GetConnectionProperty("Orientation");
			// Catches per-sheet values such as "Sheet1=Horizontal" that the whole-value check
			// misses.
			if (orientation != null && (orientation).IndexOf("Horizontal") != -1) {
				CuJ partlyHorizontal = new FormulaOperationProvider();
				return partlyHorizontal;
			}
			SqlCollection<SqlColumn> columns = this.parser.GetStatement().GetColumns();
			if (ColumnInspector.RequiresFormulaSupport(columns)) {
				CuJ formula = new FormulaOperationProvider();
				return formula;
			}
			CuJ standard = new StandardOperationProvider();
			return standard;
		}
 }

 internal class ForwardingOperation : NO {
		public String J() {
			String result = null;
			return result;
		}
		public void k(NRa context) {
			((NRl)(object)context).ff((NO)new CWb(), context.eR());
		}
	}

 /// <summary>
 /// Converts rowid bounds in a WHERE clause into a cell range. beginRow and endRow start at -1,
 /// meaning no bound, and persist across calls on the same instance.
 /// </summary>
 internal class ExcelQueryBuilder :RQ {
  
			int beginRow = -1;
			int endRow = -1;

			static NkC DateFormat = new NkC("yyyy-MM-dd'T'HH:mm:ss.S");
			
			
			/// <summary>
			/// Returns "" when there is no criteria, when a condition cannot be turned into a
			/// range, when no bound was found, or when headers are at "Left" or "NoneVertical".
			/// Otherwise it returns "#A&lt;begin&gt;:*&lt;end&gt;", using "A1" and "**" for a
			/// missing bound.
			/// </summary>
			protected internal String GetCellRange(SqlParser parser, String headerLocation) {
				String range = "";
				if (parser.GetSelect() != null && parser.GetSelect().GetCriteria() != null) {
					bool supported = true;
					supported = this.CollectRowRange(parser.GetSelect().GetCriteria(), parser.GetSelect().GetColumns());
					if (!supported || ((this.beginRow == -1 && endRow == -1)) || WY.MM(headerLocation, "Left") || WY.MM(headerLocation, "NoneVertical")) {
						range = "";
					} else
						if ((supported)) {
							// With the header on top, or no location given, the start moves up one
							// row unless it is already 1. For example, rowid >= 5 AND rowid <= 10
							// gives "#A4:*10" for "Top", but "#A5:*10" for "None", and rowid < 8
							// alone gives "#A1:*7".
							if ((WY.Ac(headerLocation) || WY.MM(headerLocation, "top")) && this.beginRow != -1) {
								this.beginRow = (this.beginRow == 1) ? 1 : this.beginRow - 1;
							}
							String start = (this.beginRow == -1) ? "A1" : "A" + (this.beginRow);
							String end = (endRow == -1) ? "**" : "*" + endRow;
							range = "#" + start + ":" + end;
						}
				}
				String result = range;
				return result;
			}

			/// <summary>
			/// Returns false when the WHERE clause cannot be expressed as one row range. Only AND
			/// chains of rowid comparisons narrow the bounds, and expression types not handled here
			/// pass as true.
			/// </summary>
			bool CollectRowRange(SqlExpression expression, SqlCollection<SqlColumn> columns) {
				if ((expression is SqlCondition)) {
					SqlCondition condition = (SqlCondition)expression;
					if (!this.CollectRowRange(condition.GetLeft(), columns)) {
						return false;
					}
					switch (condition.GetLogicOp()) {
						case SqlLogicalOperator.And:
							break;
						// An OR makes the rows a union, which a single range cannot hold, so the
						// whole clause gives no range.
						case SqlLogicalOperator.Or:
							return false;
					}
					if (!this.CollectRowRange(condition.GetRight(), columns)) {
						return false;
					}
				} else
					if ((expression is SqlConditionNot)) {
						int begin = this.beginRow, end = endRow;
						this.CollectRowRange((SqlConditionNode)((SqlConditionNot)expression).GetCondition(), columns);
						// A negated condition keeps no bound, as != and NOT IN keep none.
						this.beginRow = begin;
						endRow = end;
					} else
						if ((expression is SqlCriteria)) {
							SqlCriteria criteria = (SqlCriteria)expression;
							String name = criteria.GetResolvedLeftName();
							using (SqlCollectionEnum<SqlColumn> enumerator = columns.GetEnumerator()) {
								while (enumerator.MoveNext()) {
									SqlColumn column = enumerator.Current;
									// A select alias is replaced by its column name, so a rowid
									// column selected under another name still counts. If several
									// aliases match, the last one wins.
									if (column.GetAlias().Equals(name)) {
										name = column.GetColumnName();
									}
								}
							}
							if (Nkk.X(name, "rowid")) {
								// A rowid compared with a parameter cannot be read here, so no
								// range is made.
								if (criteria.IsLeftParameter()) {
									return false;
								}
								int rowId = 0;
								// If the right side cannot be evaluated as an integer, the bound
								// uses 0.
								try {
									rowId = criteria.GetRight().Evaluate().GetValueAsInt(0);
								} catch (Exception) {
								}
								// For ">" operators, ">=" keeps rowId and ">" uses rowId + 1. For
								// "<" operators, "<=" keeps rowId and "<" uses rowId - 1. Among
								// several bounds, the smaller start and the larger end win. For
								// example, rowid > 3 AND rowid >= 7 gives a start of 4.
								if (criteria.GetOperatorAsString().Contains(">")) {
									if (this.beginRow == -1 || rowId < this.beginRow) {
										this.beginRow = criteria.GetOperatorAsString().Contains("=") ? rowId : rowId + 1;
									}
								} else
									if ((criteria.GetOperatorAsString().Contains("<"))) {
										if (endRow == -1 || rowId > endRow) {
											endRow = criteria.GetOperatorAsString().Contains("=") ? rowId : rowId - 1;
										}
									}
							}
							// An end at or before the start gives no range. For example, rowid >=
							// 5 AND rowid <= 5 sets both bounds to 5 and returns false.
							if (endRow != -1 && (endRow <= this.beginRow)) {
								return false;
							}
						}
			bool result = true;
			return result;
		}
  
 }

 internal class ExcelDialect :Dialect {
 	
  /// <summary>
  /// Handles only a lookahead token of kind 0 whose text contains "!". separator is the index of
  /// the first "!", Nkk.o(value, 0, separator) gives columnName, and Nkk.m(value, separator + 1)
  /// gives formula. Only when the formula part matches "RTF" is the token consumed and turned into
  /// a formula column, with the named column as its single argument. Otherwise null is returned
  /// without calling NextToken. These formula columns are what make OperationProviderSelector
  /// choose the formula provider.
  /// </summary>
  public override EvdeFen.Sql.SqlExpression ReadTerm (SqlTokenizer tokenizer) {
   SqlToken token = tokenizer.LookaheadToken2();
			if ((token.Kind == 0 && token.Value.Contains("!"))) {
				String value = token.Value;
				int separator = value.IndexOf('!');
				String columnName = Nkk.o(value, 0, separator);
				String formula = Nkk.m(value, separator + 1);
				if (WY.MM(formula, "RTF")) {
					tokenizer.NextToken();
					SqlCollection<SqlExpression> arguments = new SqlCollection<SqlExpression>();
					arguments.Add(new SqlGeneralColumn(columnName));
					SqlFormulaColumn formulaColumn = new SqlFormulaColumn(formula, columnName, arguments);
					SqlExpression term = formulaColumn;
					return term;
				}
			}
			SqlExpression none = null;
			return none;  

  
 }
 }
}
