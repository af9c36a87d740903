using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Math;
using ECPoint = Org.BouncyCastle.Math.EC.ECPoint;

namespace rfo170L {
	/// <summary>A prime curve's values (unsigned bytes): W the prime, ccz a, Q b, o/a the generator, b the order, cdg the cofactor.</summary>
	internal sealed class JHb {
		public byte[] W, ccz, Q, o, a, b, seed;
		public int cdg = 1;
		public string name;
		public JHb(byte[] prime, byte[] coefficientA, byte[] coefficientB, byte[] generatorX, byte[] generatorY, byte[] order, byte[] seed, string name) {
			W = prime; ccz = coefficientA; Q = coefficientB; o = generatorX; a = generatorY; b = order; this.seed = seed; this.name = name;
		}
	}

	/// <summary>
	/// Elliptic-curve Diffie-Hellman over the named prime curves (ids as the key exchange numbers them: 0 to 2 the NIST
	/// curves P-256/384/521, 7 to 14 secp160k1 to secp256k1), with the curve data from BouncyCastle. Statics: r(name or
	/// OID) gives a curve id, d its OID, M its values, J the id of given values, P its coordinate length; s/h encode and
	/// split a point, l pads a coordinate; r(private, peer, flag) is the shared secret. An instance (A sets the curve) makes
	/// a key pair (jG) or takes one (jQ).
	/// </summary>
	internal sealed class JHi : JHr {
		public static readonly string bzk = "1.2.840.10045.3.1.7";
		public static readonly string bzl = "1.3.132.0.34";
		public static readonly string F = "1.3.132.0.35";
		/// <summary>
		/// ids and names are parallel by index (id 0 is secp256r1); keep them in step.
		/// </summary>
		private static readonly int[] ids = { 0, 1, 2, 7, 8, 9, 10, 11, 12, 13, 14 };
		private static readonly string[] names = { "secp256r1", "secp384r1", "secp521r1", "secp160k1", "secp160r1", "secp160r2", "secp192k1", "secp192r1", "secp224k1", "secp224r1", "secp256k1" };

		private int curve = -1;
		private bool compressed;
		private JHG key;

		private static X9ECParameters Curve(int id) {
			int index = Array.IndexOf(ids, id);
			return index < 0 ? null : SecNamedCurves.GetByName(names[index]);
		}

		public static int r(string curveName) {
			if (curveName == null) return -1;
			for (int i = 0; i < names.Length; i++) {
				// Either the name (case ignored) or its dotted OID is accepted.
				if (string.Equals(curveName, names[i], StringComparison.OrdinalIgnoreCase) || curveName == SecNamedCurves.GetOid(names[i]).Id) return ids[i];
			}
			return -1;
		}

		public static string d(int id) {
			int index = Array.IndexOf(ids, id);
			return index < 0 ? null : SecNamedCurves.GetOid(names[index]).Id;
		}

