/*
 * Supplies a Rijndael SymmetricAlgorithm whose CreateEncryptor and CreateDecryptor pass the
 * current mode, padding and block size in bytes to new transforms. Each transform expands the key
 * once in its constructor and keeps the round count CsN.v returns. It then hands bek to a CsN
 * block routine in mW or mo. The decryptor chooses both the schedule slot and the routine by
 * cipher mode.
 */
namespace brabetix {
	/// <summary>
	/// Rijndael symmetric algorithm.
	/// </summary>
	internal class RijndaelAlgorithm : CDt {
		public RijndaelAlgorithm() : base() {
			// setup our context
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {new System.Security.Cryptography.KeySizes(128, 256, 64)};
			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {new System.Security.Cryptography.KeySizes(128, 256, 64)};

			// set the default block and key sizes
			this.BlockSizeValue = 128;
			this.FeedbackSizeValue = this.BlockSizeValue;
			this.KeySizeValue = 256;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		/// <summary>
		/// Generate a new random Key (Rijndael/Aes)
		/// </summary>
		public override void GenerateKey () {
			// KeySizeValue >> 3 turns bits into bytes; 256 gives 32.
			this.mq (Cem.J (this.KeySizeValue >> 3));
		}

		/// <summary>
		/// Generate a new random IV (Cipher Block Chaining, Initialization Vector)
		/// </summary>
		public override void GenerateIV () {
			this.mp (Cem.J (this.FeedbackSizeValue >> 3));
		}

		/// <summary>
		/// Create an ICryptoService that is able to decrypt (or encrypt)
		/// </summary>
		/// <param name="rgbKey"></param>
		/// <param name="rgbIV"></param>
		/// <returns></returns>
		public override System.Security.Cryptography.ICryptoTransform CreateDecryptor (byte[] rgbKey, byte[] rgbIV) {
			// The block size goes in as bytes: 128 >> 3 = 16, and the transform uses it for both
			// base size arguments.
			System.Security.Cryptography.ICryptoTransform transform = new RijndaelDecryptor (rgbKey, rgbIV, this.ModeValue, this.PaddingValue, (this.BlockSizeValue >> 3));
			return transform;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor (byte[] rgbKey, byte[] rgbIV) {
			System.Security.Cryptography.ICryptoTransform transform = new RijndaelEncryptor (rgbKey, rgbIV, this.ModeValue, this.PaddingValue, (this.BlockSizeValue >> 3));
			return transform;
		}
	}

	internal sealed class RijndaelEncryptor : CeC {
		/// <summary>
		/// 120 words fit the largest case, a 256-bit block over 14 rounds, which needs 8 words for
		/// each of 15 round keys.
		/// </summary>
		private uint[] keySchedule = new uint[120];
		private int blockSize = CsN.D;
		/// <summary>
		/// The constructor overwrites this with the count returned by CsN.v.
		/// </summary>
		private int rounds = 10;

		internal RijndaelEncryptor (byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int blockSize) : base (iv, blockSize, blockSize, mode, padding) {
			this.blockSize = blockSize;

			this.rounds = CsN.v (key, blockSize, this.keySchedule, new uint[120]);
			r = true;
			beh = true;
		}

		protected override void mW () {
			CsN.l (bek, this.keySchedule, rounds, this.blockSize);
		}
	}

	internal sealed class RijndaelDecryptor : CeJ {

		private uint[] keySchedule = new uint[120];
		private int blockSize = CsN.D;
		private int rounds = 10;

		internal RijndaelDecryptor (byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, int blockSize) : base (iv, blockSize, blockSize, mode, padding) {
			this.blockSize = blockSize;

			// CFB and OFB use the forward block operation when decrypting too, so the schedule
			// goes in the same argument slot as in the encryptor; other modes fill the fourth slot
			// instead.
			if ((bem == System.Security.Cryptography.CipherMode.CFB) || (bem == System.Security.Cryptography.CipherMode.OFB)) {
				this.rounds = CsN.v (key, blockSize, this.keySchedule, new uint[120]);
			} else {
				this.rounds = CsN.v (key, blockSize, new uint[120], this.keySchedule);
			}
			r = true;
			beh = true;
		}

		protected override void mo () {
			if ((bem == System.Security.Cryptography.CipherMode.CFB) || (bem == System.Security.Cryptography.CipherMode.OFB)) {
				CsN.l (bek, this.keySchedule, rounds, blockSize);
			} else {
				// Other modes use the separate CsN.s routine with the schedule filled through the
				// fourth slot.
				CsN.s (bek, this.keySchedule, rounds, blockSize);
			}
		}
	}
}
