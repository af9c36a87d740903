using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AddrCode.Parser;

namespace AddrCode.AccuAliasRecordLookup
{
    /// <summary>
    /// Finds the alias (alternate) name of the parsed street. The alias table (alias.dat in the
    /// national data folder) has one line per alias: ZIP(5) alias name(28) base name(28).
    /// </summary>
    public static class AccuAliasRecordLookup
    {
        public static bool aliasRecordFound;
        public static int nMatchRecords;
        private static List<string> table = new List<string>();
        private static string baseName;

        public static void Load(string path)
        {
            table.Clear();
            if (File.Exists(path))
                foreach (string l in File.ReadAllLines(path)) if (l.Length >= 61) table.Add(l);
        }

        /// <summary>True when the parsed street name is an alias in the input ZIP.</summary>
        public static bool CheckAliasRecords()
        {
            aliasRecordFound = false;
            nMatchRecords = 0;
            string zip = Encoding.ASCII.GetString(AccuCityStateParse.AccuCityStateParse.inZipCode);
            string name = CAccuTools.CAccuTools.CharArrayToString(CAccuParser.m_rAccuAddrRecord.ppnam).Trim();
            foreach (string l in table)
            {
                if (l.Substring(0, 5) == zip && l.Substring(5, 28).Trim() == name)
                {
                    // With several matches the first line's base name is kept, while nMatchRecords
                    // counts them all.
                    if (nMatchRecords == 0) baseName = l.Substring(33, 28).Trim();
                    nMatchRecords++;
                }
            }
            aliasRecordFound = nMatchRecords > 0;
            return aliasRecordFound;
        }

        /// <summary>Puts the base name of the alias found last into the parsed street name.</summary>
        public static void GetAliasRecord()
        {
            // baseName is not cleared between calls, so this guard keeps a base name from an
            // earlier record out of ppnam.
            if (!aliasRecordFound) return;
            CAccuTools.CAccuTools.CharArrayCopy(CAccuParser.m_rAccuAddrRecord.ppnam, baseName);
            CAccuParser.m_rAccuAddrRecord.aliasAddr = true;
        }
    }
}
