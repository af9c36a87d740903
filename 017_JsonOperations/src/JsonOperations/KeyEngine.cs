using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using BcBigInteger = Org.BouncyCastle.Math.BigInteger;

namespace JsonOperations
{
	// What the key readers (RsaKeyBase, DsaKeyBase, EcKeyBase and their subclasses) and PacketBuffer
	// call, under their short names: big numbers, a DER reader, the named EC curves, the key
	// parameters and the provider that turns them into checked keys. The arithmetic, the curve data
	// and the key checks hand on to BouncyCastle.Cryptography.

	/// <summary>An unsigned big integer (S mod / modular power, R subtract, x modular inverse, B bit length, w bytes).</summary>
	internal class BigNumber
	{
		/// <summary>
		/// bxg holds the value one.
		/// </summary>
		public static readonly BigNumber bxg = new BigNumber(BcBigInteger.One);

		internal readonly BcBigInteger Value;

		private BigNumber(BcBigInteger value)
		{
			Value = value;
		}

		/// <summary>
		/// The magnitude is big-endian and unsigned; sign gives its sign.
		/// </summary>
		public BigNumber(int sign, byte[] magnitude)
		{
			Value = new BcBigInteger(sign, magnitude);
		}

		public BigNumber S(BigNumber modulus) { return new BigNumber(Value.Mod(modulus.Value)); }
		public BigNumber S(BigNumber exponent, BigNumber modulus) { return new BigNumber(Value.ModPow(exponent.Value, modulus.Value)); }
		public BigNumber R(BigNumber other) { return new BigNumber(Value.Subtract(other.Value)); }
		/// <summary>
		/// This throws when the value has no inverse, that is, when it shares a factor with the
		/// modulus.
		/// </summary>
		public BigNumber x(BigNumber modulus) { return new BigNumber(Value.ModInverse(modulus.Value)); }
		public int B() { return Value.BitLength; }
		/// <summary>
		/// There is no sign byte: 255 gives {0xFF}, not {0x00, 0xFF}, and zero gives an empty
		/// array.
		/// </summary>
		public byte[] w() { return Value.ToByteArrayUnsigned(); }
	}

	/// <summary>
	/// Reads DER elements one after another: Z the next element's content, k its tag, l enters a
	/// SEQUENCE, t reads a SEQUENCE as a reader, N an INTEGER as int, RR an OID as text, Rk skips
	/// an OID, RO a NULL, Rs a BIT STRING's bytes, RG the next tag without reading, B at the end,
	/// a more to read.
	/// </summary>
	internal class DerReader
	{
		private byte[] data;
		private int position;
		private int end;
		/// <summary>
		/// The tag stays -1 until the first element has been read.
		/// </summary>
		private int tag = -1;

		public DerReader(byte[] data)
		{
			this.data = data ?? new byte[0];
			end = this.data.Length;
		}

		public bool B() { return position >= end; }
		public bool a() { return position < end; }
		public int k() { return tag; }

		public int RG()
		{
			if (position >= end)
				throw new ConnectionException(280, "No more ASN.1 data.");
			// This returns the tag byte without advancing.
			return data[position];
		}

		/// <summary>The next element's content (its tag in k()).</summary>
		public byte[] Z()
		{
			int start, length;
			Header(out start, out length);
			byte[] content = new byte[length];
			Array.Copy(data, start, content, 0, length);
			// Z moves past the whole element, so successive calls walk the siblings.
			position = start + length;
			return content;
		}

