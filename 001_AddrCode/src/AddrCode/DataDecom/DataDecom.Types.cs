namespace AddrCode.DataDecom
{
    /// <summary>Bits of a street record's attribute byte.</summary>
    public enum EAttribute
    {
        NO_STREET_RECORD = 0,
        UNIT_RANGE = 1,
        INDEX_2_BYTE = 2,
        INDEX_3_BYTE = 3,
        /// <summary>
        /// INDX_3_BYTE shares the value 3 with INDEX_3_BYTE, so the two names compare equal.
        /// </summary>
        INDX_3_BYTE = 3,
        LACS = 4,
        ALIAS_NAME = 5
    }

    /// <summary>Record type codes written to rec_type for the special record kinds.</summary>
    public enum SL
    {
        HOUSE_NUMBER = 'S',
        FIRM_NAME = 'F',
        MILITARY_NAME = 'M'
    }
}
