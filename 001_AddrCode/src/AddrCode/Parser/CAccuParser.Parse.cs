using System;
using System.Collections.Generic;
using System.Text;
using AddrCode.DataLayout;
using AddrCode.TelreTixTools;

namespace AddrCode.Parser
{
    /// <summary>
    /// The parse of the delivery address line.
    /// </summary>
    public static partial class CAccuParser
    {
        /// <summary>
        /// Keys are upper case; Line upper-cases the input before lookup.
        /// </summary>
        private static readonly Dictionary<string, string> DirWords = new Dictionary<string, string>
        {
            { "N", "N" }, { "S", "S" }, { "E", "E" }, { "W", "W" }, { "NE", "NE" }, { "NW", "NW" }, { "SE", "SE" }, { "SW", "SW" },
            { "NORTH", "N" }, { "SOUTH", "S" }, { "EAST", "E" }, { "WEST", "W" },
            { "NORTHEAST", "NE" }, { "NORTHWEST", "NW" }, { "SOUTHEAST", "SE" }, { "SOUTHWEST", "SW" }
        };

        private static readonly Dictionary<string, string> UnitWords = new Dictionary<string, string>
        {
            { "APT", "APT" }, { "APARTMENT", "APT" }, { "STE", "STE" }, { "SUITE", "STE" }, { "UNIT", "UNIT" }, { "#", "#" },
            { "RM", "RM" }, { "ROOM", "RM" }, { "FL", "FL" }, { "FLOOR", "FL" }, { "BLDG", "BLDG" }, { "BUILDING", "BLDG" },
            { "DEPT", "DEPT" }, { "LOT", "LOT" }, { "SPC", "SPC" }, { "SPACE", "SPC" }, { "TRLR", "TRLR" }, { "OFC", "OFC" }
        };

