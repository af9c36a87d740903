namespace AddrCode.Matching.AccuABRAddresses
{
    /// <summary>Slots of AddrMem.iAZCassFs.</summary>
    public enum EAZDataFile
    {
        AZSTREET = 1,
        AZABR = 2,
        /// <summary>
        /// Slot numbers are not consecutive: 3 to 5 have no name here.
        /// </summary>
        AZSTREETINDEX = 6
    }
}
