namespace PatternBuilder.BusinessLayer.Entities
{
    /// <summary>
    /// What the GeneratePattern screen is used for.
    /// </summary>
    public enum ModePatternControlType
    {
        /// <summary>
        /// Underlying values follow member order: Generate 0, Test 1, Constructor 2.
        /// </summary>
        Generate,
        Test,
        Constructor
    }
}
