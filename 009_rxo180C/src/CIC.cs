/*
 * Reads one worksheet of a spreadsheet package and turns its XML events into row arrays for a CIS
 * consumer. The constructor opens the package through Cbz, from a path or a stream, and loads the
 * workbook, relationships, shared strings and styles parts. L(name, target) then opens one sheet
 * as a Cba reader, and L() pulls further input. Cba calls back cO for the dimension, sl, Q and sd
 * for each row's start, cells and end, and MH for column styles. Each finished row goes to the
 * consumer with its row number in slot 0, and q releases the package and every part.
 */
using System;
namespace rxo180C
{
  internal sealed class CIC : CIN
  {
    private Cbz archive;

    private Cbk workbook;

    private Cbx relationships;

    private Cbe sharedStrings;

    private Cba sheetReader;

    private CbM styles;

    private CIS consumer;

    /// <summary>
    /// Row being filled. Index 0 holds the row number and each cell goes to the slot equal to its
    /// column, so the length is the range's last column plus one.
    /// </summary>
    private object[] row;

    private CIG range;

    /// <summary>
    /// Cache from a style string to the category CIQ.m gives for that style's number format, so
    /// each style is looked up in the styles part only once.
    /// </summary>
    private NCD<string, string> styleTypes;

    /// <summary>
    /// Number of the last row handed to the consumer; sl compares against it to emit blank rows for
    /// gaps.
    /// </summary>
    private int lastRow;

    private CIb options;

    /// <summary>
    /// Set from the workbook in LoadParts and passed to SerialDate, where it shifts serials by 1462
    /// days.
    /// </summary>
    private bool date1904;

    private object syncRoot;

    public CIC(string path)
    {
      this.date1904 = false;
      this.syncRoot = new object();
      this.archive = new Cbz(this.syncRoot);
      this.archive.X(path);
      // LoadParts must come after opening, so the parts are read from an open package.
      this.LoadParts();
    }

    public CIC(System.IO.Stream source)
    {
      this.date1904 = false;
      this.syncRoot = new object();
      this.archive = new Cbz(this.syncRoot);
      this.archive.q(source);
      this.LoadParts();
    }
    public void b(CIb value)
    {
      this.options = value;
    }

    /// <summary>
    /// Any earlier sheet reader is closed first, so only one sheet is read at a time. The consumer
    /// is stored only after the new reader is made, so a failed lookup keeps the earlier consumer.
    /// </summary>
    public void L(string sheetName, CIS target)
    {
      bool skip = this.sheetReader == null;
      if (!skip)
      {
        this.sheetReader.sp();
      }
      string sheetId = this.workbook.u(sheetName);
      // Unless Naf.q accepts the id found for the name, an error naming the sheet is thrown before
      // any part is opened.
      skip = !Naf.q(sheetId);
      if (!skip)
      {
        string code = "";
        string message = "Sheet is invalid: {0}";
        object[] args = new object[1];
        args[0] = sheetName;
        throw CWV.E(code, message, args);
      }
      string sheetPath = this.relationships.o(sheetId);
      this.sheetReader = this.archive.a(sheetPath, this);
      // The workbook's a() value becomes the reader's prefix; its length is used on every element
      // name before matching.
      this.sheetReader.w(this.workbook.a());
      this.consumer = target;
    }
    /// <summary>
    /// Each part is released only when it exists, so q can run after a constructor that failed
    /// partway.
    /// </summary>
    public void q()
    {
      bool missing = this.archive == null;
      if (!missing)
      {
        this.archive.m();
      }
      missing = this.workbook == null;
      if (!missing)
      {
        this.workbook.sp();
      }
      missing = this.relationships == null;
      if (!missing)
      {
        this.relationships.sp();
      }
      missing = this.sharedStrings == null;
      if (!missing)
      {
        this.sharedStrings.sp();
      }
      missing = this.styles == null;
      if (!missing)
      {
        this.styles.sp();
      }
      missing = this.sheetReader == null;
      if (!missing)
      {
        this.sheetReader.sp();
      }
    }

