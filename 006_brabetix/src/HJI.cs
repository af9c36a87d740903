namespace brabetix {
  /// <summary>Returns information about a specific entity and its columns in MSCRM.</summary>
  internal class HJI : HJU, CJ, HHC {

    /// <summary>
    /// Same organization lookup, built with the alternate client factory.
    /// </summary>
    protected internal override HLL CreateClient()
    {
      HLL rValue = HLL.i(s, new HFw(this));
      return rValue;
    }
  }
}
