/*
 * Default codec that PacketBuffer creates; both directions delegate to ByteUtilities with the
 * buffer, offset and length unchanged.
 */
namespace JsonOperations
{
    internal sealed class ManagedIntegerCodec : IntegerCodec
    {
        public override void EncodeInteger(long value, byte[] buffer, int offset, int length)
        {
            ByteUtilities.k(value, buffer, offset, length);
        }

        public override long DecodeInteger(byte[] buffer, int offset, int length)
        {
            long result = ByteUtilities.FF(buffer, offset, length);
            return result;
        }
    }
}
