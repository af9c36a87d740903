using System;
using System.Security.Cryptography;

namespace brabetix
{
    /// <summary>
    /// Base of the runtime's symmetric algorithms (ArcFour, Rijndael): mq sets the key, mp the IV.
    /// </summary>
    internal abstract class CDt : HLz
    {
        protected internal void mq(byte[] key) { SetKey(key); }
        protected internal void mp(byte[] iv) { SetIV(iv); }
    }

    /// <summary>Random bytes for keys and IVs.</summary>
    internal static class Cem
    {
        /// <summary>
        /// Draws from the platform's cryptographic generator; a count of 0 gives an empty array.
        /// </summary>
        public static byte[] J(int count)
        {
            byte[] b = new byte[count];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                rng.GetBytes(b);
            return b;
        }
    }

    /// <summary>Random bytes for the keys and IVs of HvO (the same source as Cem).</summary>
    internal static class Hvt
    {
        public static byte[] Qi(int count) { return Cem.J(count); }
    }

    /// <summary>
    /// Block transform of the runtime's ciphers. A subclass ciphers the block bek in place (mW; a decryptor's mo);
    /// this class chains the blocks by the mode bem (ECB, CBC, CFB, OFB; CFB and OFB run the forward cipher, as the
    /// decryptors arrange) and pads the last block by the padding. Flags a subclass sets: beo the cipher is a key
    /// stream (no chaining, a short last block is ciphered as it is), r several blocks per call, beh reusable.
    /// </summary>
    internal abstract class CeC : ICryptoTransform
    {
        protected internal byte[] bek;
        protected internal CipherMode bem;
        protected internal PaddingMode ben;
        protected internal bool beo;
        protected internal bool r;
        protected internal bool beh;
        /// <summary>
        /// Set by CeJ to mark a decryptor, which changes the CBC and CFB feedback and strips
        /// padding at the end.
        /// </summary>
        protected internal bool bed;
        private readonly byte[] iv;
        /// <summary>
        /// The chaining register. It holds the IV at first, then the last ciphertext (CBC, CFB) or
        /// the last cipher output (OFB), and is reset to the IV after each final block.
        /// </summary>
        private byte[] feedback;
        /// <summary>
        /// A decryptor's last whole block, held back until the next call or TransformFinalBlock.
        /// </summary>
        private byte[] held;
        private readonly int inSize;
        private readonly int outSize;

