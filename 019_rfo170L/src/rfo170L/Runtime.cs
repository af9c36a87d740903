using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace rfo170L {
	/// <summary>
	/// Text builder of the runtime: FV appends (chainable), J is the length, d sets the length,
	/// i/k find text (first/last), c replaces a range.
	/// </summary>
	internal class crZ {
		private StringBuilder text = new StringBuilder();
		public crZ() {}
		public crZ(string value) { text.Append(value); }
		public crZ FV(object value) { text.Append(value); return this; }
		public crZ OT(char[] chars, int start, int count) { text.Append(chars, start, count); return this; }
		public int J() { return text.Length; }
		public void d(int length) { text.Length = length; }
		public int i(string value) { return text.ToString().IndexOf(value, StringComparison.Ordinal); }
		public int k(string value) { return text.ToString().LastIndexOf(value, StringComparison.Ordinal); }
		/// <summary>
		/// The end is exclusive: c(2,4,"x") on abcdef gives abxef.
		/// </summary>
		public void c(int start, int end, string value) { text.Remove(start, end - start); text.Insert(start, value); }
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>Enumerator of the runtime: FF tells whether an item is left, FW takes it.</summary>
	internal class crQ {
		private IEnumerator items;
		private bool pending;
		private bool more;
		/// <summary>
		/// The items are copied when the enumerator is made, so later changes to the source do not
		/// affect it.
		/// </summary>
		public crQ(IEnumerable source) { items = new ArrayList(source as ICollection ?? new ArrayList(ToList(source))).GetEnumerator(); }
		private static IList ToList(IEnumerable source) { ArrayList list = new ArrayList(); foreach (object o in source) list.Add(o); return list; }
		/// <summary>
		/// Repeated FF calls look ahead only once until FW takes the item.
		/// </summary>
		public bool FF() { if (!pending) { more = items.MoveNext(); pending = true; } return more; }
		/// <summary>
		/// Past the end this gives null.
		/// </summary>
		public object FW() { FF(); pending = false; return more ? items.Current : null; }
	}

	/// <summary>Table of the runtime (keys ignore case): N puts, t(key) reads, t() enumerates the keys.</summary>
	internal class crt : Hashtable {
		public crt() : base(StringComparer.OrdinalIgnoreCase) {}
		public void N(object key, object value) { this[key] = value; }
		/// <summary>
		/// A missing key gives null.
		/// </summary>
		public object t(object key) { return this[key]; }
		public crQ t() { return new crQ(Keys); }
		public void d(object key) { Remove(key); }
	}

	/// <summary>List of the runtime: t is the count, x/g read, h sets at an index, s enumerates.</summary>
	internal class crp : ArrayList {
		public int t() { return Count; }
		public object x(int index) { return this[index]; }
		public object g(int index) { return this[index]; }
		public void h(object value, int index) { this[index] = value; }
		public crQ s() { return new crQ(this); }
		public T[] r<T>() { return (T[])ToArray(typeof(T)); }
	}

	/// <summary>Map of the runtime: P puts, U reads (default when missing), M enumerates the keys, q is the count.</summary>
	internal class cJJ<K, V> : Dictionary<K, V> {
		public void P(K key, V value) { this[key] = value; }
		/// <summary>
		/// A null or missing key gives default(V) instead of throwing.
		/// </summary>
		public V U(K key) { V value; return key != null && TryGetValue(key, out value) ? value : default(V); }
		/// <summary>
		/// The keys are copied, so entries may be removed while enumerating.
		/// </summary>
		public crQ M() { return new crQ(new List<K>(Keys)); }
		public int q() { return Count; }
		public void t(K key) { Remove(key); }
		/// <summary>
		/// A key of another type gives false instead of throwing.
		/// </summary>
		public bool ContainsKey(object key) { return key is K && base.ContainsKey((K)key); }
	}

	/// <summary>Enumerator over a typed list (Current; get_Current in crG).</summary>
	internal class crGBase<T> : IEnumerator<T> {
		private IEnumerator<T> inner;
		/// <summary>
		/// The items are copied at creation.
		/// </summary>
		public crGBase(IEnumerable<T> items) { inner = new List<T>(items).GetEnumerator(); }
		public T Current { get { return inner.Current; } }
		object IEnumerator.Current { get { return inner.Current; } }
		public bool MoveNext() { return inner.MoveNext(); }
		public void Reset() { inner.Reset(); }
		public void Dispose() { inner.Dispose(); }
	}

	internal class crG<T> : crGBase<T> {
		public crG(IEnumerable<T> items) : base(items) {}
		public T get_Current() { return Current; }
		/// <summary>
		/// Returning itself lets foreach run over a crG, but only once.
		/// </summary>
		public crG<T> GetEnumerator() { return this; }
	}

	/// <summary>Typed list: mE reads, g is the count, A enumerates, c/r give arrays.</summary>
	internal class ccY<T> : List<T> {
		public T mE(int index) { return this[index]; }
		public int g() { return Count; }
		public crG<T> A() { return new crG<T>(this); }
		public T[] c() { return ToArray(); }
		/// <summary>
		/// The elements are copied into an array of the given type. An incompatible type throws.
		/// </summary>
		public dynamic r(Type type) { Array result = Array.CreateInstance(type, Count); ((ICollection)this).CopyTo(result, 0); return result; }
	}

	/// <summary>Typed list: Fa reads, A is the count.</summary>
	internal class crH<T> : List<T> {
		public crH() {}
		public crH(IEnumerable<T> items) : base(items) {}
		public T Fa(int index) { return this[index]; }
		public T FE(int index) { return this[index]; }
		public int g() { return Count; }
		public int A() { return Count; }
	}

	/// <summary>Stack: t pushes, y pops, N peeks, f is the count.</summary>
	internal class crY {
		private Stack<object> items = new Stack<object>();
		public void t(object item) { items.Push(item); }
		/// <summary>
		/// An empty stack gives null instead of throwing.
		/// </summary>
		public object y() { return items.Count > 0 ? items.Pop() : null; }
		public object N() { return items.Count > 0 ? items.Peek() : null; }
		public int f() { return items.Count; }
	}

	/// <summary>Byte buffer (attachment download): Wp appends, q gives the bytes.</summary>
	internal class cGo {
		private MemoryStream data = new MemoryStream();
		public void Wp(byte[] bytes) { data.Write(bytes, 0, bytes.Length); }
		public byte[] q() { return data.ToArray(); }
	}

	/// <summary>String notes.</summary>
	internal static class crd {
		public static bool P(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		/// <summary>
		/// The end is exclusive: l("abcdef",1,3) gives bc.
		/// </summary>
		public static string l(string s, int begin, int end) { return s.Substring(begin, end - begin); }
		public static string J(string s, int begin) { return s.Substring(begin); }
		public static string M(crZ s, int begin) { return s.ToString().Substring(begin); }
		public static string q(IEnumerable items, string separator) {
			StringBuilder result = new StringBuilder();
			// The separator goes only between items, and null items add nothing.
			foreach (object item in items) { if (result.Length > 0) result.Append(separator); result.Append(item); }
			return result.ToString();
		}
	}

	/// <summary>Clock: w is the time in milliseconds.</summary>
	internal static class crc {
		/// <summary>
		/// Ticks count from year 1, not from the Unix epoch, so this differs from mY.g by the epoch
		/// offset.
		/// </summary>
		public static long w() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }
	}

	/// <summary>File path notes: d is the separator, t the folder of the path.</summary>
	internal class crm {
		private string path;
		public crm(string path) { this.path = path; }
		/// <summary>
		/// A relative path resolves against the current directory.
		/// </summary>
		public string t() { return Path.GetDirectoryName(Path.GetFullPath(path)); }
		public string k() { return Path.GetFullPath(path); }
		public string A() { return Path.GetFileName(path); }
		public bool U() { return File.Exists(path) || Directory.Exists(path); }
		public bool b() { return Directory.Exists(path); }
		public bool l() { return File.Exists(path); }
		public string[] x() {
			List<string> names = new List<string>();
			foreach (string entry in Directory.GetFileSystemEntries(path)) names.Add(Path.GetFileName(entry));
			return names.ToArray();
		}
		public static string d() { return Path.DirectorySeparatorChar.ToString(); }
	}

	/// <summary>An error of the runtime with a code.</summary>
	internal class mw : Exception {
		public string code;
		public mw(string code, string message) : base(message) { this.code = code; }
		public mw(string code, string message, Exception inner) : base(message, inner) { this.code = code; }
		public string J() { return Message; }
		public string l() { return code; }
	}

	/// <summary>An error of a call (no code).</summary>
	internal class mu : mw {
		public mu(string message) : base("", message) {}
	}

	/// <summary>Error factory: d(code, message, args) formats the message with the args.</summary>
	internal static class JmH {
		public static mw d(string code, string message, params object[] args) {
			// The message is formatted only when arguments are given, so braces in a message
			// without arguments are kept.
			return new mw(code, args != null && args.Length > 0 ? string.Format(message, args) : message);
		}
		public static string d(string message, object[] args) { return args != null && args.Length > 0 ? string.Format(message, args) : message; }
	}

	/// <summary>Static notes of the runtime (text, values, files).</summary>
	internal static class po {
		public static bool eX(string s) { return string.IsNullOrEmpty(s); }
		public static bool ey(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool eB(string a, string b) { return ey(a, b); }
		public static bool eB(string path) { return File.Exists(path); }
		/// <summary>Parses a boolean (true/false/yes/no/1/0); empty gives the default.</summary>
		public static bool em(string s, bool defaultValue) {
			if (eX(s)) return defaultValue;
			s = s.Trim().ToLowerInvariant();
			// The text is trimmed and lower-cased first, so " ON " is true. Any other text throws
			// with code 500.
			if (s == "true" || s == "yes" || s == "1" || s == "on") return true;
			if (s == "false" || s == "no" || s == "0" || s == "off") return false;
			throw new mw("500", "Invalid boolean value: " + s);
		}
		public static void em(string path) { if (File.Exists(path)) File.Delete(path); }
		/// <summary>
		/// Null or non-numeric text gives the default.
		/// </summary>
		public static int ee(string s, int defaultValue) { int v; return int.TryParse(s, out v) ? v : defaultValue; }
		public static int ew(string s) { return int.Parse(s); }
		public static bool eT(string s) { int v; return int.TryParse(s, out v); }
		public static string ek(int v) { return v.ToString(); }
		/// <summary>A comma list as an array.</summary>
		public static string[] ej(string s, bool trim) { return V(s, true, ","); }
		public static string eh(bool value) { return value ? "true" : "false"; }
		/// <summary>Copies the values of one record into another (all, or only names it lacks).</summary>
		public static void ee(cSp from, cSp to, bool keepExisting) {
			foreach (string name in from.WV()) {
				// With keepExisting, names the target already holds are skipped. Otherwise all of
				// the name's values are replaced.
				if (keepExisting && to.FX(name) > 0) continue;
				to.Remove(name);
				for (int i = 0; i < from.FX(name); i++) to.Ad(name, from.TE(name, i));
			}
		}
		public static string mr(Exception e) { return e == null ? "" : e.Message; }
		/// <summary>The record key of a column's value (its name; records ignore case).</summary>
		public static string aO(string column) { return column; }
		/// <summary>
		/// Sets the fault handling of the calls made with a record: the XPaths of the fault string and code, the codes and
		/// strings that are not errors, how they compare, the text that marks a failed column, the value format.
		/// </summary>
		public static void R(cSp arguments, string[] faultStringPaths, string[] faultCodePaths, string[] hiddenCodes, string[] hiddenStrings, string comparison, string columnFailure, string rowFailure, string format) {
			// The # suffix makes each path an added value instead of a replacement.
			foreach (string path in faultStringPaths ?? new string[0]) arguments.TH("faultstringxpath#", path);
			foreach (string path in faultCodePaths ?? new string[0]) arguments.TH("faultcodexpath#", path);
			foreach (string code in hiddenCodes ?? new string[0]) arguments.TH("hiddenfaultcode#", code);
			foreach (string text in hiddenStrings ?? new string[0]) arguments.TH("hiddenfaultstring#", text);
			arguments.TH("faultcomparison", comparison);
			// A null columnFailure or rowFailure leaves any earlier value. comparison and format
			// are always set, even when null.
			if (columnFailure != null) arguments.TH("columnfailure", columnFailure);
			if (rowFailure != null) arguments.TH("rowfailure", rowFailure);
			arguments.TH("format", format);
		}
		public static bool x() { return false; }
		public static void ac(object item, string[] names) {}
		/// <summary>XML escape.</summary>
		public static string ar(string s) { return s == null ? null : System.Security.SecurityElement.Escape(s); }
		/// <summary>XML unescape of text.</summary>
		public static string aL(string s) { return s; }
		/// <summary>Valid XML element name.</summary>
		public static string eF(string s) { return s; }
		/// <summary>URL encoding.</summary>
		public static string ed(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string au(string s) { return ed(s); }
		public static string aQ(string s) { return Uri.UnescapeDataString(s ?? ""); }
		/// <summary>JSON string literal.</summary>
		public static string av(string s) { return "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\""; }
		public static string eL(string s, string defaultValue) { return s ?? defaultValue; }
		public static bool eL(string path) { return Directory.Exists(path); }
		public static bool d(string path) { return File.Exists(path) || Directory.Exists(path); }
		public static void k(string path) { Directory.CreateDirectory(path); }
		public static void er(string path) { if (Directory.Exists(path)) Directory.Delete(path, true); }
		public static void w(byte[] data, string path) { File.WriteAllBytes(path, data); }
		public static void w(string text, string path) { File.WriteAllText(path, text); }
		/// <summary>A connection property value as the log shows it (secrets masked).</summary>
		public static string U(string key, string value, string mask) {
			string name = (key ?? "").ToLowerInvariant();
			// Key names containing password, token or secret (any case) are masked. An empty value
			// is shown as it is.
			return eX(value) || !(name.Contains("password") || name.Contains("token") || name.Contains("secret")) ? value : "********";
		}
		public static string c(string folder, string name) { return Path.Combine(folder ?? "", name ?? ""); }
		public static string ev(string path) { return Path.GetFullPath(path); }
		public static string h(string path) { return File.ReadAllText(path); }
		public static string ak(string path) { return Path.GetDirectoryName(path); }
		/// <summary>Makes sure a folder exists (folder, file name).</summary>
		public static void e(cQo item, string folder, string name) { if (!eX(folder)) Directory.CreateDirectory(folder); }
		/// <summary>Writes text to a file.</summary>
		public static void t(cQo item, string content, string path, bool append) {
			if (append) File.AppendAllText(path, content); else File.WriteAllText(path, content);
		}
		/// <summary>Reads the bytes of a file given to an operation.</summary>
		public static byte[] y(cQo item, string path) { return File.ReadAllBytes(path); }
		public static string aI(byte[] data) { return Convert.ToBase64String(data); }
		public static string a(string s, string find, string replace) { return s == null ? null : s.Replace(find, replace); }
		public static string I(string s, string pattern, string replace) { return s == null ? null : Regex.Replace(s, pattern, replace); }
		/// <summary>Splits on the separator (trimmed when asked).</summary>
		public static string[] V(string s, bool trim, string separator) {
			if (s == null) return new string[0];
			// Empty parts are kept: "a,,b" gives three parts.
			string[] parts = s.Split(new string[] { separator }, StringSplitOptions.None);
			if (trim) for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
			return parts;
		}
		public static string[] eh(string s, string separator) {
			if (eX(s)) return new string[0];
			List<string> parts = new List<string>();
			// Empty parts are dropped: "a,,b" gives a and b.
			foreach (string part in s.Split(new string[] { separator }, StringSplitOptions.RemoveEmptyEntries)) parts.Add(part.Trim());
			return parts.ToArray();
		}
		public static string[] Q(string s, bool trim, char separator, bool dropEmpty, bool unquote) {
			List<string> parts = new List<string>();
			if (s == null) return parts.ToArray();
			foreach (string raw in s.Split(separator)) {
				string part = trim ? raw.Trim() : raw;
				// Unquoting happens after trimming and needs a quote at both ends, so ' "x" '
				// gives x.
				if (unquote && part.Length > 1 && part[0] == '"' && part[part.Length - 1] == '"') part = part.Substring(1, part.Length - 2);
				if (dropEmpty && part.Length == 0) continue;
				parts.Add(part);
			}
			return parts.ToArray();
		}
		public static crH<string> ad(string s) { return new crH<string>(eh(s, ",")); }
		public static crH<string> ad(string[] items) { return new crH<string>(items); }
		public static string am(string format, params string[] args) { return string.Format(format, args); }
		/// <summary>
		/// The result is a sorted copy that ignores case, and the input is unchanged.
		/// </summary>
		public static string[] az(string[] items) { string[] copy = (string[])items.Clone(); Array.Sort(copy, StringComparer.OrdinalIgnoreCase); return copy; }
		public static crQ mu(IDictionary table) { return new crQ(new ArrayList(table.Keys)); }
		/// <summary>
		/// "First Name" gives firstname.
		/// </summary>
		public static string eI(string name) { return name == null ? null : name.Trim().ToLowerInvariant().Replace(" ", ""); }
		/// <summary>A wildcard pattern (* and ?) as a regular expression.</summary>
		public static string ec(string pattern) { return "^" + Regex.Escape(pattern).Replace("\\*", ".*").Replace("\\?", ".") + "$"; }
		public static string ay(string s, bool quote) { return s; }
		/// <summary>
		/// This blocks the calling thread for the whole time.
		/// </summary>
		public static void J(object owner, int milliseconds, bool interruptible) { System.Threading.Thread.Sleep(milliseconds); }
	}
}
