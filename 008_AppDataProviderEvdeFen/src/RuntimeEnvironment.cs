/*
 * Shared static text and byte constants, set once by the static constructor, plus helpers that
 * read the runtime and OS major versions.
 */
using System;
using System.Configuration;

namespace App.DataProvider.EvdeFen
{
	internal class RuntimeEnvironment
	{
		public static string GetNewLine()
		{
			string newLine = Environment.NewLine;
			return newLine;
		}

		public static string GetDotNetTag()
		{
			// For example, a runtime with major version 4 gives "DN4".
			string text = "DN" + Environment.Version.Major;
			return text;
		}

		public static int GetOsMajorVersion()
		{
			int major = Environment.OSVersion.Version.Major;
			return major;
		}

		static RuntimeEnvironment()
		{
			EmptyBytes = new byte[0];
			EmptyChars = new char[0];
			CarriageReturn = "\r";
			LineFeed = "\n";
			Colon = ":";
			// CarriageReturn and LineFeed must be assigned first. Otherwise both are still null
			// and concatenation yields an empty CrLf.
			CrLf = CarriageReturn + LineFeed;
			// The byte arrays hold the ASCII codes for CR, LF, space, tab, CRLF and a doubled
			// CRLF.
			CarriageReturnBytes = new byte[] { 13 };
			LineFeedBytes = new byte[] { 10 };
			SpaceBytes = new byte[] { 32 };
			TabBytes = new byte[] { 9 };
			CrLfBytes = new byte[] { 13, 10 };
			DoubleCrLfBytes = new byte[] { 13, 10, 13, 10 };
			NewLine = GetNewLine();
			// Depends on NewLine, which is assigned on the line above.
			NewLineEncoded = ByteConverter.XI(NewLine);
			RuntimeTag = GetDotNetTag();
			// The exception is swallowed because an exception escaping a static constructor would
			// cause a TypeInitializationException. The type would then be unusable.
			try
			{
				ConfigurationSettings.GetConfig("");
			}
			catch (Exception)
			{
			}
		}

		public static byte[] EmptyBytes;

		public static char[] EmptyChars;

		public static string CarriageReturn;

		public static string LineFeed;

		public static string Colon;

		public static string CrLf;

		public static byte[] CarriageReturnBytes;

		public static byte[] LineFeedBytes;

		public static byte[] SpaceBytes;

		public static byte[] TabBytes;

		public static byte[] CrLfBytes;

		public static byte[] DoubleCrLfBytes;

		public static string NewLine;

		public static byte[] NewLineEncoded;

		public static string RuntimeTag;
	}
}
