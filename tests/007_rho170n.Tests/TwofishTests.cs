using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Rho170n.Tests
{
	/// <summary>The part's Twofish cipher (TwofishAlgorithm over its transform bases).</summary>
	[TestClass]
	public class TwofishTests
	{
		[TestMethod]
		public void TwofishMatchesPublishedVectorAndRoundTrips()
		{
			Type type = typeof(System.Data.CData.ApacheHBase.ApacheHBaseConnection).Assembly.GetType("rho170n.TwofishAlgorithm");
			SymmetricAlgorithm twofish = (SymmetricAlgorithm)Activator.CreateInstance(type, true);
			twofish.Mode = CipherMode.ECB;
			byte[] cipher = twofish.CreateEncryptor(new byte[16], new byte[16]).TransformFinalBlock(new byte[16], 0, 16);
			Assert.AreEqual("9F589F5CF6122C32B6BFEC2F2AE8C35A", BitConverter.ToString(cipher).Replace("-", ""));

			twofish.Mode = CipherMode.CBC;
			twofish.Padding = PaddingMode.PKCS7;
			twofish.GenerateKey();
			twofish.GenerateIV();
			byte[] plain = Encoding.UTF8.GetBytes("row alice, column info:name = Alice");
			byte[] sealedText = twofish.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length);
			Assert.AreEqual(48, sealedText.Length);
			byte[] opened = twofish.CreateDecryptor().TransformFinalBlock(sealedText, 0, sealedText.Length);
			CollectionAssert.AreEqual(plain, opened);
		}
	}
}
