/*
 * Decodes a DSA private key from DER bytes with DerReader: the three domain parameters come either
 * from a nested element or inline, then the private value, optionally preceded by a public value,
 * and finally the shared DSA build runs.
 */
using System;

namespace JsonOperations
{
    internal sealed class DsaPrivateKeyDer : DsaKeyBase
    {
        internal DsaPrivateKeyDer(byte[] array, string str)
        {
            try
            {
                DerReader reader = new DerReader(array);
                DerReader paramReader = reader;
                try
                {
                    reader.l();
                    int start = reader.N();
                }
                catch (Exception ex)
                {
                    string str2 = "Error decoding key: password was incorrect.";
                    throw new ConnectionException(280, str2);
                }
                byte[] array2 = reader.Z();
                // When k() has the 16 bit, the element is opened with its own reader, one RR()
                // result is discarded, and a reader over the next inner element supplies the three
                // domain parameters; otherwise they come from the outer reader.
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
                    string str2 = "Unknown ASN.1 format for DSA key.";
                    throw new ConnectionException(280, str2);
                }
                this.Prime = new BigNumber(1, array2);
                this.SubPrime = new BigNumber(1, paramReader.Z());
                this.Generator = new BigNumber(1, paramReader.Z());

                array2 = reader.Z();
                // With the 4 bit set, the element is unwrapped once and reading continues inside
                // it.
                flag = (reader.k() & 4) == 4;
                if (flag)
                {
                    reader = new DerReader(array2);
                    array2 = reader.Z();
                }

                flag = (reader.k() & 2) == 2;
                if (!flag)
                {
                    string str2 = "Unknown ASN.1 format for DSA key.";
                    throw new ConnectionException(280, str2);
                }
                // When a() is true the current value is the public value and the private value
                // must follow; otherwise the current value is the private value and PublicValue
                // stays null until BuildDsaKeys derives it.
                flag = reader.a();
                if (flag)
                {
                    this.PublicValue = new BigNumber(1, array2);
                    array2 = reader.Z();
                    flag = (reader.k() & 2) == 2;
                    if (!flag)
                    {
                        string str2 = "Unknown ASN.1 format for DSA key.";
                        throw new ConnectionException(280, str2);
                    }
                }
                this.PrivateValue = new BigNumber(1, array2);
            }
            catch (Exception ex)
            {
                // This catch also takes the format errors thrown inside the try, so every decoding
                // failure here reaches the caller with this one message.
                string str2 = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str2);
            }
            this.BuildDsaKeys(str);
        }
    }
}
