/*
 * Part reader that hands its whole part to the source in one sl call, through e.C with the stored
 * path, and then returns false so reading stops.
 */
using System.Data.Common;
namespace rxo180C
{
  internal sealed class CbQ : CbD
  {
    public CbQ(Nlt source) : base(source)
    {
    }

    public override bool sl()
    {
      this.e.C(this.c);
      bool result = false;
      return result;
    }
    public override void sU()
    {
    }
  }
}
