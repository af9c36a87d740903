namespace AddrCode.CAccuLink
{
    /// <summary>SuiteLink states of the secondary number.</summary>
    public static class CAccuLink
    {
        /// <summary>
        /// The explicit values fix the int each state casts to, so renumbering would change any
        /// stored or compared number.
        /// </summary>
        public enum States
        {
            SECONDARY_NUMBER_NOMATCH = 0,
            SECONDARY_NUMBER_MATCH = 1,
            INVALID_SECONDARY_NUMBER = 2
        }
    }
}
