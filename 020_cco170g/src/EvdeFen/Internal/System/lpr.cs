using System;
using System.Text;

namespace EvdeFen.Internal.System
{
    /// <summary>
    /// Growing text buffer: YI appends, j is the length, q cuts the text to a length.
    /// </summary>
    internal class lpr
    {
        private StringBuilder text;

        public lpr()
        {
            this.text = new StringBuilder();
        }

        public lpr(String value)
        {
            this.text = new StringBuilder(value ?? "");
        }

        public void YI(String value)
        {
            // Appending null adds nothing.
            this.text.Append(value);
        }

        public int j()
        {
            return this.text.Length;
        }

        public void q(int length)
        {
            // A smaller length cuts the text, a larger one pads it with '\0' characters, and a
            // negative one throws.
            this.text.Length = length;
        }

        public override String ToString()
        {
            return this.text.ToString();
        }
    }
}
