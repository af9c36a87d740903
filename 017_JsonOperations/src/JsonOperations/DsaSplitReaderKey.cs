/*
 * Builds a DSA key from two PacketBuffers: prime, subprime, generator and public value come
 * length-prefixed from the first, the private value from the second. Any read failure, such as
 * EnsureReadable's short-packet error, is replaced by the decoding message.
 */
using System;
namespace JsonOperations
{
    internal sealed class DsaSplitReaderKey : DsaKeyBase
    {
        public DsaSplitReaderKey(PacketBuffer publicPacket, PacketBuffer privatePacket, string options)
        {
            try
            {
                this.Prime = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.SubPrime = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.Generator = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.PublicValue = new BigNumber(1, publicPacket.ReadLengthPrefixedBytes());
                this.PrivateValue = new BigNumber(1, privatePacket.ReadLengthPrefixedBytes());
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
