using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using AddrCode.DataLayout;

namespace AddrCode.Matching.CytaLixMoveMatching
{
    /// <summary>
    /// Finds the ZIP code a ZIP moved to. The move list (zipmove.dat in the national data
    /// folder) has one line per move: old ZIP(5) new ZIP(5). On a hit the first entry of the ZIP
    /// table gets the new ZIP (as its 4-byte integer, the form CassProcess stores there) and
    /// zipmoveMatch is set.
    /// </summary>
    public static class CytaLixMoveMatching
    {
        /// <summary>
        /// Old ZIP to new ZIP, both as integers; Load clears it first, so only the last file loaded
        /// counts.
        /// </summary>
        private static Dictionary<int, int> moves = new Dictionary<int, int>();

        public static void Load(string path)
        {
            moves.Clear();
            // With no file the table stays empty and FindZipMove never changes a ZIP.
            if (!File.Exists(path)) return;
            foreach (string l in File.ReadAllLines(path))
            {
                int a, b;
                // Lines under 10 characters or with non-numeric ZIPs are skipped, and a repeated
                // old ZIP keeps the last line's target. Example: "0210194105" maps 2101 to 94105.
                if (l.Length >= 10 && int.TryParse(l.Substring(0, 5), out a) && int.TryParse(l.Substring(5, 5), out b))
                    moves[a] = b;
            }
        }

        public static void FindZipMove(DataLayout.DataLayout.ACCU_INREC inRec, ref DataLayout.DataLayout.AccuMatchingData md, DataLayout.DataLayout.AccuInputData info, ref DataLayout.DataLayout.ACCU_ADDR_REC rec, ref DataLayout.DataLayout.ACCU_ZIPCODE_STRUCT[] zipStruct)
        {
            // BitConverter.ToInt32 needs at least four bytes.
            if (zipStruct[0].output_zipcode == null || zipStruct[0].output_zipcode.Length < 4) return;
            int to;
            if (moves.TryGetValue(BitConverter.ToInt32(zipStruct[0].output_zipcode, 0), out to))
            {
                zipStruct[0].output_zipcode = BitConverter.GetBytes(to);
                md.zipmoveMatch = 1;
            }
        }
    }
}
