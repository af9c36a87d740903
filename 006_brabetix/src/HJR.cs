/*
 * Runs the HJH option-value delete with a client from HLL.i instead.
 */
namespace brabetix {
  internal class HJR : HJH {

    protected internal override HLL CreateClient()
    {
      HLL client = HLL.i(s, CreateHandler());
      return client;
    }
  }
}
