namespace JsonParsing {    /// <summary>
    /// Builds exceptions from a table of localized error texts.
    /// </summary>
    internal static class MessageResources {
        /// <summary>
        /// The language the error tables are written in.
        /// </summary>
        public static string v = "en";

        /// <summary>
        /// Looks the key up in the table and fills in the arguments.
        /// </summary>
        public static BsonException b(LocalizedErrorBase resources, string language, string key, params object[] args) {
            string text = resources.Localize(language, key);
            // Without arguments the text is used as it stands, so braces in it need no escaping.
            if (args != null && args.Length > 0)
                text = string.Format(text, args);
            return new BsonException(text);
        }
    }}
