using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Math;

namespace rfo170L {
	/// <summary>
	/// Big integer of the key classes, handed on to BouncyCastle's BigInteger: w one, cjw zero, f(long) a value;
	/// P add, o subtract, y multiply, v divide, J(m) mod, M(e, m) modular power, d(m) modular inverse, d(c, random)
	/// probable prime, r(n) shift left, Uo compare; t the signed bytes, J() the bit length, r()/f() the sign;
	/// cjs the magnitude as 32-bit words (most significant first).
	/// </summary>
	internal class Jwt {
		public static readonly Jwt w = new Jwt(BigInteger.One);
		public static readonly Jwt cjw = new Jwt(BigInteger.Zero);
		internal readonly BigInteger Value;
		internal Jwt(BigInteger value) { Value = value; }
		public Jwt(int sign, byte[] magnitude) { Value = new BigInteger(sign, magnitude); }
		public Jwt(byte[] bytes) { Value = new BigInteger(bytes); }
		public Jwt(string value, int radix) { Value = new BigInteger(value, radix); }
		/// <summary>
		/// Gives a non-negative number below 2^bits. For 10 bits, two bytes are drawn and their 16
		/// bits are shifted right by 6, giving 0 to 1023.
		/// </summary>
		public Jwt(int bits, Random random) { byte[] bytes = new byte[(bits + 7) / 8]; random.NextBytes(bytes); Value = new BigInteger(1, bytes).ShiftRight(bytes.Length * 8 - bits); }
		public static Jwt f(long value) { return new Jwt(BigInteger.ValueOf(value)); }
		public Jwt P(Jwt other) { return new Jwt(Value.Add(other.Value)); }
		public Jwt o(Jwt other) { return new Jwt(Value.Subtract(other.Value)); }
		public Jwt y(Jwt other) { return new Jwt(Value.Multiply(other.Value)); }
		public Jwt v(Jwt other) { return new Jwt(Value.Divide(other.Value)); }
		/// <summary>
		/// BouncyCastle's Mod is never negative and throws for a modulus that is not positive.
		/// </summary>
		public Jwt J(Jwt modulus) { return new Jwt(Value.Mod(modulus.Value)); }
		public Jwt M(Jwt exponent, Jwt modulus) { return new Jwt(Value.ModPow(exponent.Value, modulus.Value)); }
		/// <summary>
		/// Throws when the value has no inverse for this modulus.
		/// </summary>
		public Jwt d(Jwt modulus) { return new Jwt(Value.ModInverse(modulus.Value)); }
		public bool d(int certainty, Random random) { return Value.IsProbablePrime(certainty); }
		public Jwt r(int n) { return new Jwt(Value.ShiftLeft(n)); }
		public int Uo(Jwt other) { return Value.CompareTo(other.Value); }
		/// <summary>
		/// Signed two's complement, big-endian: 255 gives {0x00, 0xFF}, while Z gives {0xFF} for
		/// the same value.
		/// </summary>
		public byte[] t() { return Value.ToByteArray(); }
		public int J() { return Value.BitLength; }
		/// <summary>
		/// r and f both give the sign: -1, 0 or 1.
		/// </summary>
		public int r() { return Value.SignValue; }
		public int f() { return Value.SignValue; }
		public int[] cjs {
			get {
				byte[] bytes = Value.Abs().ToByteArrayUnsigned();
				int[] words = new int[(bytes.Length + 3) / 4];
				// For example, the magnitude 0x0102030405 has five bytes and gives words
				// {0x00000001, 0x02030405}. The top word is padded with zeros, and the sign is
				// dropped.
				for (int i = 0; i < bytes.Length; i++) words[words.Length - 1 - i / 4] |= bytes[bytes.Length - 1 - i] << (8 * (i % 4));
				return words;
			}
		}
		/// <summary>
		/// Equal by numeric value, which matches GetHashCode below.
		/// </summary>
		public override bool Equals(object obj) { Jwt other = obj as Jwt; return other != null && Value.Equals(other.Value); }
		public override int GetHashCode() { return Value.GetHashCode(); }
		public override string ToString() { return Value.ToString(); }
	}

	/// <summary>A number as 32-bit words (clh from offset R) that one-word division (J) leaves as its remainder.</summary>
	internal class JSk {
		public int[] clh = new int[0];
		public int R;
		/// <summary>
		/// Cloned so that later divisions do not change the caller's array.
		/// </summary>
		public void h(int[] words) { clh = (int[])words.Clone(); R = 0; }
		/// <summary>
		/// Long division one word at a time, most significant word first. The remainder stays below
		/// the divisor, so each quotient word fits in 32 bits. The divisor is read as unsigned and
		/// must not be zero. For example, clh {1, 0} divided by 2 gives the quotient {0,
		/// 0x80000000}, keeping the leading zero word, and leaves clh {0}.
		/// </summary>
		public void J(int divisor, JSk quotient) {
			ulong remainder = 0;
			int[] result = new int[clh.Length - R];
			for (int i = R; i < clh.Length; i++) {
				ulong current = (remainder << 32) | (uint)clh[i];
				result[i - R] = (int)(uint)(current / (uint)divisor);
				remainder = current % (uint)divisor;
			}
			quotient.h(result);
			// Afterwards this object holds only the remainder, as one word from offset 0.
			clh = new int[] { (int)remainder };
			R = 0;
		}
	}

