namespace JsonParsing {    /// <summary>
    /// One node of a parsed BSON/JSON document: H is the type (the parser's DT_* codes), p the
    /// name, U the value text, C the parent and b the children in document order.
    /// </summary>
    internal sealed class BsonElement {
        public int H;
        public string p;
        public string U;
        public BsonElement C;
        /// <summary>
        /// The child list is created with the node, so a new node always has a list to add children
        /// to.
        /// </summary>
        public rbD<BsonElement> b = new rbD<BsonElement>();
    }}
