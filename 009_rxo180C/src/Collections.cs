using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace rxo180C {
  /// <summary>Key iterator: WW tells whether another key follows, We returns it.</summary>
  internal sealed class NkG {
    private readonly IEnumerator items;
    private bool pending;
    private bool hasNext;

    internal NkG(IEnumerable items) {
      this.items = items.GetEnumerator();
    }

    public bool WW() {
      // MoveNext's result is kept until We() takes the element, so repeated WW() calls do not skip
      // elements.
      if (!pending) {
        hasNext = items.MoveNext();
        pending = true;
      }
      return hasNext;
    }

    public object We() {
      if (!WW()) throw new InvalidOperationException("No more elements.");
      // We() works without a prior WW(); it advances through WW() itself.
      pending = false;
      return items.Current;
    }
  }

  /// <summary>Map in insertion order: o put, w get (default when absent), V remove, i() keys.</summary>
  internal class NCD<TKey, TValue> {
    private readonly Dictionary<TKey, TValue> map = new Dictionary<TKey, TValue>();
    private readonly List<TKey> order = new List<TKey>();

    public void o(TKey key, TValue value) {
      // Only new keys are appended, so putting an existing key again replaces its value but keeps
      // its first position.
      if (!map.ContainsKey(key)) order.Add(key);
      map[key] = value;
    }

    /// <summary>
    /// o, w and V take no null key, because Dictionary rejects one; only ContainsKey guards against
    /// null.
    /// </summary>
    public TValue w(TKey key) {
      TValue value;
      return map.TryGetValue(key, out value) ? value : default(TValue);
    }

    /// <summary>
    /// An absent key returns default(TValue) and changes nothing.
    /// </summary>
    public TValue V(TKey key) {
      TValue value;
      if (map.TryGetValue(key, out value)) {
        map.Remove(key);
        order.Remove(key);
      }
      return value;
    }

    public bool ContainsKey(TKey key) { return key != null && map.ContainsKey(key); }
    public bool ContainsKey(object key) { return key is TKey && map.ContainsKey((TKey)key); }
    public bool Contains(TKey key) { return ContainsKey(key); }
    public void Clear() { map.Clear(); order.Clear(); }
    /// <summary>
    /// Iterates over a copy of the order, so puts and removes made during iteration do not disturb
    /// it.
    /// </summary>
    public NkG i() { return new NkG(new List<TKey>(order)); }
  }

  /// <summary>List: Mp(i) reads, w() counts.</summary>
  internal class NCu<T> {
    private readonly List<T> items = new List<T>();
    public void Add(T item) { items.Add(item); }
    public T Mp(int index) { return items[index]; }
    public int w() { return items.Count; }
    public void Clear() { items.Clear(); }
    public bool Contains(T item) { return items.Contains(item); }
  }

  /// <summary>List: F(i) reads, r() counts.</summary>
  internal class NVH<T> {
    private readonly List<T> items = new List<T>();
    public void Add(T item) { items.Add(item); }
    public T F(int index) { return items[index]; }
    public int r() { return items.Count; }
  }

  /// <summary>Object list: X/h read, S(i, v) writes, r(n) sizes it to n slots, N() counts, G adds.</summary>
  internal class NVt {
    private readonly List<object> items = new List<object>();
    public void Add(object item) { items.Add(item); }
    public object X(int index) { return items[index]; }
    public object h(int index) { return items[index]; }
    public void S(int index, object value) { items[index] = value; }
    public int N() { return items.Count; }
    public void G(object item) { items.Add(item); }
    public void Clear() { items.Clear(); }
    /// <summary>
    /// Grows with null slots or cuts off the tail: r(3) on five items drops the last two.
    /// </summary>
    public void r(int size) {
      while (items.Count < size) items.Add(null);
      if (items.Count > size) items.RemoveRange(size, items.Count - size);
    }
    internal object[] ToArray() { return items.ToArray(); }
  }

  /// <summary>Hashtable: u put, V get, a remove, q() counts, S() keys.</summary>
  internal class NkO {
    private readonly Hashtable table = new Hashtable();
    private readonly ArrayList order = new ArrayList();
    public void u(object key, object value) { if (!table.ContainsKey(key)) order.Add(key); table[key] = value; }
    /// <summary>
    /// Hashtable's indexer gives null for an absent key.
    /// </summary>
    public object V(object key) { return table[key]; }
    public void a(object key) { if (table.ContainsKey(key)) { table.Remove(key); order.Remove(key); } }
    public bool ContainsKey(object key) { return table.ContainsKey(key); }
    public int q() { return table.Count; }
    /// <summary>
    /// Iterates over a copy of the keys, in insertion order.
    /// </summary>
    public NkG S() { return new NkG(new ArrayList(order)); }
  }

  /// <summary>String builder: WR appends, b inserts, E sets the length, K() gives it.</summary>
  internal class Nkf {
    private readonly StringBuilder text = new StringBuilder();
    public Nkf WR(object value) { text.Append(value); return this; }
    public Nkf b(int index, object value) { text.Insert(index, value); return this; }
    public void E(int length) { text.Length = length; }
    public int K() { return text.Length; }
    public override string ToString() { return text.ToString(); }
  }

  /// <summary>Date formatter for a Java-style pattern such as "yyyy-MM-dd'T'HH:mm:ss.S".</summary>
  internal class NkC {
    private readonly string format;
    /// <summary>
    /// ".S" becomes three-digit milliseconds: "HH:mm:ss.S" formats as "HH:mm:ss.fff".
    /// </summary>
    public NkC(string pattern) { format = pattern.Replace("'T'", "'T'").Replace(".S", ".fff"); }
    public string a(DateTime value) { return value.ToString(format, System.Globalization.CultureInfo.InvariantCulture); }
  }

  /// <summary>Byte buffer: r appends, D(i) reads, o() gives the length, u(start, end) copies a range out.</summary>
  internal class Naz {
    private readonly MemoryStream bytes = new MemoryStream();
    public void r(byte value) { bytes.WriteByte(value); }
    public void r(byte[] values) { bytes.Write(values, 0, values.Length); }
    public void r(byte[] values, int offset, int count) { bytes.Write(values, offset, count); }
    /// <summary>
    /// GetBuffer can be longer than the data, so indexes are only meaningful below o().
    /// </summary>
    public byte D(int index) { return bytes.GetBuffer()[index]; }
    public int o() { return (int)bytes.Length; }
    /// <summary>
    /// end is exclusive: u(2, 5) gives three bytes.
    /// </summary>
    public byte[] u(int start, int end) {
      byte[] range = new byte[end - start];
      Array.Copy(bytes.GetBuffer(), start, range, 0, range.Length);
      return range;
    }
  }
}
