using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace FacebookConnector {
  /// <summary>A row of named values; a name may hold several values (name#).</summary>
  internal class ResultItem {
    protected List<KeyValuePair<string, List<string>>> entries = new List<KeyValuePair<string, List<string>>>();

    /// <summary>
    /// Names match case-insensitively. The first entry added under a name wins.
    /// </summary>
    protected List<string> Find(string name) {
      foreach (KeyValuePair<string, List<string>> entry in entries) {
        if (string.Equals(entry.Key, name, StringComparison.OrdinalIgnoreCase)) {
          return entry.Value;
        }
      }
      return null;
    }

    protected List<string> Values(string name) {
      List<string> values = Find(name);
      if (values == null) {
        values = new List<string>();
        entries.Add(new KeyValuePair<string, List<string>>(name, values));
      }
      return values;
    }

    /// <summary>
    /// Null both for a missing name and for a name that holds no values.
    /// </summary>
    public string Y(string name) {
      List<string> values = Find(name);
      return values == null || values.Count == 0 ? null : values[0];
    }

    public void Tm(string name, string value) {
      List<string> values = Values(name);
      values.Clear();
      values.Add(value);
    }

    /// <summary>The value at a 1-based position.</summary>
    public string n(string name, int position) {
      List<string> values = Find(name);
      // Position 0 or past the count gives null rather than throwing.
      return values == null || position < 1 || position > values.Count ? null : values[position - 1];
    }

    public void ew(string name) {
      entries.RemoveAll(e => string.Equals(e.Key, name, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>The names that match a pattern with '*'.</summary>
    public ResultList t(string pattern) {
      // Everything but '*' is matched literally, and the match is anchored and ignores case.
      // "Error*" matches "ErrorCode" and also "error".
      Regex regex = new Regex("^" + Regex.Escape(pattern).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
      ResultList names = new ResultList();
      foreach (KeyValuePair<string, List<string>> entry in entries) {
        if (regex.IsMatch(entry.Key)) {
          names.Add(entry.Key);
        }
      }
      return names;
    }

    public int H(string name) {
      List<string> values = Find(name);
      return values == null ? 0 : values.Count;
    }

    public List<KeyValuePair<string, List<string>>> I() {
      // This is the live list, so changes made through it change the record.
      return entries;
    }

    public void v(List<KeyValuePair<string, List<string>>> items) {
      // The snapshot lets a record pass its own I() here; Values may append to that list while it
      // is being walked.
      foreach (KeyValuePair<string, List<string>> entry in items.ToArray()) {
        List<string> values = Values(entry.Key);
        values.Clear();
        values.AddRange(entry.Value);
      }
    }
  }

  /// <summary>A record of inputs or outputs. rB on "name#" adds a value, on "name" sets it.</summary>
  internal class EntityRecord : ResultItem, IRowAdapter {
    public EntityRecord() {
    }

    public EntityRecord(EntityRecord other) {
      if (other != null) {
        foreach (KeyValuePair<string, List<string>> entry in other.entries) {
          // Each value list is copied, so the new record and the original never share lists.
          entries.Add(new KeyValuePair<string, List<string>>(entry.Key, new List<string>(entry.Value)));
        }
      }
    }

    public ResultItem K() { return this; }

    public string eZ(string name) { return Y(name); }

    public void rB(string name, string value) {
      // rB("a#","1") and then rB("a#","2") leave a holding 1 and 2. A following rB("a","3") leaves
      // only 3.
      if (name != null && name.EndsWith("#")) {
        Values(name.Substring(0, name.Length - 1)).Add(value);
      } else {
        Tm(name, value);
      }
    }

    public void Di(string name) { ew(name); }

    public string[] em() {
      List<string> names = new List<string>();
      foreach (KeyValuePair<string, List<string>> entry in entries) {
        names.Add(entry.Key);
      }
      return names.ToArray();
    }

    public void ii(string name, string value, int index) {
      List<string> values = Values(name);
      // The index is 0-based and gaps are filled with null. Index 2 on an empty name gives [null,
      // null, value].
      while (values.Count <= index) {
        values.Add(null);
      }
      values[index] = value;
    }
  }

  internal class ResultList : List<object> {
    public int K() { return Count; }
    public object K(int index) { return this[index]; }
    public object b(int index) { return this[index]; }
  }

  internal class RowList<T> : List<T> {
  }

  internal class ValueList<T> : List<T> {
    public int E() { return Count; }
    public T rm(int index) { return this[index]; }
    public void I(int index, T value) { this[index] = value; }
    public StringEnumerator<T> U() { return new StringEnumerator<T>(this); }
  }

  internal class StringEnumerator<T> : IDisposable {
    private IEnumerator<T> inner;
    public T Current;

    public StringEnumerator(IEnumerable<T> items) { inner = items.GetEnumerator(); }

    public bool MoveNext() {
      bool moved = inner.MoveNext();
      // After the end, Current is reset to default rather than keeping the last item.
      Current = moved ? inner.Current : default(T);
      return moved;
    }

    public T get_Current() { return Current; }

    public void Dispose() { inner.Dispose(); }
  }

  /// <summary>A map read with d (null when missing); string keys ignore case.</summary>
  internal class KeyValueStore<K, V> : Dictionary<K, V> {
    /// <summary>
    /// The case-insensitive comparer is only used when the key type is string. Other key types use
    /// default equality.
    /// </summary>
    public KeyValueStore() : base(typeof(K) == typeof(string) ? (IEqualityComparer<K>)(object)StringComparer.OrdinalIgnoreCase : EqualityComparer<K>.Default) {
    }

    public void P(K key, V value) { this[key] = value; }

    public V d(K key) {
      V value;
      // A null key gives default instead of the exception Dictionary would throw.
      return key != null && TryGetValue(key, out value) ? value : default(V);
    }

    public bool Contains(K key) { return key != null && ContainsKey(key); }

    /// <summary>
    /// The keys are copied, so the map may change while they are enumerated.
    /// </summary>
    public KeyEnumerator A() { return new KeyEnumerator(new List<K>(Keys)); }
  }

  internal class ParameterBag : KeyValueStore<string, string> {
    public void s(string key, string value) { P(key, value); }
    public string F(string key) { return d(key); }
    public KeyEnumerator O() { return A(); }
    public int X() { return Count; }
  }

  internal class KeyEnumerator {
    private IEnumerator inner;

    public KeyEnumerator(IEnumerable keys) { inner = keys.GetEnumerator(); }

    public bool DD() { return inner.MoveNext(); }

    public object De() { return inner.Current; }
  }

  internal class DescriptionBuilder {
    private StringBuilder text;

    public DescriptionBuilder() { text = new StringBuilder(); }
    public DescriptionBuilder(int capacity) { text = new StringBuilder(capacity); }

    public void DQ(string value) { text.Append(value); }
    public void DQ(char value) { text.Append(value); }
    public int Y() { return text.Length; }

    public override string ToString() { return text.ToString(); }
  }
}
