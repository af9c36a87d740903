/*
 * Runs the HJe generic Execute request with a client from HLL.i.
 */
namespace brabetix {
  internal class HJy : HJe, CJ, HHC {
    protected internal override HLL CreateClient(HFD handler)
    {
      HLL rValue = HLL.i(s, handler);
      return rValue;
    }
  }
}
