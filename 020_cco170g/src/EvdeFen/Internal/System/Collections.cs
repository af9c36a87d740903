using System;
using System.Collections.Generic;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// List: He gets an item, x is the count.
    /// </summary>
    internal class llA<T> : List<T>
    {
        public T He(int index)
        {
            // An index outside 0 to Count-1 throws ArgumentOutOfRangeException.
            return this[index];
        }

        public int x()
        {
            return this.Count;
        }
    }

    /// <summary>
    /// List of names.
    /// </summary>
    internal class lMc<T> : List<T>
    {
    }

    /// <summary>
    /// Map from name to value, in the order of insertion: N puts, j gets (null when absent), y removes.
    /// </summary>
    internal class lMz : Dictionary<String, Object>
    {
        public void N(String key, Object value)
        {
            this[key] = value;
        }

        public Object j(String key)
        {
            Object value;
            // A stored null and a missing key both give null.
            return this.TryGetValue(key, out value) ? value : null;
        }

        public void y(String key)
        {
            // Removing a key that is not there does nothing.
            this.Remove(key);
        }
    }

    /// <summary>
    /// Lookup table.
    /// </summary>
    internal class llf<K, V> : Dictionary<K, V>
    {
    }
}
