using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// Set of strings; b is the count.
    /// </summary>
    internal sealed class ruO {
        private HashSet<string> items = new HashSet<string>();

        public void Add(string item) {
            items.Add(item);
        }

        public bool Contains(string item) {
            // Null answers false without a lookup.
            return item != null && items.Contains(item);
        }

        public int b() {
            return items.Count;
        }
    }}