        /// <summary>
        /// Parses the delivery line of inRec (address line 1, or line 2 when line 1 holds no
        /// house number or box) into m_rAccuAddrRecord: primary number (ppnum, ppnumA, ppnumN),
        /// pre-directional (ppre1), street name (ppnam), suffix (psuf1), post-directional
        /// (ppst1), unit (punit) and secondary number (psnum, psnumA, psnumN); the *_parse
        /// fields keep the words as given. The other line goes to firmname. PO BOX n and RR n
        /// BOX m put "PO BOX" / "RR n" in ppnam and the box in the primary number.
        /// </summary>
        public static void SetAddress(DataLayout.DataLayout.ACCU_INREC inRec, ref DataLayout.DataLayout.AccuInputData info)
        {
            // A new record each call, so no field from the previous address survives.
            AccuAddrRecord r = new AccuAddrRecord();
            m_rAccuAddrRecord = r;
            // The class is static, so m_rAccuAddrRecord and m_WordList1 hold only the latest
            // call's result.
            m_WordList1.Clear();

            string l1 = Line(inRec.iadl1, inRec.iadl1Len);
            string l2 = Line(inRec.iadl2, inRec.iadl2Len);
            string line = l1, other = l2;
            if (!HasNumberOrBox(l1) && HasNumberOrBox(l2))
            {
                line = l2;
                other = l1;
            }
            if (other.Length > 0) Put(r.firmname, other);

            // Commas and periods split words, so "P.O. BOX 12" becomes P, O, BOX, 12.
            List<string> w = new List<string>(line.Replace(",", " ").Replace(".", " ").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            foreach (string x in w)
            {
                CWordId id = new CWordId();
                Put(id.caInput, x);
                id.cLen = (short)x.Length;
                // Every word that is not a suffix is marked unknown; directionals and unit words
                // get no other type here.
                if (CTelreTixTools.IsSuffixWord(ref id) == false) CTelreTixTools.MarkAsUnknownWord(ref id);
                m_WordList1.Add(id);
            }

            string num = "", name = "", pre = "", post = "", suf = "", unit = "", sec = "";
            string preIn = "", postIn = "", sufIn = "";

            // unit and secondary number: the designator word and the word after it, or "#12"
            for (int i = 1; i < w.Count; i++)
            {
                // The first word is never taken as a unit designator. A designator as the last
                // word, with nothing after it, stays in the street.
                string u = w[i];
                if (u.StartsWith("#") && u.Length > 1)
                {
                    unit = "#";
                    sec = u.Substring(1);
                    // The designator and every later word are dropped, so "12 MAIN ST APT 4 REAR"
                    // keeps "12 MAIN ST" and loses "REAR".
                    w.RemoveRange(i, w.Count - i);
                    break;
                }
                string d;
                if (UnitWords.TryGetValue(u, out d) && i + 1 < w.Count)
                {
                    unit = d;
                    sec = w[i + 1].TrimStart('#');
                    w.RemoveRange(i, w.Count - i);
                    break;
                }
            }

            // Both "PO BOX 12" and the split "P O BOX 12" give name "PO BOX" and number 12.
            if (w.Count >= 3 && w[0] == "PO" && w[1] == "BOX")
            {
                name = "PO BOX";
                num = w[2];
            }
            else if (w.Count >= 3 && w[0] == "P" && w[1] == "O" && w.Count >= 4 && w[2] == "BOX")
            {
                name = "PO BOX";
                num = w[3];
            }
            else if (w.Count >= 4 && (w[0] == "RR" || w[0] == "HC") && w[2] == "BOX")
            {
                // "RR 5 BOX 12" gives name "RR 5" and number 12.
                name = w[0] + " " + w[1];
                num = w[3];
            }
            else
            {
                int s = 0;
                // The house number is taken only when the first word starts with a digit.
                if (w.Count > 0 && char.IsDigit(w[0][0])) { num = w[0]; s = 1; }
                int e = w.Count;
                string d;
                // Post-directional, then suffix, then pre-directional, each only while two or more
                // words remain, so the name never empties. "100 NORTH ST" gives suffix ST and name
                // NORTH.
                if (e - s >= 2 && DirWords.TryGetValue(w[e - 1], out d)) { post = d; postIn = w[e - 1]; e--; }
                if (e - s >= 2 && CTelreTixTools.IsSuffixWord(w[e - 1]))
                {
                    CWordId id = new CWordId();
                    Put(id.caInput, w[e - 1]);
                    // This call fills caAbbrev, e.g. AVENUE gives AVE.
                    CTelreTixTools.IsSuffixWord(ref id);
                    suf = CAccuTools.CAccuTools.CharArrayToString(id.caAbbrev);
                    sufIn = w[e - 1];
                    e--;
                }
                if (e - s >= 2 && DirWords.TryGetValue(w[s], out d)) { pre = d; preIn = w[s]; s++; }
                name = string.Join(" ", w.GetRange(s, e - s).ToArray());
            }

            Put(r.ppnum, num);
            Put(r.ppnumA, num);
            Put(r.ppnumN, Digits(num));
            Put(r.ppnum_parse, num);
            // The caps of 10 and 8 match the lengths passed to BuildWordDec below.
            r.ppnumAlen = (short)Math.Min(num.Length, 10);
            Put(r.ppre1, pre);
            // Input words of up to two characters are kept as typed; longer ones take the standard
            // form, e.g. NORTH gives N.
            Put(r.ppre1_parse, preIn.Length <= 2 ? preIn : pre);
            Put(r.ppnam, name);
            Put(r.tppnam, name);
            Put(r.ppnam_parse, name);
            r.ppnam_parse_len = Math.Min(name.Length, 28);
            Put(r.psuf1, suf);
            Put(r.psuf1_parse, sufIn.Length <= 4 ? sufIn : suf);
            Put(r.ppst1, post);
            Put(r.ppst1_parse, postIn.Length <= 2 ? postIn : post);
            Put(r.punit, unit);
            Put(r.punit_parse, unit);
            Put(r.psnum, sec);
            Put(r.psnumA, sec);
            Put(r.psnumN, Digits(sec));
            Put(r.psnum_parse, sec);
            r.psnumAlen = (short)Math.Min(sec.Length, 8);
            if (suf.Length > 0) r.streetNameHasSuffix = 1;
            if (pre.Length > 0 || post.Length > 0) r.streetNameHasDirection = 1;
            // e.g. "J F KENNEDY".
            if (name.Length > 1 && name[1] == ' ') r.streetNameStartWithSingleCharacter = 1;

            int numType = 0;
            char[] dir = r.ppre1;
            CTelreTixTools.BuildWordDec(r.ppnum, 10, ref r.ppnumdesc, ref r.ppnum1, ref numType, ref dir, ref m_rAccuAddrRecord);
            // Read before the secondary call below reuses numType.
            r.ppnum1Type = numType;
            if (sec.Length > 0)
            {
                CTelreTixTools.BuildWordDec(r.psnum, 8, ref r.psnumdesc, ref r.psnum1, ref numType, ref dir, ref m_rAccuAddrRecord);
                info.custSecondaryAddr1 = 1;
                info.custSecUnitDesignator = unit.Length > 0 ? 1 : 0;
            }
            // A dash or slash in the first position does not count; a lone "0" does not set the
            // leading-zero flag.
            if (num.IndexOf('-') > 0) info.custPrimaryAddrHasDash = 1;
            if (num.IndexOf('/') > 0) info.custPrimaryAddrHasFraction = 1;
            if (num.Length > 1 && num[0] == '0') info.custPrimaryAddrHasLeadingZero = 1;
            if (pre.Length > 0) info.custPriDirAddr = 1;
            if (post.Length > 0) info.custPstDirAddr = 1;
            // Also set when "RR n" came through the street branch, as for a two-word "RR 5".
            if (name.StartsWith("RR ")) info.custRuralRoute = 1;
            if (name.StartsWith("HC ")) info.custHC = 1;
            if (other.Length > 0) info.custFirmAddr = 1;
        }

        private static bool HasNumberOrBox(string l)
        {
            return l.Length > 0 && (char.IsDigit(l[0]) || l.StartsWith("PO BOX") || l.StartsWith("P O BOX") || l.StartsWith("RR ") || l.StartsWith("HC "));
        }

        private static string Line(byte[] b, int len)
        {
            if (b == null || len <= 0) return "";
            // Null or non-positive length gives "". ASCII decoding turns bytes above 127 into '?'.
            return Encoding.ASCII.GetString(b, 0, Math.Min(len, b.Length)).Trim().ToUpperInvariant();
        }

        /// <summary>
        /// e.g. "12-B4" gives "124".
        /// </summary>
        private static string Digits(string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s) if (char.IsDigit(c)) sb.Append(c);
            return sb.ToString();
        }

        /// <summary>
        /// Clears first, so a shorter value leaves zeros after it; longer values are cut silently.
        /// </summary>
        private static void Put(char[] dst, string s)
        {
            Array.Clear(dst, 0, dst.Length);
            s.CopyTo(0, dst, 0, Math.Min(s.Length, dst.Length));
        }

        private static void Put(byte[] dst, string s)
        {
            Array.Clear(dst, 0, dst.Length);
            // The cast keeps only the low 8 bits of each char.
            for (int i = 0; i < s.Length && i < dst.Length; i++) dst[i] = (byte)s[i];
        }
    }
}
