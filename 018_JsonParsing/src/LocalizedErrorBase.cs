namespace JsonParsing {    /// <summary>
    /// A table of error texts by language and key.
    /// </summary>
    internal interface LocalizedErrorBase {
        /// <summary>
        /// The text returned may hold string.Format placeholders, which MessageResources.b fills
        /// in.
        /// </summary>
        string Localize(string language, string key);
    }}