    /// <summary>
    /// False until L(name, target) has opened a sheet; after that, the sheet reader's C decides the
    /// result.
    /// </summary>
    public bool L()
    {
      bool result = this.sheetReader != null && this.sheetReader.C();
      return result;
    }

    /// <summary>
    /// Called for the sheet's dimension. Setting lastRow to the first row minus one makes the first
    /// row count as contiguous: for B3:D10 the call is cO(2, 4, 3, 10), lastRow becomes 2, and
    /// sl(3) emits no blank rows.
    /// </summary>
    public void cO(int firstColumn, int lastColumn, int firstRow, int lastRowIndex)
    {
      this.range = new CIG(firstColumn, lastColumn, firstRow, lastRowIndex);
      this.consumer.cn(firstColumn, lastColumn, firstRow, lastRowIndex);
      this.lastRow = this.range.y - 1;
    }

    public void sl(int rowIndex)
    {
      // A sheet without a dimension element is read from A1 on, as wide as its cells.
      if (this.range == null) this.cO(1, 1, 1, 1);
      // Missing rows are filled with blank arrays of the current width. With lastRow 4 and
      // rowIndex 7 the gap is 3, so rows 5 and 6 go to the consumer as empty arrays before row 7
      // is started.
      int gap = rowIndex - this.lastRow;
      bool skip = gap <= 1;
      if (!skip)
      {
        for (int index = 0; index < gap - 1; index++)
        {
          object[] emptyRow = new object[this.range.J + 1];
          emptyRow[0] = this.lastRow + 1 + index;
          this.consumer.sk(emptyRow);
        }
      }
      this.row = new object[this.range.J + 1];
      this.row[0] = rowIndex;
    }
    public void sd(int rowIndex)
    {
      this.consumer.sk(this.row);
      this.lastRow = rowIndex;
    }

    /// <summary>
    /// Cells with no value are skipped and their slot stays null. The type picks the stored object:
    /// "s" looks up a shared string, "str" keeps the text, "b" maps "1" to true and anything else
    /// to false, and other types go through the style check below.
    /// </summary>
    public void Q(int rowIndex, int column, object value, string style, string type)
    {
      bool skip = !(null == value);
      if (!skip)
      {
        return;
      }
      skip = this.row == null || column < 0;
      if (skip)
      {
        return;
      }
      // A cell past a short dimension widens this row and the rows after it.
      if (column >= this.row.Length)
      {
        // The new range keeps its first column and its rows. Later rows are sized from J, so a
        // cell at column 7 in a range ending at 4 gives this row and the rows after it 8 slots.
        this.range = new CIG(this.range.A, column, this.range.y, this.range.T);
        System.Array.Resize(ref this.row, column + 1);
      }
      skip = !"s".Equals(type);
      if (!skip)
      {
        int index = int.Parse((string)value);
        object text = this.sharedStrings.w(index);
        this.row[column] = text;
      }
      else
      {
        skip = !"str".Equals(type);
        if (!skip)
        {
          this.row[column] = value;
        }
        else
        {
          skip = !"b".Equals(type);
          if (!skip)
          {
            skip = !"1".Equals(value);
            if (!skip)
            {
              this.row[column] = true;
            }
            else
            {
              this.row[column] = false;
            }
          }
          else
          {
            string format;
            object number;
            skip = style == null;
            if (!skip)
            {
              // The category for a style is worked out once. Style "3" is parsed to index 3, its
              // number format is fetched from styles and classified by CIQ.m, and the result is
              // stored for later cells.
              skip = !this.styleTypes.ContainsKey((object)style);
              if (!skip)
              {
                format = this.styleTypes.w(style);
              }
              else
              {
                int styleIndex = int.Parse(style);
                string numberFormat = this.styles.C(styleIndex);
                format = CIQ.m(numberFormat);
                this.styleTypes.o(style, format);
              }
              skip = !"date".Equals(format);
              if (!skip)
              {
                // Date-category cells become an Oz wrapping the DateTime from the serial. The
                // value is parsed with the invariant culture, so "45000.5" reads the same under
                // any system locale.
                this.row[column] = new Oz(CIC.SerialDate.FromSerial(double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture), this.date1904));
                return;
              }
            }
            // With options whose A is true (CIb's default), the raw text is kept. With no options,
            // or with A false, the text is parsed as a double, and text that fails to parse is
            // stored as it is.
            skip = this.options == null || !this.options.A;
            if (!skip)
            {
              this.row[column] = value;
            }
            else
            {
              try
              {
                double parsed = double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
                number = parsed;
              }
              catch (System.Exception)
              {
                this.row[column] = value;
                return;
              }
              this.row[column] = number;
            }
          }
        }
      }
    }
    /// <summary>
    /// Declares a column's type to the consumer: "n" when the col element has no style, otherwise
    /// the category of that style's number format. Unlike Q, this does not use the styleTypes
    /// cache.
    /// </summary>
    public void MH(int column, string style)
    {
      if (this.range == null) this.cO(1, 1, 1, 1);
      string type = "n";
      bool missing = style == null;
      if (!missing)
      {
        int styleIndex = int.Parse(style);
        string numberFormat = this.styles.C(styleIndex);
        type = CIQ.m(numberFormat);
      }
      this.consumer.Mz(column, type);
    }

