/*
 * Reads a DSA key from a byte blob. Two leading 4-byte integers are skipped, then five values with
 * bit-count prefixes fill prime, generator, subprime, public value and private value in that
 * order, and the shared DSA build runs.
 */
using System;
namespace JsonOperations
{
    internal sealed class DsaBlobKey : DsaKeyBase
    {
        public DsaBlobKey(byte[] keyData, string options)
        {
            PacketBuffer buffer = new PacketBuffer(keyData);
            try
            {
                buffer.ReadUInt32();
                buffer.ReadUInt32();
                this.Prime = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.Generator = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.SubPrime = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.PublicValue = new BigNumber(1, buffer.ReadBitLengthBytes());
                this.PrivateValue = new BigNumber(1, buffer.ReadBitLengthBytes());
            }
            catch (Exception ex)
            {
                string str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            // Outside the try, so BuildDsaKeys reports its own messages instead of the decoding
            // one.
            this.BuildDsaKeys(options);
        }
    }
}
