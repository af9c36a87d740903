/*
 * Decodes RSA DER data in which an optional wrapper and an element with an extra leading byte may
 * come before the integers; only the modulus and public exponent are read, so BuildRsaKeys builds
 * a public handle and PrivateKey stays null.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class RsaPkcs8PrivateKey : RsaKeyBase
    {
        public RsaPkcs8PrivateKey(byte[] keyData, string options)
        {
            DerReader reader = new DerReader(keyData);
            byte[] array = null;
            string str;
            try
            {
                reader.l();
                array = reader.Z();
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            bool flag = (reader.k() & 16) == 16;
            if (flag)
            {
                DerReader innerReader = new DerReader(array);
                innerReader.RR();
                innerReader.RO();
                array = reader.Z();
            }
            // With both bits of 3 in k(), the first byte is set aside and a new reader restarts
            // after it with l() before the modulus is read.
            flag = (reader.k() & 3) == 3;
            if (flag)
            {
                int num = (int)array[0];
                reader = new DerReader(ByteUtilities.F(array, 1, array.Length - 1));
                reader.l();
                array = reader.Z();
            }
            // Unlike the inner checks of the DSA readers, this throw is outside a try and keeps
            // its message.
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
