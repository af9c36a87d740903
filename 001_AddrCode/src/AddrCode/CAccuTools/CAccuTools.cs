using System;
using System.Text;

namespace AddrCode.CAccuTools
{
    /// <summary>
    /// Helpers over the fixed-size, NUL-terminated char fields the parser uses (C strings in
    /// char arrays).
    /// </summary>
    public static class CAccuTools
    {
        /// <summary>
        /// ACCU_9 holds the number 9 itself, while ACCU_N and ACCU_L hold character codes. Cast to
        /// a byte, ACCU_9 gives 9, not the digit '9'.
        /// </summary>
        public const int ACCU_9 = 9;
        public const int ACCU_N = 'N';
        public const int ACCU_L = 'L';

        /// <summary>
        /// A null array is ignored. Zeroing every element makes the field read as empty, with
        /// length 0.
        /// </summary>
        public static void ClearCharArray(char[] a)
        {
            if (a != null) Array.Clear(a, 0, a.Length);
        }

        public static void ClearCharArray(byte[] a)
        {
            if (a != null) Array.Clear(a, 0, a.Length);
        }

        /// <summary>Length up to the first NUL.</summary>
        public static int CharArrayLen(char[] a)
        {
            // Null counts as 0. An array with no NUL counts its full length.
            if (a == null) return 0;
            int i = 0;
            while (i < a.Length && a[i] != '\0') i++;
            return i;
        }

        public static int CharArrayLen(byte[] a)
        {
            if (a == null) return 0;
            int i = 0;
            while (i < a.Length && a[i] != 0) i++;
            return i;
        }

        /// <summary>Appends src (up to its NUL) after the text in dst, cut at dst's size.</summary>
        public static void CharArrayCat(char[] dst, char[] src)
        {
            // dst needs a NUL to end its text. Without one it counts as full and nothing is
            // appended. When the result fills dst exactly, no NUL is written.
            int d = CharArrayLen(dst);
            int n = CharArrayLen(src);
            for (int i = 0; i < n && d < dst.Length; i++) dst[d++] = src[i];
            if (d < dst.Length) dst[d] = '\0';
        }

        public static void CharArrayCat(char[] dst, string src)
        {
            // A null string throws here, while a null char array counts as empty.
            CharArrayCat(dst, src.ToCharArray());
        }

        /// <summary>Copies src (up to its NUL) into dst and ends it with a NUL when room is left.</summary>
        public static void CharArrayCopy(char[] dst, char[] src)
        {
            // Clearing first drops any tail left by a longer earlier value. Text longer than dst
            // is cut and left without a NUL. Array.Copy rejects a null src even when no chars are
            // copied.
            ClearCharArray(dst);
            int n = Math.Min(CharArrayLen(src), dst.Length);
            Array.Copy(src, 0, dst, 0, n);
        }

        public static void CharArrayCopy(char[] dst, string src)
        {
            CharArrayCopy(dst, src.ToCharArray());
        }

        /// <summary>Copies len chars of src from start into dst.</summary>
        public static void CharArraySubCopy(char[] dst, char[] src, int start, int len)
        {
            ClearCharArray(dst);
            // Copying stops at len, at dst's size, at src's end or at the first NUL in src,
            // whichever comes first. The rest of dst stays zero.
            for (int i = 0; i < len && i < dst.Length && start + i < src.Length; i++)
            {
                if (src[start + i] == '\0') break;
                dst[i] = src[start + i];
            }
        }

        /// <summary>strncmp: 0 when the first len chars (up to a NUL) are the same.</summary>
        public static int CharArrayComp(char[] a, char[] b, int len)
        {
            // Positions past either array read as NUL, so the arrays compare as if NUL-padded. For
            // example, "AB" against "ABC" with len 3 returns -1 at the third char. Only -1, 0 or 1
            // is returned.
            for (int i = 0; i < len; i++)
            {
                char x = i < a.Length ? a[i] : '\0';
                char y = i < b.Length ? b[i] : '\0';
                if (x != y) return x < y ? -1 : 1;
                if (x == '\0') return 0;
            }
            return 0;
        }

        /// <summary>strncmp of len chars from aPos and bPos.</summary>
        public static int CharArrayComp(char[] a, int aPos, char[] b, int bPos, int len)
        {
            for (int i = 0; i < len; i++)
            {
                char x = aPos + i < a.Length ? a[aPos + i] : '\0';
                char y = bPos + i < b.Length ? b[bPos + i] : '\0';
                if (x != y) return x < y ? -1 : 1;
                if (x == '\0') return 0;
            }
            return 0;
        }

        public static string CharArrayToString(char[] a)
        {
            // Null gives "", and the text ends at the first NUL.
            return a == null ? "" : new string(a, 0, CharArrayLen(a));
        }

        /// <summary>The inputs of the record being coded, for log lines.</summary>
        public static string getInputs()
        {
            // Gives "" when no inputs are set.
            if (AddrMem.AddrMem.addressInputs == null) return "";
            return AddrMem.AddrMem.addressInputs.ToString();
        }
    }
}