		private void Header(out int start, out int length)
		{
			// At least a tag byte and one length byte must remain. The tag is taken as the single
			// byte at the position.
			if (position + 2 > end)
				throw new ConnectionException(280, "Truncated ASN.1 data.");
			tag = data[position];
			int p = position + 1;
			int first = data[p++];
			// In the short form, a byte below 0x80 is the length itself: 0x2A gives 42. In the
			// long form, the low 7 bits count the length bytes that follow, which must number 1 to
			// 4: 0x82 0x01 0x00 gives 256. A count of 0 is rejected.
			if (first < 0x80)
			{
				length = first;
			}
			else
			{
				int count = first & 0x7F;
				if (count == 0 || count > 4 || p + count > end)
					throw new ConnectionException(280, "Bad ASN.1 length.");
				length = 0;
				for (int i = 0; i < count; i++)
					length = (length << 8) | data[p++];
			}
			// A 4-byte length with its top bit set comes out negative and is rejected here, along
			// with any content that runs past end.
			if (length < 0 || p + length > end)
				throw new ConnectionException(280, "Truncated ASN.1 data.");
			start = p;
		}

		/// <summary>Enters the SEQUENCE at the current position: the reader then walks its elements.</summary>
		public void l()
		{
			int start, length;
			Header(out start, out length);
			// Only the low 5 bits are compared, so 0x30 and other tag bytes carrying the SEQUENCE
			// number all pass.
			if ((tag & 0x1F) != 0x10)
				throw new ConnectionException(280, "ASN.1 SEQUENCE expected.");
			// end is narrowed to this sequence. From here on, B() and a() report on the sequence,
			// and data after it can no longer be reached through this reader.
			position = start;
			end = start + length;
		}

		/// <summary>
		/// The returned reader covers only the content of the sequence, while this reader moves
		/// past the whole sequence.
		/// </summary>
		public DerReader t()
		{
			byte[] content = Z();
			if ((tag & 0x1F) != 0x10)
				throw new ConnectionException(280, "ASN.1 SEQUENCE expected.");
			return new DerReader(content);
		}

		public int N()
		{
			byte[] content = Z();
			if ((tag & 0x1F) != 0x02)
				throw new ConnectionException(280, "ASN.1 INTEGER expected.");
			// The content is read as two's complement, and IntValue keeps only the low 32 bits, so
			// only values that fit in int come back unchanged.
			return new BcBigInteger(content).IntValue;
		}

		public string RR()
		{
			byte[] content = Z();
			if (tag != 0x06)
				throw new ConnectionException(280, "ASN.1 OBJECT IDENTIFIER expected.");
			// The tag and a one-byte length are put back in front of the content, because
			// BouncyCastle parses a complete encoding. The result is dotted text, such as
			// "1.2.840.10045.3.1.7".
			byte[] encoded = new byte[content.Length + 2];
			encoded[0] = 0x06;
			encoded[1] = (byte)content.Length;
			Array.Copy(content, 0, encoded, 2, content.Length);
			return DerObjectIdentifier.GetInstance(Asn1Object.FromByteArray(encoded)).Id;
		}

		public void Rk() { RR(); }

		public void RO()
		{
			Z();
			if (tag != 0x05)
				throw new ConnectionException(280, "ASN.1 NULL expected.");
		}

		/// <summary>A BIT STRING's bytes (the unused-bits count dropped).</summary>
		public byte[] Rs()
		{
			byte[] content = Z();
			if ((tag & 0x1F) != 0x03 || content.Length == 0)
				throw new ConnectionException(280, "ASN.1 BIT STRING expected.");
			// The first content byte is the unused-bits count and is dropped: 03 03 00 AB CD gives
			// {AB, CD}.
			byte[] bits = new byte[content.Length - 1];
			Array.Copy(content, 1, bits, 0, bits.Length);
			return bits;
		}
	}

	/// <summary>The field of a prime curve (g: the prime).</summary>
	internal class EcCurveField
	{
		private readonly BigNumber prime;

		public EcCurveField(BigNumber prime)
		{
			this.prime = prime;
		}

		public BigNumber g() { return prime; }
	}

	/// <summary>A curve y^2 = x^3 + ax + b over a field (J field, R a, B b, Y cofactor), with its seed.</summary>
	internal class EcPrivateParams
	{
		private readonly EcCurveField field;
		private readonly BigNumber a;
		private readonly BigNumber b;
		internal readonly byte[] Seed;
		/// <summary>
		/// The cofactor defaults to 1, and each EcCurveParams constructor overwrites it. If one
		/// curve object is shared by two domains, it keeps the cofactor given last.
		/// </summary>
		internal int Cofactor = 1;

