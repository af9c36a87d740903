using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace brabetix
{
    /// <summary>
    /// Text buffer of the runtime: mI appends and chains, Q gives the length, d(n) cuts it to n characters.
    /// </summary>
    internal sealed class CDB
    {
        private readonly StringBuilder sb = new StringBuilder();
        public CDB() { }
        public CDB(string s) { sb.Append(s); }
        public CDB(int capacity) { sb.Capacity = capacity; }
        public CDB mI(object s) { sb.Append(s); return this; }
        public int Q() { return sb.Length; }
        public void Q(int length) { sb.Length = length; }
        /// <summary>
        /// Q(int) and d set the same length: a larger value pads with '\0' characters and a smaller
        /// one drops the tail, so "abcdef" cut by d(3) leaves "abc".
        /// </summary>
        public void d(int length) { sb.Length = length; }
        public override string ToString() { return sb.ToString(); }
    }

    /// <summary>Forward iterator over keys or items: mD moves, mU is the current one.</summary>
    internal class CDC
    {
        private readonly IList items;
        private int pos = -1;
        /// <summary>
        /// The list is read live, not copied: CPx.x passes its own list, so adding to it while
        /// iterating changes what mD and mU see.
        /// </summary>
        public CDC(IList items) { this.items = items; }
        /// <summary>
        /// mU is valid only after mD returned true. Before the first mD, or after mD returned
        /// false, the index is out of range and the list throws.
        /// </summary>
        public bool mD() { return ++pos < items.Count; }
        public object mU() { return items[pos]; }
    }

    /// <summary>Iterator over a hashtable's entries (same form as CDC).</summary>
    internal sealed class CCR : CDC
    {
        public CCR(IList keys) : base(keys) { }
    }

    /// <summary>Typed iterator of CCU, disposable for using blocks.</summary>
    internal sealed class CDL<T> : IDisposable
    {
        private readonly List<T> items;
        private int pos = -1;
        public CDL(List<T> items) { this.items = items; }
        public bool MoveNext() { return ++pos < items.Count; }
        public T get_Current() { return items[pos]; }
        public void Dispose() { }
    }

    /// <summary>
    /// Ordered list of objects: Add, w/t get, IndexOf, L set, f count, b(n) grows to n slots, c removes, i inserts, u is empty, x iterates.
    /// </summary>
    internal sealed class CPx
    {
        private readonly List<object> items = new List<object>();
        public CPx() { }
        public CPx(int capacity) { items.Capacity = capacity; }
        public void Add(object o) { items.Add(o); }
        public int IndexOf(object o) { return items.IndexOf(o); }
        public object w(int i) { return items[i]; }
        /// <summary>
        /// Past the end, t gives null instead of throwing; a negative index still throws.
        /// </summary>
        public object t(int i) { return i < items.Count ? items[i] : null; }
        public int f() { return items.Count; }
        public int t() { return items.Count; }
        /// <summary>
        /// Pads with nulls up to i: with 2 items, L(4, o) adds nulls at 2 and 3 and puts o at 4.
        /// </summary>
        public void L(int i, object o) { while (items.Count <= i) items.Add(null); items[i] = o; }
        public void b(int n) { while (items.Count < n) items.Add(null); }
        /// <summary>
        /// Removes the first equal item only.
        /// </summary>
        public void c(object o) { items.Remove(o); }
        public void i(object o, int index) { items.Insert(index, o); }
        public bool u() { return items.Count == 0; }
        public CDC x() { return new CDC(items); }
        public void Clear() { items.Clear(); }
        public bool Contains(object o) { return items.Contains(o); }
    }

    /// <summary>
    /// Hashtable of the runtime with case-sensitive keys kept in insertion order: A get (null when absent), h put,
    /// i removes, Q count, r iterates the keys, h() the values.
    /// </summary>
    internal sealed class CDR
    {
        private readonly Hashtable map = new Hashtable();
        private readonly ArrayList keys = new ArrayList();
        /// <summary>
        /// A null key reads as absent here. h and i throw on a null key, since Hashtable does.
        /// </summary>
        public object A(object k) { return k == null ? null : map[k]; }
        /// <summary>
        /// A key keeps the place of its first put; putting it again only replaces the value.
        /// </summary>
        public void h(object k, object v) { if (!map.ContainsKey(k)) keys.Add(k); map[k] = v; }
        public void i(object k) { if (map.ContainsKey(k)) { map.Remove(k); keys.Remove(k); } }
        public int Q() { return keys.Count; }
        public bool ContainsKey(object k) { return k != null && map.ContainsKey(k); }
        public void Clear() { map.Clear(); keys.Clear(); }
        /// <summary>
        /// Iterates a copy of the keys, so h and i may run during the iteration.
        /// </summary>
        public CCR r() { return new CCR(new ArrayList(keys)); }
        /// <summary>Iterates the values, in the order of their keys.</summary>
        public CCR h() { ArrayList v = new ArrayList(); foreach (object k in keys) v.Add(map[k]); return new CCR(v); }
    }

    /// <summary>Typed map: M put, J get (default when absent).</summary>
    internal sealed class CCa<K, V>
    {
        private readonly Dictionary<K, V> map = new Dictionary<K, V>();
        public void M(K k, V v) { map[k] = v; }
        public V J(K k) { V v; return map.TryGetValue(k, out v) ? v : default(V); }
        public bool ContainsKey(K k) { return map.ContainsKey(k); }
        public void Clear() { map.Clear(); }
        /// <summary>
        /// Keys come in the Dictionary's own order, not in insertion order as in CDR.
        /// </summary>
        public CCR r() { return new CCR(new List<K>(map.Keys)); }
    }

    /// <summary>Typed list: Add, oH get, t count, h to array, r iterates.</summary>
    internal sealed class CCU<T>
    {
        private readonly List<T> items = new List<T>();
        public void Add(T o) { items.Add(o); }
        public T oH(int i) { return items[i]; }
        public int t() { return items.Count; }
        public T[] h() { return items.ToArray(); }
        public bool Contains(T o) { return items.Contains(o); }
        public CDL<T> r() { return new CDL<T>(items); }
    }

    /// <summary>Stack of ints: P push, g pop, v peek, N count.</summary>
    internal sealed class CDU
    {
        private readonly List<object> items = new List<object>();
        public void P(object o) { items.Add(o); }
        /// <summary>
        /// g and v throw when the stack is empty, so check N first.
        /// </summary>
        public object g() { object o = items[items.Count - 1]; items.RemoveAt(items.Count - 1); return o; }
        public object v() { return items[items.Count - 1]; }
        public int N() { return items.Count; }
    }

    /// <summary>Byte buffer: r(chunk) appends, r() the text so far (UTF-8).</summary>
    internal sealed class Jy
    {
        private readonly System.IO.MemoryStream ms = new System.IO.MemoryStream();
        public void r(byte[] chunk) { ms.Write(chunk, 0, chunk.Length); }
        /// <summary>
        /// Decodes the whole buffer on each call, so a multi-byte character split across two chunks
        /// still decodes whole.
        /// </summary>
        public string r() { return Encoding.UTF8.GetString(ms.ToArray()); }
    }

    /// <summary>Byte buffer: Cj(chunk) appends, J() the bytes.</summary>
    internal sealed class CDN
    {
        private readonly System.IO.MemoryStream ms = new System.IO.MemoryStream();
        public void Cj(byte[] chunk) { ms.Write(chunk, 0, chunk.Length); }
        public byte[] J() { return ms.ToArray(); }
    }
}
