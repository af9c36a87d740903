/*
 * Opens a workbook through a DatabaseSession and turns the cells of one sheet into object[] rows
 * for an IRowSink, usually a RowCursor. The constructors load the reader and the style,
 * number-format and shared-string tables, reusing any passed in a WriterContext; ToContext hands
 * them on. Open must come first, because it creates the table writer and sets the sink. Each row
 * then goes through SkipToRow, WriteCell for each cell, and CommitRow, while WriteCellType reports
 * column formats. The bounds size every row as ColumnCount + 1 slots, with slot 0 holding the row
 * number. Release finishes the session and the tables.
 */
using System;

namespace App.DataProvider.EvdeFen
{
    sealed class SheetWriter : ISheetWriter
    {
        private DatabaseSession session;
        private ScalarReader reader;
        private NumberFormatTable numberFormats;
        private StyleTable styles;
        private TableWriter tableWriter;
        private SharedStringTable sharedStrings;
        private IRowSink sink;
        /// <summary>
        /// The row under construction: SkipToRow creates it, WriteCell fills it and CommitRow hands
        /// it to the sink.
        /// </summary>
        private object[] currentRow;
        private SheetBounds bounds;
        /// <summary>
        /// A per-writer cache mapping a style to "date", "n" or "s", so WriteCell classifies each
        /// style's format code only once.
        /// </summary>
        private KeyValueMap<string, string> formatTypes;
        /// <summary>
        /// The number of the last committed row; SkipToRow counts its gap from here.
        /// </summary>
        private int lastRow;
        private WriteFlags flags;

        public SheetWriter(string path) : this(path, null)
        {
        }

        private bool date1904 = false;
        private object syncRoot = new object();

        public SheetWriter(string path, WriterContext context)
        {
            // syncRoot and date1904 are initialized before this body runs, so the session receives
            // the non-null lock object.
            session = new DatabaseSession(syncRoot);
            session.Execute(path);
            LoadContext(context);
        }

        public SheetWriter(StreamSource source)
        {
            session = new DatabaseSession(syncRoot);
            session.Load(source);
            LoadContext(null);
        }

        public WriterContext ToContext()
        {
            // Only the reader and the three tables are captured. The session, the table writer and
            // the format cache stay with this writer.
            WriterContext context = new WriterContext();
            context.reader = reader;
            context.numberFormats = numberFormats;
            context.styles = styles;
            context.sharedStrings = sharedStrings;
            return context;
        }

        public string Lookup(string name)
        {
            // The given name is returned unchanged unless the reader exists and both StringUtil.fx
            // checks below select the reader's definition.
            string result = name;
            if (reader != null && StringUtil.fx(reader.S(name)))
            {
                string definedName = reader.o(name);
                if (!StringUtil.fx(definedName))
                {
                    result = definedName;
                }
            }
            return result;
        }

        public void SetOptions(WriteFlags flags)
        {
            this.flags = flags;
        }

        public void SetBoundsFromText(string range)
        {
            if (!StringUtil.fx(range))
            {
                int[] parsed = CellAddressing.ParseRange(range);
                // The parsed array goes in as given: for "B2:D10", StartRow, ColumnCount,
                // FirstColumn and Padding become 2, 4, 2 and 10. Bounds stored here are applied
                // only in Open, because ApplyBounds needs the sink that Open sets.
                bounds = new SheetBounds(parsed[0], parsed[1], parsed[2], parsed[3]);
            }
        }

        public void Open(string sheet, IRowSink rowSink)
        {
            // A previous sheet's table writer is ended before the next one replaces it.
            if (tableWriter != null)
            {
                tableWriter.ED();
            }
            string sheetId = reader.S(sheet);
            if (TextEncoder.BX(sheetId))
            {
                throw ExcelMessages.CreateException("", "Sheet is invalid: {0}", new object[] { sheet });
            }
            string target = numberFormats.C(sheetId);
            tableWriter = session.CreateTableWriter(target, this);
            tableWriter.Q(reader.u());
            // The sink must be set before ApplyBounds, which initializes it.
            sink = rowSink;
            if (bounds != null)
            {
                ApplyBounds(bounds);
            }
        }

