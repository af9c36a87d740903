/*
 * Turns the XML of one worksheet into calls on a CIN target. Text chunks given to sp go to the CuC
 * parser, which calls back g at each element start, My for each attribute, Oe for text and M at
 * each element end. A state set at element starts decides which attributes and text count. Row and
 * cell attributes start rows and fill the current cell, the dimension ref sets the range, and col
 * attributes declare column types. A cell is reported when its "c" element ends and a row when
 * "row" ends.
 */
using System;
using System.Data.Common;
namespace rxo180C
{
  internal sealed class Cba : CbV, Cbf
  {
    private const int StateNone = -1;

    private const int StateDimension = 0;

    private const int StateColumns = 1;

    private const int StateRow = 2;

    private const int StateCell = 3;

    private const int StateValue = 4;

    /// <summary>
    /// Receives sl, Q, sd, cO and MH calls.
    /// </summary>
    private CIN sheet;

    private CuC parser;

    /// <summary>
    /// Reused for every cell. M clears its value, column, style and type after each report, but Row
    /// stays until the next row.
    /// </summary>
    private Cba.CellInfo cell = new Cba.CellInfo();

    /// <summary>
    /// Reused for every col element; M reads its Min, Max and Style when the element ends.
    /// </summary>
    private Cba.ColumnInfo column = new Cba.ColumnInfo();

    private int state = StateNone;

    private string prefix = (string)null;

    public Cba(CbD reader, object lockObject, CIN target) : base(reader, lockObject)
    {
      this.sheet = target;
      this.parser = new CuC(this, lockObject);
      this.parser.F(false);
      this.parser.K(true);
    }

    public void w(string value)
    {
      this.prefix = value;
    }

    public bool C()
    {
      bool result = this.bwf.sl();
      return result;
    }

    public override void sp(string text)
    {
      this.parser.h(text);
    }

    public override void Oe(string text)
    {
      bool skip = this.state != StateValue;
      if (!skip)
      {
        this.cell.Value = text;
      }
    }
    /// <summary>
    /// Only the five element names below change state; any other element leaves it as it was.
    /// </summary>
    public override void g(string uri, string localName, string qName, bool selfClosing)
    {
      bool skip = this.prefix == null;
      if (!skip)
      {
        localName = Nkk.m(localName, this.prefix.Length);
      }
      skip = !localName.Equals("row");
      if (!skip)
      {
        this.state = StateRow;
      }
      else
      {
        skip = !localName.Equals("c");
        if (!skip)
        {
          this.state = StateCell;
        }
        else
        {
          skip = !localName.Equals("v");
          if (!skip)
          {
            this.state = StateValue;
          }
          else
          {
            skip = !localName.Equals("dimension");
            if (!skip)
            {
              this.state = StateDimension;
            }
            else
            {
              skip = !localName.Equals("cols");
              if (!skip)
              {
                this.state = StateColumns;
              }
            }
          }
        }
      }
    }
    public override void M(string uri, string localName, string qName, bool selfClosing)
    {
      bool skip = this.prefix == null;
      if (!skip)
      {
        localName = Nkk.m(localName, this.prefix.Length);
      }
      // A cell is reported whether or not it had a "v" child; without one its value is null and
      // CIC.Q ignores it. After the report the state returns to row, so the row's end is
      // recognised.
      skip = this.state != StateValue && this.state != StateCell || !localName.Equals("c");
      if (!skip)
      {
        this.sheet.Q(this.cell.Row, this.cell.Column, this.cell.Value, this.cell.Style, this.cell.Type);
        this.cell.Value = (string)null;
        this.cell.Column = -1;
        this.cell.Style = (string)null;
        this.cell.Type = (string)null;
        this.state = StateRow;
      }
      else
      {
        skip = this.state != StateRow || !localName.Equals("row");
        if (!skip)
        {
          this.sheet.sd(this.cell.Row);
        }
        else
        {
          skip = this.state != StateColumns || !localName.Equals("col");
          if (!skip)
          {
            int index;
            // Every column from Min through Max gets the same style, so min 2 and max 4 give three
            // MH calls.
            for (index = this.column.Min; index <= this.column.Max; index++)
            {
              this.sheet.MH(index, this.column.Style);
            }
          }
        }
      }
    }
    /// <summary>
    /// Closes the base reader before the parser.
    /// </summary>
    public override void sp()
    {
      base.sp();
      this.parser.V();
    }
    /// <summary>
    /// An attribute counts only in the state its element set, so the "r" of a row and the "r" of a
    /// cell are told apart by state.
    /// </summary>
    public void My(string name, string value)
    {
      bool skip = this.state != StateRow || !name.Equals("r");
      if (!skip)
      {
        int row = int.Parse(value);
        this.cell.Row = row;
        // A row is started as soon as its number is read, before any of its cells arrive.
        this.sheet.sl(row);
      }
      else
      {
        skip = this.state != StateCell || !name.Equals("r");
        if (!skip)
        {
          int columnIndex = CIQ.b(value);
          this.cell.Column = columnIndex;
        }
        else
        {
          skip = this.state != StateCell || !name.Equals("t");
          if (!skip)
          {
            this.cell.Type = value;
          }
          else
          {
            skip = this.state != StateCell || !name.Equals("s");
            if (!skip)
            {
              this.cell.Style = value;
            }
            else
            {
              skip = this.state != StateDimension || !name.Equals("ref");
              if (!skip)
              {
                // Each part that Naf.G yields is read by CIQ.w, and a missing part leaves {1, 1}.
                // Element 0 is used as the row and element 1 as the column, so a one-part ref sets
                // the last cell to column 1, row 1.
                string[] parts = Naf.G(value, ":");
                int[] first = new int[] { 1, 1 };
                int[] last = new int[] { 1, 1 };
                skip = parts.Length <= 0;
                if (!skip)
                {
                  first = CIQ.w(parts[0]);
                }
                skip = parts.Length <= 1;
                if (!skip)
                {
                  last = CIQ.w(parts[1]);
                }
                this.sheet.cO(first[1], last[1], first[0], last[0]);
              }
              else
              {
                skip = this.state != StateColumns || !name.Equals("min");
                if (!skip)
                {
                  this.column.Min = int.Parse(value);
                }
                else
                {
                  skip = this.state != StateColumns || !name.Equals("max");
                  if (!skip)
                  {
                    this.column.Max = int.Parse(value);
                  }
                  else
                  {
                    skip = this.state != StateColumns || !name.Equals("style");
                    if (!skip)
                    {
                      this.column.Style = value;
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    private sealed class CellInfo
    {
      public int Row;

      public int Column;

      public string Value;

      public string Type;

      public string Style;
    }

    private sealed class ColumnInfo
    {
      public int Min;

      public int Max;

      public string Style;
    }
  }
}
