/*
 * Splits a formula string into tokens one call at a time. NextToken resumes where the previous
 * token ended, skips white space, and returns null once the text is used up. A token is a single
 * delimiter, a number or literal matched by FormulaChars, a double-quoted string, a single-quoted
 * sheet name with an optional reference after '!', or a run of name or reference characters.
 * SetText restarts the scan, and ClearTokenLength makes the next call return the same token again.
 */
using System;

namespace App.DataProvider.EvdeFen
{
	internal sealed class FormulaTokenizer
	{
		/// <summary>
		/// The text being scanned; SetText replaces it and resets both the position and the token
		/// length.
		/// </summary>
		private string cs;
		/// <summary>
		/// Start of the most recently returned token; it moves forward only when NextToken adds the
		/// stored length.
		/// </summary>
		private int cursor;
		/// <summary>
		/// Length of the most recently returned token, added to cursor at the start of the next
		/// call.
		/// </summary>
		private int length;
		/// <summary>
		/// Last character examined by a branch test; it is cleared at the start of every NextToken
		/// call.
		/// </summary>
		private char p;

		public FormulaTokenizer()
			: this("")
		{
		}
		
		public FormulaTokenizer(string s)
		{
			SetText(s);
		}

		public void SetText(string s)
		{
			cs = s;
			cursor = 0;
			length = 0;
		}

		/// <summary>
		/// With the length at zero, the next NextToken call adds nothing to cursor and scans the
		/// same token again.
		/// </summary>
		public void ClearTokenLength()
		{
			length = 0;
		}

		/// <summary>
		/// After NextToken this is the index where the returned token starts, since leading white
		/// space has already been skipped.
		/// </summary>
		public int GetPosition()
		{
			return cursor;
		}

		/// <summary>
		/// Returns the next token, or null at the end of the text.
		/// </summary>
		public string NextToken()
		{
			p = '\0';
			// Steps past the previous token before skipping white space, so a token is only
			// returned once unless ClearTokenLength ran in between.
			cursor += length;
			while (cursor < cs.Length && FormulaChars.IsWhiteSpace(cs[cursor]))
				cursor++;
			if (cursor >= cs.Length)
				return null;
			length = 0;
			// Delimiters always form one-character tokens, so "(" or ";" never joins with its
			// neighbours.
			if (IsDelimiter(cs[cursor]))
			{
				length = 1;
			}
			else
			{
				// A number match takes priority, and a literal match is tried only when no number
				// matched; the length of whichever matched becomes the token length.
				string s = FormulaChars.MatchNumber(ByteConverter.Tail(cs, cursor));
				string atom = s;

				if (s.Length > 0 || (atom = FormulaChars.MatchLiteral(ByteConverter.Tail(cs, cursor))).Length > 0)
					length = atom.Length;				
				else 
					if ((p = cs[cursor]) == '.' || FormulaChars.IsWordChar(p))//cell
					{
						// Name or reference branch: it takes word characters and an optional '.',
						// then after ':' a range part that runs until a number can start or a
						// delimiter appears.
						length++;
						while (cursor + length < cs.Length && FormulaChars.IsWordChar(cs[cursor + length]))
							length++;
						if (cursor + length < cs.Length && cs[cursor + length] == '.')
							length++;
						if (cursor + length < cs.Length && cs[cursor + length] == ':')
						{
							length++;
							while (cursor + length < cs.Length && FormulaChars.MatchNumber(ByteConverter.Tail(cs, cursor + length)).Length <= 0 && !IsDelimiter(cs[cursor + length]))
							{
								length++;
								// A '[' and one sign right after it are taken without the number
								// test, so the sign does not end the token.
								if (cursor + length < cs.Length && cs[cursor + length] == '[')
								{
									length++;
									if (cursor + length < cs.Length && ((p =cs[cursor + length]) == '+' || p == '-'))
										length ++;
								}

							}
						}
						while (cursor + length < cs.Length && FormulaChars.IsWordChar(cs[cursor + length]))
							length++;
						// An 'E' with an optional sign and further word characters stays in the
						// same token.
						if (cursor + length < cs.Length &&  cs[cursor + length] == 'E')
						{
							length++;
							if (cursor + length < cs.Length && (cs[cursor + length] == '+' || cs[cursor + length] == '-'))
								length++;
						}
						while (cursor + length < cs.Length && FormulaChars.IsWordChar(cs[cursor + length]))
							length++;
					}
					else if ((p = cs[cursor]) == '"') //string
					{
						// Double-quoted string: a doubled quote is kept inside the token, so
						// `"a""b"` scans as one six-character token; the closing quote is included
						// when present.
						length++;
						while (cursor + length < cs.Length && (cs[cursor + length] != '"' || (cursor + length + 2 < cs.Length && cs[cursor + length + 1] == '"')))
						{
							if (cs[cursor + length] == '"')
								length += 2;
							else
								length++;
						}
						if (cursor + length < cs.Length && cs[cursor + length] == '\"')
							length++;
					}
					else
						if ((p = cs[cursor]) == '\'') //tabname
						{
							// Quoted sheet name, with doubled apostrophes kept inside; name
							// characters and '[' offsets may follow, and a '!' continues into the
							// reference through ReadCell.
							length++;
							while (cursor + length < cs.Length && (cs[cursor + length] != '\'' || (cursor + length + 2 < cs.Length && cs[cursor + length + 1] == '\'')))
							{
								if (cs[cursor + length] == '\'')
									length += 2;
								else
									length++;
							}
							if (cursor + length < cs.Length && cs[cursor + length] == '\'')
								length++;
							while (cursor + length < cs.Length && FormulaChars.MatchNumber(ByteConverter.Tail(cs, cursor + length)).Length <= 0 && FormulaChars.IsNameChar(cs[cursor + length]) && !IsDelimiter(cs[cursor + length]))
							{
								length++;
								if (cursor + length < cs.Length && cs[cursor + length] == '[')
								{
									length++;
									if (cursor + length < cs.Length && ((p = cs[cursor + length]) == '+' || p == '-'))
										length ++;
								}

							}
							if (cursor + length < cs.Length && cs[cursor + length] == '!')
							{
								ReadCell();
							}
						}
						else
						{
							// Any other start character is read as a reference by ReadCell.
							ReadCell();
						}
			}
			string ret = ByteConverter.Range(cs, cursor, cursor + length);
			return ret;
		}

		/// <summary>
		/// Extends the current token until a position where FormulaChars finds a number or a
		/// delimiter appears, or until the text ends.
		/// </summary>
		private void ReadCell()
		{
			while (cursor + length < cs.Length && FormulaChars.MatchNumber(ByteConverter.Tail(cs, cursor + length)).Length <= 0 && !IsDelimiter(cs[cursor + length]))
			{
				length++;
				if (cursor + length < cs.Length && cs[cursor + length] == '[')
				{
					length++;
					if (cursor + length < cs.Length && ((p =cs[cursor + length]) == '+' || p == '-'))
						length ++;
				}

			}
		}
		
		private bool IsDelimiter(char ch)
		{
			// A space is a delimiter here, so it splits a name even though NextToken also skips
			// leading white space separately.
			if (ch == '(' || ch == ')' || ch == '{' || ch == '}' || ch == ';' || ch == ',' || ch == ' ')
				return true;
			return false;
		}
	}
}
