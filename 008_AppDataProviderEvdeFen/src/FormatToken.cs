/*
 * Token kinds used by FormatTokenizer: 1 is bracketed text, 2 is literal text, 3 is format
 * characters and 4 is the end. End is the one shared end token.
 */
namespace App.DataProvider.EvdeFen
{
    sealed class FormatToken
    {
        public int Kind;
        public string Text = "";

        public FormatToken(int kind, string text)
        {
            Kind = kind;
            Text = text;
        }

        public static FormatToken End = new FormatToken(4, "");
    }
}
