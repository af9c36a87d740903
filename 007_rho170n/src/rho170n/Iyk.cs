using System.Security.Cryptography;

namespace rho170n
{
	/// <summary>
	/// Single DES on a block held as two little-endian words (as EdeBlockCipher reads it): q encrypts, J decrypts.
	/// The key is the 8-byte DES key as two little-endian words; the framework's DES does the rounds.
	/// </summary>
	internal static class Iyk
	{
		internal static void q(uint[] words, uint[] key)
		{
			Run(words, key, true);
		}

		internal static void J(uint[] words, uint[] key)
		{
			Run(words, key, false);
		}

		private static void Run(uint[] words, uint[] key, bool encrypt)
		{
			// Each word is laid out little-endian, so word 0 is bytes 0 to 3.
			byte[] block = Bytes(words), keyBytes = Bytes(key);
			using (DES des = DES.Create())
			{
				des.Mode = CipherMode.ECB;
				des.Padding = PaddingMode.None;
				// ECB with no padding keeps the block at 8 bytes, so no IV is needed. The
				// framework rejects weak and semi-weak DES keys with a CryptographicException.
				using (ICryptoTransform transform = encrypt ? des.CreateEncryptor(keyBytes, null) : des.CreateDecryptor(keyBytes, null))
				{
					block = transform.TransformFinalBlock(block, 0, 8);
				}
			}
			// The result goes back into the same words array.
			for (int i = 0; i < 2; i++) words[i] = (uint)(block[4 * i] | block[4 * i + 1] << 8 | block[4 * i + 2] << 16 | block[4 * i + 3] << 24);
		}

		private static byte[] Bytes(uint[] words)
		{
			byte[] bytes = new byte[8];
			for (int i = 0; i < 8; i++) bytes[i] = (byte)(words[i / 4] >> (8 * (i % 4)));
			return bytes;
		}
	}

	/// <summary>Base of the part's block-cipher helpers (EdeBlockCipher); it carries no state of its own.</summary>
	internal abstract class Ibv
	{
	}
}
