/*
 * Sets up a cipher with 128-bit blocks, keys of 128 to 256 bits in 8-bit steps, CBC mode and no
 * padding by default. It creates encrypt and decrypt transforms from a key, an IV and the current
 * mode and padding.
 */
using System.Security.Cryptography;
namespace rho170n
{
internal class TwofishAlgorithm : Ilc
{
public TwofishAlgorithm()
{
LegalKeySizesValue = new KeySizes[] { 
new KeySizes(128, 256, 8) };
LegalBlockSizesValue = new KeySizes[] { 
new KeySizes(128, 128, 0) };
BlockSizeValue = 128;
FeedbackSizeValue = 128;
KeySizeValue = 256;
ModeValue = CipherMode.CBC;
PaddingValue = PaddingMode.None;
}
public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv)
{
// The mode and padding are read when the transform is created, so later changes do not reach
// existing transforms.
ICryptoTransform transform = new TwofishDecryptor(key, iv, ModeValue, PaddingValue);
return transform;
}
public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv)
{
ICryptoTransform transform = new TwofishEncryptor(key, iv, ModeValue, PaddingValue);
return transform;
}
public override void GenerateKey()
{
// Converts bits to bytes, so 256 gives 32.
xx(Ide.F(KeySizeValue / 8));
}
public override void GenerateIV()
{
// The block size is 128 bits, so 16 bytes.
xH(Ide.F(BlockSizeValue / 8));
}
public override void xx(byte[] b)
{
base.xx(b);
}
}
}
