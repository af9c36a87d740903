/*
 * Decodes an EC public key from DER: the algorithm identifier must equal the fixed string checked
 * below, the curve comes from explicit parameters or a name, and the point follows.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class EcPublicKeyDer : EcKeyBase
    {
        public EcPublicKeyDer(byte[] keyData, string options)
        {
            DerReader reader = new DerReader(keyData);
            string str;
            try
            {
                reader.l();
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            DerReader innerReader = reader.t();
            bool flag = !"1.2.840.10045.2.1".Equals(innerReader.RR());
            if (flag)
            {
                throw new ConnectionException(280, "Unknown EC public key format.");
            }
            string str2 = null;
            // Same curve choice as the private readers: explicit parameters are parsed and mapped
            // to a name, otherwise the name is read directly.
            flag = (innerReader.RG() & 16) == 16;
            if (flag)
            {
                this.Curve = EcRawKey.ParseCurve(innerReader.Z());
                str2 = EcCurves.B(EcRawKey.GetCurveIdentifier(this.Curve));
            }
            else
            {
                str2 = innerReader.RR();
                this.Curve = EcRawKey.LoadCurve(str2);
            }
            // The curve name decides the coordinate size DecodePublicPoint expects.
            this.PublicPoint = EcKeyBase.DecodePublicPoint(reader.Rs(), str2);
            this.BuildEcKeys(options);
        }
    }
}