    /// <summary>
    /// Each part is created by the package and then read with T, in a fixed order. The workbook
    /// must be read before date1904 can be taken from it.
    /// </summary>
    private void LoadParts()
    {
      this.workbook = this.archive.V();
      this.workbook.T();
      this.relationships = this.archive.N();
      this.relationships.T();
      this.sharedStrings = this.archive.r();
      this.sharedStrings.T();
      this.styles = this.archive.u();
      this.styles.T();
      bool missing = this.workbook == null;
      if (!missing)
      {
        this.date1904 = this.workbook.C();
      }
      this.styleTypes = new NCD<string, string>();
    }
    /// <summary>
    /// Converts a day serial into a DateTime, first adjusting the serial for the date system and
    /// for small values.
    /// </summary>
    private static class SerialDate
    {
      public static System.DateTime FromSerial(double serial, bool date1904)
      {
        System.DateTime result;
        // Serials above 2.95846599e+06 map to DateTime.MaxValue instead of being converted.
        bool inRange = !(serial > 2.95846599e+06);
        if (!inRange)
        {
          result = System.DateTime.MaxValue;
        }
        else
        {
          inRange = !date1904;
          if (!inRange)
          {
            // In the 1904 date system, serials count from a base 1462 days later, so that offset
            // is added first.
            serial += 1462.0;
          }
          // Serials below 60 get one extra day, so serial 1 becomes 2 days past the base
          // ToDateTime uses; serials of 60 and above pass unchanged.
          inRange = !(serial < 60.0);
          if (!inRange)
          {
            serial += 1.0;
          }
          result = CIC.SerialDate.ToDateTime(serial);
        }
        return result;
      }

      public static System.DateTime ToDateTime(double serial)
      {
        int millisPerDay = 86400000;
        long ticksPerMillisecond = 10000L;
        long ticksPerDay = 864000000000L;
        int daysToEpoch = 693593;
        long epochTicks = daysToEpoch * ticksPerDay;
        // Days are turned into whole milliseconds, rounding half away from zero: serial 1.5 gives
        // 129,600,000 ms.
        long ticks = (long)(serial * millisPerDay + ((serial < 0.0) ? -0.5 : 0.5));
        bool positive = ticks >= 0L;
        if (!positive)
        {
          // For negative values the fraction is mirrored so the time of day counts forward. -1.25
          // days gives -108,000,000 ms; its remainder, -21,600,000, is doubled and subtracted,
          // giving -64,800,000 ms, which is -0.75 days.
          ticks -= ticks % millisPerDay * 2L;
        }
        // The base, 693593 days after DateTime's zero, is added in milliseconds before the total
        // is scaled to ticks.
        ticks += epochTicks / ticksPerMillisecond;
        ticks *= ticksPerMillisecond;
        return new System.DateTime(ticks);
      }
    }
  }
}
