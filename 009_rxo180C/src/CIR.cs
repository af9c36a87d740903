/*
 * Supplies tables from one stream. A single CIC is opened in the constructor and shared by every
 * table Mv makes, after Mv sets that reader's options from the settings.
 */
namespace rxo180C
{
  internal sealed class CIR : CII
  {
    private readonly System.IO.Stream source;

    private readonly CIC reader;

    public CIR(System.IO.Stream input)
    {
      this.source = input;
      this.reader = new CIC(this.source);
    }
    public override CIk Mv(string name, CIf settings)
    {
      this.reader.b(settings.d);
      CIk table = new CIM(name, settings, this.reader);
      CIk result = table;
      return result;
    }
  }
}
