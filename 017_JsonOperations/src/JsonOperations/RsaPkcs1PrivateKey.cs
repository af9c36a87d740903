/*
 * Decodes an RSA private key from DER, unwrapping an outer layer when present, then reads eight
 * integers in order: modulus, public exponent, private exponent, both primes, both prime exponents
 * and the coefficient.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class RsaPkcs1PrivateKey : RsaKeyBase
    {
        public RsaPkcs1PrivateKey(byte[] keyData, string options)
        {
            DerReader reader = new DerReader(keyData);
            int start; // Not used.
            string str;
            try
            {
                reader.l();
                start = reader.N();
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            byte[] array = reader.Z();
            // With the 16 bit set in k(), the element is opened and its RR() and RO() results
            // discarded, then the next outer element is read; if k() then has the 4 bit, a new
            // reader starts inside it and repeats the outer l(), N() and Z() steps.
            bool flag = (reader.k() & 16) == 16;
            if (flag)
            {
                DerReader innerReader = new DerReader(array);
                innerReader.RR();
                innerReader.RO();
                array = reader.Z();
                flag = (reader.k() & 4) == 4;
                if (flag)
                {
                    reader = new DerReader(array);
                    reader.l();
                    start = reader.N();
                    array = reader.Z();
                }
            }
            // This check sits outside any try, so its message reaches the caller unchanged.
            flag = (reader.k() & 2) == 2;
            if (!flag)
            {
                str = "Unknown ASN.1 format for RSA key.";
                throw new ConnectionException(280, str);
            }
            try
            {
                this.Modulus = new BigNumber(1, array);
                this.PublicExponent = new BigNumber(1, reader.Z());
                this.PrivateExponent = new BigNumber(1, reader.Z());
                this.PrimeP = new BigNumber(1, reader.Z());
                this.PrimeQ = new BigNumber(1, reader.Z());
                this.ExponentP = new BigNumber(1, reader.Z());
                this.ExponentQ = new BigNumber(1, reader.Z());
                this.Coefficient = new BigNumber(1, reader.Z());
            }
            catch (Exception ex2)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            this.BuildRsaKeys(options);
        }
    }
}
