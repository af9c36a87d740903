/*
 * Public-field bundle of an int, five byte arrays and a JHb, returned by JHr.jG and taken by
 * JHr.jQ.
 */
namespace rfo170L {
    internal sealed class JHG {
        public JHG() {}

        // Public member variables 

        public int R;
        public byte[] S = null;
        public byte[] t = null;
        public byte[] l = null;
        public JHb M = null;
        public byte[] b = null;
        public byte[] f = null;
    }
}
