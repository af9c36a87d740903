using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using EvdeFen.Sql;

namespace rfo170L {
	/// <summary>Kinds of table lists: j tables, k views.</summary>
	internal sealed class Gp {
		public static readonly Gp j = new Gp("TABLE");
		public static readonly Gp k = new Gp("VIEW");
		internal readonly string name;
		private Gp(string name) { this.name = name; }
	}

	/// <summary>How empty/null values are handed on (emptyvaluemode, nullvaluemode).</summary>
	internal sealed class wa {
		public static readonly wa G = new wa("emptyasempty");
		public static readonly wa I = new wa("nullasnull");
		internal readonly string mode;
		private wa(string mode) { this.mode = mode; }
		/// <summary>
		/// A non-empty mode always gives a new instance, so callers must compare the mode text, not
		/// the reference against G or I.
		/// </summary>
		public static wa k(string mode) { return po.eX(mode) ? G : new wa(mode.ToLowerInvariant()); }
		/// <summary>
		/// As k, but an empty mode falls back to nullasnull instead of emptyasempty.
		/// </summary>
		public static wa q(string mode) { return po.eX(mode) ? I : new wa(mode.ToLowerInvariant()); }
	}

	/// <summary>Message formatting.</summary>
	internal static class Sw {
		public static string w(string format, object[] args) { return string.Format(format, args); }
	}

	/// <summary>An error of the engine; J gives the message of any error.</summary>
	internal class cko : Exception {
		public cko(string message) : base(message) {}
		/// <summary>
		/// A null exception gives "" rather than throwing, so it can be used directly when building
		/// a message.
		/// </summary>
		public static string J(Exception e) { return e == null ? "" : e.Message; }
	}

	/// <summary>Error of a metadata lookup.</summary>
	internal class Gw : Exception {
		public Gw(string message) : base(message) {}
	}

	/// <summary>Error factory of the engine (code, format, args).</summary>
	internal static class SS {
		public static mw r(string code, string format, object[] args) { return JmH.d(code, format, args); }
	}

	/// <summary>Names of engine connection properties.</summary>
	internal static class SH {
		public const string R = "querypassthrough";
	}

	/// <summary>Event sink ids.</summary>
	internal static class Se {
		private static int next;
		/// <summary>
		/// Interlocked keeps ids unique across threads; the first id is "sink1".
		/// </summary>
		public static string N() { return "sink" + System.Threading.Interlocked.Increment(ref next); }
	}

	/// <summary>Names of tables the engine answers itself: the sys_ tables of the built-in .RSD scripts (JNu).</summary>
	internal static class Go {
		/// <summary>
		/// A null name is never an engine table. The sys_ prefix is matched case-insensitively, but
		/// the name also needs a script that JNu.M().IQ accepts under table + ".RSD".
		/// </summary>
		public static bool c(string table) { return table != null && table.StartsWith("sys_", StringComparison.OrdinalIgnoreCase) && JNu.M().IQ(table + ".RSD"); }
		public static string v(string table) { return table; }
	}

	/// <summary>Timeout values.</summary>
	internal static class JNd {
		public static int P(string value) { return po.ee(value, 15); }
	}

	/// <summary>Path mapping of a web application (no web host here: the path as it is).</summary>
	internal static class md {
		public static string d(string path) { return path; }
	}

	/// <summary>Names of value modes.</summary>
	internal static class JNG {
		public static string o() { return ""; }
	}

	/// <summary>Connection release when the engine closes.</summary>
	internal static class YN {
		public static void d(vw connection) {}
	}

	/// <summary>Splits a qualified name [catalog].[schema].[table] into its three parts.</summary>
	internal static class uc {
		/// <summary>
		/// Names fill from the right, so a missing catalog or schema stays null. For example,
		/// "dbo.[Account]" gives [null, "dbo", "Account"]. Past three names only the first three
		/// are kept: "a.b.c.d" gives [a, b, c]. The split ignores brackets, so "[a.b]" becomes the
		/// two names "a" and "b".
		/// </summary>
		public static string[] e(SqlTokenizer tokenizer) {
			string[] parts = new string[3];
			List<string> names = new List<string>();
			foreach (string part in tokenizer.ToString().Split('.')) names.Add(part.Trim().Trim('[', ']', '"'));
			for (int i = 0; i < names.Count && i < 3; i++) parts[3 - Math.Min(3, names.Count) + i] = names[i];
			return parts;
		}
	}

