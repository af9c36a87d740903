namespace JsonParsing {    /// <summary>
    /// Receives the events of BsonBinaryReader: jQ when an element starts (name and BSON type),
    /// oW with its value text, ot when it ends, and jf for a value given with its type.
    /// </summary>
    internal interface IBsonHandler {
        /// <summary>
        /// The name and type come before the value; ot later closes the element.
        /// </summary>
        void jQ(string name, int type);
        void oW(string value);
        void ot(string name);
        void jf(int type, string value);
    }}
