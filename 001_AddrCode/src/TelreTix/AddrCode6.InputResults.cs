/*
 * Decodes fixed-position text fields from an output record: each accessor takes the slice at the
 * offset and length given by DataLayout.dbfHdr, reads it as ASCII and trims the padding. Most read
 * the shared outRec buffer, while the ForMultiThread variant reads a buffer the caller passes in.
 */
using System;
using System.Text;
using AddrCode;
using AddrCode.DataLayout;
using Newtonsoft.Json;

namespace TelreTix
{
    public partial class AddrCode6 : iAddrCode6
    {
        //COM
        public string AZGetResult_iprurb_AX()
        {
            string siprurb = "";
            siprurb = Encoding.ASCII.GetString(outRec, (int)DataLayout.dbfHdr.iprurbLoc, (int)DataLayout.dbfHdr.iprurbLen).Trim();
            return siprurb;
        }

        public void AZGetResult_iadl3(ref string siadl3)
        {
            siadl3 = Encoding.ASCII.GetString(outRec, (int)DataLayout.dbfHdr.iadl3Loc, (int)DataLayout.dbfHdr.iadl3Len).Trim();
        }

        public void AZGetResult_iadl3_ForMultiThread(ref string siadl3, byte[] outputRec)
        {
            // Reads the caller's buffer rather than outRec, and GetString throws if the slice runs
            // past the end of outputRec.
            siadl3 = Encoding.ASCII.GetString(outputRec, (int)DataLayout.dbfHdr.iadl3Loc, (int)DataLayout.dbfHdr.iadl3Len).Trim();
        }

        public string AZGetResult_iadl3_AX()
        {
            string siadl3 = "";
            // Same decoding as the ref overload, but the value is returned instead.
            siadl3 = Encoding.ASCII.GetString(outRec, (int)DataLayout.dbfHdr.iadl3Loc, (int)DataLayout.dbfHdr.iadl3Len).Trim();
            return siadl3;
        }
    }
}