		public static JHb M(int id) {
			X9ECParameters p = Curve(id);
			if (p == null) return null;
			ECPoint g = p.G.Normalize();
			JHb info = new JHb(p.Curve.Field.Characteristic.ToByteArrayUnsigned(), p.Curve.A.ToBigInteger().ToByteArrayUnsigned(), p.Curve.B.ToBigInteger().ToByteArrayUnsigned(),
				g.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), g.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), p.N.ToByteArrayUnsigned(), p.GetSeed(), names[Array.IndexOf(ids, id)]);
			info.cdg = p.H.IntValue;
			return info;
		}

		public static int J(JHb values) {
			foreach (int id in ids) {
				JHb known = M(id);
				// Values are compared as unsigned integers, so leading zero bytes do not matter.
				// The cofactor and the seed are not compared.
				if (Same(known.W, values.W) && Same(known.ccz, values.ccz) && Same(known.Q, values.Q) && Same(known.o, values.o) && Same(known.a, values.a) && Same(known.b, values.b)) return id;
			}
			return -1;
		}

		private static bool Same(byte[] x, byte[] y) { return x != null && y != null && new BigInteger(1, x).Equals(new BigInteger(1, y)); }

		public static int P(int id) {
			X9ECParameters p = Curve(id);
			// The coordinate length is the field bits rounded up to bytes: 521 bits give 66.
			return p == null ? -1 : (p.Curve.FieldSize + 7) / 8;
		}

		public static byte[] l(byte[] value, int length) {
			byte[] stripped = JHc.Nk(value);
			// A longer value keeps its last length bytes; a shorter one is left-padded with zeros.
			if (stripped.Length >= length) return JYo.b(stripped, stripped.Length - length, length);
			byte[] padded = new byte[length];
			Array.Copy(stripped, 0, padded, length - stripped.Length, stripped.Length);
			return padded;
		}

		public static byte[] s(bool compressed, byte[] x, byte[] y) {
			Jbm point = new Jbm();
			// The prefix is 2 or 3 by the parity of y when compressed, and 4 when not, as SEC 1
			// encodes points.
			point.J(compressed ? 2 + (y[y.Length - 1] & 1) : 4);
			point.x(x);
			if (!compressed) point.x(y);
			return point.s();
		}

		public static void h(byte[] point, ref byte[] x, ref byte[] y) {
			// This expects an uncompressed point: 65 bytes give a 32-byte x and a 32-byte y after
			// the prefix byte.
			int length = (point.Length - 1) / 2;
			x = JYo.b(point, 1, length);
			y = JYo.b(point, 1 + length, length);
		}

		public static byte[] r(byte[] privateKey, JHG peer, bool flag) {
			X9ECParameters p = Curve(peer.R);
			if (p == null) throw new CryptographicException("Unknown ECC curve id.");
			ECPoint shared = p.Curve.CreatePoint(new BigInteger(1, peer.t), new BigInteger(1, peer.l)).Multiply(new BigInteger(1, privateKey)).Normalize();
			// The point at infinity is rejected instead of giving a zero secret.
			if (shared.IsInfinity) throw new CryptographicException("Invalid ECDH peer key.");
			// The secret is the x coordinate, padded to the coordinate length.
			return l(shared.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), P(peer.R));
		}

		public void l(bool compressed) { this.compressed = compressed; }
		/// <summary>
		/// Setting the curve drops the key, so the next jG makes a new one.
		/// </summary>
		public void A(int curve) { this.curve = curve; key = null; }

		public override JHG jG(bool includePrivateParameters) {
			if (key == null) {
				X9ECParameters p = Curve(curve);
				if (p == null) throw new CryptographicException("Unknown ECC curve id.");
				BigInteger d;
				do {
					// The scalar is reduced mod the order and redrawn when zero, so it lies in 1
					// to n-1.
					d = new BigInteger(1, JHc.g((p.N.BitLength + 7) / 8)).Mod(p.N);
				} while (d.SignValue == 0);
				ECPoint q = p.G.Multiply(d).Normalize();
				key = new JHG();
				key.R = curve;
				// The private scalar is padded to the order's byte length, and the coordinates to
				// the field's.
				key.S = l(d.ToByteArrayUnsigned(), (p.N.BitLength + 7) / 8);
				key.t = l(q.AffineXCoord.ToBigInteger().ToByteArrayUnsigned(), P(curve));
				key.l = l(q.AffineYCoord.ToBigInteger().ToByteArrayUnsigned(), P(curve));
			}
			// The copy shares the key's arrays. The private part is left out unless asked for.
			JHG result = new JHG();
			result.R = key.R;
			result.t = key.t;
			result.l = key.l;
			if (includePrivateParameters) result.S = key.S;
			return result;
		}

		public override void jQ(JHG parameters) {
			// The given object is kept itself, and its curve replaces the one set by A.
			key = parameters;
			curve = parameters.R;
		}
	}
}
