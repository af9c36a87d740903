/*
 * Wraps another range so that only its first row is walked, reads values only when asked, and
 * refuses most structural changes. CWt is a plain record of one column's details, whose bwa, a and
 * T fields CWa reads. CWH takes its bounds from the inner range and clamps the last row to the
 * first. On each cursor step or set, it pushes the same position onto the inner range, so reads
 * reach the matching inner cell. Its o and j translate between zero-based indexes and header
 * names: column letters, or R followed by a one-based row number.
 */
namespace rxo180C
{
    using System;

    class CWt
    {
        public int s;
        public int e;
        public string bwa;
        public string T;
        public string a;
    }

    class CWH : CWD
    {
        private CWD inner;
        private bool readValues;
        private bool isColumnHeader;

        public CWH(CWD range, bool readValues, bool isColumnHeader)
        {
            inner = range;
            this.readValues = readValues;
            this.isColumnHeader = isColumnHeader;
            base.J = inner.J.i();
            // Setting the last row U to the first row W limits the walk to a single row, so rows
            // 0..9 become 0..0.
            base.J.U = base.J.W;
        }

        public override bool se()
        {
            // The base step runs first so that the inner range receives the new position, not the
            // old one.
            bool moved = base.se();
            inner.sW(sR());
            inner.se(sW());
            bool result = moved;
            return result;
        }

        public override string sA(string dataType)
        {
            string value = null;
            // With readValues off, every read returns null while the cursor still moves and
            // mirrors as usual.
            if (this.readValues)
            {
                value = inner.sA(dataType);
            }
            string result = value;
            return result;
        }

        public override string ss()
        {
            string value = null;
            if (this.readValues)
            {
                value = inner.ss();
            }
            string result = value;
            return result;
        }

        public override void sW(int row)
        {
            base.sW(row);
            inner.sW(row);
        }

        public override void se(int column)
        {
            base.se(column);
            inner.se(column);
        }

        public override string sx()
        {
            string value = inner.sx();
            return value;
        }

        public override void sR(string value)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.setCellValue");
        }

        public override void ss(string value)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.setCellType");
        }

        public override void sx(string value)
        {
            // Unlike the other setters, this one is forwarded to the inner range rather than
            // refused.
            inner.sx(value);
        }

        public override void Md(int start, int count)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.insertRows");
        }

        public override void Mk(int start, int count)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.insertColumns");
        }

        public override void MQ(int start, int count)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.deleteRows");
        }

        public override void Mt(int start, int count)
        {
            throw CWV.E("ExcelException", "The \"{0}\" method is not supported.", "HeaderRange.deleteColumns");
        }

        /// <summary>
        /// For column headers, index 27 gives AB through CWe.b; for row headers, index 4 gives R5.
        /// </summary>
        public string o(int index)
        {
            string header;
            if (isColumnHeader)
            {
                header = CWe.b(index);
            }
            else
            {
                header = "R" + (index + 1);
            }
            return header;
        }

        /// <summary>
        /// Inverse of o: letters give a zero-based column index, and "R5" gives 4, a zero-based
        /// row index.
        /// </summary>
        public int j(string name)
        {
            string header;
            if (WY.Ac(name))
            {
                throw CWV.E("ExcelException", "Sheet is invalid: {0}", name);
            }
            // Checks and parsing below work on the WY.Ae form of the name, while error messages
            // quote the name as given.
            header = WY.Ae(name);
            int position;
            int rowNumber;
            int result;
            if (isColumnHeader)
            {
                for (position = 0; position < header.Length; position++)
                {
                    if (!WY.AM(header[position]))
                    {
                        throw CWV.E("ExcelException", "Sheet is invalid: {0}", name);
                    }
                }
                // Every character has passed WY.AM, so CWe.C turns letters such as AB into 27.
                result = CWe.C(header);
            }
            else
            {
                if (!header.StartsWith("R"))
                {
                    throw CWV.E("ExcelException", "Sheet is invalid: {0}", name);
                }
                header = Nkk.m(header, 1);
                // The -1 fallback is checked next, so R12 gives 12 here and 11 as the result.
                rowNumber = WY.u(header, -1);
                if (rowNumber == -1)
                {
                    throw CWV.E("ExcelException", "Sheet is invalid: {0}", name);
                }
                result = rowNumber - 1;
            }
            return result;
        }
    }
}
