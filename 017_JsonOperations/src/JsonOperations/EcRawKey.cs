/*
 * Parses EC private-key DER data into the scalar, optional curve details and an optional public
 * point, and parses explicit curve parameters for the other EC readers. Subclasses use the
 * protected constructor and call ParseKeyData with a curve name they have already found.
 */
using System;
using System.Security.Cryptography;

namespace JsonOperations
{
    internal class EcRawKey : EcKeyBase
    {
        protected internal EcRawKey()
        {
        }

        public EcRawKey(byte[] keyData, string options)
        {
            // No curve name is passed, so the data itself must carry the curve element; otherwise
            // Curve stays null and BuildEcKeys throws its missing-parameter error.
            this.ParseKeyData(keyData, options, null);
        }

        protected internal static EcCurveParams ParseCurve(byte[] data)
        {
            EcCurveParams embeddedParams = null;
            DerReader reader = new DerReader(data);
            // The N() result is not kept; the field element that follows supplies the prime after
            // Rk().
            reader.N();
            DerReader fieldReader = new DerReader(reader.Z());
            fieldReader.Rk();
            BigNumber prime = new BigNumber(1, fieldReader.Z());
            EcCurveField field = new EcCurveField(prime);
            DerReader curveReader = new DerReader(reader.Z());
            BigNumber coefficientA = new BigNumber(1, curveReader.Z());
            BigNumber coefficientB = new BigNumber(1, curveReader.Z());
            byte[] array = null;
            // The bytes after the two coefficients are optional and stay null when B() is true.
            bool flag = !curveReader.B();
            if (flag)
            {
                array = curveReader.Rs();
            }
            EcPrivateParams curveDefinition = new EcPrivateParams(field, coefficientA, coefficientB, array);
            byte[] array2 = reader.Z();
            // The encoded base point is split into two equal halves after one leading byte: 65
            // bytes give (65 - 1) / 2 = 32 bytes per coordinate.
            int num3 = (array2.Length - 1) / 2;
            byte[] array3 = new byte[num3];
            byte[] array4 = new byte[num3];
            EcCurves.B(array2, ref array3, ref array4);
            EcPoint basePoint = new EcPoint(new BigNumber(1, array3), new BigNumber(1, array4));
            BigNumber order = new BigNumber(1, reader.Z());
            // Stays 1 when B() is true after the order has been read.
            int num = 1;
            flag = !reader.B();
            if (flag)
            {
                num = reader.N();
            }
            embeddedParams = new EcCurveParams(curveDefinition, basePoint, order, num);
            EcCurveParams result = embeddedParams;
            return result;
        }

        protected internal void ParseKeyData(byte[] keyData, string options, string curveName)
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
            try
            {
                this.PrivateValue = new BigNumber(1, reader.Z());
            }
            catch (Exception ex2)
            {
                str = "Error decoding key: password was incorrect.";
                throw new ConnectionException(280, str);
            }
            byte[] array = null;
            bool flag = !reader.B();
            if (flag)
            {
                array = reader.Z();
            }
            // Only an element whose k() has the 32 bit and low four bits 0 is read as curve
            // details, and it may replace the Curve and curveName the caller set. After it, the
            // next element is read when B() is false, so the public-point check below sees that
            // element.
            flag = (array != null && (reader.k() & 32) == 32 && (reader.k() & 15) == 0);
            if (flag)
            {
                DerReader innerReader = new DerReader(array);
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
                flag = !reader.B();
                if (flag)
                {
                    array = reader.Z();
                }
            }
            // An element with the 32 bit and low bits 1 holds the public point; this check follows
            // the curve check because the curve name fixes the point size, and without such an
            // element PublicPoint stays null.
            flag = (array != null && (reader.k() & 32) == 32 && (reader.k() & 15) == 1);
            if (flag)
            {
                DerReader pointReader = new DerReader(array);
                this.PublicPoint = EcKeyBase.DecodePublicPoint(pointReader.Rs(), curveName);
            }
            this.BuildEcKeys(options);
        }
    }
}
