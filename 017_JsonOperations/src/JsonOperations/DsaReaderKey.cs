/*
 * Reads a DSA public key from a PacketBuffer the caller has positioned: four length-prefixed
 * values, prime, subprime, generator and public value. No private value is read, so only PublicKey
 * is built.
 */
using System;
namespace JsonOperations
{
    internal sealed class DsaReaderKey : DsaKeyBase
    {
        public DsaReaderKey(PacketBuffer packet, string options)
        {
            try
            {
                this.Prime = new BigNumber(1, packet.ReadLengthPrefixedBytes());
                this.SubPrime = new BigNumber(1, packet.ReadLengthPrefixedBytes());
                this.Generator = new BigNumber(1, packet.ReadLengthPrefixedBytes());
                this.PublicValue = new BigNumber(1, packet.ReadLengthPrefixedBytes());
            }
            catch (Exception ex)
            {
                string str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            this.BuildDsaKeys(options);
        }
    }
}
