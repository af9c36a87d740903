/*
 * TElotRecordHeader holds the flags decoded from a record's flag byte, along with a block's record
 * count and current position. clear resets it before each new header. TElotRecordData holds one
 * decoded record as strings, and Copy lets later block members start from the first member's
 * values.
 */
namespace AddrCode.ElotClass
{
    public class TElotRecordHeader
    {
        public int nBlockRecordCount = 0;
        /// <summary>
        /// Counts the block records read so far. When it reaches nBlockRecordCount, the next fetch
        /// reads a new header.
        /// </summary>
        public int nBlockRecordCurrent = 0;
        public bool fIsBlock = false;
        public bool fFlagIsA = false;
        public bool fPlus2Range = false;
        public bool fSequenceLg = false;
        public bool fSequence255 = false;
        public bool fBlockSequenceLg = false;
        public bool fHaveRoute = false;
        public bool fNewZip7 = false;

        public void clear()
        {
            nBlockRecordCount = 0;
            nBlockRecordCurrent = 0;
            fIsBlock = false;
            fFlagIsA = false;
            fPlus2Range = false;
            fSequenceLg = false;
            fSequence255 = false;
            fBlockSequenceLg = false;
            fHaveRoute = false;
            fNewZip7 = false;
        }
    }


    public class TElotRecordData
    {
        public string sZip5 = "";
        public string sZip4Low = "";
        public string sZip4High = "";
        /// <summary>
        /// Stays empty when a record has no route, and lookups then treat the DP as having no lower
        /// bound.
        /// </summary>
        public string sDpLow = "";
        public string sDpHigh = "";
        public string sRoute = "";
        public string sSequence = "";
        public string sDefRoute = "";

        public void Copy(TElotRecordData rRecordData)
        {
            sZip5 = rRecordData.sZip5;
            sZip4Low = rRecordData.sZip4Low;
            sZip4High = rRecordData.sZip4High;
            sDpLow = rRecordData.sDpLow;
            sDpHigh = rRecordData.sDpHigh;
            sRoute = rRecordData.sRoute;
            sSequence = rRecordData.sSequence;
            sDefRoute = rRecordData.sDefRoute;
        }
    }
}
