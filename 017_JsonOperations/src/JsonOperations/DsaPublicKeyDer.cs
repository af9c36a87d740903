/*
 * Decodes a DSA public key from DER bytes: domain parameters, nested or inline, then the public
 * value, after which the shared DSA build produces only a public handle.
 */
using System;

namespace JsonOperations
{
    internal sealed class DsaPublicKeyDer : DsaKeyBase
    {
        internal DsaPublicKeyDer(byte[] array, string str)
        {
            string str2;
            try
            {
                DerReader reader = new DerReader(array);
                DerReader paramReader = reader;
                byte[] array2 = null;
                try
                {
                    reader.l();
                    array2 = reader.Z();
                }
                catch (Exception ex)
                {
                    str2 = "Error decoding key: password was incorrect.";
                    throw new ConnectionException(280, str2);
                }
                // As in the private-key reader, a set 16 bit in k() moves parameter reading into a
                // nested reader after one RR() result is discarded.
                bool flag = (reader.k() & 16) == 16;
                if (flag)
                {
                    DerReader innerReader = new DerReader(array2);
                    innerReader.RR();
                    paramReader = new DerReader(innerReader.Z());
                    array2 = paramReader.Z();
                }
                flag = (paramReader.k() & 2) == 2;
                if (!flag)
                {
                    str2 = "Unknown ASN.1 format for DSA key.";
                    throw new ConnectionException(280, str2);
                }
                this.Prime = new BigNumber(1, array2);
                this.SubPrime = new BigNumber(1, paramReader.Z());
                this.Generator = new BigNumber(1, paramReader.Z());
                array2 = reader.Z();
                // With both bits of 3 in k(), the first byte is set aside and a new reader starts
                // over ByteUtilities.F of the rest: for a 10-byte element that is offset 1 and
                // length 9.
                flag = (reader.k() & 3) == 3;
                if (flag)
                {
                    int num = (int)array2[0];
                    reader = new DerReader(ByteUtilities.F(array2, 1, array2.Length - 1));
                    array2 = reader.Z();
                }
                flag = (reader.k() & 2) == 2;
                if (!flag)
                {
                    str2 = "Unknown ASN.1 format for DSA key.";
                    throw new ConnectionException(280, str2);
                }
                this.PublicValue = new BigNumber(1, array2);
            }
            catch (Exception ex)
            {
                // The format errors thrown inside the try are caught here as well and replaced by
                // this message.
                str2 = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str2);
            }
            this.BuildDsaKeys(str);
        }
    }
}
