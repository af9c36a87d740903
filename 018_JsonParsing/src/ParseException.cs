namespace JsonParsing {    /// <summary>
    /// Error raised when JSON markup or a BSON message cannot be parsed.
    /// </summary>
    internal class ParseException : BsonException {
        /// <summary>
        /// This derives from BsonException, so catching BsonException also catches parse errors.
        /// </summary>
        public ParseException(string message) : base(message) {
        }
    }}
