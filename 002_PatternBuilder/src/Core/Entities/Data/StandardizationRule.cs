namespace PatternBuilder.Core.Entities.Data
{
    /// <summary>
    /// A rule of a product definition: whether a match is required or excludes the definition,
    /// and its place in the rule order.
    /// </summary>
    public class StandardizationRule
    {
        /// <summary>
        /// Both flags may be set at once; nothing here keeps them apart.
        /// </summary>
        public bool IsRequired { get; set; }

        public bool IsExclude { get; set; }

        public int Order { get; set; }
    }
}
