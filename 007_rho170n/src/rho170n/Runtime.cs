using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using EvdeFen.ApacheHBase;
using EvdeFen.Sql;
using System.Data.CData.ApacheHBase;

namespace rho170n
{
	/// <summary>An operation of the registry: j gives its rsb:info, t runs it in a context.</summary>
	internal interface Ik
	{
		string j();
		void t(IqM c);
	}

	/// <summary>Takes the rows an operation run through IqM.rK pushes.</summary>
	internal interface Pb
	{
		void lD(Isu row);
	}

	/// <summary>
	/// An item of named, multi-valued attributes (inputs and output rows of the operations):
	/// Hf first value, pG set, pD add, Ht count, pU i-th value, HV names, HU clear, Hi remove by
	/// pattern. Names ignore case.
	/// </summary>
	internal class Isu : IHqElement
	{
		private readonly List<string> names = new List<string>();
		/// <summary>
		/// names keeps the first spelling in insertion order for HV. The dictionary ignores case,
		/// so "Foo" and "FOO" share one list.
		/// </summary>
		private readonly Dictionary<string, List<string>> values = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);

		public string Hf(string name)
		{
			List<string> list;
			// A null name returns null here, while Ht and pU throw on it through the dictionary.
			return name != null && values.TryGetValue(name, out list) && list.Count > 0 ? list[0] : null;
		}

		public void pG(string name, string value)
		{
			List<string> list = Values(name);
			// Every earlier value is dropped, leaving exactly one.
			list.Clear();
			list.Add(value);
		}

		public void pD(string name, string value) { Values(name).Add(value); }

		public int Ht(string name)
		{
			List<string> list;
			return values.TryGetValue(name, out list) ? list.Count : 0;
		}

		public string pU(string name, int index)
		{
			List<string> list;
			// An index past the end returns null. A negative one throws.
			return values.TryGetValue(name, out list) && index < list.Count ? list[index] : null;
		}

		public string[] HV() { return names.ToArray(); }

		/// <summary>Removes every attribute.</summary>
		public void HU(bool clear)
		{
			// HU(false) leaves everything in place.
			if (!clear)
				return;
			names.Clear();
			values.Clear();
		}

