namespace PatternBuilder.Dictionaries.Entity
{
    /// <summary>
    /// One line of test data.
    /// </summary>
    public class RawData
    {
        /// <summary>
        /// The line as typed. PatternDesinger skips blank lines but keeps any spaces around the
        /// others.
        /// </summary>
        public string Data { get; set; }
    }
}
