using System;
using AddrCode.DataLayout;
using AddrCode.Parser;
using AddrCode.ACommon;

namespace AddrCode.Compare
{
    /// <summary>
    /// Compares the parsed primary number with a street record's primary range.
    /// </summary>
    public static class PrimaryDataCompare
    {
        /// <summary>1 when the last CompareData found the number inside the range.</summary>
        public static int PrimaryMatch;

        public static void Clear()
        {
            PrimaryMatch = 0;
        }

        /// <summary>
        /// True when the parsed primary number lies in the record's low-high range and on the
        /// record's odd/even side (prim_code: 'O' odd, 'E' even, 'B' both).
        /// </summary>
        public static bool CompareData(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.AccuInputData info)
        {
            // Reset first, so every false return leaves PrimaryMatch at 0.
            PrimaryMatch = 0;
            // The number tested is the parser's ppnumA from the shared record, not a field of rec.
            if (!RangeHolds(CAccuParser.m_rAccuAddrRecord.ppnumA, rec.prim_low, rec.prim_high, rec.prim_code))
                return false;
            PrimaryMatch = 1;
            return true;
        }

        internal static bool RangeHolds(byte[] value, char[] low, char[] high, byte[] code)
        {
            string v = Text(value);
            string lo = Text(low);
            string hi = Text(high);
            // Leading zeros are stripped, so a value made only of zeros counts as empty. It then
            // matches only an empty low.
            if (v.Length == 0) return lo.Length == 0;
            long nv, nlo, nhi;
            // The numeric compare runs only when all three parse as whole numbers. Otherwise an
            // ordinal string compare decides, with no odd/even test. For example, "12A" lies
            // between "1" and "99".
            if (long.TryParse(v, out nv) && long.TryParse(lo, out nlo) && long.TryParse(hi, out nhi))
            {
                if (nv < nlo || nv > nhi) return false;
                // Any code other than 'O' or 'E', and a missing code, accepts both sides.
                char side = code != null && code.Length > 0 ? (char)code[0] : 'B';
                if (side == 'O' && nv % 2 == 0) return false;
                if (side == 'E' && nv % 2 != 0) return false;
                return true;
            }
            return string.CompareOrdinal(v, lo) >= 0 && string.CompareOrdinal(v, hi) <= 0;
        }

        internal static string Text(char[] c)
        {
            // NULs become blanks before trimming, so text after an embedded NUL is kept. For
            // example, "0012" gives "12".
            return c == null ? "" : new string(c).Replace('\0', ' ').Trim().TrimStart('0');
        }

        internal static string Text(byte[] b)
        {
            if (b == null) return "";
            char[] c = new char[b.Length];
            int n = 0;
            foreach (byte x in b)
            {
                // Unlike the char overload, this one stops at the first zero byte.
                if (x == 0) break;
                c[n++] = (char)x;
            }
            return new string(c, 0, n).Trim().TrimStart('0');
        }
    }

    /// <summary>
    /// Compares the parsed secondary number with a street record's secondary range.
    /// </summary>
    public static class SecondaryDataCompare
    {
        public static bool CompareData(ref DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.AccuInputData info)
        {
            // Same rules as the primary range, with sec_code choosing the odd/even side.
            return PrimaryDataCompare.RangeHolds(CAccuParser.m_rAccuAddrRecord.psnumA, rec.sec_low, rec.sec_high, rec.sec_code);
        }
    }
}