		/// <summary>Removes the attributes matching a pattern ("*" all, "x*" a prefix).</summary>
		public void Hi(string pattern)
		{
			// Only a trailing "*" is a wildcard: "*" alone is an empty prefix and removes every
			// name. Any other pattern must match a whole name, ignoring case.
			string prefix = pattern.EndsWith("*") ? pattern.Substring(0, pattern.Length - 1) : null;
			foreach (string name in names.ToArray())
			{
				if (prefix != null ? name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) : Ild.A(name, pattern))
				{
					names.Remove(name);
					values.Remove(name);
				}
			}
		}

		private List<string> Values(string name)
		{
			List<string> list;
			if (!values.TryGetValue(name, out list))
			{
				list = new List<string>();
				values[name] = list;
				names.Add(name);
			}
			return list;
		}

		public string GetPropertyString(string name) { return Hf(name); }
		public void SetProperty(string name, string value) { pG(name, value); }
		public void AddProperty(string name, string value) { pD(name, value); }
	}

	/// <summary>
	/// The context an operation runs in: its input (Hl), its output row (Hp, lz) and where pushed
	/// rows go (Hc): to a handler (rK), else into the results (pl). It also carries the
	/// connection, the statement and its parameters for GaJ.
	/// </summary>
	internal class IqM
	{
		private readonly Isu input;
		private readonly Isu output;
		private readonly Pb handler;
		internal readonly List<Isu> results = new List<Isu>();
		internal ApacheHBaseConnection connection;
		internal SqlParser statement;
		internal QueryParameterCollection parameters;

		internal IqM(Isu input, Isu output, Pb handler)
		{
			this.input = input;
			this.output = output ?? new Isu();
			this.handler = handler;
		}

		public Isu Hl() { return input; }
		public string Hl(string name) { return input.Hf(name); }
		public int HS(string name) { return input.Ht(name); }
		public string ly(string name, int index) { return input.pU(name, index); }
		public Isu Hp() { return output; }
		public void lz(string name, string value) { output.pG(name, value); }
		public Isu HN() { return new Isu(); }

		/// <summary>Pushes the output row and starts a new one.</summary>
		public void Hc()
		{
			if (handler != null)
			{
				// With a handler, the same output item is passed on each push and not cleared, so
				// the handler must copy what it keeps.
				handler.lD(output);
				return;
			}
			Isu row = new Isu();
			// The row is copied before clearing, because output is reused for the next row.
			RG.a(output, row, true);
			results.Add(row);
			output.HU(true);
		}

		private IqM Sub(Isu subInput, Isu subOutput, Pb subHandler)
		{
			IqM sub = new IqM(subInput, subOutput, subHandler);
			// Sub-contexts share the connection, statement and parameters, but not the input or
			// output rows.
			sub.connection = connection;
			sub.statement = statement;
			sub.parameters = parameters;
			return sub;
		}

		/// <summary>Runs an operation on an input and returns the rows it pushes.</summary>
		public Isu[] pl(Ik operation, Isu subInput)
		{
			IqM sub = Sub(subInput, null, null);
			operation.t(sub);
			// The sub-context has its own output and no handler, so every push lands in its
			// results.
			return sub.results.ToArray();
		}

		/// <summary>Runs an operation on an input; each row it pushes (this context's output row) goes to the handler.</summary>
		public void rK(Ik operation, Isu subInput, Pb rowHandler)
		{
			// The sub-operation fills this context's own output row, and the handler reads it
			// there on each push.
			operation.t(Sub(subInput, output, rowHandler));
		}
	}

	/// <summary>Base of the SQL operations: d takes the context, its input (X), statement (V), connection (q), parameters (bqb) and a filter builder (J).</summary>
	internal abstract class GaJ
	{
		protected internal IqM O;
		protected internal Isu X;
		protected internal SqlParser V;
		protected internal ApacheHBaseConnection q;
		protected internal QueryParameterCollection bqb;
		protected internal EvdeFen.ApacheHBase.Schema.Resolution.Resolvers.ApacheHBaseAttributeBuilder J;

		protected internal void d(IqM context)
		{
			O = context;
			X = context.Hl();
			V = context.statement;
			q = context.connection;
			bqb = context.parameters;
			J = new EvdeFen.ApacheHBase.Schema.Resolution.Resolvers.ApacheHBaseAttributeBuilder();
		}
	}

	/// <summary>A dictionary: b sets, R reads (default when absent), d reads as object, s counts, I iterates the keys.</summary>
	internal class IIH<K, V> : Dictionary<K, V>
	{
		public IIH() { }
		public IIH(IEqualityComparer<K> comparer) : base(comparer) { }
		public void b(K key, V value) { this[key] = value; }
		public V R(K key)
		{
			V value;
			// A null or absent key gives default(V) instead of throwing.
			return key != null && TryGetValue(key, out value) ? value : default(V);
		}
		public object d(K key) { return R(key); }
		public int s() { return Count; }
		/// <summary>
		/// The keys are a snapshot, so the dictionary can change while the iterator runs.
		/// </summary>
		public Ila I() { return new Ila(new List<K>(Keys)); }
	}

	/// <summary>A list: Y counts, WB reads.</summary>
	internal class IIq<T> : List<T>
	{
		public int Y() { return Count; }
		public T WB(int index) { return this[index]; }
	}

	/// <summary>A list: P counts.</summary>
	internal class Ivc<T> : List<T>
	{
		public int P() { return Count; }
	}

	/// <summary>An iterator: xS moves on, xr is the current item.</summary>
	internal class Ila
	{
		private readonly IEnumerator items;
		public Ila(IEnumerable items) { this.items = items.GetEnumerator(); }
		public bool xS() { return items.MoveNext(); }
		public object xr() { return items.Current; }
	}

	/// <summary>Filter attributes of a query (the column names the select list names).</summary>
	internal class Ilk : Hashtable
	{
	}

	/// <summary>String and value helpers of the operations.</summary>
	internal static class RG
	{
		public static bool xW(string value) { return string.IsNullOrEmpty(value); }
		public static string NN(string value, string defaultValue) { return value ?? defaultValue; }

		public static int P(string value, int defaultValue)
		{
			int result;
			// Invariant integer parsing: " 42 " and "-7" parse, while "4.0", "" and out-of-range
			// text give the default.
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static int xA(string value) { return P(value, 0); }

		public static bool Z(string value, bool defaultValue)
		{
			if (xW(value))
				return defaultValue;
			// Unrecognised text such as "maybe" gives the default.
			string v = value.Trim().ToLowerInvariant();
			if (v == "true" || v == "1" || v == "yes" || v == "on")
				return true;
			if (v == "false" || v == "0" || v == "no" || v == "off")
				return false;
			return defaultValue;
		}

		/// <summary>Splits at the separator, trimming the parts; removeEmpty drops empty ones.</summary>
		public static string[] I(string value, bool removeEmpty, string separator)
		{
			if (value == null)
				return new string[0];
			List<string> parts = new List<string>();
			// Example with ",": "a, ,b" gives ["a","b"] when removeEmpty is set and ["a"," ","b"]
			// when it isn't.
			foreach (string part in value.Split(new string[] { separator }, StringSplitOptions.None))
			{
				if (!removeEmpty || part.Trim().Length > 0)
					parts.Add(removeEmpty ? part.Trim() : part);
			}
			return parts.ToArray();
		}

		/// <summary>A sorted copy.</summary>
		public static string[] TW(string[] values)
		{
			string[] sorted = (string[])values.Clone();
			Array.Sort(sorted, StringComparer.OrdinalIgnoreCase);
			return sorted;
		}

		/// <summary>Copies the attributes of one item into another; overwrite replaces values already there.</summary>
		public static void a(Isu from, Isu to, bool overwrite)
		{
			foreach (string name in from.HV())
			{
				if (!overwrite && to.Ht(name) > 0)
					continue;
				// The target's values are removed first, so the copy replaces them rather than
				// appending. The name moves to the end of the target's order.
				to.Hi(name);
				for (int i = 0; i < from.Ht(name); i++)
					to.pD(name, from.pU(name, i));
			}
		}

		public static string TL(Exception e) { return IXM.J(e); }

		/// <summary>Text as base64 of its UTF-8 bytes (the HBase REST forms carry keys, columns and values so).</summary>
		public static string TC(string value) { return Convert.ToBase64String(Encoding.UTF8.GetBytes(value ?? "")); }

		public static string TJ(byte[] data) { return data == null ? "" : Convert.ToBase64String(data); }

		/// <summary>
		/// Null or empty text gives null. Text that isn't base64 throws FormatException.
		/// </summary>
		public static byte[] TR(string base64) { return xW(base64) ? null : Convert.FromBase64String(base64); }
	}

	/// <summary>Case-insensitive comparison.</summary>
	internal static class Ild
	{
		public static bool A(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
	}

	/// <summary>The text of an exception and its causes.</summary>
	internal static class IXM
	{
		public static string J(Exception e)
		{
			string text = e.Message;
			// Only one level of cause is added, and only when the outer message doesn't already
			// contain it.
			if (e.InnerException != null && !text.Contains(e.InnerException.Message))
				text += " " + e.InnerException.Message;
			return text;
		}
	}

	/// <summary>An operation error, naming where it arose.</summary>
	internal class kv : Exception
	{
		internal readonly string source;
		public kv(string source, string message) : base(message) { this.source = source; }
		public string I() { return Message; }
	}

	/// <summary>A query error.</summary>
	internal class kw : Exception
	{
		public kw(string message) : base(message) { }
	}

	/// <summary>A string builder whose xc appends.</summary>
	internal class IlX
	{
		private readonly StringBuilder text = new StringBuilder();
		public IlX xc(string value)
		{
			text.Append(value);
			return this;
		}
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>The kinds of a JSON value GR writes.</summary>
	internal enum Iu
	{
		String,
		Number
	}

	/// <summary>The default (first) member of an enum of value kinds.</summary>
	internal static class IH<T> where T : struct
	{
		/// <summary>
		/// default(T) is the member whose value is 0.
		/// </summary>
		internal static readonly T K = default(T);
	}

	/// <summary>
	/// Builds a JSON document from paths such as /json/Row[0]/Cell[1]/column ("json" is the root;
	/// name[i] is the i-th object of an array; "$" is a plain member name).
	/// </summary>
	internal class GR
	{
		private readonly Dictionary<string, object> root = new Dictionary<string, object>();
		private readonly List<string> order = new List<string>();

		public void m(string path, string value, Iu kind)
		{
			// The first step is taken as the root name and skipped. "/json/Row[0]/key" gives
			// {"Row":[{"key":...}]}.
			string[] steps = path.TrimStart('/').Split('/');
			Dictionary<string, object> node = root;
			for (int i = 1; i < steps.Length; i++)
			{
				string step = steps[i];
				int bracket = step.IndexOf('[');
				bool last = i == steps.Length - 1;
				if (bracket < 0)
				{
					if (last)
					{
						// Number text is written unquoted exactly as given.
						node[step] = kind == Iu.Number ? (object)new Number(value) : value;
						break;
					}
					object child;
					if (!node.TryGetValue(step, out child))
						node[step] = child = new Dictionary<string, object>();
					// A name must keep one shape: reusing a value or array name as an object
					// throws InvalidCastException.
					node = (Dictionary<string, object>)child;
					continue;
				}
				string name = step.Substring(0, bracket);
				// An indexed step needs a closing bracket and an integer index, or it throws. A
				// path ending in an indexed step creates an empty object and sets no value.
				int index = int.Parse(step.Substring(bracket + 1, step.IndexOf(']') - bracket - 1), CultureInfo.InvariantCulture);
				object list;
				if (!node.TryGetValue(name, out list))
					node[name] = list = new List<Dictionary<string, object>>();
				List<Dictionary<string, object>> items = (List<Dictionary<string, object>>)list;
				// Missing earlier indices become empty objects: writing Cell[2] first gives
				// [{},{},{...}].
				while (items.Count <= index)
					items.Add(new Dictionary<string, object>());
				node = items[index];
			}
		}

		private sealed class Number
		{
			internal readonly string text;
			public Number(string text) { this.text = text; }
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, root);
			return sb.ToString();
		}

		private static void Write(StringBuilder sb, object value)
		{
			if (value is Dictionary<string, object>)
			{
				sb.Append('{');
				bool first = true;
				foreach (KeyValuePair<string, object> member in (Dictionary<string, object>)value)
				{
					if (!first)
						sb.Append(',');
					first = false;
					Text(sb, member.Key);
					sb.Append(':');
					Write(sb, member.Value);
				}
				sb.Append('}');
			}
			else if (value is List<Dictionary<string, object>>)
			{
				sb.Append('[');
				List<Dictionary<string, object>> items = (List<Dictionary<string, object>>)value;
				for (int i = 0; i < items.Count; i++)
				{
					if (i > 0)
						sb.Append(',');
					Write(sb, items[i]);
				}
				sb.Append(']');
			}
			else if (value is Number)
				sb.Append(((Number)value).text);
			else
				Text(sb, (string)value);
		}

		private static void Text(StringBuilder sb, string text)
		{
			sb.Append('"');
			foreach (char c in text ?? "")
			{
				if (c == '"' || c == '\\')
					sb.Append('\\').Append(c);
				else if (c < ' ')
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				else
					sb.Append(c);
			}
			sb.Append('"');
		}
	}

	/// <summary>The log file of a connection: R opens it by path, E appends a line.</summary>
	internal class Gc
	{
		private readonly string path;
		private Gc(string path) { this.path = path; }
		public static Gc R(string path) { return new Gc(path); }
		public void E(int level, string text, object source, bool flush)
		{
			// Locking on the type serialises appends from every instance in the process. The text
			// is written as given, with no line break added.
			lock (typeof(Gc))
				File.AppendAllText(path, text);
		}
	}

	/// <summary>Schema type names of DbType codes.</summary>
	internal static class lc
	{
		public static string L(int dataType)
		{
			switch ((DbType)dataType)
			{
				case DbType.Int32: return "int";
				case DbType.Int64: return "long";
				case DbType.Double: return "double";
				case DbType.Boolean: return "bool";
				case DbType.DateTime: return "datetime";
				// Unknown codes become "string". The five named types round-trip with T.
				default: return "string";
			}
		}

		/// <summary>The DbType of a schema type name.</summary>
		public static DbType T(string type)
		{
			// Case is ignored. Null and unknown names give String.
			switch ((type ?? "").ToLowerInvariant())
			{
				case "int": return DbType.Int32;
				case "long": return DbType.Int64;
				case "double": return DbType.Double;
				case "bool": return DbType.Boolean;
				case "datetime": return DbType.DateTime;
				default: return DbType.String;
			}
		}
	}

	/// <summary>Row items of a buffered result.</summary>
	internal static class RR
	{
		/// <summary>A new row item for the context (the previous one stays with the buffer).</summary>
		public static Isu k(IqM context, Isu current, bool fresh)
		{
			// With fresh false, the current item is returned unchanged.
			return fresh ? context.HN() : current;
		}
	}

	/// <summary>
	/// The columns found while scanning rows and their types: O sets a type, P(name, value) widens
	/// it by a value (bool, int, long, double, datetime, else string), E reads it, P() lists them.
	/// </summary>
	internal class ky
	{
		private readonly IIH<string, string> types = new IIH<string, string>(StringComparer.OrdinalIgnoreCase);
		private readonly bool detectBool, detectInt, detectLong, detectDouble, detectDate;

		public ky(bool binary, bool guid, bool boolean, bool integer, bool longInteger, bool floating, bool date)
		{
			detectBool = boolean;
			detectInt = integer;
			detectLong = longInteger;
			detectDouble = floating;
			detectDate = date;
		}

		public void O(string name, string type) { types.b(name, type); }
		public bool A(string name) { return types.ContainsKey(name); }
		public string E(string name) { return types.R(name); }
		public IIH<string, string> P() { return types; }

		public void P(string name, string value)
		{
			// Example: "1" gives int, then "3000000000" widens it to long and "1.5" to double.
			// Then "x" makes it string, and string never narrows again.
			string found = Detect(value);
			string current = types.R(name);
			if (found == null)
			{
				if (current == null)
					types.b(name, "string");
				// An empty value leaves a known type unchanged, and marks an unseen column as
				// string.
				return;
			}
			if (current == null || current == found)
				types.b(name, found);
			else if (Rank(current) > 0 && Rank(found) > 0)
				types.b(name, Rank(current) > Rank(found) ? current : found);
			else
				types.b(name, "string");
		}

		private static int Rank(string type) { return type == "int" ? 1 : type == "long" ? 2 : type == "double" ? 3 : 0; }

		private string Detect(string value)
		{
			if (string.IsNullOrEmpty(value))
				return null;
			CultureInfo c = CultureInfo.InvariantCulture;
			int i; long l; double d; DateTime t;
			if (detectBool && (Ild.A(value, "true") || Ild.A(value, "false")))
				return "bool";
			// int is tried before long, so a value within int range is reported as int. With bool
			// detection off, "true" falls through to string.
			if (detectInt && int.TryParse(value, NumberStyles.Integer, c, out i))
				return "int";
			if (detectLong && long.TryParse(value, NumberStyles.Integer, c, out l))
				return "long";
			// NumberStyles.Float takes no group separators, so "1,000" is not a double.
			if (detectDouble && double.TryParse(value, NumberStyles.Float, c, out d))
				return "double";
			// The length check keeps short texts such as "1/2" from being read as dates.
			if (detectDate && value.Length >= 8 && DateTime.TryParse(value, c, DateTimeStyles.None, out t))
				return "datetime";
			return "string";
		}
	}
}
