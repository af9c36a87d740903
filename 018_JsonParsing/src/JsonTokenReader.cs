namespace JsonParsing {    /// <summary>
    /// Receives the tokens of a JSON document from the tokenizer g: OpenToken for a member name,
    /// "{" or "[" (after it is pushed on the token stack), WriteValue for a scalar's text, and
    /// HandleToken when a member ends (its name), an array item ends ("") or a container closes
    /// ("}" or "]", before it is popped).
    /// </summary>
    internal interface JsonTokenReader {
        /// <summary>
        /// The token is already on the stack when this runs, so g.x() counts it.
        /// </summary>
        void OpenToken(string token);
        void WriteValue(string token);
        /// <summary>
        /// This is called before the pop, so the level that is ending is still on the stack.
        /// </summary>
        void HandleToken(string token);
    }}
