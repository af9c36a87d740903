/*
 * Immutable column and row bounds of a sheet's used area: A and J are the first and last column, y
 * and T the first and last row.
 */
namespace rxo180C
{
  internal sealed class CIG
  {
    public readonly int A;

    public readonly int J;

    public readonly int y;

    public readonly int T;

    public CIG(int firstColumn, int lastColumn, int firstRow, int lastRow)
    {
      this.A = firstColumn;
      this.J = lastColumn;
      this.y = firstRow;
      this.T = lastRow;
    }
  }
}
