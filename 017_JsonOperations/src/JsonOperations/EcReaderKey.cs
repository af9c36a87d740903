/*
 * Reads an EC public key from a positioned PacketBuffer: a length-prefixed curve name mapped by
 * MapCurveName, then the length-prefixed point. Errors inside either try, including
 * DecodePublicPoint's own code-280 messages, are replaced by the decoding message; only LoadCurve
 * and BuildEcKeys keep their own text.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class EcReaderKey : EcKeyBase
    {
        public EcReaderKey(PacketBuffer packet, string options)
        {
            string str = null;
            string str2;
            try
            {
                str = EcKeyBase.MapCurveName(packet.ReadLengthPrefixedString());
            }
            catch (Exception ex)
            {
                str2 = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str2);
            }
            this.Curve = EcKeyBase.LoadCurve(str);
            try
            {
                this.PublicPoint = EcKeyBase.DecodePublicPoint(packet.ReadLengthPrefixedBytes(), str);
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