	/// <summary>The pool the engine connections come from.</summary>
	internal static class vG {
		public static global::CData.Internal.ConnectionPool q { get { return global::CData.Internal.ConnectionPool.DefaultPool; } }
	}

	/// <summary>Settings of a connection string: the edition, culture, converter formats, data access type.</summary>
	internal class Sb {
		private string connectionString;
		private CultureInfo culture = CultureInfo.InvariantCulture;
		private CultureInfo configured;
		public void i(string value) { connectionString = value; }
		public string f() { return ""; }
		public void d(CultureInfo value) { culture = value; }
		public void l(CultureInfo value) { configured = value; }
		public Type o() { return null; }
		public CultureInfo h() { return culture; }
		/// <summary>
		/// Without a configured culture this falls back to the current one, which starts as the
		/// invariant culture.
		/// </summary>
		public CultureInfo k() { return configured ?? culture; }
	}

	/// <summary>Value converters of a connection (current or configured culture).</summary>
	internal class St {
		private CultureInfo culture;
		public static St t(vw connection) { return new St(); }
		public static St d(vw connection) { return new St(); }
		public void f(CultureInfo value) { culture = value; }
		/// <summary>
		/// An empty name or "Current" gives the thread's current culture. Any other name goes to
		/// the CultureInfo constructor, which throws CultureNotFoundException for an unknown name.
		/// </summary>
		public static CultureInfo tI(string name) { return po.eX(name) || name == "Current" ? CultureInfo.CurrentCulture : new CultureInfo(name); }
		/// <summary>
		/// An empty name means no configured culture (null), so Sb.k falls back to its own culture.
		/// </summary>
		public static CultureInfo tO(string name) { return po.eX(name) ? null : new CultureInfo(name); }
	}

	/// <summary>State a caller keeps on the connection.</summary>
	internal class xm {}

	/// <summary>Metadata of the open connection.</summary>
	internal class rH {
		public void k() {}
	}

	/// <summary>A log sink.</summary>
	internal interface mH {
		void j(string message);
	}

	/// <summary>A log listener.</summary>
	internal interface we {
		void j(string message);
	}

	/// <summary>A handle held by a pending call.</summary>
	internal interface wH {
		void Close();
	}

	/// <summary>Engine notes of a connection.</summary>
	internal class QG {
		private vw connection;
		public QG(vw connection) { this.connection = connection; }

		/// <summary>
		/// Temporary tables of the connection (kept per connection): k creates one with columns, t drops it, b adds a
		/// row, o gives its rows, g its columns; i sets the columns of LastResultInfo.
		/// </summary>
		private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<vw, Dictionary<string, KeyValuePair<ColumnInfo[], List<cSp>>>> tables =
			new System.Runtime.CompilerServices.ConditionalWeakTable<vw, Dictionary<string, KeyValuePair<ColumnInfo[], List<cSp>>>>();
		/// <summary>
		/// A weak table keys the dictionary by connection without keeping the connection alive, so
		/// temporary tables go away with it. Table names are compared case-insensitively.
		/// </summary>
		private Dictionary<string, KeyValuePair<ColumnInfo[], List<cSp>>> Tables { get { return tables.GetValue(connection, c => new Dictionary<string, KeyValuePair<ColumnInfo[], List<cSp>>>(StringComparer.OrdinalIgnoreCase)); } }
		/// <summary>
		/// Re-creating an existing table replaces its columns and drops all of its rows.
		/// </summary>
		public void k(string table, ColumnInfo[] columns) { Tables[table] = new KeyValuePair<ColumnInfo[], List<cSp>>(columns, new List<cSp>()); }
		public void t(string table) { Tables.Remove(table); }
		/// <summary>
		/// LastResultInfo is an ordinary temporary table, so each call also empties its rows.
		/// </summary>
		public void i(ColumnInfo[] columns) { k("LastResultInfo", columns); }
		/// <summary>
		/// Only the table name is looked up; catalog and schema play no part. Null means no such
		/// table.
		/// </summary>
		public ColumnInfo[] g(string catalog, string schema, string table) { KeyValuePair<ColumnInfo[], List<cSp>> entry; return Tables.TryGetValue(table, out entry) ? entry.Key : null; }
		public void b(string table, cSp row) {
			KeyValuePair<ColumnInfo[], List<cSp>> entry;
			// Rows can only be added after k has created the table.
			if (!Tables.TryGetValue(table, out entry)) throw new mw("TableNotFound", "No temporary table " + table + ".");
			// The stored row is a fresh cSp filled by FG, not the caller's instance.
			cSp copy = new cSp();
			copy.FG(row);
			entry.Value.Add(copy);
		}
		/// <summary>
		/// A snapshot array is returned, and an unknown table gives an empty array rather than
		/// null.
		/// </summary>
		public cSp[] o(string table) { KeyValuePair<ColumnInfo[], List<cSp>> entry; return Tables.TryGetValue(table, out entry) ? entry.Value.ToArray() : new cSp[0]; }
	}

