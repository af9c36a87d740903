using System;
using System.IO;
using System.Text;

namespace rfo170L {
	/// <summary>
	/// DER reader and writer of the key classes. Reading (new Jtw(bytes)): P enters the SEQUENCE at hand, M gives the
	/// next element's content (y its tag, yy the tag after it), h reads a SEQUENCE as a reader, r an INTEGER as int,
	/// g an OBJECT IDENTIFIER as text (d skips one), o a NULL, U a BIT STRING's bits; e tells the end, k that more is left.
	/// Writing (new Jtw()): b writes content under a tag, xf an OBJECT IDENTIFIER, Z an INTEGER, ye a NULL; yk wraps what
	/// is written in a SEQUENCE and yW gives the bytes.
	/// </summary>
	internal class Jtw {
		private byte[] data;
		private int position;
		private int end;
		private int tag = -1;
		private MemoryStream output;

		public Jtw() { output = new MemoryStream(); }
		public Jtw(byte[] data) { this.data = data ?? new byte[0]; end = this.data.Length; }

		public int y() { return tag; }
		public bool e() { return position >= end; }
		public bool k() { return position < end; }
		public int yy() { return position < end ? data[position] : -1; }

		private int Header(out int length) {
			// Only single-byte tags are read: the tag byte and the first length byte are required.
			if (position + 2 > end) throw new JYJ(280, "Truncated ASN.1 data.");
			tag = data[position++];
			length = data[position++];
			// In the long form, the low 7 bits count the length bytes (1 to 4): 0x82 0x01 0x00 is
			// 256.
			if (length >= 0x80) {
				int count = length & 0x7F;
				if (count == 0 || count > 4 || position + count > end) throw new JYJ(280, "Bad ASN.1 length.");
				length = 0;
				for (int i = 0; i < count; i++) length = (length << 8) | data[position++];
			}
			// A negative length means a 4-byte length overflowed int.
			if (length < 0 || position + length > end) throw new JYJ(280, "Truncated ASN.1 data.");
			return position;
		}

		public byte[] M() {
			int length;
			int start = Header(out length);
			position = start + length;
			byte[] content = new byte[length];
			Array.Copy(data, start, content, 0, length);
			return content;
		}

		private byte[] Read(int expected, string name) {
			byte[] content = M();
			// Only the low 5 bits are compared, so a SEQUENCE tag 0x30 matches 0x10.
			if ((tag & 0x1F) != expected) throw new JYJ(280, "ASN.1 " + name + " expected.");
			return content;
		}

		public void P() {
			int length;
			int start = Header(out length);
			if ((tag & 0x1F) != 0x10) throw new JYJ(280, "ASN.1 SEQUENCE expected.");
			// From here, reading is confined to this sequence's content.
			position = start;
			end = start + length;
		}

		public Jtw h() { return new Jtw(Read(0x10, "SEQUENCE")); }
		public int r() { return new Jwt(Read(0x02, "INTEGER")).Value.IntValue; }
		public void o() { Read(0x05, "NULL"); }
		public void d() { g(); }

		public byte[] U() {
			byte[] content = Read(0x03, "BIT STRING");
			if (content.Length == 0) throw new JYJ(280, "ASN.1 BIT STRING expected.");
			// The first content byte is the unused-bits count, and it is dropped.
			byte[] bits = new byte[content.Length - 1];
			Array.Copy(content, 1, bits, 0, bits.Length);
			return bits;
		}

		public string g() {
			byte[] content = Read(0x06, "OBJECT IDENTIFIER");
			StringBuilder text = new StringBuilder();
			long arc = 0;
			for (int i = 0; i < content.Length; i++) {
				arc = (arc << 7) | (uint)(content[i] & 0x7F);
				if ((content[i] & 0x80) != 0) continue;
				// The first number holds two arcs: 0x2A (42) gives "1.2", and 80 or more gives
				// "2." followed by the number minus 80.
				if (text.Length == 0) text.Append(Math.Min(arc / 40, 2)).Append('.').Append(arc - 40 * Math.Min(arc / 40, 2));
				else text.Append('.').Append(arc);
				arc = 0;
			}
			return text.ToString();
		}

		public void b(byte[] content, int tag) {
			output.WriteByte((byte)tag);
			int length = content.Length;
			if (length < 0x80) output.WriteByte((byte)length);
			else {
				// For example, 300 is written as 0x82 0x01 0x2C.
				int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
				output.WriteByte((byte)(0x80 | count));
				for (int i = count - 1; i >= 0; i--) output.WriteByte((byte)(length >> (8 * i)));
			}
			output.Write(content, 0, length);
		}

		public void xf(string oid) {
			string[] parts = oid.Split('.');
			MemoryStream content = new MemoryStream();
			for (int i = 1; i < parts.Length; i++) {
				// The first two arcs share one number (40 × first + second).
				long arc = i == 1 ? 40 * long.Parse(parts[0]) + long.Parse(parts[1]) : long.Parse(parts[i]);
				int count = 1;
				for (long rest = arc >> 7; rest > 0; rest >>= 7) count++;
				// Base 128, most significant group first, with the high bit set on all but the
				// last byte: 840 is 0x86 0x48.
				for (int j = count - 1; j >= 0; j--) content.WriteByte((byte)(((arc >> (7 * j)) & 0x7F) | (j > 0 ? 0x80 : 0)));
			}
			b(content.ToArray(), 0x06);
		}

		public void Z(int value) { b(Jwt.f(value).t(), 0x02); }
		public void ye() { b(new byte[0], 0x05); }

		public void yk() {
			// Everything written so far becomes one SEQUENCE; later writes follow it.
			byte[] content = output.ToArray();
			output = new MemoryStream();
			b(content, 0x30);
		}

		public byte[] yW() { return output.ToArray(); }
	}
}
