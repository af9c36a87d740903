/*
 * Builds a DSA key from a .NET DSAParameters value, copying P, Q, G, Y and X into prime, subprime,
 * generator, public value and private value before the shared DSA build.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class DsaParametersKey : DsaKeyBase
    {
        public DsaParametersKey(DSAParameters parameters, string options)
        {
            string str;
            try
            {
                // Each field is copied only when non-null and non-empty; a skipped field stays
                // null, so a missing P, Q or G makes BuildDsaKeys throw and a missing X gives a
                // public-only key. J, Seed and Counter are not read.
                bool flag = (parameters.P != null && parameters.P.Length > 0);
                if (flag)
                {
                    this.Prime = new BigNumber(1, parameters.P);
                }
                flag = (parameters.Q != null && parameters.Q.Length > 0);
                if (flag)
                {
                    this.SubPrime = new BigNumber(1, parameters.Q);
                }
                flag = (parameters.G != null && parameters.G.Length > 0);
                if (flag)
                {
                    this.Generator = new BigNumber(1, parameters.G);
                }
                flag = (parameters.Y != null && parameters.Y.Length > 0);
                if (flag)
                {
                    this.PublicValue = new BigNumber(1, parameters.Y);
                }
                flag = (parameters.X != null && parameters.X.Length > 0);
                if (flag)
                {
                    this.PrivateValue = new BigNumber(1, parameters.X);
                }
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            this.BuildDsaKeys(options);
        }
    }
}