		public EcPrivateParams(EcCurveField field, BigNumber a, BigNumber b, byte[] seed)
		{
			this.field = field;
			this.a = a;
			this.b = b;
			Seed = seed;
		}

		public object J() { return field; }
		public BigNumber R() { return a; }
		public BigNumber B() { return b; }
		public int Y() { return Cofactor; }
	}

	/// <summary>A point (M x, D y).</summary>
	internal class EcPoint
	{
		private readonly BigNumber xValue;
		private readonly BigNumber yValue;

		public EcPoint(BigNumber x, BigNumber y)
		{
			xValue = x;
			yValue = y;
		}

		public BigNumber M() { return xValue; }
		public BigNumber D() { return yValue; }
	}

	/// <summary>The domain of an EC key: curve (Xe), base point (Xb), order (Xh), cofactor.</summary>
	internal class EcCurveParams
	{
		private readonly EcPrivateParams curve;
		private readonly EcPoint basePoint;
		private readonly BigNumber order;

		public EcCurveParams(EcPrivateParams curve, EcPoint basePoint, BigNumber order, int cofactor)
		{
			this.curve = curve;
			this.basePoint = basePoint;
			this.order = order;
			curve.Cofactor = cofactor;
		}

		public EcPrivateParams Xe() { return curve; }
		public EcPoint Xb() { return basePoint; }
		public BigNumber Xh() { return order; }

		internal ECDomainParameters ToDomain()
		{
			// J() is cast to EcCurveField, so any other field type throws InvalidCastException. A
			// new BouncyCastle curve is built on every call.
			Org.BouncyCastle.Math.EC.ECCurve bcCurve = new Org.BouncyCastle.Math.EC.FpCurve(((EcCurveField)curve.J()).g().Value, curve.R().Value, curve.B().Value, order.Value, BcBigInteger.ValueOf(curve.Y()));
			return new ECDomainParameters(bcCurve, bcCurve.CreatePoint(basePoint.M().Value, basePoint.D().Value), order.Value, BcBigInteger.ValueOf(curve.Y()));
		}
	}

	/// <summary>The domain values of a named curve, as unsigned bytes (O p, K a, btf b, btg Gx, F Gy, C n, s cofactor).</summary>
	internal class CurveDomain
	{
		public readonly byte[] O, K, btf, btg, F, C;
		public readonly int s;
		public readonly string Name;

		public CurveDomain(byte[] p, byte[] a, byte[] b, byte[] gx, byte[] gy, byte[] n, int h, string name)
		{
			O = p;
			K = a;
			btf = b;
			btg = gx;
			F = gy;
			C = n;
			s = h;
			Name = name;
		}
	}

	/// <summary>
	/// The named curves the key readers know (NIST P-256, P-384, P-521 and secp256k1), by OID or
	/// name; their domain values come from BouncyCastle's curve table.
	/// </summary>
	internal static class EcCurves
	{
		/// <summary>
		/// These three hold the OIDs of P-256, P-384 and P-521, matching the first entries of
		/// Names.
		/// </summary>
		public static readonly string C = "1.2.840.10045.3.1.7";
		public static readonly string X = "1.3.132.0.34";
		public static readonly string M = "1.3.132.0.35";
		/// <summary>
		/// The row index is the curve number that S returns and B, l, p and F take, so changing the
		/// row order changes every number. Element 0 of each row is the OID, and element 1 becomes
		/// CurveDomain.Name.
		/// </summary>
		private static readonly string[][] Names =
		{
			new string[] { C, "secp256r1", "nistp256", "P-256", "prime256v1" },
			new string[] { X, "secp384r1", "nistp384", "P-384" },
			new string[] { M, "secp521r1", "nistp521", "P-521" },
			new string[] { "1.3.132.0.10", "secp256k1" },
		};

