namespace dcp170D
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Text;

	//
	// Runtime helpers of the data-access layer: list, map, enumerator, string and formatting utilities.
	//

	/// <summary>List with the runtime's accessors: U() count, Va(i) item, A() enumerator, X() array.</summary>
	internal class NNI<T> : List<T>
	{
		/// <summary>
		/// Both constructors are shown so callers can start empty or copy an existing sequence,
		/// which later changes to the source do not affect.
		/// </summary>
		public NNI() { }
		public NNI(IEnumerable<T> items) : base(items) { }
		public int U() { return Count; }
		public T Va(int index) { return this[index]; }
		/// <summary>
		/// This wraps the List's own enumerator, so adding or removing items during the walk makes
		/// the next MoveNext throw InvalidOperationException.
		/// </summary>
		public NHH<T> A() { return new NHq<T>(GetEnumerator()); }
		public T[] X() { return ToArray(); }
	}

	/// <summary>Enumerator of the runtime lists; get_Current() reads the current item.</summary>
	internal interface NHH<T> : IEnumerator<T>
	{
		T get_Current();
	}

	/// <summary>
	/// Adapter that gives a List enumerator the runtime's get_Current() accessor next to the usual
	/// IEnumerator members.
	/// </summary>
	internal sealed class NHq<T> : NHH<T>
	{
		/// <summary>
		/// List&lt;T&gt;.Enumerator is a struct. This field must stay non-readonly, because
		/// MoveNext on a readonly field would advance a copy and the walk would never move.
		/// </summary>
		private List<T>.Enumerator inner;
		public NHq(List<T>.Enumerator inner) { this.inner = inner; }
		public T Current { get { return inner.Current; } }
		object IEnumerator.Current { get { return inner.Current; } }
		T NHH<T>.get_Current() { return inner.Current; }
		public bool MoveNext() { return inner.MoveNext(); }
		/// <summary>
		/// A List enumerator cannot restart, so Reset always throws. Call A() again to get a fresh
		/// walk.
		/// </summary>
		public void Reset() { throw new NotSupportedException(); }
		public void Dispose() { inner.Dispose(); }
	}

	/// <summary>Map with the runtime's accessors: H put, T get, L remove, i() count, P() keys.</summary>
	internal class NGN<K, V> : Dictionary<K, V>
	{
		public NGN() { }
		public NGN(IEqualityComparer<K> comparer) : base(comparer) { }
		public void H(K key, V value) { this[key] = value; }
		/// <summary>
		/// A missing key gives default(V), which is null for references and 0 for numbers, instead
		/// of throwing. A stored default looks the same as an absent key.
		/// </summary>
		public V T(K key) { V value; return TryGetValue(key, out value) ? value : default(V); }
		public void L(K key) { Remove(key); }
		public int i() { return Count; }
		/// <summary>
		/// The keys are copied, so L can remove entries while the caller walks the returned list.
		/// </summary>
		public NNI<K> P() { return new NNI<K>(Keys); }
	}

	/// <summary>List of rows: R() count, v(i) item.</summary>
	internal class NHv<T> : List<T>
	{
		public int R() { return Count; }
		public T v(int index) { return this[index]; }
	}

	/// <summary>Ordered map over a comparer: C put, D get.</summary>
	internal class NXU<K, V> : SortedDictionary<K, V>
	{
		public NXU(IComparer<K> comparer) : base(comparer) { }
		public void C(K key, V value) { this[key] = value; }
		/// <summary>
		/// Unlike NGN.T, a missing key throws KeyNotFoundException.
		/// </summary>
		public V D(K key) { return this[key]; }
	}

	/// <summary>String helpers: X equal ignoring case, D substring by bounds, J substring from a position.</summary>
	internal static class NHk
	{
		public static bool X(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }
		/// <summary>
		/// The end is exclusive: D("abcdef", 1, 4) gives "bcd". An end before the start throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public static string D(string text, int start, int end) { return text.Substring(start, end - start); }
		public static string J(string text, int start) { return text.Substring(start); }
	}

	/// <summary>String helpers of the data layer.</summary>
	internal static class Xz
	{
		/// <summary>True for a null or empty text.</summary>
		public static bool Nb(string text) { return string.IsNullOrEmpty(text); }

		/// <summary>The text trimmed; null gives "".</summary>
		public static string Nt(string text) { return text == null ? "" : text.Trim(); }

		/// <summary>
		/// A string[] converts to object[] by array covariance, so {0} is args[0] and not the whole
		/// array.
		/// </summary>
		public static string Nz(string format, string[] args) { return string.Format(format, args); }

		/// <summary>The boolean a text names ("true"/"false", "1"/"0", "yes"/"no"), else the default.</summary>
		public static bool NV(string text, bool defaultValue)
		{
			if (Nb(text)) return defaultValue;
			// Trimming first lets " Yes " count as true. Text such as "2" or "on" falls back to
			// the default.
			text = text.Trim();
			if (NHk.X(text, "true") || text == "1" || NHk.X(text, "yes")) return true;
			if (NHk.X(text, "false") || text == "0" || NHk.X(text, "no")) return false;
			return defaultValue;
		}

		/// <summary>Query text on one line: line breaks and tabs become spaces, outer blanks dropped.</summary>
		public static string rQ(string text)
		{
			// "\r\n" is replaced before the single characters so that one line break becomes one
			// space, not two.
			return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('\t', ' ').Trim();
		}
	}

	/// <summary>String builder whose bu appends and returns the builder.</summary>
	internal sealed class NHM
	{
		private readonly StringBuilder text = new StringBuilder();
		public NHM bu(string part) { text.Append(part); return this; }
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>Assertion of the runtime.</summary>
	internal static class NGc
	{
		public static void s(bool condition, string message)
		{
			// This throws sH, so a failed check surfaces as the data layer's own error.
			if (!condition) throw new sH(message);
		}
	}

	/// <summary>Error of the data-access layer.</summary>
	internal class sH : Exception
	{
		public sH(string message) : base(message) { }
	}

	/// <summary>Expression tests.</summary>
	internal static class QX
	{
		/// <summary>True when the expression is a parameter marker.</summary>
		public static bool Y(EvdeFen.Sql.SqlExpression expression)
		{
			EvdeFen.Sql.SqlValueExpression value = expression as EvdeFen.Sql.SqlValueExpression;
			// Any expression that is not a SqlValueExpression gives false.
			return value != null && value.IsParameter();
		}
	}

	/// <summary>Result details of the last statement (name to text).</summary>
	internal sealed class NTX : Hashtable
	{
		/// <summary>
		/// Names match ignoring case, so "Rows" and "rows" are the same entry. Od replaces an
		/// earlier value under the same name.
		/// </summary>
		public NTX() : base(StringComparer.OrdinalIgnoreCase) { }
		public void Od(string name, string value) { this[name] = value; }
	}

	internal static class Jf
	{
		/// <summary>
		/// Each call gives a new, empty table.
		/// </summary>
		public static NTX R() { return new NTX(); }
	}

	/// <summary>A date-time value given as ticks; U() gives the DateTime.</summary>
	internal sealed class XI
	{
		private readonly long ticks;
		public XI(long ticks) { this.ticks = ticks; }
		/// <summary>
		/// The DateTime has Kind Unspecified, so the "o" text carries no offset. Ticks 0 give
		/// "0001-01-01T00:00:00.0000000".
		/// </summary>
		public DateTime U() { return new DateTime(ticks); }
		public override string ToString() { return U().ToString("o", CultureInfo.InvariantCulture); }
	}

	/// <summary>Data type codes (System.Data.DbType numbers): q gives the size of a fixed type, o its name.</summary>
	internal static class cH
	{
		public static int q(int dataType)
		{
			// Codes follow DbType: 11 is Int32, so 4 bytes, and 7 is Decimal, so 16.
			// Variable-length codes such as 1 (Binary) and 16 (String) give 0.
			switch (dataType)
			{
				case 2: case 3: return 1;
				case 10: return 2;
				case 11: case 15: return 4;
				case 6: case 8: case 12: return 8;
				case 7: return 16;
				default: return 0;
			}
		}

		/// <summary>
		/// o(11, "x_") gives "x_int". Any code not listed, such as 0 or 9, throws sH.
		/// </summary>
		public static string o(int dataType, string prefix)
		{
			string name;
			switch (dataType)
			{
				case 1: name = "binary"; break;
				case 2: name = "tinyint"; break;
				case 3: name = "bool"; break;
				case 6: name = "datetime"; break;
				case 7: name = "decimal"; break;
				case 8: name = "double"; break;
				case 10: name = "smallint"; break;
				case 11: name = "int"; break;
				case 12: name = "long"; break;
				case 13: name = "object"; break;
				case 15: name = "float"; break;
				case 16: name = "varchar"; break;
				default: throw new sH("Unknown data type " + dataType);
			}
			return prefix + name;
		}
	}

	/// <summary>
	/// Value converter: turns the text of a value into the type its data type code names, in the
	/// converter's culture.
	/// </summary>
	internal sealed class TB
	{
		/// <summary>
		/// The setters change the instance they are called on, so settings for one caller go on a
		/// copy from L(). MemberwiseClone copies every field, and the culture is a shared
		/// reference.
		/// </summary>
		public static readonly TB k = new TB();
		private bool strict;
		private CultureInfo culture = CultureInfo.InvariantCulture;
		private bool invalidDatesAsNull;
		private bool datesToGmt;

		/// <summary>A copy to configure.</summary>
		public TB L() { return (TB)MemberwiseClone(); }
		public void B(bool strict) { this.strict = strict; }
		public void yG(CultureInfo culture) { this.culture = culture; }
		public void H(bool invalidDatesAsNull) { this.invalidDatesAsNull = invalidDatesAsNull; }
		public void v(bool datesToGmt) { this.datesToGmt = datesToGmt; }
		/// <summary>
		/// H() returns the culture, while H(bool) sets the invalid-date flag. The two overloads are
		/// distinguished only by their arguments.
		/// </summary>
		public CultureInfo H() { return culture; }

		public object g(string text, int dataType, int scale)
		{
			// Null text stays null for every type, so a missing value never reaches a Parse call.
			if (text == null) return null;
			switch (dataType)
			{
				case 2: return byte.Parse(text, culture);
				// "1" is true without parsing. Any other text must be a form bool.Parse accepts,
				// such as "True" or "false" in any case.
				case 3: return text == "1" || bool.Parse(text);
				case 6:
					DateTime date;
					// RoundtripKind keeps the kind written in the text: a trailing "Z" gives a UTC
					// value, and an offset gives a local one.
					if (!DateTime.TryParse(text, culture, DateTimeStyles.RoundtripKind, out date))
					{
						if (invalidDatesAsNull) return null;
						throw new FormatException("Invalid date: " + text);
					}
					// ToUniversalTime treats an Unspecified value as local time.
					return datesToGmt ? date.ToUniversalTime() : date;
				// A scale of 0 or less rounds to 4 places, with midpoints going to even: 1.00005
				// becomes 1.0000 and 1.23456 becomes 1.2346.
				case 7: return Math.Round(decimal.Parse(text, NumberStyles.Float, culture), scale > 0 ? scale : 4);
				case 8: return double.Parse(text, NumberStyles.Float, culture);
				case 10: return short.Parse(text, culture);
				case 11: return int.Parse(text, culture);
				case 12: return long.Parse(text, culture);
				case 15: return float.Parse(text, NumberStyles.Float, culture);
				default: return text;
			}
		}
	}

	/// <summary>Log file writer: lines at or below the verbosity are appended to the file.</summary>
	internal sealed class Gk
	{
		private readonly string file;
		private readonly int verbosity;

		private Gk(string file, int verbosity)
		{
			this.file = file;
			this.verbosity = verbosity;
		}

		/// <summary>A logger for the file, or null when no log file is set.</summary>
		public static Gk g(string file, int verbosity, string maxSize)
		{
			// An empty or null file name gives null, so callers check for null before logging.
			return Xz.Nb(file) ? null : new Gk(file, verbosity);
		}

		public void T(int level, string text)
		{
			// Higher levels are more detailed. With verbosity 2, levels 0 to 2 are written and
			// level 3 is dropped.
			if (level > verbosity) return;
			// The lock serialises appends from threads that share this logger. Other instances
			// writing the same file are not covered.
			lock (this)
			{
				// Each line opens, appends to and closes the file. The timestamp is local time
				// with milliseconds.
				File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + " [" + level + "] " + text + Environment.NewLine);
			}
		}
	}

	/// <summary>Logger of the engine: the connection-level log call.</summary>
	internal interface GXN
	{
		void Nh(int level, string message);
	}

	/// <summary>Base of the query checks: the evaluation result for a statement.</summary>
	internal abstract class Bk
	{
		protected internal abstract EvdeFen.Sql.IQueryEvaluationResult Il(EvdeFen.Sql.SqlQueryStatement statement);
	}
}

namespace dcp170D
{
	/// <summary>Message formatting.</summary>
	internal static class TY
	{
		public static string L(string format, object[] args) { return string.Format(format, args); }
	}
}
