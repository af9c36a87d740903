/*
 * Pairs a point with curve parameters for JSu.jS, which builds an EC public key from the two.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JSr : Jwb
	{
		private JSS point = null;

		private JSt parameters = null;

		public JSr(JSS point, JSt parameters)
		{
			if (point == null)
			{
				throw new NullReferenceException("W is null");
			}
			if (parameters == null)
			{
				throw new NullReferenceException("Params is null");
			}
			// The coordinate-less JSS.J is refused, so the stored point is never J itself.
			if (point.Equals(JSS.J))
			{
				throw new ArgumentException("W is ECPoint.POINT_INFINITY");
			}
			this.point = point;
			this.parameters = parameters;
		}

		public JSS x()
		{
			return this.point;
		}

		public JSt N()
		{
			return this.parameters;
		}
	}
}
