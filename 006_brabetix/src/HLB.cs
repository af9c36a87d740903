namespace brabetix
{
  /// <summary>
  /// Updates an option set or an option value in DynamicsCRM with the alternate request type.
  /// </summary>
  internal class HLB : HLQ
  {
    /// <summary>
    /// Gets the alternate request object.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal override HLL GetRequest()
    {
      // Only the request object differs from the base task; XML and endpoint are inherited.
      return HLL.i(s, GetAuthorization());
    }
  }
}
