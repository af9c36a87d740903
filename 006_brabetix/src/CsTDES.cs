namespace brabetix {
	/// <summary>
	/// Symmetric algorithm built on the ARC4 key stream.
	/// </summary>
	internal class ArcFourAlgorithm : CDt {
		public ArcFourAlgorithm() : base() {
			// setup our context
			this.LegalKeySizesValue = new System.Security.Cryptography.KeySizes[] {new System.Security.Cryptography.KeySizes(8,2048,8)};
			// Block and key sizes both run from 8 to 2048 bits in 8-bit steps, so any whole number
			// of bytes from 1 to 256 is legal.
			this.LegalBlockSizesValue = new System.Security.Cryptography.KeySizes[] {new System.Security.Cryptography.KeySizes(8,2048,8)};
			// set the default block and key sizes
			this.BlockSizeValue = 64;
			// The feedback size follows the default block size, so GenerateIV yields 64 >> 3 = 8
			// bytes.
			this.FeedbackSizeValue = this.BlockSizeValue;
			this.KeySizeValue = 128;
			this.ModeValue = System.Security.Cryptography.CipherMode.CBC;
			// No padding is applied, so callers must supply whole blocks themselves.
			this.PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}

		/// <summary>
		/// Generate a new random Key
		/// </summary>
		public override void GenerateKey () {
			// Key length in bytes is the key size in bits shifted right by 3: 128 >> 3 = 16 bytes.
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
			System.Security.Cryptography.ICryptoTransform transform = new ArcFourDecryptor (rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
			return transform;
		}

		public override System.Security.Cryptography.ICryptoTransform CreateEncryptor (byte[] rgbKey, byte[] rgbIV) {
			System.Security.Cryptography.ICryptoTransform transform = new ArcFourEncryptor (rgbKey, rgbIV, this.ModeValue, this.PaddingValue);
			return transform;
		}
	}


	internal sealed class ArcFourEncryptor : CeC {
		private ArcFourKeyStream keyStream = new ArcFourKeyStream ();

		/// <summary>
		/// The base transform is given fixed 8-byte input and output blocks, whatever block size
		/// the algorithm reports.
		/// </summary>
		internal ArcFourEncryptor (byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base (iv, 8, 8, mode, padding) {
			// The key stream is keyed once per transform; every block then draws on the same
			// running stream.
			keyStream.SetKey (key);
			beo = true;
			r = true;
			beh = true;
		}

		protected override void mW () {
			// Encrypts the current block in place by XOR with the next bytes of the key stream.
			ArcFourCipher.Encrypt (bek, keyStream);
		}
	}

	internal sealed class ArcFourDecryptor : CeJ {
		private ArcFourKeyStream keyStream = new ArcFourKeyStream ();

		internal ArcFourDecryptor (byte[] key, byte[] iv, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding) : base (iv, 8, 8, mode, padding) {
			keyStream.SetKey (key);
			beo = true;
			r = true;
			beh = true;
		}

		protected override void mo () {
			// Decryption draws bytes from the key stream in the same order as encryption, so both
			// sides must process identical block sequences.
			ArcFourCipher.Decrypt (bek, keyStream);
		}
	}
}
