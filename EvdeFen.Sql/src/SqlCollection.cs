using System;
using System.Collections;
using System.Collections.Generic;

namespace EvdeFen.Sql {

  /// <summary>
  /// An ordered list of SQL model items, read with the Java-style Get/Size/Add calls and, through
  /// IList, with the .NET ones.
  /// </summary>
  public class SqlCollection<T> : IList<T> {
    private readonly List<T> _items = new List<T>();

    public SqlCollection() {
    }

    /// <summary>
    /// A null sequence gives an empty collection rather than throwing.
    /// </summary>
    public SqlCollection(IEnumerable<T> items) {
      if (items != null) {
        _items.AddRange(items);
      }
    }

    public void Add(T item) {
      _items.Add(item);
    }

    public T Get(int index) {
      return _items[index];
    }

    public void Set(int index, T item) {
      _items[index] = item;
    }

    public int Size() {
      return _items.Count;
    }

    public void Clear() {
      _items.Clear();
    }

    public T[] ToArray() {
      return _items.ToArray();
    }

    /// <summary>
    /// foreach over a SqlCollection binds to this public method, so it gets a
    /// SqlCollectionEnum&lt;T&gt; directly; the interface versions below return the same
    /// enumerator.
    /// </summary>
    public SqlCollectionEnum<T> GetEnumerator() {
      return new SqlCollectionEnum<T>(_items);
    }

    IEnumerator<T> IEnumerable<T>.GetEnumerator() {
      return GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    public int Count {
      get { return _items.Count; }
    }

    public bool IsReadOnly {
      get { return false; }
    }

    public T this[int index] {
      get { return _items[index]; }
      set { _items[index] = value; }
    }

    public int IndexOf(T item) {
      return _items.IndexOf(item);
    }

    public void Insert(int index, T item) {
      _items.Insert(index, item);
    }

    public void RemoveAt(int index) {
      _items.RemoveAt(index);
    }

    public bool Remove(T item) {
      return _items.Remove(item);
    }

    public bool Contains(T item) {
      return _items.Contains(item);
    }

    public void CopyTo(T[] array, int arrayIndex) {
      _items.CopyTo(array, arrayIndex);
    }
  }

  /// <summary>Enumerator over a SqlCollection (disposable, as callers dispose it).</summary>
  public sealed class SqlCollectionEnum<T> : IEnumerator<T> {
    /// <summary>
    /// The enumerator reads the live list, not a snapshot, and nothing detects changes during a
    /// loop. MoveNext re-reads Count each step, so items added mid-loop are visited.
    /// </summary>
    private readonly List<T> _items;
    private int _index = -1;

    internal SqlCollectionEnum(List<T> items) {
      _items = items;
    }

    public T Current {
      // Before the first MoveNext, or after the last, the index is -1 or past the end, and the
      // list indexer throws.
      get { return _items[_index]; }
    }

    object IEnumerator.Current {
      get { return Current; }
    }

    public bool MoveNext() {
      _index++;
      return _index < _items.Count;
    }

    public void Reset() {
      _index = -1;
    }

    public void Dispose() {
    }
  }
}
