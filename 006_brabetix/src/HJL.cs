/*
 * Runs the HJF entity delete unchanged, except that the client comes from HLL.i.
 */
namespace brabetix {
  /// <summary>Deletes a given entity.</summary>
  internal class HJL : HJF, CJ, HHC {

    protected internal override HLL CreateClient(HFD handler )
    {
      HLL client = HLL.i(s, handler);
      return client;
    }
  }
}
