/*
 * Tests a customer input record for PO box matching by checking flags set to 1: a dash or a
 * leading zero in the primary address, then, separately, rural route or HC.
 */
namespace AddrCode.Matching.AccuPOBoxMatching
{
    #region Dependencies
    using static AddrCode.DataLayout.DataLayout;
    #endregion

    public static class AccuPOBoxMatching
    {

        /// <summary>
        /// Called from AccuMatchingTypeDecisionEqualRankBasedOnAccuracy
        /// </summary>
        public static void AccuPOBoxMatching1(AccuInputData CustData)
        {
            /*-----------PO BOX EXACT MATCH007----------------*/
            if (CustData.custPrimaryAddrHasDash == 1)
            {
            }
            else if (CustData.custPrimaryAddrHasLeadingZero == 1)
            {
            }

            // This check runs whether or not a dash or leading-zero branch was taken.
            if (CustData.custRuralRoute == 1 || CustData.custHC == 1)
            {
            }
        }
    }
}
