/*
 * Chooses a key factory by exact, case-sensitive algorithm name: RSA gives JwZ, DSA gives JSx and
 * EC gives JSu, each storing the provider string in ckj. l passes a null provider, and any other
 * name throws.
 */
using rfo170L;
using System;

namespace rfo170L
{
	internal abstract class Jwu
	{
		protected string ckj = null;

		public abstract Jwi jS(Jwb p0);

		public abstract JwY jD(Jwb p0);

		protected Jwu(string provider)
		{
			this.ckj = provider;
		}

		public static Jwu l(string algorithm)
		{
			return Jwu.J(algorithm, null);
		}

		public static Jwu J(string algorithm, string provider)
		{
			if (algorithm.Equals("RSA"))
			{
				return new JwZ(provider);
			}
			if (algorithm.Equals("DSA"))
			{
				return new JSx(provider);
			}
			if (algorithm.Equals("EC"))
			{
				return new JSu(provider);
			}
			throw new Exception("Unknown private key algorithm: " + algorithm);
		}
	}
}
