using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace App.Markup
{
    /// <summary>
    /// Receives the events HtmlTokenizer raises: AY text, t attribute, Aj comment, AK raw text,
    /// f entity (the handler may replace result[0]), Y start tag, R end tag, cw tag name,
    /// Av xml declaration, AG processing instruction, D declaration, AX doctype.
    /// </summary>
    internal interface TokenHandler
    {
        void AY(string text);
        void t(string name, string value);
        void Aj(string text);
        void AK(string text);
        void f(string name, string[] result);
        void Y(string prefix, string localName, string qualifiedName, bool isEmpty);
        void R(string prefix, string localName, string qualifiedName, bool isEmpty);
        void cw(string name);
        void Av(string text);
        void AG(string text);
        void D(string name, string content);
        void AX(string text);
    }

    /// <summary>
    /// Cuts a range of the scan buffer into a string, handing back the same string object for
    /// repeated names.
    /// </summary>
    internal sealed class SpanSlicer
    {
        private readonly Dictionary<string, string> seen = new Dictionary<string, string>();

        public string l(StringBuilder buffer, int start, int end)
        {
            // An empty or reversed range gives "" and is not cached.
            if (end <= start)
                return "";
            string text = buffer.ToString(start, end - start);
            string known;
            // Repeated text returns the first instance, so equal names share one object. The cache
            // only grows and compares case-sensitively, keeping "Div" and "div" apart.
            if (seen.TryGetValue(text, out known))
                return known;
            seen[text] = text;
            return text;
        }
    }

    /// <summary>Stack of open element names: J push, k pop (null when empty), N clear.</summary>
    internal sealed class ElementStack<T>
    {
        private readonly List<T> items = new List<T>();

        public void J(T item)
        {
            items.Add(item);
        }

        public T k()
        {
            // For a value type the default is 0, so an empty pop looks like a pushed zero.
            if (items.Count == 0)
                return default(T);
            T top = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return top;
        }

        public void N()
        {
            items.Clear();
        }
    }

    /// <summary>Names seen in the current document.</summary>
    internal sealed class NameSet : HashSet<string>
    {
    }

    /// <summary>Context of the element being parsed; the tokenizer only resets it.</summary>
    internal sealed class ParseContext
    {
    }

    /// <summary>Scanner state kept between input chunks; r resets it.</summary>
    internal sealed class ScanState
    {
        public int Depth;

        public void r()
        {
            // Only Depth is reset.
            Depth = 0;
        }
    }

    /// <summary>Growable text: EE appends, q sets the length, u gives the length.</summary>
    internal sealed class TextBuilder
    {
        private readonly StringBuilder text;

        public TextBuilder()
        {
            text = new StringBuilder();
        }

        public TextBuilder(int capacity)
        {
            text = new StringBuilder(capacity);
        }

        public TextBuilder EE(char value)
        {
            text.Append(value);
            return this;
        }

        public TextBuilder EE(string value)
        {
            // A null string appends nothing.
            text.Append(value);
            return this;
        }

        public TextBuilder Append(string value)
        {
            return EE(value);
        }

        public void q(int length)
        {
            // A larger length pads with '\0'; a negative one throws ArgumentOutOfRangeException.
            text.Length = length;
        }

        public int u()
        {
            return text.Length;
        }

        public int GetLength()
        {
            return u();
        }

        public override string ToString()
        {
            return text.ToString();
        }
    }

    /// <summary>A compiled regular expression; g starts matching an input.</summary>
    internal sealed class PatternMatcher
    {
        private readonly Regex regex;

        public PatternMatcher(string pattern)
        {
            // Case-sensitive, unlike the static IsMatch, which ignores case. A malformed pattern
            // throws ArgumentException here.
            regex = new Regex(pattern, RegexOptions.CultureInvariant);
        }

        public static bool IsMatch(string input, string pattern)
        {
            return Regex.IsMatch(input, pattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
        }

        public PatternMatch g(string input)
        {
            return new PatternMatch(regex.Match(input));
        }
    }

    /// <summary>The current match: i tells whether it matched, q reads a group, y moves to the next match.</summary>
    internal sealed class PatternMatch
    {
        private Match match;

        public PatternMatch(Match match)
        {
            this.match = match;
        }

        public bool i()
        {
            return match.Success;
        }

        public string q(int group)
        {
            // A group number that did not take part in the match reads as "".
            return match.Groups[group].Value;
        }

        public bool y()
        {
            // Once a match fails, further calls keep returning false.
            match = match.NextMatch();
            return match.Success;
        }
    }

    /// <summary>A markup syntax error with its numeric code.</summary>
    internal sealed class MarkupException : Exception
    {
        public readonly int Code;

        public MarkupException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    /// <summary>String helpers of the tokenizer and the metadata tables.</summary>
    internal static class TextHelper
    {
        /// <summary>The text from start to the end.</summary>
        public static string O(string text, int start)
        {
            // A start equal to the length gives ""; anything beyond it throws.
            return text.Substring(start);
        }

        /// <summary>Equal without regard to case.</summary>
        public static bool C(string first, string second)
        {
            // Two nulls are equal; null and "" are not.
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        public static bool SameText(string first, string second)
        {
            return C(first, second);
        }
    }
}
