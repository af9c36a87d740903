/*
 * Codec used by UnsafePacketBuffer; both directions delegate to ByteUtilities.pD and FC with the
 * same buffer, offset and length.
 */
namespace JsonOperations
{
    internal sealed class UnsafeIntegerCodec : IntegerCodec
    {
        public override void EncodeInteger(long value, byte[] buffer, int offset, int length)
        {
            ByteUtilities.pD(value, buffer, offset, length);
        }

        public override long DecodeInteger(byte[] buffer, int offset, int length)
        {
            long result = ByteUtilities.FC(buffer, offset, length);
            return result;
        }
    }
}
