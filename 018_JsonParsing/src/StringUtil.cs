namespace JsonParsing {    /// <summary>
    /// String helpers.
    /// </summary>
    internal static class StringUtil {
        /// <summary>
        /// The text from start up to, but not including, end.
        /// </summary>
        public static string b(string text, int start, int end) {
            // end is exclusive and is not a length: b("abcd", 1, 3) is "bc".
            return text.Substring(start, end - start);
        }

        public static string h(string text, int start) {
            return text.Substring(start);
        }

        public static string L(TextAccumulator text, int start) {
            return text.ToString().Substring(start);
        }

        public static string[] u(string text, string separator) {
            // Empty pieces are kept: "a,,b" split on "," gives three parts.
            return text.Split(new[] { separator }, System.StringSplitOptions.None);
        }

        public static bool AreEqual(string a, string b) {
            return string.Equals(a, b, System.StringComparison.Ordinal);
        }
    }}
