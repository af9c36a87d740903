/*
 * Variant of HRx that builds its handler with HLL.i instead of HLL.g.
 */
namespace brabetix
{
    class HRt : HRx, CJ, HHC
    {
        protected internal override HLL CreateHandler(HFD http)
        {
            HLL handler = HLL.i(this.s, http);
            return handler;
        }
    }
}
