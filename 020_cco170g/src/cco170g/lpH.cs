using System;

namespace cco170g
{
    /// <summary>
    /// Path and text helpers.
    /// </summary>
    internal static class lpH
    {
        /// <summary>
        /// The text from start up to, not including, end.
        /// </summary>
        public static String D(String value, int start, int end)
        {
            // End is exclusive: D("abcdef", 1, 4) gives "bcd". An end before start throws.
            return value.Substring(start, end - start);
        }

        /// <summary>
        /// Whether two names are the same, ignoring case.
        /// </summary>
        public static bool y(String a, String b)
        {
            // Two nulls count as equal.
            return String.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }
}
