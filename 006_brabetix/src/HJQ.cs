/*
 * Collects entries in two CDR objects: w and M put a Jz into G under key b, and A puts a plain
 * string into B.
 */
namespace brabetix {
  internal class HJQ {

    public HJQ()
    {
      G = new CDR();
      B = new CDR();
    }

    /// <summary>
    /// The arguments cross over, so d becomes Jz.c and c becomes Jz.W. M does the same and also
    /// sets L from e and d from f.
    /// </summary>
    public void w(string b, string c, string d)
    {
      G.h(b, new Jz(d, c));
    }

    public void M(string b, string c, string d, string e, string f)
    {
      G.h(b, new Jz(d, c, e, f));
    }

    public void A(string b, string c)
    {
      B.h(b, c);
    }

    public string a = "";
    public string s = "";
    public string E = "";
    public CDR G;
    public CDR B;
    
    public sealed class Jz {
      public Jz(string param, string param2)
      {
        c = param;
        W = param2;
      }

      public Jz(string param, string param2, string param3, string param4)
      {
        c = param;
        W = param2;
        L = param3;
        d = param4;
      }

      public string c = "";
      public string W = "";
      public string L = "";
      public string d = "";
    }
  }
}
