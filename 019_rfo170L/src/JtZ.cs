/*
 * Base for the key models. It holds the built private key j, the public key H, and a type code t
 * (1 for RSA, 2 for DSA, 3 for EC). It also looks up factories by algorithm, using the named
 * provider when one is given.
 */
using System;

namespace rfo170L {
  internal abstract class JtZ
    {
        protected internal static Jwu J(String algorithmName, String providerName)
        {
            if ((providerName != null) && (providerName.Length > 0))
			{
				return Jwu.J(algorithmName, providerName);
			}
			else
			{
				return Jwu.l(algorithmName);
			}
		}
    protected internal JwY j = null;
    protected internal Jwi H = null;
    protected internal int t = 0;
        public abstract int uQ();
        public JwY d()
        {
            return j;
        }
        public Jwi w()
        {
            return H;
        }
        public int r() { return t; }
    }
}
