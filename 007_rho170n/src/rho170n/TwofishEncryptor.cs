/*
 * Expands the key once into per-instance tables, and each block handled by xp runs IbM.b over bho
 * with them.
 */
using System.Security.Cryptography;
namespace rho170n
{
internal sealed class TwofishEncryptor : Ida
{
private uint[] subKeys = new uint[40];
private uint[] sBoxes = new uint[1024];
internal TwofishEncryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv , 16 , 16 , mode, padding)
{
IbM.A(key, subKeys, sBoxes);
B = true;
y = true;
}
protected override void xp()
{
IbM.b(bho, subKeys, sBoxes);
}
}
}
