/*
 * Base for RSA keys: subclass constructors fill the BigNumber fields from their input format, then
 * call BuildRsaKeys, which checks them, fills in missing values and builds provider handles.
 * KeySize reports Modulus.B(), or 0 without a modulus.
 */
using System;
using System.Security.Cryptography;
namespace JsonOperations
{
    internal abstract class RsaKeyBase : AsymmetricKeyBase
    {
        protected internal BigNumber Modulus = null;
        protected internal BigNumber PublicExponent = null;
        protected internal BigNumber PrivateExponent = null;
        protected internal BigNumber PrimeP = null;
        protected internal BigNumber PrimeQ = null;
        protected internal BigNumber ExponentP = null;
        protected internal BigNumber ExponentQ = null;
        protected internal BigNumber Coefficient = null;

        protected internal RsaKeyBase()
        {
            this.KeyKind = 1;
        }

        protected internal void BuildRsaKeys(string options)
        {
            string str2;
            CryptoProvider provider;
            bool flag = this.Modulus == null;
            if (!flag)
            {
                // The modulus is required first, then at least one exponent; each missing piece
                // throws code 280 with its own message.
                bool flag2 = this.PublicExponent != null || this.PrivateExponent != null;
                if (!flag2)
                {
                    str2 = "RSA key data contained no public or private values.";
                    throw new ConnectionException(280, str2);
                }
                try
                {
                    provider = AsymmetricKeyBase.CreateProvider("RSA", options);
                    // The public handle needs only modulus and public exponent, so a key that has
                    // both exponents gets both handles.
                    flag2 = this.PublicExponent != null;
                    if (flag2)
                    {
                        this.PublicKey = provider.Xb(new RsaPublicParams(this.Modulus, this.PublicExponent));
                    }
                    flag2 = this.PrivateExponent != null;
                    if (flag2)
                    {
                        // The full private form needs the public exponent and both primes; with
                        // any of them missing, only modulus and private exponent go to
                        // RsaPrivateExponentParams.
                        flag2 = this.PublicExponent == null || this.PrimeP == null || this.PrimeQ == null;
                        if (!flag2)
                        {
                            // ExponentP, ExponentQ and Coefficient are computed from the private
                            // exponent and primes through S, R, x and BigNumber.bxg only when
                            // absent, so inputs that omit them, such as the split reader or
                            // RSAParameters, can still reach the full form.
                            flag2 = this.ExponentP != null;
                            if (!flag2)
                            {
                                this.ExponentP = this.PrivateExponent.S(this.PrimeP.R(BigNumber.bxg));
                            }
                            flag2 = this.ExponentQ != null;
                            if (!flag2)
                            {
                                this.ExponentQ = this.PrivateExponent.S(this.PrimeQ.R(BigNumber.bxg));
                            }
                            flag2 = this.Coefficient != null;
                            if (!flag2)
                            {
                                this.Coefficient = this.PrimeQ.x(this.PrimeP);
                            }
                            this.PrivateKey = provider.Xh(new RsaPrivateParams(this.Modulus, this.PublicExponent, this.PrivateExponent, this.PrimeP, this.PrimeQ, this.ExponentP, this.ExponentQ, this.Coefficient));
                        }
                        else
                        {
                            this.PrivateKey = provider.Xh(new RsaPrivateExponentParams(this.Modulus, this.PrivateExponent));
                        }
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Unlike the DSA build, the derivations above run inside the try, so their
                    // failures also become this validation error.
                    str2 = "Could not validate RSA key data.";
                    throw new ConnectionException(280, str2);
                }
            }
            str2 = "RSA key data contained no modulus.";
            throw new ConnectionException(280, str2);
        }

        public override int KeySize()
        {
            int bitLength = (this.Modulus != null) ? this.Modulus.B() : 0;
            return bitLength;
        }
    }
}
