/*
 * Computes HMAC-SHA256 and decrypts Base64 ciphertext with AES in ECB mode with PKCS7 padding,
 * using a text password padded with spaces to 16 characters as the key. Any library failure is
 * rethrown as a plain Exception with a short message.
 */
using System;

namespace FacebookConnector {
  internal class CryptoHelper {

    public static byte[] ComputeHmacSha256(byte[] d, byte[] f) {
      try {
        System.Security.Cryptography.HMACSHA256 h = new System.Security.Cryptography.HMACSHA256(f);
        return h.ComputeHash(d);
      } catch (Exception) {
        throw new Exception("Hash SHA256 data failed,");
      }
    }

    public static byte[] DecryptAes(string d, string f) {
      // A password longer than 16 characters is rejected. A shorter one is space-padded, so the
      // key is 16 bytes when every character encodes to a single UTF-8 byte.
      if (d.Length > 16) {
        throw new Exception("The password of decrypt should be less than 16 bit.");
      }

      if (d.Length < 16) {
        d = PadText(d, ' ', 16);
      }

      try {
        byte[] h = System.Text.Encoding.UTF8.GetBytes(d);
        System.Security.Cryptography.AesCryptoServiceProvider i = new System.Security.Cryptography.AesCryptoServiceProvider();

        i.Key = h;
        i.Mode = System.Security.Cryptography.CipherMode.ECB;
        i.Padding = System.Security.Cryptography.PaddingMode.PKCS7;

        System.Security.Cryptography.ICryptoTransform j = i.CreateDecryptor();

        byte[] k = Convert.FromBase64String(f);
        byte[] m = j.TransformFinalBlock(k, 0, k.Length);

        return m;
      } catch (Exception n) {
        throw new Exception("Unable to decrypt value: " + n.Message);
      }
    }

    /// <summary>
    /// Appends f until the length reaches h, e.g. "abc" with h = 5 gives "abc  ". Text already at
    /// least h long comes back unchanged.
    /// </summary>
    public static string PadText(string d, char f, int h) {
      string i = d;
      int j = d.Length;

      while (j < h) {
        i += f;
        j++;
      }

      return i;
    }

  }

}
