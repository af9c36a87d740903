using System.Security.Cryptography;

namespace rho170n
{
	/// <summary>
	/// Base of the part's symmetric algorithms: the subclass sets the legal sizes and creates its transforms;
	/// xx sets the key and xH the IV, both through the framework's size checks.
	/// </summary>
	internal abstract class Ilc : SymmetricAlgorithm
	{
		public virtual void xx(byte[] b)
		{
			// The Key setter checks the length against LegalKeySizes and throws
			// CryptographicException for an illegal size.
			Key = b;
		}

		protected void xH(byte[] b)
		{
			IV = b;
		}
	}

	/// <summary>Random bytes for generated keys and IVs.</summary>
	internal static class Ide
	{
		internal static byte[] F(int count)
		{
			// A count of 0 returns an empty array.
			byte[] bytes = new byte[count];
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				random.GetBytes(bytes);
			}
			return bytes;
		}
	}
}
