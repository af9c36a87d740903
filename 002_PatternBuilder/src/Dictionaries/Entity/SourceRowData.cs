namespace PatternBuilder.Dictionaries.Entity
{
    /// <summary>
    /// A grid row showing one line of source data.
    /// </summary>
    public class SourceRowData
    {
        /// <summary>
        /// Starts null, so readers need to check it before using Data.
        /// </summary>
        public RawData DataRow { get; set; }
    }
}
