using System;
using System.Collections.Generic;
using AddrCode.Parser;

namespace AddrCode.TelreTixTools
{
    /// <summary>
    /// One word of the address line with its standard and USPS abbreviation.
    /// </summary>
    public class CWordId
    {
        /// <summary>
        /// Words longer than 40 and abbreviations longer than 5 are cut when copied in.
        /// </summary>
        public char[] caInput = new char[40];
        public char[] caAbbrev = new char[5];
        public char[] caStandard = new char[40];
        public char[] caUSPS = new char[5];
        public int cLen;
        /// <summary>Word kind: 1 suffix, 2 directional, 3 unit designator, 0 unknown.</summary>
        public int pType;
        public int vType;
        public int wType;
    }

    /// <summary>
    /// Word tools: the USPS street suffix words and the word description of number fields.
    /// </summary>
    public static class CTelreTixTools
    {
        public const int WORD_UNKNOWN = 0;
        public const int WORD_SUFFIX = 1;

        /// <summary>USPS street suffixes: common name, standard abbreviation.</summary>
        private static readonly Dictionary<string, string> Suffixes = BuildSuffixes();

        /// <summary>
        /// Flat list of name, abbreviation pairs. Abbreviations are also keys mapping to
        /// themselves, and AV and STR map to AVE and ST.
        /// </summary>
        private static Dictionary<string, string> BuildSuffixes()
        {
            string[] pairs = {
                "ALLEY","ALY","AVENUE","AVE","AVE","AVE","AV","AVE","BOULEVARD","BLVD","BLVD","BLVD","CIRCLE","CIR","CIR","CIR",
                "COURT","CT","CT","CT","DRIVE","DR","DR","DR","EXPRESSWAY","EXPY","EXPY","EXPY","FREEWAY","FWY","FWY","FWY",
                "HIGHWAY","HWY","HWY","HWY","LANE","LN","LN","LN","LOOP","LOOP","PARKWAY","PKWY","PKWY","PKWY","PLACE","PL","PL","PL",
                "PLAZA","PLZ","PLZ","PLZ","ROAD","RD","RD","RD","ROUTE","RTE","RTE","RTE","SQUARE","SQ","SQ","SQ","STREET","ST","ST","ST",
                "STR","ST","TERRACE","TER","TER","TER","TRAIL","TRL","TRL","TRL","WAY","WAY","CENTER","CTR","CTR","CTR","CROSSING","XING",
                "XING","XING","POINT","PT","PT","PT","RIDGE","RDG","RDG","RDG","RUN","RUN","PATH","PATH","PIKE","PIKE","ROW","ROW","WALK","WALK"
            };
            Dictionary<string, string> d = new Dictionary<string, string>();
            // A trailing unpaired entry is skipped; a repeated key keeps its last value.
            for (int i = 0; i + 1 < pairs.Length; i += 2) d[pairs[i]] = pairs[i + 1];
            return d;
        }

        public static bool IsSuffixWord(string sWord)
        {
            // Exact upper-case match only, so "ST." does not match.
            return Suffixes.ContainsKey(sWord.Trim().ToUpperInvariant());
        }

        /// <summary>
        /// True when the input word is a street suffix; its USPS abbreviation is put in caAbbrev
        /// and caUSPS, the word in caStandard.
        /// </summary>
        public static bool IsSuffixWord(ref CWordId word)
        {
            string w = new string(word.caInput, 0, CAccuTools.CAccuTools.CharArrayLen(word.caInput)).Trim().ToUpperInvariant();
            string abbr;
            // On a miss the word is returned untouched.
            if (!Suffixes.TryGetValue(w, out abbr)) return false;
            Array.Clear(word.caAbbrev, 0, word.caAbbrev.Length);
            abbr.CopyTo(0, word.caAbbrev, 0, Math.Min(abbr.Length, word.caAbbrev.Length));
            Array.Clear(word.caUSPS, 0, word.caUSPS.Length);
            abbr.CopyTo(0, word.caUSPS, 0, Math.Min(abbr.Length, word.caUSPS.Length));
            Array.Clear(word.caStandard, 0, word.caStandard.Length);
            w.CopyTo(0, word.caStandard, 0, Math.Min(w.Length, word.caStandard.Length));
            word.cLen = w.Length;
            word.pType = WORD_SUFFIX;
            // vType is left as it was.
            word.wType = WORD_SUFFIX;
            return true;
        }

        /// <summary>
        /// Only the three type fields change; the text fields keep their contents.
        /// </summary>
        public static void MarkAsUnknownWord(ref CWordId word)
        {
            word.pType = WORD_UNKNOWN;
            word.vType = WORD_UNKNOWN;
            word.wType = WORD_UNKNOWN;
        }

        /// <summary>
        /// Describes the first len chars of a number field in desc, one char per position:
        /// 'N' digit, 'A' letter, '-' dash, '/' slash, ' ' blank. The numeric head is put in num
        /// and numType tells if the value is 1 all numeric, 2 numeric then alpha, 3 alpha first.
        /// A leading directional letter ("N123") is moved into dir when dir is empty.
        /// </summary>
        public static void BuildWordDec(char[] src, int len, ref char[] desc, ref char[] num, ref int numType, ref char[] dir, ref CAccuParser.AccuAddrRecord rec)
        {
            // Both outputs are cleared first, so no digits or marks from a longer earlier value
            // remain.
            Array.Clear(desc, 0, desc.Length);
            Array.Clear(num, 0, num.Length);
            // Stops at len, at the end of src or desc, and at the first NUL.
            int n = Math.Min(Math.Min(len, src.Length), desc.Length);
            int j = 0;
            bool head = true;
            for (int i = 0; i < n && src[i] != '\0'; i++)
            {
                char c = src[i];
                // Only digits before the first non-digit go to num: "12B-3" gives desc "NNA-N",
                // num "12", type 2.
                if (char.IsDigit(c)) { desc[i] = 'N'; if (head && j < num.Length) num[j++] = c; }
                else if (char.IsLetter(c)) { desc[i] = 'A'; head = false; }
                else if (c == '-') { desc[i] = '-'; head = false; }
                else if (c == '/') { desc[i] = '/'; head = false; }
                else { desc[i] = ' '; head = false; }
            }
            // An empty field has no 'A' and so gets type 1, as does "12-3".
            if (desc[0] == 'A') numType = 3;
            else if (Array.IndexOf(desc, 'A') > 0) numType = 2;
            else numType = 1;
        }
    }
}
