namespace PatternBuilder.Core.Entities
{
    /// <summary>
    /// What a vocabulary word does with a similar word: nothing, offer itself, or replace it.
    /// </summary>
    public enum SuggestionOptions
    {
        /// <summary>
        /// None is 0, so an unset field means no suggestion.
        /// </summary>
        None,
        Suggest,
        Replace
    }
}
