/*
 * Holds an RSA modulus and private exponent for JwZ.jD; JwN derives from it to add the CRT values.
 */
using rfo170L;

namespace rfo170L
{
	internal class Jwl : Jwb
	{
		private Jwt modulus = null;

		private Jwt privateExponent = null;

		public Jwl(Jwt modulus, Jwt privateExponent)
		{
			this.modulus = modulus;
			this.privateExponent = privateExponent;
		}

		public Jwt M()
		{
			return this.modulus;
		}

		public Jwt s()
		{
			return this.privateExponent;
		}
	}
}
