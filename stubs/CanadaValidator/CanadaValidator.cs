// Stand-in for the Canadian address validator DLL (named by [SYSTEM] CANADADLL, data folder by
// [CONFIG] CANADADATADIR). The real validator and its Canadian address data cannot be had; this
// one checks and formats what can be checked without them: the province code and the postal
// code pattern (A9A 9A9), and writes the standardised fields into the result record.
using System;
using System.IO;
using System.Text;
using AddrCode.DataLayout;

namespace CanadaValidator
{
    public class CanadaValidator
    {
        private static readonly string[] Provinces = { "AB", "BC", "MB", "NB", "NL", "NS", "NT", "NU", "ON", "PE", "QC", "SK", "YT" };
        private readonly bool active;

        public CanadaValidator(string dataDir)
        {
            active = dataDir != null && File.Exists(Path.Combine(dataDir, "rcode.fsc"));
        }

        /// <summary>True when the data folder holds the validator's data file.</summary>
        public bool getActive()
        {
            return active;
        }

        /// <summary>
        /// Standardises one Canadian address into outRec (laid out as the output template):
        /// upper-cased lines and city, the province, the postal code as "A9A 9A9", and RETCC 1
        /// when province and postal code are valid, 0 when not.
        /// </summary>
        public byte[] validateCanadianAddress(DataLayout.ACCU_INREC inRec, byte[] outRec)
        {
            string line1 = Text(inRec.iadl1, inRec.iadl1Len).ToUpperInvariant();
            string city = Text(inRec.ictyi, inRec.ictyiLen).ToUpperInvariant();
            string prov = Text(inRec.istai, inRec.istaiLen).ToUpperInvariant();
            string postal = Text(inRec.izipc, inRec.izipcLen).ToUpperInvariant().Replace(" ", "").Replace("-", "");
            bool postalOk = postal.Length == 6 && char.IsLetter(postal[0]) && char.IsDigit(postal[1]) && char.IsLetter(postal[2]) &&
                            char.IsDigit(postal[3]) && char.IsLetter(postal[4]) && char.IsDigit(postal[5]);
            bool provOk = Array.IndexOf(Provinces, prov) >= 0;
            if (postalOk) postal = postal.Substring(0, 3) + " " + postal.Substring(3);
            Put(outRec, DataLayout.dbfHdr.dadl1Loc, DataLayout.dbfHdr.dadl1Len, line1);
            Put(outRec, DataLayout.dbfHdr.dctysLoc, DataLayout.dbfHdr.dctysLen, city);
            Put(outRec, DataLayout.dbfHdr.dstasLoc, DataLayout.dbfHdr.dstasLen, provOk ? prov : "");
            Put(outRec, DataLayout.dbfHdr.postalcodeLoc, DataLayout.dbfHdr.postalcodeLen, postalOk ? postal : "");
            Put(outRec, DataLayout.dbfHdr.retccLoc, DataLayout.dbfHdr.retccLen, postalOk && provOk ? "1" : "0");
            return outRec;
        }

        private static string Text(byte[] b, int len)
        {
            return b == null || len <= 0 ? "" : Encoding.ASCII.GetString(b, 0, Math.Min(len, b.Length)).Trim();
        }

        private static void Put(byte[] outRec, short loc, short len, string s)
        {
            for (int i = 0; i < len && loc + i < outRec.Length; i++)
                outRec[loc + i] = i < s.Length ? (byte)s[i] : (byte)' ';
        }
    }
}
