using System;
using System.Collections.Generic;

namespace EvdeFen.SugarCRM
{
	// Map with the put/get calls of the operation code; get gives null for a missing key.
	internal class HashMap<K, V> : Dictionary<K, V>
	{
		public HashMap()
		{
		}

		public HashMap(IEqualityComparer<K> comparer) : base(comparer)
		{
		}

		public void put(K key, V value)
		{
			// An existing key is overwritten, not rejected.
			this[key] = value;
		}

		public V get(K key)
		{
			V value;
			// A null key gives default(V) here instead of the indexer's ArgumentNullException.
			return key != null && TryGetValue(key, out value) ? value : default(V);
		}
	}

	// List with the size() call of the operation code.
	internal class ArrayList<T> : List<T>
	{
		public int size()
		{
			return Count;
		}
	}
}
