using System;
using System.Collections.Generic;

namespace App.DataProvider.EvdeFen {
    /// <summary>A map known to its callers under put/get and under the short names o (put), d (get), S (remove).</summary>
    internal class KeyValueMap<K, V> : Dictionary<K, V> {
        /// <summary>
        /// Overwrites an existing key, where Dictionary.Add would throw on a duplicate.
        /// </summary>
        public void put(K key, V value) { this[key] = value; }
        /// <summary>
        /// A missing key gives default(V) instead of throwing, so a missing key and a stored
        /// default look the same.
        /// </summary>
        public V get(K key) { V value; return TryGetValue(key, out value) ? value : default(V); }
        public void o(K key, V value) { put(key, value); }
        public V d(K key) { return get(key); }
        /// <summary>Removes a key and gives its value.</summary>
        public V S(K key) { V value = get(key); Remove(key); return value; }
        public bool Contains(K key) { return ContainsKey(key); }
        public int e() { return Count; }
        /// <summary>An enumerator of the keys.</summary>
        public ItemEnumerator Q() { return new ItemEnumerator(new List<K>(Keys).GetEnumerator()); }
    }

    /// <summary>Walks a sequence: AY() moves to the next item, AV() gives it.</summary>
    internal class ItemEnumerator {
        private System.Collections.IEnumerator items;

        public ItemEnumerator(System.Collections.IEnumerator items) { this.items = items; }

        public bool AY() { return items.MoveNext(); }

        /// <summary>
        /// Valid only after AY() has returned true.
        /// </summary>
        public object AV() { return items.Current; }
    }

    /// <summary>A list known by d() (count), kE(i) (get), B(i, item) (set) and e() (to an array).</summary>
    internal class ItemList<E> : List<E> {
        public int d() { return Count; }
        public E kE(int index) { return this[index]; }
        public void B(int index, E item) { this[index] = item; }
        public E[] e() { return ToArray(); }
        /// <summary>
        /// The type argument is ignored; the array is always E[].
        /// </summary>
        public E[] u(Type type) { return ToArray(); }
        public int y() { return Count; }
        public E T(int index) { return this[index]; }
    }

    /// <summary>A list known by d() (count) and u(type) (to an array).</summary>
    internal class ElementList<T> : List<T> {
        public int d() { return Count; }
        public T[] u(Type type) { return ToArray(); }
    }

    /// <summary>A stack of entries, read by position.</summary>
    internal class EntryList : List<object> {
        public int GetCount() { return Count; }
        public object Get(int index) { return this[index]; }
    }

    internal abstract class ObjectBase {
        public override string ToString() { return base.ToString(); }
    }
}

namespace App.DataProvider.EvdeFen {
    /// <summary>Milliseconds of a monotonic clock.</summary>
    internal static class Clock {
        /// <summary>
        /// Starts when the class is first used, so only differences between readings mean anything.
        /// </summary>
        private static readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();

        public static long B() { return watch.ElapsedMilliseconds; }

        public static long GetTicks() { return B(); }
    }
}

namespace App.DataProvider.EvdeFen {
    internal static partial class ByteConverter {
        /// <summary>The bytes of a text (UTF-8).</summary>
        public static byte[] XI(string text) { return System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
    }
}

namespace App.DataProvider.EvdeFen {
    internal static class TextEncoder {
        /// <summary>The parts of a text between separators.</summary>
        public static string[] NV(string text, string separator) { return text == null ? new string[0] : text.Split(new string[] { separator }, System.StringSplitOptions.None); }

        public static bool BX(string text) { return string.IsNullOrEmpty(text); }

        /// <summary>The parts of a list, trimmed when asked (empty parts left out).</summary>
        public static string[] i(string text, string separator, bool trim) {
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            foreach (string part in NV(text, separator)) {
                string p = trim ? part.Trim() : part;
                // Empty parts are dropped even without trimming: "a, ,b" split on "," with trim
                // gives "a" and "b".
                if (p.Length > 0) parts.Add(p);
            }
            return parts.ToArray();
        }

        /// <summary>A number in hexadecimal, at least width bytes (two digits each).</summary>
        public static string N(long value, int width, bool upper) { return value.ToString((upper ? "X" : "x") + (width * 2)); }

        /// <summary>The bytes in lower-case hexadecimal.</summary>
        public static string Bh(byte[] data) { return System.BitConverter.ToString(data).Replace("-", "").ToLowerInvariant(); }
    }
}
