using System;
using System.Collections.Generic;
using System.Text;

namespace JsonParsing {    /// <summary>
    /// JSON tokenizer and its token stack. Read walks the text and calls a JsonTokenReader; the
    /// reader looks at the stack while it works: x is the depth, W the token at a level (a member
    /// name, "{" or "["), L the position of the current item when that level is an array.
    /// </summary>
    internal sealed class g {
        private JsonTokenReader reader;
        /// <summary>
        /// tokens and positions always have the same length: each level has its token and its item
        /// count.
        /// </summary>
        private List<string> tokens = new List<string>();
        private List<int> positions = new List<int>();
        private bool processStrings = true;
        private string text;
        private int pos;

        public g(JsonTokenReader reader) {
            this.reader = reader;
        }

        public int x() {
            return tokens.Count;
        }

        public string W(int level) {
            return tokens[level];
        }

        public int L(int level) {
            return positions[level];
        }

        /// <summary>
        /// Sets an option given as "Name=Value". StringProcessingOptions=0 hands string values on
        /// as they stand in the text, quotes and escapes included; otherwise they are decoded.
        /// </summary>
        public void F(string option) {
            string[] parts = option.Split('=');
            // Other option names, and text without exactly one '=', are ignored.
            if (parts.Length == 2 && parts[0].Trim().Equals("StringProcessingOptions", StringComparison.OrdinalIgnoreCase))
                processStrings = parts[1].Trim() != "0";
        }

        public void Read(string json) {
            text = json;
            pos = 0;
            ReadValue();
            SkipWhiteSpace();
            // Only white space may follow the single top-level value.
            if (pos < text.Length)
                throw new ParseException("Invalid JSON markup. Unexpected text after the document.");
        }

        private void Push(string token) {
            tokens.Add(token);
            positions.Add(0);
            // The reader is told after the push, so it sees the new level on the stack.
            reader.OpenToken(token);
        }

        private void Pop() {
            tokens.RemoveAt(tokens.Count - 1);
            positions.RemoveAt(positions.Count - 1);
        }

        /// <summary>
        /// Reads one value; a scalar goes to WriteValue, a container is pushed and walked.
        /// </summary>
        private void ReadValue() {
            SkipWhiteSpace();
            char c = Peek();
            if (c == '{') {
                pos++;
                Push("{");
                SkipWhiteSpace();
                if (Peek() != '}') {
                    while (true) {
                        SkipWhiteSpace();
                        if (Peek() != '"')
                            throw new ParseException("Invalid JSON markup. Expects a quote.");
                        string name = EncodingHelper.ge(ReadString());
                        // Member names always lose their quotes and are always decoded, whatever
                        // StringProcessingOptions says.
                        name = name.Substring(1, name.Length - 2);
                        SkipWhiteSpace();
                        if (Peek() != ':')
                            throw new ParseException("Invalid JSON markup. Expects a colon.");
                        pos++;
                        Push(name);
                        ReadValue();
                        // The value has been read; the reader gets the name while it is still on
                        // the stack, and then it is popped.
                        reader.HandleToken(name);
                        Pop();
                        // A comma moves on to the next member, so a trailing comma fails at the
                        // quote check above.
                        if (!NextItem('}'))
                            break;
                    }
                }
                // This consumes the '}' that NextItem saw but left unread, or the one found in an
                // empty object.
                pos++;
                reader.HandleToken("}");
                Pop();
            }
            else if (c == '[') {
                pos++;
                Push("[");
                SkipWhiteSpace();
                if (Peek() != ']') {
                    while (true) {
                        SkipWhiteSpace();
                        char first = Peek();
                        ReadValue();
                        // Only scalar items get the "" item-end call; a container item has already
                        // ended with its own "}" or "]".
                        if (first != '{' && first != '[')
                            reader.HandleToken("");
                        // The count rises after the callbacks, so while an item is being read, L
                        // gives its zero-based index.
                        positions[positions.Count - 1]++;
                        if (!NextItem(']'))
                            break;
                    }
                }
                pos++;
                reader.HandleToken("]");
                Pop();
            }
            else if (c == '"') {
                string token = ReadString();
                // With processing off, the token keeps its quotes and escapes exactly as written.
                if (processStrings)
                    token = EncodingHelper.ge(token.Substring(1, token.Length - 2));
                reader.WriteValue(token);
            }
            else {
                int start = pos;
                // A bare value such as a number, true, false or null runs to the next delimiter
                // and is passed on unchecked.
                while (pos < text.Length && ",}] \t\r\n".IndexOf(text[pos]) < 0)
                    pos++;
                // This catches text such as "[,1]" or a member with nothing after its colon.
                if (pos == start)
                    throw new ParseException("Invalid JSON markup. A value is missing.");
                reader.WriteValue(text.Substring(start, pos - start));
            }
        }

        /// <summary>
        /// After an item: true at a comma, false at the closing bracket (left unread).
        /// </summary>
        private bool NextItem(char close) {
            SkipWhiteSpace();
            char c = Peek();
            if (c == ',') {
                pos++;
                return true;
            }
            if (c == close)
                return false;
            throw new ParseException("Invalid JSON markup. Expects ',' or '" + close + "'.");
        }

        /// <summary>
        /// Reads a quoted string and returns it as written, quotes and escapes included.
        /// </summary>
        private string ReadString() {
            int start = pos++;
            // A backslash skips the next character, so an escaped quote does not end the string.
            while (pos < text.Length && text[pos] != '"') {
                if (text[pos] == '\\')
                    pos++;
                pos++;
            }
            // Running off the end means the closing quote is missing.
            if (pos >= text.Length)
                throw new ParseException("Invalid JSON markup. Expects a quote.");
            pos++;
            return text.Substring(start, pos - start);
        }

        private char Peek() {
            if (pos >= text.Length)
                throw new ParseException("Invalid JSON markup. Unexpected end of the text.");
            return text[pos];
        }

        private void SkipWhiteSpace() {
            // Any Unicode white space is skipped, not only space, tab, CR and LF.
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                pos++;
        }
    }}
