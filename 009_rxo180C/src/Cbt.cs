/*
 * Reads the sheet entry in fixed-size chunks and passes each one to the handler as decoded text.
 */
namespace rxo180C
{
  internal sealed class Cbt : CbD
  {
    private byte[] buffer = new byte[Nla.c];
    /// <summary>
    /// A Decoder keeps incomplete UTF-8 sequences between calls, so a character split across two
    /// chunks is decoded whole.
    /// </summary>
    private System.Text.Decoder decoder = System.Text.Encoding.UTF8.GetDecoder();

    public Cbt(CbH source) : base(source)
    {
    }

    public override void sU(string path)
    {
      base.sU(path);
      // Reset drops bytes held from an earlier entry before the new one is opened.
      this.decoder.Reset();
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
      // A read of zero or fewer bytes, including the -1 CbH returns when nothing is open or a read
      // failed, closes the entry and returns false.
      bool done = count <= 0;
      if (!done)
      {
        char[] chars = new char[this.decoder.GetCharCount(this.buffer, 0, count)];
        int charCount = this.decoder.GetChars(this.buffer, 0, count, chars, 0);
        this.i.sp(new string(chars, 0, charCount));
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
