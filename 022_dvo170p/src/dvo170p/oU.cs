using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace dvo170p
{
	/// <summary>String, value and file helpers used by the operations.</summary>
	internal static class oU
	{
		/// <summary>
		/// Only null or "" count as empty; a text of spaces is a value here.
		/// </summary>
		public static bool Pd(string value) { return string.IsNullOrEmpty(value); }

		/// <summary>
		/// Only null or "" fall back; whitespace is returned as the value.
		/// </summary>
		public static string nF(string value, string fallback) { return string.IsNullOrEmpty(value) ? fallback : value; }

		public static bool nQ(string value, bool fallback)
		{
			if (string.IsNullOrEmpty(value))
				return fallback;
			// Matching is trimmed and case-insensitive, so " Yes " is true; any other text, such
			// as "2", gives the fallback rather than false.
			value = value.Trim();
			if (value == "1" || PAM.I(value, "true") || PAM.I(value, "yes"))
				return true;
			if (value == "0" || PAM.I(value, "false") || PAM.I(value, "no"))
				return false;
			return fallback;
		}

		public static int k(string value, int fallback)
		{
			int result;
			// TryParse uses the current culture; null, blank or out-of-range text gives the
			// fallback.
			return int.TryParse(value, out result) ? result : fallback;
		}

		public static bool nB(string a, string b) { return PAM.I(a, b); }

		public static string PM(int value) { return value.ToString(); }

		public static string[] L(string value, bool trim, string separator)
		{
			// Each character of separator splits on its own, and empty items are dropped, e.g.
			// L("a, b,,c", true, ",") gives {"a","b","c"}.
			return u(value, trim, separator.ToCharArray(), true, true);
		}

		public static string[] u(string value, bool trim, char[] separators, bool dropEmpty, bool unused)
		{
			List<string> parts = new List<string>();
			// Null input gives an empty array, not null.
			if (value == null)
				return parts.ToArray();
			foreach (string part in value.Split(separators))
			{
				// Trimming comes before the empty check, so with trim on, a blank item is dropped
				// like an empty one.
				string item = trim ? part.Trim() : part;
				if (!dropEmpty || item.Length > 0)
					parts.Add(item);
			}
			return parts.ToArray();
		}

		public static bool ne(string value, string[] list)
		{
			foreach (string item in list)
			{
				if (PAM.I(item, value))
					return true;
			}
			return false;
		}

		public static string MM(string value, string find, string replace)
		{
			return value == null ? null : value.Replace(find, replace);
		}

		/// <summary>Makes a name usable as a column or file name: '@' is dropped, other characters become '_'.</summary>
		public static string PX(string name)
		{
			StringBuilder result = new StringBuilder();
			foreach (char c in name)
				if (c != '@')
					result.Append(char.IsLetterOrDigit(c) || c == '_' || c == '-' || c == '.' ? c : '_');
			return result.ToString();
		}

		/// <summary>The file name of a path without its extension.</summary>
		public static string Z(string path) { return Path.GetFileNameWithoutExtension(path.Replace('\\', '/').Substring(path.Replace('\\', '/').LastIndexOf('/') + 1)); }

		/// <summary>The extension of a path, with its dot.</summary>
		public static string E(string path) { return Path.GetExtension(path); }

		public static string[] YS(string[] names)
		{
			// The copy is sorted; the caller's array keeps its order.
			string[] sorted = (string[])names.Clone();
			Array.Sort(sorted, StringComparer.OrdinalIgnoreCase);
			return sorted;
		}

		public static PAY IR(PAl map) { return map.u(); }

		/// <summary>The attributes of an item whose names match a "prefix:*" pattern, keyed without the prefix.</summary>
		public static PAl FT(PNk item, string pattern)
		{
			PAl result = new PAl();
			// Only trailing '*' is removed, so "x:*" gives prefix "x:" and the name "x:a" is keyed
			// "a"; each matched name is taken to start with the prefix.
			string prefix = pattern.TrimEnd('*');
			PCk names = item.Qr(pattern, true);
			for (int i = 0; i < names.o(); i++)
			{
				string name = (string)names.j(i);
				result.h(name.Substring(prefix.Length), item.lg(name));
			}
			return result;
		}

		public static string YZ(Exception ex) { return ex.Message; }

		public static string Yt(string value) { return Encoding.UTF8.GetString(Convert.FromBase64String(value.Trim())); }

		public static string Yv(string value) { return System.Net.WebUtility.HtmlDecode(value); }

		public static string YQ(string value)
		{
			// &amp; is replaced last, so "&amp;lt;" becomes "&lt;" and not "<".
			return value.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&apos;", "'").Replace("&amp;", "&");
		}

		public static string PE(string value) { return Uri.EscapeDataString(value ?? ""); }

		public static byte[] YX(string value) { return Encoding.UTF8.GetBytes(value); }

		/// <summary>A file: URI or plain path as a local path.</summary>
		public static string o(string uri)
		{
			// The prefix test ignores case; a text Uri cannot parse keeps whatever follows the
			// five characters of "file:".
			if (uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return new Uri(uri).LocalPath;
				}
				catch (UriFormatException)
				{
					return uri.Substring(5);
				}
			}
			return uri;
		}

		/// <summary>Resolves a relative path against a base folder.</summary>
		public static string A(string location, string path)
		{
			// With no base folder, or with a rooted path, the path is returned as given.
			if (Pd(location) || Path.IsPathRooted(path))
				return path;
			return Path.Combine(location, path);
		}

		public static PlZ IP(PvS context) { return new PlZ(); }

		public static byte[] D(PvS context, string path) { return File.ReadAllBytes(path); }

		/// <summary>Writes a file, making its folder.</summary>
		public static void X(PvS context, byte[] content, string path)
		{
			// Where '/' is the separator, backslashes are turned into folder separators so
			// GetDirectoryName finds the folder.
			if (Path.DirectorySeparatorChar == '/')
				path = path.Replace('\\', '/');
			string folder = Path.GetDirectoryName(path);
			// A plain file name has no folder, and Directory.CreateDirectory does not accept an
			// empty path.
			if (!Pd(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllBytes(path, content);
		}
	}

	internal static class PAM
	{
		public static bool I(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
		public static string G(string value, int start) { return value.Substring(start); }
		public static string vO(string value, int start, int end) { return value.Substring(start, end - start); }
		public static string[] T(string value, string separator) { return value.Split(new string[] { separator }, StringSplitOptions.None); }
	}

	internal static class PWS
	{
		public static string u(Exception ex) { return ex.Message; }
	}

	internal static class PWd
	{
		public static byte[] A(string value) { return Encoding.UTF8.GetBytes(value); }
	}

	/// <summary>Local file access for the operations.</summary>
	internal class PlZ
	{
		public PvR Ba(string path, string mode, bool append)
		{
			// Mode "r" opens for reading; any other mode writes, appending or replacing the file.
			return new PvR(mode == "r" ? (Stream)File.OpenRead(path) : new FileStream(path, append ? FileMode.Append : FileMode.Create));
		}
	}

	/// <summary>A byte stream: BU reads, lv writes, lB closes.</summary>
	internal class PvR
	{
		private readonly Stream stream;
		public PvR(Stream stream) { this.stream = stream; }
		public int BU(byte[] buffer, int offset, int count) { return stream.Read(buffer, offset, count); }
		public void lv(byte[] data) { stream.Write(data, 0, data.Length); }
		public void lB() { stream.Dispose(); }
	}

	/// <summary>Turns received bytes into text, keeping a multi-byte character split between blocks.</summary>
	internal class IS
	{
		private readonly Decoder decoder = Encoding.UTF8.GetDecoder();
		private readonly StringBuilder pending = new StringBuilder();
		public void T(byte[] data)
		{
			// The Decoder keeps incomplete trailing bytes between calls, so a character split
			// across blocks is completed by the next block.
			char[] chars = new char[decoder.GetCharCount(data, 0, data.Length)];
			int count = decoder.GetChars(data, 0, data.Length, chars, 0);
			pending.Append(chars, 0, count);
		}
		public string q()
		{
			string text = pending.ToString();
			// The buffer is emptied, so each piece of text is returned only once.
			pending.Length = 0;
			return text;
		}
	}

	/// <summary>An operation error: a code (where it happened) and a message.</summary>
	internal class IM : Exception
	{
		internal string code;
		public IM(string code, string message) : base(message) { this.code = code; }
		public IM(string message) : base(message) { }
		public IM(string message, Exception inner) : base(message, inner) { }
		public string F() { return Message; }
	}

	internal class Ib : IM
	{
		public Ib(string message) : base(message) { }
		public Ib(Exception inner) : base(inner.Message, inner) { }
	}

	/// <summary>A script error in a keyword.</summary>
	internal class PvI : IM
	{
		/// <summary>
		/// The keyword becomes the code and prefixes the message, e.g. "rsb:set: message".
		/// </summary>
		public PvI(string keyword, string message, PdY node) : base(keyword, keyword + ": " + message) { }
	}

	/// <summary>Thrown to stop an operation quietly.</summary>
	internal class Pvo : IM
	{
		public Pvo() : base("") { }
	}

	/// <summary>Thrown by rsb:exit.</summary>
	internal class Pvf : IM
	{
		public Pvf() : base("") { }
	}

	/// <summary>Localised text and licence errors.</summary>
	internal static class gC
	{
		/// <summary>
		/// string.Format runs only when there are args, so braces in text passed without args come
		/// through as written.
		/// </summary>
		public static string T(string format, object[] args) { return args == null || args.Length == 0 ? format : string.Format(format, args); }

		public static Exception L(string type, string format, object[] args)
		{
			return new System.ComponentModel.LicenseException(typeof(System.Data.CData.XML.XMLConnection), null, T(format, args));
		}
	}

	/// <summary>The provider's exception, with an error code.</summary>
	internal class YEW : System.Data.Common.DbException
	{
		public YEW(string message, int code, Exception inner) : base(message, inner) { HResult = code; }

		public static YEW M(int code, string message) { return new YEW(message, code, null); }

		public static YEW I(int code)
		{
			// Code 240 has its own message; any other code gives "Error <code>.".
			return new YEW(code == 240 ? "The command has no connection." : "Error " + code + ".", code, null);
		}

		/// <summary>
		/// A YEW passes through unchanged; anything else is wrapped with code 500 and kept as the
		/// inner exception.
		/// </summary>
		public static YEW c(Exception ex) { return ex as YEW ?? new YEW(ex.Message, 500, ex); }
	}
}
