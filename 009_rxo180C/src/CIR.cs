namespace rxo180C
{
  internal sealed class CIR : CII
  {
    private readonly NRI source;

    private readonly CIC reader;

    public CIR(NRI input)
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
