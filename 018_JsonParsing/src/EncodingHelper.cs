using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace JsonParsing {    /// <summary>
    /// Text conversions used by the readers and writers.
    /// </summary>
    internal static class EncodingHelper {
        /// <summary>
        /// True for null or empty text.
        /// </summary>
        public static bool nw(string text) {
            return string.IsNullOrEmpty(text);
        }

        public static long nX(string text) {
            // White space around the number is allowed; other text, or a value outside the long
            // range, makes long.Parse throw.
            return long.Parse(text.Trim(), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Makes a valid XML name of a column name; invalid characters become _xHHHH_.
        /// </summary>
        public static string nQ(string name) {
            return XmlConvert.EncodeName(name);
        }

        /// <summary>
        /// Decodes the backslash escapes of a JSON string token; the quotes stay.
        /// </summary>
        public static string ge(string token) {
            // Without a backslash there is nothing to decode, so the same string comes back.
            if (token.IndexOf('\\') < 0)
                return token;
            var result = new StringBuilder(token.Length);
            for (int i = 0; i < token.Length; i++) {
                char c = token[i];
                // A backslash at the very end has nothing to escape and is kept as it is.
                if (c != '\\' || i + 1 == token.Length) {
                    result.Append(c);
                    continue;
                }
                c = token[++i];
                switch (c) {
                    case 'b': result.Append('\b'); break;
                    case 'f': result.Append('\f'); break;
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 't': result.Append('\t'); break;
                    case 'u':
                        result.Append((char)int.Parse(token.Substring(i + 1, 4), NumberStyles.HexNumber));
                        i += 4;
                        break;
                    // Any other escaped character, such as a quote, a backslash or a slash, stands
                    // for itself.
                    default: result.Append(c); break;
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Formats a 16-byte UUID in its byte order, e.g. "00112233-4455-6677-8899-aabbccddeeff".
        /// </summary>
        public static string gi(byte[] data) {
            string hex = Encoding.ASCII.GetString(m(data, 0, data.Length, false));
            // Only 16 bytes give 32 hex digits; input of any other length comes back as plain hex
            // without dashes.
            if (hex.Length != 32)
                return hex;
            return hex.Substring(0, 8) + "-" + hex.Substring(8, 4) + "-" + hex.Substring(12, 4) + "-" + hex.Substring(16, 4) + "-" + hex.Substring(20);
        }

        public static string hu(byte[] data, string encodingName) {
            return Encoding.GetEncoding(encodingName).GetString(data);
        }

        /// <summary>
        /// The bytes as hexadecimal text (two ASCII digits per byte), in upper or lower case.
        /// </summary>
        public static byte[] m(byte[] data, int pos, int count, bool upperCase) {
            string digits = upperCase ? "0123456789ABCDEF" : "0123456789abcdef";
            var hex = new byte[count * 2];
            for (int i = 0; i < count; i++) {
                // The high nibble comes first, so byte 0xAB gives "ab".
                hex[i * 2] = (byte)digits[data[pos + i] >> 4];
                hex[i * 2 + 1] = (byte)digits[data[pos + i] & 15];
            }
            return hex;
        }
    }}
