/*
 * Owns the single CbH over the package and creates the readers for its parts, each sharing that
 * CbH and the lock. The workbook, relationships, shared strings and styles parts get a CbQ, and a
 * sheet gets a Cbt. X opens the package by path, q opens it from a stream, and m closes it.
 */
using System.Data.Common;
namespace rxo180C
{
  internal sealed class Cbz
  {
    private CbH stream;

    private object syncRoot;

    public Cbz(object lockObject)
    {
      this.syncRoot = lockObject;
      this.stream = new CbH(null, lockObject);
    }

    public void X(string path)
    {
      this.stream.RA(path);
    }

    public void m()
    {
      // C is called once if V reports true, then V is called until it reports false, and only then
      // is the stream disposed.
      bool flag = !this.stream.V();
      if (!flag)
      {
        this.stream.C();
      }
      do
      {
        flag = this.stream.V();
      }
      while (flag);
      this.stream.Dispose();
    }

    public Cbk V()
    {
      CbD reader = new CbQ(this.stream);
      Cbk result = new Cbk(reader, this.syncRoot);
      return result;
    }

    public Cba a(string path, CIN target)
    {
      CbD reader = new Cbt(this.stream);
      // The entry is opened here, before the Cba exists, so the first C call can read from it.
      reader.sU(path);
      Cba result = new Cba(reader, this.syncRoot, target);
      return result;
    }

    public Cbe r()
    {
      CbD reader = new CbQ(this.stream);
      Cbe result = new Cbe(reader, this.syncRoot);
      return result;
    }

    public Cbx N()
    {
      CbD reader = new CbQ(this.stream);
      Cbx result = new Cbx(reader, this.syncRoot);
      return result;
    }

    public CbM u()
    {
      CbD reader = new CbQ(this.stream);
      CbM result = new CbM(reader, this.syncRoot);
      return result;
    }

    public void q(System.IO.Stream source)
    {
      this.stream.nF(source);
    }
  }
}
