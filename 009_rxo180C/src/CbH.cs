/*
 * Reads one named entry of the package at a time through the Nlt base. X opens the entry,
 * m(buffer, offset, count) reads from it and m() closes it. X runs under the lock shared with the
 * package and its parts.
 */
using System;
namespace rxo180C
{
  internal sealed class CbH : Nlt
  {
    private object syncRoot;

    private NDb entryStream;

    public CbH(object owner, object lockObject) : base(owner, lockObject)
    {
      this.syncRoot = lockObject;
    }
    public void X(string entryName)
    {
      lock (this.syncRoot)
      {
        this.bpu = false;
        try
        {
          NVt entries = this.X();
          for (int index = 0; index < this.B.N(); index++)
          {
            // Entry names are compared with F; the first match is opened and the search stops.
            bool skip = !this.F(((NlD)entries.h(index)).P(), entryName, false);
            if (!skip)
            {
              ((Nla)this).g = 3;
              base.RA();
              base.RW(index);
              this.entryStream = (NDb)this.T.X(index);
              break;
            }
          }
        }
        catch (System.Exception ex)
        {
          ((Nla)this).g = 1;
          // On failure the entry list is cleared before the exception goes to E.
          this.B.Clear();
          ((Nla)this).w();
          this.E(ex);
        }
        ((Nla)this).g = 1;
      }
    }

    public int m(byte[] buffer, int offset, int count)
    {
      // Returns -1 when no entry is open, or when a read threw an IOException that E handled.
      int read = -1;
      bool missing = this.entryStream == null;
      if (!missing)
      {
        try
        {
          read = this.entryStream.cR(buffer, offset, count);
        }
        catch (System.IO.IOException ex)
        {
          this.E(ex);
        }
      }
      int result = read;
      return result;
    }

    public void m()
    {
      try
      {
        bool missing = this.entryStream == null;
        if (!missing)
        {
          // The entry stream is closed and cleared, so a second m() call does nothing.
          this.entryStream.o(true);
          this.entryStream.brk = 0;
          this.entryStream.ee();
          this.entryStream = null;
          base.Re();
        }
      }
      catch (System.IO.IOException ex)
      {
        this.E(ex);
      }
    }
  }
}
