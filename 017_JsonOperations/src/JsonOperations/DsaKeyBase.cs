/*
 * Base for DSA keys: subclass constructors fill the five number fields from their input format and
 * then call BuildDsaKeys, which checks them and turns them into provider key handles. KeySize
 * reports the value of Prime.B(), or 0 without a prime.
 */
using System;
namespace JsonOperations
{
    internal abstract class DsaKeyBase : AsymmetricKeyBase
    {
        protected internal BigNumber PrivateValue = null;
        protected internal BigNumber Prime = null;
        protected internal BigNumber SubPrime = null;
        protected internal BigNumber Generator = null;
        protected internal BigNumber PublicValue = null;

        protected internal DsaKeyBase()
        {
            this.KeyKind = 2;
        }

        protected internal void BuildDsaKeys(string options)
        {
            string str2;
            bool flag;
            CryptoProvider provider;
            // Checks run in a fixed order: all three domain parameters first, then at least one of
            // the public and private values; each failure throws code 280 with its own message.
            bool flag2 = this.Prime == null || this.SubPrime == null || this.Generator == null;
            if (!flag2)
            {
                flag = (this.PublicValue == null && this.PrivateValue == null);
                if (!flag)
                {
                    flag = (this.PublicValue != null);
                    // For a private-only key the public value is computed here from Generator,
                    // PrivateValue and Prime and then used for PublicKey; this step is outside the
                    // try, so an error from it is not rewrapped.
                    if (!flag)
                    {
                        this.PublicValue = this.Generator.S(this.PrivateValue, this.Prime);
                    }
                    try
                    {
                        provider = AsymmetricKeyBase.CreateProvider("DSA", options);
                        flag = (this.PublicValue != null);
                        if (flag)
                        {
                            this.PublicKey = provider.Xb(new DsaPublicParams(this.PublicValue, this.Prime, this.SubPrime, this.Generator));
                        }
                        flag = (this.PrivateValue != null);
                        // Public-only input stops here with PrivateKey left null.
                        if (!flag)
                        {
                            return;
                        }
                        this.PrivateKey = provider.Xh(new DsaPrivateParams(this.PrivateValue, this.Prime, this.SubPrime, this.Generator));
                        return;
                    }
                    catch (Exception ex)
                    {
                        // Any exception from creating the provider or building either handle
                        // becomes this single validation error.
                        str2 = "Could not validate DSA key data.";
                        throw new ConnectionException(280, str2);
                    }
                }
                str2 = "DSA key data contained no public or private values.";
                throw new ConnectionException(280, str2);
            }
            str2 = "DSA key data is missing one or more parameters.";
            throw new ConnectionException(280, str2);
        }

        public override int KeySize()
        {
            int bitLength = (this.Prime != null) ? this.Prime.B() : 0;
            return bitLength;
        }
    }
}
