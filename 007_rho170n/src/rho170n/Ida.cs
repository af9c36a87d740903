using System;
using System.Security.Cryptography;

namespace rho170n
{
	/// <summary>
	/// Block transform of the part's ciphers: it chains the blocks by mode (ECB, CBC, CFB, OFB, full-block
	/// feedback) and pads the final block. The subclass runs its cipher on the block bho in place (xp).
	/// B is CanReuseTransform, y CanTransformMultipleBlocks, bhp the mode.
	/// </summary>
	internal abstract class Ida : ICryptoTransform
	{
		protected bool B;
		protected bool y;
		protected byte[] bho;
		protected CipherMode bhp;
		protected PaddingMode bhq;
		/// <summary>
		/// bhs is true when decrypting; IdG sets it.
		/// </summary>
		protected bool bhs;
		private readonly int blockSize;
		private readonly byte[] iv;
		private readonly byte[] register;
		/// <summary>
		/// Holds the last full block of the previous TransformBlock call while padding is still to
		/// be stripped.
		/// </summary>
		private byte[] held;

		protected Ida(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
		{
			blockSize = inputBlockSize;
			bhp = mode;
			bhq = padding;
			bho = new byte[blockSize];
			this.iv = new byte[blockSize];
			// A short IV is zero-filled to the block size and a long one is cut to it.
			if (iv != null) Array.Copy(iv, this.iv, Math.Min(iv.Length, blockSize));
			// register is the chaining value. TransformFinalBlock resets it to the IV so the next
			// message starts afresh.
			register = (byte[])this.iv.Clone();
		}

		protected abstract void xp();

		public int InputBlockSize { get { return blockSize; } }
		public int OutputBlockSize { get { return blockSize; } }
		public bool CanTransformMultipleBlocks { get { return y; } }
		public bool CanReuseTransform { get { return B; } }

		private bool StripsPadding
		{
			// Only the counted paddings (PKCS7, ANSIX923, ISO10126) are removed on decryption.
			// Zeros padding stays in the output.
			get { return bhs && bhq != PaddingMode.None && bhq != PaddingMode.Zeros; }
		}

		private void Block(byte[] input, int inputOffset, byte[] output, int outputOffset)
		{
			// The copy lets input and output be the same buffer, as TransformFinalBlock passes
			// them. CBC decryption still needs the ciphertext after the output is written.
			byte[] data = new byte[blockSize];
			Array.Copy(input, inputOffset, data, 0, blockSize);
			switch (bhp)
			{
				case CipherMode.ECB:
					Array.Copy(data, bho, blockSize);
					xp();
					Array.Copy(bho, 0, output, outputOffset, blockSize);
					break;
				case CipherMode.CBC:
					if (bhs)
					{
						Array.Copy(data, bho, blockSize);
						xp();
						for (int i = 0; i < blockSize; i++) output[outputOffset + i] = (byte)(bho[i] ^ register[i]);
						// The register takes the ciphertext block, not the plaintext.
						Array.Copy(data, register, blockSize);
					}
					else
					{
						for (int i = 0; i < blockSize; i++) bho[i] = (byte)(data[i] ^ register[i]);
						xp();
						Array.Copy(bho, 0, output, outputOffset, blockSize);
						Array.Copy(bho, register, blockSize);
					}
					break;
				case CipherMode.CFB:
				case CipherMode.OFB:
					// Both directions run the cipher forward on the register. OFB feeds back the
					// cipher output. CFB feeds back the ciphertext: the input when decrypting, the
					// output when encrypting.
					Array.Copy(register, bho, blockSize);
					xp();
					for (int i = 0; i < blockSize; i++) output[outputOffset + i] = (byte)(data[i] ^ bho[i]);
					if (bhp == CipherMode.OFB) Array.Copy(bho, register, blockSize);
					else if (bhs) Array.Copy(data, register, blockSize);
					else Array.Copy(output, outputOffset, register, 0, blockSize);
					break;
				default:
					throw new CryptographicException("Cipher mode " + bhp + " is not supported.");
			}
		}

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Trailing bytes short of a block are neither transformed nor kept, so callers pass
			// whole blocks.
			int blocks = inputCount / blockSize;
			int written = 0;
			if (StripsPadding && blocks > 0)
			{
				// The last block is kept back: it may hold the padding that TransformFinalBlock removes.
				if (held != null)
				{
					// Example, decrypting with padding: a call with 3 blocks writes 2 and holds
					// the third. A following call with 2 blocks writes the held one and the first,
					// then holds the second.
					Block(held, 0, outputBuffer, outputOffset);
					written += blockSize;
				}
				held = new byte[blockSize];
				Array.Copy(inputBuffer, inputOffset + (blocks - 1) * blockSize, held, 0, blockSize);
				blocks--;
			}
			for (int i = 0; i < blocks; i++)
			{
				Block(inputBuffer, inputOffset + i * blockSize, outputBuffer, outputOffset + written);
				written += blockSize;
			}
			return written;
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] data;
			int length;
			if (bhs)
			{
				int heldCount = held == null ? 0 : blockSize;
				data = new byte[heldCount + inputCount];
				if (held != null) Array.Copy(held, data, blockSize);
				Array.Copy(inputBuffer, inputOffset, data, heldCount, inputCount);
				length = data.Length;
			}
			else
			{
				int rest = inputCount % blockSize;
				// With 16-byte blocks and 20 bytes, rest is 4 and pad is 12, giving 32. Counted
				// paddings add a whole block when rest is 0. Zeros then adds nothing, and None
				// never does.
				int pad = bhq == PaddingMode.None || (bhq == PaddingMode.Zeros && rest == 0) ? 0 : blockSize - rest;
				data = new byte[inputCount + pad];
				Array.Copy(inputBuffer, inputOffset, data, 0, inputCount);
				if (bhq == PaddingMode.PKCS7) for (int i = inputCount; i < data.Length; i++) data[i] = (byte)pad;
				else if (bhq == PaddingMode.ISO10126) Array.Copy(Ide.F(pad), 0, data, inputCount, pad);
				// This last byte is the count that decryption reads: ANSIX923 keeps zeros before
				// it, and ISO10126 random bytes.
				if (pad > 0 && bhq != PaddingMode.Zeros) data[data.Length - 1] = (byte)pad;
				length = data.Length;
			}
			// Unpadded input that isn't a whole number of blocks, in either direction, stops here.
			if (data.Length % blockSize != 0) throw new CryptographicException("The input data is not a complete block.");
			for (int i = 0; i < data.Length; i += blockSize) Block(data, i, data, i);
			// An empty final call with nothing held returns an empty array without checking any
			// padding.
			if (StripsPadding && data.Length > 0)
			{
				int pad = data[data.Length - 1];
				// PKCS7 checks every padding byte. ANSIX923 and ISO10126 check only the count.
				if (pad < 1 || pad > blockSize) throw new CryptographicException("Padding is invalid and cannot be removed.");
				if (bhq == PaddingMode.PKCS7)
				{
					for (int i = data.Length - pad; i < data.Length; i++)
					{
						if (data[i] != pad) throw new CryptographicException("Padding is invalid and cannot be removed.");
					}
				}
				length = data.Length - pad;
			}
			Array.Copy(iv, register, blockSize);
			held = null;
			byte[] result = new byte[length];
			Array.Copy(data, result, length);
			return result;
		}

		public void Dispose()
		{
			Array.Clear(bho, 0, bho.Length);
			Array.Clear(register, 0, register.Length);
		}
	}

	/// <summary>Decrypting form of Ida: the subclass's xW runs on bho (the inverse cipher, or the forward one in CFB/OFB).</summary>
	internal abstract class IdG : Ida
	{
		protected IdG(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
			: base(iv, inputBlockSize, outputBlockSize, mode, padding)
		{
			// Set in the constructor, so the direction holds before any block is transformed.
			bhs = true;
		}

		protected abstract void xW();

		protected sealed override void xp()
		{
			xW();
		}
	}
}
