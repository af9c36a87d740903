/*
 * Holds a local key and a peer public point for elliptic-curve key agreement, each tagged with an
 * integer curve id. SetCurve or SetNamedGroup must run first, because that call creates the peer
 * key object that key generation reads and SetPeerPoint fills. The peer point arrives as raw bytes
 * split into two equal halves. GetSharedSecret combines the local and peer keys only when their
 * curve ids match. Static tables translate between TLS named-group ids and internal curve ids.
 */
namespace rfo170L
{
	internal sealed class EcdhKeyExchange : KeyExchange
	{
		private JHG localKey = null;

		private JHG peerKey = null;

		public override byte[] GetOwnPublicValue()
		{
			// Built from the local key's two coordinate fields, so a key pair must first be
			// generated or set.
			byte[] result = JHi.s(false, localKey.t, localKey.l);
			return result;
		}

		public override byte[] GetPaddedPublicValue()
		{
			byte[] array = GetOwnPublicValue();
			return array;
		}

		public override void SetOwnPublicValue(Jwt value)
		{
		}

		public override void SetPeerPublicValue(Jwt value)
		{
		}

		public override void ComputeSharedSecret()
		{
		}

		public override void GenerateKeyPair(int bits)
		{
			// The bits argument is ignored; the curve comes from the peer key's id.
			GenerateEcKey();
		}

		public override byte[] GetSharedSecret()
		{
			byte[] result;
			if (localKey == null)
			{
				throw new System.Security.Cryptography.CryptographicException("Private key is missing. Should not happen.");
			}
			// Also requires the peer curve to have been set, since peerKey is read here.
			if (localKey.R != peerKey.R)
			{
				throw new System.Security.Cryptography.CryptographicException("Not on the same curve. Should not happen.");
			}
			result = JHi.r(localKey.S, peerKey, false);
			return result;
		}

		public override byte[] GetTrimmedSharedSecret()
		{
			byte[] result = GetSharedSecret();
			return result;
		}

		public void GenerateEcKey()
		{
			JHi ed = (JHi)JHc.d("ecdh");
			ed.l(false);
			ed.A(peerKey.R);
			localKey = ed.jG(true);
		}

		/// <summary>
		/// Replaces the local key without checking its curve; a mismatch only surfaces in
		/// GetSharedSecret.
		/// </summary>
		public void SetLocalKey(JHG key)
		{
			localKey = key;
		}

		public override void SetPeerPublicBytes(byte[] value)
		{
			// One byte is dropped before halving, e.g. 65 bytes give (65-1)/2 = 32 bytes per
			// coordinate.
			int num = (value.Length - 1) / 2;
			byte[] cb = new byte[num];
			byte[] array = new byte[num];
			JHi.h(value, ref cb, ref array);
			SetPeerPoint(cb, array);
		}

		public void SetPeerPoint(byte[] x, byte[] y)
		{
			peerKey.t = x;
			peerKey.l = y;
			// Records the coordinate length in bytes, or 0 when x is null.
			primeBits = ((x != null) ? x.Length : 0);
		}

		public void SetCurve(int curve)
		{
			// Created only once; later calls change just the curve id and keep any stored
			// coordinates.
			if (peerKey == null)
			{
				peerKey = new JHG();
			}
			peerKey.R = curve;
		}

		public void SetNamedGroup(int namedGroup, bool remember)
		{
			int named_curve = ToCurve(namedGroup);
			SetCurve(named_curve);
			// With remember false the curve changes but groupId keeps its old value.
			if (remember)
			{
				groupId = namedGroup;
			}
		}

		public int GetNamedGroup()
		{
			int result = ToNamedGroup(peerKey.R);
			return result;
		}

		public static int ToNamedGroup(int curve)
		{
			// Unlisted curve ids throw JYJ.
			switch (curve)
			{
			case 19:
				return 1;
			case 20:
				return 2;
			case 21:
				return 3;
			case 22:
				return 4;
			case 23:
				return 5;
			case 24:
				return 6;
			case 25:
				return 7;
			case 26:
				return 8;
			case 27:
				return 9;
			case 28:
				return 10;
			case 29:
				return 11;
			case 30:
				return 12;
			case 31:
				return 13;
			case 32:
				return 14;
			case 7:
				return 15;
			case 8:
				return 16;
			case 9:
				return 17;
			case 10:
				return 18;
			case 11:
				return 19;
			case 12:
				return 20;
			case 13:
				return 21;
			case 14:
				return 22;
			case 0:
				return 23;
			case 1:
				return 24;
			case 2:
				return 25;
			case 80:
				return 65281;
			default:
				throw new JYJ("Unknown ECC curve id.");
			}
		}

		public static int ToCurve(int namedGroup)
		{
			switch (namedGroup)
			{
			case 1:
				return 19;
			case 2:
				return 20;
			case 3:
				return 21;
			case 4:
				return 22;
			case 5:
				return 23;
			case 6:
				return 24;
			case 7:
				return 25;
			case 8:
				return 26;
			case 9:
				return 27;
			case 10:
				return 28;
			case 11:
				return 29;
			case 12:
				return 30;
			case 13:
				return 31;
			case 14:
				return 32;
			case 15:
				return 7;
			case 16:
				return 8;
			case 17:
				return 9;
			case 18:
				return 10;
			case 19:
				return 11;
			case 20:
				return 12;
			case 21:
				return 13;
			case 22:
				return 14;
			case 23:
				return 0;
			case 24:
				return 1;
			case 25:
				return 2;
			case 65281:
				return 80;
			// Both 65281 and 65282 give 80, while ToNamedGroup(80) returns 65281, so 65282 does
			// not round-trip.
			case 65282:
				return 80;
			default:
				throw new JYJ("Unknown TLS ECC curve id.");
			}
		}
	}
}
