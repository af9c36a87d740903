namespace dcp170D
{
	using System.Data.Common;
	using System.Text;

	/// <summary>A key and value of a connection string.</summary>
	internal sealed class Yl
	{
		internal string D;
		internal string G;
	}

	/// <summary>Reads the key=value pairs of a connection string (';' between pairs; values may be quoted with " or ').</summary>
	internal sealed class YM
	{
		private readonly string text;
		private int position;

		public YM(string text)
		{
			this.text = text ?? "";
		}

		/// <summary>The next pair, or null at the end.</summary>
		public Yl i()
		{
			while (position < text.Length && (text[position] == ';' || char.IsWhiteSpace(text[position]))) position++;
			// Only separators and whitespace remain, so the string is finished.
			if (position >= text.Length) return null;
			int equals = text.IndexOf('=', position);
			// A key with no '=' stops the whole parse with ArgumentException, which shows the
			// unread rest of the text.
			if (equals < 0) throw new System.ArgumentException("Format of the connection string is wrong at: " + text.Substring(position));
			Yl pair = new Yl();
			pair.D = text.Substring(position, equals - position).Trim();
			position = equals + 1;
			while (position < text.Length && text[position] == ' ') position++;
			StringBuilder value = new StringBuilder();
			if (position < text.Length && (text[position] == '"' || text[position] == '\''))
			{
				char quote = text[position++];
				while (position < text.Length)
				{
					if (text[position] == quote)
					{
						// A doubled quote stands for one quote character: 'it''s' reads as it's.
						// An unclosed quote takes the rest of the text.
						if (position + 1 < text.Length && text[position + 1] == quote) { value.Append(quote); position += 2; continue; }
						position++;
						break;
					}
					value.Append(text[position++]);
				}
				while (position < text.Length && text[position] != ';') position++;
				pair.G = value.ToString();
			}
			else
			{
				// An unquoted value runs to the next ';' and cannot contain one. For example,
				// "a=1; b=2" gives a=1, then b=2.
				int end = text.IndexOf(';', position);
				if (end < 0) end = text.Length;
				pair.G = text.Substring(position, end - position).Trim();
				position = end;
			}
			return pair;
		}
	}

	/// <summary>Writes key=value pairs as a connection string, quoting values where needed.</summary>
	internal sealed class Yo
	{
		private readonly StringBuilder text = new StringBuilder();

		public void s(string key, string value)
		{
			// AppendKeyValuePair adds ';' before every pair except the first and quotes values
			// that need it. Null is written as an empty value.
			DbConnectionStringBuilder.AppendKeyValuePair(text, key, value ?? "");
		}

		public string X()
		{
			return text.ToString();
		}
	}
}
