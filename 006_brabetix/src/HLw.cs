namespace brabetix
{
  /// <summary>
  /// Updates an entity in DynamicsCRM with the alternate request type.
  /// </summary>
  internal class HLw : HLN, CJ, HHC
  {
    /// <summary>
    /// Gets the alternate request object.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal override HLL GetRequest(HFD b)
    {
      // Only the request object differs; the update XML and authorization are inherited.
      return HLL.i(s, b);
    }
  }
}
