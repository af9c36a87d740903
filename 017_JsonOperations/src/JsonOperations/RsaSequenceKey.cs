/*
 * Reads an RSA private key from a byte blob: one 4-byte integer is skipped, then six
 * bit-count-prefixed values arrive as public exponent, private exponent, modulus, coefficient,
 * second prime and first prime. ExponentP and ExponentQ are left for BuildRsaKeys to compute.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class RsaSequenceKey : RsaKeyBase
    {
        public RsaSequenceKey(byte[] keyData, string options)
        {
            try
            {
                PacketBuffer buffer = new PacketBuffer(keyData);
                buffer.ReadUInt32();
                this.PublicExponent = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.PrivateExponent = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.Modulus = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.Coefficient = new BigNumber(1, buffer.ReadBitLengthBytes());
                // PrimeQ is read before PrimeP in this layout.
                this.PrimeQ = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.PrimeP = new BigNumber(1, buffer.ReadBitLengthBytes());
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
