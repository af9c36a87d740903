using System;
using System.Security.Cryptography;

namespace App.Markup {
  /// <summary>Random bytes for keys and IVs.</summary>
  internal static class RandomKeyGenerator {
    internal static byte[] UU(int count) {
      byte[] bytes = new byte[count];
      // A count of 0 gives an empty array.
      using (RandomNumberGenerator random = RandomNumberGenerator.Create()) {
        random.GetBytes(bytes);
      }
      return bytes;
    }
  }

  /// <summary>
  /// AES block transform handed on to the framework's AES with the same key, IV, mode, padding and
  /// feedback size.
  /// </summary>
  internal abstract class AesTransform : ICryptoTransform {
    private readonly ICryptoTransform inner;

    protected AesTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize, bool encrypt) {
      using (Aes aes = Aes.Create()) {
        aes.Mode = mode;
        aes.Padding = padding;
        // FeedbackSize is set only for CFB and OFB; other modes ignore feedbackSize.
        if (mode == CipherMode.CFB || mode == CipherMode.OFB)
          aes.FeedbackSize = feedbackSize;
        // The Aes object is disposed once the transform is made. The transform is kept and is
        // released by Dispose here.
        inner = encrypt ? aes.CreateEncryptor(key, iv) : aes.CreateDecryptor(key, iv);
      }
    }

    public int InputBlockSize { get { return inner.InputBlockSize; } }
    public int OutputBlockSize { get { return inner.OutputBlockSize; } }
    public bool CanTransformMultipleBlocks { get { return inner.CanTransformMultipleBlocks; } }
    public bool CanReuseTransform { get { return inner.CanReuseTransform; } }

    public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset) {
      return inner.TransformBlock(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
    }

    public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount) {
      return inner.TransformFinalBlock(inputBuffer, inputOffset, inputCount);
    }

    public void Dispose() {
      inner.Dispose();
    }
  }

  internal sealed class AesEncryptor : AesTransform {
    public AesEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
      : base(key, iv, mode, padding, feedbackSize, true) {
    }
  }

  internal sealed class AesDecryptor : AesTransform {
    public AesDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize)
      : base(key, iv, mode, padding, feedbackSize, false) {
    }
  }

  /// <summary>String helpers under both the short and the readable names.</summary>
  internal static partial class TextHelper2 {
    /// <summary>Splits on the separator; trim trims each piece, dropEmpty leaves out empty pieces. Null gives null.</summary>
    internal static string[] e(string text, bool trim, string separator, bool dropEmpty) {
      if (text == null)
        return null;
      // StringSplitOptions.None keeps empty pieces so trimming happens before the dropEmpty test:
      // " a , ,b" split on "," with trim and dropEmpty gives ["a", "b"].
      string[] parts = text.Split(new string[] { separator }, StringSplitOptions.None);
      System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
      foreach (string part in parts) {
        string piece = trim ? part.Trim() : part;
        if (dropEmpty && piece.Length == 0)
          continue;
        result.Add(piece);
      }
      return result.ToArray();
    }

    internal static bool bP(string first, string second) {
      return EqualsIgnoreCase(first, second);
    }

    internal static bool EqualsIgnoreCase(string first, string second) {
      // Ordinal comparison ignoring case; two nulls are equal, while null and "" are not.
      return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
    }
  }
}
