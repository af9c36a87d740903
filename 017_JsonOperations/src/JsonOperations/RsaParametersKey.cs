/*
 * Builds an RSA key from a .NET RSAParameters value, copying Exponent, Modulus, D, P, Q and
 * InverseQ into the matching fields before the shared RSA build.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class RsaParametersKey : RsaKeyBase
    {
        public RsaParametersKey(RSAParameters parameters, string options)
        {
            string str;
            try
            {
                // A null or empty field is skipped and its BigNumber stays null, so public-only
                // parameters yield only a public handle and a missing Modulus makes BuildRsaKeys
                // throw.
                bool flag = parameters.Exponent != null && parameters.Exponent.Length > 0;
                if (flag)
                {
                    this.PublicExponent = new BigNumber(1, parameters.Exponent);
                }
                flag = (parameters.Modulus != null && parameters.Modulus.Length > 0);
                if (flag)
                {
                    this.Modulus = new BigNumber(1, parameters.Modulus);
                }
                flag = (parameters.D != null && parameters.D.Length > 0);
                if (flag)
                {
                    this.PrivateExponent = new BigNumber(1, parameters.D);
                }
                flag = (parameters.P != null && parameters.P.Length > 0);
                if (flag)
                {
                    this.PrimeP = new BigNumber(1, parameters.P);
                }
                flag = (parameters.Q != null && parameters.Q.Length > 0);
                if (flag)
                {
                    this.PrimeQ = new BigNumber(1, parameters.Q);
                }
                // DP and DQ are not read, so ExponentP and ExponentQ are always computed in
                // BuildRsaKeys, even when the parameters carry them.
                flag = (parameters.InverseQ != null && parameters.InverseQ.Length > 0);
                if (flag)
                {
                    this.Coefficient = new BigNumber(1, parameters.InverseQ);
                }
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            this.BuildRsaKeys(options);
        }
    }
}
