/*
 * Jrf with a different integer codec: uW returns JGo instead of JrZ, which changes how all
 * fixed-width values are encoded and decoded.
 */
namespace rfo170L
{
    internal sealed class Jrl : Jrf
    {
        internal Jrl()
        {
        }
        internal Jrl(byte[] data, int offset, int length) : this()
        {
            this.i(data, offset, length);
        }
        internal Jrl(byte[] data) : this(data, 0, data.Length)
        {
        }
        protected internal override JrN uW()
        {
            JrN result = new JGo();
            return result;
        }
    }
}
