namespace rho170n
{
	/// <summary>
	/// The Twofish cipher: A builds the key schedule (40 round subkeys and the four key-dependent S-boxes, already
	/// multiplied by the MDS matrix), b encrypts and C decrypts one 16-byte block in place.
	/// </summary>
	internal static class IbM
	{
		/// <summary>
		/// Q0 and Q1 are fixed byte permutations, each built from four 4-bit tables by Permutation.
		/// </summary>
		private static readonly byte[] Q0 = Permutation(new byte[] { 8, 1, 7, 13, 6, 15, 3, 2, 0, 11, 5, 9, 14, 12, 10, 4 },
			new byte[] { 14, 12, 11, 8, 1, 2, 3, 5, 15, 4, 10, 6, 7, 0, 9, 13 },
			new byte[] { 11, 10, 5, 14, 6, 13, 9, 0, 12, 8, 15, 3, 2, 4, 7, 1 },
			new byte[] { 13, 7, 15, 4, 1, 2, 6, 14, 9, 11, 3, 0, 8, 5, 12, 10 });
		private static readonly byte[] Q1 = Permutation(new byte[] { 2, 8, 11, 13, 15, 7, 6, 14, 3, 1, 9, 4, 0, 10, 12, 5 },
			new byte[] { 1, 14, 2, 11, 4, 12, 3, 7, 6, 13, 10, 5, 15, 9, 0, 8 },
			new byte[] { 4, 12, 7, 5, 1, 6, 9, 10, 0, 14, 13, 8, 2, 11, 3, 15 },
			new byte[] { 11, 9, 5, 1, 12, 3, 13, 14, 6, 4, 7, 15, 2, 0, 8, 10 });
		private static readonly byte[] Mds = { 0x01, 0xEF, 0x5B, 0x5B, 0x5B, 0xEF, 0xEF, 0x01, 0xEF, 0x5B, 0x01, 0xEF, 0xEF, 0x01, 0xEF, 0x5B };
		private static readonly byte[] Rs = { 0x01, 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E, 0xA4, 0x56, 0x82, 0xF3, 0x1E, 0xC6, 0x68, 0xE5,
			0x02, 0xA1, 0xFC, 0xC1, 0x47, 0xAE, 0x3D, 0x19, 0xA4, 0x55, 0x87, 0x5A, 0x58, 0xDB, 0x9E, 0x03 };

		private static byte[] Permutation(byte[] t0, byte[] t1, byte[] t2, byte[] t3)
		{
			byte[] q = new byte[256];
			for (int x = 0; x < 256; x++)
			{
				// The byte is split into nibbles, a high and b low. (b >> 1) | (b << 3) is a 4-bit
				// rotate right by one once masked with 15, and 8 * a keeps only a's low bit in the
				// top position.
				int a = x >> 4, b = x & 15;
				int a1 = a ^ b, b1 = (a ^ ((b >> 1) | (b << 3)) ^ (8 * a)) & 15;
				int a2 = t0[a1], b2 = t1[b1];
				int a3 = a2 ^ b2, b3 = (a2 ^ ((b2 >> 1) | (b2 << 3)) ^ (8 * a2)) & 15;
				// t3 gives the high nibble of the result and t2 the low one.
				q[x] = (byte)((t3[b3] << 4) | t2[a3]);
			}
			return q;
		}

		/// <summary>
		/// Multiplies in GF(2^8), reducing by polynomial: 0x169 for the MDS matrix and 0x14D for
		/// the RS matrix. Example: Multiply(0x80, 2, 0x169) shifts to 0x100, and the reduction
		/// gives 0x69.
		/// </summary>
		private static int Multiply(int a, int b, int polynomial)
		{
			int result = 0;
			for (; b != 0; b >>= 1)
			{
				if ((b & 1) != 0) result ^= a;
				a <<= 1;
				if ((a & 0x100) != 0) a ^= polynomial;
			}
			return result;
		}

		private static uint Word(byte[] bytes, int offset)
		{
			// Little-endian: bytes 01 02 03 04 give 0x04030201.
			return (uint)(bytes[offset] | bytes[offset + 1] << 8 | bytes[offset + 2] << 16 | bytes[offset + 3] << 24);
		}

