using System;

namespace rho170n
{
    /// <summary>
    /// Helpers for copying and reversing byte arrays.
    /// </summary>
    internal static class ByteStringHelper
    {

        internal static void WriteTo(byte[] bytes, int sourceIndex, byte[] target, int targetIndex, int count)
        {
            if (count <= 12)
            {
                int end = sourceIndex + count;
                for (int i = sourceIndex; i < end; i++)
                {
                    target[targetIndex++] = bytes[i];
                }
            }
            else
            {
                System.Buffer.BlockCopy(bytes, sourceIndex, target, targetIndex, count);
            }
        }

        internal static void Reverse(byte[] bytes)
        {
            int left = 0; //front of the array
            int right = bytes.Length - 1; // back of the array
            while (left < right)
            {
                byte temp = bytes[left];  // swap the values at the left and right indices
                bytes[left] = bytes[right];
                bytes[right] = temp;
                left++;
                right--;
            }
        }
    }
}