		/// <summary>The curve number of an OID or name, or -1.</summary>
		public static int S(string name)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				foreach (string known in Names[i])
				{
					// Names and OIDs match without case: "p-256" gives 0.
					if (string.Equals(known, name, StringComparison.OrdinalIgnoreCase))
						return i;
				}
			}
			return -1;
		}

		/// <summary>The OID of a curve number (null when unknown).</summary>
		public static string B(int curve) { return curve >= 0 && curve < Names.Length ? Names[curve][0] : null; }

		/// <summary>The byte length of a curve's field elements, or -1.</summary>
		public static int l(int curve)
		{
			CurveDomain domain = p(curve);
			// The length is the prime's bit length rounded up to whole bytes: P-256 gives 32, and
			// P-521 gives (521 + 7) / 8 = 66.
			return domain == null ? -1 : (new BcBigInteger(1, domain.O).BitLength + 7) / 8;
		}

		public static CurveDomain p(int curve)
		{
			if (curve < 0 || curve >= Names.Length)
				return null;
			// The table is queried on every call, so F repeats the lookup for every known curve.
			X9ECParameters x9 = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(Names[curve][0]));
			// Normalizing gives affine x and y, which are the values that make up Gx and Gy.
			Org.BouncyCastle.Math.EC.ECPoint g = x9.G.Normalize();
			return new CurveDomain(x9.Curve.Field.Characteristic.ToByteArrayUnsigned(), x9.Curve.A.ToBigInteger().ToByteArrayUnsigned(), x9.Curve.B.ToBigInteger().ToByteArrayUnsigned(),
				g.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), g.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), x9.N.ToByteArrayUnsigned(), x9.H.IntValue, Names[curve][1]);
		}

		/// <summary>The number of the named curve with these domain values, or -1.</summary>
		public static int F(CurveDomain domain)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				CurveDomain known = p(i);
				// Values are compared as unsigned numbers, so leading zero bytes do not matter. A
				// null array never matches, and the cofactor is not compared.
				if (Same(known.O, domain.O) && Same(known.K, domain.K) && Same(known.btf, domain.btf) && Same(known.btg, domain.btg) && Same(known.F, domain.F) && Same(known.C, domain.C))
					return i;
			}
			return -1;
		}

		private static bool Same(byte[] a, byte[] b)
		{
			return a != null && b != null && new BcBigInteger(1, a).Equals(new BcBigInteger(1, b));
		}

		/// <summary>An unsigned value left-padded with zeros to length bytes.</summary>
		public static byte[] B(byte[] value, int length)
		{
			int skip = 0;
			// Leading zeros are stripped only while the value is longer than length, so a value is
			// never cut. {0, 0, 5} with length 2 gives {0, 5}, {1, 2} with length 4 gives {0, 0,
			// 1, 2}, and a 33-byte value with a non-zero first byte stays 33 bytes.
			while (value.Length - skip > length && value[skip] == 0)
				skip++;
			byte[] padded = new byte[Math.Max(length, value.Length - skip)];
			Array.Copy(value, skip, padded, padded.Length - (value.Length - skip), value.Length - skip);
			return padded;
		}

		/// <summary>Splits an uncompressed point (04 | x | y) into x and y.</summary>
		public static void B(byte[] point, ref byte[] x, ref byte[] y)
		{
			// Only the 0x04 prefix followed by two halves of equal size is accepted, so compressed
			// points (0x02, 0x03) are refused. A 65-byte P-256 point splits into 32 bytes for x
			// and 32 for y.
			if (point.Length < 3 || point[0] != 4 || (point.Length - 1) % 2 != 0)
				throw new ConnectionException(280, "Only uncompressed EC points are supported.");
			int size = (point.Length - 1) / 2;
			x = new byte[size];
			y = new byte[size];
			Array.Copy(point, 1, x, 0, size);
			Array.Copy(point, 1 + size, y, 0, size);
		}
	}

	internal class RsaPublicParams
	{
		internal readonly BigNumber Modulus, Exponent;

		public RsaPublicParams(BigNumber modulus, BigNumber exponent)
		{
			Modulus = modulus;
			Exponent = exponent;
		}
	}

	internal class RsaPrivateParams
	{
		internal readonly BigNumber Modulus, PublicExponent, PrivateExponent, P, Q, DP, DQ, QInv;

		public RsaPrivateParams(BigNumber modulus, BigNumber publicExponent, BigNumber privateExponent, BigNumber p, BigNumber q, BigNumber dp, BigNumber dq, BigNumber qInv)
		{
			Modulus = modulus;
			PublicExponent = publicExponent;
			PrivateExponent = privateExponent;
			P = p;
			Q = q;
			DP = dp;
			DQ = dq;
			QInv = qInv;
		}
	}

	internal class RsaPrivateExponentParams
	{
		internal readonly BigNumber Modulus, Exponent;

		public RsaPrivateExponentParams(BigNumber modulus, BigNumber exponent)
		{
			Modulus = modulus;
			Exponent = exponent;
		}
	}

	internal class DsaPublicParams
	{
		internal readonly BigNumber Y, P, Q, G;

		public DsaPublicParams(BigNumber y, BigNumber p, BigNumber q, BigNumber g)
		{
			Y = y;
			P = p;
			Q = q;
			G = g;
		}
	}

	internal class DsaPrivateParams
	{
		internal readonly BigNumber X, P, Q, G;

		public DsaPrivateParams(BigNumber x, BigNumber p, BigNumber q, BigNumber g)
		{
			X = x;
			P = p;
			Q = q;
			G = g;
		}
	}

	internal class EcPublicParams
	{
		internal readonly EcPoint Point;
		internal readonly EcCurveParams Curve;

		public EcPublicParams(EcPoint point, EcCurveParams curve)
		{
			Point = point;
			Curve = curve;
		}
	}

	internal class EcPrivateScalar
	{
		internal readonly BigNumber D;
		internal readonly EcCurveParams Curve;

		public EcPrivateScalar(BigNumber d, EcCurveParams curve)
		{
			D = d;
			Curve = curve;
		}
	}

	/// <summary>A checked public key (BouncyCastle key parameters).</summary>
	internal class PublicKeyHandle
	{
		internal readonly AsymmetricKeyParameter Key;

		internal PublicKeyHandle(AsymmetricKeyParameter key)
		{
			Key = key;
		}
	}

	/// <summary>A checked private key (BouncyCastle key parameters).</summary>
	internal class PrivateKeyHandle
	{
		internal readonly AsymmetricKeyParameter Key;

		internal PrivateKeyHandle(AsymmetricKeyParameter key)
		{
			Key = key;
		}
	}

	/// <summary>
	/// Turns key parameters into checked keys (Xb public, Xh private) for an algorithm (RSA, DSA,
	/// EC); the checks are BouncyCastle's (an EC point must lie on its curve, RSA/DSA values in range).
	/// </summary>
	internal class CryptoProvider
	{
		private readonly string algorithm;

		private CryptoProvider(string algorithm)
		{
			this.algorithm = algorithm;
		}

		public static CryptoProvider o(string algorithm) { return S(algorithm, null); }

		/// <summary>
		/// options is not used. Algorithm names are matched exactly: "rsa" is refused.
		/// </summary>
		public static CryptoProvider S(string algorithm, string options)
		{
			if (algorithm != "RSA" && algorithm != "DSA" && algorithm != "EC")
				throw new ConnectionException(280, "Unsupported key algorithm " + algorithm + ".");
			return new CryptoProvider(algorithm);
		}

		public PublicKeyHandle Xb(object parameters)
		{
			// The type of the parameters decides the key kind; algorithm only appears in the error
			// message.
			if (parameters is RsaPublicParams)
			{
				RsaPublicParams rsa = (RsaPublicParams)parameters;
				return new PublicKeyHandle(new RsaKeyParameters(false, rsa.Modulus.Value, rsa.Exponent.Value));
			}
			if (parameters is DsaPublicParams)
			{
				DsaPublicParams dsa = (DsaPublicParams)parameters;
				return new PublicKeyHandle(new DsaPublicKeyParameters(dsa.Y.Value, new DsaParameters(dsa.P.Value, dsa.Q.Value, dsa.G.Value)));
			}
			if (parameters is EcPublicParams)
			{
				EcPublicParams ec = (EcPublicParams)parameters;
				ECDomainParameters domain = ec.Curve.ToDomain();
				Org.BouncyCastle.Math.EC.ECPoint q = domain.Curve.CreatePoint(ec.Point.M().Value, ec.Point.D().Value);
				// A point that is not on the domain's curve is refused before any key is made.
				if (!q.IsValid())
					throw new ConnectionException(280, "The EC point is not on the curve.");
				return new PublicKeyHandle(new ECPublicKeyParameters(q, domain));
			}
			throw new ConnectionException(280, "Unsupported " + algorithm + " public key data.");
		}

		public PrivateKeyHandle Xh(object parameters)
		{
			if (parameters is RsaPrivateParams)
			{
				RsaPrivateParams rsa = (RsaPrivateParams)parameters;
				return new PrivateKeyHandle(new RsaPrivateCrtKeyParameters(rsa.Modulus.Value, rsa.PublicExponent.Value, rsa.PrivateExponent.Value, rsa.P.Value, rsa.Q.Value, rsa.DP.Value, rsa.DQ.Value, rsa.QInv.Value));
			}
			if (parameters is RsaPrivateExponentParams)
			{
				RsaPrivateExponentParams rsa = (RsaPrivateExponentParams)parameters;
				// This is an RSA private key from the modulus and private exponent alone, without
				// CRT values.
				return new PrivateKeyHandle(new RsaKeyParameters(true, rsa.Modulus.Value, rsa.Exponent.Value));
			}
			if (parameters is DsaPrivateParams)
			{
				DsaPrivateParams dsa = (DsaPrivateParams)parameters;
				return new PrivateKeyHandle(new DsaPrivateKeyParameters(dsa.X.Value, new DsaParameters(dsa.P.Value, dsa.Q.Value, dsa.G.Value)));
			}
			if (parameters is EcPrivateScalar)
			{
				EcPrivateScalar ec = (EcPrivateScalar)parameters;
				return new PrivateKeyHandle(new ECPrivateKeyParameters(ec.D.Value, ec.Curve.ToDomain()));
			}
			throw new ConnectionException(280, "Unsupported " + algorithm + " private key data.");
		}
	}

	/// <summary>Builds bytes: o appends a byte, M bytes, U the result.</summary>
	internal class ByteStringBuilder
	{
		private readonly MemoryStream bytes = new MemoryStream();

		public void o(byte value) { bytes.WriteByte(value); }
		public void M(byte[] value) { bytes.Write(value, 0, value.Length); }
		public byte[] U() { return bytes.ToArray(); }
	}

	internal static class ArrayCopier
	{
		/// <summary>Milliseconds of a steady clock.</summary>
		public static long nP() { return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond; }

		public static void q(byte[] source, int sourceIndex, byte[] destination, int destinationIndex, int length)
		{
			Array.Copy(source, sourceIndex, destination, destinationIndex, length);
		}
	}

	internal static class ByteEncoding
	{
		/// <summary>Zero-fills count bytes.</summary>
		public static void S(byte[] buffer, int offset, int count) { Array.Clear(buffer, offset, count); }

		/// <summary>Drops a leading zero byte (a BIT STRING's unused-bits count left on an encoded point).</summary>
		public static byte[] rS(byte[] data)
		{
			// At most one zero byte is dropped, and only when something remains: {0} stays {0},
			// and {0, 0, 4} gives {0, 4}.
			if (data.Length > 1 && data[0] == 0)
			{
				byte[] rest = new byte[data.Length - 1];
				Array.Copy(data, 1, rest, 0, rest.Length);
				return rest;
			}
			return data;
		}
	}
}
