/*
 * Variant of HFO that builds its handler with HLL.i instead of HLL.g.
 */
namespace brabetix
{
    class HFC : HFO
    {
        protected internal override HLL CreateHandler(HFD request)
        {
            HLL handler = HLL.i(this.s, request);
            return handler;
        }
    }
}
