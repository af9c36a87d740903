/*
 * Converts a long to and from a byte range of given length; PacketBuffer sends every fixed-size
 * integer through one.
 */
namespace JsonOperations
{
    internal abstract class IntegerCodec
    {
        public abstract void EncodeInteger(long value, byte[] buffer, int offset, int length);
        public abstract long DecodeInteger(byte[] buffer, int offset, int length);
    }
}
