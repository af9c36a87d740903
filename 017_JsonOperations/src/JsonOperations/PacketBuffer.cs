/*
 * A growable byte buffer with a Position for reading and writing and a Limit marking the end of
 * valid data. Writes grow the array when needed and advance both Position and Limit, while
 * sequential reads advance only Position and are bounded by Limit. Fixed-size integers go through
 * the Codec that the constructor gets from the virtual CreateCodec, so a subclass chooses the byte
 * conversion. Methods ending in At work at an explicit index and leave Position and Limit alone.
 * The key readers use it to pull length-prefixed and bit-count-prefixed values in order.
 */
using System;

namespace JsonOperations
{
    internal class PacketBuffer
    {
        protected internal byte[] Buffer = ConnectionBase.f;
        protected internal int Limit = 0;
        protected internal int Position = 0;
        protected internal IntegerCodec Codec = null;

        internal PacketBuffer()
        {
            // CreateCodec is virtual and runs here in the base constructor, so an override takes
            // effect before any data is set.
            this.Codec = this.CreateCodec();
        }

        internal PacketBuffer(byte[] data, int offset, int length) : this()
        {
            this.SetData(data, offset, length);
        }

        internal PacketBuffer(byte[] data) : this(data, 0, data.Length)
        {
        }

        internal PacketBuffer(int capacity) : this(new byte[capacity])
        {
            // SetData has already set Limit to the full capacity; resetting it to 0 leaves an
            // empty buffer with room for capacity bytes, so capacity 64 takes 64 bytes of writes
            // before EnsureCapacity grows it.
            this.Limit = 0;
        }

        protected internal virtual IntegerCodec CreateCodec()
        {
            IntegerCodec converter = new ManagedIntegerCodec();
            return converter;
        }

        /// <summary>
        /// Keeps a reference to data and marks all of it valid; Position is not reset, so a reused
        /// buffer keeps reading from its old offset.
        /// </summary>
        public void SetData(byte[] data)
        {
            this.Buffer = data;
            this.Limit = data.Length;
        }

        public void SetData(byte[] data, int offset, int length)
        {
            // A whole-array range is kept by reference without calling ByteUtilities.F; any other
            // range is passed through F first.
            bool flag = offset == 0 && length == data.Length;
            if (flag)
            {
                this.SetData(data);
            }
            else
            {
                this.SetData(ByteUtilities.F(data, offset, length));
            }
        }

        /// <summary>
        /// This method and the At methods below address Buffer by absolute index, ignore Position
        /// and do not check Limit.
        /// </summary>
        public byte PeekByte(int index)
        {
            byte value = this.Buffer[index];
            return value;
        }

        public void WriteUInt16At(int index, long value)
        {
            this.Codec.EncodeInteger(value, this.Buffer, index, 2);
        }

        public int ReadUInt16At(int index)
        {
            // The cast through ushort keeps the value unsigned: 0xFFFF reads back as 65535.
            int result = (int)((ushort)this.Codec.DecodeInteger(this.Buffer, index, 2));
            return result;
        }

        public void WriteUInt32At(int index, long value)
        {
            this.Codec.EncodeInteger(value, this.Buffer, index, 4);
        }

        public void WriteUInt24At(int index, int value)
        {
            this.Codec.EncodeInteger(value, this.Buffer, index, 3);
        }

        public int ReadUInt24At(int index)
        {
            int result = (int)this.Codec.DecodeInteger(this.Buffer, index, 3);
            return result;
        }

        public byte[] ReadBytesAt(int index, int length)
        {
            byte[] array = ByteUtilities.F(this.Buffer, index, length);
            return array;
        }

        public virtual int GetLimit()
        {
            int length = this.Limit;
            return length;
        }

        public virtual void CopyTo(int index, int length, byte[] destination, int destinationIndex)
        {
            // Copies at most what lies between index and Limit and what fits after
            // destinationIndex: Limit 20, index 15, length 10 and an 8-byte destination at 2 give
            // min(5, 10) = 5, then min(6, 5) = 5.
            length = System.Math.Min(this.Limit - index, length);
            length = System.Math.Min(destination.Length - destinationIndex, length);
            ArrayCopier.q(this.Buffer, index, destination, destinationIndex, length);
        }

