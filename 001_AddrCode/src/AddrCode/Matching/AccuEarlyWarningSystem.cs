using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AddrCode.DataLayout;

namespace AddrCode.Matching.AccuEarlyWarningSystem
{
    /// <summary>
    /// Early warning check: streets that are new and not yet in the national tables. The EWS
    /// file (ews.txt in the EWS folder) has one line per street: ZIP(5) street name(28). A match
    /// against a listed street must not get a ZIP+4.
    /// </summary>
    public static class AccuEarlyWarningSystem
    {
        private static HashSet<string> streets = new HashSet<string>();

        public static void Load(string location)
        {
            streets.Clear();
            // A null location reads ews.txt from the working directory.
            string path = Path.Combine(location ?? "", "ews.txt");
            if (File.Exists(path))
                foreach (string l in File.ReadAllLines(path)) if (l.Length >= 6) streets.Add(l.Substring(0, 5) + l.Substring(5).Trim());
        }

        /// <summary>True when the matched street is listed in the EWS file.</summary>
        public static bool EWSCheck(DataLayout.DataLayout.ACCU_INREC inRec, DataLayout.DataLayout.ACCU_ADDR_REC rec, DataLayout.DataLayout.AccuEWS ews, ref DataLayout.DataLayout.AccuMatchingData md)
        {
            if (streets.Count == 0 || rec.zip_code == null) return false;
            // The key is built the same way from the record and matched case-sensitively, so the
            // file must match the record's case.
            return streets.Contains(Encoding.ASCII.GetString(rec.zip_code) + Encoding.ASCII.GetString(rec.str_name).Trim('\0', ' '));
        }
    }
}
