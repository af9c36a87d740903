/*
 * Builds RSA key objects from specs: jS turns a Jwf into an RsaPublicKey, and jD turns a Jwl into
 * an RsaPrivateKey or, when the spec is a JwN, into an RsaPrivateCrtKey. Each key keeps the spec's
 * values and compares by value against any object of its interface. The public key and the CRT key
 * encode themselves in pI around the same algorithm identifier.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JwZ : Jwu
	{
		private sealed class RsaPublicKey : Jwa, Jwi, JwG, Jwk
		{
			private Jwt modulus = null;

			private Jwt publicExponent = null;

			public Jwt pC()
			{
				return this.publicExponent;
			}

			public Jwt pL()
			{
				return this.modulus;
			}

			internal RsaPublicKey(Jwf spec)
			{
				this.modulus = spec.c();
				this.publicExponent = spec.v();
			}

			public byte[] pI()
			{
				Jtw algorithmWriter = new Jtw();
				// The string is the well-known object identifier for RSA encryption keys.
				algorithmWriter.xf("1.2.840.113549.1.1.1");
				algorithmWriter.ye();
				byte[] algorithmBytes = algorithmWriter.yW();
				Jtw keyWriter = new Jtw();
				// Modulus and then public exponent, each under tag 2 (ASN.1 INTEGER); readers
				// expect exactly this order.
				keyWriter.b(this.modulus.t(), 2);
				keyWriter.b(this.publicExponent.t(), 2);
				keyWriter.yk();
				byte[] keyBytes = keyWriter.yW();
				// A zero byte goes in front of the key bytes as the unused-bits count of a DER BIT
				// STRING, so a 270-byte key sequence becomes 271 bytes.
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				bitString[0] = 0;
				Jtw writer = new Jtw();
				// Tag 48 (SEQUENCE) holds the algorithm part and tag 3 (BIT STRING) holds the
				// padded key.
				writer.b(algorithmBytes, 48);
				writer.b(bitString, 3);
				writer.yk();
				byte[] result = writer.yW();
				return result;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				// Any Jwa with an equal modulus and public exponent matches, so keys from other
				// implementations can compare equal; null fails the is-test.
				if (!(obj is Jwa))
				{
					return false;
				}
				Jwa other = (Jwa)obj;
				return other.pL().Equals(this.modulus) && other.pC().Equals(this.publicExponent);
			}
		}

		private sealed class RsaPrivateKey : Jwe, JwY, JwG, Jwk
		{
			private Jwt modulus = null;

			private Jwt privateExponent = null;

			public Jwt pL()
			{
				return this.modulus;
			}

			public Jwt pV()
			{
				return this.privateExponent;
			}

			internal RsaPrivateKey(Jwl spec)
			{
				this.modulus = spec.M();
				this.privateExponent = spec.s();
			}

			public byte[] pI()
			{
				return null;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (!(obj is Jwe))
				{
					return false;
				}
				Jwe other = (Jwe)obj;
				return other.pL().Equals(this.modulus) && other.pV().Equals(this.privateExponent);
			}
		}

		private sealed class RsaPrivateCrtKey : Jwd, Jwe, JwY, JwG, Jwk
		{
			private Jwt modulus = null;

			private Jwt privateExponent = null;

			private Jwt publicExponent = null;

			private Jwt primeP = null;

			private Jwt primeQ = null;

			private Jwt primeExponentP = null;

			private Jwt primeExponentQ = null;

			private Jwt crtCoefficient = null;

			public Jwt pB()
			{
				return this.publicExponent;
			}

			public Jwt pa()
			{
				return this.primeP;
			}

			public Jwt pE()
			{
				return this.primeQ;
			}

			public Jwt pH()
			{
				return this.primeExponentP;
			}

			public Jwt pn()
			{
				return this.primeExponentQ;
			}

			public Jwt pz()
			{
				return this.crtCoefficient;
			}

			public Jwt pV()
			{
				return this.privateExponent;
			}

			public Jwt pL()
			{
				return this.modulus;
			}

			internal RsaPrivateCrtKey(JwN spec)
			{
				this.modulus = spec.M();
				this.privateExponent = spec.s();
				this.publicExponent = spec.f();
				this.primeP = spec.o();
				this.primeQ = spec.w();
				this.primeExponentP = spec.x();
				this.primeExponentQ = spec.v();
				this.crtCoefficient = spec.N();
			}

			public byte[] pI()
			{
				Jtw algorithmWriter = new Jtw();
				algorithmWriter.xf("1.2.840.113549.1.1.1");
				algorithmWriter.ye();
				byte[] algorithmBytes = algorithmWriter.yW();
				Jtw keyWriter = new Jtw();
				// After a 0 given to Z, the eight integers go in the order modulus, public
				// exponent, private exponent, primeP, primeQ, the two prime exponents and the
				// coefficient, which is the PKCS #1 RSAPrivateKey order; changing that order
				// breaks readers.
				keyWriter.Z(0);
				keyWriter.b(this.modulus.t(), 2);
				keyWriter.b(this.publicExponent.t(), 2);
				keyWriter.b(this.privateExponent.t(), 2);
				keyWriter.b(this.primeP.t(), 2);
				keyWriter.b(this.primeQ.t(), 2);
				keyWriter.b(this.primeExponentP.t(), 2);
				keyWriter.b(this.primeExponentQ.t(), 2);
				keyWriter.b(this.crtCoefficient.t(), 2);
				keyWriter.yk();
				byte[] keyBytes = keyWriter.yW();
				Jtw writer = new Jtw();
				// The outer layout is a 0 given to Z, then the algorithm under tag 48, then the
				// key structure under tag 4 (OCTET STRING).
				writer.Z(0);
				writer.b(algorithmBytes, 48);
				writer.b(keyBytes, 4);
				writer.yk();
				byte[] result = writer.yW();
				return result;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				if (!(obj is Jwd))
				{
					return false;
				}
				Jwd other = (Jwd)obj;
				// All eight values must match, against any Jwd implementation.
				return other.pL().Equals(this.modulus) && other.pB().Equals(this.publicExponent) && other.pV().Equals(this.privateExponent) && other.pa().Equals(this.primeP) && other.pE().Equals(this.primeQ) && other.pH().Equals(this.primeExponentP) && other.pn().Equals(this.primeExponentQ) && other.pz().Equals(this.crtCoefficient);
			}
		}

		internal JwZ() : base(null)
		{
		}

		internal JwZ(string provider) : base(provider)
		{
		}

		public override Jwi jS(Jwb spec)
		{
			// Anything but a Jwf, null included, throws a plain Exception.
			if (!(spec is Jwf))
			{
				throw new Exception("KeySpec must be an RSA public key spec.");
			}
			return new JwZ.RsaPublicKey((Jwf)spec);
		}

		public override JwY jD(Jwb spec)
		{
			if (!(spec is Jwl))
			{
				throw new Exception("KeySpec must be an RSA public key spec.");
			}
			// JwN derives from Jwl, so it has already passed the check above; this test sends it
			// to the CRT key, and every other Jwl gets the plain key, which carries only the
			// modulus and private exponent.
			if (spec is JwN)
			{
				return new JwZ.RsaPrivateCrtKey((JwN)spec);
			}
			return new JwZ.RsaPrivateKey((Jwl)spec);
		}
	}
}