        protected CeC(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
        {
            inSize = inputBlockSize;
            outSize = outputBlockSize;
            bem = mode;
            ben = padding;
            bek = new byte[inputBlockSize];
            this.iv = new byte[inputBlockSize];
            if (iv != null)
                Array.Copy(iv, this.iv, Math.Min(iv.Length, inputBlockSize));
            // A copy, so iv stays untouched for the reset after each final block.
            feedback = (byte[])this.iv.Clone();
        }

        protected abstract void mW();

        public int InputBlockSize { get { return inSize; } }
        public int OutputBlockSize { get { return outSize; } }
        public bool CanTransformMultipleBlocks { get { return r; } }
        public bool CanReuseTransform { get { return beh; } }

        /// <summary>Ciphers one block of input into output.</summary>
        private void Block(byte[] input, int inOff, byte[] output, int outOff, int count)
        {
            // No chaining here. bek is cleared first, so a short last block of a key stream is
            // ciphered zero-filled, and only count bytes come out.
            if (beo || bem == CipherMode.ECB)
            {
                Array.Clear(bek, 0, bek.Length);
                Array.Copy(input, inOff, bek, 0, count);
                mW();
                Array.Copy(bek, 0, output, outOff, count);
                return;
            }
            byte[] data = new byte[inSize];
            // The input is copied first, so input and output may be the same buffer: CBC
            // decryption still needs this ciphertext as the next feedback.
            Array.Copy(input, inOff, data, 0, inSize);
            switch (bem)
            {
                case CipherMode.CBC:
                    if (bed)
                    {
                        Array.Copy(data, bek, inSize);
                        mW();
                        // Decryption: P = D(C) xor the previous C, and this C becomes the
                        // feedback.
                        for (int i = 0; i < inSize; i++) output[outOff + i] = (byte)(bek[i] ^ feedback[i]);
                        feedback = data;
                    }
                    else
                    {
                        // Encryption: C = E(P xor the previous C), and this C becomes the
                        // feedback.
                        for (int i = 0; i < inSize; i++) bek[i] = (byte)(data[i] ^ feedback[i]);
                        mW();
                        Array.Copy(bek, 0, output, outOff, inSize);
                        feedback = (byte[])bek.Clone();
                    }
                    break;
                case CipherMode.CFB:
                case CipherMode.OFB:
                    // Only the forward cipher is used, in both directions: it enciphers the
                    // register, and the result is XORed with the data.
                    Array.Copy(feedback, bek, inSize);
                    mW();
                    for (int i = 0; i < inSize; i++) output[outOff + i] = (byte)(data[i] ^ bek[i]);
                    // OFB feeds back the cipher output. CFB feeds back the ciphertext, which is
                    // the input when decrypting and the output when encrypting.
                    if (bem == CipherMode.OFB) feedback = (byte[])bek.Clone();
                    else if (bed) feedback = data;
                    else { feedback = new byte[inSize]; Array.Copy(output, outOff, feedback, 0, inSize); }
                    break;
                default:
                    throw new CryptographicException("The cipher mode " + bem + " is not supported.");
            }
        }

        public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
        {
            int written = 0;
            // A decryptor that removes padding keeps the last block back until TransformFinalBlock.
            bool hold = bed && Strips();
            if (hold && held != null)
            {
                Block(held, 0, outputBuffer, outputOffset, inSize);
                written += inSize;
                held = null;
            }
            int blocks = inputCount / inSize;
            // With 48 bytes in and 16-byte blocks, two blocks are deciphered now and the third is
            // held; the next call begins by emitting it.
            if (hold && blocks > 0)
            {
                blocks--;
                held = new byte[inSize];
                Array.Copy(inputBuffer, inputOffset + blocks * inSize, held, 0, inSize);
            }
            for (int b = 0; b < blocks; b++)
                Block(inputBuffer, inputOffset + b * inSize, outputBuffer, outputOffset + written + b * inSize, inSize);
            // Includes the held block emitted at the start.
            return written + blocks * inSize;
        }

        private bool Strips()
        {
            return ben == PaddingMode.PKCS7 || ben == PaddingMode.ANSIX923 || ben == PaddingMode.ISO10126;
        }

        public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
        {
            // The held block goes in front of the final input.
            byte[] input = new byte[(held == null ? 0 : held.Length) + inputCount];
            if (held != null) Array.Copy(held, input, held.Length);
            Array.Copy(inputBuffer, inputOffset, input, input.Length - inputCount, inputCount);
            held = null;
            int rest = input.Length % inSize;
            // Encryption pads when the input ends mid-block, and always does so for the stripping
            // modes. With 16-byte blocks, 20 bytes get 12 bytes of padding and 32 bytes get a
            // whole 16-byte block, so the decryptor always finds a count. Zeros pads only a
            // partial block.
            if (!bed && !beo && (rest != 0 || Strips()) && ben != PaddingMode.None)
            {
                int pad = inSize - rest;
                byte[] padded = new byte[input.Length + pad];
                Array.Copy(input, padded, input.Length);
                // The last byte carries the pad count. PKCS7 fills every pad byte with it, while
                // the other stripping modes set only that byte.
                if (Strips()) padded[padded.Length - 1] = (byte)pad;
                if (ben == PaddingMode.PKCS7) for (int i = input.Length; i < padded.Length; i++) padded[i] = (byte)pad;
                input = padded;
                rest = 0;
            }
            // Without padding, a partial block is rejected unless the cipher is a key stream.
            if (rest != 0 && !beo)
                throw new CryptographicException("The input is not a whole number of blocks.");
            byte[] output = new byte[input.Length];
            for (int off = 0; off < input.Length; off += inSize)
                Block(input, off, output, off, Math.Min(inSize, input.Length - off));
            if (bed && Strips() && output.Length > 0)
            {
                // Only the last byte is checked: it must be between 1 and the block size and no
                // larger than the output.
                int pad = output[output.Length - 1];
                if (pad < 1 || pad > inSize || pad > output.Length)
                    throw new CryptographicException("The padding is invalid.");
                Array.Resize(ref output, output.Length - pad);
            }
            // Resets the chaining so the transform can start again from the IV, as
            // CanReuseTransform allows.
            feedback = (byte[])iv.Clone();
            return output;
        }

        public void Dispose()
        {
            // Wipes the working block, which holds the last block ciphered.
            Array.Clear(bek, 0, bek.Length);
        }
    }

