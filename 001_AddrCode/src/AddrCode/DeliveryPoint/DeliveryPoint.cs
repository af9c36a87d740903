using System;
using AddrCode.Parser;

namespace AddrCode.DeliveryPoint
{
    /// <summary>
    /// Works out the delivery point barcode digits (DPB) of the matched record: the last two
    /// digits of the primary number for street and high-rise records, of the box number for PO
    /// boxes; "99" for general delivery; the last two of the secondary number when the record
    /// is a high-rise with a unit.
    /// </summary>
    public static class DeliveryPoint
    {
        /// <summary>
        /// The check digit brings the digit sum of ZIP, add-on and DP up to a multiple of 10.
        /// Example: 12345, 6789 and 01 sum to 46, so DPB[2] is '4'. A sum of 50 gives '0'.
        /// </summary>
        public static void DPDecomp(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, byte recType)
        {
            if (rec.DPB == null) rec.DPB = new byte[3];
            string number = "";
            if (recType == (byte)'G') number = "99";
            else if (recType == (byte)'H' && CAccuParser.m_rAccuAddrRecord.psnumA[0] != 0 && CAccuParser.m_rAccuAddrRecord.psnumA[0] != ' ')
                number = Digits(CAccuParser.m_rAccuAddrRecord.psnumA);
            else
                number = Digits(CAccuParser.m_rAccuAddrRecord.ppnumA);
            if (number.Length == 0) number = "99";
            if (number.Length == 1) number = "0" + number;
            number = number.Substring(number.Length - 2);
            rec.DPB[0] = (byte)number[0];
            rec.DPB[1] = (byte)number[1];
            int sum = 0;
            foreach (byte b in rec.zip_code) if (b >= '0' && b <= '9') sum += b - '0';
            foreach (byte b in rec.addon_low) if (b >= '0' && b <= '9') sum += b - '0';
            sum += (number[0] - '0') + (number[1] - '0');
            rec.DPB[2] = (byte)('0' + (10 - sum % 10) % 10);
        }

        /// <summary>
        /// Returns the first run of ASCII digits. Leading non-digits are skipped, and a NUL or a
        /// non-digit after the run ends it. Example: " 12A" gives "12".
        /// </summary>
        private static string Digits(byte[] b)
        {
            string s = "";
            foreach (byte x in b)
            {
                if (x >= '0' && x <= '9') s += (char)x;
                else if (x == 0 || s.Length > 0) break;
            }
            return s;
        }
    }
}
