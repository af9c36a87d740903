using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    /// <summary>
    /// Reads an RSA public key from a positioned PacketBuffer as two length-prefixed values, public
    /// exponent first and modulus second; no private value is read, so only PublicKey is built.
    /// </summary>
    internal sealed class RsaPublicKeyDer : RsaKeyBase
    {
        public RsaPublicKeyDer(PacketBuffer packet, string options)
        {
            try
            {
                this.PublicExponent = new BigNumber(1, packet.ReadLengthPrefixedBytes());
                this.Modulus = new BigNumber(1, packet.ReadLengthPrefixedBytes());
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
