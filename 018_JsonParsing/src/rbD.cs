using System.Collections.Generic;

namespace JsonParsing {    /// <summary>
    /// List with g as the count.
    /// </summary>
    internal sealed class rbD<T> : List<T> {
        /// <summary>
        /// Returns Count unchanged, so g and Count always agree.
        /// </summary>
        public int g() {
            return Count;
        }
    }}
