namespace JsonParsing {    /// <summary>
    /// Takes the rows JsonXmlWriter produces: P one row (the writer's current one), H a batch.
    /// </summary>
    internal interface rn {
        /// <summary>
        /// The writer is passed whole, so an implementation can also read its Rows.
        /// </summary>
        void P(riQ writer);
        void H(rbD<rWj> rows);
    }}
