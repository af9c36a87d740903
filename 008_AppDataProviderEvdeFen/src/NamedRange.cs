/*
 * Turns a reference such as "Sheet1!A2:C10" into a name and a CellRange.
 * ValueProvider.CursorFactory uses a non-null result to choose a RangeRowCursor. Text without '#'
 * or '!' is not treated as a reference, and Parse returns null.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    sealed class NamedRange
    {
        public readonly CellRange range;
        public readonly string name;
        public readonly bool resolved;

        private NamedRange(string name, CellRange range)
        {
            this.name = name;
            this.range = range;
            resolved = true;
        }

        private static bool IsRangeReference(string text)
        {
            return text != null && (text.IndexOf("#") != -1 || text.IndexOf("!") != -1);
        }

        public static NamedRange Parse(string text)
        {
            if (!IsRangeReference(text))
            {
                return null;
            }
            // '#' takes precedence as the separator when both characters appear.
            int separator = text.IndexOf("#");
            if (separator == -1)
            {
                separator = text.IndexOf("!");
            }
            string sheet = global::StringUtil.T(text, 0, separator);
            string reference = global::StringUtil.T(text, separator + 1);
            string[] parts = StringUtil.li(reference, ":");
            int startPart = 0;
            // With a single address, the same part serves as both start and end.
            int endPart = parts.Length > 1 ? 1 : 0;
            int row = 0;
            int column = 1;
            int[] start = CellAddressing.ParseCellAddress(parts[startPart]);
            int[] end = new int[2];
            // The end part may take four forms, and -1 marks an open end. "**" sets row and column
            // both to -1. "*" plus a row, such as "*5", sets column -1 and row 5. Letters plus
            // "*", such as "C*", set column 3 and row -1. Anything else is a normal address.
            if (parts[endPart].Equals("**"))
            {
                end[row] = -1;
                end[column] = -1;
            }
            else if (parts[endPart].StartsWith("*"))
            {
                end[column] = -1;
                string rowText = parts[endPart].Substring(1);
                end[row] = int.Parse(rowText);
            }
            else if (parts[endPart].EndsWith("*"))
            {
                string letters = parts[endPart].Substring(0, parts[endPart].Length - 1);
                end[column] = CellAddressing.ColumnLetterToNumber(letters);
                end[row] = -1;
            }
            else
            {
                end = CellAddressing.ParseCellAddress(parts[endPart]);
            }
            // CellRange receives start column, end column, start row and end row in that order. So
            // "A2:C10" stores 1, 3, 2 and 10 in StartRow, StartColumn, EndRow and EndColumn.
            return new NamedRange(sheet, new CellRange(start[column], end[column], start[row], end[row]));
        }
    }
}
