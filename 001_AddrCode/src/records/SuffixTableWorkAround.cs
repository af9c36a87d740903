/*
 * Keeps one shared suffix table, seeded in its private constructor with the COMMONS/CMNS pair, and
 * looks words up in it. findSuffix turns the word's input characters into a string and compares it
 * exactly with each full and abbreviated suffix. On the first hit it fills the word's standard,
 * abbreviation and USPS forms.
 */
using AddrCode.TelreTixTools;
using AddrCode.CAccuTools;
using System.Collections.Generic;

namespace records
{
    class SuffixTableWorkAround
    {
        private static readonly SuffixTableWorkAround instance = new SuffixTableWorkAround();

        public static SuffixTableWorkAround Instance
        {
            get { return instance; }
        }

        // this is done to avoid the weirdness we see in the rest of the api classes
        // this class just does suffixes for use in the d-globals

        private List<SuffixRecord> suffixrecords = new List<SuffixRecord>();

        /// <summary>
        /// The constructor is private and runs once for the static instance, so the table holds
        /// only what is added here.
        /// </summary>
        private SuffixTableWorkAround()
        {
            SuffixRecord rec = new SuffixRecord();
            rec.suffix = "COMMONS";
            rec.suffix_abr = "CMNS";
            suffixrecords.Add(rec);

        }

        public bool findSuffix(ref CWordId word)
        {
            bool found = false;

            string temp = CAccuTools.CharArrayToString(word.caInput);
            SuffixRecord record = null;
            for (int i = 0, len = suffixrecords.Count; i < len; i++)
            {
                // String Equals is ordinal and case-sensitive, so "Commons" does not match.
                record = suffixrecords[i];
                // test std and test abbrev
                if (record.suffix.Equals(temp) || record.suffix_abr.Equals(temp))
                {
                    word.caStandard = record.suffix.ToCharArray();
                    word.caAbbrev = record.suffix_abr.ToCharArray();
                    // The USPS form takes the full suffix, not the abbreviation.
                    word.caUSPS = record.suffix.ToCharArray();
                    found = true;
                    break;
                }
            }

            // On false the word is left unchanged.
            return found;
        }

        private class SuffixRecord
        {
            public string suffix;
            public string suffix_abr;
        }
    }
}
