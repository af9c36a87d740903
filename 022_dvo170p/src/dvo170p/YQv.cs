// STAND-IN: YQv and YES in this file stand in for the missing licence classes; every licence check in them always refuses.
using System;
using System.ComponentModel;
using System.Text;

namespace dvo170p
{
	/// <summary>
	/// Stand-in for the licence key notes (hidden key bytes, licence data checks, node id). This
	/// build decodes no key and verifies no licence: every check refuses with a licence error.
	/// </summary>
	internal class YQv
	{
		/// <summary>
		/// Every licence check below throws this LicenseException instead of returning.
		/// </summary>
		private static Exception Refuse()
		{
			return new LicenseException(typeof(System.Data.CData.XML.XMLConnection), null, "No licence verification is available in this build.");
		}

		internal static void F(byte[] buffer, byte a, byte b) { throw Refuse(); }
		/// <summary>
		/// Encoding.ASCII turns any non-ASCII character into '?'.
		/// </summary>
		internal static byte[] k(string key) { return Encoding.ASCII.GetBytes(key); }
		internal static int R(byte[] key, byte[] secondary, int product) { throw Refuse(); }
		internal static void P(byte[] data, int offset) { throw Refuse(); }
		internal static bool j(byte type) { throw Refuse(); }
		internal static bool V(byte type) { throw Refuse(); }
		internal static bool R(byte type) { throw Refuse(); }
		internal static bool P(byte type) { throw Refuse(); }
		/// <summary>The node id of this machine; none is computed.</summary>
		internal static string X() { return ""; }
		internal static string w(byte[] data, int offset, int length) { return Encoding.ASCII.GetString(data, offset, length); }
		internal static int L(byte[] data, byte[] nodeId, byte[] nodeKey, byte[] key) { throw Refuse(); }
		internal static int M(byte[] data) { throw Refuse(); }
		internal static int Z(byte[] data) { throw Refuse(); }
	}

	/// <summary>Stand-in for the NuGet licence check: it always refuses.</summary>
	internal static class YES
	{
		internal static void s(int product, Type type, ref int code, ref string serial, bool quiet)
		{
			throw new LicenseException(typeof(System.Data.CData.XML.XMLConnection), null, "No licence verification is available in this build.");
		}
	}

	/// <summary>Licence text as bytes.</summary>
	internal static class PAd
	{
		internal static byte[] n(string text) { return Encoding.ASCII.GetBytes(text); }
	}

	/// <summary>Byte array comparison.</summary>
	internal static class PAt
	{
		internal static bool h(byte[] a, byte[] b)
		{
			// Both null, or lengths that differ, compare as unequal.
			if (a == null || b == null || a.Length != b.Length)
				return false;
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
					return false;
			}
			return true;
		}
	}
}
