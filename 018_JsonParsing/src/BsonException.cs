using System;

namespace JsonParsing {    /// <summary>
    /// Error raised while reading or writing BSON and JSON.
    /// </summary>
    internal class BsonException : Exception {
        /// <summary>
        /// The message text goes to Exception.Message unchanged.
        /// </summary>
        public BsonException(string message) : base(message) {
        }
    }}