        public int GetPosition()
        {
            int position = this.Position;
            return position;
        }

        public void SetPosition(int position)
        {
            this.Position = position;
        }

        public void Clear()
        {
            // Empties the buffer and puts back the initial array, whereas Rewind only moves
            // Position.
            this.Buffer = ConnectionBase.f;
            this.Position = 0;
            this.Limit = 0;
        }

        public void Rewind()
        {
            this.Position = 0;
        }

        public int GetRemaining()
        {
            int result = this.GetLimit() - this.GetPosition();
            return result;
        }

        public virtual byte[] ToArray()
        {
            byte[] result;
            // When Limit fills the array, the array itself is returned and later writes show in
            // it; otherwise the first Limit bytes go through ByteUtilities.F.
            bool flag = this.Limit == this.Buffer.Length;
            if (flag)
            {
                result = this.Buffer;
            }
            else
            {
                result = ByteUtilities.F(this.Buffer, 0, this.Limit);
            }
            return result;
        }

        public byte[] GetBuffer()
        {
            byte[] result = this.Buffer;
            return result;
        }

        public byte[] GetBytesFrom(int index)
        {
            byte[] result = ByteUtilities.F(this.Buffer, index, this.Limit - index);
            return result;
        }

        protected internal void EnsureCapacity(int count)
        {
            // Grows only by the shortfall: Position 10, count 8 and a 12-byte array give num 6 and
            // an 18-byte array, and the first Position bytes are passed to ArrayCopier.q with the
            // new array.
            int num = this.Position + count - this.Buffer.Length;
            bool flag = num > 0;
            if (flag)
            {
                byte[] array = new byte[this.Buffer.Length + num];
                ArrayCopier.q(this.Buffer, 0, array, 0, this.Position);
                this.Buffer = array;
            }
        }

        public void WriteBytes(byte[] data)
        {
            this.WriteRange(data, 0, data.Length);
        }

        public void WriteRange(byte[] data, int offset, int length)
        {
            // Capacity is reserved first so the copy at Position stays inside the array; Position
            // and Limit then both move by length, which keeps them equal while writing at the end.
            this.EnsureCapacity(length);
            ArrayCopier.q(data, offset, this.Buffer, this.Position, length);
            this.Position += length;
            this.Limit += length;
        }

        /// <summary>
        /// Writes up to the first zero byte, then a single zero terminator, since an embedded
        /// zero already ends the string.
        /// </summary>
        public void WriteCString(string text)
        {
            // For bytes 41 00 42, i stops at 1, so one byte plus the terminator is written.
            byte[] array = ByteUtilities.iT(text);
            int i;
            for (i = 0; i < array.Length; i++)
            {
                bool flag = array[i] == 0;
                if (flag)
                {
                    break;
                }
            }
            this.WriteRange(array, 0, i);
            this.WriteIntAsByte(0);
        }

        public void WriteIntAsByte(int value)
        {
            this.WriteByte((byte)value);
        }

        public void WriteByte(byte value)
        {
            this.EnsureCapacity(1);
            this.Buffer[this.Position++] = value;
            this.Limit++;
        }

        public void WriteUInt16(int value)
        {
            this.WriteInteger((long)value, 2);
        }

        public void WriteInt16(short value)
        {
            // The short is widened with its sign, so -1 reaches the codec as -1L.
            this.WriteInteger((long)((int)value), 2);
        }

        public void WriteUInt24(int value)
        {
            this.WriteInteger((long)value, 3);
        }

        public void WriteUInt32(int value)
        {
            this.WriteInteger((long)value, 4);
        }

        public void WriteInt32(long value)
        {
            this.WriteInteger(value, 4);
        }

        public void WriteUInt64(long value)
        {
            this.WriteInteger(value, 8);
        }

        /// <summary>
        /// Shared by every sized write: reserve, encode at Position through the Codec, then advance
        /// Position and Limit together.
        /// </summary>
        private void WriteInteger(long value, int size)
        {
            this.EnsureCapacity(size);
            this.Codec.EncodeInteger(value, this.Buffer, this.Position, size);
            this.Position += size;
            this.Limit += size;
        }