		/// <summary>The byte y at position column after the q stages of h with the key words list (list[0] innermost).</summary>
		private static int Substitute(int y, int column, uint[] list)
		{
			int k = list.Length;
			// A 32-byte key (k = 4) adds a q stage keyed by list[3], and a 24-byte key (k = 3) one
			// keyed by list[2]. A 16-byte key goes straight to the two stages below. In C#, &
			// binds tighter than ^, so only the key byte is masked.
			if (k == 4) y = ((column == 0 || column == 3) ? Q1[y] : Q0[y]) ^ (int)(list[3] >> (8 * column)) & 0xFF;
			if (k >= 3) y = ((column < 2) ? Q1[y] : Q0[y]) ^ (int)(list[2] >> (8 * column)) & 0xFF;
			switch (column)
			{
				case 0: return Q1[Q0[Q0[y] ^ (int)(list[1] & 0xFF)] ^ (int)(list[0] & 0xFF)];
				case 1: return Q0[Q0[Q1[y] ^ (int)(list[1] >> 8 & 0xFF)] ^ (int)(list[0] >> 8 & 0xFF)];
				case 2: return Q1[Q1[Q0[y] ^ (int)(list[1] >> 16 & 0xFF)] ^ (int)(list[0] >> 16 & 0xFF)];
				// A uint shifted right by 24 already fits in a byte, so no mask is needed.
				default: return Q0[Q1[Q1[y] ^ (int)(list[1] >> 24)] ^ (int)(list[0] >> 24)];
			}
		}

		/// <summary>Column column of the MDS matrix times the byte value.</summary>
		private static uint MdsColumn(int column, int value)
		{
			uint word = 0;
			for (int row = 0; row < 4; row++) word |= (uint)Multiply(value, Mds[row * 4 + column], 0x169) << (8 * row);
			return word;
		}

		private static uint H(uint x, uint[] list)
		{
			uint word = 0;
			for (int column = 0; column < 4; column++) word ^= MdsColumn(column, Substitute((int)(x >> (8 * column)) & 0xFF, column, list));
			return word;
		}

		private static uint Rol(uint x, int n)
		{
			return x << n | x >> (32 - n);
		}

		/// <summary>
		/// Each 256-entry quarter of sBoxes is one column's S-box already multiplied by MDS, so g
		/// is four lookups XORed together. sBoxes must hold 1024 words.
		/// </summary>
		private static uint G(uint x, uint[] sBoxes)
		{
			return sBoxes[x & 0xFF] ^ sBoxes[256 + (x >> 8 & 0xFF)] ^ sBoxes[512 + (x >> 16 & 0xFF)] ^ sBoxes[768 + (x >> 24)];
		}

		/// <summary>Key schedule for a 16 to 32 byte key (shorter lengths are zero-padded to 16, 24 or 32).</summary>
		internal static void A(byte[] key, uint[] subKeys, uint[] sBoxes)
		{
			// 1 to 16 key bytes give k = 2, 17 to 24 give 3, and 25 to 32 give 4. A key over 32
			// bytes makes Array.Copy throw, since padded holds only 32 bytes.
			int k = key.Length <= 16 ? 2 : key.Length <= 24 ? 3 : 4;
			byte[] padded = new byte[8 * k];
			System.Array.Copy(key, padded, key.Length);
			uint[] even = new uint[k], odd = new uint[k], s = new uint[k];
			for (int i = 0; i < k; i++)
			{
				even[i] = Word(padded, 8 * i);
				odd[i] = Word(padded, 8 * i + 4);
				uint word = 0;
				for (int row = 0; row < 4; row++)
				{
					int value = 0;
					// Each group of 8 key bytes times the RS matrix gives one S word.
					for (int column = 0; column < 8; column++) value ^= Multiply(padded[8 * i + column], Rs[row * 8 + column], 0x14D);
					word |= (uint)value << (8 * row);
				}
				// The S words are stored in reverse, so the last group keys the innermost q stage.
				s[k - 1 - i] = word;
			}
			for (int i = 0; i < 20; i++)
			{
				// Pair i uses 2i and 2i+1 repeated in every byte: i = 3 gives 0x06060606 and
				// 0x07070707. subKeys must hold 40 words.
				uint a = H((uint)(2 * i) * 0x01010101u, even);
				uint b = Rol(H((uint)(2 * i + 1) * 0x01010101u, odd), 8);
				// These sums rely on uint addition wrapping modulo 2^32.
				subKeys[2 * i] = a + b;
				subKeys[2 * i + 1] = Rol(a + 2 * b, 9);
			}
			for (int column = 0; column < 4; column++)
			{
				for (int x = 0; x < 256; x++) sBoxes[column * 256 + x] = MdsColumn(column, Substitute(x, column, s));
			}
		}

