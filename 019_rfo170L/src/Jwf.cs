/*
 * Holds an RSA modulus and public exponent that JwZ.jS reads through c and v to build a public
 * key.
 */
using rfo170L;

namespace rfo170L
{
	internal sealed class Jwf : Jwb
	{
		private Jwt modulus = null;

		private Jwt publicExponent = null;

		public Jwf(Jwt modulus, Jwt publicExponent)
		{
			this.modulus = modulus;
			this.publicExponent = publicExponent;
		}

		public Jwt c()
		{
			return this.modulus;
		}

		public Jwt v()
		{
			return this.publicExponent;
		}
	}
}
