namespace brabetix
{
  /// <summary>
  /// Upserts entities in Microsoft Dynamics CRM with the alternate request type.
  /// </summary>
  internal class HLx : HLm, CJ, HHC
  {
    /// <summary>
    /// Gets the alternate request object.
    /// </summary>
    /// <returns>The request object.</returns>
    protected internal override HLL GetRequest()
    {
      // Only the request object differs from the base upsert task.
      return HLL.i(s, GetAuthorization());
    }
  }
}
