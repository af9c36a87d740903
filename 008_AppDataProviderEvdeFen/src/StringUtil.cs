using System;

    /// <summary>String helpers, under the readable and the short names their callers use (global: some callers name it global::StringUtil).</summary>
    internal static class StringUtil {
        /// <summary>
        /// Whitespace-only text is not empty here.
        /// </summary>
        public static bool isEmpty(string text) { return string.IsNullOrEmpty(text); }
        public static bool fx(string text) { return isEmpty(text); }

        /// <summary>
        /// Trims, then takes true/yes/1 or false/no/0, ignoring case for the words; null, empty or
        /// anything else gives defaultValue.
        /// </summary>
        public static bool parseBoolean(string text, bool defaultValue) {
            if (isEmpty(text)) return defaultValue;
            text = text.Trim();
            if (lu(text, "true") || lu(text, "yes") || text == "1") return true;
            if (lu(text, "false") || lu(text, "no") || text == "0") return false;
            return defaultValue;
        }

        public static bool lk(string text, bool defaultValue) { return parseBoolean(text, defaultValue); }

        /// <summary>A whole number, or the default when the text is not one.</summary>
        public static int J(string text, int defaultValue) { int value; return int.TryParse(text, out value) ? value : defaultValue; }

        /// <summary>The text with every occurrence of a part replaced.</summary>
        public static string G(string text, string part, string replacement) { return text.Replace(part, replacement); }

        /// <summary>The key a name is counted under (names equal ignoring case).</summary>
        public static string fU(string text) { return text == null ? null : text.ToUpperInvariant(); }

        /// <summary>The message of the innermost exception.</summary>
        public static string getRootCauseMessage(Exception e) {
            while (e.InnerException != null) e = e.InnerException;
            return e.Message;
        }

        public static string oj(Exception e) { return getRootCauseMessage(e); }

        /// <summary>
        /// A null args array returns format untouched, so braces in it are not treated as
        /// placeholders.
        /// </summary>
        public static string lZ(string format, params string[] args) { return args == null ? format : string.Format(format, args); }

        /// <summary>Equal ignoring case (two nulls are equal).</summary>
        public static bool lu(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        /// <summary>Contains ignoring case.</summary>
        public static bool lR(string text, string part) { return text != null && part != null && text.IndexOf(part, StringComparison.OrdinalIgnoreCase) >= 0; }

        /// <summary>
        /// Same key as fU; null stays null.
        /// </summary>
        public static string fm(string text) { return text == null ? null : text.ToUpperInvariant(); }

        /// <summary>Equal ignoring case.</summary>
        public static bool K(string a, string b) { return lu(a, b); }

        /// <summary>The text from a position on.</summary>
        public static string T(string text, int position) { return text.Substring(position); }

        /// <summary>The text from start up to (not including) end.</summary>
        public static string T(string text, int start, int end) { return text.Substring(start, end - start); }

        /// <summary>The trimmed parts of a list (none for an empty text).</summary>
        public static string[] li(string text, string separator) {
            // Empty or null text gives no parts rather than one empty part.
            if (isEmpty(text)) return new string[0];
            // Empty parts are kept: "a,,b" split on "," gives "a", "", "b".
            string[] parts = text.Split(new string[] { separator }, StringSplitOptions.None);
            for (int n = 0; n < parts.Length; n++) parts[n] = parts[n].Trim();
            return parts;
        }
    }
