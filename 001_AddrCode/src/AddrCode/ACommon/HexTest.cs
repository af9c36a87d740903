/*
 * Converts a byte array into an uppercase hexadecimal string, two characters per byte, high nibble
 * first.
 */
namespace AddrCode.ACommon
{
   [System.Runtime.InteropServices.ComVisible(false)]
   public class HexTest
   {
      private static char[] hexDigits = {
            '0', '1', '2', '3', '4', '5', '6', '7',
            '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'
            };

      public static string ToHexString(byte[] bytes)
      {
         char[] chars = new char[bytes.Length * 2];
         for (int i = 0; i < bytes.Length; i++)
         {
            int b = bytes[i];
            // For byte 0xA7 (167), 167 >> 4 = 10 picks 'A' and 167 & 0xF = 7 picks '7'.
            chars[i * 2] = hexDigits[b >> 4];
            chars[i * 2 + 1] = hexDigits[b & 0xF];
         }
         return new string(chars);
      }
   }
}
