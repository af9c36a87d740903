/*
 * XORs each block in place with fresh bytes from the shared key stream, which advances on every
 * call.
 */
namespace brabetix {
	internal sealed class ArcFourCipher : ArcFourAlgorithm {
		internal static void Encrypt (byte[] block, ArcFourKeyStream rand) {
			byte[] data = new byte[block.Length];
			rand.GetBytes (data);
			for (int i = 0; i < block.Length; i++)
				block [i] ^= data [i];
		}

		internal static void Decrypt (byte[] block, ArcFourKeyStream rand) {
			// XOR undoes itself, so this matches only when the stream sits at the same position
			// used for encryption.
			Encrypt (block, rand);
		}
	}
}
