using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace JsonOperations
{
	/// <summary>
	/// The small helpers the operations call, under their plain names and their short names
	/// (Op = IsNullOrEmpty, bQ = DefaultIfEmpty, bb = ParseBool, S = ParseInt, ...).
	/// </summary>
	internal static class OperationUtils
	{
		/// <summary>
		/// IsNullOrEmpty and Op are the same test; the short name is kept for callers that use it.
		/// </summary>
		public static bool IsNullOrEmpty(string value) { return string.IsNullOrEmpty(value); }
		public static bool Op(string value) { return string.IsNullOrEmpty(value); }

		public static string DefaultIfEmpty(string value, string defaultValue) { return string.IsNullOrEmpty(value) ? defaultValue : value; }
		public static string bQ(string value, string defaultValue) { return DefaultIfEmpty(value, defaultValue); }

		/// <summary>
		/// Only true/1/yes and false/0/no count, ignoring case and surrounding spaces. Any other
		/// text, such as "on", gives defaultValue.
		/// </summary>
		public static bool ParseBool(string value, bool defaultValue)
		{
			if (string.IsNullOrEmpty(value))
				return defaultValue;
			value = value.Trim();
			if (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1" || value.Equals("yes", StringComparison.OrdinalIgnoreCase))
				return true;
			if (value.Equals("false", StringComparison.OrdinalIgnoreCase) || value == "0" || value.Equals("no", StringComparison.OrdinalIgnoreCase))
				return false;
			return defaultValue;
		}

		public static bool bb(string value, bool defaultValue) { return ParseBool(value, defaultValue); }

		public static int ParseInt(string value, int defaultValue)
		{
			int result;
			// Uses the invariant culture: "-5" parses, but "1,000" or a value beyond int's range
			// gives defaultValue.
			return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static int S(string value, int defaultValue) { return ParseInt(value, defaultValue); }

		public static string IntToString(int value) { return value.ToString(CultureInfo.InvariantCulture); }

		/// <summary>Splits on the delimiter; with trim, parts are trimmed and empty ones dropped.</summary>
		public static string[] B(string value, bool trim, string delimiter)
		{
			List<string> parts = new List<string>();
			// With trim false every part is kept, so "a,,b" gives "a", "", "b". With trim, " a ,
			// ,b" gives "a", "b".
			foreach (string part in value.Split(new string[] { delimiter }, StringSplitOptions.None))
			{
				string p = trim ? part.Trim() : part;
				if (!trim || p.Length > 0)
					parts.Add(p);
			}
			return parts.ToArray();
		}

		public static string[] bL(string value, string delimiter) { return value.Split(new string[] { delimiter }, StringSplitOptions.None); }

		public static string T(string value, string find, string replacement) { return value == null ? null : value.Replace(find, replacement); }

		public static bool mg(string value)
		{
			int result;
			// NumberStyles.None allows digits only, so "-1", " 5" and "+5" are false, as is a
			// number too large for int.
			return int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out result);
		}

		public static string[] yv(string[] values)
		{
			// The sort runs on a copy, so the caller's array keeps its order.
			string[] sorted = (string[])values.Clone();
			Array.Sort(sorted, StringComparer.OrdinalIgnoreCase);
			return sorted;
		}

		public static KeyEnumerator mC(ObjectDictionary map) { return map.R(); }

		/// <summary>A name made safe for a file or column: characters a file name can't hold become "_".</summary>
		public static string Od(string name)
		{
			StringBuilder safe = new StringBuilder(name.Length);
			char[] invalid = Path.GetInvalidFileNameChars();
			foreach (char c in name)
				safe.Append(Array.IndexOf(invalid, c) >= 0 || c == ':' || c == '*' || c == '?' || c == '<' || c == '>' || c == '|' || c == '"' || c == '\\' ? '_' : c);
			return safe.ToString();
		}

		public static string ON(string path) { return Path.GetFileNameWithoutExtension(path); }
		public static string w(string path) { return Path.GetExtension(path); }
		public static byte[] yd(string text) { return new UTF8Encoding(false).GetBytes(text); }

		/// <summary>Writes a file the operation produces.</summary>
		public static void i(ICommandContext context, byte[] data, string path)
		{
			File.WriteAllBytes(path, data);
		}

		public static string GetMessage(Exception e) { return e.Message; }
		public static string mN(Exception e) { return e.Message; }

		public static string UrlEncode(string value) { return Uri.EscapeDataString(value ?? ""); }
		public static string Oh(string value) { return UrlEncode(value); }

		/// <summary>A file: URI or path as a local path.</summary>
		public static string ToLocalPath(string uri)
		{
			// "file:" is matched ignoring case. Other text is returned as given.
			if (uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return new Uri(uri).LocalPath;
				}
				catch (UriFormatException)
				{
					return uri.Substring(uri.StartsWith("file:///") ? 7 : 5);
				}
			}
			return uri;
		}

		public static string R(string uri) { return ToLocalPath(uri); }

		/// <summary>A relative path joined to the folder given (the connection's Location).</summary>
		public static string ResolvePath(string folder, string path)
		{
			// An empty folder or path, a rooted path or a URL is returned unchanged. Only a
			// relative path is joined.
			if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(path) || Path.IsPathRooted(path) || path.Contains("://"))
				return path;
			return Path.Combine(ToLocalPath(folder), path);
		}

		public static IFileSystem GetFileSystem(ICommandContext context) { return new LocalFileSystem(); }

		/// <summary>The values whose names match a "prefix*" pattern, keyed by the rest of the name; null when none.</summary>
		public static ObjectDictionary Ar(DataRow2 row, string pattern)
		{
			// Every trailing '*' is removed. With "header*", a name "headerAccept" is keyed
			// "Accept", and names with a null value are skipped.
			string prefix = pattern.TrimEnd('*');
			ObjectDictionary found = null;
			foreach (string name in row.GetNames())
			{
				if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) && row.PG(name) != null)
				{
					if (found == null)
						found = new ObjectDictionary();
					found.Y(name.Substring(prefix.Length), row.PG(name));
				}
			}
			return found;
		}

		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public static ObjectDictionary GetPrefixedAttributes(DataRow2 row, string pattern) { return Ar(row, pattern) ?? new ObjectDictionary(); }

		/// <summary>Copies the connection's HTTP settings (timeout, proxy, firewall) into a request's inputs where it has none.</summary>
		public static void Ah(DataRow2 target, DataRow2 connection)
		{
			foreach (string name in connection.GetNames())
			{
				// Only names that are empty in target are filled, so a value the request already
				// has wins over the connection's.
				if (string.IsNullOrEmpty(target.PG(name)) && !string.IsNullOrEmpty(connection.PG(name)))
					target.Wj(name, connection.PG(name));
			}
		}
	}
}