    /// <summary>Decrypting block transform (see CeC); a subclass deciphers bek in place in mo.</summary>
    internal abstract class CeJ : CeC
    {
        protected CeJ(byte[] iv, int inputBlockSize, int outputBlockSize, CipherMode mode, PaddingMode padding)
            : base(iv, inputBlockSize, outputBlockSize, mode, padding)
        {
            // Set here so that every subclass chains and strips padding as a decryptor.
            bed = true;
        }

        protected abstract void mo();

        protected override void mW() { mo(); }
    }

    /// <summary>
    /// Rijndael block core, handed on to the framework's Rijndael: v keeps the key in the schedules and gives the
    /// round count, l enciphers and s deciphers one block in place. D is the default block size in bytes.
    /// </summary>
    internal static class CsN
    {
        public const int D = 16;

        public static int v(byte[] key, int blockSize, uint[] encrypt, uint[] decrypt)
        {
            Keep(key, encrypt);
            Keep(key, decrypt);
            // A 16-byte key with 16-byte blocks gives 16 / 4 + 6 = 10 rounds; a 32-byte key gives
            // 32 / 4 + 6 = 14.
            return Math.Max(key.Length, blockSize) / 4 + 6;
        }

        private static void Keep(byte[] key, uint[] schedule)
        {
            Array.Clear(schedule, 0, schedule.Length);
            // Word 0 holds the key length. The key bytes follow four to a word, low byte first, so
            // the bytes 01 02 03 04 make word 1 equal 0x04030201.
            schedule[0] = (uint)key.Length;
            for (int i = 0; i < key.Length; i++)
                schedule[1 + i / 4] |= (uint)key[i] << (8 * (i % 4));
        }

        private static byte[] Key(uint[] schedule)
        {
            // Reverses Keep, reading schedule[0] bytes back from the words after it.
            byte[] key = new byte[schedule[0]];
            for (int i = 0; i < key.Length; i++)
                key[i] = (byte)(schedule[1 + i / 4] >> (8 * (i % 4)));
            return key;
        }

        private static void Run(byte[] block, uint[] schedule, int blockSize, bool encrypt)
        {
            // A fresh ECB transform without padding for every block, so no state carries between
            // calls; all chaining is done by CeC.
            using (RijndaelManaged core = new RijndaelManaged())
            {
                core.BlockSize = blockSize * 8;
                core.Mode = CipherMode.ECB;
                core.Padding = PaddingMode.None;
                core.Key = Key(schedule);
                using (ICryptoTransform t = encrypt ? core.CreateEncryptor() : core.CreateDecryptor())
                    t.TransformBlock(block, 0, blockSize, block, 0);
            }
        }

        public static void l(byte[] block, uint[] schedule, int rounds, int blockSize) { Run(block, schedule, blockSize, true); }
        public static void s(byte[] block, uint[] schedule, int rounds, int blockSize) { Run(block, schedule, blockSize, false); }
    }

    /// <summary>AES encryptor of HvO: Rijndael with 16-byte blocks.</summary>
    internal sealed class HvJ : CeC
    {
        /// <summary>
        /// 120 words hold the length word plus up to 476 key bytes.
        /// </summary>
        private readonly uint[] schedule = new uint[120];
        private readonly int rounds;

        internal HvJ(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
        {
            rounds = CsN.v(key, 16, schedule, new uint[120]);
            // Allows several blocks per call, and reuse because TransformFinalBlock resets the
            // chaining.
            r = true;
            beh = true;
        }

        protected override void mW() { CsN.l(bek, schedule, rounds, 16); }
    }

    /// <summary>AES decryptor of HvO (CFB and OFB run the forward cipher).</summary>
    internal sealed class HvF : CeJ
    {
        private readonly uint[] schedule = new uint[120];
        private readonly int rounds;

        internal HvF(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv, 16, 16, mode, padding)
        {
            rounds = CsN.v(key, 16, schedule, new uint[120]);
            r = true;
            beh = true;
        }

        protected override void mo()
        {
            // CFB and OFB decrypt with the forward cipher, as in CeC's Block; only the other modes
            // use s.
            if (bem == CipherMode.CFB || bem == CipherMode.OFB) CsN.l(bek, schedule, rounds, 16);
            else CsN.s(bek, schedule, rounds, 16);
        }
    }
}
