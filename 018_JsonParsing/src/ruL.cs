using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// Map from a key to a value that keeps insertion order; J answers null for a missing key and C
    /// adds or replaces.
    /// </summary>
    internal sealed class ruL {
        private Dictionary<object, object> map = new Dictionary<object, object>();
        private List<object> keys = new List<object>();

        public object J(object key) {
            object value;
            // A null key answers null instead of throwing, because Dictionary rejects null keys.
            return key != null && map.TryGetValue(key, out value) ? value : null;
        }

        /// <summary>
        /// Unlike J and ContainsKey, a null key throws ArgumentNullException here. Replacing a
        /// value keeps the key's first position.
        /// </summary>
        public void C(object key, object value) {
            if (!map.ContainsKey(key))
                keys.Add(key);
            map[key] = value;
        }

        public bool ContainsKey(object key) {
            return key != null && map.ContainsKey(key);
        }

        /// <summary>
        /// Number of keys.
        /// </summary>
        public int i() {
            return keys.Count;
        }

        /// <summary>
        /// The keys, in the order they were first added.
        /// </summary>
        public rug q() {
            // Copies the key list, so calling C while walking the cursor does not break the
            // enumeration.
            return new rug(new List<object>(keys));
        }
    }}
