using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// List with M as the count and O removing the item at a position.
    /// </summary>
    internal sealed class ruX<T> : List<T> {
        public new int IndexOf(object item) {
            // Takes any object: one that is not a T, including null, answers -1 instead of failing
            // the cast.
            return item is T ? base.IndexOf((T)item) : -1;
        }

        public void O(int index) {
            RemoveAt(index);
        }

        public int M() {
            return Count;
        }
    }}
