/*
 * Wraps native QoS calls: one applies DSCP or flag settings to a socket, the other releases the
 * flow handle both share by reference.
 */
using System.Net.Sockets;

namespace App.Markup
{
	internal sealed class SocketQosHelper
	{
		public static void UpdateQos(Socket socket, Socket dummySocket, ref System.IntPtr hQOSFlow, short dscp, ref int mbz, int flags)
		{
			if (dscp != 0 || flags != 0)
			{
				global::nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, dummySocket, null, ref hQOSFlow, dscp, ref mbz, flags);
			}
		}

		public static void CloseQosHandle(ref System.IntPtr hQOSFlow)
		{
			if (hQOSFlow != System.IntPtr.Zero)
			{
				global::nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(hQOSFlow);
				// Zeroing the caller's handle makes a repeated close skip the native call.
				hQOSFlow = System.IntPtr.Zero;
			}
		}
	}
}