	/// <summary>Marker of the engine connection kind (vw.XQ).</summary>
	internal class Qx {}

	/// <summary>Utilities of the provider (named by its using lines).</summary>
	internal static class Jhe {}

	/// <summary>A file logger of the connection: writes each line to the log file.</summary>
	internal class SQ : ILogger {
		private string target;
		private int verbosity;
		public SQ(string target, int verbosity) { this.target = target; this.verbosity = verbosity; }
		public void Log(int level, string category, string message) { Log(level, category, message, null); }
		public void Log(int level, string category, string message, string[] arguments) {
			// Nothing is written without a target or for levels above the verbosity.
			if (po.eX(target) || level > verbosity) return;
			// Only IOException is caught, so a failed write is dropped. A format error in message
			// with arguments still throws.
			try { File.AppendAllText(target, (arguments == null ? message : string.Format(message, arguments)) + Environment.NewLine); } catch (IOException) {}
		}
		public void k() {}
	}

	/// <summary>The log file of a connection (Logfile, Verbosity, MaxLogFileSize).</summary>
	internal class Jd {
		private string file;
		private int verbosity;
		public static Jd t(string file, int verbosity, string maxSize) { Jd log = new Jd(); log.file = file; log.verbosity = verbosity; return log; }
		/// <summary>
		/// Verbosity 3 is the default level for a log made from a file name alone.
		/// </summary>
		public static Jd s(string file) { return t(file, 3, null); }
		public void b(mH sink) {}
		public string U() { return file; }
		public void o(int level, string message) { new SQ(file, verbosity).Log(level, "", message); }
	}

	/// <summary>Facts about the cache database.</summary>
	internal class fH {
		public int V = 128;
		public bool i;
		public int P = 1;
		public bool J;
		public bool o;
		public bool y;
		public bool avw;
		public static fH f(string connectionString) { return new fH(); }
	}

	/// <summary>The factory of cache databases: no cache database is served here.</summary>
	internal class HS {
		public HS(ILogger logger) {}
		/// <summary>
		/// Any request for a cache database fails with CacheException, whatever the driver.
		/// </summary>
		public IDataAccess s(string driver, crt options) { throw new mw("CacheException", "No cache database is available: " + driver); }
		public IDataAccess M(string driver, crt options) { return s(driver, options); }
		public void o() {}
	}

	/// <summary>
	/// The metadata cache of a connection: catalogs, schemas, tables/views, columns, indexes,
	/// procedures and their parameters. q(bool) turns it on (after the properties are loaded).
	/// </summary>
	internal class Qa {
		private static readonly cJJ<string, object> locks = new cJJ<string, object>();
		private vw connection;
		private bool enabled;
		private string[] catalogs;
		private Dictionary<string, object> entries = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public Qa(vw connection) { this.connection = connection; }
		/// <summary>
		/// One lock object is shared process-wide per name. Null counts as "" and case is ignored,
		/// so "Acc" and "ACC" share a lock. Holding locks makes the lookup and creation atomic.
		/// </summary>
		public static object g(string name) {
			lock (locks) {
				string key = (name ?? "").ToLowerInvariant();
				object value = locks.U(key);
				if (value == null) { value = new object(); locks.P(key, value); }
				return value;
			}
		}
		/// <summary>
		/// For example, Key("columns", "cat", "dbo", "Account") gives "columns:cat|dbo|Account".
		/// Null parts become empty, and entries compare case-insensitively.
		/// </summary>
		private static string Key(string kind, params string[] parts) { return kind + ":" + string.Join("|", parts); }
		private static string Key(string kind, SqlTable table) { return Key(kind, table.GetCatalog(), table.GetSchema(), table.GetName()); }
		/// <summary>
		/// While disabled, every lookup misses and Put stores nothing. Turning the cache off does
		/// not clear it, so earlier entries reappear when it is turned back on.
		/// </summary>
		private T Get<T>(string key) where T : class { object value; return enabled && entries.TryGetValue(key, out value) ? value as T : null; }
		private void Put(string key, object value) { if (enabled) entries[key] = value; }

