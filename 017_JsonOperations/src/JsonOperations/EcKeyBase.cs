/*
 * Base for EC keys: subclass constructors fill the curve description, public point and private
 * scalar, then call BuildEcKeys to build provider handles. Static helpers convert between curve
 * names, CurveDomain entries, parsed curve parameters and the byte layout of a public point, so
 * the DER and packet readers share one decoding path.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal abstract class EcKeyBase : AsymmetricKeyBase
    {
        protected internal EcPoint PublicPoint = null;
        protected internal BigNumber PrivateValue = null;
        protected internal EcCurveParams Curve = null;

        protected internal EcKeyBase()
        {
            this.KeyKind = 3;
        }

        protected internal void BuildEcKeys(string str)
        {
            string str2;
            CryptoProvider provider;
            // The curve is checked first, then that at least one value is present; unlike the DSA
            // build, no public point is derived from the private value, so a private-only key
            // keeps a null PublicKey.
            bool flag = this.Curve == null;
            if (!flag)
            {
                flag = (this.PublicPoint != null || this.PrivateValue != null);
                if (!flag)
                {
                    str2 = "EC key data contained no public or private values.";
                    throw new ConnectionException(280, str2);
                }
                try
                {
                    provider = AsymmetricKeyBase.CreateProvider("EC", str);
                    flag = (this.PublicPoint != null);
                    if (flag)
                    {
                        this.PublicKey = provider.Xb(new EcPublicParams(this.PublicPoint, this.Curve));
                    }
                    flag = (this.PrivateValue != null);
                    if (flag)
                    {
                        this.PrivateKey = provider.Xh(new EcPrivateScalar(this.PrivateValue, this.Curve));
                    }
                    return;
                }
                catch (Exception ex)
                {
                    // Any failure from the provider or from building either handle is reported as
                    // this one validation error.
                    str2 = "Could not validate EC key data.";
                    throw new ConnectionException(280, str2);
                }
            }
            str2 = "EC key data contained no EC parameter.";
            throw new ConnectionException(280, str2);
        }

        public override int KeySize()
        {
            int bitLength;
            // The private scalar's B() is preferred, then B() of the point's M(), and 0 when
            // neither is set.
            bool flag = (PrivateValue != null);
            if (flag)
            {
                bitLength = PrivateValue.B();
            }
            else
            {
                flag = (PublicPoint != null);
                if (flag)
                {
                    bitLength = PublicPoint.M().B();
                }
                else
                {
                    bitLength = 0;
                }
            }
            return bitLength;
        }

        /// <summary>
        /// Writes the byte 4, then each coordinate passed through EcCurves.B with the size
        /// EcCurves.l(num), which is the layout DecodePublicPoint checks when both parts come back
        /// at that size.
        /// </summary>
        public static byte[] EncodePoint(byte[] array, byte[] array2, int num)
        {
            ByteStringBuilder key = new ByteStringBuilder();
            key.o((byte)4);
            key.M(EcCurves.B(array, EcCurves.l(num)));
            key.M(EcCurves.B(array2, EcCurves.l(num)));
            byte[] encoding = key.U();
            return encoding;
        }

        public static EcPoint DecodePublicPoint(byte[] array, string str)
        {
            EcPoint key;
            // A null array gives a null point, which BuildEcKeys accepts as long as a private
            // value is present.
            bool flag = array == null;
            if (flag)
            {
                key = null;
            }
            else
            {
                array = ByteEncoding.rS(array);
                // A negative size from EcCurves.l means the curve name is not known, and decoding
                // stops with code 280.
                int curveN = EcCurves.l(EcCurves.S(str));
                flag = (curveN >= 0);
                if (!flag)
                {
                    throw new ConnectionException(280, "Error decoding key: unknown curve information.");
                }
                // After ByteEncoding.rS the array must start with 4 and hold two coordinates of
                // curveN bytes each: for curveN 32 it must be 65 bytes, with x in bytes 1 to 32
                // and y in bytes 33 to 64.
                flag = (array[0] == 4 && array.Length == 2 * curveN + 1);
                if (!flag)
                {
                    throw new ConnectionException(280, "Error decoding key: invalid EC public key.");
                }
                key = new EcPoint(new BigNumber(1, ByteUtilities.F(array, 1, curveN)), new BigNumber(1, ByteUtilities.F(array, curveN + 1, curveN)));
            }
            return key;
        }

        protected internal static EcCurveParams LoadCurve(string str)
        {
            EcCurveParams embeddedParams = null;
            // The name goes through EcCurves.S and EcCurves.p; a null domain means the curve is
            // unsupported and nothing is built.
            CurveDomain domain = EcCurves.p(EcCurves.S(str));
            bool flag = domain == null;
            if (flag)
            {
                throw new ConnectionException(280, "Error decoding key: unsupported EC curve.");
            }
            // The domain's fields are wrapped as BigNumbers; the fourth argument is null here,
            // where ParseCurve passes the optional bytes it finds in the data.
            EcPrivateParams curveDefinition = new EcPrivateParams(new EcCurveField(new BigNumber(1, domain.O)), new BigNumber(1, domain.K), new BigNumber(1, domain.btf), null);
            embeddedParams = new EcCurveParams(curveDefinition, new EcPoint(new BigNumber(1, domain.btg), new BigNumber(1, domain.F)), new BigNumber(1, domain.C), domain.s);
            EcCurveParams result = embeddedParams;
            return result;
        }

        public static string MapCurveName(string str)
        {
            string result;
            // Matching uses ByteUtilities.bk against three fixed names; a null or unmatched name
            // returns null.
            bool flag = str == null;
            if (flag)
            {
                result = null;
            }
            else
            {
                string algoName = null;
                flag = ByteUtilities.bk(str, "nistp256");
                if (flag)
                {
                    algoName = EcCurves.C;
                }
                else
                {
                    flag = ByteUtilities.bk(str, "nistp384");
                    if (flag)
                    {
                        algoName = EcCurves.X;
                    }
                    else
                    {
                        flag = ByteUtilities.bk(str, "nistp521");
                        if (flag)
                        {
                            algoName = EcCurves.M;
                        }
                    }
                }
                result = algoName;
            }
            return result;
        }

        public static int GetCurveIdentifier(EcCurveParams curveParams)
        {
            int result;
            // A null argument returns -1. Otherwise the parsed parameters are rebuilt into a
            // CurveDomain through ToBytes and looked up with EcCurves.F; the DER readers pass the
            // result to EcCurves.B to get a curve name for DecodePublicPoint.
            bool flag = curveParams == null;
            if (flag)
            {
                result = -1;
            }
            else
            {
                EcCurveField field = (EcCurveField)curveParams.Xe().J();
                CurveDomain curve = new CurveDomain(EcKeyBase.ToBytes(field.g()), EcKeyBase.ToBytes(curveParams.Xe().R()), EcKeyBase.ToBytes(curveParams.Xe().B()), EcKeyBase.ToBytes(curveParams.Xb().M()), EcKeyBase.ToBytes(curveParams.Xb().D()), EcKeyBase.ToBytes(curveParams.Xh()), curveParams.Xe().Y(), "");
                result = EcCurves.F(curve);
            }
            return result;
        }

        protected internal static byte[] ToBytes(BigNumber number)
        {
            byte[] encoded;
            // A null component becomes a null array in the CurveDomain instead of throwing.
            bool flag = number == null;
            if (flag)
            {
                encoded = null;
            }
            else
            {
                encoded = number.w();
            }
            return encoded;
        }
    }
}
