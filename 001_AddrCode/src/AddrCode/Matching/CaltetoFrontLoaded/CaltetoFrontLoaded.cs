/*
 * Declares a static CaltetoFrontLoadedMatch method whose empty body takes no input and does
 * nothing.
 */
using AddrCode.ACommon;
using AddrCode.DataLayout;
using AddrCode.AddrMem;

namespace AddrCode.Matching.CaltetoFrontLoaded
{
    public static class CaltetoFrontLoaded
    {

        public static void CaltetoFrontLoadedMatch()
        {
        }


    }
}
