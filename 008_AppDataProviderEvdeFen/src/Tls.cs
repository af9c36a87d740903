using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace App.DataProvider.EvdeFen {
    /// <summary>A table by key (the cipher-suite registry, the ticket cache).</summary>
    internal class ColumnProperties : Hashtable {
        public void J(object key, object value) { this[key] = value; }
        public int B() { return Count; }
    }

    internal static class StoreHelper {
        /// <summary>Sets a key; a null value removes it.</summary>
        public static void p(Hashtable table, object key, object value) {
            // Null is never stored through this method; it removes the key instead.
            if (value == null) {
                table.Remove(key);
            } else {
                table[key] = value;
            }
        }

        public static object e(Hashtable table, object key) { return table[key]; }

        public static int a(Hashtable table) { return table.Count; }

        /// <summary>An enumerator of a copy of the keys.</summary>
        public static IEnumerator Q(IDictionary table) { return new ArrayList(table.Keys).GetEnumerator(); }
    }

    /// <summary>A list: Add, B() count, o(i) get, X(i) remove.</summary>
    internal class RowBuffer : ArrayList {
        public int B() { return Count; }
        public object o(int index) { return this[index]; }
        public void X(int index) { RemoveAt(index); }
        /// <summary>Sizes the list to count empty slots.</summary>
        public void S(int count) { Clear(); AddRange(new object[count]); }
        public void F(int index, object value) { this[index] = value; }
    }

    /// <summary>A keyed hash of the TLS record layer (HMAC); J sets the key.</summary>
    internal abstract class APo : KeyedHashAlgorithm {
        private HMAC hmac;

        protected APo(HMAC hmac) {
            this.hmac = hmac;
            // The reported hash size is the wrapped HMAC's size: 128 bits for MD5, 160 for SHA-1,
            // 256 and 384 for the SHA-2 ones.
            HashSizeValue = hmac.HashSize;
        }

        public void J(byte[] key) { Key = key; }

        public override byte[] Key {
            get { return hmac.Key; }
            set { hmac.Key = value; }
        }

        public override void Initialize() { hmac.Initialize(); }

        /// <summary>
        /// Input goes straight to the wrapped HMAC; no output copy is asked for.
        /// </summary>
        protected override void HashCore(byte[] array, int start, int size) { hmac.TransformBlock(array, start, size, null, 0); }

        /// <summary>
        /// The empty final block completes the digest. Hash must be read before Initialize, which
        /// resets the HMAC so the same key can hash the next record.
        /// </summary>
        protected override byte[] HashFinal() {
            hmac.TransformFinalBlock(new byte[0], 0, 0);
            byte[] result = hmac.Hash;
            hmac.Initialize();
            return result;
        }
    }

    internal sealed class APN : APo { public APN() : base(new HMACMD5()) { } }
    internal sealed class APH : APo { public APH() : base(new HMACSHA1()) { } }
    internal sealed class APC : APo { public APC() : base(new HMACSHA256()) { } }
    internal sealed class APw : APo { public APw() : base(new HMACSHA384()) { } }

    /// <summary>A stream cipher (RC4); the framework has none, so no suite of this kind is made.</summary>
    internal abstract class Aio : SymmetricAlgorithm {
    }

    /// <summary>An AEAD cipher (AES-GCM); the framework (net48) has none, so no suite of this kind is made.</summary>
    internal abstract class AwB : SymmetricAlgorithm {
        internal interface fE : ICryptoTransform {
            void B(byte[] nonce, byte[] additionalData, int tagBits);
            byte[] AP();
        }

        internal interface fq : ICryptoTransform {
            void W(byte[] nonce, byte[] additionalData, byte[] tag);
        }
    }

    /// <summary>The framework ciphers and hashes the suites use.</summary>
    internal static class Aww {
        /// <summary>The cipher of that name, or null when the framework has none (RC4, AES-GCM).</summary>
        public static SymmetricAlgorithm h(string name) {
            switch (name) {
                case "AES": return Aes.Create();
                case "3DES": return TripleDES.Create();
                case "DES": return DES.Create();
                // Any other name gives null, which callers must check before setting mode, key or
                // IV.
                default: return null;
            }
        }

        public static void C(SymmetricAlgorithm algorithm, CipherMode mode) { algorithm.Mode = mode; }
        public static void m(SymmetricAlgorithm algorithm, PaddingMode padding) { algorithm.Padding = padding; }
        public static int S(HashAlgorithm hash) { return hash.HashSize; }
        public static void i(SymmetricAlgorithm algorithm, byte[] iv) { algorithm.IV = iv; }
        public static void u(SymmetricAlgorithm algorithm, byte[] key) { algorithm.Key = key; }
        public static byte[] B(SymmetricAlgorithm algorithm) { return algorithm.Key; }
        public static void T(KeyedHashAlgorithm hash, byte[] key) { hash.Key = key; }
    }

    /// <summary>A growing byte string.</summary>
    internal class ArZ {
        private MemoryStream bytes = new MemoryStream();

        public ArZ() { }

        public ArZ(byte[] start) { r(start); }

        public void r(byte[] data) { bytes.Write(data, 0, data.Length); }

        public void C(byte value) { bytes.WriteByte(value); }

        public byte[] u() { return bytes.ToArray(); }

        public int Q() { return (int)bytes.Length; }

        public byte[] B(int start, int length) {
            byte[] result = new byte[length];
            // Each call copies the whole buffer. start + length must lie within Q(), or Array.Copy
            // throws.
            Array.Copy(bytes.ToArray(), start, result, 0, length);
            return result;
        }
    }

    /// <summary>Writes a handshake structure: d a 16-bit length, W a one-byte length, T bytes.</summary>
    internal class AjN {
        private MemoryStream bytes = new MemoryStream();

        /// <summary>
        /// Big-endian, high byte first, keeping only the low 16 bits: 300 is written as 0x01 0x2C.
        /// </summary>
        public void d(int value) {
            bytes.WriteByte((byte)(value >> 8));
            bytes.WriteByte((byte)value);
        }

        /// <summary>
        /// Only the low 8 bits are kept: 256 is written as 0.
        /// </summary>
        public void W(int value) { bytes.WriteByte((byte)value); }

        public void T(byte[] data) { bytes.Write(data, 0, data.Length); }

        public byte[] Q() { return bytes.ToArray(); }
    }

    internal class Arr : CryptographicException {
        /// <summary>
        /// The inner exception is required; its message becomes this one's.
        /// </summary>
        public Arr(Exception inner) : base(inner.Message, inner) { }

        /// <summary>The message of the innermost exception.</summary>
        public static string y(Exception e) { return StringUtil.getRootCauseMessage(e); }
    }

    internal static class AdN {
        /// <summary>
        /// Parts are joined in argument order; a null part throws.
        /// </summary>
        public static byte[] y(params byte[][] parts) {
            MemoryStream bytes = new MemoryStream();
            foreach (byte[] part in parts) {
                bytes.Write(part, 0, part.Length);
            }
            return bytes.ToArray();
        }
    }

    internal static class Aru {
        /// <summary>
        /// One shared empty array; callers must not write to it.
        /// </summary>
        public static readonly byte[] I = new byte[0];
    }

    internal static class AdK {
        /// <summary>Whether records of the protocol version carry an explicit IV (TLS 1.1 and 1.2).</summary>
        public static bool T(short version) { return version == 0x0302 || version == 0x0303; }
    }

    /// <summary>A server certificate: AS() its key type (1 RSA, 2 DSS).</summary>
    internal abstract class AYH {
        public abstract int AS();
    }

    internal static class ByteEncoder {
        /// <summary>The SHA-1 digest of the bytes.</summary>
        public static byte[] kY(byte[] data, bool digest) {
            // A new SHA-1 instance per call, disposed when done.
            using (SHA1 sha = SHA1.Create()) {
                return sha.ComputeHash(data);
            }
        }
    }
}
