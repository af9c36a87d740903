/*
 * Abstract ICryptoTransform base that keeps a transform's mode, padding, block and feedback sizes
 * and its own IV copy, and routes data to mode routines that subclasses implement. TransformBlock
 * checks the array ranges, then either hands the bytes to PassThrough when isEncryptor is set or,
 * for a decryptor, trims the count to whole blocks except in CFB and OFB and calls
 * TransformDispatch. TransformDispatch selects the ECB, CBC, OFB, CFB or CTS routine; CTS goes
 * through TransformWithCarry, which holds trailing bytes in carryBuffer between calls.
 */
using System;
using System.Security.Cryptography;

namespace App.Markup {

internal abstract class CipherTransformBase : ICryptoTransform, IDisposable {
  protected bool reusable = false;
  protected bool multipleBlocks = false;
  /// <summary>
  /// blockSize also sets the lengths of blockBuffer and carryBuffer in the constructor.
  /// </summary>
  protected int blockSize = 0, outputBlockSize = 0, feedbackSize = 0;
  protected byte[] blockBuffer = null, iv = null;
  protected System.Security.Cryptography.CipherMode mode = CipherMode.ECB;
  protected System.Security.Cryptography.PaddingMode padding = PaddingMode.None;
  protected bool isEncryptor = false;
  /// <summary>
  /// carryBuffer holds CTS input not yet encrypted and carryLength counts its valid bytes; both
  /// persist across TransformBlock calls.
  /// </summary>
  protected byte[] carryBuffer = null;
  protected int carryLength = 0;

  protected CipherTransformBase(byte[] ivBytes, int inputSize, int outputSize, CipherMode cipherMode,
    PaddingMode paddingMode, int feedbackBits) {
    blockSize = inputSize;
    outputBlockSize = outputSize;
    feedbackSize = feedbackBits;
    mode = cipherMode;
    padding = paddingMode;
    // The IV is copied so the caller can reuse its array; a null IV stays null.
    iv = (ivBytes != null ? (byte[])ivBytes.Clone() : null);
    blockBuffer = new byte[blockSize];
    // Twice the block size, because TransformWithCarry never leaves more than two blocks of input
    // held back.
    carryBuffer = new byte[blockSize*2];
    carryLength = 0;
  }

  public virtual bool IsReusable() {
    bool result = reusable;
    return result;
  }

  public virtual bool AllowsMultipleBlocks() {
    bool result = multipleBlocks;
    return result;
  }

  public virtual int GetInputBlockSize() {
    int result = blockSize;
    return result;
  }

  public virtual int GetOutputBlockSize() {
    int result = outputBlockSize;
    return result;
  }

  public virtual bool CanReuseTransform {
    get {
      bool result = IsReusable();
      return result;
    }
  }

  public virtual bool CanTransformMultipleBlocks {
    get {
      bool result = AllowsMultipleBlocks();
      return result;
    }
  }

  public virtual int InputBlockSize {
    get {
      int result = GetInputBlockSize();
      return result;
    }
  }

  public virtual int OutputBlockSize {
    get {
      int result = GetOutputBlockSize();
      return result;
    }
  }

  private bool released = false;

  /// <summary>
  /// Only flips the released flag, so repeated calls from Dispose and the finalizer have no further
  /// effect.
  /// </summary>
  protected virtual void Release(bool disposing) {
    if (!released) {
      released = true;
    }
  }

  ~CipherTransformBase() {
    Release(false);
  }

  public void Dispose() {
    Release(true);
  }

  public int TransformBlock(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset) {
    int processed;
    // Range checks throw a plain System.Exception; the output check uses the untrimmed inputCount.
    if ((inputOffset + inputCount) > input.Length) {
      throw new System.Exception("Input offset and length combination goes beyond bounds of array.");
    }
    if ((outputOffset + inputCount) > output.Length) {
      throw new System.Exception("Output offset and length combination goes beyond bounds of array.");
    }
    if (isEncryptor) {
      // With isEncryptor set, the mode is not consulted and the full inputCount is reported as
      // processed.
      PassThrough(input, inputOffset, inputCount, output, outputOffset);
      processed = inputCount;
    }
    else {
      if (mode != CipherMode.CFB && mode != CipherMode.OFB) {
        // Block modes take only whole blocks: with blockSize 16, an inputCount of 40 becomes 32
        // and the last 8 bytes are not processed by this call.
        inputCount = (inputCount / blockSize) * blockSize;
      }
      processed = TransformDispatch(input, inputOffset, inputCount, output, outputOffset);
    }
    return processed;
  }

