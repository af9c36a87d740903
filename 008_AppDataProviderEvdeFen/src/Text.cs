using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace App.DataProvider.EvdeFen {
    internal static partial class ByteConverter {
        /// <summary>The text from a position on.</summary>
        public static string Tail(string text, int start) { return text.Substring(start); }

        /// <summary>The text from start up to (not including) end.</summary>
        public static string Range(string text, int start, int end) { return text.Substring(start, end - start); }
    }

    /// <summary>The character classes of formula text.</summary>
    internal static partial class FormulaChars {
        /// <summary>
        /// Anchored at the start, so only a leading number matches, and a digit must come before
        /// any '.', so ".5" gives "". A trailing % is part of the match: "12.5e3%+1" gives
        /// "12.5e3%".
        /// </summary>
        private static readonly Regex number = new Regex(@"^[0-9]+(\.[0-9]*)?([eE][+-]?[0-9]+)?%?", RegexOptions.Compiled);

        public static bool IsWhiteSpace(char c) { return char.IsWhiteSpace(c); }

        /// <summary>Letters, digits, '_' and '$' (as in A1, $B$2, SUM).</summary>
        public static bool IsWordChar(char c) { return char.IsLetterOrDigit(c) || c == '_' || c == '$'; }

        /// <summary>The characters of a defined or sheet name.</summary>
        public static bool IsNameChar(char c) { return IsWordChar(c) || c == '.' || c == '\\' || c == '!' || c == ':'; }

        /// <summary>The number the text starts with, or "".</summary>
        public static string MatchNumber(string text) { return number.Match(text).Value; }

        /// <summary>The quoted string the text starts with ("" quotes doubled), or "".</summary>
        public static string MatchLiteral(string text) {
            if (text.Length == 0 || text[0] != '"') {
                return "";
            }
            // Scanning starts past the opening quote. A doubled quote is stepped over, so "a""b"
            // stays one literal and is returned with both outer quotes.
            for (int n = 1; n < text.Length; n++) {
                if (text[n] == '"') {
                    if (n + 1 < text.Length && text[n + 1] == '"') {
                        n++;
                        continue;
                    }
                    return text.Substring(0, n + 1);
                }
            }
            // An unclosed quote gives "", the same as text that does not start with a quote.
            return "";
        }
    }

    /// <summary>Writes dates in a pattern of the Java form (yyyy-MM-dd'T'HH:mm:ss.S).</summary>
    internal class DateFormat {
        private string format;

        /// <summary>
        /// Only an "S" right after a '.' is changed. For example, yyyy-MM-dd'T'HH:mm:ss.S becomes
        /// yyyy-MM-dd"T"HH:mm:ss.fff.
        /// </summary>
        public DateFormat(string pattern) {
            // Quoted text stays literal; "S" (milliseconds) is written as .NET's "fff".
            format = pattern.Replace("'", "\"").Replace(".S", ".fff");
        }

        /// <summary>
        /// The invariant culture keeps the separators the same on every machine.
        /// </summary>
        public string B(DateTime date) { return date.ToString(format, CultureInfo.InvariantCulture); }
    }

    /// <summary>A range's dimensions (first/last row and column); a negative part is unset.</summary>
    internal class uCB {
        public int day = -1;
        public int x = -1;
        public int F = -1;
        public int S = -1;

        /// <summary>Whether no part is set.</summary>
        public bool B() { return day < 0 && x < 0 && F < 0 && S < 0; }
    }

    internal abstract class ResourceBase {
    }

    /// <summary>The message language and the localized exceptions of the provider's messages.</summary>
    internal static class Qd {
        /// <summary>The language the messages are translated to.</summary>
        public static readonly string Q = "ja";

        public static ExcelException V(ExcelMessages messages, string kind, string message, object[] args) {
            string text = messages.Localize(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName, message);
            // A message whose translation is hidden ("") is given in English.
            if (text.Length == 0) {
                text = message;
            }
            // With no arguments the text is used as is, so braces in a message are not read as
            // format items.
            return new ExcelException(kind, args == null || args.Length == 0 ? text : string.Format(text, args));
        }
    }
}
