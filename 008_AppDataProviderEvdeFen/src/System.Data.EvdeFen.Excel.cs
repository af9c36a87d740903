/*
 * Records a start tick and reports whether a given seconds limit has passed.
 */
namespace App.DataProvider.EvdeFen
{
  internal sealed class ExpiryTimer
  {
    public long StartTicks;
    public object Tag;
    public bool IsExpired(int seconds)
    {
      long elapsed = Clock.GetTicks() - this.StartTicks;
      // Strictly greater, so an elapsed value exactly at the limit is not yet expired.
      bool expired = elapsed > seconds * 1000;
      return expired;
    }
  }
}
