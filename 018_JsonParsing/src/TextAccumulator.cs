using System.Text;

namespace JsonParsing {    /// <summary>
    /// Growable text buffer: Xs appends, b is the length, g cuts the text back to a length and T
    /// reads one character.
    /// </summary>
    internal sealed class TextAccumulator {
        private StringBuilder text;

        public TextAccumulator() {
            text = new StringBuilder();
        }

        public TextAccumulator(string value) {
            text = new StringBuilder(value);
        }

        public TextAccumulator Xs(string value) {
            text.Append(value);
            return this;
        }

        public TextAccumulator Xs(char value) {
            text.Append(value);
            return this;
        }

        public TextAccumulator Xs(int value) {
            text.Append(value);
            return this;
        }

        public TextAccumulator Xs(TextAccumulator value) {
            // This appends the other buffer's current text; later changes to that buffer do not
            // follow.
            text.Append(value.text);
            return this;
        }

        public int b() {
            return text.Length;
        }

        public void g(int length) {
            // A shorter length cuts the text; a longer one pads it with '\0' characters.
            text.Length = length;
        }

        public char T(int index) {
            // index must be below b(), or the StringBuilder indexer throws.
            return text[index];
        }

        public override string ToString() {
            return text.ToString();
        }
    }}