        public void Release()
        {
            if (session != null)
            {
                session.Finish();
            }
            if (reader != null)
            {
                reader.ED();
            }
            if (numberFormats != null)
            {
                numberFormats.ED();
            }
            if (styles != null)
            {
                styles.ED();
            }
            if (sharedStrings != null)
            {
                sharedStrings.ED();
            }
            if (tableWriter != null)
            {
                tableWriter.ED();
            }
        }

        public bool HasNext()
        {
            // This is false before any Open, since no table writer exists yet.
            return tableWriter != null && tableWriter.B();
        }

        public void SetBounds(int startRow, int columnCount, int firstColumn, int padding)
        {
            // Only the first bounds count. Bounds from text, an earlier SetBounds or the Default
            // bounds make this call do nothing.
            if (bounds == null)
            {
                bounds = new SheetBounds(startRow, columnCount, firstColumn, padding);
                ApplyBounds(bounds);
            }
        }

        public void SkipToRow(int row)
        {
            if (bounds == null)
            {
                bounds = SheetBounds.Default;
                ApplyBounds(bounds);
            }
            // With lastRow 3 and row 6 the gap is 3, so rows 4 and 5 go to the sink as empty rows
            // that hold only their number. A row at or below lastRow + 1 adds no empty rows.
            int gap = row - lastRow;
            if (gap > 1)
            {
                for (int i = 0; i < gap - 1; i++)
                {
                    object[] emptyRow = new object[bounds.ColumnCount + 1];
                    emptyRow[0] = lastRow + 1 + i;
                    sink.WriteRow(emptyRow);
                }
            }
            // This replaces any uncommitted row, so CommitRow must come before the next SkipToRow
            // or that row is lost.
            currentRow = new object[bounds.ColumnCount + 1];
            currentRow[0] = row;
        }

        public void CommitRow(int row)
        {
            sink.WriteRow(currentRow);
            // Recording the committed number is what lets the next SkipToRow detect gaps.
            lastRow = row;
        }

        public void WriteCell(int row, int column, object value, string style, string type)
        {
            // Null values and columns past the row width are dropped, leaving the slot null.
            if (value == null)
            {
                return;
            }
            if (column >= currentRow.Length)
            {
                return;
            }
            if ("s".Equals(type))
            {
                // For type "s" the value must be an integer index, which is passed to styles.d;
                // int.Parse throws on other text.
                int index = int.Parse((string)value);
                currentRow[column] = styles.d(index);
            }
            else if ("str".Equals(type))
            {
                currentRow[column] = value;
            }
            else if ("b".Equals(type))
            {
                // Only the text "1" gives true.
                currentRow[column] = "1".Equals(value);
            }
            else
            {
                if (style != null)
                {
                    string format;
                    // A style's format code comes from sharedStrings and is classified once, then
                    // cached. "date" cells become a WrappedValue around a DateTime built from the
                    // serial number, parsed with the invariant culture.
                    if (formatTypes.ContainsKey(style))
                    {
                        format = formatTypes.d(style);
                    }
                    else
                    {
                        int index = int.Parse(style);
                        string formatCode = sharedStrings.d(index);
                        format = CellAddressing.ClassifyFormat(formatCode);
                        formatTypes.o(style, format);
                    }
                    if ("date".Equals(format))
                    {
                        currentRow[column] = new WrappedValue(DateConversion.ToDateTime(double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture), date1904));
                        return;
                    }
                }
                // When flags is set and ParseNumbers is true (the WriteFlags default), the text is
                // kept as given. Otherwise it is parsed as an invariant-culture double, so "3.5"
                // becomes 3.5, and text that does not parse stays a string.
                if (flags != null && flags.ParseNumbers)
                {
                    currentRow[column] = value;
                }
                else
                {
                    double number;
                    try
                    {
                        number = double.Parse((string)value, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception)
                    {
                        currentRow[column] = value;
                        return;
                    }
                    currentRow[column] = number;
                }
            }
        }

