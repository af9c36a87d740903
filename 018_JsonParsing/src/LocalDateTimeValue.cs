using System;

namespace JsonParsing {    /// <summary>
    /// A date and time already converted to the machine's local time zone.
    /// </summary>
    internal sealed class LocalDateTimeValue {
        public DateTime Value;

        public LocalDateTimeValue(DateTime value) {
            Value = value;
        }

        public override string ToString() {
            // A fixed pattern in the invariant culture, with milliseconds and a 24-hour clock,
            // gives the same text on any machine.
            return Value.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }
    }}
