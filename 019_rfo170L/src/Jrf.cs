/*
 * Growable byte buffer that serves both for building and for parsing records. Data lives in cys,
 * of which the first cyt bytes are valid, and a single cursor a is shared by reads and writes.
 * Writes grow the array through b(count), then advance both a and cyt. Reads check availability
 * with Qk, then advance only a. Fixed-width integers go through the codec W, which the virtual uW
 * picks, so subclasses can change the byte encoding. Strings are either NUL-terminated (l and v)
 * or carry a 4-byte length prefix (h and NN). Because there is one cursor, callers must reset it
 * with x or d before reading back what they wrote.
 */
using System;

namespace rfo170L
{
  internal class Jrf
    {
        /// <summary>
        /// Codec picked by uW when the object is built. Every fixed-width read and write, absolute
        /// or at the cursor, passes through it.
        /// </summary>
        protected internal JrN W = null;
		/// <summary>
		/// Backing array. It may be longer than the valid data, which ends at cyt.
		/// </summary>
		protected internal byte[] cys = Jtt.J;
		protected internal int cyt = 0;
		/// <summary>
		/// Shared read/write cursor, counted from the start of cys.
		/// </summary>
		protected internal int a = 0;
		internal Jrf()
		{
			// uW is virtual and runs here, before any subclass constructor body. Overrides such as
			// Jrl's must not depend on subclass fields.
			this.W = this.uW();
		}
		internal Jrf(byte[] data, int offset, int length) : this()
		{
			this.i(data, offset, length);
		}
		internal Jrf(byte[] data) : this(data, 0, data.Length)
		{
		}
		internal Jrf(int size) : this(new byte[size])
		{
			// The size constructor only preallocates: f set cyt to the array length, and this
			// resets it so the buffer starts empty for appending.
			this.cyt = 0;
		}
		protected internal virtual JrN uW()
		{
			JrN result = new JrZ();
			return result;
		}
		public void f(byte[] data)
		{
			this.cys = data;
			this.cyt = data.Length;
		}
		public void i(byte[] data, int offset, int length)
		{
			// A whole array becomes the backing store directly, so later writes through this
			// buffer show in the caller's array. A sub-range first goes through JYo.b.
			if (offset == 0 && length == data.Length)
			{
				this.f(data);
				return;
			}
			this.f(JYo.b(data, offset, length));
		}
		public byte i(int index)
		{
			byte result = this.cys[index];
			return result;
		}
		/// <summary>
		/// The absolute-index accessors r, y, q, x and e use widths of 2, 4 and 3 bytes. They leave
		/// a and cyt unchanged and never grow the array.
		/// </summary>
		public void r(int index, long value)
		{
            this.W.KO(value, this.cys, index, 2);
		}
		public int y(int index)
		{
			// The 2-byte value is cast to short, so it comes back sign-extended: a stored 0xFFFF
			// reads as -1.
			int result = (short)this.W.OY(this.cys, index, 2);
			return result;
		}
		public void q(int index, long value)
		{
            this.W.KO(value, this.cys, index, 4);
		}
		public void x(int index, int value)
		{
            this.W.KO((long)value, this.cys, index, 3);
		}
		public int e(int index)
		{
			int result = (int)this.W.OY(this.cys, index, 3);
			return result;
		}
		public byte[] e(int index, int length)
		{
			byte[] result = JYo.b(this.cys, index, length);
			return result;
		}
		public virtual int k()
		{
			int result = this.cyt;
			return result;
		}
		public virtual void t(int index, int length, byte[] destination, int destinationOffset)
		{
			// The length is clipped both to the valid data after index and to the room left in
			// destination. For example, cyt 10, index 6, request 8 and 3 bytes of room copy 3
			// bytes.
			length = Math.Min(this.cyt - index, length);
			length = Math.Min(destination.Length - destinationOffset, length);
			JaN.s(this.cys, index, destination, destinationOffset, length);
		}
		public int N()
		{
			int result = this.a;
			return result;
		}
		public void d(int position)
		{
			this.a = position;
		}
		public void s()
		{
			this.cys = Jtt.J;
			this.a = (this.cyt = 0);
		}
		public void x()
		{
			this.a = 0;
		}
		/// <summary>
		/// Bytes left to read: the valid length minus the cursor.
		/// </summary>
		public int i()
		{
			int result = this.k() - this.N();
			return result;
		}
		public virtual byte[] c()
		{
			// Returns the backing array itself when it holds exactly cyt bytes. Otherwise it
			// returns JYo.b's result for the first cyt bytes.
			if (this.cyt == this.cys.Length)
			{
				byte[] buffer = this.cys;
				return buffer;
			}
			byte[] result = JYo.b(this.cys, 0, this.cyt);
			return result;
		}
		public byte[] P()
		{
			byte[] result = this.cys;
			return result;
		}
		public byte[] N(int index)
		{
			byte[] result = JYo.b(this.cys, index, this.cyt - index);
			return result;
		}
		protected internal void b(int count)
		{
			// Grows only by the shortfall. With length 10, a 8 and count 5, missing is 3 and a
			// 13-byte array is made. Only the first a bytes are carried across.
			int missing = this.a + count - this.cys.Length;
			if (missing > 0)
			{
				byte[] array = new byte[this.cys.Length + missing];
				JaN.s(this.cys, 0, array, 0, this.a);
				this.cys = array;
			}
		}
		public void k(byte[] data)
		{
			this.b(data, 0, data.Length);
		}
		public void b(byte[] data, int offset, int length)
		{
			// Writes at the cursor and adds length to cyt, so every write counts as an append to
			// the valid length.
			this.b(length);
			JaN.s(data, offset, this.cys, this.a, length);
			this.a += length;
			this.cyt += length;
		}
        public void l(string value)
        {
            byte[] array = JYo.he(value);
            int num = 0;
            while (num < array.Length && array[num] != 0)
            {
                num++;
            }
            this.b(array, 0, num < array.Length ? num + 1 : num);
            // The string is cut after its first NUL, which then ends it. A terminator is added only
            // when the encoded text had none.
            if (num == array.Length)
            {
                this.r(0);
            }
        }
        public void r(int value)
        {
            this.s((byte)value);
        }
        public void s(byte value)
        {
            this.b(1);
            byte[] buffer = this.cys;

            int index;
            // The byte goes at the old cursor, then a and cyt each grow by one.
            this.a = (index = this.a) + 1;
            buffer[index] = value;
            this.cyt++;
        }
        public void Z(int value)
        {
            this.o(value, 2);
        }
        public void Qf(short value)
        {
            this.o(value, 2);
        }
        public void Qi(int value)
        {
            this.o(value, 3);
        }
        public void Qy(int value)
        {
            this.o(value, 4);
        }
        public void Qe(long value)
        {
            this.o(value, 4);
        }
        public void Qd(long value)
        {
            this.o(value, 8);
        }
        /// <summary>
        /// Common writer for all fixed widths: ensure room, encode through W at the cursor, then
        /// advance a and cyt. Z and Qf write 2 bytes, Qi writes 3, Qy and Qe write 4, and Qd writes
        /// 8.
        /// </summary>
        private void o(long value, int size)
        {
            this.b(size);
            this.W.KO(value, this.cys, this.a, size);
            this.a += size;
            this.cyt += size;
        }
        public virtual void QN(byte[] data)
        {
            this.h(data, 0, data.Length);
        }
        public void h(byte[] data, int offset, int length)
        {
            // Room for the prefix and the payload is reserved up front. The 4-byte length precedes
            // the bytes, which is the layout NN reads back.
            this.b(length + 4);
            this.Qy(length);
            this.b(data, offset, length);
        }
        public void Qb(int count)
        {
            this.b(count);
            JHc.f(this.cys, this.a, count);
            this.a += count;
            this.cyt += count;
        }
        protected internal void Qk(int count)
        {
            // Guards every read that must be complete. For example, with a 6, cyt 8 and count 4,
            // it throws "Packet too short."
            if (this.a + count > this.cyt)
            {
                throw new JYJ(0, "Packet too short.");
            }
        }
        public int f(byte[] destination, int offset, int length)
        {
            // Unlike Ql, this clips to what remains and returns the count copied, so a short read
            // is not an error here.
            length = Math.Min(this.cyt - this.a, length);
            JaN.s(this.cys, this.a, destination, offset, length);
            this.a += length;
            int result = length;
            return result;
        }
        public byte[] Ql(int count)
        {
            this.Qk(count);
            byte[] array = new byte[count];
            this.f(array, 0, count);
            byte[] result = array;
            return result;
        }
        public byte[] f()
        {
            // Takes everything left. An exhausted buffer yields an empty array.
            byte[] result = this.Ql(this.cyt - this.a);
            return result;
        }
        public string v()
        {
            int i = 0;
            // Scans from the cursor for a zero byte within the valid data. When none is found, i
            // stops at cyt, the rest becomes the string, and a ends one past cyt.
            for (i = this.a; i < this.cyt && this.cys[i] != 0; i++)
            {
            }
            if (i > this.cyt)
            {
                string text = "Could not find null terminator for string.";
                throw new JYJ(0, text);
            }
            string text2 = JYo.d(this.cys, this.a, i - this.a);
            // Steps past the terminator, so the next read starts after it.
            this.a = i + 1;
            string result = text2;
            return result;
        }
		public byte J()
		{
			this.Qk(1);
			byte[] buffer = this.cys;

		  int index;
		  this.a = (index = this.a) + 1;
          byte value = buffer[index];
		  return value;
		}
		public long Qr(int size)
		{
			// All cursor-based integer reads funnel here: check that size bytes remain, decode
			// through W, advance. d, g, r and Z read 2, 3, 4 and 8 bytes.
			this.Qk(size);
			long num = this.W.OY(this.cys, this.a, size);
			this.a += size;
			long result = num;
			return result;
		}
		public short d()
		{
			short result = (short)this.Qr(2);
			return result;
		}
		public int g()
		{
			int result = (int)this.Qr(3);
			return result;
		}
		public int r()
		{
			int result = (int)this.Qr(4);
			return result;
		}
		public long Z()
		{
			long result = this.Qr(8);
			return result;
		}
		public string Nk()
		{
            string text = JYo.hA(this.NN());
			string result = text;
			return result;
		}
		public virtual byte[] NN()
		{
            // A 4-byte count followed by that many bytes. A count larger than the remaining data
            // throws in Qk.
            byte[] array = this.Ql(this.r());
			byte[] result = array;
			return result;
		}
		public virtual byte[] NY()
		{
            // The prefix counts bits, and (bits + 7) / 8 rounds up to whole bytes. For example,
            // 521 bits gives 66 bytes.
            byte[] array = this.Ql((this.r() + 7) / 8);
			byte[] result = array;
			return result;
		}
    }
}
