using System;
using System.Text;

namespace gardelio.Utility
{
	/// <summary>
	/// The comparisons the matching criteria use.
	/// </summary>
	public static class StringSimilarity
	{
		/// <summary>
		/// 1 minus the edit distance over the longer length: "John" and "Joan" give 0.75. Two
		/// empty strings give 1.
		/// </summary>
		public static double Similarity(string a, string b)
		{
			int longer = Math.Max(a.Length, b.Length);
			// The edit distance never exceeds the longer length, so the result runs from 0 to 1.
			return longer == 0 ? 1 : 1.0 - (double)EditDistance(a, b) / longer;
		}

		/// <summary>
		/// Levenshtein distance: the fewest insertions, deletions and replacements.
		/// </summary>
		public static int EditDistance(string a, string b)
		{
			// Only two rows of the distance table are kept, since row i reads only row i - 1.
			int[] previous = new int[b.Length + 1];
			int[] current = new int[b.Length + 1];
			for (int j = 0; j <= b.Length; j++)
			{
				previous[j] = j;
			}
			for (int i = 1; i <= a.Length; i++)
			{
				current[0] = i;
				for (int j = 1; j <= b.Length; j++)
				{
					int cost = a[i - 1] == b[j - 1] ? 0 : 1;
					current[j] = Math.Min(Math.Min(current[j - 1] + 1, previous[j] + 1), previous[j - 1] + cost);
				}
				// After the swap the newest row is in previous. That is why previous is read at
				// the end, which also gives b.Length when a is empty.
				int[] swap = previous;
				previous = current;
				current = swap;
			}
			return previous[b.Length];
		}

		private static bool isVowel(char c)
		{
			return "AEIOU".IndexOf(c) >= 0;
		}

		/// <summary>
		/// The Metaphone sound code of a word: letters that sound alike get one code, so "Smith"
		/// and "Smyth" both give "SM0".
		/// </summary>
		public static string Metaphone(string word)
		{
			StringBuilder letters = new StringBuilder();
			foreach (char c in word.ToUpperInvariant())
			{
				// Keeps only A to Z and drops a letter equal to the one before, except C. So
				// "ACCIDENT" keeps both Cs: the first codes K and the second, before I, codes S.
				if (c >= 'A' && c <= 'Z' && (letters.Length == 0 || c != letters[letters.Length - 1] || c == 'C'))
				{
					letters.Append(c);
				}
			}
			string w = letters.ToString();
			if (w.Length == 0)
			{
				return "";
			}
			// Drops the first, silent letter of these pairs, so "KNIGHT" is coded as "NIGHT".
			foreach (string prefix in new[] { "AE", "GN", "KN", "PN", "WR" })
			{
				if (w.StartsWith(prefix))
				{
					w = w.Substring(1);
				}
			}
			if (w[0] == 'X')
			{
				w = "S" + w.Substring(1);
			}
			else if (w.StartsWith("WH"))
			{
				w = "W" + w.Substring(2);
			}

			StringBuilder code = new StringBuilder();
			// Gives '\0' outside the word, so the look-ahead and look-behind tests need no bounds
			// checks.
			Func<int, char> at = i => i >= 0 && i < w.Length ? w[i] : '\0';
			for (int i = 0; i < w.Length; i++)
			{
				char c = w[i], next = at(i + 1), previous = at(i - 1);
				switch (c)
				{
					case 'A': case 'E': case 'I': case 'O': case 'U':
						// A vowel is coded only as the first letter.
						if (i == 0)
						{
							code.Append(c);
						}
						break;
					case 'B':
						// A final B after M is silent: "DUMB" gives "TM".
						if (!(previous == 'M' && i == w.Length - 1))
						{
							code.Append('B');
						}
						break;
					case 'C':
						if (next == 'I' && at(i + 2) == 'A')
						{
							code.Append('X');
						}
						else if (next == 'H')
						{
							code.Append(previous == 'S' ? 'K' : 'X');
							// Skips the H, which this code already covers. The same holds for the
							// other i++ steps.
							i++;
						}
						else if (next == 'I' || next == 'E' || next == 'Y')
						{
							if (previous != 'S')
							{
								code.Append('S');
							}
						}
						else
						{
							code.Append('K');
						}
						break;
					case 'D':
						if (next == 'G' && "EIY".IndexOf(at(i + 2)) >= 0 && at(i + 2) != '\0')
						{
							code.Append('J');
							i++;
						}
						else
						{
							code.Append('T');
						}
						break;
					case 'G':
						// GH before a consonant is silent: "NIGHT" gives "NT".
						if (next == 'H' && i + 2 < w.Length && !isVowel(at(i + 2)))
						{
							break;
						}
						// GN at the end or in a final "GNED" is silent: "SIGN" gives "SN".
						if (next == 'N' && (i + 2 == w.Length || (w.Substring(i + 1) == "NED")))
						{
							break;
						}
						code.Append(next != '\0' && "EIY".IndexOf(next) >= 0 ? 'J' : 'K');
						break;
					case 'H':
						if ("CSPTG".IndexOf(previous) < 0 && isVowel(next))
						{
							code.Append('H');
						}
						break;
					case 'K':
						if (previous != 'C')
						{
							code.Append('K');
						}
						break;
					case 'P':
						code.Append(next == 'H' ? 'F' : 'P');
						break;
					case 'Q':
						code.Append('K');
						break;
					case 'S':
						if (next == 'H')
						{
							code.Append('X');
							i++;
						}
						else if (next == 'I' && (at(i + 2) == 'O' || at(i + 2) == 'A'))
						{
							code.Append('X');
						}
						else
						{
							code.Append('S');
						}
						break;
					case 'T':
						if (next == 'I' && (at(i + 2) == 'O' || at(i + 2) == 'A'))
						{
							code.Append('X');
						}
						else if (next == 'H')
						{
							code.Append('0');
							i++;
						}
						else if (!(next == 'C' && at(i + 2) == 'H'))
						{
							code.Append('T');
						}
						break;
					case 'V':
						code.Append('F');
						break;
					case 'W':
					case 'Y':
						// W and Y are coded only before a vowel.
						if (isVowel(next))
						{
							code.Append(c);
						}
						break;
					case 'X':
						code.Append("KS");
						break;
					case 'Z':
						code.Append('S');
						break;
					default:
						code.Append(c);
						break;
				}
			}
			return code.ToString();
		}
	}
}
