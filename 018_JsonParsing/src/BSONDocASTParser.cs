/*
 * Declares an empty class whose only constructor takes no arguments and does nothing.
 */
namespace JsonParsing {    class BsonReaderDefaults {
        public BsonReaderDefaults() {
        }
    }}
