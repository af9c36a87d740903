/*
 * Tokenizes HTML/XML-style markup incrementally: callers push chunks with EmitString, EmitChars or
 * WriteText, the chunks are appended to a StringBuilder, and Process walks the new characters
 * through a numbered state machine that keeps its state between calls, so a tag, entity or comment
 * may be split across chunks. Recognized pieces are reported through the virtual On* methods,
 * which forward to the TokenHandler given to the constructor when there is one. Offsets such as
 * position, textStart, spanStart and entityStart all index into that shared buffer; before each
 * append Compact drops the prefix up to discardMark and shifts those offsets down. FinishPending
 * must be called at the end of input to report trailing text, after which Reset prepares the
 * instance for a new input.
 */
using System;
using System.Globalization;
using System.Text;

namespace App.Markup
{
    /// <summary>
    /// Subclasses can override the On* methods instead of supplying a handler; all scanning state
    /// lives in instance fields, so one instance must not interleave two inputs.
    /// </summary>
    class HtmlTokenizer
    {
        /// <summary>
        /// Per-character bit flags from CharClasses: 0x1 marks whitespace, 0x2 a character that may
        /// start a name, 0x4 a character that may appear inside a name; name-start characters carry
        /// both 0x2 and 0x4.
        /// </summary>
        private byte[] classes = CharClasses;
        /// <summary>
        /// Current state of the machine in Process; 0 is plain text, 8 is the point just after a
        /// tag's closing '&gt;', and the other values are the tag, attribute, entity, comment and
        /// declaration states handled there.
        /// </summary>
        private int state = 0;
        private SpanSlicer slicer = null;
        /// <summary>
        /// Name of the most recent start tag, reused by EndElement for empty elements.
        /// </summary>
        private string tagName = null;
        /// <summary>
        /// Pending attribute name, cleared to "" after each attribute is reported.
        /// </summary>
        private string attributeName = null;
        protected System.Text.StringBuilder buffer = null;
        protected ElementStack<string> textStack = null;
        protected NameSet nameSet = null;
        protected ParseContext context = null;
        private static PatternMatcher attributePattern;
        /// <summary>
        /// When false, FlushText mode 2 reports trailing whitespace before a '&lt;' as raw text
        /// instead of ordinary text.
        /// </summary>
        private bool preserveWhitespace = false;
        /// <summary>
        /// Index in buffer of the next character Process will read; everything before it has been
        /// scanned.
        /// </summary>
        private int position = 0;
        /// <summary>
        /// Collects an attribute value that contains entities; hasEntityValue tells GetTextValue to
        /// read from it instead of slicing the buffer.
        /// </summary>
        private TextBuilder valueBuilder = new TextBuilder();
        private bool hasEntityValue = false;
        /// <summary>
        /// Shared 65536-entry table, one byte per UTF-16 code unit, filled once by the static
        /// constructor.
        /// </summary>
        public static byte[] CharClasses;
        private ScanState scanState;
        /// <summary>
        /// Buffer index up to which characters belong to fully reported tokens; Compact removes
        /// that prefix before the next append.
        /// </summary>
        private int discardMark;
        /// <summary>
        /// Index just past the last recognized token; the emitters copy it into discardMark once
        /// the token has been reported.
        /// </summary>
        private int tokenEnd;
        /// <summary>
        /// textStart and textEnd bound the pending character data not yet reported.
        /// </summary>
        private int textStart;
        private int textEnd;
        /// <summary>
        /// spanStart and spanEnd bound the name, attribute value or declaration body being read.
        /// </summary>
        private int spanStart;
        private int spanEnd;
        /// <summary>
        /// entityStart and entityEnd bound an entity or escape name, excluding the leading '&amp;'
        /// or '_' and the terminator.
        /// </summary>
        private int entityStart;
        private int entityEnd;
        /// <summary>
        /// Index of the '&lt;' that opened the current tag, recorded in state 2.
        /// </summary>
        private int tagStart;
        private TokenHandler handler = null;
        /// <summary>
        /// When true, '&amp;' and '_' are ordinary characters in text, and '&amp;' is ordinary
        /// inside quoted values.
        /// </summary>
        private bool rawMode = false;
        /// <summary>
        /// When true, ResolveEntity and ResolveEscape skip the OnEntity callback.
        /// </summary>
        private bool skipEntityCallback = false;
        /// <summary>
        /// Bit 1 turns on decoding of the five named entities and numeric references, bit 2
        /// decoding of '_xHHHH_' escapes; with neither bit set each reference is rebuilt literally
        /// unless OnEntity replaces it.
        /// </summary>
        private int options = 0;
        /// <summary>
        /// Set from the encoding pseudo-attribute of a '&lt;?...?&gt;' body by EmitXmlDeclaration.
        /// </summary>
        private string encoding = "";
        /// <summary>
        /// Builds the shared tables before any instance exists, so the instance initializer of
        /// classes sees a filled table.
        /// </summary>
        static HtmlTokenizer()
        {
            // Group 1 takes a word before '=', group 2 an optional opening quote, group 3 the
            // value: after a single quote everything up to the next single quote, after a double
            // quote everything up to the next double quote, otherwise a run of word characters;
            // the \2? then consumes the matching closing quote. Example: encoding='utf-8' gives
            // group 1 encoding and group 3 utf-8.
            attributePattern = new PatternMatcher("(\\w*)=(\"|')?((?:(?<=')[^']*)|(?:(?<=\")[^\"]*)|[\\w]*)\\2?");
            CharClasses = new byte[65536];
            // The whitespace bit 0x1 goes to space, tab, line feed, carriage return and form feed
            // only.
            CharClasses[(int)' '] = (byte)(CharClasses[(int)' '] | 0x1);
            CharClasses[9] = (byte)(CharClasses[9] | 0x1);
            CharClasses[10] = (byte)(CharClasses[10] | 0x1);
            CharClasses[13] = (byte)(CharClasses[13] | 0x1);
            CharClasses[12] = (byte)(CharClasses[12] | 0x1);
            // ':', '_' and the ranges below up to U+FFFD get 0x6; these ranges match the
            // name-start characters of XML 1.0.
            CharClasses[':'] = (byte)(CharClasses[':'] | 0x6);
            CharClasses['_'] = (byte)(CharClasses['_'] | 0x6);
            for (char c = 'A'; c <= 'Z'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'a'; c <= 'z'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'À'; c <= 'Ö'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'Ø'; c <= 'ö'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'ø'; c <= '\u02FF'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'Ͱ'; c <= 'ͽ'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'Ϳ'; c <= '῿'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = '\u200C'; c <= '\u200D'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = '⁰'; c <= '↏'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'Ⰰ'; c <= '⿯'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = '、'; c <= '퟿'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = '豈'; c <= '\uFDCF'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            for (char c = 'ﷰ'; c <= 65533; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x6);
            // These characters get only 0x4: allowed inside a name but not at its start, matching
            // the extra name characters of XML 1.0.
            CharClasses[(int)'-'] = (byte)(CharClasses[(int)'-'] | 0x4);
            CharClasses[(int)'.'] = (byte)(CharClasses[(int)'.'] | 0x4);
            CharClasses[(int)'·'] = (byte)(CharClasses[(int)'·'] | 0x4);
            for (char c = '0'; c <= '9'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x4);
            for (char c = '\u0300'; c <= 'ͯ'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x4);
            for (char c = '‿'; c <= '⁀'; c++)
                CharClasses[(int)c] = (byte)(CharClasses[(int)c] | 0x4);
        }
        /// <summary>
        /// The handler is taken only when source implements TokenHandler; otherwise every On*
        /// method does nothing unless a subclass overrides it. Initialize then creates the helpers
        /// and an empty buffer.
        /// </summary>
        public HtmlTokenizer(object source, object target)
        {
            if ((source is TokenHandler))
            {
                handler = (TokenHandler)source;
            }
            Initialize();
        }
        /// <summary>
        /// Drops the buffer and helper objects; a later EmitString or EmitChars throws
        /// NullReferenceException once it reaches the null buffer, so the instance is not fed again
        /// after this.
        /// </summary>
        public void Release()
        {
            textStack = null;
            scanState = null;
            nameSet = null;
            this.slicer = null;
            context = null;
            this.buffer = null;
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Replaces the whole bit set; see the options field for the meaning of bits 1 and 2.
        /// </summary>
        public void SetOptions(int value)
        {
            options = value;
        }
        /// <summary>
        /// StringBuilder.ToString throws ArgumentOutOfRangeException when textEnd is below
        /// textStart, so the callers here check textStart &lt; textEnd first.
        /// </summary>
        public string GetTokenText()
        {
            string text = this.buffer.ToString(textStart, textEnd - textStart);
            return text;
        }
        /// <summary>
        /// Unlike GetTextValue this does not guard against spanEnd below spanStart.
        /// </summary>
        public string GetCurrentText()
        {
            string text = this.buffer.ToString(spanStart, spanEnd - spanStart);
            return text;
        }
        /// <summary>
        /// For an entity-bearing value the literal tail after the last entity is passed to
        /// valueBuilder.EE before valueBuilder is read. Example: for a="x&amp;amp;y", state 17
        /// passes "x" and the resolved "amp" text to valueBuilder.EE, and "y" is passed here.
        /// Without entities the value is the span itself, or "" when the span is empty, as for an
        /// attribute written without '='.
        /// </summary>
        public string GetTextValue()
        {
            string text;
            if (hasEntityValue)
            {
                if (spanStart < spanEnd)
                    valueBuilder.EE(this.buffer.ToString(spanStart, spanEnd - spanStart));
                text = valueBuilder.ToString();
            }
            else
            {
                text = spanEnd <= spanStart ? "" : this.buffer.ToString(spanStart, spanEnd - spanStart);
            }
            return text;
        }
        /// <summary>
        /// Raw substring of buffer between two offsets; end must not be below start.
        /// </summary>
        public string Slice(int start, int end)
        {
            string text = this.buffer.ToString(start, end - start);
            return text;
        }
        /// <summary>
        /// Runs once from the constructor; Reset does the per-input clearing.
        /// </summary>
        private void Initialize()
        {
            textStack = new ElementStack<string>();
            scanState = new ScanState();
            nameSet = new NameSet();
            Reset();
        }
        /// <summary>
        /// Returns every offset to zero and replaces the buffer and slicer with new instances, so
        /// nothing from a previous input survives; FinishPending calls this after its last flush.
        /// </summary>
        private void Reset()
        {
            this.state = 0;
            tagName = "";
            attributeName = "";
            position = 0;
            tagStart = 0;
            discardMark = 0;
            this.tokenEnd = 0;
            textStart = 0;
            textEnd = 0;
            spanStart = 0;
            spanEnd = 0;
            entityStart = 0;
            entityEnd = 0;
            textStack.N();
            scanState.r();
            context = null;
            nameSet.Clear();
            this.slicer = new SpanSlicer();
            this.buffer = new System.Text.StringBuilder();
        }
        public string GetValue()
        {
            string text = this.GetTextValue();
            return text;
        }
        /// <summary>
        /// Copies at most count characters of the current span into target starting at offset and
        /// returns how many were copied. Example: a 5-character span with count 3 copies 3 and
        /// returns 3; an empty or inverted span returns 0 without touching target.
        /// </summary>
        public int ReadInto(char[] target, int offset, int count)
        {
            int available = spanEnd - spanStart;
            int copied, result;
            if (available <= 0)
            {
                result = 0;
            }
            else
            {
                copied = System.Math.Min(count, available);
                this.buffer.CopyTo(spanStart, target, offset, copied);
                result = copied;
            }
            return result;
        }
        /// <summary>
        /// Like GetCurrentText but lets the caller choose the SpanSlicer that receives the buffer
        /// and offsets; an empty span gives "" without calling it.
        /// </summary>
        public string ReadSpan(SpanSlicer spanSlicer)
        {
            string text;
            if (spanEnd - spanStart > 0)
            {
                text = spanSlicer.l(this.buffer, spanStart, spanEnd);
            }
            else
            {
                text = "";
            }
            return text;
        }
        public void WriteText(string text)
        {
            EmitString(text);
        }
        /// <summary>
        /// End-of-input hook; behaves exactly like FinishPending.
        /// </summary>
        public virtual void FlushEnd()
        {
            FinishPending();
        }
        /// <summary>
        /// AppendText runs Compact first, which may lower position, so position + length is read
        /// only afterwards and still marks the end of the new text.
        /// </summary>
        public virtual void EmitString(string text)
        {
            AppendText(text);
            int length = text.Length;
            Scan(position + length);
        }
        /// <summary>
        /// Returns silently for null chars or a negative start, and trims count to what fits.
        /// Example: a 10-element array with start 7 and count 5 appends and scans 3 characters.
        /// </summary>
        public virtual void EmitChars(char[] chars, int start, int count)
        {
            if (chars == null || start < 0)
                return;
            if (start + count > chars.Length)
            {
                count = chars.Length - start;
            }
            this.AppendChars(chars, start, count);
            Scan(position + count);
        }
        /// <summary>
        /// Text still being scanned in states 0, 8, 14 or 32 has no textEnd yet, so when nothing is
        /// pending textEnd moves to position to include it. Example: after EmitString("abc") alone
        /// textStart and textEnd are 0; this makes textEnd 3 and FlushText(0) reports "abc". Reset
        /// follows, so the next chunk starts a new input.
        /// </summary>
        public virtual void FinishPending()
        {
            if (textStart >= textEnd && (this.state == 8 || this.state == 0 || this.state == 14 || this.state == 32))
                textEnd = position;
            this.FlushText(0);
            Reset();
        }
        /// <summary>
        /// Reports resolved entity or escape text on its own and moves textStart to textEnd, so the
        /// raw characters of the reference are not reported again as text; an empty result returns
        /// without moving anything.
        /// </summary>
        private void EmitDecoded(string text)
        {
            if (text.Length <= 0)
                return;
            OnText(text);
            discardMark = this.tokenEnd;
            textStart = textEnd;
        }
        /// <summary>
        /// Reports pending text textStart..textEnd as chosen by mode: 0 all as OnText, 1 all as
        /// OnRawText, 2 as OnText with trailing whitespace split off into OnRawText, 3 as OnText
        /// with trailing whitespace left pending. Modes 0 to 2 then set discardMark to tokenEnd and
        /// textStart to textEnd. With nothing pending, textStart jumps to position except in state
        /// 8 with preserveWhitespace off.
        /// </summary>
        private void FlushText(int mode)
        {
            string text;
            int end;
            if (textStart < textEnd)
            {
                switch (mode)
                {
                    case 2:
                        end = textEnd;
                        if (!preserveWhitespace)
                        {
                            while ((end > textStart) && ((classes[(int)this.buffer[(end - 1)]] & 0x1) != 0))
                            {
                                end--;
                            }
                        }
                        if (end > textStart)
                        {
                            text = this.buffer.ToString(textStart, end - textStart);
                            OnText(text);
                        }
                        if (end < textEnd)
                            OnRawText(this.buffer.ToString(end, textEnd - end));
                        break;
                    case 0:
                        text = GetTokenText();
                        OnText(text);
                        break;
                    case 1:
                        OnRawText(GetTokenText());
                        break;
                    case 3:
                        end = textEnd;
                        // Mode 3 trims regardless of preserveWhitespace and returns before the
                        // shared updates below, leaving textStart at the start of the whitespace
                        // so it stays pending.
                        while ((end > textStart) && ((classes[(int)this.buffer[(end - 1)]] & 0x1) != 0))
                        {
                            end--;
                        }
                        if (end > textStart)
                        {
                            text = this.buffer.ToString(textStart, end - textStart);
                            OnText(text);
                            discardMark = this.tokenEnd;
                        }
                        textStart = end;
                        return;
                }
                discardMark = this.tokenEnd;
                textStart = textEnd;
            }
            else if (preserveWhitespace || this.state != 8)
                textStart = position;
        }
        /// <summary>
        /// Recognizes lt, gt, amp, apos, quot and numeric references; the name spans
        /// entityStart..entityEnd without '&amp;' or ';'. Example: "#x41" parses "41" as
        /// hexadecimal and "#65" parses "65" as decimal, each cast to char. Any other name, or
        /// digits that fail to parse, leaves output untouched because the exception is caught.
        /// </summary>
        private void DecodeNamedEntity(System.Text.StringBuilder source, int start, int end, TextBuilder output)
        {
            int length = end - start;
            if ((length == 2) && (source[(int)start] == 'l') && (source[(start + 1)] == 't'))
            {
                output.EE('<');
            }
            else if ((length == 2) && (source[(int)start] == 'g') && (source[(start + 1)] == 't'))
            {
                output.EE('>');
            }
            else if ((length == 3) && (source[(int)start] == 'a') && (source[(start + 1)] == 'm') && (source[(start + 2)] == 'p'))
            {
                output.EE('&');
            }
            else if ((length == 4) && (source[(int)start] == 'a') && (source[(start + 1)] == 'p') && (source[(start + 2)] == 'o') && (source[(start + 3)] == 's'))
            {
                output.EE('\'');
            }
            else if ((length == 4) && (source[(int)start] == 'q') && (source[(start + 1)] == 'u') && (source[(start + 2)] == 'o') && (source[(start + 3)] == 't'))
            {
                output.EE('\"');
            }
            else if ((length > 0) && (source[(int)start] == '#'))
            {
                try
                {
                    // Only a lowercase 'x' selects hexadecimal; "#X41" goes to the decimal branch,
                    // whose parse fails and is caught.
                    if (source[(start + 1)] == 'x')
                    {
                        string digits = source.ToString(start + 2, end - (start + 2));
                        long code = int.Parse(digits, NumberStyles.HexNumber);
                        output.EE((char)code);
                    }
                    else
                    {
                        output.EE((char)(int.Parse(source.ToString(start + 1, end - (start + 1)))));
                    }
                }
                catch (System.Exception) { }
            }
        }
        /// <summary>
        /// Option bit 1 tries DecodeNamedEntity first; when result.u() is then zero the reference
        /// is rebuilt as '&amp;' plus the name, with ';' only if ';' ended it, so "&amp;foo " comes
        /// back as "&amp;foo" and "&amp;foo;" as "&amp;foo;". OnEntity may still replace the
        /// result.
        /// </summary>
        private string ResolveEntity(char terminator)
        {
            TextBuilder result = new TextBuilder(16);
            string name, entity, text;
            if ((options & 1) != 0)
            {
                DecodeNamedEntity(this.buffer, entityStart, entityEnd, result);
            }
            if (result.u() == 0)
            {
                name = Slice(entityStart, entityEnd);
                result.EE('&');
                result.EE(name);
                if (terminator == ';')
                    result.EE(terminator);
            }
            if (!skipEntityCallback)
            {
                entity = Slice(entityStart, entityEnd);
                this.OnEntity(entity, result);
            }
            text = result.ToString();
            return text;
        }
        /// <summary>
        /// Decodes only a name of 'x' followed by exactly four characters, parsed as hexadecimal.
        /// Example: "_x0041_" gives the name "x0041", and "0041" is parsed. Any other shape, or a
        /// failed parse, leaves output untouched.
        /// </summary>
        private void DecodeHexEscape(System.Text.StringBuilder source, int start, int end, TextBuilder output)
        {
            if ((source[(int)(start)] == 'x') && (end - (start + 1) == 4))
            {
                try
                {
                    string digits = source.ToString(start + 1, end - (start + 1));
                    long code = int.Parse(digits, NumberStyles.HexNumber);
                    output.EE((char)code);
                }
                catch (System.Exception) { }
            }
        }
        /// <summary>
        /// Same shape as ResolveEntity for '_' escapes: decoding needs option bit 2 and a closing
        /// '_'; otherwise the escape is rebuilt as '_' plus the name, with '_' added only when it
        /// was the terminator.
        /// </summary>
        private string ResolveEscape(char terminator)
        {
            TextBuilder result = new TextBuilder(16);
            string name, escape, text;
            if ((options & 2) != 0 && terminator == '_')
            {
                this.DecodeHexEscape(this.buffer, entityStart, entityEnd, result);
            }
            if (result.u() == 0)
            {
                name = Slice(entityStart, entityEnd);
                result.EE('_');
                result.EE(name);
                if (terminator == '_')
                    result.EE(terminator);
            }
            if (!skipEntityCallback)
            {
                escape = Slice(entityStart, entityEnd);
                this.OnEntity(escape, result);
            }
            text = result.ToString();
            return text;
        }
        /// <summary>
        /// The tag name comes from slicer.l over spanStart..spanEnd; spanStart then moves to
        /// position so the next span begins after the name's terminator, and any earlier attribute
        /// name is cleared.
        /// </summary>
        private void EndTagName()
        {
            tagName = this.slicer.l(this.buffer, spanStart, spanEnd);
            spanStart = position;
            attributeName = "";
        }
        /// <summary>
        /// Only the name is stored here; EndAttributeValue later reports it together with its
        /// value, which may be empty.
        /// </summary>
        private void EndAttributeName()
        {
            attributeName = this.slicer.l(this.buffer, spanStart, spanEnd);
            spanStart = position;
        }
        /// <summary>
        /// Reports one attribute through GetTextValue, so an entity-bearing value comes from
        /// valueBuilder, then clears the name and the entity flag for the next attribute.
        /// </summary>
        private void EndAttributeValue()
        {
            OnAttribute(attributeName, GetTextValue());
            attributeName = "";
            spanStart = position;
            hasEntityValue = false;
        }
        /// <summary>
        /// A '&lt;name/' form is reported as a start immediately followed by an end, both with
        /// isEmpty true.
        /// </summary>
        private void EmitEmptyElement()
        {
            this.StartElement(true);
            EndElement(true);
        }
        /// <summary>
        /// The name goes to textStack.J; the prefix is "" and tagName serves as both local and
        /// qualified name, so no namespace prefix is split off.
        /// </summary>
        private void StartElement(bool isEmpty)
        {
            textStack.J(tagName);
            this.OnStartTag("", tagName, tagName, isEmpty);
        }
        /// <summary>
        /// Pending text is flushed first so it precedes the end tag. For isEmpty the reported name
        /// is tagName; otherwise it is what textStack.k() returns, unless its length differs from
        /// the scanned span spanStart..spanEnd, in which case the scanned name is used. spanStart
        /// and discardMark then move past the tag.
        /// </summary>
        private void EndElement(bool isEmpty)
        {
            this.FlushText(0);
            string name = textStack.k();
            if (isEmpty)
            {
                name = tagName;
            }
            else if (name.Length != spanEnd - spanStart)
            {
                name = this.slicer.l(this.buffer, spanStart, spanEnd);
            }
            OnEndTag("", name, name, isEmpty);
            spanStart = position;
            discardMark = this.tokenEnd;
        }
        /// <summary>
        /// Flushes pending text, then reports the span set by states 20 and 30. Example: for
        /// "&lt;!--hi--&gt;" starting at 0, spanStart is 4 and spanEnd 6, giving "hi".
        /// </summary>
        private void EmitComment()
        {
            this.FlushText(0);
            OnComment(GetCurrentText());
            discardMark = this.tokenEnd;
        }
        /// <summary>
        /// Reports the body between "&lt;?" and "?&gt;". If it contains a space, the part after the
        /// first space, passed through TextHelper.O, is matched with attributePattern, and a key
        /// that TextHelper.C accepts against "encoding" stores its group-3 value in encoding, e.g.
        /// utf-8 from xml version='1.0' encoding='utf-8'.
        /// </summary>
        private void EmitXmlDeclaration()
        {
            this.FlushText(0);
            string text;
            if (spanStart < spanEnd)
            {
                text = Slice(spanStart, spanEnd);
            }
            else
            {
                text = "";
            }
            int space = text.IndexOf(' ');
            if (space > -1)
            {
                string attributes = TextHelper.O(text, space + 1);
                PatternMatch match = attributePattern.g(attributes);
                if (match.i())
                {
                    do
                    {
                        string key = match.q(1);
                        string value = match.q(3);
                        if (TextHelper.C(key, "encoding"))
                        {
                            encoding = value;
                        }
                    }
                    while ((match.y()));
                }
            }
            OnXmlDeclaration(text);
            discardMark = this.tokenEnd;
            spanStart = position;
        }
        /// <summary>
        /// The body is everything after "&lt;!" up to the closing '&gt;', e.g. "DOCTYPE html" for
        /// "&lt;!DOCTYPE html&gt;".
        /// </summary>
        private void EmitDoctype()
        {
            this.FlushText(0);
            OnDoctype(GetCurrentText());
            discardMark = this.tokenEnd;
        }
        /// <summary>
        /// For "&lt;![NAME[content]]&gt;" the name is the span between "&lt;![" and the second '['
        /// and the content is textStart..textEnd. Example: "&lt;![CDATA[a&lt;b]]&gt;" gives name
        /// "CDATA" and content "a&lt;b"; the '&lt;' inside is not a tag because state 24 ignores
        /// it. Content is read only when textEnd &gt; textStart.
        /// </summary>
        private void EmitDeclaration()
        {
            string name = GetCurrentText();
            string content = "";
            if (textEnd > textStart)
            {
                content = GetTokenText();
            }
            OnDeclaration(name.Trim(), content);
            discardMark = this.tokenEnd;
            textStart = position;
            spanStart = position;
        }
        /// <summary>
        /// Runs before each append. In state 0 with pending text starting before discardMark, only
        /// the part before textStart is dropped so that text survives; otherwise discardMark
        /// characters are dropped, capped at the buffer length. position, tokenEnd and the text,
        /// span and entity offsets are then shifted down by the dropped count, clamped at 0.
        /// Example: with discardMark 10, spanStart 14 becomes 4 and textStart 6 becomes 0.
        /// </summary>
        private void Compact()
        {
            if (this.state == 0 && (textStart < discardMark))
            {
                this.buffer.Remove(0, textStart);
                discardMark = textStart;
            }
            else if (discardMark > 0)
            {
                this.buffer.Remove(0, discardMark < this.buffer.Length ? discardMark : this.buffer.Length);
            }
            if (discardMark > 0)
            {
                spanStart = spanStart < discardMark ? 0 : spanStart - discardMark;
                spanEnd = spanEnd < discardMark ? 0 : spanEnd - discardMark;
                textStart = textStart < discardMark ? 0 : textStart - discardMark;
                textEnd = textEnd < discardMark ? 0 : textEnd - discardMark;
                this.tokenEnd = this.tokenEnd < discardMark ? 0 : this.tokenEnd - discardMark;
                position = position < discardMark ? 0 : position - discardMark;
                entityStart = entityStart < discardMark ? 0 : entityStart - discardMark;
                entityEnd = entityEnd < discardMark ? 0 : entityEnd - discardMark;
                discardMark = 0;
            }
        }
        /// <summary>
        /// Compacting before the append keeps already reported tokens from piling up in the buffer.
        /// </summary>
        private void AppendText(string text)
        {
            Compact();
            this.buffer.Append(text);
        }
        private void AppendChars(char[] chars, int start, int count)
        {
            Compact();
            this.buffer.Append(chars, start, count);
        }
        /// <summary>
        /// end is the buffer length right after the append.
        /// </summary>
        private void Scan(int end)
        {
            Process(end);
        }
        /// <summary>
        /// Consumes characters from position up to end, one outer iteration per character read,
        /// while most states read further characters in inner loops. Any state may return as soon
        /// as position reaches end; the state and offsets are kept, so the next chunk resumes the
        /// same token. Decrementing position and continuing makes the current character be read
        /// again under a new state.
        /// </summary>
        private void Process(int end)
        {
            while (true)
            {
                if (position == end)
                    break;
                char ch = this.buffer[position];
                position++;
                switch (this.state)
                {
                    // States 2 and 1 share the tag-name code; state 2 is entered with the
                    // character right after '<'.
                    case 2:
                    case 1:
                        if (this.state == 2)
                        {
                            tagStart = position - 2;
                            // A '<' not followed by a name-start character, '/', '?' or '!' is
                            // text: textStart goes back to the '<' and the character is rescanned
                            // in state 0. Example: in "a<3", "a" was already flushed and "<3"
                            // stays in the text.
                            if (!((classes[(int)ch] & 2) != 0 || ch == '/' || ch == '?' || ch == '!'))
                            {
                                textStart = position - 2;
                                this.state = 0;
                                position--;
                                continue;
                            }
                            this.state = 1;
                        }
                        // Name characters are skipped; spanStart was set just after '<' in state
                        // 0, so the name runs from there.
                        while ((classes[(int)ch] & 4) != 0)
                        {
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        // Whitespace ends the name, and the tag moves on to attributes in state 3.
                        if ((classes[(int)ch] & 1) != 0)
                        {
                            spanEnd = position - 1;
                            this.EndTagName();
                            textStart = position;
                            if (this.buffer[position - 2] == '/')
                                this.EmitEmptyElement();
                            else
                                this.StartElement(false);
                            this.state = 3;
                            continue;
                        }
                        // The name ended on something other than whitespace. '/' right after '<'
                        // opens an end tag, '!' a comment, doctype or marked section, and '?' a
                        // processing instruction; pending text is flushed before the last two.
                        this.tokenEnd = position;
                        switch (ch)
                        {
                            case '/':
                                if (this.buffer[position - 2] == '<')
                                {
                                    this.state = 13;
                                    spanStart = position;
                                    continue;
                                }
                                break;
                            case '!':
                                spanStart = position;
                                this.FlushText(0);
                                this.state = 22;
                                continue;
                            case '?':
                                spanStart = position;
                                this.FlushText(0);
                                this.state = 21;
                                continue;
                        }
                        spanEnd = position - 1;
                        this.EndTagName();
                        textStart = position;

                        // "<br/" starts an element marked empty and leaves state 3 to close it at
                        // '>'; any other terminator, usually '>', starts a normal element and goes
                        // to state 8.
                        if (ch == '/')
                        {
                            this.StartElement(true);
                            this.state = 3;
                        }
                        else
                        {
                            this.StartElement(false);
                            this.state = 8;
                        }
                        continue;
                    // Between attributes whitespace and '/' are skipped with textStart following
                    // along; '>' closes the tag and any other character starts an attribute name.
                    case 3:
                        while ((classes[(int)ch] & 1) != 0 || ch == '/')
                        {
                            textStart = position;
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        if (ch == '>')
                        {
                            this.tokenEnd = position;
                            textStart = position;
                            // A '/' right before '>' ends an empty element, as in "<br />" or "<a
                            // x='1'/>".
                            if (this.buffer[position - 2] == '/')
                                EndElement(true);
                            this.state = 8;
                            discardMark = this.tokenEnd;
                        }
                        else
                        {
                            spanStart = position - 1;
                            this.state = 4;
                        }
                        continue;
                    // State 4 reads an attribute name. '=' leads to a value, whitespace to state 5
                    // to see whether '=' follows, and '>' or '/' ends the attribute with no value:
                    // spanEnd ends up below the new spanStart, so GetTextValue returns "".
                    case 4:
                        if (ch == '=')
                        {
                            spanEnd = position - 1;
                            EndAttributeName();
                            this.state = 6;
                            continue;
                        }
                        if ((classes[(int)ch] & 1) != 0)
                        {
                            spanEnd = position - 1;
                            EndAttributeName();
                            this.state = 5;
                            spanStart = position;
                            continue;
                        }
                        if (ch == '>')
                        {
                            spanEnd = position - 1;
                            EndAttributeName();
                            spanEnd = position - 1;
                            this.EndAttributeValue();
                            textStart = position;
                            if (this.buffer[position - 2] == '/')
                                EndElement(true);
                            this.state = 8;
                            continue;
                        }
                        if (ch == '/')
                        {
                            spanEnd = position - 1;
                            EndAttributeName();
                            spanEnd = position - 1;
                            this.EndAttributeValue();
                            this.state = 5;
                            continue;
                        }
                        continue;
                    // State 5 follows whitespace after a name: '=' still begins a value, '>'
                    // reports the attribute with an empty value, and any other character reports
                    // it empty and starts a new name there. Example: "<input checked id=x>"
                    // reports checked with "" and then reads id.
                    case 5:
                        while ((classes[(int)ch] & 1) != 0)
                        {
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        spanStart = position - 1;
                        switch (ch)
                        {
                            case '=':
                                this.state = 6;
                                break;
                            case '>':
                                this.tokenEnd = position;
                                spanEnd = position - 1;
                                this.EndAttributeValue();
                                if (this.buffer[position - 2] == '/')
                                    EndElement(true);
                                this.state = 8;
                                break;
                            default:
                                spanEnd = position - 1;
                                this.EndAttributeValue();
                                spanStart = position - 1;
                                this.state = 4;
                                break;
                        }
                        continue;
                    // After '=' leading whitespace is skipped and the first character picks a
                    // double-quoted (12), single-quoted (11), unquoted (7) or entity-first (15)
                    // value, while '>' gives an empty value.
                    case 6:
                        while ((classes[(int)ch] & 1) != 0)
                        {
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        switch (ch)
                        {
                            case '"':
                                this.state = 12;
                                spanStart = position;
                                break;
                            case '\'':
                                this.state = 11;
                                spanStart = position;
                                break;
                            case '>':
                                this.tokenEnd = position;
                                spanEnd = position - 1;
                                this.EndAttributeValue();
                                if (this.buffer[position - 2] == '/')
                                    EndElement(true);
                                this.state = 8;
                                break;
                            case '&':
                                this.state = 15;
                                entityStart = position;
                                this.hasEntityValue = true;
                                this.valueBuilder.q(0);
                                break;
                            default:
                                spanStart = position - 1;
                                this.state = 7;
                                break;
                        }
                        continue;
                    // State 7 reads an unquoted value until whitespace or '>'. When '>' follows
                    // '/', spanEnd leaves that '/' out: "<a x=1/>" gives the value "1" and closes
                    // an empty element.
                    case 7:
                        while (true)
                        {
                            bool isClose = ch == '>';
                            if (ch == '&')
                            {
                                this.state = 15;
                                entityStart = position;
                            }
                            else if ((classes[(int)ch] & 1) != 0 || isClose)
                            {
                                spanEnd = position - 1;
                                bool selfClosing = this.buffer[position - 2] == '/';
                                if (isClose && selfClosing)
                                {
                                    spanEnd = position - 2;
                                }
                                this.tokenEnd = position;
                                this.EndAttributeValue();
                                if (isClose)
                                {
                                    textStart = position;
                                    if (selfClosing)
                                        EndElement(true);
                                    this.state = 8;
                                }
                                else
                                {
                                    this.state = 3;
                                }
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                                continue;
                            }
                            break;
                        }
                        continue;
                    // States 11 and 12 read single- and double-quoted values, where '>' and
                    // whitespace are ordinary. On the first '&' valueBuilder.q(0) is called and
                    // hasEntityValue set; the literal run before the '&' stays in
                    // spanStart..spanEnd for the entity state to pass on.
                    case 11:
                        while (true)
                        {
                            if (ch == '&' && !rawMode)
                            {
                                if (!hasEntityValue)
                                {
                                    hasEntityValue = true;
                                    valueBuilder.q(0);
                                }
                                spanEnd = position - 1;
                                entityStart = position;
                                this.state = 16;
                            }
                            else if (ch == '\'')
                            {
                                spanEnd = position - 1;
                                this.EndAttributeValue();
                                this.state = 3;
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                                continue;
                            }
                            break;
                        }
                        continue;
                    case 12:
                        while (true)
                        {
                            if (ch == '&' && !rawMode)
                            {
                                if (!hasEntityValue)
                                {
                                    hasEntityValue = true;
                                    valueBuilder.q(0);
                                }
                                spanEnd = position - 1;
                                entityStart = position;
                                this.state = 17;
                            }
                            else if (ch == '\"')
                            {
                                spanEnd = position - 1;
                                this.EndAttributeValue();
                                this.state = 3;
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                                continue;
                            }
                            break;
                        }
                        continue;
                    // States 13 and 29 read an end tag: state 13 skips name characters and records
                    // spanEnd, then state 29 skips whitespace. The first other character reports
                    // the end tag; if it is not '>', state 18 skips everything up to the next '>'.
                    case 13:
                    case 29:
                        if (this.state == 13)
                        {
                            // "</" followed by a character that can't start a name is not treated
                            // as an end tag; the character is rescanned in state 0.
                            if (this.buffer[position - 2] == '/' && (classes[(int)ch] & 2) == 0)
                            {
                                textStart--;
                                this.state = 0;
                                position--;
                                continue;
                            }
                            while ((classes[(int)ch] & 4) != 0)
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                            }
                            this.state = 29;
                            spanEnd = position - 1;
                        }
                        if ((classes[(int)ch] & 1) == 0)
                        {
                            this.tokenEnd = position;
                            EndElement(false);
                            this.state = (ch != '>' ? 18 : 8);
                        }
                        continue;
                    // Returns to state 0 at the '>' rather than to state 8.
                    case 18:
                        if (ch == '>')
                        {
                            this.state = 0;
                        }
                        continue;
                    // State 21 reads up to "?>"; spanEnd leaves out the '?', and every such body
                    // goes to EmitXmlDeclaration.
                    case 21:
                        while (true)
                        {
                            if (ch == '>' && this.buffer[position - 2] == '?')
                            {
                                this.tokenEnd = position;
                                spanEnd = position - 2;
                                this.EmitXmlDeclaration();
                                this.state = 8;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 21)
                                break;
                        }
                        continue;
                    // After "<!": '-' may begin a comment, '[' a marked section, '>' ends an empty
                    // "<!>" without any callback, and anything else is read as a doctype-like
                    // declaration.
                    case 22:
                        if (ch == '-')
                        {
                            this.state = 19;
                        }
                        else if (ch == '[')
                        {
                            spanStart = position;
                            this.state = 25;
                        }
                        else if (ch == '>')
                        {
                            textStart = position;
                            this.state = 8;
                        }
                        else
                        {
                            this.state = 23;
                        }
                        continue;
                    // A second '-' starts the comment body; "<!-x" falls back to the declaration
                    // state 23.
                    case 19:
                        if (ch == '-')
                        {
                            spanStart = position;
                            this.state = 20;
                            continue;
                        }
                        this.state = 23;
                        continue;
                    // The comment body is scanned for a '-', then state 30 checks for a second
                    // one.
                    case 20:
                        while (true)
                        {
                            if (ch == '-')
                            {
                                this.state = 30;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 20)
                                break;
                        }
                        continue;
                    // "--" ends the body: spanEnd leaves out both dashes, and tokenEnd is set one
                    // past the '>' expected next.
                    case 30:
                        if (ch == '-')
                        {
                            this.tokenEnd = position + 1;
                            spanEnd = position - 2;
                            this.EmitComment();
                            this.state = 31;
                        }
                        else
                        {
                            this.state = 20;
                        }
                        continue;
                    // After "--" only '>' may follow; anything else, as in "<!-- a -- b -->",
                    // throws MarkupException with code 204.
                    case 31:
                        if (ch == '>')
                        {
                            textStart = position;
                            this.state = 8;
                            continue;
                        }
                        throw new MarkupException(204, "Invalid XML: extra characters in comment declaration.");
                    // States 8 and 0 read character data. Coming from state 8, text between the
                    // tag and this character is first flushed as raw text, unless
                    // preserveWhitespace is on and the character is not '<'. Then characters are
                    // consumed until '<' (text flushed with mode 2, then state 2), '&' (state 14)
                    // or '_' (state 32); with rawMode on only '<' stops the scan.
                    case 8:
                    case 0:
                        if (this.state == 8)
                        {
                            if (ch == '<' || !preserveWhitespace)
                            {
                                this.tokenEnd = position - 1;
                                textEnd = position - 1;
                                spanStart = position - 1;
                                this.FlushText(1);
                            }
                            this.state = 0;
                        }
                        while (true)
                        {
                            if (ch == '<')
                            {
                                this.tokenEnd = position - 1;
                                textEnd = position - 1;
                                spanStart = position;
                                this.FlushText(2);
                                this.state = 2;
                                break;
                            }
                            if (ch == '&' && !rawMode)
                            {
                                textEnd = position - 1;
                                entityStart = position;
                                this.state = 14;
                                break;
                            }
                            if (ch == '_' && !rawMode)
                            {
                                textEnd = position - 1;
                                entityStart = position;
                                this.state = 32;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        continue;
                    // State 14 reads an entity name made of name characters and '#'; the first
                    // other character ends it. Text before the '&' is flushed first, then the
                    // resolved text is reported on its own through EmitDecoded, with textEnd
                    // placed after a ';' or at any other terminator. Example: "a&lt;b" reports
                    // "a", then the string ResolveEntity builds for "lt", and "b" stays pending.
                    case 14:
                        while (true)
                        {
                            if ((classes[(int)ch] & 0x4) == 0 && ch != '#')
                            {
                                this.tokenEnd = position;
                                entityEnd = position - 1;
                                this.FlushText(0);
                                string text = this.ResolveEntity(ch);
                                textEnd = ch == ';' ? position : position - 1;
                                this.EmitDecoded(text);
                                this.state = 0;
                                // Only ';' belongs to the entity. Any other terminator is
                                // rescanned as text. Example: "&amp " leaves the space to be
                                // scanned again.
                                if (ch != ';')
                                    position--;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 14)
                                break;
                        }
                        continue;
                    // State 15 handles an entity at the start of or inside an unquoted value; any
                    // literal run before it and then the resolved text go to valueBuilder.EE, and
                    // scanning returns to state 7.
                    case 15:
                        while (true)
                        {
                            if ((classes[(int)ch] & 0x4) == 0 && ch != '#')
                            {
                                this.tokenEnd = position;
                                entityEnd = position - 1;
                                string text = this.ResolveEntity(ch);
                                if (spanEnd > spanStart)
                                    valueBuilder.EE(Slice(spanStart, spanEnd));
                                valueBuilder.EE(text);
                                this.state = 7;
                                if (ch != ';')
                                    position--;
                                else
                                    spanStart = position;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 15)
                                break;
                        }
                        continue;
                    // States 16 and 17 do the same for single- and double-quoted values, returning
                    // to 11 or 12; after a ';' spanStart moves past it so the next literal run
                    // begins there.
                    case 16:
                        while (true)
                        {
                            if ((classes[(int)ch] & 0x4) == 0 && ch != '#')
                            {
                                this.tokenEnd = position;
                                entityEnd = position - 1;
                                string text = this.ResolveEntity(ch);
                                valueBuilder.EE(Slice(spanStart, spanEnd));
                                valueBuilder.EE(text);
                                this.state = 11;
                                if (ch != ';')
                                    position--;
                                else
                                    spanStart = position;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 16)
                                break;
                        }
                        continue;
                    case 17:
                        while (true)
                        {
                            if ((classes[(int)ch] & 0x4) == 0 && ch != '#')
                            {
                                this.tokenEnd = position;
                                entityEnd = position - 1;
                                string text = this.ResolveEntity(ch);
                                valueBuilder.EE(Slice(spanStart, spanEnd));
                                valueBuilder.EE(text);
                                this.state = 12;
                                if (ch != ';')
                                    position--;
                                else
                                    spanStart = position;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 17)
                                break;
                        }
                        continue;
                    // State 23 skips a declaration body up to '>', turning aside into states 28,
                    // 27 and 26 for '[...]', double-quoted and single-quoted parts so a '>' inside
                    // them does not end it.
                    case 23:
                        while (true)
                        {
                            switch (ch)
                            {
                                case '>':
                                    this.tokenEnd = position;
                                    spanEnd = position - 1;
                                    this.EmitDoctype();
                                    this.state = 8;
                                    break;
                                case '[':
                                    this.state = 28;
                                    break;
                                case '"':
                                    this.state = 27;
                                    break;
                                case '\'':
                                    this.state = 26;
                                    break;
                                default:
                                    if (position == end)
                                        return;
                                    ch = this.buffer[position];
                                    position++;
                                    break;
                            }
                            if (this.state != 23)
                                break;
                        }
                        continue;
                    // Each of these waits for its closing character, then returns to state 23,
                    // which goes on from the next character.
                    case 28:
                        while (true)
                        {
                            if (ch == ']')
                            {
                                this.state = 23;
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                            }
                            if (this.state != 28)
                                break;
                        }
                        continue;
                    case 26:
                        while (true)
                        {
                            if (ch == '\'')
                            {
                                this.state = 23;
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                            }
                            if (this.state != 26)
                                break;
                        }
                        continue;
                    case 27:
                        while (true)
                        {
                            if (ch == '\"')
                            {
                                this.state = 23;
                            }
                            else
                            {
                                if (position == end)
                                    return;
                                ch = this.buffer[position];
                                position++;
                            }
                            if (this.state != 27)
                                break;
                        }
                        continue;
                    // State 24 reads marked-section content up to "]]>", which textEnd = position
                    // - 3 leaves out.
                    case 24:
                        while (true)
                        {
                            if (ch == '>' && this.buffer[position - 2] == ']' && this.buffer[position - 3] == ']')
                            {
                                this.tokenEnd = position;
                                textEnd = position - 3;
                                this.EmitDeclaration();
                                this.state = 0;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 24)
                                break;
                        }
                        continue;
                    // State 25 reads the keyword after "<![" until a second '['; "<![NAME]>" ends
                    // the section at once, with spanEnd before the ']'.
                    case 25:
                        while (true)
                        {
                            if (ch == '[')
                            {
                                this.state = 24;
                                textStart = position;
                                spanEnd = position - 1;
                                break;
                            }
                            if (ch == '>' && this.buffer[position - 2] == ']')
                            {
                                this.tokenEnd = position;
                                spanEnd = position - 2;
                                this.EmitDeclaration();
                                this.state = 0;
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                            if (this.state != 25)
                                break;
                        }
                        continue;
                    // State 32 reads an underscore escape name up to a '_' or any non-name
                    // character. Pending text is flushed and the escape is resolved by
                    // ResolveEscape and reported on its own; when the terminator was not '_',
                    // textStart and position step back so it is rescanned as new text. Every '_'
                    // in text comes here unless rawMode is set, so "a_b c" reports "a", then the
                    // escape text built from "b", and " c" stays pending.
                    case 32:
                        while (true)
                        {
                            if ((classes[(int)ch] & 4) == 0 || ch == '_')
                            {
                                this.tokenEnd = position;
                                entityEnd = position - 1;
                                this.FlushText(0);
                                string text = this.ResolveEscape(ch);
                                textEnd = position;
                                this.EmitDecoded(text);
                                this.state = 0;
                                if (ch != '_')
                                {
                                    textStart--;
                                    position--;
                                }
                                break;
                            }
                            if (position == end)
                                return;
                            ch = this.buffer[position];
                            position++;
                        }
                        continue;
                    // Any state value not listed here reads past characters without doing
                    // anything.
                    default:
                        continue;
                }
            }
        }
        /// <summary>
        /// Receives ordinary text and the resolved text of entities and escapes; the base version
        /// passes it to handler.AY when a handler is set.
        /// </summary>
        public virtual void OnText(string text)
        {
            if (handler != null)
            {
                handler.AY(text);
            }
        }
        /// <summary>
        /// value is "" for an attribute written without '=' or with nothing after it.
        /// </summary>
        public virtual void OnAttribute(string name, string value)
        {
            if (handler != null)
            {
                handler.t(name, value);
            }
        }
        public virtual void OnComment(string text)
        {
            if (handler != null)
                handler.Aj(text);
        }
        /// <summary>
        /// Receives whitespace split off before a '&lt;' and text flushed right after a tag.
        /// </summary>
        public virtual void OnRawText(string text)
        {
            if (handler != null)
            {
                handler.AK(text);
            }
        }
        /// <summary>
        /// The current text is wrapped in a one-element array so handler.f can put a different
        /// string in result[0]; value is then given q(0) and EE(result[0]) before ResolveEntity or
        /// ResolveEscape reads value.ToString().
        /// </summary>
        public virtual void OnEntity(string name, TextBuilder value)
        {
            if (handler != null)
            {
                string[] result = new[] { value.ToString() };
                handler.f(name, result);
                value.q(0);
                value.EE(result[0]);
            }
        }
        /// <summary>
        /// From StartElement prefix is "" and both names are the tag name; isEmpty is true for the
        /// '&lt;x/&gt;' forms.
        /// </summary>
        public virtual void OnStartTag(string prefix, string localName, string qualifiedName, bool isEmpty)
        {
            if (handler != null)
            {
                handler.Y(prefix, localName, qualifiedName, isEmpty);
            }
        }
        /// <summary>
        /// isEmpty is true for the end half of an empty element and false for an explicit end tag.
        /// </summary>
        public virtual void OnEndTag(string prefix, string localName, string qualifiedName, bool isEmpty)
        {
            if (handler != null)
            {
                handler.R(prefix, localName, qualifiedName, isEmpty);
            }
        }
        public virtual void OnTagName(string name)
        {
            if (handler != null)
            {
                handler.cw(name);
            }
        }
        /// <summary>
        /// Receives the whole body between "&lt;?" and "?&gt;", target included.
        /// </summary>
        public virtual void OnXmlDeclaration(string text)
        {
            if (handler != null)
            {
                handler.Av(text);
            }
        }
        public virtual void OnProcessing(string text)
        {
            if (handler != null)
            {
                handler.AG(text);
            }
        }
        /// <summary>
        /// name arrives trimmed; content is "" when no content range was read.
        /// </summary>
        public virtual void OnDeclaration(string name, string content)
        {
            if (handler != null)
            {
                handler.D(name, content);
            }
        }
        /// <summary>
        /// Receives the text after "&lt;!" up to the closing '&gt;'.
        /// </summary>
        public virtual void OnDoctype(string text)
        {
            if (handler != null)
            {
                handler.AX(text);
            }
        }
    }
}
