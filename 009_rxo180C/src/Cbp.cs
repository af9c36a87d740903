/*
 * Splits a byte buffer into pieces that each end with '>' (byte 62), and reports what is left
 * after the last one.
 */
namespace rxo180C
{
  internal sealed class Cbp
  {
    private Naz buffer;

    private int position = 0;

    private int start = 0;

    public Cbp(Naz data)
    {
      this.buffer = data;
    }
    /// <summary>
    /// Returns true when a '&gt;' is found, leaving start..position as the next piece. Returns
    /// false when the buffer runs out first, leaving start at the unfinished tail.
    /// </summary>
    public bool V()
    {
      int length = this.buffer.o();
      bool result;
      bool flag = this.position >= length;
      if (flag)
      {
        result = false;
      }
      else
      {
        this.start = this.position;
        byte current = 0;
        while (true)
        {
          current = this.buffer.D(this.position);
          this.position++;
          flag = current == 62;
          if (flag)
            break;
          if (this.position >= length)
            break;
        }
        flag = current == 62;
        result = (flag ? true : false);
      }
      return result;
    }

    public string K()
    {
      string result = Naf.h(this.buffer.u(this.start, this.position));
      return result;
    }
    public byte[] m()
    {
      byte[] result;
      // Null when the buffer is empty or ends in '>', since nothing is left to carry. Otherwise
      // returns the bytes from start, such as "<b" from "<a><b".
      bool flag = (this.buffer.o() <= 0 ? true : false) || this.buffer.D(this.buffer.o() - 1) == 62;
      if (!flag)
      {
        result = this.buffer.u(this.start, this.position);
      }
      else
      {
        result = null;
      }
      return result;
    }
  }
}
