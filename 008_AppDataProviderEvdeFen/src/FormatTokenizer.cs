/*
 * Splits a number-format code into tokens for ClassifyFormat. Next picks a handler from the
 * character at position and leaves position just past the token it returns. Read, Peek and
 * StepBack are the only code that moves through the text. When the text is used up, or a construct
 * has nothing after it, Next returns the shared End token, which callers treat as the signal to
 * stop.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    sealed class FormatTokenizer
    {
        public static string[] AmPmMarkers;
        public static string[] ExponentMarkers;
        private string text;
        private int position;
        private FormatToken current;

        public FormatTokenizer(string text)
        {
            this.text = text;
            position = 0;
            current = FormatToken.End;
        }

        public FormatToken Next()
        {
            if (AtEnd())
            {
                current = FormatToken.End;
                return FormatToken.End;
            }
            char c = Peek();
            current = FormatToken.End;
            // A backslash escapes the character after it, which becomes a kind-2 literal.
            if (c == '\\')
            {
                if (!AtEnd())
                {
                    Read();
                    current = new FormatToken(2, Read().ToString());
                }
            }
            else if (c == '"')
            {
                Read();
                current = ReadQuoted();
            }
            else if (c == '[')
            {
                Read();
                current = ReadBracketed();
            }
            else if (c == '_')
            {
                // An underscore and the character after it become a single space literal; a
                // trailing underscore yields End.
                Read();
                if (!AtEnd())
                {
                    Read();
                    current = new FormatToken(2, " ");
                }
            }
            else if (c == '*')
            {
                Read();
                if (!AtEnd())
                {
                    // c is still the '*' seen by Peek, so the token text is '*' plus the next
                    // character, for example "*-".
                    current = new FormatToken(3, c.ToString() + Read());
                }
            }
            else if (char.IsDigit(c))
            {
                current = ReadNumber();
            }
            else
            {
                // Any other character is first tried as an AM/PM or exponent marker. ReadMarker
                // does not move position, so a match is skipped here by its length, and anything
                // else is consumed as a one-character kind-3 token.
                current = ReadMarker();
                if (current.Kind == 3)
                {
                    position += current.Text.Length;
                }
                else
                {
                    Read();
                    current = new FormatToken(3, c.ToString());
                }
            }
            return current;
        }

        /// <summary>
        /// Markers are tried in array order and the first match wins, so "E+" and "E-" are found
        /// before the bare "E". AM/PM markers are checked before exponent markers.
        /// </summary>
        public FormatToken ReadMarker()
        {
            foreach (string marker in AmPmMarkers)
            {
                if (position < text.Length && global::StringUtil.T(text, position).StartsWith(marker))
                {
                    return new FormatToken(3, marker);
                }
            }
            foreach (string marker in ExponentMarkers)
            {
                if (position < text.Length && global::StringUtil.T(text, position).StartsWith(marker))
                {
                    return new FormatToken(3, marker);
                }
            }
            return FormatToken.End;
        }

        public FormatToken ReadQuoted()
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            while (!AtEnd())
            {
                char c = Read();
                if (c == '"')
                {
                    break;
                }
                builder.AV(c);
            }
            // An unterminated quote takes the rest of the text. An empty quote returns End, so a
            // caller looping until kind 4 stops there.
            return builder.y() > 0 ? new FormatToken(2, builder.ToString()) : FormatToken.End;
        }

        public FormatToken ReadBracketed()
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            while (!AtEnd())
            {
                char c = Read();
                if (c == ']')
                {
                    break;
                }
                builder.AV(c);
            }
            return builder.y() > 0 ? new FormatToken(1, builder.ToString()) : FormatToken.End;
        }

        public FormatToken ReadNumber()
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            while (!AtEnd())
            {
                char c = Read();
                if (!char.IsDigit(c))
                {
                    // The non-digit is put back so the next call to Next sees it: "00.0" gives
                    // "00", then ".", then "0".
                    StepBack();
                    break;
                }
                builder.AV(c);
            }
            return builder.y() > 0 ? new FormatToken(3, builder.ToString()) : FormatToken.End;
        }

        private char Read()
        {
            if (AtEnd())
            {
                throw new System.Exception("End of input text was reached.");
            }
            return text[position++];
        }

        private char Peek()
        {
            return text[position];
        }

        public bool AtEnd()
        {
            return position >= text.Length;
        }

        public void StepBack()
        {
            position--;
        }

        /// <summary>
        /// The marker lists are public static arrays filled once here; ReadMarker and
        /// ClassifyFormat both read them.
        /// </summary>
        static FormatTokenizer()
        {
            AmPmMarkers = new string[] { "AM/PM", "am/pm", "A/P", "a/p" };
            ExponentMarkers = new string[] { "E+", "E-", "e+", "e-", "E", "e" };
        }
    }
}
