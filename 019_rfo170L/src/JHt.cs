namespace rfo170L {
    using System;
    using System.Security.Cryptography;
    /// <summary>
    ///   Performs Digital Signature Algorithm (DSA) operations in managed code.
    /// </summary>
    internal sealed class JHt : JHS {
        // Constructors

        /// <summary>
        ///   Create an instance with key size validation on import disabled.
        /// </summary>
        public JHt() :
            this (false) {}
            
        /// <summary>
        ///   Create an instance of the DSA implementation.
        /// </summary>
        /// <param name="fCspComputeKeys">
        ///   Specifies whether imported keys are checked against the legal key sizes.
        /// </param>
        public JHt(bool fCspComputeKeys) {
            m_fCspComputeKeys = fCspComputeKeys;
            LegalKeySizesValue = new KeySizes[] {
                new KeySizes(512, 4096, 64)
            };
            KeySizeValue = 1024;
        }

        /// <summary>
        ///   Sets the signature format: 0 for r and s concatenated, 1 for DER.
        /// </summary>
        public void e(int format) {
            m_dwSignatureFormat = format;
        }

        /// <summary>
        ///   Creates a signature for the given hash value.
        /// </summary>
        public override byte[] jX(byte[] rgbHash) {
            if (rgbHash == null) {
                throw new ArgumentNullException("rgbHash");
            }
            if (m_g == null) {
                throw new CryptographicException("DSA parameters not set.");
            }
            if (m_x == null) {
                throw new CryptographicException("Cannot sign without a private key.");
            }
            // Signature halves are sized by the bit length of q, so a 160-bit q gives 20-byte r
            // and s and a 40-byte plain signature.
            int size = m_q.J() / 8;
            while (true) {
                Jwt k;
                // The nonce must lie in 1 to q-1; zero or values at or above q are redrawn rather
                // than reduced, which would bias the result.
                do {
                    k = new Jwt(1, JHc.g(size));
                } while (k.Equals(Jwt.cjw) || k.Uo(m_q) >= 0);

                Jwt h = new Jwt(1, rgbHash);
                Jwt r = m_g.M(k, m_p).J(m_q);
                Jwt kInverse = k.d(m_q);
                Jwt sum = h.P(m_x.y(r));
                Jwt s = kInverse.y(sum).J(m_q);
                byte[] rBytes = JHc.Z(r);
                byte[] sBytes = JHc.Z(s);
                // A candidate whose r or s encodes to other than the expected width is discarded
                // and a fresh nonce drawn, so every signature has fixed-width halves and a fixed
                // total length.
                if (rBytes.Length != size || sBytes.Length != size) {
                    continue;
                }

                byte[] signature;
                if (m_dwSignatureFormat == 0) {
                    signature = new byte[rBytes.Length + sBytes.Length];
                    Array.Copy(rBytes, 0, signature, 0, rBytes.Length);
                    Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
                } else if (m_dwSignatureFormat == 1) {
                    // DER layout is SEQUENCE tag, total length, then two INTEGER tag and length
                    // pairs, adding six bytes; each length fits one byte only while it stays below
                    // 128.
                    rBytes = DerInteger(rBytes);
                    sBytes = DerInteger(sBytes);
                    signature = new byte[rBytes.Length + sBytes.Length + 6];
                    int pos = 0;
                    signature[pos++] = 48;
                    // The sequence length counts both integers plus their four tag and length
                    // bytes, for example 20 + 20 + 4 = 44.
                    signature[pos++] = (byte)((rBytes.Length + sBytes.Length + 4) & 255);
                    signature[pos++] = 2;
                    signature[pos++] = (byte)(rBytes.Length & 255);
                    Array.Copy(rBytes, 0, signature, pos, rBytes.Length);
                    pos += rBytes.Length;
                    signature[pos++] = 2;
                    signature[pos++] = (byte)(sBytes.Length & 255);
                    Array.Copy(sBytes, 0, signature, pos, sBytes.Length);
                } else {
                    throw new CryptographicException("Unknown signature format");
                }
                return signature;
            }
        }

        /// <summary>
        ///   Generates new domain parameters and a key pair for the current key size.
        /// </summary>
        private void GenerateKey() {
            int qBits = 0;
            Random random = new SecureRandom();
            // Outside 512 to 4096 in steps of 64, qBits stays zero and the bounds below are built
            // from that zero.
            if (!(KeySizeValue < 512 || KeySizeValue > 4096 || KeySizeValue % 64 != 0)) {
                // Below 2048 bits q is 160 bits, below 3072 it is 224 bits, otherwise 256 bits.
                if (KeySizeValue < 2048) {
                    qBits = 160;
                } else if (KeySizeValue < 3072) {
                    qBits = 224;
                } else {
                    qBits = 256;
                }
            }
            // The bounds make q exactly qBits long and p exactly KeySizeValue bits long, for
            // example q between 2^159 and 2^160 - 1.
            Jwt qMin = Two.r(qBits - 1);
            Jwt qMax = Two.r(qBits).o(Jwt.w);
            Jwt pMin = Two.r(KeySizeValue - 1);
            Jwt pMax = Two.r(KeySizeValue).o(Jwt.w);
            // A null p means no prime p with q dividing p - 1 was found for this q, so both are
            // drawn again.
            do {
                m_q = JHc.y(qMin, qMax, Jwt.cjw, Jwt.w, random);
                m_p = JHc.y(pMin, pMax, Jwt.w, m_q, random);
            } while (m_p == null);

            // The generator is h^((p-1)/q) mod p, which has order q; results of 1 are skipped by
            // trying the next h.
            Jwt exponent = m_p.o(Jwt.w).v(m_q);
            for (Jwt h = Two; h.Uo(m_p.o(Jwt.w)) < 0; h = h.P(Jwt.w)) {
                m_g = h.M(exponent, m_p);
                if (m_g.Uo(Jwt.w) > 0) {
                    break;
                }
            }

            // The private key is redrawn until it falls strictly between 0 and q.
            do {
                m_x = new Jwt(qBits, random);
            } while (m_x.Uo(Jwt.cjw) <= 0 || m_x.Uo(m_q) >= 0);
            m_y = m_g.M(m_x, m_p);
        }

        /// <summary>
        ///   Exports the DSA parameters, generating a key first if none is set.
        /// </summary>
        public override DSAParameters jT(bool includePrivateParameters) {
            // Exporting before any key is set or imported generates a new key pair as a side
            // effect.
            if (m_g == null) {
                GenerateKey();
            }
            DSAParameters parameters = new DSAParameters();
            parameters.P = JHc.Z(m_p);
            parameters.Q = JHc.Z(m_q);
            parameters.G = JHc.Z(m_g);
            if (m_y != null) {
                parameters.Y = JHc.Z(m_y);
            }
            if (includePrivateParameters) {
                parameters.X = JHc.Z(m_x);
            }
            return parameters;
        }

        /// <summary>
        ///   Imports the specified DSA parameters.
        /// </summary>
        public override void jm(DSAParameters parameters) {
            Jwt p = null;
            Jwt q = null;
            // p and q must be nonzero, G must be present, and at least one of Y or X is required.
            bool valid = parameters.P != null
                && (p = new Jwt(1, parameters.P)).f() != 0
                && parameters.Q != null
                && (q = new Jwt(1, parameters.Q)).f() != 0
                && parameters.G != null
                && (parameters.Y != null || parameters.X != null);
            if (!valid) {
                throw new CryptographicException("Specified DSA parameters are invalid.");
            }
            // The legal size check runs only when the instance was created with key checks
            // enabled.
            if (m_fCspComputeKeys && !JHc.Bh(LegalKeySizesValue, p.J())) {
                JHc.NT(LegalKeySizesValue);
            }
            // The key size follows the bit length of the imported p.
            KeySizeValue = p.J();
            m_p = p;
            m_q = q;
            m_g = new Jwt(1, parameters.G);
            // Y and X are both replaced; one that is not supplied is cleared, and a missing Y is
            // computed from X.
            m_y = parameters.Y != null ? new Jwt(1, parameters.Y) : null;
            m_x = parameters.X != null ? new Jwt(1, parameters.X) : null;
            if (m_y == null) {
                m_y = m_g.M(m_x, m_p);
            }
        }

        // Interface methods

        /// <summary>
        ///   Create a digital signature for the given data value.
        /// </summary>
        /// <param name="rgbData">
        ///   The data to be hashed and signed.
        /// </param>
        /// <returns>
        ///   The digital signature.
        /// </returns>
        /// <exception cref="System.Security.Cryptography.CryptographicException">
        ///   An error occurred while attempting to sign the specified hash value.
        /// </exception>
        public byte[] r(byte[] rgbData) {
            byte[] sig = this.f(rgbData, 0, rgbData.Length);
            return sig;
        }

        /// <summary>
        ///   Hashes a range of the given data and signs the hash.
        /// </summary>
        public byte[] f(byte[] rgbData, int offset, int count) {
            // Data signing always uses this instance's own hash algorithm.
            byte[] sig = jX(this.m_hashAlgorithm.ComputeHash(rgbData, offset, count));
            return sig;
        }

        /// <summary>
        ///   Signs a hash value computed with the named algorithm.
        /// </summary>
        public byte[] d(byte[] rgbHash, string str) {
            if (rgbHash == null) {
                throw new ArgumentNullException("rgbHash");
            }
            // The name is matched by exact, case-sensitive comparison; it is only checked and does
            // not change how the hash is signed.
            if (str == null || !(str.Equals("SHA1") || str.Equals("1.3.14.3.2.26")
                    || str.Equals("SHA256") || str.Equals("2.16.840.1.101.3.4.2.1")
                    || str.Equals("SHA384") || str.Equals("2.16.840.1.101.3.4.2.2")
                    || str.Equals("SHA512") || str.Equals("2.16.840.1.101.3.4.2.3")
                    || str.Equals("SHA224") || str.Equals("2.16.840.1.101.3.4.2.4")
                    || str.Equals("RIPEMD160"))) {
                throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
            return jX(rgbHash);
        }

        /// <summary>
        ///   Hashes the given data and verifies the signature against it.
        /// </summary>
        public bool h(byte[] rgbData, byte[] rgbSignature) {
            bool result = mW(this.m_hashAlgorithm.ComputeHash(rgbData), rgbSignature);
            return result;
        }

        /// <summary>
        ///   Verifies a signature of a hash value computed with the named algorithm.
        /// </summary>
        public bool q(byte[] rgbHash, string str, byte[] rgbSignature) {
            if (rgbHash == null) {
                throw new ArgumentNullException("rgbHash");
            }
            // Same name check as for signing; the hash itself is used as given.
            if (str == null || !(str.Equals("SHA1") || str.Equals("1.3.14.3.2.26")
                    || str.Equals("SHA256") || str.Equals("2.16.840.1.101.3.4.2.1")
                    || str.Equals("SHA384") || str.Equals("2.16.840.1.101.3.4.2.2")
                    || str.Equals("SHA512") || str.Equals("2.16.840.1.101.3.4.2.3")
                    || str.Equals("SHA224") || str.Equals("2.16.840.1.101.3.4.2.4")
                    || str.Equals("RIPEMD160"))) {
                throw new CryptographicException("DSA signatures require SHA1, SHA256, SHA384, SHA512, SHA224, or RIPEMD160.");
            }
            return mW(rgbHash, rgbSignature);
        }

        /// <summary>
        ///   Verifies a signature, in plain or DER form, of the given hash value.
        /// </summary>
        public override bool mW(byte[] rgbHash, byte[] rgbSignature) {
            if (rgbHash == null) {
                throw new ArgumentNullException("rgbHash");
            }
            if (rgbSignature == null) {
                throw new ArgumentNullException("rgbSignature");
            }
            if (m_g == null) {
                throw new CryptographicException("DSA parameters not set.");
            }
            // A plain signature splits r at the byte width of q, so it must be at least that long.
            int qLength = m_q.J() / 8;
            if (rgbSignature.Length < qLength) {
                return false;
            }

            byte[] rBytes;
            byte[] sBytes;
            int sLength;
            // DER detection is tried first; a plain signature whose bytes happen to look like DER
            // is parsed as DER.
            if (IsDerSignature(rgbSignature)) {
                int totalLength = rgbSignature[1];
                int pos = 3;
                rBytes = new byte[rgbSignature[pos++]];
                Array.Copy(rgbSignature, pos, rBytes, 0, rBytes.Length);
                pos += rBytes.Length + 1;
                sLength = rgbSignature[pos++];
                if (sLength <= 0) {
                    return false;
                }
                sBytes = new byte[sLength];
                Array.Copy(rgbSignature, pos, sBytes, 0, sBytes.Length);
                // The sequence length must equal both integers plus four header bytes, or the
                // signature is rejected.
                if (totalLength != sBytes.Length + rBytes.Length + 4) {
                    return false;
                }
            } else {
                // In plain form r takes as many bytes as q and s takes the rest.
                rBytes = new byte[qLength];
                Array.Copy(rgbSignature, 0, rBytes, 0, qLength);
                sLength = rgbSignature.Length - qLength;
                if (sLength <= 0) {
                    return false;
                }
                sBytes = new byte[sLength];
                Array.Copy(rgbSignature, qLength, sBytes, 0, sLength);
            }

            Jwt r = new Jwt(1, rBytes);
            Jwt s = new Jwt(1, sBytes);
            // r and s must each lie strictly between 0 and q.
            if (!(Jwt.cjw.Uo(r) < 0 && m_q.Uo(r) > 0)) {
                return false;
            }
            if (!(Jwt.cjw.Uo(s) < 0 && m_q.Uo(s) > 0)) {
                return false;
            }
            Jwt h = new Jwt(1, rgbHash);
            Jwt w = s.d(m_q);
            Jwt u1 = h.y(w).J(m_q);
            Jwt u2 = r.y(w).J(m_q);
            // Standard DSA check: v = (g^u1 * y^u2 mod p) mod q must equal r.
            Jwt v = m_g.M(u1, m_p).y(m_y.M(u2, m_p)).J(m_p).J(m_q);
            return v.Equals(r);
        }

        // Public Properties

        /// <summary>
        ///   Identifies the algorithm used for key exchange.
        /// </summary>
        public override string KeyExchangeAlgorithm {
            get {
                string a = null;
                return a;
            }
        }

        /// <summary>
        ///   The URI name of the digital signature algorithm.
        /// </summary>
        public override string SignatureAlgorithm {
            get {
                return "http://www.w3.org/2000/09/xmldsig#dsa-sha1";
            }
        }

        // Interface methods (continued)

        /// <summary>
        ///   Frees the resources associated with the current instance.
        /// </summary>
        ~JHt() {
            Dispose(false);
        }

        // Protected methods

        /// <summary>
        ///   Releases the unmanaged resources used by this instance and optionally
        ///   releases the managed resources.
        /// </summary>
        /// <param name="disposing">
        ///   true to release both managed and unmanaged resources; false to release only unmanaged
        ///   resources.
        /// </param>
        protected override void Dispose(bool disposing) {}

        /// <summary>
        ///   Checks whether the signature is a DER sequence of two integers.
        /// </summary>
        private static bool IsDerSignature(byte[] signature) {
            if (signature == null || signature.Length < 6) {
                return false;
            }
            int pos = 0;
            if (signature[pos++] != 48) {
                return false;
            }
            // The declared sequence length must fit within the buffer.
            if (pos + (signature[pos++] & 255) > signature.Length) {
                return false;
            }
            if (signature[pos++] != 2) {
                return false;
            }
            // Skips the first integer's length byte and its contents to reach the second INTEGER
            // tag.
            pos += (signature[pos] & 255) + 1;
            if (pos >= signature.Length) {
                return false;
            }
            if (signature[pos++] != 2) {
                return false;
            }
            // The second integer's length must also fit within the buffer.
            return pos + (signature[pos] & 255) < signature.Length;
        }

        /// <summary>
        ///   Returns the value as DER integer contents, with a zero byte before a set top bit.
        /// </summary>
        private static byte[] DerInteger(byte[] value) {
            if ((value[0] & 128) == 0) {
                return value;
            }
            byte[] padded = new byte[value.Length + 1];
            Array.Copy(value, 0, padded, 1, value.Length);
            return padded;
        }

        /// <summary>
        ///   A random source backed by a cryptographic random number generator.
        /// </summary>
        private sealed class SecureRandom : Random {
            private readonly RandomNumberGenerator m_rng = RandomNumberGenerator.Create();

            protected override double Sample() {
                byte[] buffer = new byte[8];
                m_rng.GetBytes(buffer);
                // The top 53 bits of 64 random bits are scaled into [0, 1), matching the precision
                // of a double.
                return (BitConverter.ToUInt64(buffer, 0) >> 11) * (1.0 / (1UL << 53));
            }

            public override int Next() {
                return (int)(Sample() * int.MaxValue);
            }

            public override int Next(int minValue, int maxValue) {
                if (minValue > maxValue) {
                    throw new ArgumentOutOfRangeException("minValue");
                }
                // Long arithmetic keeps a range such as int.MinValue to int.MaxValue from
                // overflowing.
                return (int)(minValue + (long)(Sample() * ((long)maxValue - minValue)));
            }

            public override void NextBytes(byte[] buffer) {
                m_rng.GetBytes(buffer);
            }
        }

        // Private Variables 
        private int m_dwKeySize = 0;
        private System.Security.Cryptography.HashAlgorithm m_hashAlgorithm = new JQo();
        private Jwt m_p = null;
        private Jwt m_q = null;
        private Jwt m_g = null;
        private Jwt m_y = null;
        private Jwt m_x = null;
        private Jwt m_j = null;
        private bool m_fCspComputeKeys = false;
        private int m_dwSignatureFormat = 0;

        // Private constants
        static private Jwt Two = Jwt.f(2L);
        /// <summary>
        /// Two is shared by key generation as the base of the bit-length bounds and the first
        /// generator candidate.
        /// </summary>
        static private Jwt TwoTo160 = Two.r(160);

    }
}
