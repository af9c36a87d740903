/*
 * Holds a flat set of public fields with declared starting values; b restores most of them.
 */
namespace brabetix {
  internal class HJP {

    /// <summary>
    /// Resets 25 of the 31 fields, while Q, x, a, E, H and bom keep their values. h, bon and j
    /// remain the same objects and get d(0) instead of being replaced. boo and bop go back to -1.
    /// </summary>
    public void b()
    {
      K = "";
      M = "";
      r = "";
      w = "";
      Y = "";
      t = "";
      q = "";
      N = "";
      f = "";
      v = "";
      U = "";
      C = "";
      i = false;
      D = "";
      h.d(0);
      bon.d(0);
      j.d(0);
      O = 0;
      boo = -1;
      bop = -1;
      s = "";
      boq = "";
      g = "";
      L = "";
      J = "";
    }
    public string K = "";
    public string M = "";
    public string r = "";
    public string w = "";
    public string Y = "";
    public string t = "";
    public string q = "";
    public string N = "";
    public string f = "";
    public string v = "";
    public string U = "";
    public string C = "";
    public bool Q = false;
    public string x = "";
    public string a = "";
    public string E = "";
    public string H = "";
    public string bom = "";
    public bool i = false;
    public string D = "";
    public CDB h = new CDB();
    public CDB bon = new CDB();
    public CDB j = new CDB();
    public int O = 0;
    public int boo = -1;
    public int bop = -1;
    public string s = "";
    public string boq = "";
    public string g = "";
    public string L = "";
    public string J = "";
  }
}
