using System;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// Clock in milliseconds (UTC), on the same scale as Ao.o for file times.
    /// </summary>
    internal static class lMk
    {
        public static long l()
        {
            // Milliseconds since 0001-01-01 UTC; use only differences with Ao.o values.
            return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond;
        }
    }
}
