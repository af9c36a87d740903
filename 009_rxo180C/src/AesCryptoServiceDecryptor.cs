using System;
using System.Security.Cryptography;
namespace rxo180C
{
	/// <summary>
	/// Base block-cipher transform. byh is the working block that sH transforms in place. byi is
	/// the chaining value, copied so the caller's IV array is never changed. byl caches up to two
	/// blocks for CTS.
	/// </summary>
	abstract class CRN : ICryptoTransform, IDisposable
	{
		protected bool Y = false;
		protected bool bye = false;
		protected int byf = 0;
		protected int byg = 0;
		protected byte[] byh = null;
		protected byte[] byi = null;
		protected CipherMode byj = CipherMode.ECB;
		protected PaddingMode byk = PaddingMode.None;
		protected bool r = false;
		protected byte[] byl = null;
		protected int bym = 0;
		protected bool byn = true;
		protected byte[] byo = null;
		private bool disposed = false;
		protected CRN(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
		{
			byf = inputBlockSize;
			byg = outputBlockSize;
			byj = mode;
			byk = padding;
			byi = iv != null ? (byte[]) iv.Clone() : null;
			byo = iv != null ? (byte[]) iv.Clone() : null;
			byh = new byte[byf];
			// The CTS cache holds two blocks, so the final two can be held back for ciphertext
			// stealing.
			byl = new byte[byf * 2];
			bym = 0;
			byn = true;
		}
		public virtual bool u()
		{
			bool result = Y;
			return result;
		}
		public virtual bool D()
		{
			bool result = bye;
			return result;
		}
		public virtual int X()
		{
			int result = byf;
			return result;
		}
		public virtual int T()
		{
			int result = byg;
			return result;
		}
		public virtual bool CanReuseTransform
		{
			get
			{
				bool result = this.u();
				return result;
			}
		}
		public virtual bool CanTransformMultipleBlocks
		{
			get
			{
				bool result = D();
				return result;
			}
		}
		public virtual int InputBlockSize
		{
			get
			{
				int result = X();
				return result;
			}
		}
		public virtual int OutputBlockSize
		{
			get
			{
				int result = T();
				return result;
			}
		}
		/// <summary>
		/// Disposal only sets a flag. No key material is cleared.
		/// </summary>
		protected virtual void u(bool disposing)
		{
			bool notDisposed = !disposed;
			if (!notDisposed)
			{
			}
			else
			{
				disposed = true;
			}
		}
		~CRN()
		{
			this.u(false);
		}
		public void Dispose()
		{
			this.u(true);
		}
		// TransformBlock
		// Input:
		// inputBuffer - byte array containing the data to encrypt
		// offset - where to start in the input buffer
		// count - how many bytes to process, must be a multiple of BlockSizeValue
		// outputBuffer - output byte array
		// outputOffset - where to start to write encrypted bytes
		// Output:
		// number of bytes encrypted
		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Check input parameters
			bool cond = inputOffset + inputCount <= inputBuffer.Length;
			if (!cond)
			{
				throw new Exception("Input offset and length combination goes beyond bounds of array.");
			}
			cond = outputOffset + inputCount <= outputBuffer.Length;
			if (!cond)
			{
				throw new Exception("Output offset and length combination goes beyond bounds of array.");
			}
			int processed;
			// When r is set, the whole input is handed to z as a single block, whatever its
			// length.
			if (r)
			{
				z(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				processed = inputCount;
			}
			else
			{
				if (!(byj == CipherMode.CFB || byj == CipherMode.OFB))
				{
					// For non-stream cipher mode, count has to be multiple of input block size
					inputCount = (inputCount / byf) * byf;
				}
				processed = cJ(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			return processed;
		}
		/// <summary>
		/// Returns the number of bytes written. CTS may write fewer than it receives, because it
		/// holds some back.
		/// </summary>
		public int cJ(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Process to Encrypt or Decrypt
			if (byj == CipherMode.ECB)
			{
				t(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
			}
			// ECB
			else
			{
				if (byj == CipherMode.CBC)
				{
					I(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
				}
				// CBC
				else
				{
					if (byj == CipherMode.OFB)
					{
						if (byn)
						{
							B(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
						// OFB, V2
						else
						{
							y(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
						}
					}
					// OFB, V1
					else
					{
						if (byj == CipherMode.CFB)
						{
							// CFB
							if (byn)
							{
								H(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
							// CFB, V2
							else
							{
								v(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
						// CFB, V1
						else
						{
							if (byj == CipherMode.CTS)
							{
								// CTS
								return cc(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
							}
						}
					}
				}
			}
			// CTS returns earlier with its own count. Any other mode reports inputCount as
			// written.
			return inputCount;
		}
		/// <summary>
		/// Keeps more than one and at most two blocks cached. For example, with an empty cache, 50
		/// input bytes and 16-byte blocks, 32 bytes are written and 18 are cached.
		/// </summary>
		protected int cc(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			int processed = 0;
			while (bym + inputCount - processed > 2 * byf)
			{
				processed += byf;
			}
			// Because we want to delay encryption of data, we encrypt (i < count) amount of data except
			// when currentOffset+count is an exact multiple of blocksize. We don't encrypt
			// data in that case because this may be the last block and will need ciphertext stealing.
			if (processed > 0)
			{
				byte[] buffer = new byte[bym + inputCount];
				Array.Copy(byl, 0, buffer, 0, bym);
				Array.Copy(inputBuffer, inputOffset, buffer, bym, inputCount);
				// CipherCBC
				I(buffer, 0, processed, outputBuffer, outputOffset);
				bym = buffer.Length - processed;
				Array.Copy(buffer, processed, byl, 0, bym);
			}
			else
			{
				// No full block can be released yet, so the input is only appended to the cache.
				Array.Copy(inputBuffer, inputOffset, byl, bym, inputCount);
				bym += inputCount;
			}
			int result = processed;
			return result;
		}
		protected abstract void t(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void I(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void B(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void H(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void v(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		protected abstract void z(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset);
		// TransformFinalBlock
		// Input:
		// inputBuffer - byte array containing the data to encrypt
		// offset - where to start processing
		// count - how many bytes to process
		// Output:
		// encrypted data, including any predecessing bytes
		public abstract byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount);
		protected abstract byte[] On(byte[] inputBuffer, int inputOffset, int inputCount);
	}
	abstract class CRO : CRN
	{
		protected abstract void sH();
		protected CRO(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding) : base(iv, inputBlockSize, outputBlockSize, mode, padding)
		{
		}
		// ECB
		// Input:
		// inputBuffer - byte array containing the data to encrypt
		// offset - where to start in the input buffer
		// count - how many bytes to process
		protected override void t(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			while (inputCount > 0)
			{
				Array.Copy(inputBuffer, inputOffset, byh, 0, byf);
				inputOffset += byf;
				// Encrypt
				sH();
				Array.Copy(byh, 0, outputBuffer, outputOffset, byf);
				outputOffset += byf;
				inputCount -= byf;
			}
		}
		// CBC
		protected override void I(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// CBC begins from the stored chaining value and saves the last ciphertext block back,
			// so successive calls continue one chain.
			Array.Copy(byi, 0, byh, 0, byf);
			while (inputCount > 0)
			{
				int index = 0;
				while (index < byf)
				{
					// XOR with chaining block
					byh[index] ^= inputBuffer[inputOffset++];
					index++;
				}
				sH();
				Array.Copy(byh, 0, outputBuffer, outputOffset, byf);
				outputOffset += byf;
				inputCount -= byf;
			}
			Array.Copy(byh, 0, byi, 0, byf);
		}
		// OFB with IV_Block size 2
		protected override void B(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Full-block OFB: the keystream block is encrypted again each round. A partial final
			// block uses only part of the keystream.
			Array.Copy(byi, 0, byh, 0, byf);
			while (inputCount > 0)
			{
				sH();
				int blockLength = Math.Min(inputCount, byf);
				int index = 0;
				while (index < blockLength)
				{
					// encrypt basically does a XOR with IV_block
					outputBuffer[outputOffset++] = (byte) (byh[index] ^ inputBuffer[inputOffset++]);
					index++;
					inputCount--;
				}
			}
			Array.Copy(byh, 0, byi, 0, byf);
		}
		// OFB
		protected override void y(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// 8-bit OFB: one cipher call per byte, then the register shifts left one byte with
			// keystream feedback.
			Array.Copy(byi, 0, byh, 0, byf);
			byte[] previous = new byte[byf];
			while (inputCount > 0)
			{
				Array.Copy(byh, 0, previous, 0, byf);
				sH();
				outputBuffer[outputOffset++] = (byte) (byh[0] ^ inputBuffer[inputOffset++]);
				inputCount--;
				// The keystream byte goes into the last register position. The copy below then
				// fills positions 0 to byf-2 from the pre-cipher register.
				byh[byf - 1] = byh[0];
				Array.Copy(previous, 1, byh, 0, byf - 1);
			}
			Array.Copy(byh, 0, byi, 0, byf);
		}
		// CFB with IV_Block size 2 and ShiftReg
		protected override void v(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// 8-bit CFB: as in 8-bit OFB, but the output byte, not the keystream byte, is fed back
			// into the register.
			Array.Copy(byi, 0, byh, 0, byf);
			byte[] previous = new byte[byf];
			while (inputCount > 0)
			{
				Array.Copy(byh, 0, previous, 0, byf);
				sH();
				byte value = (byte) (byh[0] ^ inputBuffer[inputOffset++]);
				// decrypt  basically does a XOR with IV_block
				byh[byf - 1] = value;
				outputBuffer[outputOffset++] = value;
				inputCount--;
				Array.Copy(previous, 1, byh, 0, byf - 1);
			}
			Array.Copy(byh, 0, byi, 0, byf);
		}
		// CFB with IV_Block size 2
		protected override void H(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Full-block CFB: output bytes overwrite the register, so the next cipher call uses
			// them as feedback.
			Array.Copy(byi, 0, byh, 0, byf);
			while (inputCount > 0)
			{
				sH();
				int blockLength = Math.Min(inputCount, byf);
				int index = 0;
				while (index < blockLength)
				{
					byte value = (byte) (byh[index] ^ inputBuffer[inputOffset++]);
					byh[index] = value;
					outputBuffer[outputOffset++] = value;
					index++;
					inputCount--;
				}
			}
			Array.Copy(byh, 0, byi, 0, byf);
		}
		protected override void z(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			// Resizes the working block to the input length, because this path transforms
			// everything in one sH call.
			if (byh == null || byh.Length != inputCount)
			{
				byh = new byte[inputCount];
			}
			Array.Copy(inputBuffer, inputOffset, byh, 0, inputCount);
			sH();
			Array.Copy(byh, 0, outputBuffer, outputOffset, inputCount);
		}
		// CTS, Note that the data in the cache (byl) when this call is made is offset by inputBlockSize bytes
		// This was done so we can "reach" when we want to cache more bytes (in TransformBlock) in order to
		// determine whether we are working with the last block or not (in TransformFinalBlock).
		protected override byte[] On(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// We always "cache" inputBlockSizeValue amount of bytes so that we can do ciphertext stealing if needed.
			byte[] processedBuffer = new byte[inputCount + bym];
			int processed = cc(inputBuffer, inputOffset, inputCount, processedBuffer, 0);
            bool cond = bym > byf;
			if (!cond)
			{
				throw new Exception("CTS require the plaintext to be longer than one block.");
			}
			byte[] lastBlock = new byte[byf];
			// Do the following:
			// rn-1 = encrypt(rn-1-1)
			I(byl, 0, byf, lastBlock, 0);
			// pad rn to the block size with zeroes
			for (int index = bym; index < byl.Length; index++)
			{
				byl[index] = 0;
			}
			byte[] finalBlock = new byte[byf];
			// cn = encrypt(rn-1 + pad(rn))
			I(byl, byf, byf, finalBlock, 0);
			// cn-1 = first m bits of cn-1 where m = length of rn
			byte[] result = new byte[processed + bym];
			Array.Copy(processedBuffer, 0, result, 0, processed);
			Array.Copy(finalBlock, 0, result, processed, finalBlock.Length);
			// The first stolen ciphertext is cut to the length of the partial block. With 18
			// cached bytes, 16 + 2 bytes are appended.
			Array.Copy(lastBlock, 0, result, processed + finalBlock.Length, bym - byf);
			byte[] output = result;
			return output;
		}
		public virtual void Of(byte[] first, byte[] second, int count)
		{
		}
		private void ResetChain()
		{
			if (byo != null && byi != null)
			{
				Array.Copy(byo, 0, byi, 0, Math.Min(byo.Length, byi.Length));
			}
			bym = 0;
		}
		// TransformFinalBlock
		// Input:
		// inputBuffer - byte array containing the data to encrypt
		// offset - where to start in the input buffer
		// count - how many bytes to process
		// Output:
		// transformed data, padded as configured
		public override byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			// Check input parameters
			bool cond = inputOffset + inputCount <= inputBuffer.Length;
			if (!cond)
			{
				throw new Exception("Offset and length combination goes beyond bounds of array.");
			}
			byte[] output;
			if (r)
			{
				output = new byte[inputCount];
				z(inputBuffer, inputOffset, inputCount, output, 0);
				return output;
			}
			else
			{
				if (byj == CipherMode.CTS)
				{
					byte[] stolen = On(inputBuffer, inputOffset, inputCount);
					ResetChain();
					return stolen;
				}
				else
				{
					// Stream modes (CFB, OFB) take any length. Block modes need whole blocks or
					// padding.
					int remainder = inputCount % byf;
					if (!(byj == CipherMode.CFB || byj == CipherMode.OFB))
					{
						cond = remainder <= 0 || byk != PaddingMode.None;
						if (!cond)
						{
							throw new Exception("Length is not a multiple of InputBlockSize and Padding is set to None.");
						}
						if (byk != PaddingMode.None)
						{
							// A remainder of 0 still adds a full block of padding, so unpadding
							// always finds one.
							int padLength = byf - remainder;
							if (padLength > 0)
							{
								byte[] padded = new byte[inputCount + padLength];
								Array.Copy(inputBuffer, inputOffset, padded, 0, inputCount);
								byte padValue = 0;
								switch (byk)
								{
								case PaddingMode.PKCS7:
								case PaddingMode.ANSIX923:
								case PaddingMode.ISO10126:
									// PKCS7 fills every pad byte with the pad length. ANSIX923 and
									// ISO10126 put the length only in the last byte. For example,
									// a remainder of 10 with 16-byte blocks gives 6 pad bytes of
									// value 6 under PKCS7.
									padValue = (byte) padLength;
									break;
								case PaddingMode.Zeros:
									padValue = 0;
									break;
								}
								byte[] randomBytes = CRz.tC(byf);
								for (int index = inputCount; index < inputCount + padLength; index++)
								{
									byte padByte = padValue;
									if (index < inputCount + padLength - 1)
									{
										if (byk == PaddingMode.ANSIX923)
										{
											padByte = 0;
										}
										if (byk == PaddingMode.ISO10126)
										{
											// ISO10126 fills every pad byte except the last with
											// random bytes.
											padByte = randomBytes[index % byf];
										}
									}
									// Padding
									padded[index] = padByte;
								}
								// set the new data structures
								inputBuffer = padded;
								inputOffset = 0;
								inputCount += padLength;
							}
						}
					}
					// Do the actual encryption/decryption
					byte[] transformed = new byte[inputCount];
					cJ(inputBuffer, inputOffset, inputCount, transformed, 0);
					ResetChain();
					byte[] result = transformed;
					return result;
				}
			}
		}
	}
	/// <summary>
	/// Encrypting transform with 16-byte blocks. The key setup determines the round count.
	/// </summary>
	sealed class CRW : CRO
	{
		private uint[] keySchedule = new uint[64];
		private int rounds = 10;
		internal CRW(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
		{
			// Setup the encryption state
			rounds = CRu.r(key, keySchedule, new uint[64]);
			// Reports itself reusable and able to take several blocks per call.
			Y = true;
            bye = true;
		}
		protected override void sH()
		{
			CRu.a(byh, keySchedule, rounds);
		}
	}
	/// <summary>
	/// The algorithm accepts keys of 128, 192 or 256 bits and only 128-bit blocks. Its defaults are
	/// CBC without padding and a 256-bit key.
	/// </summary>
	class CRG : Cuz
	{
		public CRG()
		{
			LegalKeySizesValue = new KeySizes[]
			{
				new KeySizes(128, 256, 64)
			};
			LegalBlockSizesValue = new KeySizes[]
			{
				new KeySizes(128, 128, 0)
			};
			BlockSizeValue = 128;
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = CipherMode.CBC;
			PaddingValue = PaddingMode.None;
		}
		public override void GenerateKey()
		{
			st(CRz.tC(KeySizeValue / 8));
		}
		public override void GenerateIV()
		{
			// IV length follows the block size, which is 16 bytes.
			sQ(CRz.tC(BlockSizeValue / 8));
		}
		public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform transform = new CRI(rgbKey, rgbIV, ModeValue, PaddingValue);
			return transform;
		}
		public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
		{
			ICryptoTransform transform = new CRW(rgbKey, rgbIV, ModeValue, PaddingValue);
			return transform;
		}
	}
	abstract class Cuz : SymmetricAlgorithm
	{
		public virtual int r()
		{
			int result = KeySize;
			return result;
		}
		public virtual void i(int value)
		{
			KeySize = value;
		}
		public virtual int G()
		{
			int result = BlockSize;
			return result;
		}
		public virtual void w(int value)
		{
			BlockSize = value;
		}
		public virtual int P()
		{
			int result = FeedbackSize;
			return result;
		}
		public virtual void S(int value)
		{
			FeedbackSize = value;
		}
		public virtual byte[] sy()
		{
			byte[] result = this.IV;
			return result;
		}
		public virtual void sQ(byte[] value)
		{
			// Key and IV are stored as copies, so later changes to the caller's array do not
			// affect them.
			this.IV = (byte[]) value.Clone();
		}
		public virtual byte[] h()
		{
			byte[] result = Key;
			return result;
		}
		public virtual void st(byte[] value)
		{
			Key = (byte[]) value.Clone();
		}
		public override CipherMode Mode
		{
			get
			{
				CipherMode result = base.Mode;
				return result;
			}
			set
			{
				// CTS and modes from CBC to CFB skip the base setter's checks. Only ModeValue is
				// updated for them.
				bool supported = value == CipherMode.CTS || (value >= CipherMode.CBC && CipherMode.CFB >= value);
				if (!supported)
				{
					base.Mode = value;
				}
				ModeValue = value;
			}
		}
		protected Cuz() : base()
		{
		}
	}
}