		public void q() {}
		public void q(bool value) { enabled = value; }
		public string[] N() { return enabled ? catalogs : null; }
		public void v(string[] value) { if (enabled) catalogs = value; }
		public SchemaInfo[] y(string catalog) { return Get<SchemaInfo[]>(Key("schemas", catalog)); }
		public void x(string catalog, SchemaInfo[] schemas) { Put(Key("schemas", catalog), schemas); }
		/// <summary>
		/// Keying on type.name ("TABLE" or "VIEW") keeps table lists and view lists apart for the
		/// same schema.
		/// </summary>
		public TableInfo[] J(SchemaInfo schema, string table, Gp type) { return Get<TableInfo[]>(Key(type.name, schema.GetCatalogName(), schema.GetSchemaName(), table)); }
		public void Q(string catalog, string schema, string table, TableInfo[] tables, Gp type) { Put(Key(type.name, catalog, schema, table), tables); }
		public ColumnInfo[] c(SqlTable table) { return Get<ColumnInfo[]>(Key("columns", table)); }
		public void i(SqlTable table, ColumnInfo[] columns) { Put(Key("columns", table), columns); }
		public IndexInfo[] s(SqlTable table) { return Get<IndexInfo[]>(Key("indexes", table)); }
		public void g(SqlTable table, IndexInfo[] indexes) { Put(Key("indexes", table), indexes); }
		public SpParameterInfo[] h(SqlTable table) { return Get<SpParameterInfo[]>(Key("parameters", table)); }
		public void b(SqlTable table, SpParameterInfo[] parameters) { Put(Key("parameters", table), parameters); }
		public SpInfo[] q(SchemaInfo schema, string procedure) { return Get<SpInfo[]>(Key("procedures", schema.GetCatalogName(), schema.GetSchemaName(), procedure)); }
		public void I(string catalog, string schema, string procedure, SpInfo[] procedures) { Put(Key("procedures", catalog, schema, procedure), procedures); }
		/// <summary>The cache database driver and connection (CacheProvider, CacheConnection).</summary>
		public string v() { return connection.GetConnectionProperty("cacheprovider"); }
		public string y() { return connection.GetConnectionProperty("cacheconnection"); }
		/// <summary>The cache location.</summary>
		public string l() { return connection.GetConnectionProperty("cachelocation"); }
		/// <summary>
		/// e also forgets the catalog list; i keeps it.
		/// </summary>
		public void e() { entries.Clear(); catalogs = null; }
		public void i() { entries.Clear(); }
		public void d() {}
	}

