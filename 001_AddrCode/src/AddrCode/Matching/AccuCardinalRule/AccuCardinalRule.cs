/*
 * Checks how the customer's primary and post direction flags line up with the matching data's
 * direction-match flags, covering both the customer-supplied (1) and not-supplied (0) cases.
 */
using AddrCode.DataLayout;

namespace AddrCode.Matching.AccuCardinalRule
{
    public static class AccuCardinalRule
    {
        /// <summary>
        /// Each of the four checks pairs one customer direction flag value with a match flag of 1.
        /// </summary>
        public static void AccuCardinalRuleMatch(DataLayout.DataLayout.AccuInputData CustData, DataLayout.DataLayout.AccuMatchingData MatchingData)
        {
            //Cardinal Direction
            if (CustData.custPriDirAddr == 1 && MatchingData.priDirMatch == 1)
            {
            }

            //Post Direction
            if (CustData.custPstDirAddr == 1 && MatchingData.pstDirMatch == 1)
            {
            }

            //Cardinal Direction
            if (CustData.custPriDirAddr == 0 && MatchingData.priDirMatch == 1)
            {
            }

            //Post Direction
            if (CustData.custPstDirAddr == 0 && MatchingData.pstDirMatch == 1)
            {
            }
        }
    }
}
