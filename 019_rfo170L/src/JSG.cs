/*
 * Holds the private value and curve parameters that JSu.jD turns into an EC private key; the
 * constructor throws NullReferenceException for a null in either, so M and s never return null.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal sealed class JSG : Jwb
	{
		private Jwt privateValue = null;

		private JSt parameters = null;

		public JSG(Jwt privateValue, JSt parameters)
		{
			if (privateValue == null)
			{
				throw new NullReferenceException("S is null");
			}
			if (parameters == null)
			{
				throw new NullReferenceException("Params is null");
			}
			this.privateValue = privateValue;
			this.parameters = parameters;
		}

		public Jwt M()
		{
			return this.privateValue;
		}

		public JSt s()
		{
			return this.parameters;
		}
	}
}
