/*
 * Cursor settings: batch size t, row limit K (-1 means no limit) and count h of leading rows to
 * skip.
 */
namespace rxo180C {
    internal sealed class CIf {
        public int t = 4096;
        public int K = -1;
        public int h = 0;
        public CIb d = new CIb();
    }
}