        public void WriteCellType(int column, string style)
        {
            if (bounds == null)
            {
                bounds = SheetBounds.Default;
                ApplyBounds(bounds);
            }
            // Without a style the column is typed "s", and unlike in WriteCell the classification
            // here is not cached. Default bounds are applied first so that the sink's columns
            // exist.
            string type = "s";
            if (style != null)
            {
                int index = int.Parse(style);
                string formatCode = sharedStrings.d(index);
                type = CellAddressing.ClassifyFormat(formatCode);
            }
            sink.SetColumnType(column, type);
        }

        private void LoadContext(WriterContext context)
        {
            if (context != null)
            {
                reader = context.reader;
                numberFormats = context.numberFormats;
                styles = context.styles;
                sharedStrings = context.sharedStrings;
            }
            // Only tables missing from the context are created here and get their W() call. A
            // writer given a full context shares all four.
            if (reader == null)
            {
                reader = session.CreateScalarReader();
                reader.W();
            }
            if (numberFormats == null)
            {
                numberFormats = session.CreateNumberFormatTable();
                numberFormats.W();
            }
            if (styles == null)
            {
                styles = session.CreateStyleTable();
                styles.W();
            }
            if (sharedStrings == null)
            {
                sharedStrings = session.CreateSharedStringTable();
                sharedStrings.W();
            }
            if (reader != null)
            {
                date1904 = reader.Q();
            }
            // The format cache is always new, even when the tables come from a context.
            formatTypes = new KeyValueMap<string, string>();
        }

        /// <summary>
        /// lastRow is set from StartRow minus one, so SkipToRow counts its gap from that value.
        /// </summary>
        private void ApplyBounds(SheetBounds applied)
        {
            // Every caller shown assigns the bounds field before passing it here, so applied and
            // bounds are the same object.
            if (applied != null)
            {
                sink.Initialize(bounds.StartRow, bounds.ColumnCount, bounds.FirstColumn, bounds.Padding);
                lastRow = bounds.StartRow - 1;
            }
        }

        private static class DateConversion
        {
            public static System.DateTime ToDateTime(double serial, bool date1904)
            {
                // Serials above this threshold give DateTime.MaxValue. When date1904 is set, 1462
                // is added first. Serials below 60 then move up by one, so 59 and 60 give the same
                // day.
                if (serial > 2958465.99)
                {
                    return System.DateTime.MaxValue;
                }
                if (date1904)
                {
                    serial += 1462d;
                }
                if (serial < 60d)
                {
                    serial++;
                }
                return FromSerial(serial);
            }

            public static System.DateTime FromSerial(double serial)
            {
                int millisecondsPerDay = 86400000;
                long ticksPerMillisecond = 10000L;
                long ticksPerDay = 864000000000L;
                int epochDay = 693593;
                long epochTicks = epochDay * ticksPerDay;
                // Days become milliseconds rounded half away from zero, so 1.5 gives 129600000.
                long milliseconds = (long)(serial * millisecondsPerDay + (serial >= 0d ? 0.5 : -0.5));
                if (milliseconds < 0L)
                {
                    // For negative serials, the time of day is counted forward from the day part.
                    // For example, -1.25 gives -108000000 ms; its remainder of -21600000, doubled
                    // and subtracted, leaves -64800000, the same as -0.75 days.
                    milliseconds -= milliseconds % millisecondsPerDay * 2L;
                }
                // The day offset in epochDay is added in milliseconds, and the total is turned
                // into ticks. Ticks outside DateTime's range make the constructor throw
                // ArgumentOutOfRangeException.
                milliseconds += epochTicks / ticksPerMillisecond;
                milliseconds *= ticksPerMillisecond;
                return new System.DateTime(milliseconds);
            }
        }
    }
}
