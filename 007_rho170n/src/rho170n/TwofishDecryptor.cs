/*
 * Expands the key into 40 subkey words and a 1024-word table, then runs IbM.C on each block, or
 * IbM.b in CFB and OFB.
 */
using System.Security.Cryptography;
namespace rho170n
{
internal sealed class TwofishDecryptor : IdG
{
private uint[] subKeys = new uint[40];
private uint[] sBoxes = new uint[1024];
internal TwofishDecryptor(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding) : base(iv , 16 , 16 , mode, padding)
{
IbM.A(key, subKeys, sBoxes);
B = true;
y = true;
}
protected override void xW()
{
// CFB and OFB feed the forward cipher output back into the data, even when decrypting.
bool decrypts = bhp != CipherMode .CFB && !( bhp == CipherMode .OFB ); 
if( !decrypts ) IbM.b(bho, subKeys, sBoxes); 
else IbM.C(bho, subKeys, sBoxes); 
}
}
}