		internal static void b(byte[] block, uint[] subKeys, uint[] sBoxes)
		{
			uint x0 = Word(block, 0) ^ subKeys[0], x1 = Word(block, 4) ^ subKeys[1];
			uint x2 = Word(block, 8) ^ subKeys[2], x3 = Word(block, 12) ^ subKeys[3];
			// Each pass does two rounds, 16 in total. Round r uses subkeys 8+2r to 11+2r, after
			// the eight whitening words.
			for (int r = 0; r < 16; r += 2)
			{
				uint t0 = G(x0, sBoxes), t1 = G(Rol(x1, 8), sBoxes);
				// x2 is XORed and then rotated right by one (Rol by 31). x3 is rotated left by one
				// and then XORed. C undoes these in the opposite order.
				x2 = Rol(x2 ^ (t0 + t1 + subKeys[8 + 2 * r]), 31);
				x3 = Rol(x3, 1) ^ (t0 + 2 * t1 + subKeys[9 + 2 * r]);
				t0 = G(x2, sBoxes);
				t1 = G(Rol(x3, 8), sBoxes);
				x0 = Rol(x0 ^ (t0 + t1 + subKeys[10 + 2 * r]), 31);
				x1 = Rol(x1, 1) ^ (t0 + 2 * t1 + subKeys[11 + 2 * r]);
			}
			// The halves come out swapped and are whitened with subkeys 4 to 7.
			Put(block, x2 ^ subKeys[4], x3 ^ subKeys[5], x0 ^ subKeys[6], x1 ^ subKeys[7]);
		}

		internal static void C(byte[] block, uint[] subKeys, uint[] sBoxes)
		{
			// C reads the block in the order b wrote it, removing the 4 to 7 whitening first.
			uint x2 = Word(block, 0) ^ subKeys[4], x3 = Word(block, 4) ^ subKeys[5];
			uint x0 = Word(block, 8) ^ subKeys[6], x1 = Word(block, 12) ^ subKeys[7];
			// The round pairs run backwards, 14 down to 0, with the subkeys of each round matching
			// those used by b.
			for (int r = 14; r >= 0; r -= 2)
			{
				uint t0 = G(x2, sBoxes), t1 = G(Rol(x3, 8), sBoxes);
				x1 = Rol(x1 ^ (t0 + 2 * t1 + subKeys[11 + 2 * r]), 31);
				x0 = Rol(x0, 1) ^ (t0 + t1 + subKeys[10 + 2 * r]);
				t0 = G(x0, sBoxes);
				t1 = G(Rol(x1, 8), sBoxes);
				x3 = Rol(x3 ^ (t0 + 2 * t1 + subKeys[9 + 2 * r]), 31);
				x2 = Rol(x2, 1) ^ (t0 + t1 + subKeys[8 + 2 * r]);
			}
			Put(block, x0 ^ subKeys[0], x1 ^ subKeys[1], x2 ^ subKeys[2], x3 ^ subKeys[3]);
		}

		private static void Put(byte[] block, params uint[] words)
		{
			// Each word is written little-endian, the reverse of Word.
			for (int i = 0; i < 16; i++) block[i] = (byte)(words[i / 4] >> (8 * (i % 4)));
		}
	}
}
