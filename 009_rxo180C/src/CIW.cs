/*
 * A format token: a holds its kind and t its text; x is the shared end token, kind 4 with empty
 * text.
 */
namespace rxo180C
{
  internal sealed class CIW
  {
    public int a;

    public string t = "";

    public CIW(int kind, string value)
    {
      this.a = kind;
      this.t = value;
    }

    public static CIW x = new CIW(4, "");
  }
}
