/*
 * Assembles an EC key from a curve name and a ready-made point and private value, either of which
 * may be null; LoadCurve rejects unsupported names before BuildEcKeys checks the rest.
 */
using System.Security.Cryptography;

namespace JsonOperations
{
    internal sealed class EcComponentKey : EcKeyBase
    {
        public EcComponentKey(string curveName, EcPoint publicPoint, BigNumber privateValue, string options)
        {
            this.Curve = EcKeyBase.LoadCurve(curveName);
            this.PublicPoint = publicPoint;
            this.PrivateValue = privateValue;
            this.BuildEcKeys(options);
        }
    }
}
