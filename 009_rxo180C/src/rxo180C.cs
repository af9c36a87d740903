namespace rxo180C {
    /// <summary>
    /// Base for every key holder in this document. Subclasses fill the protected slot g with the
    /// Ckk built from private material and H with the CkV built from public material, and set the
    /// int key-type code D. Callers read these back through a(), S() and m(), and each subclass
    /// reports a size through Up().
    /// </summary>
    internal abstract class OCH {
        public abstract int Up();
        public Ckk a() {
            Ckk key = g;
            return key;
        }
        public CkV S() {
            CkV key = H;
            return key;
        }
        /// <summary>
        /// Returns the int code that subclass constructors set: 1 in OCp, 2 in OOb, 3 in OOx and 4
        /// in OOk.o. It stays 0 until one of them runs. OCp declares its own CkS field named D, but
        /// this method still reads the base int, because it is compiled against OCH.
        /// </summary>
        public int m() {
            int keyType = D;
            return keyType;
        }
        /// <summary>
        /// Chooses the factory lookup by provider. A null or empty provider string uses
        /// Ckx.Y(algorithm) alone, while any non-empty string is passed on through Ckx.r. The
        /// validation methods here call this with "RSA", "DSA" or "EC".
        /// </summary>
        protected internal static Ckx Y(string algorithm, string provider) {
            Ckx factory;

            bool noProvider = (provider == null) || !(provider.Length > 0);
            if (!noProvider) {
                factory = Ckx.r(algorithm, provider);
            } else {
                factory = Ckx.Y(algorithm);
            }
            return factory;
        }
        /// <summary>
        /// The key objects start null. The validation methods set g only when private values are
        /// present and H only when public values are present, so either may stay null.
        /// </summary>
        protected internal Ckk g = null;
        protected internal CkV H = null;
        protected internal int D = 0;
        protected OCH() {
        }
    }
    /// <summary>
    /// Shared RSA holder. Subclass constructors only copy numbers into the CkS fields; Y(provider)
    /// then checks them and builds g and H. Y therefore has to be the last call in each
    /// constructor.
    /// </summary>
    internal abstract class OCp : OCH {
        protected internal OCp() {
            // Writes the inherited int through base because this class declares its own field
            // named D of type CkS, which would otherwise be the one meant.
            base.D = 1;
        }
        protected internal void Y(string provider) {
            string message;
            Ckx factory;

            bool valid = !(s == null);
            if (!valid) {
                message = "RSA key data contained no modulus.";
                throw new OIu(280, message);
            }
            valid = (w != null) || (I != null);
            if (!valid) {
                message = "RSA key data contained no public or private values.";
                throw new OIu(280, message);
            }
            try {
                // The factory is obtained inside the try, so an unknown provider is also reported
                // as "Could not validate RSA key data."
                factory = OCH.Y("RSA", provider);
                valid = w == null;
                if (valid)
                {
                } else {
                    H = factory.xx(new CkD(s, w));
                }
                valid = I == null;
                if (valid)
                {
                } else {
                    // valid is true here when any of w, r or D is missing. That case selects the
                    // short CkQ form in the else branch; only a complete w, r and D set reaches
                    // the Ckt branch.
                    valid = (w == null) || ((r == null) || (D == null));
                    if (!valid) {
                        valid = !(P == null);
                        if (!valid) {
                            P = I.kj(r.Y(CkS.cet));
                        }
                        valid = !(j == null);
                        if (!valid) {
                            j = I.kj(D.Y(CkS.cet));
                        }
                        valid = !(O == null);
                        if (!valid) {
                            O = D.kR(r);
                        }
                        g = factory.xp(new Ckt(s, w, I, r, D, P, j, O));
                    } else {
                        g = factory.xp(new CkQ(s, I));
                    }
                }
            } catch (System.Exception) {
                message = "Could not validate RSA key data.";
                throw new OIu(280, message);
            }
        }
        public override int Up() {
            // The size comes from the modulus and is 0 when s is unset.
            int size = (s != null) ? s.Y() : 0;
            return size;
        }
        protected internal CkS s = null;
        protected internal CkS w = null;
        protected internal CkS I = null;
        protected internal CkS r = null;
        /// <summary>
        /// The new modifier hides the inherited int D within this class and its subclasses. Code
        /// here that compares D with null or passes it to Ckt uses this field, while base.D and m()
        /// reach the int.
        /// </summary>
        protected internal new CkS D = null;
        protected internal CkS P = null;
        protected internal CkS j = null;
        protected internal CkS O = null;
    }
    /// <summary>
    /// Parses RSA private-key bytes in ASN.1 form, either bare or inside an algorithm wrapper, then
    /// hands the eight numbers to Y.
    /// </summary>
    internal sealed class OCz : OCp {
        public OCz(byte[] keyData, string provider) {
            OCY reader = new OCY(keyData);
            int version = 0;
            string message;
            
            // Opening the outer element and reading the version is the first step to fail on wrong
            // input, so a failure here is reported as an incorrect password.
            try {
                reader.C();
                version = reader.E();
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            byte[] value = reader.T();
            
            // When the element after the version has tag bit 16 set, the key is wrapped. That
            // element is an algorithm identifier whose id string is read but never compared, and
            // the element after it holds the key. If that element also has tag bit 4 set, it is
            // reopened and its own version read before its first number is taken.
            bool matches = ((reader.N() & 16) == 16);
            if (matches) {
                OCY algorithmReader = new OCY(value);
                string algorithmId = algorithmReader.P();
                algorithmReader.HW();
                value = reader.T();
                
                matches = ((reader.N() & 4) == 4);
                if (matches) {
                    reader = new OCY(value);
                    reader.C();
                    int innerVersion = reader.E();
                    value = reader.T();
                }
            }
            
            // Whichever path was taken, the current element must have tag bit 2 set. Its bytes
            // become the modulus, and the next seven elements of the same reader follow in a fixed
            // order.
            matches = ((reader.N() & 2) == 2);
            if (!matches) {
                message = "Unknown ASN.1 format for RSA key.";
                throw new OIu(280, message);
            }
            
            try {
                // The order s, w, I, r, D, P, j, O must match the element order in the data.
                // Reordering these lines would give numbers the wrong roles, and Y would then fail
                // or build a wrong key.
                s = new CkS(1, value);  
                w = new CkS(1, reader.T());
                I = new CkS(1, reader.T());
                r = new CkS(1, reader.T());
                D = new CkS(1, reader.T());
                P = new CkS(1, reader.T());
                j = new CkS(1, reader.T());
                O = new CkS(1, reader.T());
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            // Y runs only after all eight numbers are set. It therefore takes the Ckt branch and
            // keeps the parsed P, j and O instead of deriving them.
            this.Y(provider);
        }
        internal static byte[] Jv;
    }
    /// <summary>
    /// Parses RSA public-key bytes in ASN.1 form, either bare or wrapped with an algorithm
    /// identifier. It reads only the modulus and the exponent, so Y builds only H.
    /// </summary>
    internal sealed class OOG : OCp {
        public OOG(byte[] keyData, string provider) {
            OCY reader = new OCY(keyData);
            byte[] value = null;
            string message;
            
            try {
                reader.C();
                value = reader.T();
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }

            // An element with tag bit 16 is treated as an algorithm identifier. Its id string is
            // read but not compared, and the following element holds the key.
            bool matches = ((reader.N() & 16) == 16);
            if (matches) {
                OCY algorithmReader = new OCY(value);
                string algorithmId = algorithmReader.P();
                algorithmReader.HW();
                value = reader.T();
            }
            
            // When the key element has both tag bits 1 and 2 set, its first byte is read into
            // unusedBits and otherwise ignored. The remaining Length - 1 bytes, starting at offset
            // 1, are opened as a fresh reader whose first element is taken next.
            matches = ((reader.N() & 3) == 3);
            if (matches) {
                int unusedBits = (int) value[0];
                reader = new OCY( OIb.T(value, 1, value.Length - 1) );
                reader.C();
                value = reader.T();
            }
            
            // The modulus must come first and the exponent right after it. Any other layout ends
            // with the format error.
            matches = ((reader.N() & 2) == 2);
            if (!matches) {
                message = "Unknown ASN.1 format for RSA key.";
                throw new OIu(280, message);
            }

            try {
                // The try covers only the two reads, so a format failure above keeps its own
                // "Unknown ASN.1 format" message.
                s = new CkS(1, value);
                w = new CkS(1, reader.T());
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.Y(provider);
        }
    }
    /// <summary>
    /// Reads an RSA private key from an OWC. After one vC() call the values come in the order w, I,
    /// s, O, D, r. P and j are never read, so Y derives them from I, r and D.
    /// </summary>
    internal sealed class OON : OCp {
        public OON(byte[] keyData, string provider) {
            try {
                OWC reader = new OWC(keyData);
                reader.vC();
                w = new CkS(1, reader.vP());
                I = new CkS(1, reader.vP());
                s = new CkS(1, reader.vP());
                O = new CkS(1, reader.vP());
                D = new CkS(1, reader.vP());
                r = new CkS(1, reader.vP());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.Y(provider);
        }
    }
    /// <summary>
    /// Takes only w and then s from the shared reader, so g stays null and only H is built.
    /// </summary>
    internal sealed class OOC : OCp {
        public OOC(OWC reader, string provider) {
            try {
                w = new CkS(1, reader.vl());
                s = new CkS(1, reader.vl());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.Y(provider);
        }
    }
    internal sealed class OOO : OCp {
        /// <summary>
        /// Reads w then s from the public reader, and I, r, D, O from the private reader. With w, r
        /// and D all set, Y takes the full branch and derives P and j.
        /// </summary>
        public OOO(OWC publicReader, OWC privateReader, string provider) {
            try {
                w = new CkS(1, publicReader.vl());
                s = new CkS(1, publicReader.vl());
                I = new CkS(1, privateReader.vl());
                r = new CkS(1, privateReader.vl());
                D = new CkS(1, privateReader.vl());
                O = new CkS(1, privateReader.vl());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.Y(provider);
        }
    }
    internal sealed class OOW : OCp {
        /// <summary>
        /// Copies each RSAParameters array that is non-null and non-empty. An empty array is
        /// treated like a missing one, so Y reports its missing-value error instead of building
        /// from zero-length numbers. DP and DQ are not read; Y derives the matching P and j fields.
        /// </summary>
        public OOW(System.Security.Cryptography.RSAParameters parameters, string provider) {
            try {
                bool present = !((parameters.Exponent == null) || !(parameters.Exponent.Length > 0));
                if (present) {
                    w = new CkS(1, parameters.Exponent);
                }
                present = !((parameters.Modulus == null) || !(parameters.Modulus.Length > 0));
                if (present) {
                    s = new CkS(1, parameters.Modulus);
                }
                present = !((parameters.D == null) || !(parameters.D.Length > 0));
                if (present) {
                    I = new CkS(1, parameters.D);
                }
                present = !((parameters.P == null) || !(parameters.P.Length > 0));
                if (present) {
                    r = new CkS(1, parameters.P);
                }
                present = !((parameters.Q == null) || !(parameters.Q.Length > 0));
                if (present) {
                    D = new CkS(1, parameters.Q);
                }
                present = !((parameters.InverseQ == null) || !(parameters.InverseQ.Length > 0));
                if (present) {
                    O = new CkS(1, parameters.InverseQ);
                }
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.Y(provider);
        }
    }
    /// <summary>
    /// Shared DSA holder, with field roles as mapped in OOJ: B is P, u is Q, M is G, f is the
    /// public Y and C is the private X. Subclass constructors fill these fields, then call
    /// a(provider) last.
    /// </summary>
    internal abstract class OOb : OCH {
        protected internal OOb() {
            D = 2;
        }
        /// <summary>
        /// Requires the three domain values B, u and M, and at least one of f or C. When only C is
        /// given, f is computed as M.K(C, B) before the factory is asked for anything. A
        /// private-only key therefore also gets H, provided K returns a value. Because K runs
        /// outside the try, its exceptions are not turned into the "Could not validate" message.
        /// </summary>
        protected internal void a(string provider) {
            bool valid = ((B != null) && (u != null)) && (M != null);
            if (!valid) {
                string missingMessage = "DSA key data is missing one or more parameters.";
                throw new OIu(280, missingMessage);
            }
            valid = (f != null) || (C != null);
            if (!valid) {
                string emptyMessage = "DSA key data contained no public or private values.";
                throw new OIu(280, emptyMessage);
            }
            valid = !(f == null);
            if (!valid) {
                f = M.K(C, B);
            }
            try {
                Ckx factory = OCH.Y("DSA", provider);
                valid = f == null;
                if (valid)
                {
                } else {
                    H = factory.xx(new CeC(f, B, u, M));
                }
                valid = C == null;
                if (valid)
                {
                } else {
                    g = factory.xp(new CeO(C, B, u, M));
                }
            } catch (System.Exception) {
                string invalidMessage = "Could not validate DSA key data.";
                throw new OIu(280, invalidMessage);
            }
        }
        public override int Up() {
            // The size comes from B and is 0 when B is unset.
            int size = (B != null) ? B.Y() : 0;
            return size;
        }
        protected internal CkS C = null;
        protected internal CkS B = null;
        protected internal CkS u = null;
        protected internal CkS M = null;
        protected internal CkS f = null;
    }
    /// <summary>
    /// Parses a DSA private key in ASN.1 form. The domain values come either from the outer
    /// sequence or from an algorithm identifier, and the key values come from a following element
    /// that may itself be wrapped.
    /// </summary>
    internal sealed class OOI : OOb {
        internal OOI(byte[] keyData, string provider) {
            OCY reader;
            OCY paramReader;
            
            try {
                reader = new OCY(keyData);
                reader.C();
                // paramReader starts as the outer reader, so for bare data the three domain
                // numbers are read straight after the version from the same stream. In the wrapped
                // case they come from the second entry of the algorithm identifier instead.
                paramReader = reader;
                int version = reader.E();
                byte[] value = reader.T();
                
                bool matches = ((reader.N() & 16) == 16);
                if (matches) {
                    OCY algorithmReader = new OCY(value);
                    string algorithmId = algorithmReader.P();
                    paramReader = new OCY(algorithmReader.T());
                    value = paramReader.T();
                }

                matches = ((paramReader.N() & 2) == 2);
                if (!matches) {
                    string formatMessage = "Unknown ASN.1 format for DSA key.";
                    throw new OIu(280, formatMessage);
                }

                B = new CkS(1, value);
                u = new CkS(1, paramReader.T());
                M = new CkS(1, paramReader.T());
                // After the domain numbers, the next element of the outer reader holds the key
                // values. Tag bit 4 means it is wrapped and must be reopened before its first
                // number is read.
                value = reader.T();
                
                matches = ((reader.N() & 4) == 4);
                if (matches) {
                    reader = new OCY(value);
                    value = reader.T();
                }

                matches = ((reader.N() & 2) == 2);
                if (!matches) {
                    string formatMessage = "Unknown ASN.1 format for DSA key.";
                    throw new OIu(280, formatMessage);
                }

                // When reader.V() returns true, two numbers follow: the first is kept as the
                // public value f and the second as the private value C. Otherwise the single
                // number is C, and a() derives f.
                matches = reader.V();
                if (matches) {
                    f = new CkS(1, value);
                    value = reader.T();
                    matches = ((reader.N() & 2) == 2);
                    if (!matches) {
                        string formatMessage = "Unknown ASN.1 format for DSA key.";
                        throw new OIu(280, formatMessage);
                    }
                }
                C = new CkS(1, value);
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    /// <summary>
    /// Parses a DSA public key in ASN.1 form. It uses the same domain-parameter layout as OOI but
    /// without a leading version. The public value sits in an element whose first byte is skipped
    /// when both tag bits 1 and 2 are set.
    /// </summary>
    internal sealed class OOu : OOb {
        internal OOu(byte[] keyData, string provider) {
            OCY reader;
            OCY paramReader;
            
            try {
                reader = new OCY(keyData);
                reader.C();
                paramReader = reader;
                byte[] value = reader.T();
                
                bool matches = ((reader.N() & 16) == 16);
                if (matches) {
                    OCY algorithmReader = new OCY(value);
                    string algorithmId = algorithmReader.P();
                    paramReader = new OCY(algorithmReader.T());
                    value = paramReader.T();
                }

                matches = ((paramReader.N() & 2) == 2);
                if (!matches) {
                    string formatMessage = "Unknown ASN.1 format for DSA key.";
                    throw new OIu(280, formatMessage);
                }

                B = new CkS(1, value);
                u = new CkS(1, paramReader.T());
                M = new CkS(1, paramReader.T());
                value = reader.T();
                
                // For example, a key element whose first byte is 0 followed by an encoded integer
                // is reopened from offset 1, and the integer then becomes f.
                matches = ((reader.N() & 3) == 3);
                if (matches) {
                    int unusedBits = (int) value[0];
                    reader = new OCY( OIb.T(value, 1, value.Length - 1) );
                    value = reader.T();
                }

                matches = ((reader.N() & 2) == 2);
                if (!matches) {
                    string formatMessage = "Unknown ASN.1 format for DSA key.";
                    throw new OIu(280, formatMessage);
                }
                f = new CkS(1, value);
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    /// <summary>
    /// Reads a DSA private key from an OWC. It makes two vC() calls first, then reads B, M, u, f
    /// and C. In this layout M comes before u, unlike OOS and OOY, so the order of these reads must
    /// not be aligned with them.
    /// </summary>
    internal sealed class OOR : OOb {
        public OOR(byte[] keyData, string provider) {
            OWC reader = new OWC(keyData);
            try {
                reader.vC();
                reader.vC();
                B = new CkS(1, reader.vP());
                M = new CkS(1, reader.vP());
                u = new CkS(1, reader.vP());
                f = new CkS(1, reader.vP());
                C = new CkS(1, reader.vP());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    /// <summary>
    /// Public-only DSA key from a shared reader, read in the order B, u, M, f. C stays null, so a()
    /// builds only H.
    /// </summary>
    internal sealed class OOS : OOb {
        public OOS(OWC reader, string provider) {
            try {
                B = new CkS(1, reader.vl());
                u = new CkS(1, reader.vl());
                M = new CkS(1, reader.vl());
                f = new CkS(1, reader.vl());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    internal sealed class OOY : OOb {
        /// <summary>
        /// The public reader supplies B, u, M and f, and the private reader supplies only C. Both g
        /// and H are built.
        /// </summary>
        public OOY(OWC publicReader, OWC privateReader, string provider) {
            try {
                B = new CkS(1, publicReader.vl());
                u = new CkS(1, publicReader.vl());
                M = new CkS(1, publicReader.vl());
                f = new CkS(1, publicReader.vl());
                C = new CkS(1, privateReader.vl());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    internal sealed class OOJ : OOb {
        /// <summary>
        /// Copies each non-empty DSAParameters array into its field. Missing or empty P, Q or G
        /// leads to the "missing one or more parameters" error in a(). With X alone, a() derives f.
        /// </summary>
        public OOJ(System.Security.Cryptography.DSAParameters parameters, string provider) {
            try {
                bool present = !((parameters.P == null) || !(parameters.P.Length > 0));
                if (present) {
                    B = new CkS(1, parameters.P);
                }
                present = !((parameters.Q == null) || !(parameters.Q.Length > 0));
                if (present) {
                    u = new CkS(1, parameters.Q);
                }
                present = !((parameters.G == null) || !(parameters.G.Length > 0));
                if (present) {
                    M = new CkS(1, parameters.G);
                }
                present = !((parameters.Y == null) || !(parameters.Y.Length > 0));
                if (present) {
                    f = new CkS(1, parameters.Y);
                }
                present = !((parameters.X == null) || !(parameters.X.Length > 0));
                if (present) {
                    C = new CkS(1, parameters.X);
                }
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            this.a(provider);
        }
    }
    /// <summary>
    /// Holds an EdDSA curve code. The constructor accepts only 3 and 4 and throws for any other
    /// value. Elsewhere in this document, 3 is written as "ssh-ed25519" and any other code as
    /// "ssh-ed448".
    /// </summary>
    internal sealed class OOV {
        public OOV(int curve) {
            bool valid = (curve == 3) || (curve == 4);
            if (!valid) {
                throw new OIu(280, "Invalid EdDSA curve.");
            }
            this.curveId = curve;
        }
        public int m() {
            int curve = curveId;
            return curve;
        }
        private int curveId;
    }
    /// <summary>
    /// EdDSA holder that builds its keys without a factory. H becomes an OWN wrapping the raw
    /// public bytes, and g an OWG holding the raw private bytes together with the public bytes and
    /// the comment. The parameterless constructor leaves every slot unset until o is called.
    /// </summary>
    internal class OOk : OCH {
        public OOk() {
        }
        public OOk(int curve, byte[] publicKey, byte[] privateKey, string comment, string provider) {
            o(curve, publicKey, privateKey, comment, provider);
        }
        /// <summary>
        /// Prefers the public key's byte length and falls back to the private key's. For example, a
        /// 32-byte public key gives 32 whatever the private key's length. The casts rely on H and g
        /// having been set by o as OWN and OWG.
        /// </summary>
        public override int Up() {
            int size;
            
            bool hasKey = H != null;
            if (hasKey) {
                size = ((OWN) H).L();
            } else {
                hasKey = g != null;
                if (hasKey) {
                    size = ((OWG) g).q();
                } else {
                    size = 0;
                }
            }
            return size;
        }
        /// <summary>
        /// At least one of publicKey or privateKey must be non-null, otherwise o throws before
        /// changing any state. The curve code is checked by the OOV constructor outside the try, so
        /// a bad code surfaces as "Invalid EdDSA curve." rather than the validation message. The
        /// provider argument is not used.
        /// </summary>
        public void o(int curve, byte[] publicKey, byte[] privateKey, string comment, string provider) {
            bool present = (privateKey != null) || (publicKey != null);
            if (!present) {
                throw new OIu("EdDsa key data contained no public or private values.");
            }
            D = 4;
            T = new OOV(curve);
            try {
                present = publicKey == null;
                if (present)
                {
                } else {
                    H = new OWN(publicKey, T);
                }
                present = privateKey == null;
                if (present)
                {
                } else {
                    // The OWG receives publicKey as well, so its serialised form carries both
                    // halves. The comment is kept for OWG.P().
                    g = new OWG(privateKey, publicKey, comment, T);
                }
            } catch (System.Exception) {
                throw new OIu(280, "Could not validate EdDSA key data.");
            }
        }
        /// <summary>
        /// The same OOV instance is shared by this holder and by the OWN and OWG objects it
        /// creates.
        /// </summary>
        protected internal OOV T = null;
    }
    internal sealed class OOe : OOk {
        /// <summary>
        /// Reads the private bytes before the public bytes, each from its own reader, and any read
        /// failure becomes the incorrect-password error. An empty comment is passed on to o.
        /// </summary>
        public OOe(OWC publicReader, OWC privateReader, int curve, string provider) {
            byte[] privateKey;
            byte[] publicKey;
            try {
                privateKey = privateReader.vl();
                publicKey = publicReader.vl();
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            o(curve, publicKey, privateKey, "", provider);
        }
    }
    /// <summary>
    /// Shared EC holder. t holds the curve parameters, a the public point and A the private scalar.
    /// Subclass constructors set these, then call o(provider). The static helpers convert between
    /// SSH and CSV curve names, encode and decode points, and rebuild parameter objects.
    /// </summary>
    internal abstract class OOx : OCH {
        protected internal OOx() {
            D = 3;
        }
        /// <summary>
        /// Requires t and at least one of a or A. H is built from a with t, and g from A with t,
        /// both through the same "EC" factory. Factory errors become the "Could not validate"
        /// message.
        /// </summary>
        protected internal void o(string provider) {
            bool valid = !(t == null);
            if (!valid) {
                string missingMessage = "EC key data contained no EC parameter.";
                throw new OIu(280, missingMessage);
            }
            valid = (a != null) || (A != null);
            if (!valid) {
                string emptyMessage = "EC key data contained no public or private values.";
                throw new OIu(280, emptyMessage);
            }
            try {
                Ckx factory = OCH.Y("EC", provider);
                valid = a == null;
                if (valid)
                {
                } else {
                    H = factory.xx(new CeY(a, t));
                }
                valid = A == null;
                if (valid)
                {
                } else {
                    g = factory.xp(new CeJ(A, t));
                }
            } catch (System.Exception) {
                string invalidMessage = "Could not validate EC key data.";
                throw new OIu(280, invalidMessage);
            }
        }
        /// <summary>
        /// Prefers the size from the private scalar A. Without A, it uses the value returned by o()
        /// on the public point; with neither it returns 0.
        /// </summary>
        public override int Up() {
            int size;
            bool hasValue = A != null;
            if (hasValue) {
                size = A.Y();
            } else {
                hasValue = a != null;
                if (hasValue) {
                    size = a.o().Y();
                } else {
                    size = 0;
                }
            }
            return size;
        }
        /// <summary>
        /// Writes the byte 4, then x and then y. Each coordinate is passed to CSV.F together with
        /// the length that CSV.m gives for curveId. This mirrors the leading-4 layout that m checks
        /// when decoding.
        /// </summary>
        public static byte[] u(byte[] x, byte[] y, int curveId) {
            OuR writer = new OuR();
            writer.h(4);
            writer.F(CSV.F(x, CSV.m(curveId)));
            writer.F(CSV.F(y, CSV.m(curveId)));
            byte[] encoded = writer.N();
            return encoded;
        }
        /// <summary>
        /// Returns null for null data. Otherwise the curve's coordinate length must not be
        /// negative, because a negative length means the curve is unknown. The data must also start
        /// with 4 and be exactly 2 * length + 1 bytes long. For example, a length of 32 requires 65
        /// bytes, with x built from offset 1 and y from offset 33, each 32 bytes. isNull is reused
        /// here as the pass flag for both checks.
        /// </summary>
        public static CeR m(byte[] data, string curveName) {
            int length;
            CeR point;
            
            bool isNull = data == null;
            if (isNull) {
                point = null;
            } else {
                // The bytes pass through CRz.tQ before the checks, so the checks apply to its
                // result rather than to the raw input.
                data = CRz.tQ(data);
                length = CSV.m( CSV.G(curveName) );
                isNull = length >= 0;
                if (!isNull) {
                    throw new OIu(280, "Error decoding key: unknown curve information.");
                }
                isNull = (data[0] == 4) && (data.Length == ((2 * length) + 1));
                if (!isNull) {
                    throw new OIu(280, "Error decoding key: invalid EC public key.");
                }
                point = new CeR( new CkS(1, OIb.T(data, 1, length)), new CkS(1, OIb.T(data, (int) (length + 1), length)) );
            }
            return point;
        }
        /// <summary>
        /// Looks the curve up by name and throws "unsupported EC curve" when nothing is found. The
        /// curve is then built from the info's y, cak and O with no seed. The base point comes from
        /// l and s, the order from cal, and the cofactor from J.
        /// </summary>
        protected internal static CeS N(string curveName) {
            CeS parameters = null;
            CSe curveInfo = CSV.b( CSV.G(curveName) );
            
            bool unknown = curveInfo == null;
            if (unknown) {
                throw new OIu(280, "Error decoding key: unsupported EC curve.");
            }
            CeV curve = new CeV( new Cee( new CkS(1, curveInfo.y) ), new CkS(1, curveInfo.cak), new CkS(1, curveInfo.O), null);            
            parameters = new CeS(curve, new CeR( new CkS(1, curveInfo.l), new CkS(1, curveInfo.s) ), new CkS(1, curveInfo.cal), curveInfo.J);
            return parameters;
        }
        /// <summary>
        /// Maps an SSH curve name to a CSV name by OIb.Uf comparison against "nistp256", "nistp384"
        /// and "nistp521", tried in that order. Any other name, and null, gives null, which callers
        /// then pass on to N.
        /// </summary>
        public static string G(string sshName) {
            string curveName; 
            string result;
            
            bool matches = sshName == null;
            if (matches) {
                result = null;
            } else {
                curveName = null;
                matches = OIb.Uf(sshName, "nistp256");
                if (matches) {
                    curveName = CSV.bzb;
                } else {
                    matches = OIb.Uf(sshName, "nistp384");
                    if (matches) {
                        curveName = CSV.O;
                    } else {
                        matches = OIb.Uf(sshName, "nistp521");
                        if (matches) {
                            curveName = CSV.h;
                        }
                    }
                }
                result = curveName;
            }
            return result;
        }
        /// <summary>
        /// The reverse of G: a CSV curve name matching bzb, O or h gives the matching SSH suffix,
        /// and anything else gives null.
        /// </summary>
        public static string V(string curveName) {
            string sshName; 
            string result;
            
            bool matches = curveName == null;
            if (matches) {
                result = null;
            } else {
                sshName = null;
                matches = OIb.Uf(curveName, CSV.bzb);
                if (matches) {
                    sshName = "nistp256";
                } else {
                    matches = OIb.Uf(curveName, CSV.O);
                    if (matches) {
                        sshName = "nistp384";
                    } else {
                        matches = OIb.Uf(curveName, CSV.h);
                        if (matches) {
                            sshName = "nistp521";
                        }
                    }
                }
                result = sshName;
            }
            return result;
        }
        /// <summary>
        /// Rebuilds a CSe from the numbers held in the parameters, with an empty name, and lets
        /// CSV.i find the matching curve id. Null parameters give -1. The callers use this after E
        /// has parsed inline parameters, to recover a curve name through CSV.F.
        /// </summary>
        public static int q(CeS parameters) {
            Cee field;
            CSe curveInfo;
            int curveId;
            
            bool isNull = parameters == null;
            if (isNull) {
                curveId = -1;
            } else {
                field = (Cee) parameters.b().m(); 
                curveInfo = new CSe(T(field.w()), T(parameters.b().V()), T(parameters.b().r()), T(parameters.j().o()), T(parameters.j().G()), T(parameters.X()), parameters.b().N(), "");
                curveId = CSV.i(curveInfo);
            }
            return curveId;
        }
        /// <summary>
        /// Converts a number to bytes through V(), passing null straight through so that q can
        /// build its CSe from partly empty parameters.
        /// </summary>
        protected internal static byte[] T(CkS number) {
            byte[] bytes;
            bool isNull = number == null;
            if (isNull) {
                bytes = null;
            } else {
                bytes = number.V();
            }
            return bytes;
        }
        protected internal CeR a = null;
        protected internal CkS A = null;
        protected internal CeS t = null;
    }
    internal sealed class OOM : OOx {
        /// <summary>
        /// Reads an SSH EC private key from two readers. The curve name comes first from the public
        /// reader and is translated by G, then the public point follows from the same reader and
        /// the private scalar from the private reader. Any failure, including an unsupported curve
        /// from N, becomes the incorrect-password error.
        /// </summary>
        public OOM(OWC publicReader, OWC privateReader, string provider) {
            try {
                string curveName = OOx.G( publicReader.vb() );
                t = OOx.N(curveName);
                a = OOx.m(publicReader.vl(), curveName);                
                A = new CkS(1, privateReader.vl());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            o(provider);
        }
    }
    /// <summary>
    /// EC private-key parser for ASN.1 data. The protected parameterless constructor lets OOa fill
    /// t itself and then call L with a known curve name.
    /// </summary>
    internal class OOf : OOx {
        protected internal OOf() {
        }
        public OOf(byte[] keyData, string provider) {
            L(keyData, provider, null);
        }
        /// <summary>
        /// Parses inline curve parameters in this order: a version, a field element whose prime is
        /// taken after fieldReader.b(), and a curve element with a, b and an optional seed. Then
        /// come an encoded base point, the order, and a cofactor that stays 1 when reader.a()
        /// reports true.
        /// </summary>
        protected internal static CeS E(byte[] data) {
            CeS parameters = null;
            OCY reader = new OCY(data);
            int version = reader.E();
            
            OCY fieldReader = new OCY(reader.T());
            fieldReader.b();
            CkS prime = new CkS(1, fieldReader.T());
            Cee field = new Cee(prime);
            
            OCY curveReader = new OCY(reader.T());
            CkS coefficientA = new CkS(1, curveReader.T());
            CkS coefficientB = new CkS(1, curveReader.T());
            byte[] seed = null;
            
            bool atEnd = curveReader.a();
            if (!atEnd) {
                seed = curveReader.Y();
            }
            CeV curve = new CeV(field, coefficientA, coefficientB, seed);
            
            byte[] encodedPoint = reader.T();
            // Each coordinate gets half of what remains after the first byte, and CSV.D fills both
            // arrays by ref. A 65-byte point gives 32-byte x and y. Integer division drops any odd
            // remainder, so a 66-byte point also gives 32.
            int coordinateLength = (int) ((encodedPoint.Length - 1) / 2);
            byte[] x = new byte[coordinateLength];
            byte[] y = new byte[coordinateLength];
            CSV.D(encodedPoint, ref x, ref y);
            CeR basePoint = new CeR( new CkS(1, x), new CkS(1, y) );
            
            CkS order = new CkS(1, reader.T());
            
            int cofactor = 1;
            atEnd = reader.a();
            if (!atEnd) {
                cofactor = reader.E();
            }
            parameters = new CeS(curve, basePoint, order, cofactor);
            return parameters;
        }
        /// <summary>
        /// Parses a version, the private scalar A, and up to two optional tagged elements, first
        /// the curve parameters and then the public key. The curveName argument decodes the public
        /// point only when the data carries no parameters of its own.
        /// </summary>
        protected internal void L(byte[] keyData, string provider, string curveName) {
            OCY reader = new OCY(keyData);
            string message;
            
            try {
                reader.C();
                int version = reader.E();
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            
            try {
                A = new CkS(1, reader.T());
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }                
            byte[] value = null;
            
            // value stays null when reader.a() returns true straight after A; both optional checks
            // below then fail, and only A is known when o runs.
            bool matches = reader.a();
            if (!matches) {
                value = reader.T();
            }
            // The parameters element is recognised by tag bit 32 with low four bits 0. Inside it,
            // tag bit 16 on the first entry means inline parameters: E parses them, and the name
            // is recovered through q and CSV.F. Otherwise the entry is read as a curve name and
            // looked up by N. Both branches overwrite t and curveName.
            matches = (value != null) && (((reader.N() & 32) == 32) && ((reader.N() & 15) == 0));
            if (matches) {
                OCY paramReader = new OCY(value);
                matches = (paramReader.HU() & 16) == 16;
                if (matches) {
                    t = E( paramReader.T() );
                    curveName = CSV.F( OOx.q(t) );
                } else {
                    curveName = paramReader.P();
                    t = OOx.N(curveName);
                }
                // After the parameters, the next element is read so that the public-key check
                // below sees it. Without this, value would still hold the parameter bytes.
                matches = reader.a();
                if (!matches) {
                    value = reader.T();
                }
            }
            
            // The public key is recognised by tag bit 32 with low four bits 1. Its bytes are
            // decoded by m using whatever curveName is current at this point.
            matches = (value != null) && (((reader.N() & 32) == 32) && ((reader.N() & 15) == 1));
            if (matches) {
                OCY publicReader = new OCY(value);
                a = OOx.m(publicReader.Y(), curveName);
            }
            // If neither the data nor an earlier caller set t, o throws "EC key data contained no
            // EC parameter."
            o(provider);
        }
    }
    /// <summary>
    /// Parses an EC private key wrapped with an algorithm identifier. After the version, the
    /// identifier's second entry gives the curve, either inline or by name. The inner key bytes are
    /// then handed to L with the resolved curveName, and t set here is kept unless the inner data
    /// carries its own parameters.
    /// </summary>
    internal sealed class OOa : OOf {
        public OOa(byte[] keyData, string provider) {
            OCY reader = new OCY(keyData);
            string message;
            
            try {
                reader.C();
                int version = reader.E();
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }                
            
            byte[] value = reader.T();
            bool matches = (reader.N() & 16) == 16;
            if (matches) {
                OCY algorithmReader = new OCY(value);
                string algorithmId = algorithmReader.P();
                
                string curveName = null;
                matches = (algorithmReader.HU() & 16) == 16;
                if (matches) {
                    t = OOf.E( algorithmReader.T() );
                    curveName = CSV.F( OOx.q(t) );
                } else {
                    curveName = algorithmReader.P();
                    t = OOx.N(curveName);
                }
                value = reader.T();
                L(value, provider, curveName);
            }            
        }
    }
    /// <summary>
    /// Parses an EC public key in ASN.1 form. reader.r() yields the algorithm element, whose first
    /// string must be the EC public key identifier. Its next entry gives the curve, and the
    /// remaining bytes of the outer reader are decoded as the public point. Only H is built.
    /// </summary>
    internal sealed class OOl : OOx {
        public OOl(byte[] keyData, string provider) {
            OCY reader = new OCY(keyData);
            string message;
            
            try {
                reader.C();
            } catch (System.Exception) {
                message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            
            OCY algorithmReader = reader.r();
            string curveName;
            
            // Only this exact identifier string is accepted; anything else throws "Unknown EC
            // public key format."
            bool matches = "1.2.840.10045.2.1".Equals(algorithmReader.P());
            if (!matches) {
                throw new OIu(280, "Unknown EC public key format.");
            }
            
            curveName = null;
            matches = (algorithmReader.HU() & 16) == 16;
            if (matches) {
                t = OOf.E( algorithmReader.T() );
                curveName = CSV.F( OOx.q(t) );                    
            } else  {
                curveName = algorithmReader.P();
                t = OOx.N(curveName);
            }
            a = OOx.m(reader.Y(), curveName);
            o(provider);
        }
    }
    internal sealed class OOD : OOx {
        /// <summary>
        /// Reads an SSH EC public key: a curve name translated by G, then the point bytes. N runs
        /// outside both try blocks, so an unknown curve surfaces as "unsupported EC curve" rather
        /// than the incorrect-password message.
        /// </summary>
        public OOD(OWC reader, string provider) {
            string curveName = null;
            try {
                curveName = OOx.G( reader.vb() );
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            t = OOx.N(curveName);
            try {
                a = OOx.m(reader.vl(), curveName);
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            o(provider);
        }
        /// <summary>
        /// Does nothing when key or writer is null. Otherwise it finds the curve id from the key's
        /// parameters through q and gets the SSH suffix through CSV.F and V. It then writes the
        /// prefixed type, the suffix and the encoded point. For example, a suffix of "nistp256"
        /// writes "ecdsa-sha2-nistp256", then "nistp256", then the point bytes.
        /// </summary>
        public static void w(CeI key, OWC writer) {
            int curveId;
            string sshName;

            bool valid = (key != null) && (writer != null);
            if (!valid) {
            } else {
                curveId = OOx.q( key.pJ() );
                sshName = OOx.V( CSV.F(curveId) );
            
                writer.Bl( "ecdsa-sha2-" + sshName );
                writer.Bl(sshName);
                writer.Bd( OOx.u(OOx.T( key.pc().o() ), OOx.T( key.pc().G() ), curveId) );
            }
        }
    }
    internal sealed class OOQ : OOx {
        /// <summary>
        /// Reads an SSH EC private key: it makes two vC() calls, reads the curve name and then the
        /// private scalar. No public point is read, so o builds only g.
        /// </summary>
        public OOQ(byte[] keyData, string provider) {
            string curveName = null;
            OWC reader = null;
            try {
                reader = new OWC(keyData);
                reader.vC();
                reader.vC();
                curveName = OOx.G( reader.vb() );
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            t = OOx.N(curveName);
            try {
                A = new CkS(1, reader.vP());
            } catch (System.Exception) {
                string message = "Error decoding key: password was incorrect.";
                throw new OIu(280, message);
            }
            o(provider);
        }
    }
    /// <summary>
    /// Reads an EdDSA public key from an SSH reader, with curve code 3 when none is given.
    /// reader.vl() is evaluated as a base-constructor argument, before any body runs and outside
    /// any try, so a read failure propagates as is rather than as OIu.
    /// </summary>
    internal sealed class OOt : OOk {
        public OOt(OWC reader, string provider) : this(reader, 3, provider) {
        }
        public OOt(OWC reader, int curve, string provider)
            : base(curve, reader.vl(), null, "", provider) {
        }
        /// <summary>
        /// Does nothing when key or writer is null. Otherwise it writes "ssh-ed25519" when key.byy
        /// is 3 and "ssh-ed448" for any other value, then writes the bytes in key.a.
        /// </summary>
        public static void L(CSJ key, OWC writer) {
            bool valid = (key != null) && (writer != null);
            if (!valid) {
            } else {
                writer.Bl( (key.byy == 3) ? "ssh-ed25519" : "ssh-ed448" );
                writer.Bd(key.a);
            }
        }
    }
    internal sealed class OOH : OOx {
        /// <summary>
        /// Builds an EC key from values that are already decoded, without any parsing. Curve errors
        /// therefore come straight from N, and validation errors from o.
        /// </summary>
        public OOH(string curveName, CeR publicPoint, CkS privateValue, string provider) {
            t = OOx.N(curveName);
            a = publicPoint;
            A = privateValue;
            o(provider);
        }
    }
    /// <summary>
    /// Abstract public EdDSA key that adds three members to CkV and CkJ: the serialised form
    /// through xR, the curve through UU and the raw public bytes through Ul.
    /// </summary>
    internal abstract class OOp : CkV, CkJ {
        public abstract byte[] xR();
        public abstract OOV UU();
        public abstract byte[] Ul();
        protected OOp() {
        }
    }
    /// <summary>
    /// Abstract private EdDSA key that adds three members to Ckk and CkJ: the curve through Ud, the
    /// serialised form through xR and the raw private bytes through Uk.
    /// </summary>
    internal abstract class OOz : Ckk, CkJ {
        public abstract OOV Ud();
        public abstract byte[] xR();
        public abstract byte[] Uk();
        protected OOz() {
        }
    }
    /// <summary>
    /// Stores the curve, both key halves and the comment exactly as passed, without checking or
    /// copying them.
    /// </summary>
    internal sealed class OWG : OOz {
        public OWG(byte[] privateKey, byte[] publicKey, string comment, OOV curve) {
            this.curve = curve;
            this.privateKey = privateKey;
            this.publicKey = publicKey;
            this.comment = comment;
        }
        /// <summary>
        /// Returns the private key's length, or 0 when it is null; OOk.Up uses this when no public
        /// key is set.
        /// </summary>
        public int q() {
            int size = (privateKey == null) ? 0 : privateKey.Length;
            return size;
        }
        /// <summary>
        /// Writes the type string chosen by the curve code, then the public bytes, then a block
        /// that holds the private bytes followed by the public bytes. The two OJW.q calls place
        /// privateKey at offset 0 and publicKey at offset privateKey.Length. For example, a 32-byte
        /// private key and a 32-byte public key give a 64-byte final block.
        /// </summary>
        public override byte[] xR() {
            OWC writer = new OWC();
            string keyType = curve.m() == 3 ? "ssh-ed25519" : "ssh-ed448";
            writer.Bl(keyType);
            writer.Bd(publicKey);
            byte[] combined = new byte[privateKey.Length + publicKey.Length];
            OJW.q(privateKey, 0, combined, 0, privateKey.Length);
            OJW.q(publicKey, 0, combined, privateKey.Length, publicKey.Length);
            writer.Bd(combined);
            byte[] encoded = writer.h();
            return encoded;
        }
        public override byte[] Uk() {
            byte[] key = privateKey;
            return key;
        }
        public override OOV Ud() {
            OOV result = curve;
            return result;
        }
        public string P() {
            string result = comment;
            return result;
        }
        private byte[] privateKey;
        private byte[] publicKey;
        private string comment;
        private OOV curve;
    }
    internal sealed class OWN : OOp {
        public OWN(byte[] publicKey, OOV curve) {
            this.curve = curve;
            this.publicKey = publicKey;
        }
        /// <summary>
        /// Returns the public key's length, or 0 when it is null; OOk.Up prefers this value.
        /// </summary>
        public int L() {
            int size = (this.publicKey == null) ? 0 : this.publicKey.Length;
            return size;
        }
        /// <summary>
        /// Uses the same type-string rule as OWG.xR, code 3 for "ssh-ed25519" and anything else for
        /// "ssh-ed448", followed only by the public bytes.
        /// </summary>
        public override byte[] xR() {
            OWC writer = new OWC();
            string keyType = curve.m() == 3 ? "ssh-ed25519" : "ssh-ed448";
            writer.Bl(keyType);
            writer.Bd(this.publicKey);
            byte[] encoded = writer.h();
            return encoded;
        }
        public override OOV UU() {
            OOV result = curve;
            return result;
        }
        public override byte[] Ul() {
            byte[] key = this.publicKey;
            return key;
        }
        private byte[] publicKey;
        private OOV curve;
    }
}
