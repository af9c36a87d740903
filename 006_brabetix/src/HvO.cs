/*
 * Defines a SymmetricAlgorithm base with get and set wrappers, plus a concrete algorithm with
 * 128-bit blocks and keys of 128, 192 or 256 bits. It defaults to CBC mode with no padding, and
 * its transforms are HvF for decryption and HvJ for encryption.
 */
using System.Security;
using System.Security.Cryptography;

namespace brabetix
{
  internal abstract class HLz : SymmetricAlgorithm
  {
    public virtual int GetKeySize()
    {
      return KeySize;
    }

    public virtual void SetKeySize(int b)
    {
      KeySize = b;
    }

    public virtual int GetBlockSize()
    {
      return BlockSize;
    }

    public virtual void SetBlockSize(int b)
    {
      BlockSize = b;
    }

    public virtual int GetFeedbackSize()
    {
      return FeedbackSize;
    }

    public virtual void SetFeedbackSize(int b)
    {
      FeedbackSize = b;
    }

    public virtual byte[] GetIV()
    {
      return IV;
    }

    public virtual void SetIV(byte[] b)
    {
      // Cloning means later changes to the caller's array do not alter the stored IV; SetKey does
      // the same for the key.
      IV = (byte[])b.Clone();
    }

    public virtual byte[] GetKey()
    {
      return Key;
    }

    public virtual void SetKey(byte[] b)
    {
      Key = (byte[])b.Clone();
    }

    public override CipherMode Mode
    {
      get
      {
        return base.Mode;
      }
      set
      {
        // For CBC, ECB, OFB, CFB and CTS the base setter is skipped, so only ModeValue is assigned
        // for them.
        if (value != CipherMode.CTS && (value < CipherMode.CBC || value > CipherMode.CFB))
          base.Mode = value;
        ModeValue = value;
      }
    }
  }

  internal class HvO : HLz
  {
    public HvO()
    {
      // 128 to 256 in steps of 64 allows 128, 192 and 256 bits; the block size is fixed at 128.
      this.LegalKeySizesValue = new KeySizes[1]
      {
        new KeySizes(128, 256, 64)
      };
      this.LegalBlockSizesValue = new KeySizes[1]
      {
        new KeySizes(128, 128, 0)
      };
      this.BlockSizeValue = 128;
      this.FeedbackSizeValue = 128;
      this.KeySizeValue = 256;
      this.ModeValue = CipherMode.CBC;
      this.PaddingValue = PaddingMode.None;
    }

    public override void GenerateKey()
    {
      // KeySizeValue / 8 gives the byte count, so 256 bits becomes 32 bytes. The IV uses
      // FeedbackSizeValue / 8, which is 16 bytes by default.
      this.SetKey(Hvt.Qi(this.KeySizeValue / 8));
    }

    public override void GenerateIV()
    {
      this.SetIV(Hvt.Qi(this.FeedbackSizeValue / 8));
    }

    public override ICryptoTransform CreateDecryptor(byte[] b, byte[] c)
    {
      return new HvF(b, c, this.ModeValue, this.PaddingValue);
    }

    public override ICryptoTransform CreateEncryptor(byte[] b, byte[] c)
    {
      return new HvJ(b, c, this.ModeValue, this.PaddingValue);
    }
  }
}
