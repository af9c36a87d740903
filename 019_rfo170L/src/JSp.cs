/*
 * Bundles the public value, prime, sub-prime and basis that JSx.jS reads through t, f, d and y to
 * build a DSA public key; none of them is checked for null.
 */
using rfo170L;

namespace rfo170L
{
	internal sealed class JSp : Jwb
	{
		private Jwt publicValue = null;

		private Jwt prime = null;

		private Jwt subPrime = null;

		private Jwt basis = null;

		public JSp(Jwt publicValue, Jwt prime, Jwt subPrime, Jwt basis)
		{
			this.publicValue = publicValue;
			this.prime = prime;
			this.subPrime = subPrime;
			this.basis = basis;
		}

		public Jwt t()
		{
			return this.publicValue;
		}

		public Jwt f()
		{
			return this.prime;
		}

		public Jwt d()
		{
			return this.subPrime;
		}

		public Jwt y()
		{
			return this.basis;
		}
	}
}