	/// <summary>A list of tables: t/o/k are catalog/schema/name of an entry, e/l find one by name.</summary>
	internal class br {
		private List<TableInfo> items = new List<TableInfo>();
		public br() {}
		public br(TableInfo[] tables) { if (tables != null) items.AddRange(tables); }
		public void s(br other) { items.AddRange(other.items); }
		/// <summary>
		/// Sorting is by table name only, case-insensitive; List.Sort is unstable, so equal names
		/// may change order.
		/// </summary>
		public void s() { items.Sort((a, b) => string.Compare(a.GetTableName(), b.GetTableName(), StringComparison.OrdinalIgnoreCase)); }
		public int M() { return items.Count; }
		public string t(int i) { return items[i].GetCatalogName(); }
		public string o(int i) { return items[i].GetSchemaName(); }
		public string k(int i) { return items[i].GetTableName(); }
		public TableInfo w(int i) { return items[i]; }
		public bool e(string name) { return l(name) != null; }
		public TableInfo l(string name) { return items.Find(t => string.Equals(t.GetTableName(), name, StringComparison.OrdinalIgnoreCase)); }
		/// <summary>
		/// Only the name is matched; catalog and schema play no part. The result is -1 when there
		/// is no match.
		/// </summary>
		public int y(string catalog, string schema, string name) { return items.FindIndex(t => string.Equals(t.GetTableName(), name, StringComparison.OrdinalIgnoreCase)); }
		public void f(TableInfo table) { items.Add(table); }
		public TableInfo[] f() { return items.ToArray(); }
		/// <summary>Keeps the entries whose part (CatalogName, SchemaName, TableName) matches the pattern.</summary>
		public void f(int kind, string pattern, string part) {
			// The regex is built even when kind is not 1, so an invalid pattern throws
			// ArgumentException for every kind. Entries with a null part are always dropped.
			Regex match = new Regex(pattern, RegexOptions.IgnoreCase);
			items = items.FindAll(t => {
				string value = part == "CatalogName" ? t.GetCatalogName() : part == "SchemaName" ? t.GetSchemaName() : t.GetTableName();
				// Kind 1 uses the pattern as given; 2 drops a trailing $, 3 a leading ^, and any
				// other kind drops both. For example, "^Acc$" with kind 2 becomes "^Acc" and
				// matches "Account".
				return value != null && (kind == 1 ? match.IsMatch(value) : kind == 2 ? new Regex(pattern.TrimEnd('$'), RegexOptions.IgnoreCase).IsMatch(value) : kind == 3 ? new Regex(pattern.TrimStart('^'), RegexOptions.IgnoreCase).IsMatch(value) : new Regex(pattern.TrimStart('^').TrimEnd('$'), RegexOptions.IgnoreCase).IsMatch(value));
			});
		}
	}

	/// <summary>A list of columns: A/r find by name (or alias), f adds, h those of a table.</summary>
	internal class Sc {
		private List<ColumnInfo> items = new List<ColumnInfo>();
		public Sc() {}
		public Sc(ColumnInfo[] columns) { if (columns != null) items.AddRange(columns); }
		public void s(Sc other) { items.AddRange(other.items); }
		public int M() { return items.Count; }
		public ColumnInfo d(int i) { return items[i]; }
		public ColumnInfo w(int i) { return items[i]; }
		public void f(ColumnInfo column) { items.Add(column); }
		public bool A(string name, string alias) { return r(name, alias) != null; }
		public ColumnInfo r(string name, string alias) {
			// The first column matching the name, or the alias when one is given, wins. Both
			// comparisons ignore case.
			return items.Find(c => string.Equals(c.GetColumnName(), name, StringComparison.OrdinalIgnoreCase) || (alias != null && string.Equals(c.GetColumnAlias(), alias, StringComparison.OrdinalIgnoreCase)));
		}
		/// <summary>The columns of a table, pseudo columns kept when asked.</summary>
		public Sc h(string table, bool onlyVisible, string pseudoColumns) {
			Sc result = new Sc();
			// Only the hidden flag filters here. With onlyVisible false, every column is copied.
			foreach (ColumnInfo column in items)
				if (!onlyVisible || !column.GetIsHidden()) result.f(column);
			return result;
		}
	}

	/// <summary>A list of procedures: s/o/U are catalog/schema/name, s() sorts.</summary>
	internal class bx {
		private List<SpInfo> items = new List<SpInfo>();
		public bx(SpInfo[] procedures) { if (procedures != null) items.AddRange(procedures); }
		public int M() { return items.Count; }
		public string s(int i) { return items[i].GetCatalogName(); }
		public string o(int i) { return items[i].GetSchemaName(); }
		public string U(int i) { return items[i].GetProcedureName(); }
		public void s() { items.Sort((a, b) => string.Compare(a.GetProcedureName(), b.GetProcedureName(), StringComparison.OrdinalIgnoreCase)); }
	}

	/// <summary>A list of procedure parameters.</summary>
	internal class bv {
		private List<SpParameterInfo> items = new List<SpParameterInfo>();
		public bv() {}
		public bv(SpParameterInfo[] parameters) { if (parameters != null) items.AddRange(parameters); }
		public void s(bv other) { items.AddRange(other.items); }
	}

