/*
 * Builds an RSA key from two positioned PacketBuffers: public exponent and modulus,
 * length-prefixed, come from the first; private exponent, both primes and the coefficient from the
 * second. ExponentP and ExponentQ are not read, so BuildRsaKeys computes them, and any read
 * failure becomes the decoding error.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class RsaSplitReaderKey : RsaKeyBase
    {
        public RsaSplitReaderKey(PacketBuffer publicPacket, PacketBuffer privatePacket, string options)
        {
            try
            {
                this.PublicExponent = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.Modulus = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.PrivateExponent = new BigNumber(1, privatePacket.ReadLengthPrefixedBytes());
                this.PrimeP = new BigNumber(1, privatePacket.ReadLengthPrefixedBytes());
                this.PrimeQ = new BigNumber(1, privatePacket.ReadLengthPrefixedBytes());
                this.Coefficient = new BigNumber(1, privatePacket.ReadLengthPrefixedBytes());
            }
            catch (Exception ex)
            {
                string str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            this.BuildRsaKeys(options);
        }
    }
}
