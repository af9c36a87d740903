using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

namespace CData.Email.Common
{
	/// <summary>Reads the key=value pairs of a connection string in order (quoted values may hold ';').</summary>
	internal sealed class EscapedStringParser
	{
		private readonly Queue<KeyValuePair<string, string>> pairs = new Queue<KeyValuePair<string, string>>();

		internal EscapedStringParser(string text) {
			// The whole string is parsed here, so malformed text throws ArgumentException at
			// construction, not at Advance.
			DbConnectionStringBuilder parsed = new DbConnectionStringBuilder();
			parsed.ConnectionString = text;
			foreach (string key in parsed.Keys) {
				pairs.Enqueue(new KeyValuePair<string, string>(key, Convert.ToString(parsed[key])));
			}
		}

		/// <summary>The next pair, or null at the end.</summary>
		internal Pair Advance() {
			// The queue is filled once, so every pair can be read only once, and then null
			// follows.
			if (pairs.Count == 0) return null;
			KeyValuePair<string, string> pair = pairs.Dequeue();
			return new Pair { Key = pair.Key, Value = pair.Value };
		}

		internal sealed class Pair
		{
			internal string Key;
			internal string Value;
		}
	}

	/// <summary>Writes key=value pairs, quoting values where needed.</summary>
	internal sealed class EscapedStringBuilder
	{
		private readonly StringBuilder text = new StringBuilder();

		internal void Append(string key, string value) {
			DbConnectionStringBuilder.AppendKeyValuePair(text, key, value ?? "");
		}

		public override string ToString() {
			return text.ToString();
		}
	}
}

namespace System.Data.CData.Email
{
	/// <summary>Message texts of the connection-string builder.</summary>
	internal static class SR
	{
		internal static string Format(string format, params object[] args) { return string.Format(format, args); }
	}
}