        public virtual void WriteLengthPrefixed(byte[] data)
        {
            this.WriteLengthPrefixed(data, 0, data.Length);
        }

        public void WriteLengthPrefixed(byte[] data, int offset, int length)
        {
            // Reserves prefix and body at once so at most one grow happens; the 4-byte prefix
            // holds length, not the array size, so offset 2 and length 5 write prefix 5 and five
            // bytes.
            this.EnsureCapacity(length + 4);
            this.WriteUInt32(length);
            this.WriteRange(data, offset, length);
        }

        public void WritePadding(int count)
        {
            this.EnsureCapacity(count);
            // The count bytes at Position are handed to ByteEncoding.S and counted as written.
            ByteEncoding.S(this.Buffer, this.Position, count);
            this.Position += count;
            this.Limit += count;
        }

        protected internal void EnsureReadable(int count)
        {
            // Limit 10, Position 8 and count 4 give 12 > 10, so the read is refused before
            // Position moves.
            bool flag = this.Position + count > this.Limit;
            if (flag)
            {
                throw new ConnectionException(0, "Packet too short.");
            }
        }

        public int ReadInto(byte[] destination, int offset, int count)
        {
            // Clamps to what is left and returns the count actually read, so callers that need an
            // exact amount use ReadExactBytes.
            count = System.Math.Min(this.Limit - this.Position, count);
            ArrayCopier.q(this.Buffer, this.Position, destination, offset, count);
            this.Position += count;
            int result = count;
            return result;
        }

        public byte[] ReadExactBytes(int count)
        {
            // The check comes first, so the clamp in ReadInto never shortens this read.
            this.EnsureReadable(count);
            byte[] array = new byte[count];
            this.ReadInto(array, 0, count);
            byte[] result = array;
            return result;
        }

        public byte[] ReadRemaining()
        {
            byte[] result = this.ReadExactBytes(this.Limit - this.Position);
            return result;
        }

        public string ReadCString()
        {
            int num = 0;
            num = this.Position;
            // Scans from Position for a zero byte or Limit: with "ab", a zero and "c" at Position
            // 0 the scan stops at 2, two bytes go to ByteUtilities.D, and Position moves to 3,
            // past the terminator.
            while (num < this.Limit && this.Buffer[num] != 0)
            {
                num++;
            }

            if (!(num <= this.Limit))
            {
                throw new ConnectionException(0, "Could not find null terminator for string.");
            }

            string result = ByteUtilities.D(this.Buffer, this.Position, num - this.Position);

            this.Position = num + 1;
            return result;
        }

        public byte ReadByte()
        {
            this.EnsureReadable(1);
            byte result = this.Buffer[this.Position++];
            return result;
        }

        public long ReadInteger(int size)
        {
            this.EnsureReadable(size);
            // Position moves only after EnsureReadable has passed, so a short buffer leaves it
            // where it was.
            long value = this.Codec.DecodeInteger(this.Buffer, this.Position, size);
            this.Position += size;
            long result = value;
            return result;
        }

        public short ReadInt16()
        {
            short result = (short)this.ReadInteger(2);
            return result;
        }

        public int ReadUInt24()
        {
            int result = (int)this.ReadInteger(3);
            return result;
        }

        public int ReadUInt32()
        {
            int result = (int)this.ReadInteger(4);
            return result;
        }

        public long ReadUInt64()
        {
            long result = this.ReadInteger(8);
            return result;
        }

        public string ReadLengthPrefixedString()
        {
            string text = ByteUtilities.@if(this.ReadLengthPrefixedBytes());
            return text;
        }

        public virtual byte[] ReadLengthPrefixedBytes()
        {
            // A 4-byte count followed by that many bytes; the key readers call this repeatedly to
            // walk their fields in order.
            byte[] result = this.ReadExactBytes(this.ReadUInt32());
            return result;
        }

        public virtual byte[] ReadBitLengthBytes()
        {
            // The 4-byte prefix counts bits and is rounded up to whole bytes: 1023 and 1024 give
            // 128, and 1025 gives 129.
            byte[] result = this.ReadExactBytes((this.ReadUInt32() + 7) / 8);
            return result;
        }
    }
}
