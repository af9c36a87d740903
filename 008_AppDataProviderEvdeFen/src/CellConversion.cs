namespace App.DataProvider.EvdeFen {
using System;
using System.Globalization;

internal class CellConversion
{
    /// <summary>
    /// Literal error texts a cell can hold; IsErrorValue compares against these exactly, with case
    /// significant.
    /// </summary>
    public static string[] ErrorValues = new string[] {
        "#DIV/0!", "#N/A", "#NAME?", "#NULL!", "#NUM!", "#REF!", "#VALUE!", "#CIRCULARREF!"
    };

    private const int StringCellType = 0;
    private const int NumericCellType = 1;
    private const int BooleanCellType = 2;
    private const int ErrorCellType = 3;
    private const int FormulaCellType = 4;
    private const int DateCellType = 6;

    /// <summary>
    /// Output pattern for datetime cells in FormatValue, for example 2020-01-02T03:04:05.0.
    /// </summary>
    static DateFormat dateFormat = new DateFormat("yyyy-MM-dd'T'HH:mm:ss.S");

    public static int ColumnNameToIndex(string name)
    {
		Int32 col=0;
        int j = 0;

        // get the letter values first
        while (j < name.Length) {
            // Letters are bijective base 26 and uppercase only: "A" gives 1, "AC" gives 1*26+3=29,
            // and the decrement below makes it zero-based, so 28.
            col = (col * 26) + name[j] - 65 + 1;
            ++j;
        }
        --col;

		return col;
    }

    public static string IndexToColumnName( int i)
    {
		SqlTextBuilder sb = new SqlTextBuilder();
        // Shifts to one-based so that 0 gives "A" and 25 gives "Z"; a remainder of 0 stands for
        // 'Z' and takes a full 26 off before dividing, so 26 gives "AA".
        i++;
        while (i > 0) {
            int rem = i % 26;
            rem = (rem == 0) ? 26 : rem;
            i = (i - rem) / 26;
            // Digits come out least significant first, so each one is inserted at the front.
            sb.d(0, ((char)(65 + rem - 1)).ToString());
        }
        return sb.ToString();
    }

    /// <summary> Converts a string reference like "AC12" into a number pair where
	/// the lower 32 bits represent the column and zero based. The upper 32
	/// bits represent the row. If the row is not specified then it will be
	/// set to -1.
	/// </summary>
	public static long ParseCellReference(String str)
	{
		int col = 0, row = 0;

		int i, j=0;

        // get the letter values first
		while (j < str.Length) {
			i = (int) str[j];
            if (i >= 97 && i <= 122) {
			    col = ((col * 26) + i - 97 + 1);
            } else if (i >= 65 && i <= 90) {
			    col = ((col * 26) + i - 65 + 1);
            } else {
                // The letter part ends at the first non-letter; after it every non-digit character
                // is ignored.
                break;
            }
			++j;
		}
		--(col);

        // now grab the numeric part
		while (j < str.Length) {
			i = (int)str[j++];
			if (i >= 48 && i <= 57) {
				row = (row * 10 + i - 48);
			}
		}
		// Both parts become zero-based; a reference with no digits yields row -1 and no letters
		// yields column -1.
		--(row);
        // Packs the row into the high 32 bits and the column into the low 32: "AC12" gives row 11,
        // column 28, or (11L<<32)|28.
        long l = ((long)row & 0xFFFFFFFFL) << 32 | ((long)col & 0xFFFFFFFFL);
		return l;
	}

    public static DateTime FromOADate(double d, bool bIs1904)
    {
		// Serial values past the largest date the conversion can represent return
		// DateTime.MaxValue instead of throwing.
		if (d > 2958465.99999998D)
		{
			return DateTime.MaxValue;
		}

		if (bIs1904)
		{
			// number of days between the excel date 1/1/1970 and 1/1/1904
			d += 1462;
		}

		// Serials under 60 move forward one day because serial 60 is the 1900 leap day that does
		// not exist; from 61 on the 1899-12-30 base already lines up.
		if (d < 60) {
			d++;
		}
        return SerialToDateTime( d);
    }

    /// <summary> Attempt to parse the value as an invariant number.
    /// </summary>
    public static bool TryParseNumber(String val, double[] result)
    {
        // Parsing uses the invariant culture so "1.5" reads the same whatever the thread culture;
        // the result goes out through result[0].
        bool success = double.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out result[0]);
        return success;
    }

    /// <summary>
    /// This method converts Excel (Variant) date to .NET DateTime.
    /// The implementation works on any number including negatives.
    /// </summary>
    ///
    /// <param name="value"> Excel date to convert. </param>
    ///
    /// <exception cref="ArgumentOutOfRangeException">
    /// Thrown when parameter "value" is too large to
    /// fit in range of .NET DateTime.
    /// </exception>
    ///
    /// <returns> DateTime object with corresponding time. </returns>
    public static DateTime SerialToDateTime(double value)
    {
        const Int32 c = 86400000; //millis in a day
        Int64 tickScale = 10000;
    	Int64 dticksInADay = 864000000000;
    	// Days from 0001-01-01 to 1899-12-30, the serial-zero base, so serial 1.5 is 1899-12-31
    	// 12:00.
    	Int32 lDays = 693593;
        Int64 lTicks = lDays * dticksInADay;

        // Rounds to the nearest millisecond, away from zero for negatives.
        Int64 millis = (Int64) ((value * c) + ((value >= 0 ? .5 : -.5)));
        if (millis < 0) {
            // For negative serials the time-of-day part counts forward from the day, so -1.25 is
            // 1899-12-28 18:00 and not 1899-12-28 06:00.
            millis -= millis % c * 2;
        }

        millis += lTicks / tickScale;
        // DateTime ticks are 100 ns, so milliseconds are scaled by 10000.
        millis *= tickScale;
        return new DateTime(millis);
    }

	public static string MapTypeName(string dataType)
	{
		// An empty or unset type and any unrecognised code map to "string".
		if(
			StringUtil.fx (dataType))
		{
			return "string";
		}
		else if(dataType.Equals("date")) {
			return "datetime";
		}
		else if(dataType.Equals("n")) {
			return "double";
		}
		else if(dataType.Equals("b"))
			return "bool";
		else if(dataType.Equals("e"))
			return "string";
		return "string";
	}
	public static String  TypeNameFromCode(int cellType,bool isConsiderDateStyle)
	{
		switch (cellType)
		{
			case StringCellType:
                return "string";
			case NumericCellType:
				// A numeric cell is reported as datetime only when the caller says a date style
				// applies.
				if(isConsiderDateStyle)
					return "datetime";
				else
				    return "double";
			case BooleanCellType:
				return "bool";
			case ErrorCellType:
				return "string";
			case FormulaCellType:
				return "string";
            case DateCellType:
				return "datetime";
			default:
                return "string";
		}
    }

    /// <summary>
    /// Both "double" and "datetime" share the numeric code, so the datetime distinction has to
    /// travel separately through isConsiderDateStyle.
    /// </summary>
    public static int GetCellTypeCode(string ct) {
		if (StringUtil.fx(ct)) {
			return StringCellType;
		}
		else if(StringUtil.lu(ct, "double") ||
        	    StringUtil.lu(ct, "datetime"))
		{
			return NumericCellType;
		}
		else if(StringUtil.lu(ct, "bool"))
		{
			return BooleanCellType;
		}
		else
		{
			return StringCellType;
		}
	}

	public static System.String FormatNumber(System.String v,System.Globalization.CultureInfo ci)
	{
		double[] xresult = new double[1];
        if (TryParseNumber(v, xresult))
        {
            // The value is parsed in the invariant culture and written out in the target culture,
            // so "1.5" can come out as "1,5".
            return xresult[0].ToString(ci.NumberFormat);
        }
        return v;
	}

    public static String FormatValue(String v, String ct, bool considerDateStyle,CultureInfo ci)
    {
        if(StringUtil.lu( ct, "double"))
        {
			double[] result = new double[1];
			if(TryParseNumber(v,result))
				return result[0].ToString(ci.NumberFormat);
        } else if(StringUtil.lu( ct, "bool"))
        {
            // Only the exact text "0" is false; any other text, including an empty one, reads as
            // TRUE.
            if (v.Equals("0"))
                return "FALSE";
            else
                return "TRUE";
        } else if(StringUtil.lu(ct, "datetime"))
        {
			double[] result = new double[1];
            if (TryParseNumber(v, result))
            {
				// The flag goes to FromOADate as its 1904 switch, so it decides the date base here
				// and not whether the value counts as a date.
				DateTime date = FromOADate(result[0], considerDateStyle);
                return dateFormat.B(date);
            }
        }
        return v;
    }


	/// <summary>
	/// 	Check if the value contains the specified Excel error code.
	/// </summary>
    public static bool IsErrorValue(string value, string eValue)
	{
		if(!StringUtil.fx(value))
		{
			foreach(String val in ErrorValues)
			{
				if(val.Equals(eValue) && val.Equals(value))
				{
					return true;
				}
			}
		}
		return false;
	}


    /// <summary>
    /// If the source value is empty, it returns the target value 
    /// else returns the source value with its unset parts taken from the target value.
    /// </summary>
    public static uCB MergeDimensions(uCB sValue, uCB tValue)
    {
        // When the source is empty the target object itself is returned; otherwise each negative
        // (unset) bound is filled from the target.
        if (sValue.B())
        {
            sValue = tValue;
        }
        else
        {
            if (sValue.day < 0)
                sValue.day = tValue.day;

            if (sValue.x < 0)
                sValue.x = tValue.x;

            if (sValue.F < 0)
                sValue.F = tValue.F;

            if (sValue.S < 0)
                sValue.S = tValue.S;
        }
        return sValue;
    }
}
}
