using System.Collections.Generic;

namespace rxo180C
{
    /// <summary>
    /// A plain key-to-value map; storing under an existing key replaces the old entry.
    /// </summary>
    internal class CbN<TKey, TValue>
    {
        private Dictionary<TKey, TValue> entries;
        public CbN()
        {
            entries = new Dictionary<TKey, TValue>();
        }


        /// <summary>
        /// Checks whether an entry is cached for the key.
        /// </summary>
        /// <param name="key">Cache key</param>
        /// <returns></returns>
        public bool T(TKey key)
        {
            bool found = entries.ContainsKey(key);
            return found;
        }
        public void C(TKey key, TValue map)
        {
            // The indexer overwrites, so a duplicate key never throws.
            entries[key] = map;
        }
    }
}
