using System;
using System.Globalization;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// A point in time (UTC) that is written and read back as round-trip text.
    /// </summary>
    internal class Ap
    {
        private DateTime time;

        private Ap(DateTime time)
        {
            this.time = time;
        }

        /// <summary>
        /// Now.
        /// </summary>
        public static Ap D()
        {
            return new Ap(DateTime.UtcNow);
        }

        /// <summary>
        /// Reads a time written by ToString.
        /// </summary>
        public static Ap D(String value)
        {
            // Text with an offset or "Z" is converted to UTC; text without one is taken as local
            // time before converting.
            return new Ap(DateTime.Parse(value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToUniversalTime());
        }

        /// <summary>
        /// How long after other this time is, in the unit: 0 milliseconds, 1 seconds, 2 minutes, 3 hours, 4 days.
        /// </summary>
        public double v(Ap other, int unit)
        {
            // Positive when this time is later; 90 seconds apart with unit 2 gives 1.5.
            TimeSpan span = this.time - other.time;
            switch (unit)
            {
                case 0: return span.TotalMilliseconds;
                case 1: return span.TotalSeconds;
                case 2: return span.TotalMinutes;
                case 3: return span.TotalHours;
                // Any unit other than 0 to 3 gives days.
                default: return span.TotalDays;
            }
        }

        public override String ToString()
        {
            // The "o" format keeps all seven fraction digits and the "Z", so D(ToString()) gives
            // back the same ticks.
            return this.time.ToString("o", CultureInfo.InvariantCulture);
        }
    }
}
