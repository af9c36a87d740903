using System;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace JsonParsing {    /// <summary>
    /// Reads little-endian numbers and text out of BSON byte buffers.
    /// </summary>
    internal static class ByteConverter {
        public static int h(byte[] data, int pos) {
            // Little-endian: the byte at pos is the lowest, so bytes 1, 0, 0, 0 read as 1.
            return data[pos] | data[pos + 1] << 8 | data[pos + 2] << 16 | data[pos + 3] << 24;
        }

        public static long S(byte[] data, int pos) {
            // The cast to uint keeps the low half from sign-extending into the high 32 bits.
            return (uint)h(data, pos) | (long)h(data, pos + 4) << 32;
        }

        public static long b(byte[] data, int pos) {
            return S(data, pos);
        }

        public static double q(byte[] data) {
            return BitConverter.Int64BitsToDouble(S(data, 0));
        }

        public static string C(byte[] data, int pos, int count, Encoding encoding) {
            return encoding.GetString(data, pos, count);
        }

        /// <summary>
        /// Decodes an IEEE 754-2008 decimal128 (binary integer decimal) from its low and high
        /// 64-bit halves, as text such as "1.50", "-0.001" or "1E+3".
        /// </summary>
        public static object C(long low, long high) {
            ulong hi = (ulong)high;
            string sign = high < 0 ? "-" : "";
            // NaN is tested before Infinity because every NaN also matches the Infinity mask.
            if ((hi & 0x7C00000000000000UL) == 0x7C00000000000000UL)
                return "NaN";
            if ((hi & 0x7800000000000000UL) == 0x7800000000000000UL)
                return sign + "Infinity";

            int exponent;
            BigInteger coefficient;
            if ((hi & 0x6000000000000000UL) == 0x6000000000000000UL) {
                // The long form only holds coefficients above the 34-digit limit, which count as zero.
                exponent = (int)((hi >> 47) & 0x3FFF);
                coefficient = BigInteger.Zero;
            }
            else {
                exponent = (int)((hi >> 49) & 0x3FFF);
                coefficient = (new BigInteger(hi & 0x1FFFFFFFFFFFFUL) << 64) | new BigInteger((ulong)low);
            }
            // Removes the exponent bias: a stored 6176 means a scale of 10^0, and 6174 means
            // 10^-2.
            exponent -= 6176;

            string digits = coefficient.ToString(CultureInfo.InvariantCulture);
            // A positive exponent keeps the digits as they are and adds E+, so 1 with exponent 3
            // gives "1E+3".
            if (exponent > 0)
                return sign + digits + "E+" + exponent;
            if (exponent == 0)
                return sign + digits;
            // For example, 150 with exponent -2 gives point 1 and "1.50", and 1 with exponent -3
            // gives point -2 and "0.001".
            int point = digits.Length + exponent;
            if (point > 0)
                return sign + digits.Substring(0, point) + "." + digits.Substring(point);
            return sign + "0." + new string('0', -point) + digits;
        }
    }}
