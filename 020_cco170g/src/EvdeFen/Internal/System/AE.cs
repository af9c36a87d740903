using System;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// Error of the operation runtime: a short error code and the message shown to the caller.
    /// </summary>
    internal class AE : Exception
    {
        public AE(String code, String message) : base(message)
        {
            // Code is what callers can branch on, for example "HTTPError" or "IOError"; the
            // message is only for display.
            this.Code = code;
        }

        public String Code;
    }
}
