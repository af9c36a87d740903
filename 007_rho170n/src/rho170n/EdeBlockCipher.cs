/*
 * Runs a three-key sequence over one 8-byte block in place. The bytes become two little-endian
 * 32-bit words, pass through Iyk.q, Iyk.J and Iyk.q with the first, second and third keys, and are
 * written back. Decryption calls J, q, J with the keys in reverse order.
 */
namespace rho170n
{
internal sealed class EdeBlockCipher : Ibv
{
internal static void EncryptBlock(byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
{
uint[] words = ReadWords(block);
Iyk.q(words, firstKey); Iyk.J(words, secondKey); Iyk.q(words, thirdKey);
WriteWords(words, block);
}
internal static void DecryptBlock(byte[] block, uint[] firstKey, uint[] secondKey, uint[] thirdKey)
{
uint[] words = ReadWords(block);
Iyk.J(words, thirdKey); Iyk.q(words, secondKey); Iyk.J(words, firstKey);
WriteWords(words, block);
}
private static uint[] ReadWords(byte[] block)
{
uint[] words = new uint[2];
int offset = 0;
for (int index = 0; index < 2; index++)
{
// Builds each word low byte first, so bytes 01 02 03 04 give 0x04030201. Only the first 8 bytes of
// the block are read.
words[index] = (uint)(block[offset++] & 255 | block[offset++] << 8 & 65280 | block[offset++] << 16 & 16711680) | (uint)block[offset++] << 24 & 4278190080u;
}
return words;
}
private static void WriteWords(uint[] words, byte[] block)
{
int offset = 0;
for (int index = 0; index < 2; index++)
{
// Stores the low byte first, which undoes ReadWords exactly.
block[offset++] = (byte)words[index]; block[offset++] = (byte)(words[index] >> 8); block[offset++] = (byte)(words[index] >> 16); block[offset++] = (byte)(words[index] >> 24);
}
}
}
}
