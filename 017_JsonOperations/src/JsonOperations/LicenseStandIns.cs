// Stand-ins for the missing licence classes of the JSON provider (LicenseValidator,
// OnlineLicenseValidator, RuntimeLicense). They hold no key and validate nothing: every check
// REFUSES. JSONConnection skips the checks itself under Mono (see its constructor).
using System;
using System.ComponentModel;

namespace JsonOperations
{
	/// <summary>Offline licence check: always refuses.</summary>
	internal static class LicenseValidator
	{
		/// <summary>
		/// Every check throws LicenseException naming the type, so daysLeft is never set.
		/// </summary>
		public static void S(int product, Type type, string key, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No licence is installed for " + type.FullName + ".");
		}

		/// <summary>
		/// This always throws, so status is never set.
		/// </summary>
		public static string a(int product, Type type, ref int status)
		{
			throw new LicenseException(type, null, "No licence is installed for " + type.FullName + ".");
		}
	}

	/// <summary>Online licence check: not available; its checks refuse.</summary>
	internal static class OnlineLicenseValidator
	{
		/// <summary>
		/// This always returns false.
		/// </summary>
		public static bool v() { return false; }

		public static void t(int product, Type type, string key, ref int daysLeft)
		{
			throw new LicenseException(type, null, "No licence is installed for " + type.FullName + ".");
		}

		public static string g(int product, Type type, ref int status)
		{
			throw new LicenseException(type, null, "No licence is installed for " + type.FullName + ".");
		}
	}

	/// <summary>The licence object handed to LicenseManager; it carries the key bytes given.</summary>
	internal sealed class RuntimeLicense : License
	{
		private readonly byte[] key;

		public RuntimeLicense(byte[] key)
		{
			this.key = key;
		}

		/// <summary>
		/// The bytes are decoded with the platform's default encoding, and trailing NUL characters
		/// are trimmed. A null key gives null.
		/// </summary>
		public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.Default.GetString(key).TrimEnd('\0'); } }

		/// <summary>
		/// Nothing is held that needs releasing.
		/// </summary>
		public override void Dispose() { }
	}
}
