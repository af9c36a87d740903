/*
 * Holds a fixed table of cipher suites and the per-connection cipher and MAC state built from one
 * of them. Static initializers run top to bottom, so the registry and suites containers exist
 * before the 45 static instances construct themselves and pass themselves into them; suiteNames is
 * a separate code-to-text table read only by GetName. SelectSuites and ChooseSuites filter the
 * registered entries by name, export status, version and certificate, while CreateByCode hands out
 * an initialized clone that carries its own keys and cached transforms. On such a clone the
 * working order is Initialize (already done by Clone), then SetKeyAndIv and SetMacKey, then
 * GetEncryptor or GetDecryptor, ProcessAead, Encrypt and Decrypt. The remaining statics derive
 * keyed digests and expanded byte strings from a hash id without touching any instance state.
 */
using System;

namespace App.DataProvider.EvdeFen
{
	/// <summary>
	/// Registered instances act as shared templates. Any instance that will hold keys, an IV or
	/// cached transforms should come from CreateByCode or Clone, because those fields belong to one
	/// object and the transforms are built once and then reused.
	/// </summary>
	internal sealed class CipherSuite
	{
		/// <summary>
		/// Read three ways: MatchesName uppercases it and looks for it as a substring, FindByName
		/// compares it exactly, and ToString prints it unchanged.
		/// </summary>
		private string name;
		/// <summary>
		/// Numeric suite id. It is the argument passed with registry at construction and in
		/// CreateByCode and ChooseSuites, and it is the value SelectSuites returns. All 45 table
		/// codes are distinct and below 65536.
		/// </summary>
		private int code;
		/// <summary>
		/// A value from 0 to 10. Values 1 to 10 fall into exactly one of IsAnonymous {9,10},
		/// IsRsaAuthenticated {1,2,4,7,8} or IsDssAuthenticated {3,5,6}, and IsExport picks one
		/// value from each group. Value 0, used by codes 4865 and 4866, matches none of these
		/// predicates and gets a null name.
		/// </summary>
		private int keyExchange;
		/// <summary>
		/// Hash id, also used as the MAC id. CreateHashAlgorithm accepts 1 to 4 and GetHashName
		/// accepts 1 to 5. Only the value 1 selects the 48-byte pads; every other value selects the
		/// 40-byte pads.
		/// </summary>
		private int macAlgorithm;
		/// <summary>
		/// Taken from the keyStrength constructor argument and handed back only by
		/// GetExplicitIvLength. In the table it is 2 for the SHA384 entries (mac id 4) and 1 for
		/// all others.
		/// </summary>
		private int strength;
		/// <summary>
		/// Taken from the iv constructor argument and returned only by GetFixedIvLength. It is 0
		/// for codes 4865 and 4866 and 12 for every other table entry.
		/// </summary>
		private int fixedIvLength;
		/// <summary>
		/// Passed to Aww.h to build the algorithm. GetIvSize also compares it literally with "DES"
		/// and "3DES", so the spelling must match exactly.
		/// </summary>
		private string cipherName;
		/// <summary>
		/// Stored in bytes as keyBits / 8. For example 192 becomes 24 and 40 becomes 5. Clone
		/// multiplies it by 8 to rebuild keyBits, and the round trip is exact because every key
		/// size in the table is a multiple of 8.
		/// </summary>
		private int keyLength;
		/// <summary>
		/// Set by Initialize through CreateHash. It stays null when macAlgorithm lies outside 1 to
		/// 4, and GetHashSize, SetMacKey and ComputeHash then have nothing to act on.
		/// </summary>
		private APo hash;
		/// <summary>
		/// The same array reference the caller gave to SetMacKey, with no copy made. Later changes
		/// the caller makes to that array show through GetMacKey.
		/// </summary>
		private byte[] macKey;
		/// <summary>
		/// Null until Initialize runs. Until then IsAead and IsStreamCipher return false, because
		/// `is` on null is false, and GetBlockSize throws.
		/// </summary>
		private System.Security.Cryptography.SymmetricAlgorithm algorithm;
		/// <summary>
		/// Created on the first GetEncryptor call and then reused for the rest of this object's
		/// life. A key or IV set after that first call does not reach it.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform encryptor;
		/// <summary>
		/// Created on the first GetDecryptor call and then cached, under the same rule as
		/// encryptor.
		/// </summary>
		private System.Security.Cryptography.ICryptoTransform decryptor;
		/// <summary>
		/// Kept apart from the algorithm's own IV. SetIv and GetIv only store and return it, and
		/// SetKeyAndIv never writes it.
		/// </summary>
		private byte[] iv;
		/// <summary>
		/// 768 when the eight- or nine-argument constructor is used, otherwise the value given (771
		/// or 772 in the table: 23, 20 and 2 entries respectively). SelectSuites compares it with
		/// maxVersion and ChooseSuites tests it for 772.
		/// </summary>
		private int version;

		/// <summary>
		/// Must stay above the static suite fields. C# runs static initializers in textual order,
		/// and each constructor at the table below passes this object to StoreHelper.p; if it were
		/// declared later it would still be null at that moment.
		/// </summary>
		private static ColumnProperties registry = new ColumnProperties();
		/// <summary>
		/// Filled by the constructor in declaration order, so SelectSuites with "*" and FindByName
		/// see suites in the order of the table below. Like registry, it must be initialized before
		/// the table.
		/// </summary>
		private static RowBuffer suites = new RowBuffer();
		/// <summary>
		/// Built once by CreateNameTable during static initialization. It covers many more codes
		/// than are registered, so GetName can label codes that CreateByCode cannot build.
		/// </summary>
		private static ColumnProperties suiteNames = CreateNameTable();

		/// <summary>
		/// 48 bytes of one repeated value, returned by GetInnerPad when macAlgorithm is 1. Callers
		/// receive this shared array itself, so writing into it changes it for every suite.
		/// </summary>
		public static byte[] pad1Md5 = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54
		};

		/// <summary>
		/// 40 bytes of the same value as pad1Md5. GetInnerPad returns it for every macAlgorithm
		/// other than 1, including 3 and 4.
		/// </summary>
		public static byte[] pad1Sha = new byte[]
		{
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54,
			54, 54, 54, 54, 54, 54, 54, 54
		};

