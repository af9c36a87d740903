/*
 * Parses a "sheet#start:end" reference into a sheet name and a CIa area, and text without "#"
 * gives null. The end may be a full cell, "**" for open rows and columns, "*N" for open columns
 * ending at row N, or "C*" for column C with open rows.
 */
namespace rxo180C {
    using System;
    internal sealed class CIl {
        public readonly CIa w;

        public readonly string E;
        public readonly bool bwt;

        private CIl(string sheet, CIa area) {
            E = sheet;
            w = area;
            bwt = true;
        }

        private static bool ContainsRange(string c) {
            return c != null && c.IndexOf("#") != -1;
        }
        public static CIl K(string c) {
            string sheet, range, columnKey, rowKey;
            string[] rangeSplit;
            int[] start0 = new int[2];

            if (!ContainsRange(c)) {
                return null;
            }
            int k = c.IndexOf("#");
            sheet = Nkk.o(c, 0, k);
            range = Nkk.m(c, k + 1);
            rangeSplit = WY.ML(range, ":");

            start0 = CIQ.w(rangeSplit[0]);
            int[] end1 = new int[2];

            if (rangeSplit[1].Equals("**")) {
                end1[1] = -1;
                end1[0] = -1;
            }
            else if (rangeSplit[1].StartsWith("*")) {
                end1[1] = -1;
                rowKey = rangeSplit[1].Substring(1);
                end1[0] = Convert.ToInt32(rowKey);
            }
            else if (rangeSplit[1].EndsWith("*")) {
                columnKey = rangeSplit[1].Substring(0, rangeSplit[1].Length - 1);
                end1[1] = CIQ.b(columnKey);
                end1[0] = -1;    
            }
            else {
                end1 = CIQ.w(rangeSplit[1]);
            }
            // CIQ.w returns the row first, so index 1 feeds the columns and index 0 the rows;
            // "B2:D10" gives columns 2 to 4 and rows 2 to 10.
            return new CIl(
                sheet
                , new CIa(
                    start0[1] 
                    , end1[1] 
                    , start0[0] 
                    , end1[0] 
                ));
        }
    }
}
