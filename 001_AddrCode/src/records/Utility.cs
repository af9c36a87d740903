using System;
using System.Text;

namespace records
{
    /// <summary>
    /// Character class helpers for house number ranges.
    /// </summary>
    public static class Utility
    {
        /// <summary>The digits of the value, in order.</summary>
        public static string returnNumbers(string input)
        {
            StringBuilder sb = new StringBuilder();
            // char.IsDigit also accepts decimal digits outside 0-9, so these helpers are not
            // limited to ASCII.
            foreach (char c in input) if (char.IsDigit(c)) sb.Append(c);
            return sb.ToString();
        }

        /// <summary>The letters of the value, in order.</summary>
        public static string returnAlpha(string input)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in input) if (char.IsLetter(c)) sb.Append(c);
            return sb.ToString();
        }

        /// <summary>True when the value holds at least one digit.</summary>
        public static bool isNumber(string input)
        {
            foreach (char c in input) if (char.IsDigit(c)) return true;
            return false;
        }

        /// <summary>True when the value holds at least one letter.</summary>
        public static bool isAlpha(string input)
        {
            foreach (char c in input) if (char.IsLetter(c)) return true;
            return false;
        }

        /// <summary>
        /// True only when the value is non-empty and every character is a digit; "" gives false.
        /// isNumber needs just one digit.
        /// </summary>
        public static bool isTrulyANumber(string input)
        {
            if (input.Length == 0) return false;
            foreach (char c in input) if (!char.IsDigit(c)) return false;
            return true;
        }

        /// <summary>
        /// True only when the value is non-empty and every character is a letter; "" gives false.
        /// </summary>
        public static bool isTrulyAlpha(string input)
        {
            if (input.Length == 0) return false;
            foreach (char c in input) if (!char.IsLetter(c)) return false;
            return true;
        }

        /// <summary>Letters and digits only, with at least one of each.</summary>
        public static bool isTrulyAlphNumeric(string input)
        {
            // Any other character fails at once. An empty value passes this loop and then fails on
            // isNumber.
            foreach (char c in input) if (!char.IsLetterOrDigit(c)) return false;
            return isNumber(input) && isAlpha(input);
        }
    }
}
