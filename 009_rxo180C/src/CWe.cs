/*
 * Static helpers shared by the Excel operations. They convert between column letters, zero-based
 * indexes and packed cell positions, turn serial date numbers into DateTime values, and map cell
 * type codes to and from the type names string, double, datetime and bool. They also format cell
 * text by type. The error list d and the pattern dateFormat are shared state read by h and i, and
 * m fills a range's unset bounds from defaults.
 */
namespace rxo180C
{
    using System;
    using System.Globalization;

    class CWe
    {
        /// <summary>
        /// Reads letters as bijective base 26 with A as 1, then subtracts one: A gives 0, and AB
        /// gives 1*26+2-1 = 27. Only uppercase letters give meaningful results, and an empty name
        /// gives -1.
        /// </summary>
        public static int C(string columnName)
        {
            int index = 0;
            for (int position = 0; position < columnName.Length; position++)
            {
                index = index * 26 + columnName[position] - 'A' + 1;
            }
            index--;
            int result = index;
            return result;
        }

        public static string b(int columnIndex)
        {
            Nkf builder = new Nkf();
            // Shifting to one-based lets a remainder of 0 stand for Z: index 25 becomes 26, the
            // remainder 0 turns into 26, and this yields Z and leaves 0.
            columnIndex++;
            while (columnIndex > 0)
            {
                int remainder = columnIndex % 26;
                remainder = remainder == 0 ? 26 : remainder;
                columnIndex = (columnIndex - remainder) / 26;
                // Letters come out least significant first, so each is inserted at the front:
                // index 27 becomes 28, giving B and then A, so AB. A negative index skips the loop
                // and yields an empty string.
                builder.b(0, "" + (char)('A' + remainder - 1));
            }
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Packs a cell name into one long: the zero-based row goes in the high 32 bits and the
        /// zero-based column in the low 32 bits, so B3 gives (2 &lt;&lt; 32) | 1.
        /// </summary>
        public static long N(string cellName)
        {
            int column = 0;
            int row = 0;
            int ch;
            int position;
            for (position = 0; position < cellName.Length; position++)
            {
                ch = cellName[position];
                if (ch >= 'a' && ch <= 'z')
                {
                    column = column * 26 + ch - 'a' + 1;
                }
                else if (ch >= 'A' && ch <= 'Z')
                {
                    column = column * 26 + ch - 'A' + 1;
                }
                else
                {
                    // Letters of either case build the column up to the first non-letter; after
                    // that, only digits add to the row and other characters are skipped.
                    break;
                }
            }
            column--;
            for (; position < cellName.Length; position++)
            {
                ch = cellName[position];
                if (ch >= '0' && ch <= '9')
                {
                    row = row * 10 + ch - '0';
                }
            }
            // A name without digits leaves the row at -1, which the mask turns into all ones in
            // the high half.
            row--;
            long result = ((row & 0xFFFFFFFFL) << 32) | (column & 0xFFFFFFFFL);
            return result;
        }

        public static string[] d = new string[] { "#DIV/0!", "#N/A", "#NAME?", "#NULL!", "#NUM!", "#REF!", "#VALUE!", "#CIRCULARREF!" };
        private static NkC dateFormat = new NkC("yyyy-MM-dd'T'HH:mm:ss.S");

        public static DateTime T(double serial, bool date1904)
        {
            DateTime result;
            // Serials above this bound return DateTime.MaxValue instead of being converted.
            if (serial > 2958465.99D)
            {
                result = DateTime.MaxValue;
            }
            else
            {
                if (date1904)
                {
                    // The 1904 date system counts from a later base, so its serials are shifted by
                    // 1462 days onto the 1900 scale before conversion.
                    serial += 1462D;
                }
                if (serial < 60D)
                {
                    // Serials below 60 move up one day, so they line up with later serials across
                    // the 1900 leap day that the 1900 system counts but the calendar lacks.
                    serial++;
                }
                result = o(serial);
            }
            return result;
        }

        /// <summary>
        /// Parses with the invariant culture and any number style and writes the number into
        /// value[0]; the one-slot array acts as the out value for callers.
        /// </summary>
        public static bool r(string text, double[] value)
        {
            bool parsed = double.TryParse(text, NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out value[0]);
            return parsed;
        }

        public static DateTime o(double serial)
        {
            // The constants turn days into milliseconds and then into DateTime ticks; daysToEpoch
            // is the day count from DateTime's zero to serial day 0.
            int millisecondsPerDay = 86400000;
            long ticksPerMillisecond = 10000;
            long ticksPerDay = 864000000000;
            int daysToEpoch = 693593;
            long epochTicks = daysToEpoch * ticksPerDay;
            // Rounds to the nearest millisecond, with halves going away from zero.
            long milliseconds = (long)(serial * millisecondsPerDay + (serial >= 0 ? 0.5 : -0.5));
            if (milliseconds < 0)
            {
                // For negative serials the fraction counts forward from the day's start. For
                // example, -1.25 gives -108000000 ms with a remainder of -21600000; subtracting
                // twice that leaves -64800000, which is day -1 plus six hours.
                milliseconds -= (milliseconds % millisecondsPerDay) * 2L;
            }
            milliseconds += epochTicks / ticksPerMillisecond;
            milliseconds *= ticksPerMillisecond;
            DateTime result = new DateTime(milliseconds);
            return result;
        }

        /// <summary>
        /// Maps string type codes: date gives datetime, n gives double, b gives bool, and e, empty
        /// or any other code gives string.
        /// </summary>
        public static string G(string cellType)
        {
            string dataType;
            if (WY.Ac(cellType))
            {
                dataType = "string";
            }
            else if (cellType.Equals("date"))
            {
                dataType = "datetime";
            }
            else if (cellType.Equals("n"))
            {
                dataType = "double";
            }
            else if (cellType.Equals("b"))
            {
                dataType = "bool";
            }
            else if (cellType.Equals("e"))
            {
                dataType = "string";
            }
            else
            {
                dataType = "string";
            }
            return dataType;
        }

        /// <summary>
        /// Numeric code 1 depends on isDate, 2 gives bool, 6 always gives datetime, and every other
        /// code gives string.
        /// </summary>
        public static string S(int cellType, bool isDate)
        {
            string dataType;
            switch (cellType)
            {
                case 0:
                    dataType = "string";
                    break;
                case 1:
                    if (isDate)
                    {
                        dataType = "datetime";
                    }
                    else
                    {
                        dataType = "double";
                    }
                    break;
                case 2:
                    dataType = "bool";
                    break;
                case 3:
                    dataType = "string";
                    break;
                case 4:
                    dataType = "string";
                    break;
                case 6:
                    dataType = "datetime";
                    break;
                default:
                    dataType = "string";
                    break;
            }
            return dataType;
        }

        /// <summary>
        /// The reverse of S, for writing: double and datetime both map to 1, bool maps to 2, and
        /// anything else, including empty, maps to 0.
        /// </summary>
        public static int X(string dataType)
        {
            int cellType;
            if (WY.Ac(dataType))
            {
                cellType = 0;
            }
            else if (WY.MM(dataType, "double") || WY.MM(dataType, "datetime"))
            {
                cellType = 1;
            }
            else if (WY.MM(dataType, "bool"))
            {
                cellType = 2;
            }
            else
            {
                cellType = 0;
            }
            return cellType;
        }

        /// <summary>
        /// Numeric text is printed again with the given culture's number format, for example 1234.5
        /// with a decimal comma; text that does not parse is returned as is.
        /// </summary>
        public static string F(string text, CultureInfo culture)
        {
            double[] number;
            double[] buffer = new double[1];
            number = buffer;
            string result;
            if (r(text, number))
            {
                System.IFormatProvider format = culture.NumberFormat;
                result = number[0].ToString(null, format);
            }
            else
            {
                result = text;
            }
            return result;
        }

        public static string i(string text, string dataType, bool date1904, CultureInfo culture)
        {
            double[] number;
            double[] buffer = new double[1];
            number = buffer;
            string result;
            if (WY.MM(dataType, "double"))
            {
                if (r(text, number))
                {
                    System.IFormatProvider format = culture.NumberFormat;
                    result = number[0].ToString(null, format);
                }
                else
                {
                    result = text;
                }
            }
            else if (WY.MM(dataType, "bool"))
            {
                // Only the exact text 0 reads as FALSE; anything else, including empty text, reads
                // as TRUE.
                if (text.Equals("0"))
                {
                    result = "FALSE";
                }
                else
                {
                    result = "TRUE";
                }
            }
            else if (WY.MM(dataType, "datetime"))
            {
                if (r(text, number))
                {
                    // Date cells hold serial numbers, so the text is parsed, converted through T
                    // with the 1904 flag, and formatted with dateFormat; non-numeric text passes
                    // through.
                    DateTime date = T(number[0], date1904);
                    result = dateFormat.a(date);
                }
                else
                {
                    result = text;
                }
            }
            else
            {
                result = text;
            }
            return result;
        }

        public static bool h(string text, string value)
        {
            // The value is compared against the error texts in d only when text is non-empty;
            // otherwise the result is false.
            if (!WY.Ac(text))
            {
                string[] errors = d;
                for (int index = 0; index < errors.Length; index++)
                {
                    string error = errors[index];
                    if (error.Equals(value))
                    {
                        bool found = true;
                        return found;
                    }
                }
            }
            bool result = false;
            return result;
        }

        public static CWC m(CWC range, CWC defaults)
        {
            // When range.E() is true, the defaults object itself is returned in place of range.
            // Otherwise range is changed in place, each negative bound taken from defaults: W -1
            // and U 5 with default W 0 become 0 and 5.
            if (range.E())
            {
                range = defaults;
            }
            else
            {
                if (range.W < 0)
                {
                    range.W = defaults.W;
                }
                if (range.U < 0)
                {
                    range.U = defaults.U;
                }
                if (range.H < 0)
                {
                    range.H = defaults.H;
                }
                if (range.l < 0)
                {
                    range.l = defaults.l;
                }
            }
            CWC result = range;
            return result;
        }
    }
}
