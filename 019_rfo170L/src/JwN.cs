/*
 * Extends the RSA private spec Jwl, which keeps the modulus and private exponent, with the public
 * exponent, both primes, their exponents and the coefficient; JwZ.jD recognises this type and
 * builds an RsaPrivateCrtKey from it.
 */
using rfo170L;

namespace rfo170L
{
	internal sealed class JwN : Jwl
	{
		private Jwt publicExponent = null;

		private Jwt primeP = null;

		private Jwt primeQ = null;

		private Jwt primeExponentP = null;

		private Jwt primeExponentQ = null;

		private Jwt crtCoefficient = null;

		/// <summary>
		/// Modulus and private exponent go to the base class and are read back through M and s; no
		/// value is checked for null.
		/// </summary>
		public JwN(Jwt modulus, Jwt publicExponent, Jwt privateExponent, Jwt primeP, Jwt primeQ, Jwt primeExponentP, Jwt primeExponentQ, Jwt crtCoefficient) : base(modulus, privateExponent)
		{
			this.publicExponent = publicExponent;
			this.primeP = primeP;
			this.primeQ = primeQ;
			this.primeExponentP = primeExponentP;
			this.primeExponentQ = primeExponentQ;
			this.crtCoefficient = crtCoefficient;
		}

		public Jwt f()
		{
			return this.publicExponent;
		}

		public Jwt o()
		{
			return this.primeP;
		}

		public Jwt w()
		{
			return this.primeQ;
		}

		public Jwt x()
		{
			return this.primeExponentP;
		}

		public Jwt v()
		{
			return this.primeExponentQ;
		}

		public Jwt N()
		{
			return this.crtCoefficient;
		}
	}
}
