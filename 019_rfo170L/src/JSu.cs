/*
 * Builds EC key objects from specs. jS accepts only a JSr and wraps its point and parameters in an
 * EcPublicKey, and jD accepts only a JSG and wraps its private value and parameters in an
 * EcPrivateKey. Both key classes compare by value, and the public key encodes itself in pI using a
 * curve id taken from its parameters.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JSu : Jwu
	{
		private sealed class EcPublicKey : JSQ, Jwi, JwG, JSv
		{
			private JSt parameters = null;

			private JSS point = null;

			public JSt jG()
			{
				return this.parameters;
			}

			public JSS jQ()
			{
				return this.point;
			}

			internal EcPublicKey(JSr spec)
			{
				this.parameters = spec.N();
				this.point = spec.x();
			}

			public byte[] pI()
			{
				Jtw algorithmWriter = new Jtw();
				// The string is the well-known object identifier for EC public keys; the value
				// written after it is derived from the curve id that Jri.M computes from the
				// parameters.
				algorithmWriter.xf("1.2.840.10045.2.1");
				int curveId = Jri.M(this.parameters);
				algorithmWriter.xf(JHi.d(curveId));
				byte[] data = algorithmWriter.yW();
				Jtw writer = new Jtw();
				// 48 and 3 are the ASN.1 universal tags for SEQUENCE and BIT STRING, so the
				// algorithm part comes first and the point bytes from Jri.q follow it.
				writer.b(data, 48);
				writer.b(Jri.q(this.point.t().t(), this.point.d().t(), curveId), 3);
				writer.yk();
				return writer.yW();
			}

			public override int GetHashCode()
			{
				return this.parameters.GetHashCode() << 5 + this.point.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				// Any object of the same runtime type with equal parameters and an equal point
				// matches; null returns false.
				return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || (obj.GetType() == base.GetType() && (((JSQ)obj).jG().Equals(this.parameters) && ((JSQ)obj).jQ().Equals(this.point))));
			}
		}

		private sealed class EcPrivateKey : JSw, JwY, JwG, JSv
		{
			private JSt parameters = null;

			private Jwt privateValue = null;

			public JSt jG()
			{
				return this.parameters;
			}

			public Jwt jW()
			{
				return this.privateValue;
			}

			internal EcPrivateKey(JSG spec)
			{
				this.parameters = spec.s();
				this.privateValue = spec.M();
			}

			public byte[] pI()
			{
				return null;
			}

			public override int GetHashCode()
			{
				return this.parameters.GetHashCode() << 5 + this.privateValue.GetHashCode();
			}

			public override bool Equals(object obj)
			{
				return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || (obj.GetType() == base.GetType() && (((JSw)obj).jG().Equals(this.parameters) && ((JSw)obj).jW().Equals(this.privateValue))));
			}
		}

		internal JSu() : base(null)
		{
		}

		internal JSu(string provider) : base(provider)
		{
		}

		public override Jwi jS(Jwb spec)
		{
			// Anything other than a JSr, null included, throws a plain Exception before any key is
			// built.
			if (!(spec is JSr))
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			return new JSu.EcPublicKey((JSr)spec);
		}

		public override JwY jD(Jwb spec)
		{
			if (!(spec is JSG))
			{
				throw new Exception("KeySpec must be an EC public key spec.");
			}
			return new JSu.EcPrivateKey((JSG)spec);
		}
	}
}
