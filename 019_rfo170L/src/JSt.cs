/*
 * Groups a curve, a generator point, an order and an integer cofactor into the parameter set that
 * the EC specs and keys share; the constructor validates all four before storing any.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JSt
	{
		private JSi curve = null;

		private JSS generator = null;

		private Jwt order = null;

		private int cofactor = 0;

		public JSt(JSi curve, JSS generator, Jwt order, int cofactor)
		{
			if (curve == null)
			{
				throw new NullReferenceException("Curve is null");
			}
			if (generator == null)
			{
				throw new NullReferenceException("G is null");
			}
			if (order == null)
			{
				throw new NullReferenceException("N is null");
			}
			// The order must give r() == 1, and the cofactor must be at least 1; zero or a
			// negative cofactor throws ArgumentException.
			if (order.r() != 1)
			{
				throw new ArgumentException("N is not positive");
			}
			if (cofactor <= 0)
			{
				throw new ArgumentException("H is not positive");
			}
			this.curve = curve;
			this.generator = generator;
			this.order = order;
			this.cofactor = cofactor;
		}

		public JSi d()
		{
			return this.curve;
		}

		public JSS h()
		{
			return this.generator;
		}

		public Jwt l()
		{
			return this.order;
		}
	}
}
