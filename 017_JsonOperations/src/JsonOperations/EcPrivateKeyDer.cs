/*
 * Reads an EC private key that is wrapped together with its curve details in DER: the curve is
 * fixed from the wrapper, then the inner key bytes go to ParseKeyData along with that curve's
 * name.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class EcPrivateKeyDer : EcRawKey
    {
        public EcPrivateKeyDer(byte[] keyData, string options)
        {
            DerReader reader = new DerReader(keyData);
            string str;
            try
            {
                reader.l();
                reader.N();
            }
            catch (Exception ex)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            byte[] array = reader.Z();
            bool flag = (reader.k() & 16) == 16;
            if (flag)
            {
                DerReader innerReader = new DerReader(array);
                innerReader.RR();
                string curveName = null;
                // A set 16 bit in RG() means explicit curve parameters, which are parsed and
                // mapped back to a name; otherwise RR() yields a curve name that LoadCurve
                // resolves.
                flag = (innerReader.RG() & 16) == 16;
                if (flag)
                {
                    this.Curve = EcRawKey.ParseCurve(innerReader.Z());
                    curveName = EcCurves.B(EcRawKey.GetCurveIdentifier(this.Curve));
                }
                else
                {
                    curveName = innerReader.RR();
                    this.Curve = EcRawKey.LoadCurve(curveName);
                }
                array = reader.Z();
                // ParseKeyData replaces this curve if the inner data carries its own.
                this.ParseKeyData(array, options, curveName);
                return;
            }
        }
    }
}
