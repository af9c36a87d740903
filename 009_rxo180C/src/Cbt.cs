namespace rxo180C
{
  internal sealed class Cbt : CbD
  {
    private byte[] buffer = new byte[Nla.c];

    public Cbt(CbH source) : base(source)
    {
    }

    public override void sU(string path)
    {
      base.sU(path);
      ((CbH)this.e).X(path);
    }

    public override bool sl()
    {
      bool result = this.ReadChunk();
      return result;
    }

    private bool ReadChunk()
    {
      int count = ((CbH)this.e).m(this.buffer, 0, this.buffer.Length);
      bool result;
      bool done = count <= 0;
      if (!done)
      {
        this.i.sp(WY.x(this.buffer, 0, count, "utf-8"));
        result = true;
      }
      else
      {
        ((CbH)this.e).m();
        result = false;
      }
      return result;
    }

    public override void sU()
    {
      bool missing = this.e == null;
      if (!missing)
      {
        ((CbH)this.e).m();
      }
    }
  }
}
