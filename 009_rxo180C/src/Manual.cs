using System;
using System.Security.Cryptography;

namespace rxo180C {
  /// <summary>AES decryptor, handed on to the framework's AES with the same key, IV, mode and padding.</summary>
  internal sealed class CRI : ICryptoTransform {
    private readonly ICryptoTransform inner;

    /// <summary>
    /// The Aes object only creates the decryptor. Disposing it leaves the returned transform
    /// usable. This wrapper owns that transform and disposes it.
    /// </summary>
    public CRI(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) {
      using (Aes aes = Aes.Create()) {
        aes.Mode = mode;
        aes.Padding = padding;
        inner = aes.CreateDecryptor(key, iv);
      }
    }

    public int InputBlockSize { get { return inner.InputBlockSize; } }
    public int OutputBlockSize { get { return inner.OutputBlockSize; } }
    public bool CanTransformMultipleBlocks { get { return inner.CanTransformMultipleBlocks; } }
    public bool CanReuseTransform { get { return inner.CanReuseTransform; } }
    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) { return inner.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset); }
    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) { return inner.TransformFinalBlock(inputBuffer, inputOffset, inputCount); }
    public void Dispose() { inner.Dispose(); }
  }

  /// <summary>Table name a reader reports when its statement names no table.</summary>
  internal static class uC {
    internal static readonly string g = "";
  }

  /// <summary>Name of a column's data type.</summary>
  internal static class kQ {
    internal static string q(object type) { return Convert.ToString(type); }
  }

  /// <summary>Elliptic-curve point codec: D splits an uncompressed point (0x04 | X | Y) into X and Y.</summary>
  internal partial class CSV {
    /// <summary>
    /// x and y must already be sized to the coordinate length. Only their lengths are read, and the
    /// bytes are copied into them. With 32-byte coordinates the point is 65 bytes: X starts at
    /// offset 1, Y at offset 33.
    /// </summary>
    internal static void D(byte[] encoded, ref byte[] x, ref byte[] y) {
      // Rejects any other leading byte and any other total length, so neither copy can run past a
      // buffer.
      if (encoded == null || encoded.Length != 1 + x.Length + y.Length || encoded[0] != 4)
        throw new ArgumentException("Invalid encoded point.");
      Array.Copy(encoded, 1, x, 0, x.Length);
      Array.Copy(encoded, 1 + x.Length, y, 0, y.Length);
    }
  }

  /// <summary>SSH wire reader: vl reads a length-prefixed byte string.</summary>
  internal partial class OWC {
  }

  /// <summary>Formula cell list with an indexer.</summary>
  internal partial class OCM {
    public dynamic this[int index] { get { throw new NotSupportedException("OCM[]"); } set { } }
  }
}

namespace rxo180C {
  internal partial class OWC {
    /// <summary>Reads a uint32 length and that many bytes.</summary>
    public byte[] vl() { throw new NotSupportedException("OWC.vl"); }
  }
}

namespace rxo180C {
  internal partial class CSV {
    /// <summary>ECDH: the shared secret of a private key and a peer's public point.</summary>
    internal static byte[] j(object privateKey, object peerKey, bool compressed) { throw new NotSupportedException("CSV.j"); }
    /// <summary>Generates the key pair.</summary>
    internal object j(bool compressed) { throw new NotSupportedException("CSV.j"); }
  }

  /// <summary>
  /// Cell range bounds: W first row, U last row, H first column, l last column (0-based, as CWe.C
  /// and CWe.N count; -1 means not given). V(string) parses "A1:C9" (also "A1", "A:C", "$A$1:$C$9", "**" for open ends);
  /// V(row, column) tells whether a cell lies inside.
  /// </summary>
  internal class CWC {
    public int W = -1;
    public int U = -1;
    public int H = -1;
    public int l = -1;

    public static CWC V(string reference) {
      CWC range = new CWC();
      // Null or empty gives the open range, with every bound at -1.
      if (string.IsNullOrEmpty(reference)) return range;
      string text = reference.Replace("$", "");
      // Drops the '$' anchors and any sheet prefix. The last '!' or '#' wins, so "Sheet1!B2" reads
      // as "B2".
      int bang = text.LastIndexOfAny(new char[] { '!', '#' });
      if (bang >= 0) text = text.Substring(bang + 1);
      string[] parts = text.Split(':');
      Parse(parts[0], out range.W, out range.H);
      if (parts.Length > 1) Parse(parts[1], out range.U, out range.l);
      else { range.U = range.W; range.l = range.H; }
      return range;
    }

    /// <summary>
    /// Leading letters are the column and the rest is the row. A part with no letters, or no
    /// parsable digits, keeps -1, which is how "A:C" and "**" leave an end open.
    /// </summary>
    private static void Parse(string cell, out int row, out int column) {
      row = -1; column = -1;
      int i = 0;
      while (i < cell.Length && char.IsLetter(cell[i])) i++;
      if (i > 0) column = CWe.C(cell.Substring(0, i).ToUpperInvariant());
      int value;
      // Row text is 1-based, so "C9" gives row 8. Row "0" gives -1 and reads as open.
      if (i < cell.Length && int.TryParse(cell.Substring(i), out value)) row = value - 1;
    }

    public bool V(int row, int column) {
      // A bound at -1 is skipped, so the empty range holds every cell and "A:C" holds any row.
      return (W < 0 || row >= W) && (U < 0 || row <= U) && (H < 0 || column >= H) && (l < 0 || column <= l);
    }

    /// <summary>Whether no bound is given.</summary>
    public bool E() { return W < 0 && U < 0 && H < 0 && l < 0; }

