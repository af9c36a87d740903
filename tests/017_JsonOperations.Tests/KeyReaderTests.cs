using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.Sec;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace JsonOperations.Tests
{
    [TestClass]
    public class KeyReaderTests
    {
        [TestMethod]
        public void ReadsRsaPkcs1AndPkcs8PrivateKeys()
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var priv = (RsaPrivateCrtKeyParameters)gen.GenerateKeyPair().Private;
            byte[] pkcs1 = new RsaPrivateKeyStructure(priv.Modulus, priv.PublicExponent, priv.Exponent, priv.P, priv.Q, priv.DP, priv.DQ, priv.QInv).GetEncoded();
            byte[] pkcs8 = Org.BouncyCastle.Pkcs.PrivateKeyInfoFactory.CreatePrivateKeyInfo(priv).GetEncoded();
            foreach (byte[] der in new[] { pkcs1, pkcs8 })
            {
                var key = new RsaPkcs1PrivateKey(der, null);
                Assert.AreEqual(1024, key.KeySize());
                Assert.AreEqual(priv.Modulus, ((RsaKeyParameters)key.GetPublicKey().Key).Modulus);
                Assert.AreEqual(priv.Exponent, ((RsaPrivateCrtKeyParameters)key.GetPrivateKey().Key).Exponent);
            }
            var e = Assert.ThrowsException<ConnectionException>(() => new RsaPkcs1PrivateKey(new byte[] { 1, 2, 3 }, null));
            StringAssert.Contains(e.Message, "password was incorrect");
        }

        [TestMethod]
        public void ReadsSec1EcPrivateKeyAndRejectsPointOffCurve()
        {
            var oid = SecObjectIdentifiers.SecP256r1;
            var domain = new ECDomainParameters(ECNamedCurveTable.GetByOid(oid));
            var gen = new ECKeyPairGenerator();
            gen.Init(new ECKeyGenerationParameters(oid, new SecureRandom()));
            var pair = gen.GenerateKeyPair();
            var d = ((ECPrivateKeyParameters)pair.Private).D;
            byte[] point = ((ECPublicKeyParameters)pair.Public).Q.GetEncoded(false);
            Func<byte[], byte[]> sec1 = q => new Org.BouncyCastle.Asn1.Sec.ECPrivateKeyStructure(256, d, new DerBitString(q), oid).GetEncoded();

            var key = new EcRawKey(sec1(point), null);
            Assert.AreEqual(((ECPublicKeyParameters)pair.Public).Q.Normalize(), ((ECPublicKeyParameters)key.GetPublicKey().Key).Q.Normalize());
            Assert.AreEqual(d, ((ECPrivateKeyParameters)key.GetPrivateKey().Key).D);

            byte[] bad = (byte[])point.Clone();
            bad[bad.Length - 1] ^= 1;
            var e = Assert.ThrowsException<ConnectionException>(() => new EcRawKey(sec1(bad), null));
            StringAssert.Contains(e.Message, "Could not validate EC key data");
        }
    }
}
