namespace PatternBuilder.Core.Entities.Data.PropertyObjects
{
    /// <summary>
    /// How many times a pattern may occur; N and M are RegexProperties.From and To.
    /// </summary>
    public enum RegexQuantifiers
    {
        /// <summary>
        /// None adds no quantifier; RegexHelper returns "" for it.
        /// </summary>
        None,
        ZeroOrMore,
        OneOrMore,
        ZeroOrOne,
        ExactlyN,
        AtLeastN,
        BetweenNAndM
    }
}
