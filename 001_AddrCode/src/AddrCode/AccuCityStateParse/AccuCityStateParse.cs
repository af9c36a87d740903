using System;
using System.Text;
using AddrCode.DataLayout;

namespace AddrCode.AccuCityStateParse
{
    /// <summary>
    /// Splits the last line of the input (city, state, ZIP, ZIP+4, urbanization) into the
    /// in* fields the city/state lookup reads. A city field that holds the whole last line
    /// ("CITY ST 12345-6789") with empty state and ZIP fields is split too.
    /// </summary>
    public static class AccuCityStateParse
    {
        /// <summary>Length in byte 0, the city from byte 1.</summary>
        public static byte[] inCity = new byte[29];
        public static byte[] inAbbrCity = new byte[13];
        /// <summary>Length in byte 0, the state from byte 1.</summary>
        public static byte[] inState = new byte[3];
        public static byte[] inZipCode = new byte[5];
        public static byte[] inZip4 = new byte[4];
        public static byte[] inZPCode = new byte[5];
        public static char inUniqueZipCode;
        public static int inUnZpCount;
        public static int inUrbanValid;
        public static int inPRUrbanValid;
        public static int nonMailingCity;
        public static int PefectCityMatch;
        /// <summary>ZIP codes (first 4 bytes of each) served by the input city.</summary>
        public static byte[] cityZipCode = new byte[4 * 100];
        public static int cityZipCodeCount;
        public static byte[] addressZipCode = new byte[5 * 100];
        public static int addressZipCodeCount;

        public static void ParseLastLine(DataLayout.DataLayout.ACCU_INREC inRec, ref DataLayout.DataLayout.AccuInputData info)
        {
            // Every in* field is reset first, so nothing carries over from the previous record.
            SetPrefixed(inCity, "");
            Fill(inAbbrCity, "");
            SetPrefixed(inState, "");
            Fill(inZipCode, "");
            Fill(inZip4, "");
            Fill(inZPCode, "");
            inUniqueZipCode = ' ';
            inUnZpCount = 0;
            inUrbanValid = 0;
            inPRUrbanValid = 0;
            nonMailingCity = 0;
            PefectCityMatch = 0;
            cityZipCodeCount = 0;
            addressZipCodeCount = 0;

            string city = Text(inRec.ictyi, inRec.ictyiLen);
            string state = Text(inRec.istai, inRec.istaiLen);
            string zip = Text(inRec.izipc, inRec.izipcLen);

            if (state.Length == 0 && zip.Length == 0 && city.Length > 0)
            {
                string[] w = city.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                int n = w.Length;
                // "ANYTOWN ST 12345-6789" gives ZIP "12345-6789", state "ST" and city "ANYTOWN".
                if (n > 0 && char.IsDigit(w[n - 1][0])) { zip = w[n - 1]; n--; }
                // Requires n > 1, so a one-word city is never taken as the state.
                if (n > 1 && w[n - 1].Length == 2 && char.IsLetter(w[n - 1][0])) { state = w[n - 1]; n--; }
                city = string.Join(" ", w, 0, n);
            }

            string digits = "";
            // Dashes and blanks are dropped: "12345-6789" becomes "123456789".
            foreach (char c in zip) if (char.IsDigit(c)) digits += c;
            // Fewer than five digits leaves the ZIP blank and custZipCode 0.
            if (digits.Length >= 5)
            {
                Fill(inZipCode, digits.Substring(0, 5));
                Fill(inZPCode, digits.Substring(0, 5));
                // The add-on needs nine digits; any digits past the ninth are ignored.
                if (digits.Length >= 9) Fill(inZip4, digits.Substring(5, 4));
            }
            SetPrefixed(inCity, city.ToUpperInvariant());
            Fill(inAbbrCity, city.ToUpperInvariant());
            SetPrefixed(inState, state.ToUpperInvariant());
            if (inRec.iprurbLen > 0)
            {
                inUrbanValid = 1;
                // PR urbanization is set only when an urbanization is given and the state is PR.
                if (state.Equals("PR", StringComparison.OrdinalIgnoreCase)) inPRUrbanValid = 1;
            }
            info.custZipCode = digits.Length >= 5 ? 1 : 0;
        }

        private static string Text(byte[] b, int len)
        {
            if (b == null || len <= 0) return "";
            return Encoding.ASCII.GetString(b, 0, Math.Min(len, b.Length)).Trim();
        }

        /// <summary>Length in byte 0 and the text, blank padded, from byte 1.</summary>
        internal static void SetPrefixed(byte[] b, string s)
        {
            // Cut to b.Length - 1, so inCity holds at most 28 characters.
            if (s.Length > b.Length - 1) s = s.Substring(0, b.Length - 1);
            b[0] = (byte)s.Length;
            for (int i = 1; i < b.Length; i++) b[i] = i - 1 < s.Length ? (byte)s[i - 1] : (byte)0x20;
        }

        /// <summary>The text of a length-prefixed field.</summary>
        internal static string GetPrefixed(byte[] b)
        {
            // A length byte above the field's capacity is clamped to it.
            int n = Math.Min(b[0], b.Length - 1);
            return Encoding.ASCII.GetString(b, 1, n).Trim();
        }

        /// <summary>Copies s into b, blank padded and cut at b's size.</summary>
        internal static void Fill(byte[] b, string s)
        {
            // Each char is cast to byte, which keeps only its low 8 bits.
            for (int i = 0; i < b.Length; i++) b[i] = i < s.Length ? (byte)s[i] : (byte)0x20;
        }
    }
}