  public int TransformDispatch(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset) {
    // Non-CTS modes report the whole count as processed; a mode matching no branch writes nothing
    // yet still returns inputCount.
    int processed = inputCount;
    if (mode == CipherMode.ECB) {
      EncryptEcb(input, inputOffset, inputCount, output, outputOffset);
    }
    else if (mode == CipherMode.CBC) {
      EncryptCbc(input, inputOffset, inputCount, output, outputOffset);
    }
    else if (mode == CipherMode.OFB) {
      // A feedback size of 8 selects EncryptOfb8 or EncryptCfb8; any other size selects the
      // full-block handler.
      if (feedbackSize != 8) {
        EncryptOfb(input, inputOffset, inputCount, output, outputOffset);
      }
      else {
        EncryptOfb8(input, inputOffset, inputCount, output, outputOffset);
      }
    }
    else if (mode == CipherMode.CFB) {
      if (feedbackSize != 8) {
        EncryptCfb(input, inputOffset, inputCount, output, outputOffset);
      }
      else {
        EncryptCfb8(input, inputOffset, inputCount, output, outputOffset);
      }
    }
    else if (mode == CipherMode.CTS) {
      processed = this.TransformWithCarry(input, inputOffset, inputCount, output, outputOffset);
    }
    return processed;
  }

  // Handles CipherMode.CTS.
  protected int TransformWithCarry(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset) {
    int processed = 0;
    // Advances by whole blocks while more than two blocks would remain, so a tail of one to two
    // blocks is held back. With blockSize 16, no carry and 50 input bytes: 50 > 32 gives 16, 34 >
    // 32 gives 32, then 18 stops; 32 bytes are encrypted and 18 carried.
    while ((carryLength + inputCount - processed) > (2 * blockSize)) {
      processed = processed + blockSize;
    }

    if (processed > 0) {
      // Carried bytes go before the new input so CBC runs over the data in its original order.
      byte[] combined = new byte[carryLength + inputCount];
      Array.Copy(carryBuffer, 0, combined, 0, carryLength);
      Array.Copy(input, inputOffset, combined, carryLength, inputCount);
      EncryptCbc(combined, 0, processed, output, outputOffset);
      carryLength = combined.Length - processed;
      Array.Copy(combined, processed, carryBuffer, 0, carryLength);
    } else {
      // When the total fits in two blocks nothing is encrypted and 0 is returned; the bytes are
      // appended to the carry, which stays within carryBuffer's length of 2 * blockSize.
      Array.Copy(input, inputOffset, carryBuffer, carryLength, inputCount);
      carryLength += inputCount;
    }
    int result = processed;
    return result;
  }

  public abstract byte[] TransformFinalBlock(byte[] input, int inputOffset, int inputCount);

  protected abstract void EncryptEcb(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

  protected abstract void EncryptCbc(byte[] input, int inputOffset, int inputCount, byte[] output, int outputOffset);

  protected abstract void EncryptOfb8(byte[] input, int inputOffset, int inputCount, byte[] output,
    int outputOffset);

  protected abstract void EncryptOfb(byte[] input, int inputOffset, int inputCount, byte[] output,
    int outputOffset);

  protected abstract void EncryptCfb8(byte[] input, int inputOffset, int inputCount, byte[] output,
    int outputOffset);

  protected abstract void EncryptCfb(byte[] input, int inputOffset, int inputCount, byte[] output,
    int outputOffset);

  protected abstract void PassThrough(byte[] input, int inputOffset, int inputCount, byte[] output,
    int outputOffset);

  protected abstract byte[] TransformCts(byte[] input, int inputOffset, int inputCount);
}
}
