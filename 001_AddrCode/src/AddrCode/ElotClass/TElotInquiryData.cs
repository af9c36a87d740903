/*
 * Holds the input fields for one lookup and receives the matched sequence.
 */
namespace AddrCode.ElotClass
{
    public class TElotInquiryData
    {
        public string sZip5 = "";
        public string sZip4 = "";
        public string sDp = "";
        public string sRoute = "";
        public string sSequence = "";
    }
}