	/// <summary>A list of indexes.</summary>
	internal class te {
		private List<IndexInfo> items = new List<IndexInfo>();
		public te() {}
		public te(IndexInfo[] indexes) { if (indexes != null) items.AddRange(indexes); }
		public void s(te other) { items.AddRange(other.items); }
		public void s() {}
	}

	/// <summary>The key and reference columns of a table.</summary>
	internal class rJ {
		private ccY<ColumnInfo> columns = new ccY<ColumnInfo>();
		public rJ(ColumnInfo[] keys) { if (keys != null) columns.AddRange(keys); }
		public ccY<ColumnInfo> h() { return columns; }
	}

	/// <summary>Function resolver of a connection: registered functions (l) and the server-side ones of the options.</summary>
	internal class ti : IFunctionResolver {
		private Dictionary<string, IFunction> functions = new Dictionary<string, IFunction>(StringComparer.OrdinalIgnoreCase);
		private bool allowCustom;
		/// <summary>
		/// Registering a name again replaces the earlier function; names ignore case.
		/// </summary>
		public void l(IFunction function) { functions[function.GetName()] = function; }
		public void b(bool allow) { allowCustom = allow; }
		public bool IsServerSideFunction(string tableName, SqlFormulaColumn column) {
			// A column counts as server-side when crd.P matches its name with any name in Jce.a.
			foreach (string name in Jce.a) if (crd.P(name, column.GetColumnName())) return true;
			return false;
		}
		public IFunction ResolveFunction(SqlFormulaColumn column) { return GetRegisteredFunction(column.GetColumnName(), 0); }
		public IFunction ResolveFunction(string name) { return GetRegisteredFunction(name, 0); }
		public IFunction GetRegisteredFunction(string name, int mode) { IFunction function; return name != null && functions.TryGetValue(name, out function) ? function : null; }
		public void Register(IFunction function) { l(function); }
	}

	/// <summary>
	/// Query evaluation of the engine: which parts of a SELECT the source runs. The checks (Tm, TT,
	/// TQ, TG) say whether a column, join or expression goes to the source; TY marks one that does not.
	/// </summary>
	internal class tu : IQueryEvaluation {
		/// <summary>The SQL capability criteria of the options.</summary>
		public static readonly string K = "SELECT,WHERE,ORDERBY,LIMIT,OFFSET,GROUPBY,JOIN";
		protected internal IDataConnection arh;
		private bool partial;
		public static IQueryEvaluation TI(IQueryEvaluation configured) { return configured; }
		public IDataConnection GetConnection() { return arh; }
		public void SetConnection(IDataConnection connection) { arh = connection; }
		/// <summary>
		/// Any check that sets this makes the whole query partial until the next CanExecute.
		/// </summary>
		protected internal void TY(object element) { partial = true; }
		protected internal virtual bool Tm(SqlColumn column) { return true; }
		protected internal virtual bool TT(SqlJoin join) { return true; }
		protected internal virtual bool TQ(SqlExpression expression) { return true; }
		protected internal virtual bool TG(SqlExpression expression) { return true; }
		protected internal virtual IQueryEvaluationResult TX(SqlQueryStatement statement) { return new Result(null, partial); }
		public IQueryEvaluationResult CanExecute(SQLQuery query) {
			// partial is instance state, so one instance evaluates one query at a time.
			partial = false;
			SqlQueryStatement statement = query.GetQuery().GetSelect();
			// A statement that is not a SELECT is answered as fully executable.
			if (statement == null) return new Result(query, false);
			IQueryEvaluationResult result = TX(statement);
			// The answer comes from the partial flag that the checks set through TY while TX ran.
			return new Result(query, partial);
		}
		private sealed class Result : IQueryEvaluationResult {
			private SQLQuery query;
			private bool partial;
			public Result(SQLQuery query, bool partial) { this.query = query; this.partial = partial; }
			public SQLQuery GetExecutableQuery() { return query; }
			public ResultInfo GetResultInfo() { return partial ? ResultInfo.Partial : ResultInfo.Full; }
		}
	}
}

namespace rfo170L {
	/// <summary>Markers of the engine connection (vw).</summary>
	internal interface vv {}
	internal interface vQ {}
}
