/*
 * Reads an EC private key from a byte blob: two 4-byte integers are skipped, a length-prefixed
 * curve name is mapped with MapCurveName, and the private value follows with a bit-count prefix;
 * no public point is read.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class EcOidKey : EcKeyBase
    {
        public EcOidKey(byte[] keyData, string options)
        {
            string str = null;
            PacketBuffer buffer = null;
            string str2;
            try
            {
                buffer = new PacketBuffer(keyData);
                buffer.ReadUInt32();
                buffer.ReadUInt32();
                str = EcKeyBase.MapCurveName(buffer.ReadLengthPrefixedString());
            }
            catch (Exception ex)
            {
                str2 = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str2);
            }
            // Sits between the two try blocks, so an unsupported curve keeps its own message; the
            // buffer, declared outside both, keeps its position for the next read.
            this.Curve = EcKeyBase.LoadCurve(str);
            try
            {
                this.PrivateValue = new BigNumber(1, buffer.ReadBitLengthBytes());
            }
            catch (Exception ex2)
            {
                str2 = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str2);
            }
            this.BuildEcKeys(options);
        }
    }
}
