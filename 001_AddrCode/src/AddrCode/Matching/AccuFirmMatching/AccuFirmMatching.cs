using AddrCode.DataLayout;

namespace AddrCode.Matching.AccuFirmMatching
{
    public static class AccuFirmMatching
    {
        /// <summary>
        /// Shared by every caller; when none of the branches below applies, it is cleared to its
        /// initial empty value.
        /// </summary>
        public static char[] recordType = new char[2];

        /// <summary>
        /// method used to match the firm information after matching the address information
        /// </summary>
        /// <param name="CustData">customer input information</param>
        /// <param name="MatchingData">address matching structure</param>
        public static void AccuFirmMatch(DataLayout.DataLayout.AccuInputData CustData, DataLayout.DataLayout.AccuMatchingData MatchingData)
        {
            recordType[0] = '\0';
            recordType[1] = '\0';

            // Branch order matters: the first branch whose condition holds sets the type, and the
            // later branches are not checked.
            if (MatchingData.primaryAddrMatch == 1 && MatchingData.secondaryAddrMatch1 == 1 && MatchingData.firmAddrMatch == 1)
            {
                // The second character is a space in every branch that sets a type.
                recordType[0] = 'F';
                recordType[1] = ' ';
            }
            else if (MatchingData.primaryAddrMatch == 1 && MatchingData.secondaryAddrMatch1 == 0 && MatchingData.firmAddrMatch == 1)
            {
                recordType[0] = 'H';
                recordType[1] = ' ';
            }
            else if (MatchingData.primaryAddrMatch == 1 && CustData.custSecondaryAddr1 == 0 && MatchingData.firmAddrMatch == 1)
            {
                recordType[0] = 'F';
                recordType[1] = ' ';
            }
            else if (MatchingData.primaryAddrMatch == 1 && MatchingData.secondaryAddrMatch1 == 1 && CustData.custFirmAddr == 1 && MatchingData.firmAddrMatch == 0)
            {
                recordType[0] = 'H';
                recordType[1] = ' ';
            }
            else if ((MatchingData.primaryAddrMatch == 1 && CustData.custSecondaryAddr1 == 1) && (MatchingData.secondaryAddrMatch1 == 0 && CustData.custFirmAddr == 1 && MatchingData.firmAddrMatch == 0))
            {
                recordType[0] = 'H';
                recordType[1] = ' ';
            }
        }
    }
}