    /// <summary>
    /// A shallow copy is complete, because every field is an int.
    /// </summary>
    public CWC i() { return (CWC)MemberwiseClone(); }

    /// <summary>
    /// Rows go back to 1-based text: W=0 and U=8 print as rows 1 and 9.
    /// </summary>
    public override string ToString() { return CWe.b(H) + (W + 1) + ":" + CWe.b(l) + (U + 1); }
  }
}

namespace rxo180C {
  /// <summary>
  /// Arbitrary-precision integer of the key and key-exchange code, over System.Numerics.BigInteger:
  /// Y(other) subtracts, Y() gives the bit length, kj reduces modulo, kR inverts modulo, K raises
  /// to a power modulo, V gives the unsigned big-endian bytes; cet is one.
  /// </summary>
  internal sealed class CkS {
    internal static readonly CkS cet = new CkS(System.Numerics.BigInteger.One);
    private readonly System.Numerics.BigInteger value;

    private CkS(System.Numerics.BigInteger value) { this.value = value; }

    /// <summary>From a sign (-1, 0, 1) and an unsigned big-endian magnitude.</summary>
    public CkS(int sign, byte[] magnitude) {
      value = Unsigned(magnitude);
      if (sign < 0) value = -value;
    }

    /// <summary>A positive number from unsigned big-endian bytes.</summary>
    public CkS(byte[] magnitude) : this(1, magnitude) { }

    /// <summary>From its digits in radix 10 or 16.</summary>
    public CkS(string digits, int radix) {
      // The leading "0" stops HexNumber from reading a top digit of 8-F as a two's-complement
      // sign: "FF" alone parses as -1, "0FF" as 255.
      if (radix == 16) value = System.Numerics.BigInteger.Parse("0" + digits, System.Globalization.NumberStyles.HexNumber);
      else if (radix == 10) value = System.Numerics.BigInteger.Parse(digits, System.Globalization.CultureInfo.InvariantCulture);
      else throw new ArgumentException("Unsupported radix " + radix);
    }

    private static System.Numerics.BigInteger Unsigned(byte[] bigEndian) {
      // Reverses the bytes to little-endian and adds a zero top byte so BigInteger never sees a
      // sign bit: {0x80} becomes 128, not -128.
      byte[] little = new byte[bigEndian.Length + 1];
      for (int i = 0; i < bigEndian.Length; i++) little[i] = bigEndian[bigEndian.Length - 1 - i];
      return new System.Numerics.BigInteger(little);
    }

    public CkS Y(CkS other) { return new CkS(value - other.value); }

    public int Y() {
      // Counts the bits of the absolute value: 0 gives 0, 255 gives 8, 256 gives 9.
      System.Numerics.BigInteger v = System.Numerics.BigInteger.Abs(value);
      int bits = 0;
      while (v > 0) { v >>= 1; bits++; }
      return bits;
    }

    public CkS kj(CkS modulus) {
      // C# % keeps the sign of the dividend. Adding the modulus maps -3 mod 7 from -3 to 4.
      System.Numerics.BigInteger r = value % modulus.value;
      return new CkS(r < 0 ? r + modulus.value : r);
    }

    public CkS kR(CkS modulus) {
      // This is the extended Euclidean algorithm on the reduced value, with x1 tracking the
      // coefficient of a. For 3 mod 7 it gives 5, since 3*5 = 15 = 2*7 + 1. A value of 0 mod m, or
      // one sharing a factor with m, throws ArithmeticException.
      System.Numerics.BigInteger a = kj(modulus).value, m = modulus.value, x0 = 0, x1 = 1;
      System.Numerics.BigInteger mm = m;
      while (a > 1) {
        if (mm == 0) throw new ArithmeticException("Not invertible.");
        System.Numerics.BigInteger q = a / mm, t = mm;
        mm = a % mm; a = t;
        t = x0; x0 = x1 - q * x0; x1 = t;
      }
      if (a != 1) throw new ArithmeticException("Not invertible.");
      return new CkS(x1 < 0 ? x1 + m : x1);
    }

    /// <summary>
    /// The exponent must not be negative, or BigInteger.ModPow throws.
    /// </summary>
    public CkS K(CkS exponent, CkS modulus) { return new CkS(System.Numerics.BigInteger.ModPow(value, exponent.value, modulus.value)); }

    public byte[] V() {
      // ToByteArray is little-endian and may add a sign byte. Trimming top zeros drops that byte,
      // so 128 gives {0x80}. Zero keeps one byte. The sign is not kept.
      byte[] little = System.Numerics.BigInteger.Abs(value).ToByteArray();
      int length = little.Length;
      while (length > 1 && little[length - 1] == 0) length--;
      byte[] big = new byte[length];
      for (int i = 0; i < length; i++) big[i] = little[length - 1 - i];
      return big;
    }

    public override string ToString() { return value.ToString(); }
  }

  /// <summary>Random bytes (tC), leading-zero trimming of a secret (tQ) and the key-exchange factory (X).</summary>
  internal static class CRz {
    internal static byte[] tC(int count) {
      // A count of 0 gives an empty array. A negative count throws.
      byte[] bytes = new byte[count];
      using (System.Security.Cryptography.RandomNumberGenerator random = System.Security.Cryptography.RandomNumberGenerator.Create()) random.GetBytes(bytes);
      return bytes;
    }

    internal static byte[] tQ(byte[] secret) {
      int start = 0;
      while (start < secret.Length - 1 && secret[start] == 0) start++;
      byte[] trimmed = new byte[secret.Length - start];
      Array.Copy(secret, start, trimmed, 0, trimmed.Length);
      return trimmed;
    }

    internal static object X(string algorithm) { throw new NotSupportedException("Key exchange " + algorithm + " is not available."); }
  }
}
