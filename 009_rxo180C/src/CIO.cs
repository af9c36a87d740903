/*
 * Splits a number format string into tokens, one per j call. The kinds in CIW.a are 1 for text
 * inside brackets, 2 for literal text (backslash escapes, quoted text and the space an underscore
 * pair stands for), 3 for format symbols, and 4 (CIW.x) at the end. Format symbols are digit runs,
 * AM/PM markers, exponent markers, "*" pairs and single characters. For "0.00E+00" the tokens are
 * "0", ".", "00", "E+" and "00".
 */
using System;
namespace rxo180C
{
  internal sealed class CIO
  {
    /// <summary>
    /// AM/PM markers; w checks these before the exponent markers.
    /// </summary>
    public static string[] M;

    /// <summary>
    /// Exponent markers. The two-character forms come before "E" and "e", so "E+" wins over "E".
    /// </summary>
    public static string[] bwo;

    private string text;

    private int position;

    private CIW current;

    static CIO()
    {
      CIO.M = new string[] { "AM/PM", "am/pm", "A/P", "a/p" };
      CIO.bwo = new string[] { "E+", "E-", "e+", "e-", "E", "e" };
    }

    public CIO(string format)
    {
      this.text = format;
      this.position = 0;
      this.current = CIW.x;
    }
    /// <summary>
    /// current is reset to CIW.x before the branches, so a branch that yields nothing returns the
    /// end token.
    /// </summary>
    public CIW j()
    {
      bool flag = this.L();
      CIW result;
      if (flag)
      {
        this.current = CIW.x;
        result = CIW.x;
      }
      else
      {
        char next = this.PeekChar();
        this.current = CIW.x;
        flag = next == '\\';
        if (flag)
        {
          flag = !this.L();
          if (flag)
          {
            this.ReadChar();
            this.current = new CIW(2, string.Concat(this.ReadChar()));
          }
        }
        else if (next == '"')
        {
          this.ReadChar();
          this.current = this.q();
        }
        else if (next == '[')
        {
          this.ReadChar();
          this.current = this.m();
        }
        else if (next == '_')
        {
          // An underscore and the character after it become a single space token.
          this.ReadChar();
          flag = !this.L();
          if (flag)
          {
            this.ReadChar();
            this.current = new CIW(2, " ");
          }
        }
        else if (next == '*')
        {
          // A "*" and the character after it form one kind-3 token.
          this.ReadChar();
          flag = !this.L();
          if (flag)
          {
            this.current = new CIW(3, string.Concat(next, this.ReadChar()));
          }
        }
        else if (char.IsDigit(next))
        {
          this.current = this.G();
        }
        else
        {
          this.current = this.w();
          flag = this.current.a == 3;
          if (flag)
          {
            // w only looks ahead, so the cursor is moved past the matched marker here.
            this.position += this.current.t.Length;
          }
          else
          {
            this.ReadChar();
            this.current = new CIW(3, next.ToString());
          }
        }
        result = this.current;
      }
      return result;
    }
    /// <summary>
    /// Returns the first AM/PM marker, or failing that the first exponent marker, that starts at
    /// the cursor, and CIW.x when none does; the cursor is not moved.
    /// </summary>
    public CIW w()
    {
      int num = 0;
      while (true)
      {
        bool flag = num < CIO.M.Length;
        if (flag)
        {
          string token = CIO.M[num];
          flag = this.position >= this.text.Length || !Nkk.m(this.text, this.position).StartsWith(token);
          if (!flag)
          {
            break;
          }
          num++;
          continue;
        }
        num = 0;
        while (true)
        {
          flag = num < CIO.bwo.Length;
          if (flag)
          {
            string token2 = CIO.bwo[num];
            flag = this.position >= this.text.Length || !Nkk.m(this.text, this.position).StartsWith(token2);
            if (!flag)
            {
              break;
            }
            num++;
            continue;
          }
          return CIW.x;
        }
        CIW result = new CIW(3, string.Concat(CIO.bwo[num]));
        return result;
      }
      return new CIW(3, string.Concat(CIO.M[num]));
    }
    /// <summary>
    /// Reads up to the closing quote, which is consumed but not kept. An empty pair of quotes
    /// yields CIW.x, the same as the end of input.
    /// </summary>
    public CIW q()
    {
      Nkf nkf = new Nkf();
      while (!this.L())
      {
        char c = this.ReadChar();
        bool flag = !(c == '"');
        if (!flag)
        {
          break;
        }
        nkf.WR(c);
      }
      CIW result = (nkf.K() <= 0) ? CIW.x : new CIW(2, nkf.ToString());
      return result;
    }
    /// <summary>
    /// Works like q but gives kind 1 and stops at ']', so "[Red]" yields "Red".
    /// </summary>
    public CIW m()
    {
      Nkf nkf = new Nkf();
      while (!this.L())
      {
        char c = this.ReadChar();
        bool flag = !(c == ']');
        if (!flag)
        {
          break;
        }
        nkf.WR(c);
      }
      CIW result = (nkf.K() <= 0) ? CIW.x : new CIW(1, nkf.ToString());
      return result;
    }
    public CIW G()
    {
      Nkf nkf = new Nkf();
      while (!this.L())
      {
        char c = this.ReadChar();
        bool flag = !char.IsDigit(c);
        if (!flag)
        {
          nkf.WR(c);
        }
        else
        {
          // The first non-digit has already been read, so K steps back one place to leave it for
          // the next token.
          this.K();
          break;
        }
      }
      CIW result = (nkf.K() <= 0) ? CIW.x : new CIW(3, nkf.ToString());
      return result;
    }

    private char ReadChar()
    {
      bool flag = !this.L();
      if (!flag)
      {
        throw new System.Exception("End of input text was reached.");
      }
      string value = this.text;
      int num = this.position;
      this.position = num + 1;
      return value[num];
    }

    /// <summary>
    /// Has no bounds check; j calls it only after L reports input remaining.
    /// </summary>
    private char PeekChar()
    {
      char result = this.text[this.position];
      return result;
    }
    public bool L()
    {
      bool result = this.position >= this.text.Length;
      return result;
    }

    public void K()
    {
      this.position--;
    }
  }
}
