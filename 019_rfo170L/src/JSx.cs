/*
 * Builds DSA key objects from specs: jS takes a JSp and jD takes a JSH, and each key keeps its
 * prime, sub-prime and basis in a private DsaParams. Both keys encode themselves in pI with the
 * same algorithm part, an identifier followed by the three parameter integers, and differ only in
 * how the key value is wrapped. Equality accepts any object of the matching interface and compares
 * the three parameters plus the key value.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JSx : Jwu
	{
		private sealed class DsaParams : JSo
		{
			private Jwt prime = null;

			private Jwt subPrime = null;

			private Jwt basis = null;

			public Jwt jR()
			{
				return this.prime;
			}

			public Jwt jK()
			{
				return this.subPrime;
			}

			public Jwt jO()
			{
				return this.basis;
			}

			internal DsaParams(Jwt prime, Jwt subPrime, Jwt basis)
			{
				this.prime = prime;
				this.subPrime = subPrime;
				this.basis = basis;
			}
		}

		private sealed class DsaPublicKey : JSm, JSc, Jwi, JwG
		{
			private Jwt publicValue = null;

			private JSo parameters = null;

			public Jwt jm()
			{
				return this.publicValue;
			}

			public JSo jX()
			{
				return this.parameters;
			}

			internal DsaPublicKey(JSp spec)
			{
				this.publicValue = spec.t();
				this.parameters = new JSx.DsaParams(spec.f(), spec.d(), spec.y());
			}

			public byte[] pI()
			{
				Jtw paramsWriter = new Jtw();
				// 2 is the ASN.1 INTEGER tag; prime, sub-prime and basis go in that order, and the
				// sequence they form is then placed after the identifier.
				paramsWriter.b(this.parameters.jR().t(), 2);
				paramsWriter.b(this.parameters.jK().t(), 2);
				paramsWriter.b(this.parameters.jO().t(), 2);
				byte[] paramsBytes = paramsWriter.yW();
				Jtw algorithmWriter = new Jtw();
				// The string is the well-known object identifier for DSA keys.
				algorithmWriter.xf("1.2.840.10040.4.1");
				algorithmWriter.b(paramsBytes, 48);
				byte[] algorithmBytes = algorithmWriter.yW();
				Jtw keyWriter = new Jtw();
				keyWriter.b(this.publicValue.t(), 2);
				byte[] keyBytes = keyWriter.yW();
				// The key bytes are moved one place right so a zero can lead them as the
				// unused-bits count that a DER BIT STRING begins with; 130 key bytes, for example,
				// become a 131-byte array.
				byte[] bitString = new byte[keyBytes.Length + 1];
				Array.Copy(keyBytes, 0, bitString, 1, keyBytes.Length);
				bitString[0] = 0;
				Jtw writer = new Jtw();
				// Tag 48 (SEQUENCE) wraps the algorithm bytes and tag 3 (BIT STRING) the padded
				// key, in that order.
				writer.b(algorithmBytes, 48);
				writer.b(bitString, 3);
				writer.yk();
				byte[] result = writer.yW();
				return result;
			}

			public override int GetHashCode()
			{
				// Combines the same four values that Equals compares, so equal keys hash alike.
				return this.publicValue.GetHashCode() ^ this.parameters.jR().GetHashCode() ^ this.parameters.jK().GetHashCode() ^ this.parameters.jO().GetHashCode();
			}

			public override bool Equals(object obj)
			{
				// Any JSm matches, not only this class, when its parameters and public value equal
				// these; null fails the is-test and returns false.
				if (!(obj is JSm))
				{
					return false;
				}
				JSm other = (JSm)obj;
				JSo otherParams = other.jX();
				return otherParams.jR().Equals(this.parameters.jR()) && otherParams.jK().Equals(this.parameters.jK()) && otherParams.jO().Equals(this.parameters.jO()) && other.jm().Equals(this.publicValue);
			}
		}

		private sealed class DsaPrivateKey : JSJ, JSc, JwY, JwG
		{
			private Jwt privateValue = null;

			private JSo parameters = null;

			public Jwt jT()
			{
				return this.privateValue;
			}

			public JSo jX()
			{
				return this.parameters;
			}

			internal DsaPrivateKey(JSH spec)
			{
				this.privateValue = spec.o();
				this.parameters = new JSx.DsaParams(spec.c(), spec.J(), spec.x());
			}

			public byte[] pI()
			{
				Jtw paramsWriter = new Jtw();
				paramsWriter.b(this.parameters.jR().t(), 2);
				paramsWriter.b(this.parameters.jK().t(), 2);
				paramsWriter.b(this.parameters.jO().t(), 2);
				byte[] paramsBytes = paramsWriter.yW();
				Jtw algorithmWriter = new Jtw();
				algorithmWriter.xf("1.2.840.10040.4.1");
				algorithmWriter.b(paramsBytes, 48);
				byte[] algorithmBytes = algorithmWriter.yW();
				Jtw keyWriter = new Jtw();
				keyWriter.b(this.privateValue.t(), 2);
				byte[] keyBytes = keyWriter.yW();
				Jtw writer = new Jtw();
				// The layout is a 0 given to Z, then the algorithm bytes under tag 48, then the
				// private value's INTEGER encoding under tag 4 (OCTET STRING), which is the field
				// order of a PKCS #8 private key structure.
				writer.Z(0);
				writer.b(algorithmBytes, 48);
				writer.b(keyBytes, 4);
				writer.yk();
				byte[] result = writer.yW();
				return result;
			}

			public override int GetHashCode()
			{
				return this.privateValue.GetHashCode() ^ this.parameters.jR().GetHashCode() ^ this.parameters.jK().GetHashCode() ^ this.parameters.jO().GetHashCode();
			}

			public override bool Equals(object obj)
			{
				// As with the public key, any JSJ with equal parameters and an equal private value
				// matches.
				if (!(obj is JSJ))
				{
					return false;
				}
				JSJ other = (JSJ)obj;
				JSo otherParams = other.jX();
				return otherParams.jR().Equals(this.parameters.jR()) && otherParams.jK().Equals(this.parameters.jK()) && otherParams.jO().Equals(this.parameters.jO()) && other.jT().Equals(this.privateValue);
			}
		}

		internal static byte[] qu;

		internal JSx() : base(null)
		{
		}

		internal JSx(string provider) : base(provider)
		{
		}

		public override Jwi jS(Jwb spec)
		{
			if (!(spec is JSp))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			return new JSx.DsaPublicKey((JSp)spec);
		}

		public override JwY jD(Jwb spec)
		{
			if (!(spec is JSH))
			{
				throw new Exception("KeySpec must be a DSA public key spec.");
			}
			return new JSx.DsaPrivateKey((JSH)spec);
		}
	}
}
