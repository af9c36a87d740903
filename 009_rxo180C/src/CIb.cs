/*
 * Reader option: A starts true, which makes CIC keep numeric cell text unparsed.
 */
namespace rxo180C
{
  internal sealed class CIb
  {
    public bool A;

    public CIb()
    {
      this.A = true;
    }
  }
}
