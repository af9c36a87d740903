using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// A row of cells by position (or a list of values in one cell). Each item is a string, null
    /// or a nested ruj; b grows the row with nulls, w sets a position, a appends another row's
    /// items.
    /// </summary>
    internal sealed class ruj {
        private List<object> items = new List<object>();

        public int D() {
            return items.Count;
        }

        public object E(int index) {
            // The index must lie below D.
            return items[index];
        }

        /// <summary>
        /// Pads the row with nulls up to size items.
        /// </summary>
        public void b(int size) {
            // Never shrinks: a size at or below D leaves the row as it is.
            while (items.Count < size)
                items.Add(null);
        }

        public void w(object value, int index) {
            // Replaces only and never grows the row, so call b first for an index at or past D.
            items[index] = value;
        }

        public void Add(object value) {
            items.Add(value);
        }

        public void a(ruj other) {
            // Copies the item references, so nested ruj values are then shared with other.
            items.AddRange(other.items);
        }

        public void Clear() {
            items.Clear();
        }
    }}
