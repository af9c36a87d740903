using System.Collections;

namespace JsonParsing {    /// <summary>
    /// Forward-only cursor over a sequence: XQ moves to the next item, Xf reads it.
    /// </summary>
    internal sealed class rug {
        private IEnumerator items;

        public rug(IEnumerable items) {
            // The enumerator is taken now; for a List, a change made afterwards makes XQ throw
            // InvalidOperationException.
            this.items = items.GetEnumerator();
        }

        public bool XQ() {
            return items.MoveNext();
        }

        /// <summary>
        /// Meaningful only after XQ answered true; the cursor cannot be reset.
        /// </summary>
        public object Xf() {
            return items.Current;
        }
    }}
