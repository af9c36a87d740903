/*
 * Holds an index given at construction, a string T and an NkO o.
 */
namespace rxo180C
{
  internal class CIY
  {
    private int index;

    public string T = "";

    public NkO o = new NkO();

    public CIY(int value)
    {
      this.index = value;
    }
  }
}
