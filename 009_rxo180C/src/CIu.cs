/*
 * Supplies tables from a file path. Mv opens a new CIC on the path for each table it creates and
 * chooses the table's type through CII.aH.K.
 */
namespace rxo180C
{
  internal sealed class CIu : CII
  {
    private readonly string path;

    public CIu(string filePath)
    {
      this.path = filePath;
    }
    public override CIk Mv(string name, CIf settings)
    {
      CIC reader = new CIC(this.path);
      reader.b(settings.d);
      CIk result = CII.aH.K(reader, name, settings);
      return result;
    }
  }
}
