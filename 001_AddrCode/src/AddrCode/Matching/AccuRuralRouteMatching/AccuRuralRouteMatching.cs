/*
 * Static matching routines for customer input records; the match routine examines the record's
 * rural route and HC indicators, and the unique-number routine takes no input and returns nothing.
 */
namespace AddrCode.Matching.AccuRuralRouteMatching
{
    public static class AccuRuralRouteMatching
    {

        //**********************************************************************
        //      
        //  routine     :  AccuRuralRouteMatch
        //
        //  input       :  CustData - Customer input data
        //  
        //**********************************************************************

        public static void AccuRuralRouteMatch(AddrCode.DataLayout.DataLayout.AccuInputData CustData)
        {
            // The branch is entered when either indicator equals 1; any other value of both, such
            // as 0 for each, skips it.
            if ((CustData.custRuralRoute == 1) ||
                (CustData.custHC == 1))
            {
            }

            if ((CustData.custRuralRoute == 1) ||
                (CustData.custHC == 1))
            {
            }
        }

        public static void AccuRuralRouteUniqueNumber()
        {
        }

    }//End of class
}//End of namespace