	/// <summary>An error of the key and socket classes, with its code.</summary>
	internal class JYJ : mw {
		/// <summary>
		/// The numeric code is carried as its decimal text.
		/// </summary>
		public JYJ(int code, string message) : base(code.ToString(), message) {}
		public JYJ(string message) : base("", message) {}
	}

	/// <summary>A key (JwG: pI its encoding); Jwi a public key, JwY a private key; Jwb a key specification.</summary>
	internal interface JwG { byte[] pI(); }
	internal interface Jwi {}
	internal interface JwY {}
	internal interface Jwb {}
	/// <summary>RSA keys: Jwk any (pL modulus), Jwa public (pC exponent), Jwe private (pV exponent), Jwd with the CRT values.</summary>
	internal interface Jwk { Jwt pL(); }
	internal interface Jwa : Jwk { Jwt pC(); }
	internal interface Jwe : Jwk { Jwt pV(); }
	internal interface Jwd : Jwe { Jwt pB(); Jwt pa(); Jwt pE(); Jwt pH(); Jwt pn(); Jwt pz(); }
	/// <summary>DSA keys: JSc any (jX its parameters), JSo the parameters (jR, jK, jO), JSm public (jm), JSJ private (jT).</summary>
	internal interface JSo { Jwt jR(); Jwt jK(); Jwt jO(); }
	internal interface JSc { JSo jX(); }
	internal interface JSm : JSc { Jwt jm(); }
	internal interface JSJ : JSc { Jwt jT(); }
	/// <summary>EC keys: JSv any (jG its domain parameters), JSQ public (jQ the point), JSw private (jW); JSY a curve field (jF its size in bits).</summary>
	internal interface JSv { JSt jG(); }
	internal interface JSQ : JSv { JSS jQ(); }
	internal interface JSw : JSv { Jwt jW(); }
	internal interface JSY { int jF(); }

	/// <summary>The hash of the DSA signer (JHt): SHA-1.</summary>
	internal sealed class JQo : SHA1Managed {}

	/// <summary>Integer codec of the packet buffer (Jrf): big-endian (JrZ) or little-endian (JGo) values of a byte width.</summary>
	internal sealed class JrZ : JrN {
		/// <summary>
		/// Writes the low width bytes, most significant first: 0x0102 with width 2 gives {0x01,
		/// 0x02}. Higher bytes of value are dropped.
		/// </summary>
		public override void KO(long value, byte[] data, int offset, int width) { for (int i = 0; i < width; i++) data[offset + i] = (byte)(value >> (8 * (width - 1 - i))); }
		/// <summary>
		/// Bytes are read as unsigned; with width 8 and the top bit set, the result is negative.
		/// </summary>
		public override long OY(byte[] data, int offset, int width) { long value = 0; for (int i = 0; i < width; i++) value = (value << 8) | data[offset + i]; return value; }
	}

	internal sealed class JGo : JrN {
		/// <summary>
		/// For example, 0x0102 with width 2 gives {0x02, 0x01}.
		/// </summary>
		public override void KO(long value, byte[] data, int offset, int width) { for (int i = 0; i < width; i++) data[offset + i] = (byte)(value >> (8 * i)); }
		public override long OY(byte[] data, int offset, int width) { long value = 0; for (int i = width - 1; i >= 0; i--) value = (value << 8) | data[offset + i]; return value; }
	}

	/// <summary>Byte and array notes: A copies, b a range, HH compares ignoring case, he/hA/d convert text (UTF-8).</summary>
	internal static class JYo {
		/// <summary>
		/// A null array comes back as null.
		/// </summary>
		public static byte[] A(byte[] data) { return data == null ? null : (byte[])data.Clone(); }
		public static byte[] b(byte[] data, int offset, int length) { byte[] part = new byte[length]; Array.Copy(data, offset, part, 0, length); return part; }
		public static bool HH(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static byte[] he(string text) { return System.Text.Encoding.UTF8.GetBytes(text); }
		public static string hA(byte[] data) { return System.Text.Encoding.UTF8.GetString(data); }
		public static string d(byte[] data, int offset, int length) { return System.Text.Encoding.UTF8.GetString(data, offset, length); }
	}

