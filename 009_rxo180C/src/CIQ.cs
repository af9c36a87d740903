/*
 * Static helpers for spreadsheet-style cell references and number formats: turning column letters
 * into numbers and back, splitting a cell reference into row and column, and sorting a format
 * string into date, number or text.
 */
namespace rxo180C {
    using System;
    internal sealed class CIQ {
        private const int LiteralToken = 3;
        private const int EndToken = 4;

        private CIQ() {
        }
        /// <summary>
        /// Letters of either case build the column in base 26 and digits build the row, wherever
        /// they appear, and other characters are skipped; "B12" gives {12, 2}, row first, and "AA1"
        /// gives column 27.
        /// </summary>
        public static int[] w(string cell) {
            int x = 0;
            int t = 0, n = 0;
            while (n < cell.Length) {
                char ch = cell[n];
                int v;
                if (ch >= 'a' && ch <= 'z') {
                    v = ch - 'a' + 1;
                    t = t * 26 + v;
                } else if (ch >= 'A' && ch <= 'Z') {
                    v = ch - 'A' + 1;
                    t = t * 26 + v;
                } else if (ch >= '0' && ch <= '9') {
                    v = ch - '0';
                    x = x * 10 + v;
                }
                n++;
            }
            return new int[]{x,t};
        }
        /// <summary>
        /// Reads letters only up to the first non-letter, so "AB3" gives 28, and text that starts
        /// with a non-letter gives 0.
        /// </summary>
        public static int b(string column) {
            int t = 0;
            int length = column.Length;
            char ch16 = '\0';
            int value = 0;
            while (t < length) {
                ch16 = column[t++];
                if (ch16 >= 'a' && ch16 <= 'z') {
                    value = value * 26 + (int) ch16 - 'a' + 1;
                }
                else if (ch16 >= 'A' && ch16 <= 'Z') {
                    value = value * 26 + (int) ch16 - 'A' + 1;
                }
                else {
                    break;
                }
            }
            return value;
        }
        /// <summary>
        /// Only literal tokens count, and each sets at most one flag, digit checks first; any date
        /// token makes the result "date" even when numeric tokens exist, else "n" if any token
        /// looked numeric, else "s". An exception from the tokenizer is swallowed and the flags
        /// found so far decide.
        /// </summary>
        public static string m(string format) {
		    bool hasDigit = false, hasDate = false;
            CIO tokenizer;
		    CIW token;
		    try {
			    tokenizer = new CIO(format);
		        while ((token = tokenizer.j()).a != EndToken) {
                    if (token.a != LiteralToken)
			        {
				        continue;
			        }
                    char d = token.t[0];
			        if ("#0?%,.Ee".IndexOf(d) >= 0 || char.IsDigit(d) || Contains(token.t, CIO.bwo)) {
				        hasDigit = true;
			        } else if ("ymdhsYMDHS".IndexOf(d) >= 0 || Contains(token.t, CIO.M)){
				        hasDate = true;
			        }
                }
		    } catch (Exception) {
		    }
            if (hasDate) {
			    return "date";
		    }

            if (hasDigit) {
                return "n";
            }
                
		    return "s";
        }
        /// <summary>
        /// Bijective base 26 where a remainder of 0 stands for Z: 28 gives remainder 2 (B), then
        /// (28 - 2) / 26 = 1 (A), and 26 gives a single Z; letters are produced least significant
        /// first.
        /// </summary>
        public static string D(int column) {
            Nkf nks = new Nkf();
            while (column > 0) {
                int index = column % 26;
                index = (index == 0) ? 26 : index;
                column = (column - index) / 26;
                nks.b(0, "" + (char) ('A' + index - 1));
            }
            return nks.ToString();
        }
        /// <summary>
        /// Compares the whole token with each candidate exactly, so a partial match does not count.
        /// </summary>
        private static bool Contains(string value, string[] candidates) {
            for (int t = 0; t < candidates.Length; t++) {
                string s = candidates[t];
                if (s.Equals(value)) {
                    return true;
                }
            }
            return false;
            
        }
    }
}
