/*
 * Abstract integer codec: KO writes a value of a given byte width, OY reads one.
 */
namespace rfo170L
{
    internal abstract class JrN
    {
        public abstract void KO(long j, byte[] n, int u, int w);
        public abstract long OY(byte[] j, int n, int u);
    }
}
