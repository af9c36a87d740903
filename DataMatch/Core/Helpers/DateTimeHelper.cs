using System;

namespace DataMatch.Core.Helpers
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// The time of day of the value, e.g. 14:30:00 for 2020-05-01 14:30.
        /// </summary>
        public static TimeSpan TimePartOnly(DateTime value)
        {
            // The date part and the Kind are dropped; only the offset from midnight is kept.
            return value.TimeOfDay;
        }
    }
}
