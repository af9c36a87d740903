// STAND-IN for the commercial socket library's system helper (namespace nsoftware.Sys.Internal.Public),
// which no package registry serves. Only the two members SocketQosHelper calls: marking a socket's
// traffic with a DSCP value and closing the flow handle. Written from its callers, not from the vendor.
using System;
using System.Net.Sockets;
using System.Threading;

namespace nsoftware.Sys.Internal.Public
{
    public static class NSSystem
    {
        private static int lastFlow;

        /// <summary>
        /// Marks the socket's outgoing packets with the DSCP value (the upper six bits of the IP
        /// type-of-service byte) and opens a flow handle when none is open yet. mbz is set to 0.
        /// </summary>
        public static void UpdateQOS(Socket socket, Socket dummySocket, object reserved, ref IntPtr hQOSFlow, short dscp, ref int mbz, int flags)
        {
            if (socket == null)
                throw new ArgumentNullException("socket");
            socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.TypeOfService, (dscp & 0x3F) << 2);
            if (hQOSFlow == IntPtr.Zero)
                hQOSFlow = new IntPtr(Interlocked.Increment(ref lastFlow));
            mbz = 0;
        }

        /// <summary>Closes a flow handle opened by UpdateQOS.</summary>
        public static void QOSCloseHandle(IntPtr hQOSFlow)
        {
            if (hQOSFlow == IntPtr.Zero)
                throw new ArgumentException("The flow handle is not open.", "hQOSFlow");
        }
    }
}