	/// <summary>Array copy (s) and the empty byte array (Jtt.J).</summary>
	internal static class JaN {
		public static void s(Array source, int sourceOffset, Array destination, int destinationOffset, int length) { Array.Copy(source, sourceOffset, destination, destinationOffset, length); }
	}

	internal static class Jtt {
		public static readonly byte[] J = new byte[0];
	}

	/// <summary>Bytes written one after another (J a byte, x an array, s the result).</summary>
	internal class Jbm {
		private System.IO.MemoryStream data = new System.IO.MemoryStream();
		/// <summary>
		/// Only the low 8 bits of value are written.
		/// </summary>
		public void J(int value) { data.WriteByte((byte)value); }
		public void x(byte[] bytes) { data.Write(bytes, 0, bytes.Length); }
		public byte[] s() { return data.ToArray(); }
	}

	/// <summary>Named finite-field groups (RFC 7919): o gives a group's prime size in bits.</summary>
	internal static class JYG {
		/// <summary>
		/// Codes 256 to 260 are the ffdhe groups of RFC 7919; any other code throws.
		/// </summary>
		public static int o(int groupId) {
			switch (groupId) {
				case 256: return 2048;
				case 257: return 3072;
				case 258: return 4096;
				case 259: return 6144;
				case 260: return 8192;
				default: throw new JYJ("Unknown named group.");
			}
		}
	}

	/// <summary>
	/// Crypto notes: d makes an algorithm by name ("ecdh"), g random bytes, y a random prime in a range with a given
	/// residue, Z the unsigned bytes of a number, Nk drops leading zero bytes, f zeroes a range, Bh/NT check a key size
	/// against the legal sizes, r/h shift right without sign.
	/// </summary>
	internal static class JHc {
		private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

		public static object d(string algorithm) {
			if (string.Equals(algorithm, "ecdh", StringComparison.OrdinalIgnoreCase)) return new JHi();
			throw new CryptographicException("Unknown algorithm: " + algorithm);
		}
		/// <summary>
		/// The generator is shared, so calls take a lock on it.
		/// </summary>
		public static byte[] g(int count) { byte[] bytes = new byte[count]; lock (random) random.GetBytes(bytes); return bytes; }
		/// <summary>
		/// The draw is min plus a random number as wide as the range in bits, so a draw above max
		/// is drawn again. For example, with min 100, max 200, modulus 6 and residue 5, a draw of
		/// 140 becomes 140 - 2 + 5 = 143. The method returns only a probable prime, so it never
		/// ends if the range holds none in that residue class.
		/// </summary>
		public static Jwt y(Jwt min, Jwt max, Jwt residue, Jwt modulus, Random source) {
			BigInteger range = max.Value.Subtract(min.Value);
			while (true) {
				Jwt candidate = min.P(new Jwt(range.BitLength, source));
				if (candidate.Uo(max) > 0) continue;
				// Moved onto the residue class (candidate = residue mod modulus) while it stays in range.
				BigInteger value = candidate.Value.Subtract(candidate.Value.Mod(modulus.Value)).Add(residue.Value);
				// Rounding down and then adding residue can leave the range on either side, so the
				// bounds are checked again.
				if (value.CompareTo(min.Value) < 0 || value.CompareTo(max.Value) > 0) continue;
				if (value.IsProbablePrime(80)) return new Jwt(value);
			}
		}
		public static byte[] Z(Jwt value) { return value.Value.ToByteArrayUnsigned(); }
		public static byte[] Nk(byte[] data) {
			int start = 0;
			while (start < data.Length - 1 && data[start] == 0) start++;
			// With no leading zero, the same array is returned rather than a copy.
			return start == 0 ? data : JYo.b(data, start, data.Length - start);
		}
		public static void f(byte[] data, int offset, int count) { Array.Clear(data, offset, count); }
		public static bool Bh(KeySizes[] sizes, int size) {
			foreach (KeySizes legal in sizes) {
				// SkipSize 0 allows only MinSize. With Min 512, Max 1024 and Skip 64, 576 passes
				// and 600 fails.
				if (size >= legal.MinSize && size <= legal.MaxSize && (legal.SkipSize == 0 ? size == legal.MinSize : (size - legal.MinSize) % legal.SkipSize == 0)) return true;
			}
			return false;
		}
		/// <summary>
		/// Always throws.
		/// </summary>
		public static void NT(KeySizes[] sizes) { throw new CryptographicException("Specified key is not a valid size for this algorithm."); }
		/// <summary>
		/// Shifts without sign extension: r(-1, 60) is 15 and h(-1, 28) is 15. C# masks the shift
		/// count to 63 for long and 31 for int.
		/// </summary>
		public static long r(long value, int n) { return (long)((ulong)value >> n); }
		public static int h(int value, int n) { return (int)((uint)value >> n); }
	}
}
