using System;
using System.Collections;
using System.Collections.Generic;

namespace dvo170p
{
	/// <summary>
	/// An item: ordered attributes, each holding one or more string values, looked up without case.
	/// An array attribute "name#" is held under "name" with one value per index. Linked items
	/// (lH) are read after this item's own attributes.
	/// </summary>
	internal class PNk
	{
		internal readonly List<string> names = new List<string>();
		internal readonly List<List<string>> values = new List<List<string>>();
		private readonly List<PNk> links = new List<PNk>();
		private readonly Dictionary<string, object> objects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		internal bool vector;

		private static string Bare(string name)
		{
			// Strips a single trailing "#", so "name#" and "name" reach the same attribute. A null
			// name passes through unchanged.
			return name != null && name.EndsWith("#") ? name.Substring(0, name.Length - 1) : name;
		}

		/// <summary>Index of an attribute, or -1.</summary>
		public int Kv(string name)
		{
			name = Bare(name);
			for (int i = 0; i < names.Count; i++)
			{
				if (string.Equals(names[i], name, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Own attributes come before links. Links are searched only for reads, depth first, in the
		/// order they were added. Writes always add to this item, so setting a name found only in a
		/// link shadows it and leaves the link unchanged.
		/// </summary>
		private List<string> Values(string name, bool create)
		{
			int index = Kv(name);
			if (index >= 0)
				return values[index];
			if (!create)
			{
				foreach (PNk link in links)
				{
					List<string> found = link.Values(name, false);
					if (found != null)
						return found;
				}
				return null;
			}
			// The bare name is stored, so later lookups match with or without "#". Names stay
			// unique ignoring case, and names and values stay index-aligned.
			names.Add(Bare(name));
			values.Add(new List<string>());
			return values[values.Count - 1];
		}

		/// <summary>First value of an attribute, or null.</summary>
		public string lg(string name)
		{
			List<string> list = Values(name, false);
			// An attribute that is present but has no values reads as null, the same as one that
			// is absent.
			return list == null || list.Count == 0 ? null : list[0];
		}

		/// <summary>Sets an attribute to a single value.</summary>
		public void Qm(string name, string value)
		{
			List<string> list = Values(name, true);
			list.Clear();
			list.Add(value);
		}

		public void QC(string name, string value) { Qm(name, value); }
		public void QW(string name, string value) { Qm(name, value); }
		public void QU(string name, string value) { Qm(name, value); }

		/// <summary>Sets an attribute to a list of values; null removes it.</summary>
		public void QU(string name, PCk list)
		{
			if (list == null)
			{
				lr(name);
				return;
			}
			List<string> target = Values(name, true);
			target.Clear();
			// Each element is cast to string, so any other element type throws
			// InvalidCastException after the old values are already cleared.
			for (int i = 0; i < list.o(); i++)
				target.Add((string)list.j(i));
		}

		/// <summary>Adds a value to an attribute.</summary>
		public void Qz(string name, string value)
		{
			Values(name, true).Add(value);
		}

		/// <summary>Sets the value at one index of an array attribute, padding with "".</summary>
		public void Bz(string name, string value, int index)
		{
			List<string> list = Values(name, true);
			// Index 3 on a new attribute gives ["", "", "", value]. A negative index throws
			// ArgumentOutOfRangeException.
			while (list.Count <= index)
				list.Add("");
			list[index] = value;
		}

		public string QH(string name, bool ignoreCase) { return lg(name); }
		public string P(string name) { return lg(name); }

		public int lx(string name)
		{
			// Counts values found through links too. lx(int) indexes own attributes only.
			List<string> list = Values(name, false);
			return list == null ? 0 : list.Count;
		}

		public int lx(int index) { return values[index].Count; }

		public string QS(string name, int index)
		{
			List<string> list = Values(name, false);
			// The index must not be negative. An index past the end gives null.
			return list == null || index >= list.Count ? null : list[index];
		}

		public string QS(int attribute, int index)
		{
			return index >= values[attribute].Count ? null : values[attribute][index];
		}

		/// <summary>Names of the attributes matching a pattern ("*" or "prefix:*").</summary>
		public PCk Qr(string pattern, bool ignoreCase)
		{
			PCk result = new PCk();
			foreach (string name in names)
			{
				if (Matches(name, pattern))
					result.Add(name);
			}
			return result;
		}

		public PCk Qt(string name, bool ignoreCase)
		{
			PCk result = new PCk();
			List<string> list = Values(name, false);
			if (list != null)
			{
				foreach (string value in list)
					result.Add(value);
			}
			return result;
		}

		/// <summary>
		/// The pattern must not be null. Only a trailing "*" is a wildcard: "header:*" matches
		/// "Header:Name" ignoring case, and a "*" elsewhere is literal.
		/// </summary>
		internal static bool Matches(string name, string pattern)
		{
			if (pattern == "*")
				return true;
			if (pattern.EndsWith("*"))
				return name.StartsWith(pattern.Substring(0, pattern.Length - 1), StringComparison.OrdinalIgnoreCase);
			return string.Equals(name, pattern, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>Removes the attributes matching a pattern.</summary>
		public void lr(string pattern)
		{
			// Walks backwards so RemoveAt does not shift entries still to be checked. Names and
			// values are removed together to stay aligned. Linked items are never touched.
			for (int i = names.Count - 1; i >= 0; i--)
			{
				if (Matches(names[i], pattern))
				{
					names.RemoveAt(i);
					values.RemoveAt(i);
				}
			}
		}

		public void lS(string pattern) { lr(pattern); }

		/// <summary>Clears the attributes and the links.</summary>
		public void ll()
		{
			// Objects stored with Qi are kept.
			lr("*");
			links.Clear();
		}

		/// <summary>Copies every attribute of another item, replacing those of the same name.</summary>
		public void lm(PNk other)
		{
			for (int i = 0; i < other.names.Count; i++)
			{
				// An existing name is matched ignoring case and replaced in place, keeping its
				// position and spelling. New names are appended in the other item's order. Only
				// the other item's own attributes are read, not its links or objects.
				List<string> list = Values(other.names[i], true);
				list.Clear();
				list.AddRange(other.values[i]);
			}
		}

		public void Qd(PNk other, bool append) { lm(other); }

		public void lz(bool useVector) { vector = useVector; }

		/// <summary>Links another item, read when this one lacks an attribute.</summary>
		public void lH(PNk other)
		{
			// Refusing self and repeats keeps an item from being searched twice. Links of links
			// are searched too.
			if (other != null && other != this && !links.Contains(other))
				links.Add(other);
		}

		/// <summary>The attribute names and their positions.</summary>
		public PAl lH()
		{
			PAl map = new PAl();
			// These positions hold only until attributes are removed, because lr shifts later
			// indexes.
			for (int i = 0; i < names.Count; i++)
				map.h(names[i], i);
			return map;
		}

		/// <summary>Drops the attributes that begin with one of the given prefixes.</summary>
		public void n(PCk prefixes)
		{
			for (int i = 0; i < prefixes.o(); i++)
				lr((string)prefixes.j(i) + "*");
		}

		public object lt(string name)
		{
			object value;
			// Objects are a store separate from the string attributes and are never looked up
			// through links. A null name throws ArgumentNullException.
			return objects.TryGetValue(name, out value) ? value : null;
		}

		public void Qi(string name, object value) { objects[name] = value; }

		/// <summary>A copy of an item's own attributes.</summary>
		public PNk Copy()
		{
			// Links, objects and the vector flag are not copied.
			PNk copy = new PNk();
			copy.lm(this);
			return copy;
		}
	}

	/// <summary>A named item of a running script.</summary>
	internal class PRl : PNk
	{
		internal string name;
		public PRl(string name) { this.name = name; }

		public static PRl F(PNk item, bool deep)
		{
			// Items that are not PRl get an empty name. As with Copy, only own attributes come
			// across.
			PRl copy = new PRl(item is PRl ? ((PRl)item).name : "");
			copy.lm(item);
			return copy;
		}
	}

	/// <summary>A vector.</summary>
	internal class PCk : ArrayList
	{
		public int o() { return Count; }
		public object j(int index) { return this[index]; }
		public object T(int index) { return this[index]; }
		/// <summary>
		/// Inserts and shifts later elements up; it does not replace.
		/// </summary>
		public void q(int index, object value) { Insert(index, value); }
		public void V(object value) { Add(value); }
		public PAY P() { return new PAY(this); }
	}

	/// <summary>An enumerator with hasNext (Kv) and next (KB).</summary>
	internal class PAY
	{
		private readonly IEnumerator inner;
		private bool peeked, more;
		public PAY(IEnumerable items) { inner = items.GetEnumerator(); }
		public bool Kv()
		{
			// Kv can be called any number of times without advancing. KB peeks first so an earlier
			// Kv is not lost, then advances once.
			if (!peeked)
			{
				more = inner.MoveNext();
				peeked = true;
			}
			return more;
		}
		public object KB()
		{
			Kv();
			peeked = false;
			return inner.Current;
		}
	}

	/// <summary>A hashtable keeping insertion order, keys without case.</summary>
	internal class PAl
	{
		private readonly List<string> keys = new List<string>();
		private readonly Dictionary<string, object> map = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		public void h(string key, object value)
		{
			// Putting an existing key again keeps its first position and spelling and only
			// replaces the value.
			if (!map.ContainsKey(key))
				keys.Add(key);
			map[key] = value;
		}
		public object s(string key)
		{
			object value;
			return key != null && map.TryGetValue(key, out value) ? value : null;
		}
		public int I() { return keys.Count; }
		public PAY u() { return new PAY(keys); }
	}

	/// <summary>A dictionary: D puts, R gets (default when absent), y removes.</summary>
	internal class PPf<K, V> : Dictionary<K, V>
	{
		public void D(K key, V value) { this[key] = value; }
		public V R(K key)
		{
			V value;
			return key != null && TryGetValue(key, out value) ? value : default(V);
		}
		public void y(K key)
		{
			if (key != null)
				Remove(key);
		}
	}

	/// <summary>A list: P() counts, w(i) gets, P(list) adds all.</summary>
	internal class PCZ<T> : List<T>
	{
		public PCZ() { }
		public int P() { return Count; }
		public T w(int index) { return this[index]; }
		public void P(IEnumerable<T> items) { AddRange(items); }
	}

	/// <summary>A list handed to row consumers.</summary>
	internal class PPN<T> : List<T>
	{
		public PAv<T> I() { return new PAv<T>(GetEnumerator()); }
	}

	internal sealed class PAv<T> : IDisposable
	{
		/// <summary>
		/// This field must stay non-readonly. List&lt;T&gt;.Enumerator is a struct, and a readonly
		/// field would give MoveNext a fresh copy on each call, so it would never advance.
		/// </summary>
		private List<T>.Enumerator inner;
		public PAv(List<T>.Enumerator inner) { this.inner = inner; }
		public bool MoveNext() { return inner.MoveNext(); }
		public T get_Current() { return inner.Current; }
		public void Dispose() { inner.Dispose(); }
	}

	/// <summary>A string builder: Ka appends, R() is the length.</summary>
	internal class PAE
	{
		private readonly System.Text.StringBuilder text = new System.Text.StringBuilder();
		public PAE Ka(string value)
		{
			text.Append(value);
			return this;
		}
		public int R() { return text.Length; }
		public override string ToString() { return text.ToString(); }
	}

	/// <summary>
	/// Column types seen while scanning rows: D widens the type of a column by a sample value
	/// (int, then double, then datetime, then string), E forces a type, I reads it.
	/// </summary>
	internal class Id
	{
		private readonly Dictionary<string, string> types = new Dictionary<string, string>();
		private readonly HashSet<string> forced = new HashSet<string>();
		public void E(string name, string type)
		{
			types[name] = type;
			forced.Add(name);
		}
		public void D(string name, string sample)
		{
			if (forced.Contains(name) || sample == null || sample.Length == 0)
			{
				if (!types.ContainsKey(name))
					types[name] = null;
				return;
			}
			string type = Infer(sample);
			string current;
			types.TryGetValue(name, out current);
			types[name] = current == null ? type : Widen(current, type);
		}
		public string I(string name)
		{
			string type;
			types.TryGetValue(name, out type);
			// A column never seen reads as "string".
			return type ?? "string";
		}
		private static string Infer(string sample)
		{
			long l;
			double d;
			DateTime t;
			// Integers are tried first so "42" is int, not double. "3000000000" is above
			// int.MaxValue (2147483647) and gives long. Doubles are tried before dates, and a date
			// needs at least 8 characters.
			if (long.TryParse(sample, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out l))
				return l >= int.MinValue && l <= int.MaxValue ? "int" : "long";
			if (double.TryParse(sample, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
				return "double";
			if (sample.Length >= 8 && DateTime.TryParse(sample, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out t))
				return "datetime";
			if (string.Equals(sample, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(sample, "false", StringComparison.OrdinalIgnoreCase))
				return "bool";
			return "string";
		}
		private static string Widen(string a, string b)
		{
			// Only numeric types widen: int with long gives long, and either with double gives
			// double. Any other mix, such as int with datetime or bool, gives string.
			if (a == b)
				return a;
			string[] numeric = { "int", "long", "double" };
			int ia = Array.IndexOf(numeric, a), ib = Array.IndexOf(numeric, b);
			if (ia >= 0 && ib >= 0)
				return numeric[Math.Max(ia, ib)];
			return "string";
		}
	}
}
