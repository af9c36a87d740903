/*
 * Base for readers of one package part over an Nlt source; subclasses decide how sl and sU pull
 * data. Data that arrives through cc is cut into pieces ending at '>', and each piece goes to the
 * handler set with Y.
 */
using System.Data.Common;
namespace rxo180C
{
  internal abstract class CbD : NDf, NDu
  {
    protected Nlt e;

    protected string c;

    protected CbJ i;

    protected byte[] g;

    public abstract void sU();

    public abstract bool sl();

    protected CbD(Nlt source)
    {
      this.e = source;
      // The source gets these two settings when the reader is built.
      this.e.m("WriteToProgressEvent=true");
      this.e.m("WriteToFile=false");
    }
    public virtual void sU(string path)
    {
      // Registers this reader with the source and keeps the part path for subclasses.
      this.e.bqa = this;
      this.c = path;
    }

    public void Y(CbJ handler)
    {
      this.i = handler;
    }

    public void MW(int index, string[] values)
    {
    }
    /// <summary>
    /// Bytes left from the last call go before the new ones, so a tag split between calls is joined
    /// again: "&lt;a&gt;&lt;b" passes "&lt;a&gt;" and keeps "&lt;b", and a following "/&gt;" yields
    /// "&lt;b/&gt;". With no data or no handler nothing is done and the leftover is kept.
    /// </summary>
    public virtual void cc(byte[] data, string name, long position, int count)
    {
      bool flag = data == null || this.i == null;
      if (!flag)
      {
        Naz buffer = new Naz();
        flag = this.g == null;
        if (!flag)
        {
          buffer.r(this.g);
          this.g = null;
        }
        buffer.r(data);
        Cbp splitter = new Cbp(buffer);
        while (true)
        {
          string fragment;
          flag = splitter.V();
          if (flag)
          {
            fragment = splitter.K();
            flag = fragment == null || !(fragment.Length > 0);
            if (!flag)
            {
              this.i.sp(fragment);
              continue;
            }
          }
          break;
        }
        this.g = splitter.m();
      }
    }
    public void MA(string[] names, bool[] flags)
    {
    }
    public void k(string name, int index, int size, string type, bool[] flags)
    {
    }
    public void Me(int index, bool[] flags)
    {
    }
    public void Rs(int index)
    {
    }
  }
}
