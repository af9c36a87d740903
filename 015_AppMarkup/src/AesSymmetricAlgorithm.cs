/*
 * Configures an AES SymmetricAlgorithm with 128-bit blocks, legal key sizes of 128, 192 or 256
 * bits, and defaults of a 256-bit key, CBC mode and no padding. Key and IV generation go through
 * RandomKeyGenerator.UU, and each Create method passes the current mode, padding and feedback size
 * to a new AesEncryptor or AesDecryptor.
 */
using System.Security.Cryptography;

namespace App.Markup {
internal class AesSymmetricAlgorithm : BaseSymmetricAlgorithm {
  public AesSymmetricAlgorithm(){
    KeySizes[] keySizes = new KeySizes[1];
    keySizes[0] =  new KeySizes(128, 256, 64);
    LegalKeySizesValue = keySizes;
    KeySizes[] blockSizes = new KeySizes[1];
    blockSizes[0] = new KeySizes(128, 128, 0);
    LegalBlockSizesValue = blockSizes;
    BlockSizeValue = 128;
    FeedbackSizeValue = 128;
    KeySizeValue = 256;
    ModeValue = System.Security.Cryptography.CipherMode.CBC;
    PaddingValue = System.Security.Cryptography.PaddingMode.None;
  }

  public override void GenerateKey() {
    // The byte count is the bit size divided by 8, so the default 256-bit key asks for 32 bytes.
    SetKey(RandomKeyGenerator.UU(KeySizeValue / 8));
  }

  public override void GenerateIV() {
    SetIV(RandomKeyGenerator.UU(BlockSizeValue / 8));
  }

  public override ICryptoTransform  CreateDecryptor(byte[] key, byte[] iv) {
    ICryptoTransform transform = new AesDecryptor(key, iv, ModeValue,PaddingValue, FeedbackSizeValue);
    return transform;
  }

  public override ICryptoTransform
    CreateEncryptor(byte[] key, byte[] iv) {
    ICryptoTransform transform = new
    AesEncryptor(key, iv, ModeValue, PaddingValue, FeedbackSizeValue);
    return transform;
  }
}
}
