/*
 * Converts between date or timestamp text and millisecond counts since the Unix epoch in UTC. The
 * parse methods turn shell-style call arguments into numbers, and the format methods accept a
 * count given either as a long or as a string.
 */
using System;
using System.Globalization;

namespace JsonParsing {    /// <summary>
    /// Represents the common methods.
    /// </summary>
    internal class BsonConvert {
        public static System.Text.Encoding Utf8 = System.Text.Encoding.UTF8;

        public static long ParseIsoDate(string c) {
            var str = c;
            // AdjustToUniversal moves text with an offset or 'Z' to UTC before the epoch's ticks
            // are subtracted. At 10,000 ticks per millisecond, "1970-01-01T00:00:01Z" gives
            // 10,000,000 ticks and returns 1000.
            long ticks = System.DateTime.Parse(str, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal).Ticks - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            var millisecondsSinceEpoch = ticks / 10000;
            return millisecondsSinceEpoch;
        }

        public static long ParseTimestamp(string c) {
            var strs = StringUtil.u(c, ",");
            if (strs.Length != 2)
                throw new ParseException("The parameter of timestamp is not valid");

            long l = EncodingHelper.nX(strs[0]), r = EncodingHelper.nX(strs[1]);
            // The first part fills the high 32 bits. Parts yielding 1 and 5 give (1 << 32) + 5 =
            // 4294967301.
            long seconds = (l << 32) + r;
            return seconds;
        }

        public static string FormatIsoDate(object c) {
            var dtStamp = BsonConvert.ToUtcDateTime(c);
            // The 'Z' is literal text, and the value is already UTC, so 1000 gives
            // "1970-01-01T00:00:01.000Z".
            string dt = dtStamp.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
            return dt;
        }

        static DateTime ToUtcDateTime(object c) {
            long ms = 0;
            try {
                if (c is long) {
                    ms = (long)c;
                }
                else {
                    // Any exception here is swallowed, for example when c is neither a long nor a
                    // string. It leaves ms at 0, so the result is the epoch itself.
                    ms = (long)NumericStringHelper.C.D((string)c, 12, 255);
                }
            }
            catch (System.Exception) { }

            DateTime d = (new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc));
            var dt = d.AddMilliseconds(ms);
            return dt;
        }

        public static LocalDateTimeValue ToLocalDateTime(object c) {
            long ms = 0;
            try {
                if (c is long) {
                    ms = (long)c;
                }
                else {
                    ms = (long)NumericStringHelper.C.D((string)c, 12, 255);
                }
            }
            catch (System.Exception) { }

            DateTime d = (new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc));
            var dt = d.AddMilliseconds(ms);
            // Same conversion as ToUtcDateTime, then shifted to this machine's time zone.
            DateTime local = dt.ToLocalTime();
            LocalDateTimeValue dv = new LocalDateTimeValue(local);
            return dv;
        }
    }
}
