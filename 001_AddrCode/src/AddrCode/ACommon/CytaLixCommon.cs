using System;
using System.Text;
using log4net;

namespace AddrCode.ACommon
{
    /// <summary>
    /// Bit and byte compare helpers used all through the coder. Bits are counted from the high
    /// bit of the first byte (bit 0 = 0x80 of byte 0).
    /// </summary>
    public static class CytaLixCommon
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CytaLixCommon));

        public static char[] Accuspaces = new string(' ', 100).ToCharArray();

        public static bool BitIsOn(byte[] data, int bit)
        {
            // Bit 11 reads byte 1 with mask 0x10. There is no range check, so bit must be below 8
            // * data.Length.
            return (data[bit / 8] & (0x80 >> (bit % 8))) != 0;
        }

        public static void BitTurnOff(byte[] data, int bit)
        {
            // Only the one bit is cleared; the other seven bits of the byte keep their values.
            data[bit / 8] = (byte)(data[bit / 8] & ~(0x80 >> (bit % 8)));
        }

        /// <summary>memcmp over len bytes: 0 equal, negative/positive as the first differs.</summary>
        public static int CompareBytes(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                // The difference runs from -255 to 255, so callers should test only its sign.
                int d = a[aPos + i] - b[bPos + i];
                if (d != 0) return d;
            }
            return 0;
        }

        public static int CompareBytes(byte[] a, int aPos, char[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                // The (byte) cast keeps only the low 8 bits of each char.
                int d = a[aPos + i] - (byte)b[bPos + i];
                if (d != 0) return d;
            }
            return 0;
        }

        public static int CompareBytes(char[] a, int aPos, byte[] b, int bPos, int len)
        {
            // Negated so the sign still reads as a against b after the arguments are swapped.
            return -CompareBytes(b, bPos, a, aPos, len);
        }

        public static int CompareBytes(char[] a, int aPos, char[] b, int bPos, int len)
        {
            return CompareChars(a, aPos, b, bPos, len);
        }

        public static int CompareBytesWithoutCase(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                // Each byte is taken as the char of the same code, so 'a' and 'A' compare equal.
                int d = char.ToUpperInvariant((char)a[aPos + i]) - char.ToUpperInvariant((char)b[bPos + i]);
                if (d != 0) return d;
            }
            return 0;
        }

        public static int CompareBytesData(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            return CompareBytes(a, aPos, b, bPos, len);
        }

        /// <summary>Index key compare: 0 equal, 1 when a is lower, 2 when a is higher.</summary>
        public static int CompareBytesLCDData(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            return CompareBytesFORLCD(a, aPos, b, bPos, len);
        }

        /// <summary>
        /// Compares ZIP+4 add-on bytes: 0 equal, 1 when a is lower, 2 when a is higher.
        /// </summary>
        public static int CompareBytesFORLCD(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            int r = CompareBytes(a, aPos, b, bPos, len);
            // memcmp sign to code: negative gives 1, positive gives 2. For example "0012" against
            // "0015" gives 1.
            return r == 0 ? 0 : (r < 0 ? 1 : 2);
        }

        /// <summary>
        /// Compares two alphanumeric values (house numbers, add-ons) right aligned, so "9"
        /// sorts before "10": 0 equal, 1 when a is greater, 2 when b is greater.
        /// </summary>
        public static int CompareAlphaBytesData(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            return CompareAlphaBytesData(Encoding.ASCII.GetChars(a), aPos, Encoding.ASCII.GetChars(b), bPos, len);
        }

        public static int CompareAlphaBytesData(char[] a, int aPos, char[] b, int bPos, int len)
        {
            // NUL and blank padding is dropped on both sides, so two all-blank values are equal.
            string x = new string(a, aPos, len).Trim('\0', ' ');
            string y = new string(b, bPos, len).Trim('\0', ' ');
            // The shorter value is the lower one, so "9" against "10" gives 2. At equal length the
            // compare is ordinal, so "10A" against "109" gives 1.
            int r = x.Length != y.Length ? x.Length - y.Length : string.CompareOrdinal(x, y);
            return r == 0 ? 0 : (r > 0 ? 1 : 2);
        }

        public static int CompareChars(char[] a, int aPos, char[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                int d = a[aPos + i] - b[bPos + i];
                if (d != 0) return d;
            }
            return 0;
        }

        public static int CompareChars(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            return CompareBytes(a, aPos, b, bPos, len);
        }

        /// <summary>0 when the len bytes are all zero (or blank), otherwise 1.</summary>
        public static int CompareZeros(byte[] a, int aPos, int len)
        {
            for (int i = aPos; i < aPos + len; i++)
                if (a[i] != 0 && a[i] != 0x20 && a[i] != 0x30) return 1;
            return 0;
        }

        public static int CompareZeros(char[] a, int aPos, int len)
        {
            for (int i = aPos; i < aPos + len; i++)
                if (a[i] != '\0' && a[i] != ' ' && a[i] != '0') return 1;
            return 0;
        }

        /// <summary>
        /// Compares a parsed street value (NUL/blank padded chars) with the record's bytes:
        /// 0 when they are the same after the padding.
        /// </summary>
        public static int CompareStreetData(char[] a, int aPos, byte[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                // Positions past the end of either array read as NUL, so a short parsed value can
                // match a longer blank-padded record.
                byte x = (aPos + i < a.Length) ? (byte)a[aPos + i] : (byte)0;
                byte y = (bPos + i < b.Length) ? b[bPos + i] : (byte)0;
                // NUL and blank compare as the same padding.
                if (x == 0) x = 0x20;
                if (y == 0) y = 0x20;
                if (x != y) return x - y;
            }
            return 0;
        }

        public static int CompareStreetData(byte[] a, int aPos, byte[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                byte x = a[aPos + i] == 0 ? (byte)0x20 : a[aPos + i];
                byte y = b[bPos + i] == 0 ? (byte)0x20 : b[bPos + i];
                if (x != y) return x - y;
            }
            return 0;
        }

        /// <summary>
        /// Matched exactly after the trim, so lower case "apt" is not a designator.
        /// </summary>
        private static readonly string[] Designators = { "APT", "BSMT", "BLDG", "DEPT", "FL", "FRNT", "HNGR", "KEY", "LBBY", "LOT", "LOWR", "OFC", "PH", "PIER", "REAR", "RM", "SIDE", "SLIP", "SPC", "STOP", "STE", "TRLR", "UNIT", "UPPR", "#" };
        private static readonly string[] Directionals = { "N", "S", "E", "W", "NE", "NW", "SE", "SW" };

        /// <summary>
        /// True when the unit field holds a secondary designator; kind 1 is any designator.
        /// </summary>
        public static bool CheckDesc(char[] unit, int kind)
        {
            // kind is not read; any listed designator gives true.
            string u = new string(unit).Trim('\0', ' ');
            return u.Length > 0 && Array.IndexOf(Designators, u) >= 0;
        }

        public static bool CheckDirectional(char[] word)
        {
            return Array.IndexOf(Directionals, new string(word).Trim('\0', ' ')) >= 0;
        }

        public static bool CheckDirectional(byte[] word)
        {
            return Array.IndexOf(Directionals, Encoding.ASCII.GetString(word).Trim('\0', ' ')) >= 0;
        }

        /// <summary>Writes the record's main fields to the debug log.</summary>
        public static void DebugInfo(DataLayout.DataLayout.ACCU_ADDR_REC rec)
        {
            // Returns before any string is built when debug logging is off; a record with no
            // zip_code is skipped.
            if (!log.IsDebugEnabled || rec.zip_code == null) return;
            log.Debug(Encoding.ASCII.GetString(rec.zip_code) + " " + new string(rec.prim_low) + "-" +
                new string(rec.prim_high) + " " + Encoding.ASCII.GetString(rec.str_name) + " " +
                Encoding.ASCII.GetString(rec.addon_low));
        }
    }
}
