/*
 * Describes a field by a single prime, which JSi uses to range-check curve coefficients; equality
 * and hashing both rest only on that prime, so the two agree.
 */
using System;

namespace rfo170L
{
	internal sealed class JSb : JSY
	{
		private Jwt prime = null;

		public JSb(Jwt prime)
		{
			if (prime == null)
			{
				throw new NullReferenceException("P is null");
			}
			// Any prime whose r() is not exactly 1 is rejected, so every stored prime has passed
			// this test.
			if (prime.r() != 1)
			{
				throw new ArgumentException("P is not positive");
			}
			this.prime = prime;
		}

		public int jF()
		{
			return this.prime.J();
		}

		public Jwt w()
		{
			return this.prime;
		}

		public override bool Equals(object obj)
		{
			return !object.ReferenceEquals(null, obj) && (object.ReferenceEquals(this, obj) || (obj.GetType() == base.GetType() && this.prime.Equals(((JSb)obj).prime)));
		}

		public override int GetHashCode()
		{
			return this.prime.GetHashCode();
		}
	}
}
