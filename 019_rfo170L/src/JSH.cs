/*
 * Carries the private value, prime, sub-prime and basis that JSx.jD reads through o, c, J and x to
 * build a DSA private key; unlike the EC specs it stores nulls without a check.
 */
using rfo170L;

namespace rfo170L
{
	internal sealed class JSH : Jwb
	{
		private Jwt privateValue = null;

		private Jwt prime = null;

		private Jwt subPrime = null;

		private Jwt basis = null;

		public JSH(Jwt privateValue, Jwt prime, Jwt subPrime, Jwt basis)
		{
			this.privateValue = privateValue;
			this.prime = prime;
			this.subPrime = subPrime;
			this.basis = basis;
		}

		public Jwt o()
		{
			return this.privateValue;
		}

		public Jwt c()
		{
			return this.prime;
		}

		public Jwt J()
		{
			return this.subPrime;
		}

		public Jwt x()
		{
			return this.basis;
		}
	}
}
