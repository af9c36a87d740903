/*
 * Static helpers for symmetric encryption and SHA-1 hashing. O pads a short key to 16 characters
 * with b, encrypts with AES in ECB mode and returns Base64. s encrypts in CBC mode and returns
 * Base64 of the IV followed by the ciphertext, and v decrypts such bytes by skipping their first
 * 16. u and w return SHA-1 and HMAC-SHA1 digests.
 */
using System.Security.Cryptography;
using System.Text;
using System;

namespace brabetix
{
	// Class to support encrypting and decrypting password inputs.
	internal class HCz
	{
		/// <summary>*
		/// Encrypt value
		/// *</summary>
		/// <param name="key">The key of encrypt password</param>
		/// <param name="plainText">The plain text of password</param>
		/// <returns>The encrypted value of plainText</returns>
		public static string O(string key, byte[] plainText)
		{
			// The length is counted in characters, but the key is set as UTF-8 bytes. A non-ASCII
			// character therefore yields more than 16 bytes, the Key setter fails, and the catch
			// below rewraps that failure.
			if (key.Length > 16)
			{
				throw new Exception("The password of encrypt should be less than 16 bit.");
			}
			if (key.Length < 16)
			{
				key = HCz.b(key, ' ', 16);
			}
			try
			{
				byte[] k = Encoding.UTF8.GetBytes(key);
				AesCryptoServiceProvider asp = new AesCryptoServiceProvider();
				asp.Key = k;
				asp.Mode = CipherMode.ECB;
				asp.Padding = PaddingMode.PKCS7;
				var encryptor = asp.CreateEncryptor();
				var cipherBytes = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);
				var cipherText = Convert.ToBase64String(cipherBytes, 0, cipherBytes.Length);
				return cipherText;
			}
			catch (Exception ex)
			{
				throw new Exception("Unable to decrypt value: " + ex.Message);
			}
		}

		public static byte[] u(byte[] data)
		{
			try
			{
				SHA1 sha1 = new SHA1CryptoServiceProvider();
				return sha1.ComputeHash(data);
			}
			catch (Exception)
			{
				throw new Exception("Hash SHA1 data failed,");
			}
		}

		public static byte[] w(byte[] data, byte[] key)
		{
			try
			{
				HMACSHA1 sha1 = new HMACSHA1(key, true);
				return sha1.ComputeHash(data);
			}
			catch (Exception)
			{
				throw new Exception("Hash SHA1 data failed,");
			}
		}
		public static String s(byte[] plainText, byte[] hash_key, byte[] key)
		{
			try {
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.IV = hash_key;
				rijndael.Key = key;
				rijndael.Mode = CipherMode.CBC;
				rijndael.Padding = PaddingMode.PKCS7;
				var encryptor = rijndael.CreateEncryptor();
				byte[] encrypt = encryptor.TransformFinalBlock(plainText, 0, plainText.Length);
				byte[] data = null;
				// The output holds the IV first, then the ciphertext. A 16-byte IV and a 5-byte
				// input give 16 + 16 = 32 bytes, which is 44 Base64 characters.
				data = new byte[encrypt.Length + hash_key.Length];
				Buffer.BlockCopy(hash_key, 0, data, 0, hash_key.Length);
				Buffer.BlockCopy(encrypt, 0, data,
						hash_key.Length, encrypt.Length);
				return Convert.ToBase64String(data);
			} catch (Exception e) {
				throw new Exception("Unable to decrypt value: " + e.Message);
			}
		}
		
		public static String v(byte[] cipher, byte[] hash_key, byte[] key) {
			try {
				RijndaelManaged rijndael = new RijndaelManaged();
				rijndael.IV = hash_key;
				rijndael.Key = key;
				rijndael.Mode = CipherMode.CBC;
				rijndael.Padding = PaddingMode.PKCS7;
				var decryptor = rijndael.CreateDecryptor();
				// The first 16 bytes are skipped as the IV prefix that s writes, but the IV used
				// is hash_key. The caller must Base64-decode s's output before passing it in.
				var plainBytes = decryptor.TransformFinalBlock(cipher, 16, cipher.Length - 16);
				
				return System.Text.Encoding.UTF8.GetString(plainBytes);
			} catch (Exception e) {
				throw new Exception("Unable to decrypt value: " + e.Message);
			}
		}

		public static string b(string s, char c, int l)
		{
			string strTemp = s;
			// Appends c until the length reaches l. For example, b("abc", ' ', 16) adds 13 spaces,
			// and a string that is already l or more characters long comes back unchanged.
			for (int i = s.Length; i < l; i++)
			{
				strTemp = strTemp + c;
			}
			return strTemp;
		}
	}
}
