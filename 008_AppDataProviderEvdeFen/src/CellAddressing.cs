/*
 * Converts between spreadsheet cell notation and numbers, and sorts number-format codes into
 * dates, numbers or strings. ParseRange builds on ParseCellAddress. ClassifyFormat runs
 * FormatTokenizer over a format code, and SheetWriter uses its answer for cells and columns.
 * NumberToColumnLetter names the columns that ColumnInfo2 builds.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    sealed class CellAddressing
    {
        private CellAddressing()
        {
        }

        /// <summary>
        /// Letters of either case build a base-26 column with A=1, digits build a base-10 row, and
        /// any other character is skipped; the result is {row, column}. For example, "AA10" gives
        /// {10, 27}, "$C$5" gives {5, 3} and an empty string gives {0, 0}.
        /// </summary>
        public static int[] ParseCellAddress(string address)
        {
            int column = 0;
            int row = 0;
            for (int i = 0; i < address.Length; i++)
            {
                char c = address[i];
                if (c >= 'a' && c <= 'z')
                {
                    column = column * 26 + (c - 'a' + 1);
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    column = column * 26 + (c - 'A' + 1);
                }
                else if (c >= '0' && c <= '9')
                {
                    row = row * 10 + (c - '0');
                }
            }
            return new int[] { row, column };
        }

        /// <summary>
        /// Unlike ParseCellAddress, this stops at the first non-letter, so "AB12" gives 28. A
        /// string that starts with a non-letter gives 0.
        /// </summary>
        public static int ColumnLetterToNumber(string letters)
        {
            int column = 0;
            for (int i = 0; i < letters.Length; i++)
            {
                char c = letters[i];
                if (c >= 'a' && c <= 'z')
                {
                    column = column * 26 + c - 'a' + 1;
                }
                else if (c >= 'A' && c <= 'Z')
                {
                    column = column * 26 + c - 'A' + 1;
                }
                else
                {
                    break;
                }
            }
            return column;
        }

        public static string ClassifyFormat(string format)
        {
            bool isNumber = false;
            bool isDate = false;
            try
            {
                FormatTokenizer tokenizer = new FormatTokenizer(format);
                FormatToken token;
                // Only kind-3 tokens count and kind 4 ends the loop. Literals (kind 2) and
                // bracketed sections (kind 1) never change the result, so a format of just
                // "\"kg\"" stays "s".
                while ((token = tokenizer.Next()).Kind != 4)
                {
                    if (token.Kind == 3)
                    {
                        char first = token.Text[0];
                        if ("#0?%,.Ee".IndexOf(first) >= 0 || char.IsDigit(first) || MatchesAny(token.Text, FormatTokenizer.ExponentMarkers))
                        {
                            isNumber = true;
                        }
                        else if ("ymdhsYMDHS".IndexOf(first) >= 0 || MatchesAny(token.Text, FormatTokenizer.AmPmMarkers))
                        {
                            isDate = true;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
            // An exception from the tokenizer ends the scan but keeps any flags already set. Date
            // wins over number: "yyyy-mm-dd" gives "date", "0.00" gives "n", and "[h]:mm" gives
            // "date" because of its 'm'.
            if (isDate)
            {
                return "date";
            }
            if (isNumber)
            {
                return "n";
            }
            return "s";
        }

        public static string NumberToColumnLetter(int number)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            while (number > 0)
            {
                int remainder = number % 26;
                // A remainder of 0 stands for Z, which keeps the numbering bijective. Letters come
                // out least significant first: 28 yields 'B' then 'A', and 52 yields 'Z' then 'A'.
                // For zero or a negative number the loop never runs.
                remainder = remainder == 0 ? 26 : remainder;
                number = (number - remainder) / 26;
                builder.d(0, ((char)('A' + remainder - 1)).ToString());
            }
            return builder.ToString();
        }

        public static int[] ParseRange(string range)
        {
            string[] parts = TextEncoder.NV(range, ":");
            int[] start = new int[] { 1, 1 };
            int[] end = new int[] { 1, 1 };
            if (parts.Length > 0)
            {
                start = ParseCellAddress(parts[0]);
            }
            if (parts.Length > 1)
            {
                end = ParseCellAddress(parts[1]);
            }
            // Column-only ranges such as "A:C" parse with row 0 at both ends, so both rows become
            // 1.
            if (start[0] == 0 && end[0] == 0)
            {
                start[0] = 1;
                end[0] = 1;
            }
            // The order is {start column, end column, start row, end row}, so "B2:D10" gives {2,
            // 4, 2, 10}.
            return new int[] { start[1], end[1], start[0], end[0] };
        }

        private static bool MatchesAny(string text, string[] candidates)
        {
            foreach (string candidate in candidates)
            {
                if (candidate.Equals(text))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
