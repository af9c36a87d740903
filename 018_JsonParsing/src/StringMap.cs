using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// Dictionary that keeps its keys in insertion order and answers null for a missing key.
    /// </summary>
    internal class StringMap<K, V> {
        private Dictionary<K, V> map = new Dictionary<K, V>();
        private List<K> keys = new List<K>();

        /// <summary>
        /// Adds the key or replaces its value.
        /// </summary>
        public void b(K key, V value) {
            // Only a new key is recorded, so replacing a value keeps the key's first position.
            if (!map.ContainsKey(key))
                keys.Add(key);
            map[key] = value;
        }

        public V E(K key) {
            V value;
            // A null key answers default(V) instead of making the dictionary throw.
            return key != null && map.TryGetValue(key, out value) ? value : default(V);
        }

        public bool ContainsKey(object key) {
            // A null key, or one of another type, simply answers false.
            return key is K && map.ContainsKey((K)key);
        }

        /// <summary>
        /// The keys, in the order they were first added.
        /// </summary>
        public rug T() {
            // The list passed on is a copy, so later changes to the map do not alter it.
            return new rug(new List<K>(keys));
        }

        public void Clear() {
            map.Clear();
            keys.Clear();
        }
    }}
