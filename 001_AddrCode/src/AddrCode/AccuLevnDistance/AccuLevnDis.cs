/*
 * Computes the Levenshtein edit distance, which is the fewest single insertions, deletions and
 * substitutions that turn one sequence into another. LD works on byte ranges and LDX on whole
 * strings. Both fill an (n+1) by (m+1) table in which d[i, j] is the distance between the first i
 * items of s and the first j items of t, then return the bottom-right cell.
 */
using System;

namespace AddrCode.AccuLevnDistance
{
    public class AccuLevnDis
    {
        public AccuLevnDis()
        { 
        }

        /// <summary>
        /// The ranges are copied out first, so Array.Copy throws if spos + slen or tpos + tlen runs
        /// past its buffer. For "KITTEN" against "SITTING" the result is 3: two substitutions and
        /// one insertion.
        /// </summary>
        public static int LD(byte[] data1, int spos, int slen, byte[] data2, int tpos, int tlen)
        {
            byte[] s;
            byte[] t;

            s = new byte[slen];
            t = new byte[tlen];

            Array.Copy(data1, spos, s, 0, slen);
            Array.Copy(data2, tpos, t, 0, tlen);
            int n = slen; // length of s
            int m = tlen; // length of t
            // The table is allocated before the empty checks, so it costs memory even when one
            // length is 0.
            int[,] d = new int[n + 1, m + 1]; // matrix
            int cost; // cost

            // Step 1
            if (n == 0) return m;
            // An empty range needs one insertion per byte of the other range, so the other range's
            // length is the distance.
            if (m == 0) return n;

            // Step 2
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            // Border cells are the cost from an empty prefix: d[i, 0] = i deletions and d[0, j] =
            // j insertions. Each loop header stores the index and then increments it.
            for (int j = 0; j <= m; d[0, j] = j++) { }

            // Step 3
            for (int i = 1; i <= n; i++)
            {
                //Step 4
                for (int j = 1; j <= m; j++)
                {
                    // Step 5
                    cost = (t[j - 1] == s[i - 1]) ? 0 : 1;

                    // Step 6
                    d[i, j] = System.Math.Min(System.Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }
            // Step 7
            return d[n, m];
        }

        /// <summary>
        /// Builds the same table as LD, but over characters, comparing one-character substrings per
        /// cell; a null argument throws on Length.
        /// </summary>
        public static int LDX(string s, string t)
        {
            // Step 1
            int n = s.Length; // length of s
            int m = t.Length; // length of t
            int[,] d = new int[n + 1, m + 1]; // matrix
            int cost; // cost

            // Step 2
            if (n == 0) return m;
            if (m == 0) return n;

            // Step 3
            for (int i = 0; i <= n; d[i, 0] = i++) { }
            for (int j = 0; j <= m; d[0, j] = j++) { }

            // Step 4
            for (int i = 1; i <= n; i++)
            {
                //Step 5
                for (int j = 1; j <= m; j++)
                {
                    // Step 6
                    cost = (t.Substring(j - 1, 1) == s.Substring(i - 1, 1) ? 0 : 1);

                    // Step 7
                    d[i, j] = System.Math.Min(System.Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + cost);
                }
            }
            // Step 8
            return d[n, m];
        }
    }    
}
