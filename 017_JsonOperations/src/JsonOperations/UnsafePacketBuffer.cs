/*
 * A PacketBuffer whose only change is the codec: CreateCodec, called from the base constructor,
 * returns an UnsafeIntegerCodec, so every integer read and write goes through it.
 */
namespace JsonOperations
{
    internal sealed class UnsafePacketBuffer : PacketBuffer
    {
        internal UnsafePacketBuffer()
        {
        }

        internal UnsafePacketBuffer(byte[] data, int offset, int length) : this()
        {
            this.SetData(data, offset, length);
        }

        internal UnsafePacketBuffer(byte[] data) : this(data, 0, data.Length)
        {
        }

        protected internal override IntegerCodec CreateCodec()
        {
            IntegerCodec converter = new UnsafeIntegerCodec();
            return converter;
        }
    }
}