		/// <summary>
		/// 48 bytes of a second repeated value, returned by GetOuterPad when macAlgorithm is 1.
		/// Like the other pads it is a shared, writable array.
		/// </summary>
		public static byte[] pad2Md5 = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92
		};

		/// <summary>
		/// 40-byte counterpart of pad2Md5, returned by GetOuterPad for every macAlgorithm other
		/// than 1.
		/// </summary>
		public static byte[] pad2Sha = new byte[]
		{
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92,
			92, 92, 92, 92, 92, 92, 92, 92
		};

		/// <summary>
		/// Argument order for the whole table: name, code, key exchange, mac id, cipher name, key
		/// bits, strength, fixed IV length, then the version and the register flag where given.
		/// This entry has key exchange 0 and a fixed IV length of 0, and 128 bits gives keyLength
		/// 16.
		/// </summary>
		internal static CipherSuite Tls13Aes128GcmSha256 = new CipherSuite("TLS_AES_128_GCM_SHA256", 4865, 0, 3, "AES-GCM", 128, 1, 0, 772, true);
		/// <summary>
		/// Mac id 4 and strength 2. Here 256 bits gives keyLength 32, and GetNonceLength returns 12
		/// for this code without reading the block size.
		/// </summary>
		internal static CipherSuite Tls13Aes256GcmSha384 = new CipherSuite("TLS_AES_256_GCM_SHA384", 4866, 0, 4, "AES-GCM", 256, 2, 0, 772, true);
		/// <summary>
		/// The ten-argument form sets version 771, so SelectSuites drops this entry whenever
		/// maxVersion is below 771.
		/// </summary>
		internal static CipherSuite DheRsaAes256CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA256", 107, 7, 3, "AES", 256, 1, 12, 771, true);
		internal static CipherSuite DheDssAes256CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA256", 106, 5, 3, "AES", 256, 1, 12, 771, true);
		/// <summary>
		/// The eight-argument form registers the entry with version 768, which passes every
		/// maxVersion of 768 or more.
		/// </summary>
		internal static CipherSuite DheRsaAes256CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_CBC_SHA", 57, 7, 2, "AES", 256, 1, 12);
		internal static CipherSuite DheDssAes256CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_CBC_SHA", 56, 5, 2, "AES", 256, 1, 12);
		internal static CipherSuite DheRsaAes128CbcSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA256", 103, 7, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite DheDssAes128CbcSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA256", 64, 5, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite DheRsaAes128CbcSha = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_CBC_SHA", 51, 7, 2, "AES", 128, 1, 12);
		internal static CipherSuite DheDssAes128CbcSha = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_CBC_SHA", 50, 5, 2, "AES", 128, 1, 12);
		/// <summary>
		/// 3DES with 192 bits gives keyLength 24, and GetIvSize gives 8 because the name is "3DES".
		/// </summary>
		internal static CipherSuite DheRsa3DesEdeCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA", 22, 7, 2, "3DES", 192, 1, 12);
		internal static CipherSuite DheDss3DesEdeCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA", 19, 5, 2, "3DES", 192, 1, 12);
		/// <summary>
		/// DES with 64 bits gives keyLength 8.
		/// </summary>
		internal static CipherSuite DheRsaDesCbcSha = new CipherSuite("TLS_DHE_RSA_WITH_DES_CBC_SHA", 21, 7, 2, "DES", 64, 1, 12);
		internal static CipherSuite DheDssDesCbcSha = new CipherSuite("TLS_DHE_DSS_WITH_DES_CBC_SHA", 18, 5, 2, "DES", 64, 1, 12);
		/// <summary>
		/// Key exchange 6 makes this entry both export and DSS-authenticated. The 40 key bits give
		/// keyLength 5, and GetIvSize yields 8 through the export-DES branch.
		/// </summary>
		internal static CipherSuite DheDssExportDes40CbcSha = new CipherSuite("TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA", 17, 6, 2, "DES", 40, 1, 12);
		/// <summary>
		/// Key exchange 8 makes this entry export and RSA-authenticated, and GetKeyExchangeName
		/// reports "DH Ephemeral".
		/// </summary>
		internal static CipherSuite DheRsaExportDes40CbcSha = new CipherSuite("TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA", 20, 8, 2, "DES", 40, 1, 12);
		internal static CipherSuite RsaAes256CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA256", 61, 1, 3, "AES", 256, 1, 12, 771, true);
		/// <summary>
		/// Key exchange 9 makes IsAnonymous true, so ChooseSuites accepts it whenever noAnonymous
		/// is false, even with a null certificate.
		/// </summary>
		internal static CipherSuite DhAnonAes256CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA256", 109, 9, 3, "AES", 256, 1, 12, 771, true);
		internal static CipherSuite RsaAes256CbcSha = new CipherSuite("TLS_RSA_WITH_AES_256_CBC_SHA", 53, 1, 2, "AES", 256, 1, 12);
		internal static CipherSuite DhAnonAes256CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_256_CBC_SHA", 58, 9, 2, "AES", 256, 1, 12);
		internal static CipherSuite RsaAes128CbcSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA256", 60, 1, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite DhAnonAes128CbcSha256 = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA256", 108, 9, 3, "AES", 128, 1, 12, 771, true);
		internal static CipherSuite RsaAes128CbcSha = new CipherSuite("TLS_RSA_WITH_AES_128_CBC_SHA", 47, 1, 2, "AES", 128, 1, 12);
		internal static CipherSuite DhAnonAes128CbcSha = new CipherSuite("TLS_DH_ANON_WITH_AES_128_CBC_SHA", 52, 9, 2, "AES", 128, 1, 12);
		internal static CipherSuite Rsa3DesEdeCbcSha = new CipherSuite("TLS_RSA_WITH_3DES_EDE_CBC_SHA", 10, 1, 2, "3DES", 192, 1, 12);
		internal static CipherSuite DhAnon3DesEdeCbcSha = new CipherSuite("TLS_DH_ANON_WITH_3DES_EDE_CBC_SHA", 27, 9, 2, "3DES", 192, 1, 12);
		internal static CipherSuite RsaDesCbcSha = new CipherSuite("TLS_RSA_WITH_DES_CBC_SHA", 9, 1, 2, "DES", 64, 1, 12);
		internal static CipherSuite DhAnonDesCbcSha = new CipherSuite("TLS_DH_ANON_WITH_DES_CBC_SHA", 26, 9, 2, "DES", 64, 1, 12);
		/// <summary>
		/// Key exchange 2 is the export member of the RSA group. It is dropped by both selectors
		/// when allowExport is false.
		/// </summary>
		internal static CipherSuite RsaExportDes40CbcSha = new CipherSuite("TLS_RSA_EXPORT_WITH_DES40_CBC_SHA", 8, 2, 2, "DES", 40, 1, 12);
		/// <summary>
		/// Key exchange 10 is both export and anonymous. The name uses lowercase "anon", so
		/// MatchesName looks for "TLS_DH_ANON_EXPORT_WITH_DES40_CBC_SHA" in the names string.
		/// </summary>
		internal static CipherSuite DhAnonExportDes40CbcSha = new CipherSuite("TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA", 25, 10, 2, "DES", 40, 1, 12);
		/// <summary>
		/// Mac id 1 selects the 48-byte pads, and GetHashName returns "MD5". With "RC4", GetIvSize
		/// falls through to 16.
		/// </summary>
		internal static CipherSuite RsaRc4128Md5 = new CipherSuite("TLS_RSA_WITH_RC4_128_MD5", 4, 1, 1, "RC4", 128, 1, 12);
		internal static CipherSuite RsaRc4128Sha = new CipherSuite("TLS_RSA_WITH_RC4_128_SHA", 5, 1, 2, "RC4", 128, 1, 12);
		internal static CipherSuite DhAnonRc4128Md5 = new CipherSuite("TLS_DH_anon_WITH_RC4_128_MD5", 24, 9, 1, "RC4", 128, 1, 12);
		/// <summary>
		/// An AES-GCM entry with key exchange 1. Unlike codes 4865 and 4866, it has a fixed IV
		/// length of 12, and its nonce length comes from the block size.
		/// </summary>
		internal static CipherSuite RsaAes128GcmSha256 = new CipherSuite("TLS_RSA_WITH_AES_128_GCM_SHA256", 156, 1, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite RsaAes256GcmSha384 = new CipherSuite("TLS_RSA_WITH_AES_256_GCM_SHA384", 157, 1, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite DheRsaAes128GcmSha256 = new CipherSuite("TLS_DHE_RSA_WITH_AES_128_GCM_SHA256", 158, 7, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite DheRsaAes256GcmSha384 = new CipherSuite("TLS_DHE_RSA_WITH_AES_256_GCM_SHA384", 159, 7, 4, "AES-GCM", 256, 2, 12, 771, true);
		/// <summary>
		/// Key exchange 4 is named "DH" and still counts as RSA-authenticated, so an AS() value of
		/// 1 accepts it in ChooseSuites.
		/// </summary>
		internal static CipherSuite DhRsaAes128GcmSha256 = new CipherSuite("TLS_DH_RSA_WITH_AES_128_GCM_SHA256", 160, 4, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite DhRsaAes256GcmSha384 = new CipherSuite("TLS_DH_RSA_WITH_AES_256_GCM_SHA384", 161, 4, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite DheDssAes128GcmSha256 = new CipherSuite("TLS_DHE_DSS_WITH_AES_128_GCM_SHA256", 162, 5, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite DheDssAes256GcmSha384 = new CipherSuite("TLS_DHE_DSS_WITH_AES_256_GCM_SHA384", 163, 5, 4, "AES-GCM", 256, 2, 12, 771, true);
		/// <summary>
		/// Key exchange 3 is named "DH" and counts as DSS-authenticated, so it pairs with an AS()
		/// value of 2 in ChooseSuites.
		/// </summary>
		internal static CipherSuite DhDssAes128GcmSha256 = new CipherSuite("TLS_DH_DSS_WITH_AES_128_GCM_SHA256", 164, 3, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite DhDssAes256GcmSha384 = new CipherSuite("TLS_DH_DSS_WITH_AES_256_GCM_SHA384", 165, 3, 4, "AES-GCM", 256, 2, 12, 771, true);
		internal static CipherSuite DhAnonAes128GcmSha256 = new CipherSuite("TLS_DH_anon_WITH_AES_128_GCM_SHA256", 166, 9, 3, "AES-GCM", 128, 1, 12, 771, true);
		internal static CipherSuite DhAnonAes256GcmSha384 = new CipherSuite("TLS_DH_anon_WITH_AES_256_GCM_SHA384", 167, 9, 4, "AES-GCM", 256, 2, 12, 771, true);

		/// <summary>
		/// Formats a code for display. It is not limited to registered suites, because the text
		/// comes from the larger table built by CreateNameTable.
		/// </summary>
		internal static string GetName(int code)
		{
			// The StoreHelper.e result for the boxed code, cast to string. Every value
			// CreateNameTable stores is a string, so the cast holds for any entry it put there.
			string result = (string)StoreHelper.e(suiteNames, (object)code);
			// When TextEncoder.BX returns true for the text, a fallback replaces it. The fallback
			// prints the code in decimal, so 6000 becomes "Unknown (6000)", while table entries
			// show hex.
			if (TextEncoder.BX(result))
			{
				result = "Unknown (" + code + ")";
			}
			return result;
		}

		/// <summary>
		/// Runs once, from the suiteNames initializer. Each call pairs a boxed int code with
		/// display text that repeats the code in hex, so 47 pairs with text ending "(0x002f)".
		/// </summary>
		internal static ColumnProperties CreateNameTable()
		{
			ColumnProperties table = new ColumnProperties();
			StoreHelper.p(table, (object)1, "TLS_RSA_WITH_NULL_MD5 (0x0001)");
			StoreHelper.p(table, (object)2, "TLS_RSA_WITH_NULL_SHA (0x0002)");
			StoreHelper.p(table, (object)3, "TLS_RSA_EXPORT_WITH_RC4_40_MD5 (0x0003)");
			StoreHelper.p(table, (object)4, "TLS_RSA_WITH_RC4_128_MD5 (0x0004)");
			StoreHelper.p(table, (object)5, "TLS_RSA_WITH_RC4_128_SHA (0x0005)");
			StoreHelper.p(table, (object)6, "TLS_RSA_EXPORT_WITH_RC2_CBC_40_MD5 (0x0006)");
			StoreHelper.p(table, (object)7, "TLS_RSA_WITH_IDEA_CBC_SHA (0x0007)");
			StoreHelper.p(table, (object)8, "TLS_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0008)");
			StoreHelper.p(table, (object)9, "TLS_RSA_WITH_DES_CBC_SHA (0x0009)");
			StoreHelper.p(table, (object)10, "TLS_RSA_WITH_3DES_EDE_CBC_SHA (0x000a)");
			StoreHelper.p(table, (object)11, "TLS_DH_DSS_EXPORT_WITH_DES40_CBC_SHA (0x000b)");
			StoreHelper.p(table, (object)12, "TLS_DH_DSS_WITH_DES_CBC_SHA (0x000c)");
			StoreHelper.p(table, (object)13, "TLS_DH_DSS_WITH_3DES_EDE_CBC_SHA (0x000d)");
			StoreHelper.p(table, (object)14, "TLS_DH_RSA_EXPORT_WITH_DES40_CBC_SHA (0x000e)");
			StoreHelper.p(table, (object)15, "TLS_DH_RSA_WITH_DES_CBC_SHA (0x000f)");
			StoreHelper.p(table, (object)16, "TLS_DH_RSA_WITH_3DES_EDE_CBC_SHA (0x0010)");
			StoreHelper.p(table, (object)17, "TLS_DHE_DSS_EXPORT_WITH_DES40_CBC_SHA (0x0011)");
			StoreHelper.p(table, (object)18, "TLS_DHE_DSS_WITH_DES_CBC_SHA (0x0012)");
			StoreHelper.p(table, (object)19, "TLS_DHE_DSS_WITH_3DES_EDE_CBC_SHA (0x0013)");
			StoreHelper.p(table, (object)20, "TLS_DHE_RSA_EXPORT_WITH_DES40_CBC_SHA (0x0014)");
			StoreHelper.p(table, (object)21, "TLS_DHE_RSA_WITH_DES_CBC_SHA (0x0015)");
			StoreHelper.p(table, (object)22, "TLS_DHE_RSA_WITH_3DES_EDE_CBC_SHA (0x0016)");
			StoreHelper.p(table, (object)23, "TLS_DH_anon_EXPORT_WITH_RC4_40_MD5 (0x0017)");
			StoreHelper.p(table, (object)24, "TLS_DH_anon_WITH_RC4_128_MD5 (0x0018)");
			StoreHelper.p(table, (object)25, "TLS_DH_anon_EXPORT_WITH_DES40_CBC_SHA (0x0019)");
			StoreHelper.p(table, (object)26, "TLS_DH_anon_WITH_DES_CBC_SHA (0x001a)");
			StoreHelper.p(table, (object)27, "TLS_DH_anon_WITH_3DES_EDE_CBC_SHA (0x001b)");
			StoreHelper.p(table, (object)28, "SSL_FORTEZZA_KEA_WITH_NULL_SHA (0x001c)");
			StoreHelper.p(table, (object)29, "SSL_FORTEZZA_KEA_WITH_FORTEZZA_CBC_SHA (0x001d)");
			StoreHelper.p(table, (object)30, "TLS_KRB5_WITH_DES_CBC_SHA (0x001e)");
			StoreHelper.p(table, (object)31, "TLS_KRB5_WITH_3DES_EDE_CBC_SHA (0x001f)");
			StoreHelper.p(table, (object)32, "TLS_KRB5_WITH_RC4_128_SHA (0x0020)");
			StoreHelper.p(table, (object)33, "TLS_KRB5_WITH_IDEA_CBC_SHA (0x0021)");
			StoreHelper.p(table, (object)34, "TLS_KRB5_WITH_DES_CBC_MD5 (0x0022)");
			StoreHelper.p(table, (object)35, "TLS_KRB5_WITH_3DES_EDE_CBC_MD5 (0x0023)");
			StoreHelper.p(table, (object)36, "TLS_KRB5_WITH_RC4_128_MD5 (0x0024)");
			StoreHelper.p(table, (object)37, "TLS_KRB5_WITH_IDEA_CBC_MD5 (0x0025)");
			StoreHelper.p(table, (object)38, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_SHA (0x0026)");
			StoreHelper.p(table, (object)39, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_SHA (0x0027)");
			StoreHelper.p(table, (object)40, "TLS_KRB5_EXPORT_WITH_RC4_40_SHA (0x0028)");
			StoreHelper.p(table, (object)41, "TLS_KRB5_EXPORT_WITH_DES_CBC_40_MD5 (0x0029)");
			StoreHelper.p(table, (object)42, "TLS_KRB5_EXPORT_WITH_RC2_CBC_40_MD5 (0x002a)");
			StoreHelper.p(table, (object)43, "TLS_KRB5_EXPORT_WITH_RC4_40_MD5 (0x002b)");
			StoreHelper.p(table, (object)44, "TLS_PSK_WITH_NULL_SHA (0x002c)");
			StoreHelper.p(table, (object)45, "TLS_DHE_PSK_WITH_NULL_SHA (0x002d)");
			StoreHelper.p(table, (object)46, "TLS_RSA_PSK_WITH_NULL_SHA (0x002e)");
			StoreHelper.p(table, (object)47, "TLS_RSA_WITH_AES_128_CBC_SHA (0x002f)");
			StoreHelper.p(table, (object)48, "TLS_DH_DSS_WITH_AES_128_CBC_SHA (0x0030)");
			StoreHelper.p(table, (object)49, "TLS_DH_RSA_WITH_AES_128_CBC_SHA (0x0031)");
			StoreHelper.p(table, (object)50, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA (0x0032)");
			StoreHelper.p(table, (object)51, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA (0x0033)");
			StoreHelper.p(table, (object)52, "TLS_DH_anon_WITH_AES_128_CBC_SHA (0x0034)");
			StoreHelper.p(table, (object)53, "TLS_RSA_WITH_AES_256_CBC_SHA (0x0035)");
			StoreHelper.p(table, (object)54, "TLS_DH_DSS_WITH_AES_256_CBC_SHA (0x0036)");
			StoreHelper.p(table, (object)55, "TLS_DH_RSA_WITH_AES_256_CBC_SHA (0x0037)");
			StoreHelper.p(table, (object)56, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA (0x0038)");
			StoreHelper.p(table, (object)57, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA (0x0039)");
			StoreHelper.p(table, (object)58, "TLS_DH_anon_WITH_AES_256_CBC_SHA (0x003a)");
			StoreHelper.p(table, (object)59, "TLS_RSA_WITH_NULL_SHA256 (0x003b)");
			StoreHelper.p(table, (object)60, "TLS_RSA_WITH_AES_128_CBC_SHA256 (0x003c)");
			StoreHelper.p(table, (object)61, "TLS_RSA_WITH_AES_256_CBC_SHA256 (0x003d)");
			StoreHelper.p(table, (object)62, "TLS_DH_DSS_WITH_AES_128_CBC_SHA256 (0x003e)");
			StoreHelper.p(table, (object)63, "TLS_DH_RSA_WITH_AES_128_CBC_SHA256 (0x003f)");
			StoreHelper.p(table, (object)64, "TLS_DHE_DSS_WITH_AES_128_CBC_SHA256 (0x0040)");
			StoreHelper.p(table, (object)65, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0041)");
			StoreHelper.p(table, (object)66, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0042)");
			StoreHelper.p(table, (object)67, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0043)");
			StoreHelper.p(table, (object)68, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA (0x0044)");
			StoreHelper.p(table, (object)69, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA (0x0045)");
			StoreHelper.p(table, (object)70, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA (0x0046)");
			// Codes jump from 70 to 96 here. Codes in such gaps have no entry, and GetName gives
			// them the "Unknown" form.
			StoreHelper.p(table, (object)96, "TLS_RSA_EXPORT1024_WITH_RC4_56_MD5 (0x0060)");
			StoreHelper.p(table, (object)97, "TLS_RSA_EXPORT1024_WITH_RC2_CBC_56_MD5 (0x0061)");
			StoreHelper.p(table, (object)98, "TLS_RSA_EXPORT1024_WITH_DES_CBC_SHA (0x0062)");
			StoreHelper.p(table, (object)99, "TLS_DHE_DSS_EXPORT1024_WITH_DES_CBC_SHA (0x0063)");
			StoreHelper.p(table, (object)100, "TLS_RSA_EXPORT1024_WITH_RC4_56_SHA (0x0064)");
			StoreHelper.p(table, (object)101, "TLS_DHE_DSS_EXPORT1024_WITH_RC4_56_SHA (0x0065)");
			StoreHelper.p(table, (object)102, "TLS_DHE_DSS_WITH_RC4_128_SHA (0x0066)");
			StoreHelper.p(table, (object)103, "TLS_DHE_RSA_WITH_AES_128_CBC_SHA256 (0x0067)");
			StoreHelper.p(table, (object)104, "TLS_DH_DSS_WITH_AES_256_CBC_SHA256 (0x0068)");
			StoreHelper.p(table, (object)105, "TLS_DH_RSA_WITH_AES_256_CBC_SHA256 (0x0069)");
			StoreHelper.p(table, (object)106, "TLS_DHE_DSS_WITH_AES_256_CBC_SHA256 (0x006a)");
			StoreHelper.p(table, (object)107, "TLS_DHE_RSA_WITH_AES_256_CBC_SHA256 (0x006b)");
			StoreHelper.p(table, (object)108, "TLS_DH_anon_WITH_AES_128_CBC_SHA256 (0x006c)");
			StoreHelper.p(table, (object)109, "TLS_DH_anon_WITH_AES_256_CBC_SHA256 (0x006d)");
			StoreHelper.p(table, (object)128, "TLS_GOSTR341094_WITH_28147_CNT_IMIT (0x0080)");
			StoreHelper.p(table, (object)129, "TLS_GOSTR341001_WITH_28147_CNT_IMIT (0x0081)");
			StoreHelper.p(table, (object)130, "TLS_GOSTR341094_WITH_NULL_GOSTR3411 (0x0082)");
			StoreHelper.p(table, (object)131, "TLS_GOSTR341001_WITH_NULL_GOSTR3411 (0x0083)");
			StoreHelper.p(table, (object)132, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0084)");
			StoreHelper.p(table, (object)133, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0085)");
			StoreHelper.p(table, (object)134, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0086)");
			StoreHelper.p(table, (object)135, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA (0x0087)");
			StoreHelper.p(table, (object)136, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA (0x0088)");
			StoreHelper.p(table, (object)137, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA (0x0089)");
			StoreHelper.p(table, (object)138, "TLS_PSK_WITH_RC4_128_SHA (0x008a)");
			StoreHelper.p(table, (object)139, "TLS_PSK_WITH_3DES_EDE_CBC_SHA (0x008b)");
			StoreHelper.p(table, (object)140, "TLS_PSK_WITH_AES_128_CBC_SHA (0x008c)");
			StoreHelper.p(table, (object)141, "TLS_PSK_WITH_AES_256_CBC_SHA (0x008d)");
			StoreHelper.p(table, (object)142, "TLS_DHE_PSK_WITH_RC4_128_SHA (0x008e)");
			StoreHelper.p(table, (object)143, "TLS_DHE_PSK_WITH_3DES_EDE_CBC_SHA (0x008f)");
			StoreHelper.p(table, (object)144, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA (0x0090)");
			StoreHelper.p(table, (object)145, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA (0x0091)");
			StoreHelper.p(table, (object)146, "TLS_RSA_PSK_WITH_RC4_128_SHA (0x0092)");
			StoreHelper.p(table, (object)147, "TLS_RSA_PSK_WITH_3DES_EDE_CBC_SHA (0x0093)");
			StoreHelper.p(table, (object)148, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA (0x0094)");
			StoreHelper.p(table, (object)149, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA (0x0095)");
			StoreHelper.p(table, (object)150, "TLS_RSA_WITH_SEED_CBC_SHA (0x0096)");
			StoreHelper.p(table, (object)151, "TLS_DH_DSS_WITH_SEED_CBC_SHA (0x0097)");
			StoreHelper.p(table, (object)152, "TLS_DH_RSA_WITH_SEED_CBC_SHA (0x0098)");
			StoreHelper.p(table, (object)153, "TLS_DHE_DSS_WITH_SEED_CBC_SHA (0x0099)");
			StoreHelper.p(table, (object)154, "TLS_DHE_RSA_WITH_SEED_CBC_SHA (0x009a)");
			StoreHelper.p(table, (object)155, "TLS_DH_anon_WITH_SEED_CBC_SHA (0x009b)");
			StoreHelper.p(table, (object)156, "TLS_RSA_WITH_AES_128_GCM_SHA256 (0x009c)");
			StoreHelper.p(table, (object)157, "TLS_RSA_WITH_AES_256_GCM_SHA384 (0x009d)");
			StoreHelper.p(table, (object)158, "TLS_DHE_RSA_WITH_AES_128_GCM_SHA256 (0x009e)");
			StoreHelper.p(table, (object)159, "TLS_DHE_RSA_WITH_AES_256_GCM_SHA384 (0x009f)");
			StoreHelper.p(table, (object)160, "TLS_DH_RSA_WITH_AES_128_GCM_SHA256 (0x00a0)");
			StoreHelper.p(table, (object)161, "TLS_DH_RSA_WITH_AES_256_GCM_SHA384 (0x00a1)");
			StoreHelper.p(table, (object)162, "TLS_DHE_DSS_WITH_AES_128_GCM_SHA256 (0x00a2)");
			StoreHelper.p(table, (object)163, "TLS_DHE_DSS_WITH_AES_256_GCM_SHA384 (0x00a3)");
			StoreHelper.p(table, (object)164, "TLS_DH_DSS_WITH_AES_128_GCM_SHA256 (0x00a4)");
			StoreHelper.p(table, (object)165, "TLS_DH_DSS_WITH_AES_256_GCM_SHA384 (0x00a5)");
			StoreHelper.p(table, (object)166, "TLS_DH_anon_WITH_AES_128_GCM_SHA256 (0x00a6)");
			StoreHelper.p(table, (object)167, "TLS_DH_anon_WITH_AES_256_GCM_SHA384 (0x00a7)");
			StoreHelper.p(table, (object)168, "TLS_PSK_WITH_AES_128_GCM_SHA256 (0x00a8)");
			StoreHelper.p(table, (object)169, "TLS_PSK_WITH_AES_256_GCM_SHA384 (0x00a9)");
			StoreHelper.p(table, (object)170, "TLS_DHE_PSK_WITH_AES_128_GCM_SHA256 (0x00aa)");
			StoreHelper.p(table, (object)171, "TLS_DHE_PSK_WITH_AES_256_GCM_SHA384 (0x00ab)");
			StoreHelper.p(table, (object)172, "TLS_RSA_PSK_WITH_AES_128_GCM_SHA256 (0x00ac)");
			StoreHelper.p(table, (object)173, "TLS_RSA_PSK_WITH_AES_256_GCM_SHA384 (0x00ad)");
			StoreHelper.p(table, (object)174, "TLS_PSK_WITH_AES_128_CBC_SHA256 (0x00ae)");
			StoreHelper.p(table, (object)175, "TLS_PSK_WITH_AES_256_CBC_SHA384 (0x00af)");
			StoreHelper.p(table, (object)176, "TLS_PSK_WITH_NULL_SHA256 (0x00b0)");
			StoreHelper.p(table, (object)177, "TLS_PSK_WITH_NULL_SHA384 (0x00b1)");
			StoreHelper.p(table, (object)178, "TLS_DHE_PSK_WITH_AES_128_CBC_SHA256 (0x00b2)");
			StoreHelper.p(table, (object)179, "TLS_DHE_PSK_WITH_AES_256_CBC_SHA384 (0x00b3)");
			StoreHelper.p(table, (object)180, "TLS_DHE_PSK_WITH_NULL_SHA256 (0x00b4)");
			StoreHelper.p(table, (object)181, "TLS_DHE_PSK_WITH_NULL_SHA384 (0x00b5)");
			StoreHelper.p(table, (object)182, "TLS_RSA_PSK_WITH_AES_128_CBC_SHA256 (0x00b6)");
			StoreHelper.p(table, (object)183, "TLS_RSA_PSK_WITH_AES_256_CBC_SHA384 (0x00b7)");
			StoreHelper.p(table, (object)184, "TLS_RSA_PSK_WITH_NULL_SHA256 (0x00b8)");
			StoreHelper.p(table, (object)185, "TLS_RSA_PSK_WITH_NULL_SHA384 (0x00b9)");
			StoreHelper.p(table, (object)186, "TLS_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00ba)");
			StoreHelper.p(table, (object)187, "TLS_DH_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bb)");
			StoreHelper.p(table, (object)188, "TLS_DH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00bc)");
			StoreHelper.p(table, (object)189, "TLS_DHE_DSS_WITH_CAMELLIA_128_CBC_SHA256 (0x00bd)");
			StoreHelper.p(table, (object)190, "TLS_DHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0x00be)");
			StoreHelper.p(table, (object)191, "TLS_DH_anon_WITH_CAMELLIA_128_CBC_SHA256 (0x00bf)");
			StoreHelper.p(table, (object)192, "TLS_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c0)");
			StoreHelper.p(table, (object)193, "TLS_DH_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c1)");
			StoreHelper.p(table, (object)194, "TLS_DH_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c2)");
			StoreHelper.p(table, (object)195, "TLS_DHE_DSS_WITH_CAMELLIA_256_CBC_SHA256 (0x00c3)");
			StoreHelper.p(table, (object)196, "TLS_DHE_RSA_WITH_CAMELLIA_256_CBC_SHA256 (0x00c4)");
			StoreHelper.p(table, (object)197, "TLS_DH_anon_WITH_CAMELLIA_256_CBC_SHA256 (0x00c5)");
			// From here the codes have a high byte of 0xc0; 49153 is 0xc001. None of these codes
			// has a registered instance, so ChooseSuites skips them.
			StoreHelper.p(table, (object)49153, "TLS_ECDH_ECDSA_WITH_NULL_SHA (0xc001)");
			StoreHelper.p(table, (object)49154, "TLS_ECDH_ECDSA_WITH_RC4_128_SHA (0xc002)");
			StoreHelper.p(table, (object)49155, "TLS_ECDH_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc003)");
			StoreHelper.p(table, (object)49156, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA (0xc004)");
			StoreHelper.p(table, (object)49157, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA (0xc005)");
			StoreHelper.p(table, (object)49158, "TLS_ECDHE_ECDSA_WITH_NULL_SHA (0xc006)");
			StoreHelper.p(table, (object)49159, "TLS_ECDHE_ECDSA_WITH_RC4_128_SHA (0xc007)");
			StoreHelper.p(table, (object)49160, "TLS_ECDHE_ECDSA_WITH_3DES_EDE_CBC_SHA (0xc008)");
			StoreHelper.p(table, (object)49161, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA (0xc009)");
			StoreHelper.p(table, (object)49162, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA (0xc00a)");
			StoreHelper.p(table, (object)49163, "TLS_ECDH_RSA_WITH_NULL_SHA (0xc00b)");
			StoreHelper.p(table, (object)49164, "TLS_ECDH_RSA_WITH_RC4_128_SHA (0xc00c)");
			StoreHelper.p(table, (object)49165, "TLS_ECDH_RSA_WITH_3DES_EDE_CBC_SHA (0xc00d)");
			StoreHelper.p(table, (object)49166, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA (0xc00e)");
			StoreHelper.p(table, (object)49167, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA (0xc00f)");
			StoreHelper.p(table, (object)49168, "TLS_ECDHE_RSA_WITH_NULL_SHA (0xc010)");
			StoreHelper.p(table, (object)49169, "TLS_ECDHE_RSA_WITH_RC4_128_SHA (0xc011)");
			StoreHelper.p(table, (object)49170, "TLS_ECDHE_RSA_WITH_3DES_EDE_CBC_SHA (0xc012)");
			StoreHelper.p(table, (object)49171, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA (0xc013)");
			StoreHelper.p(table, (object)49172, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA (0xc014)");
			StoreHelper.p(table, (object)49173, "TLS_ECDH_anon_WITH_NULL_SHA (0xc015)");
			StoreHelper.p(table, (object)49174, "TLS_ECDH_anon_WITH_RC4_128_SHA (0xc016)");
			StoreHelper.p(table, (object)49175, "TLS_ECDH_anon_WITH_3DES_EDE_CBC_SHA (0xc017)");
			StoreHelper.p(table, (object)49176, "TLS_ECDH_anon_WITH_AES_128_CBC_SHA (0xc018)");
			StoreHelper.p(table, (object)49177, "TLS_ECDH_anon_WITH_AES_256_CBC_SHA (0xc019)");
			StoreHelper.p(table, (object)49178, "TLS_SRP_SHA_WITH_3DES_EDE_CBC_SHA (0xc01a)");
			StoreHelper.p(table, (object)49179, "TLS_SRP_SHA_RSA_WITH_3DES_EDE_CBC_SHA (0xc01b)");
			StoreHelper.p(table, (object)49180, "TLS_SRP_SHA_DSS_WITH_3DES_EDE_CBC_SHA (0xc01c)");
			StoreHelper.p(table, (object)49181, "TLS_SRP_SHA_WITH_AES_128_CBC_SHA (0xc01d)");
			StoreHelper.p(table, (object)49182, "TLS_SRP_SHA_RSA_WITH_AES_128_CBC_SHA (0xc01e)");
			StoreHelper.p(table, (object)49183, "TLS_SRP_SHA_DSS_WITH_AES_128_CBC_SHA (0xc01f)");
			StoreHelper.p(table, (object)49184, "TLS_SRP_SHA_WITH_AES_256_CBC_SHA (0xc020)");
			StoreHelper.p(table, (object)49185, "TLS_SRP_SHA_RSA_WITH_AES_256_CBC_SHA (0xc021)");
			StoreHelper.p(table, (object)49186, "TLS_SRP_SHA_DSS_WITH_AES_256_CBC_SHA (0xc022)");
			StoreHelper.p(table, (object)49187, "TLS_ECDHE_ECDSA_WITH_AES_128_CBC_SHA256 (0xc023)");
			StoreHelper.p(table, (object)49188, "TLS_ECDHE_ECDSA_WITH_AES_256_CBC_SHA384 (0xc024)");
			StoreHelper.p(table, (object)49189, "TLS_ECDH_ECDSA_WITH_AES_128_CBC_SHA256 (0xc025)");
			StoreHelper.p(table, (object)49190, "TLS_ECDH_ECDSA_WITH_AES_256_CBC_SHA384 (0xc026)");
			StoreHelper.p(table, (object)49191, "TLS_ECDHE_RSA_WITH_AES_128_CBC_SHA256 (0xc027)");
			StoreHelper.p(table, (object)49192, "TLS_ECDHE_RSA_WITH_AES_256_CBC_SHA384 (0xc028)");
			StoreHelper.p(table, (object)49193, "TLS_ECDH_RSA_WITH_AES_128_CBC_SHA256 (0xc029)");
			StoreHelper.p(table, (object)49194, "TLS_ECDH_RSA_WITH_AES_256_CBC_SHA384 (0xc02a)");
			StoreHelper.p(table, (object)49195, "TLS_ECDHE_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02b)");
			StoreHelper.p(table, (object)49196, "TLS_ECDHE_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02c)");
			StoreHelper.p(table, (object)49197, "TLS_ECDH_ECDSA_WITH_AES_128_GCM_SHA256 (0xc02d)");
			StoreHelper.p(table, (object)49198, "TLS_ECDH_ECDSA_WITH_AES_256_GCM_SHA384 (0xc02e)");
			StoreHelper.p(table, (object)49199, "TLS_ECDHE_RSA_WITH_AES_128_GCM_SHA256 (0xc02f)");
			StoreHelper.p(table, (object)49200, "TLS_ECDHE_RSA_WITH_AES_256_GCM_SHA384 (0xc030)");
			StoreHelper.p(table, (object)49201, "TLS_ECDH_RSA_WITH_AES_128_GCM_SHA256 (0xc031)");
			StoreHelper.p(table, (object)49202, "TLS_ECDH_RSA_WITH_AES_256_GCM_SHA384 (0xc032)");
			StoreHelper.p(table, (object)49203, "TLS_ECDHE_PSK_WITH_RC4_128_SHA (0xc033)");
			StoreHelper.p(table, (object)49204, "TLS_ECDHE_PSK_WITH_3DES_EDE_CBC_SHA (0xc034)");
			StoreHelper.p(table, (object)49205, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA (0xc035)");
			StoreHelper.p(table, (object)49206, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA (0xc036)");
			StoreHelper.p(table, (object)49207, "TLS_ECDHE_PSK_WITH_AES_128_CBC_SHA256 (0xc037)");
			StoreHelper.p(table, (object)49208, "TLS_ECDHE_PSK_WITH_AES_256_CBC_SHA384 (0xc038)");
			StoreHelper.p(table, (object)49209, "TLS_ECDHE_PSK_WITH_NULL_SHA (0xc039)");
			StoreHelper.p(table, (object)49210, "TLS_ECDHE_PSK_WITH_NULL_SHA256 (0xc03a)");
			StoreHelper.p(table, (object)49211, "TLS_ECDHE_PSK_WITH_NULL_SHA384 (0xc03b)");
			StoreHelper.p(table, (object)49212, "TLS_RSA_WITH_ARIA_128_CBC_SHA256 (0xc03c)");
			StoreHelper.p(table, (object)49213, "TLS_RSA_WITH_ARIA_256_CBC_SHA384 (0xc03d)");
			StoreHelper.p(table, (object)49214, "TLS_DH_DSS_WITH_ARIA_128_CBC_SHA256 (0xc03e)");
			StoreHelper.p(table, (object)49215, "TLS_DH_DSS_WITH_ARIA_256_CBC_SHA384 (0xc03f)");
			StoreHelper.p(table, (object)49216, "TLS_DH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc040)");
			StoreHelper.p(table, (object)49217, "TLS_DH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc041)");
			StoreHelper.p(table, (object)49218, "TLS_DHE_DSS_WITH_ARIA_128_CBC_SHA256 (0xc042)");
			StoreHelper.p(table, (object)49219, "TLS_DHE_DSS_WITH_ARIA_256_CBC_SHA384 (0xc043)");
			StoreHelper.p(table, (object)49220, "TLS_DHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc044)");
			StoreHelper.p(table, (object)49221, "TLS_DHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc045)");
			StoreHelper.p(table, (object)49222, "TLS_DH_anon_WITH_ARIA_128_CBC_SHA256 (0xc046)");
			StoreHelper.p(table, (object)49223, "TLS_DH_anon_WITH_ARIA_256_CBC_SHA384 (0xc047)");
			StoreHelper.p(table, (object)49224, "TLS_ECDHE_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc048)");
			StoreHelper.p(table, (object)49225, "TLS_ECDHE_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc049)");
			StoreHelper.p(table, (object)49226, "TLS_ECDH_ECDSA_WITH_ARIA_128_CBC_SHA256 (0xc04a)");
			StoreHelper.p(table, (object)49227, "TLS_ECDH_ECDSA_WITH_ARIA_256_CBC_SHA384 (0xc04b)");
			StoreHelper.p(table, (object)49228, "TLS_ECDHE_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04c)");
			StoreHelper.p(table, (object)49229, "TLS_ECDHE_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04d)");
			StoreHelper.p(table, (object)49230, "TLS_ECDH_RSA_WITH_ARIA_128_CBC_SHA256 (0xc04e)");
			StoreHelper.p(table, (object)49231, "TLS_ECDH_RSA_WITH_ARIA_256_CBC_SHA384 (0xc04f)");
			StoreHelper.p(table, (object)49232, "TLS_RSA_WITH_ARIA_128_GCM_SHA256 (0xc050)");
			StoreHelper.p(table, (object)49233, "TLS_RSA_WITH_ARIA_256_GCM_SHA384 (0xc051)");
			StoreHelper.p(table, (object)49234, "TLS_DHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc052)");
			StoreHelper.p(table, (object)49235, "TLS_DHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc053)");
			StoreHelper.p(table, (object)49236, "TLS_DH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc054)");
			StoreHelper.p(table, (object)49237, "TLS_DH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc055)");
			StoreHelper.p(table, (object)49238, "TLS_DHE_DSS_WITH_ARIA_128_GCM_SHA256 (0xc056)");
			StoreHelper.p(table, (object)49239, "TLS_DHE_DSS_WITH_ARIA_256_GCM_SHA384 (0xc057)");
			StoreHelper.p(table, (object)49240, "TLS_DH_DSS_WITH_ARIA_128_GCM_SHA256 (0xc058)");
			StoreHelper.p(table, (object)49241, "TLS_DH_DSS_WITH_ARIA_256_GCM_SHA384 (0xc059)");
			StoreHelper.p(table, (object)49242, "TLS_DH_anon_WITH_ARIA_128_GCM_SHA256 (0xc05a)");
			StoreHelper.p(table, (object)49243, "TLS_DH_anon_WITH_ARIA_256_GCM_SHA384 (0xc05b)");
			StoreHelper.p(table, (object)49244, "TLS_ECDHE_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05c)");
			StoreHelper.p(table, (object)49245, "TLS_ECDHE_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05d)");
			StoreHelper.p(table, (object)49246, "TLS_ECDH_ECDSA_WITH_ARIA_128_GCM_SHA256 (0xc05e)");
			StoreHelper.p(table, (object)49247, "TLS_ECDH_ECDSA_WITH_ARIA_256_GCM_SHA384 (0xc05f)");
			StoreHelper.p(table, (object)49248, "TLS_ECDHE_RSA_WITH_ARIA_128_GCM_SHA256 (0xc060)");
			StoreHelper.p(table, (object)49249, "TLS_ECDHE_RSA_WITH_ARIA_256_GCM_SHA384 (0xc061)");
			StoreHelper.p(table, (object)49250, "TLS_ECDH_RSA_WITH_ARIA_128_GCM_SHA256 (0xc062)");
			StoreHelper.p(table, (object)49251, "TLS_ECDH_RSA_WITH_ARIA_256_GCM_SHA384 (0xc063)");
			StoreHelper.p(table, (object)49252, "TLS_PSK_WITH_ARIA_128_CBC_SHA256 (0xc064)");
			StoreHelper.p(table, (object)49253, "TLS_PSK_WITH_ARIA_256_CBC_SHA384 (0xc065)");
			StoreHelper.p(table, (object)49254, "TLS_DHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc066)");
			StoreHelper.p(table, (object)49255, "TLS_DHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc067)");
			StoreHelper.p(table, (object)49256, "TLS_RSA_PSK_WITH_ARIA_128_CBC_SHA256 (0xc068)");
			StoreHelper.p(table, (object)49257, "TLS_RSA_PSK_WITH_ARIA_256_CBC_SHA384 (0xc069)");
			StoreHelper.p(table, (object)49258, "TLS_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06a)");
			StoreHelper.p(table, (object)49259, "TLS_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06b)");
			StoreHelper.p(table, (object)49260, "TLS_DHE_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06c)");
			StoreHelper.p(table, (object)49261, "TLS_DHE_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06d)");
			StoreHelper.p(table, (object)49262, "TLS_RSA_PSK_WITH_ARIA_128_GCM_SHA256 (0xc06e)");
			StoreHelper.p(table, (object)49263, "TLS_RSA_PSK_WITH_ARIA_256_GCM_SHA384 (0xc06f)");
			StoreHelper.p(table, (object)49264, "TLS_ECDHE_PSK_WITH_ARIA_128_CBC_SHA256 (0xc070)");
			StoreHelper.p(table, (object)49265, "TLS_ECDHE_PSK_WITH_ARIA_256_CBC_SHA384 (0xc071)");
			StoreHelper.p(table, (object)49266, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc072)");
			StoreHelper.p(table, (object)49267, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc073)");
			StoreHelper.p(table, (object)49268, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc074)");
			StoreHelper.p(table, (object)49269, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc075)");
			StoreHelper.p(table, (object)49270, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc076)");
			StoreHelper.p(table, (object)49271, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc077)");
			StoreHelper.p(table, (object)49272, "TLS_ECDH_RSA_WITH_CAMELLIA_128_CBC_SHA256 (0xc078)");
			StoreHelper.p(table, (object)49273, "TLS_ECDH_RSA_WITH_CAMELLIA_256_CBC_SHA384 (0xc079)");
			StoreHelper.p(table, (object)49274, "TLS_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07a)");
			StoreHelper.p(table, (object)49275, "TLS_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07b)");
			StoreHelper.p(table, (object)49276, "TLS_DHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07c)");
			StoreHelper.p(table, (object)49277, "TLS_DHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07d)");
			StoreHelper.p(table, (object)49278, "TLS_DH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc07e)");
			StoreHelper.p(table, (object)49279, "TLS_DH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc07f)");
			StoreHelper.p(table, (object)49280, "TLS_DHE_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc080)");
			StoreHelper.p(table, (object)49281, "TLS_DHE_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc081)");
			StoreHelper.p(table, (object)49282, "TLS_DH_DSS_WITH_CAMELLIA_128_GCM_SHA256 (0xc082)");
			StoreHelper.p(table, (object)49283, "TLS_DH_DSS_WITH_CAMELLIA_256_GCM_SHA384 (0xc083)");
			StoreHelper.p(table, (object)49284, "TLS_DH_anon_WITH_CAMELLIA_128_GCM_SHA256 (0xc084)");
			StoreHelper.p(table, (object)49285, "TLS_DH_anon_WITH_CAMELLIA_256_GCM_SHA384 (0xc085)");
			StoreHelper.p(table, (object)49286, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc086)");
			StoreHelper.p(table, (object)49287, "TLS_ECDHE_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc087)");
			StoreHelper.p(table, (object)49288, "TLS_ECDH_ECDSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc088)");
			StoreHelper.p(table, (object)49289, "TLS_ECDH_ECDSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc089)");
			StoreHelper.p(table, (object)49290, "TLS_ECDHE_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08a)");
			StoreHelper.p(table, (object)49291, "TLS_ECDHE_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08b)");
			StoreHelper.p(table, (object)49292, "TLS_ECDH_RSA_WITH_CAMELLIA_128_GCM_SHA256 (0xc08c)");
			StoreHelper.p(table, (object)49293, "TLS_ECDH_RSA_WITH_CAMELLIA_256_GCM_SHA384 (0xc08d)");
			StoreHelper.p(table, (object)49294, "TLS_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc08e)");
			StoreHelper.p(table, (object)49295, "TLS_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc08f)");
			StoreHelper.p(table, (object)49296, "TLS_DHE_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc090)");
			StoreHelper.p(table, (object)49297, "TLS_DHE_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc091)");
			StoreHelper.p(table, (object)49298, "TLS_RSA_PSK_WITH_CAMELLIA_128_GCM_SHA256 (0xc092)");
			StoreHelper.p(table, (object)49299, "TLS_RSA_PSK_WITH_CAMELLIA_256_GCM_SHA384 (0xc093)");
			StoreHelper.p(table, (object)49300, "TLS_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc094)");
			StoreHelper.p(table, (object)49301, "TLS_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc095)");
			StoreHelper.p(table, (object)49302, "TLS_DHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc096)");
			StoreHelper.p(table, (object)49303, "TLS_DHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc097)");
			StoreHelper.p(table, (object)49304, "TLS_RSA_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc098)");
			StoreHelper.p(table, (object)49305, "TLS_RSA_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc099)");
			StoreHelper.p(table, (object)49306, "TLS_ECDHE_PSK_WITH_CAMELLIA_128_CBC_SHA256 (0xc09a)");
			StoreHelper.p(table, (object)49307, "TLS_ECDHE_PSK_WITH_CAMELLIA_256_CBC_SHA384 (0xc09b)");
			StoreHelper.p(table, (object)49308, "TLS_RSA_WITH_AES_128_CCM (0xc09c)");
			StoreHelper.p(table, (object)49309, "TLS_RSA_WITH_AES_256_CCM (0xc09d)");
			StoreHelper.p(table, (object)49310, "TLS_DHE_RSA_WITH_AES_128_CCM (0xc09e)");
			StoreHelper.p(table, (object)49311, "TLS_DHE_RSA_WITH_AES_256_CCM (0xc09f)");
			StoreHelper.p(table, (object)49312, "TLS_RSA_WITH_AES_128_CCM_8 (0xc0a0)");
			StoreHelper.p(table, (object)49313, "TLS_RSA_WITH_AES_256_CCM_8 (0xc0a1)");
			StoreHelper.p(table, (object)49314, "TLS_DHE_RSA_WITH_AES_128_CCM_8 (0xc0a2)");
			StoreHelper.p(table, (object)49315, "TLS_DHE_RSA_WITH_AES_256_CCM_8 (0xc0a3)");
			StoreHelper.p(table, (object)49316, "TLS_PSK_WITH_AES_128_CCM (0xc0a4)");
			StoreHelper.p(table, (object)49317, "TLS_PSK_WITH_AES_256_CCM (0xc0a5)");
			StoreHelper.p(table, (object)49318, "TLS_DHE_PSK_WITH_AES_128_CCM (0xc0a6)");
			StoreHelper.p(table, (object)49319, "TLS_DHE_PSK_WITH_AES_256_CCM (0xc0a7)");
			StoreHelper.p(table, (object)49320, "TLS_PSK_WITH_AES_128_CCM_8 (0xc0a8)");
			StoreHelper.p(table, (object)49321, "TLS_PSK_WITH_AES_256_CCM_8 (0xc0a9)");
			StoreHelper.p(table, (object)49322, "TLS_PSK_DHE_WITH_AES_128_CCM_8 (0xc0aa)");
			StoreHelper.p(table, (object)49323, "TLS_PSK_DHE_WITH_AES_256_CCM_8 (0xc0ab)");
			StoreHelper.p(table, (object)49324, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM (0xc0ac)");
			StoreHelper.p(table, (object)49325, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM (0xc0ad)");
			StoreHelper.p(table, (object)49326, "TLS_ECDHE_ECDSA_WITH_AES_128_CCM_8 (0xc0ae)");
			StoreHelper.p(table, (object)49327, "TLS_ECDHE_ECDSA_WITH_AES_256_CCM_8 (0xc0af)");
			StoreHelper.p(table, (object)52243, "TLS_ECDHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc13)");
			StoreHelper.p(table, (object)52244, "TLS_ECDHE_ECDSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc14)");
			StoreHelper.p(table, (object)52245, "TLS_DHE_RSA_WITH_CHACHA20_POLY1305_SHA256 (0xcc15)");
			StoreHelper.p(table, (object)65278, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xfefe)");
			StoreHelper.p(table, (object)65279, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xfeff)");
			StoreHelper.p(table, (object)65504, "SSL_RSA_FIPS_WITH_3DES_EDE_CBC_SHA (0xffe0)");
			StoreHelper.p(table, (object)65505, "SSL_RSA_FIPS_WITH_DES_CBC_SHA (0xffe1)");
			// These codes exceed 65535 and their text shows six hex digits; for example 65664 is
			// 0x010080. Such codes have a bit inside the 0xFF0000 mask the constructor tests.
			StoreHelper.p(table, (object)65664, "SSL2_RC4_128_WITH_MD5 (0x010080)");
			StoreHelper.p(table, (object)131200, "SSL2_RC4_128_EXPORT40_WITH_MD5 (0x020080)");
			StoreHelper.p(table, (object)196736, "SSL2_RC2_128_CBC_WITH_MD5 (0x030080)");
			StoreHelper.p(table, (object)262272, "SSL2_RC2_128_CBC_EXPORT40_WITH_MD5 (0x040080)");
			StoreHelper.p(table, (object)327808, "SSL2_IDEA_128_CBC_WITH_MD5 (0x050080)");
			StoreHelper.p(table, (object)393280, "SSL2_DES_64_CBC_WITH_MD5 (0x060040)");
			StoreHelper.p(table, (object)458944, "SSL2_DES_192_EDE3_CBC_WITH_MD5 (0x0700c0)");
			// Codes 4865 and 4866 are the only ones in this last group that also have registered
			// instances.
			StoreHelper.p(table, (object)4865, "TLS_AES_128_GCM_SHA256 (0x1301)");
			StoreHelper.p(table, (object)4866, "TLS_AES_256_GCM_SHA384 (0x1302)");
			StoreHelper.p(table, (object)4867, "TLS_CHACHA20_POLY1305_SHA256 (0x1303)");
			StoreHelper.p(table, (object)4868, "TLS_AES_256_GCM_SHA384 (0x1304)");
			StoreHelper.p(table, (object)4869, "TLS_AES_128_GCM_SHA256 (0x1305)");
			return table;
		}

		/// <summary>
		/// Registers the new suite and gives it version 768 by way of the nine-argument overload.
		/// </summary>
		public CipherSuite(string name, int id, int kexAlg, int smode, string cipherName, int keyBits, int keyStrength, int iv)
			: this(name, id, kexAlg, smode, cipherName, keyBits, keyStrength, iv, true)
		{
		}

		/// <summary>
		/// Fills in version 768. Clone uses this overload with register false.
		/// </summary>
		public CipherSuite(string name, int id, int kexAlg, int smode, string cipherName, int keyBits, int keyStrength, int iv, bool register)
			: this(name, id, kexAlg, smode, cipherName, keyBits, keyStrength, iv, 768, register)
		{
		}

		/// <summary>
		/// Field assignments carry no validation. An unknown kexAlg or smode is accepted here and
		/// shows up later as null names or a null hash.
		/// </summary>
		public CipherSuite(string name, int id, int kexAlg, int smode, string cipherName, int keyBits, int keyStrength, int iv, int version, bool register)
		{
			this.name = name;
			code = id;
			keyExchange = kexAlg;
			macAlgorithm = smode;
			this.cipherName = cipherName;
			// Integer division, so a keyBits value that is not a multiple of 8 loses its
			// remainder: 44 would give 5.
			keyLength = keyBits / 8;
			this.version = version;
			strength = keyStrength;
			fixedIvLength = iv;
			// Only table entries pass true. Clone passes false, so a clone never enters registry
			// or suites and never shadows the template it was copied from.
			if (register)
			{
				StoreHelper.p(registry, (object)id, this);
				// 16711680 is 0xFF0000. A code with any bit set there skips suites but still goes
				// to registry: 65664 & 0xFF0000 is 0x010000, while 4865 & 0xFF0000 is 0, so 4865
				// enters both.
				if ((id & 16711680) == 0)
				{
					suites.Add((object)this);
				}
			}
		}

		/// <summary>
		/// Must run before any member that reads algorithm or hash. Clone calls it, so instances
		/// from CreateByCode are ready; table entries stay uninitialized unless something calls it
		/// on them.
		/// </summary>
		public void Initialize()
		{
			algorithm = Aww.h(cipherName);
			if (algorithm == null)
			{
				// An unsupported cipherName fails here. Through Clone, CreateByCode then throws
				// instead of returning null.
				throw new System.Security.Cryptography.CryptographicException("Cipher Algorithm '" + cipherName + "' not supported");
			}
			// The IsAead test only works after algorithm has been assigned on the line above.
			// Non-AEAD algorithms get CipherMode.CBC and PaddingMode.None, so every buffer later
			// given to Encrypt or Decrypt must already be a whole number of blocks.
			if (!IsAead())
			{
				Aww.C(algorithm, System.Security.Cryptography.CipherMode.CBC);
				Aww.m(algorithm, System.Security.Cryptography.PaddingMode.None);
			}
			// The hash is created last. It is null for a macAlgorithm outside 1 to 4, and no
			// exception is raised for that here.
			hash = CreateHash();
		}

		public string GetCipherName()
		{
			return cipherName;
		}

		/// <summary>
		/// Divides the Aww.S value of the hash by 8. It requires Initialize and a non-null hash.
		/// ComputePrf and ComputeMacWithDefaultLength use the same expression on a fresh hash.
		/// </summary>
		public int GetHashSize()
		{
			return Aww.S((System.Security.Cryptography.HashAlgorithm)hash) / 8;
		}

		/// <summary>
		/// SymmetricAlgorithm.BlockSize is in bits. GetNonceLength divides it by 8, so a 128-bit
		/// block gives 16.
		/// </summary>
		public int GetBlockSize()
		{
			return algorithm.BlockSize;
		}

		public int GetKeyLength()
		{
			return keyLength;
		}

		/// <summary>
		/// Uses only cipherName and IsExport, so it works before Initialize. Export DES gives 8 and
		/// any other export cipher 16. Non-export DES or 3DES gives 8, while AES, AES-GCM and RC4
		/// give 16. All export entries in the table are DES, so each of them gets 8.
		/// </summary>
		public int GetIvSize()
		{
			int result;
			if (IsExport())
			{
				result = cipherName == "DES" ? 8 : 16;
			}
			else
			{
				result = cipherName == "DES" || cipherName == "3DES" ? 8 : 16;
			}
			return result;
		}

		/// <summary>
		/// Codes 4865 and 4866 return 12 without reading algorithm. Every other code, including the
		/// AES-GCM codes 156 to 167, takes the block-size path and so needs Initialize first.
		/// </summary>
		public int GetNonceLength()
		{
			int result;
			if (code == 4865 || code == 4866)
			{
				result = 12;
			}
			else
			{
				result = GetBlockSize() / 8;
			}
			return result;
		}

		public int GetKeyExchange()
		{
			return keyExchange;
		}

		/// <summary>
		/// Groups the ten key-exchange values into four labels, pairing each non-export value with
		/// its export partner. Value 0 and any value above 10 give null, which callers must allow
		/// for.
		/// </summary>
		public string GetKeyExchangeName()
		{
			switch (GetKeyExchange())
			{
			case 1:
			case 2:
				return "RSA";
			case 3:
			case 4:
				return "DH";
			case 5:
			case 6:
			case 7:
			case 8:
				return "DH Ephemeral";
			case 9:
			case 10:
				return "DH Anonymous";
			default:
				return null;
			}
		}

		/// <summary>
		/// A null or empty IV leaves the algorithm's current IV untouched, while the key is always
		/// written. Call this before the first GetEncryptor or GetDecryptor, because those cache
		/// transforms built from the key and IV current at that moment.
		/// </summary>
		public void SetKeyAndIv(byte[] key, byte[] iv)
		{
			if (iv != null && iv.Length > 0)
			{
				Aww.i(algorithm, iv);
			}
			Aww.u(algorithm, key);
		}

		public byte[] GetCipherKey()
		{
			return Aww.B(algorithm);
		}

		/// <summary>
		/// The cast to KeyedHashAlgorithm throws InvalidCastException if the object from
		/// CreateHashAlgorithm is not keyed. The key reaches the hash through Aww.T before it is
		/// stored, so the hash and macKey refer to the same array.
		/// </summary>
		public void SetMacKey(byte[] key)
		{
			Aww.T((System.Security.Cryptography.KeyedHashAlgorithm)hash, key);
			macKey = key;
		}

		public void SetIv(byte[] value)
		{
			iv = value;
		}

		public byte[] GetIv()
		{
			return iv;
		}

		/// <summary>
		/// 16 for AEAD ciphers and 0 otherwise. The constant 128 passed in ProcessAead is this same
		/// 16 times 8.
		/// </summary>
		public int GetAuthTagLength()
		{
			int result;
			if (IsAead())
			{
				result = 16;
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public byte[] GetMacKey()
		{
			return macKey;
		}

		/// <summary>
		/// A pure type test on algorithm. It returns false before Initialize and does not affect
		/// the CBC setup, which depends only on IsAead.
		/// </summary>
		public bool IsStreamCipher()
		{
			return algorithm is Aio;
		}

		/// <summary>
		/// Decides, after Initialize, whether Initialize sets CBC and no padding. It also decides
		/// the tag length, whether ProcessAead does anything, and whether Encrypt and Decrypt run
		/// the final-block step.
		/// </summary>
		public bool IsAead()
		{
			return algorithm is AwB;
		}

		/// <summary>
		/// Lazy single instance: every Encrypt and ProcessAead call on this object shares one
		/// transform, so its internal state carries from one call to the next.
		/// </summary>
		public System.Security.Cryptography.ICryptoTransform GetEncryptor()
		{
			System.Security.Cryptography.ICryptoTransform result;
			if (encryptor == null)
			{
				encryptor = algorithm.CreateEncryptor();
			}
			result = encryptor;
			return result;
		}

		/// <summary>
		/// Lazy single instance used by Decrypt and the tag branch of ProcessAead. It is created
		/// from the key and IV set before its first use.
		/// </summary>
		public System.Security.Cryptography.ICryptoTransform GetDecryptor()
		{
			System.Security.Cryptography.ICryptoTransform result;
			if (decryptor == null)
			{
				decryptor = algorithm.CreateDecryptor();
			}
			result = decryptor;
			return result;
		}

		/// <summary>
		/// The MD5 id (1) gets the 48-byte pad and every other id the 40-byte pad. The choice rests
		/// on macAlgorithm alone, not on the hash object.
		/// </summary>
		public byte[] GetInnerPad()
		{
			byte[] result;
			if (macAlgorithm == 1)
			{
				result = pad1Md5;
			}
			else
			{
				result = pad1Sha;
			}
			return result;
		}

		/// <summary>
		/// Same selection rule as GetInnerPad, applied to the second pair of arrays.
		/// </summary>
		public byte[] GetOuterPad()
		{
			byte[] result;
			if (macAlgorithm == 1)
			{
				result = pad2Md5;
			}
			else
			{
				result = pad2Sha;
			}
			return result;
		}

		/// <summary>
		/// Accepts ids 1 to 5. CreateHashAlgorithm has no case for 5, so id 5 has a name here but
		/// leaves hash null after Initialize.
		/// </summary>
		public string GetHashName()
		{
			string result;
			switch (macAlgorithm)
			{
			case 1:
				result = "MD5";
				break;
			case 2:
				result = "SHA1";
				break;
			case 3:
				result = "SHA256";
				break;
			case 4:
				result = "SHA384";
				break;
			case 5:
				result = "SHA512";
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		public int GetMacAlgorithm()
		{
			return macAlgorithm;
		}

		/// <summary>
		/// Runs through the instance hash, so any key set by SetMacKey takes part. Initialize must
		/// have produced a non-null hash.
		/// </summary>
		public byte[] ComputeHash(byte[] data)
		{
			byte[] result = hash.ComputeHash(data);
			return result;
		}

		/// <summary>
		/// Does nothing for non-AEAD suites. A non-empty tag selects the decryptor path; a null or
		/// empty tag selects the encryptor path. Both paths cast the cached transform and throw
		/// InvalidCastException if it is not the expected AwB nested type.
		/// </summary>
		public void ProcessAead(byte[] nonce, byte[] additionalData, byte[] tag)
		{
			if (!IsAead())
			{
				return;
			}
			if (tag != null && tag.Length > 0)
			{
				AwB.fq aeadDecryptor = (AwB.fq)GetDecryptor();
				aeadDecryptor.W(nonce, additionalData, tag);
				return;
			}
			// The encryptor path passes 128 with the nonce and additional data, which matches
			// GetAuthTagLength's 16 bytes.
			AwB.fE aeadEncryptor = (AwB.fE)GetEncryptor();
			aeadEncryptor.B(nonce, additionalData, 128);
		}

		/// <summary>
		/// Works in place. output starts as the caller's array, and TransformBlock writes back into
		/// it, so the input buffer is overwritten. For non-AEAD suites the returned array is that
		/// same instance, and with PaddingMode.None its length must be a whole number of blocks.
		/// </summary>
		public byte[] Encrypt(byte[] data)
		{
			System.Security.Cryptography.ICryptoTransform transform = GetEncryptor();
			byte[] output = data;
			transform.TransformBlock(data, 0, data.Length, output, 0);
			if (IsAead())
			{
				// For AEAD, a zero-length final call follows the block call. Its result and the AP
				// value of the encryptor are combined with output through AdN.y into a new array.
				byte[] finalBlock = transform.TransformFinalBlock(Aru.I, 0, 0);
				output = AdN.y(output, finalBlock, ((AwB.fE)transform).AP());
			}
			return output;
		}

		/// <summary>
		/// Also in place, overwriting the caller's array. For non-AEAD suites the same array
		/// instance comes back.
		/// </summary>
		public byte[] Decrypt(byte[] data)
		{
			System.Security.Cryptography.ICryptoTransform transform = GetDecryptor();
			byte[] output = data;
			transform.TransformBlock(data, 0, data.Length, output, 0);
			if (IsAead())
			{
				// The AEAD final step combines output and finalBlock through the two-argument
				// AdN.y. No tag value is added here, unlike Encrypt.
				byte[] finalBlock = transform.TransformFinalBlock(Aru.I, 0, 0);
				output = AdN.y(output, finalBlock);
			}
			return output;
		}

		public int GetCipherSuiteId()
		{
			return code;
		}

		public bool IsAnonymous()
		{
			return keyExchange == 9 || keyExchange == 10;
		}

		public bool IsRsaAuthenticated()
		{
			return keyExchange == 1 || keyExchange == 2 || keyExchange == 4 || keyExchange == 7 || keyExchange == 8;
		}

		public bool IsDssAuthenticated()
		{
			return keyExchange == 3 || keyExchange == 5 || keyExchange == 6;
		}

		public bool IsExport()
		{
			return keyExchange == 2 || keyExchange == 8 || keyExchange == 6 || keyExchange == 10;
		}

		/// <summary>
		/// Only the suite name is uppercased, not names, so names must hold the uppercase form. The
		/// test is a substring match: a names string containing "TLS_RSA_WITH_AES_128_CBC_SHA256"
		/// also matches "TLS_RSA_WITH_AES_128_CBC_SHA".
		/// </summary>
		public bool MatchesName(string names)
		{
			return names.IndexOf(name.ToUpper()) >= 0;
		}

		/// <summary>
		/// Returns strength for 771 or any version AdK.T accepts, and 0 otherwise. For example, 771
		/// with a SHA384 GCM entry gives 2.
		/// </summary>
		public int GetExplicitIvLength(int protocolVersion)
		{
			// Masking with 65535 keeps the low 16 bits before the cast to short. 771 passes
			// unchanged, but values from 0x8000 to 0xFFFF become negative shorts before AdK.T sees
			// them.
			if (protocolVersion != 771 && !AdK.T((short)(protocolVersion & 65535)))
			{
				return 0;
			}
			return strength;
		}

		/// <summary>
		/// 0 for codes 4865 and 4866 and 12 for all other table entries. Unlike
		/// GetExplicitIvLength, it ignores the protocol version.
		/// </summary>
		public int GetFixedIvLength()
		{
			return fixedIvLength;
		}

		/// <summary>
		/// Returns codes rather than instances. Filters apply in this order: name selection, then
		/// export, then version, so a name listed in names can still be dropped by the later steps.
		/// </summary>
		public static int[] SelectSuites(string names, int maxVersion, bool allowExport, int protocol)
		{
			RowBuffer list = new RowBuffer();
			// Starts from every suite in table order. This list stands only when names contains
			// "*".
			for (int i = 0; i < suites.B(); i++)
			{
				list.Add(suites.o(i));
			}
			// A "*" anywhere in names, such as in "TLS_RSA_WITH_AES_128_CBC_SHA;*", keeps every
			// suite and ignores all the names listed beside it.
			if (names.IndexOf("*") == -1)
			{
				// The pieces TextEncoder.i returns for names and ";" set both the membership and
				// the order of the result.
				string[] parts = TextEncoder.i(names, ";", true);
				list = new RowBuffer();
				for (int i = 0; i < parts.Length; i++)
				{
					// FindByName needs an exact, case-sensitive match, so a misspelled or
					// space-padded piece is dropped silently. A repeated piece is added once for
					// each time it appears.
					CipherSuite suite = FindByName(parts[i]);
					if (suite != null)
					{
						list.Add(suite);
					}
				}
			}
			// With allowExport false, the four export entries (codes 8, 17, 20 and 25) are removed
			// and the relative order of the rest is kept.
			if (!allowExport)
			{
				RowBuffer all = list;
				list = new RowBuffer();
				for (int i = 0; i < all.B(); i++)
				{
					CipherSuite suite = (CipherSuite)all.o(i);
					if (!suite.IsExport())
					{
						list.Add(suite);
					}
				}
			}
			// Walks from the last index to the first. A maxVersion of 771 drops codes 4865 and
			// 4866, and 768 keeps only the 23 eight-argument entries. protocol 12288 keeps only
			// version 772 or above, so with any maxVersion under 772 it leaves nothing.
			int index = list.B() - 1;
			while (index >= 0)
			{
				CipherSuite suite = (CipherSuite)list.o(index);
				if (suite.version > maxVersion)
				{
					list.X(index);
				}
				else if (protocol == 12288 && suite.version < 772)
				{
					list.X(index);
				}
				index--;
			}
			// The result follows list order, so callers receive table order for "*" and names
			// order otherwise. An empty result is a zero-length array, not null.
			int[] codes = new int[list.B()];
			for (int i = 0; i < codes.Length; i++)
			{
				codes[i] = ((CipherSuite)list.o(i)).code;
			}
			return codes;
		}

		/// <summary>
		/// Returns a fresh clone of the registered entry, or null for an unregistered code such as
		/// 49199. The clone is initialized, so an unsupported cipher throws CryptographicException
		/// here.
		/// </summary>
		public static CipherSuite CreateByCode(int code)
		{
			CipherSuite suite = (CipherSuite)StoreHelper.e(registry, (object)code);
			CipherSuite result;
			if (suite != null)
			{
				result = suite.Clone();
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Returns the registered template, not a clone. Example: with codes {4865, 47}, a
		/// certificate whose AS() is 1 and tls13 false, 4865 fails every branch (key exchange 0,
		/// not tls13) and 47 passes as RSA-authenticated, so 47 is the only entry added.
		/// </summary>
		public static CipherSuite ChooseSuites(int[] codes, AYH certificate, string names, bool noAnonymous, bool allowExport, bool tls13)
		{
			// "*" anywhere disables name checks. Otherwise MatchesName does a substring test,
			// which is looser than SelectSuites's exact match.
			bool wildcard = names.IndexOf("*") >= 0;
			RowBuffer list = new RowBuffer();
			for (int i = 0; i < codes.Length; i++)
			{
				// Codes with no registered instance are skipped, so the order of codes alone
				// decides which accepted suite comes first.
				CipherSuite suite = (CipherSuite)StoreHelper.e(registry, (object)codes[i]);
				if (suite == null)
				{
					continue;
				}
				if (!allowExport && suite.IsExport())
				{
					continue;
				}
				if (!wildcard && !suite.MatchesName(names))
				{
					continue;
				}
				// Anonymous suites bypass the certificate entirely: with noAnonymous false they
				// are accepted even when certificate is null. With noAnonymous true they fall
				// through, and no branch below accepts them, since none has version 772 or RSA or
				// DSS authentication.
				if (suite.IsAnonymous() && !noAnonymous)
				{
					list.Add(suite);
				}
				else if (certificate != null)
				{
					// With tls13 set, a version-772 suite is accepted whatever certificate.AS()
					// returns, but a null certificate still excludes it.
					if (tls13 && suite.version == 772)
					{
						list.Add(suite);
					}
					else if (certificate.AS() == 1 && suite.IsRsaAuthenticated())
					{
						list.Add(suite);
					}
					else if (certificate.AS() == 2 && suite.IsDssAuthenticated())
					{
						list.Add(suite);
					}
				}
			}
			CipherSuite result;
			// All accepted suites are collected, but only list.o(0) is returned, and it is the
			// shared registered object. Pass its code to CreateByCode before setting keys.
			if (list.B() > 0)
			{
				result = (CipherSuite)list.o(0);
			}
			else
			{
				result = null;
			}
			return result;
		}

		public override string ToString()
		{
			// Only the "0x" prefix and the parentheses are written here; the digits for code come
			// from TextEncoder.N.
			string result = name + " (0x" + TextEncoder.N((long)code, 2, false) + ")";
			return result;
		}

		/// <summary>
		/// Passes register false so the copy stays out of registry and suites, then initializes it.
		/// Keys, IVs, macKey and cached transforms start empty, so nothing from the source object
		/// carries over.
		/// </summary>
		public CipherSuite Clone()
		{
			CipherSuite clone = new CipherSuite(name, code, keyExchange, macAlgorithm, cipherName, keyLength * 8, strength, fixedIvLength, false);
			clone.Initialize();
			return clone;
		}

		/// <summary>
		/// Builds a new object on each call, so two suites never share hash state.
		/// </summary>
		public APo CreateHash()
		{
			return CreateHashAlgorithm(macAlgorithm);
		}

		/// <summary>
		/// Maps 1 to APN, 2 to APH, 3 to APC and 4 to APw, and returns null for any other id.
		/// ComputePrf relies on getting a new instance on each call to start every round fresh.
		/// </summary>
		private static APo CreateHashAlgorithm(int algorithmId)
		{
			APo result;
			switch (algorithmId)
			{
			case 1:
				result = new APN();
				break;
			case 2:
				result = new APH();
				break;
			case 3:
				result = new APC();
				break;
			case 4:
				result = new APw();
				break;
			default:
				result = null;
				break;
			}
			return result;
		}

		/// <summary>
		/// Searches only suites, not registry, with an ordinal, case-sensitive Equals. It returns
		/// the first match in table order, which is the shared template.
		/// </summary>
		private static CipherSuite FindByName(string suiteName)
		{
			for (int i = 0; i < suites.B(); i++)
			{
				CipherSuite suite = (CipherSuite)suites.o(i);
				if (suiteName.Equals(suite.name))
				{
					return suite;
				}
			}
			return null;
		}

		/// <summary>
		/// Builds a new hash for the id, passes key to its J method, then hashes data. An id
		/// outside 1 to 4 leaves digest null, and the J call then throws NullReferenceException.
		/// </summary>
		public static byte[] ComputeDigest(int algorithmId, byte[] key, byte[] data)
		{
			APo digest = CreateHashAlgorithm(algorithmId);
			digest.J(key);
			byte[] result = digest.ComputeHash(data);
			return result;
		}

		/// <summary>
		/// Expands key and info into length bytes by chaining digests. Any exception inside is
		/// rethrown wrapped in Arr, so callers see Arr rather than the original type.
		/// </summary>
		public static byte[] ComputePrf(int algorithmId, byte[] key, byte[] info, int length)
		{
			byte[] result;
			try
			{
				APo digest = CreateHashAlgorithm(algorithmId);
				// maxRounds becomes the larger of length and the digest size in bytes. It bounds
				// the number of rounds, which in turn caps the output at maxRounds digests.
				int maxRounds = length;
				if (Aww.S((System.Security.Cryptography.HashAlgorithm)digest) / 8 > maxRounds)
				{
					maxRounds = Aww.S((System.Security.Cryptography.HashAlgorithm)digest) / 8;
				}
				// A length of 0 or less is replaced by maxRounds, which is then the digest size: a
				// 48-byte digest with length 0 gives 48.
				if (length <= 0)
				{
					length = maxRounds;
				}
				ArZ output = new ArZ();
				byte[] previous = new byte[0];
				int counter = 1;
				while (counter <= maxRounds)
				{
					// Each round uses a fresh digest keyed again with key, so no state carries
					// from one round to the next except previous.
					digest = CreateHashAlgorithm(algorithmId);
					digest.J(key);
					// The round input starts from the previous round's output (empty in round 1),
					// then gets info through r and the counter's low byte through C. The hash of
					// block.u() is what is appended to output.
					ArZ block = new ArZ(previous);
					block.r(info);
					// Only the low byte of counter is used, so the byte wraps to 0 at round 256.
					// That point is reached only when length exceeds 255.
					block.C((byte)(counter & 255));
					byte[] blockHash = digest.ComputeHash(block.u());
					output.r(blockHash);
					// Stops once output.Q() reaches length. With a 32-byte digest and length 40,
					// maxRounds is 40, and the test passes on round 2, when 64 bytes have been
					// gathered.
					if (output.Q() >= length)
					{
						break;
					}
					previous = blockHash;
					counter++;
				}
				// The first length bytes of output, taken through output.B(0, length), are the
				// result.
				result = output.B(0, length);
			}
			catch (Exception ex)
			{
				throw new Arr(ex);
			}
			return result;
		}

		/// <summary>
		/// Writes, in order, the requested length, then a single count covering prefix and label
		/// together, then prefix, label, context's count and context. A 6-byte prefix and a 3-byte
		/// label give a count of 9. A null array throws on its Length.
		/// </summary>
		public static byte[] BuildMacHeader(byte[] label, int length, byte[] context, byte[] prefix)
		{
			AjN writer = new AjN();
			writer.d(length);
			writer.W(prefix.Length + label.Length);
			writer.T(prefix);
			writer.T(label);
			writer.W(context.Length);
			writer.T(context);
			byte[] result = writer.Q();
			return result;
		}

		/// <summary>
		/// The same length value both goes into the header and sizes the ComputePrf output. A
		/// length of 0 or less is written into the header as given, while ComputePrf substitutes
		/// the digest size for the output.
		/// </summary>
		public static byte[] ComputeRecordMac(int algorithmId, byte[] secret, byte[] label, byte[] context, int length, byte[] prefix)
		{
			byte[] header = BuildMacHeader(label, length, context, prefix);
			return ComputePrf(algorithmId, secret, header, length);
		}

		/// <summary>
		/// Uses the digest size of a fresh hash for the id as the length, so the result is exactly
		/// one digest long. An id outside 1 to 4 fails before any header is built.
		/// </summary>
		public static byte[] ComputeMacWithDefaultLength(int algorithmId, byte[] secret, byte[] label, byte[] context, byte[] prefix)
		{
			return ComputeRecordMac(algorithmId, secret, label, context, Aww.S((System.Security.Cryptography.HashAlgorithm)CreateHashAlgorithm(algorithmId)) / 8, prefix);
		}
	}
}
