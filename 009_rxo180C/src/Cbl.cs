/*
 * Holds two static lookup tables filled once by the static constructor. l maps built-in number
 * format ids to their format codes, and M maps format codes to category names such as "Number",
 * "Currency", "Date&Time", "Fraction" and "Text". E returns the code for an id, or null for ids l
 * does not hold. Chained, id "14" gives "m/d/yyyy", which M files under "Date&Time".
 */
namespace rxo180C
{
  internal sealed class Cbl
  {
    /// <summary>
    /// Keys are id strings, so callers look up "14", not the number 14.
    /// </summary>
    public static NCD<string, string> l;

    /// <summary>
    /// Keys are format code text. A code matches only if it is written exactly the same, with the
    /// same backslashes and "&amp;quot;" sequences.
    /// </summary>
    public static NCD<string, string> M;

    static Cbl()
    {
      Cbl.l = new NCD<string, string>();
      Cbl.M = new NCD<string, string>();
      // l is filled before M; neither loader reads the other table.
      Cbl.LoadBuiltInFormats();
      Cbl.LoadFormatCategories();
    }

    private static void LoadBuiltInFormats()
    {
      // Clear leaves no earlier entries in the table if the loader runs again.
      Cbl.l.Clear();
      // Id "0" maps to the empty code, which M lists as "General".
      Cbl.l.o("0", "");
      Cbl.l.o("1", "0");
      Cbl.l.o("2", "0.00");
      Cbl.l.o("3", "#,##0");
      Cbl.l.o("4", "#,##0.00");
      // Ids are not contiguous: 5 to 8, 23 to 30, 32 to 36 and 41 to 44 are absent, so E returns
      // null for them.
      Cbl.l.o("9", "0%");
      Cbl.l.o("10", "0.00%");
      Cbl.l.o("11", "0.00E+00");
      Cbl.l.o("12", "# ?/?");
      Cbl.l.o("13", "# ??/??");
      Cbl.l.o("14", "m/d/yyyy");
      Cbl.l.o("15", "d-mmm-yy");
      Cbl.l.o("16", "d-mmm");
      Cbl.l.o("17", "mmm-yy");
      Cbl.l.o("18", "h:mm AM/PM");
      Cbl.l.o("19", "h:mm:ss AM/PM");
      Cbl.l.o("20", "h:mm");
      Cbl.l.o("21", "h:mm:ss");
      Cbl.l.o("22", "m/d/yyyy h:mm");
      Cbl.l.o("31", "yyyy/m/d");
      Cbl.l.o("37", "#,##0_);(#,##0)");
      Cbl.l.o("38", "#,##0_);[Red](#,##0)");
      Cbl.l.o("39", "#,##0.00_);(#,##0.00)");
      Cbl.l.o("40", "#,##0.00_);[Red](#,##0.00)");
      Cbl.l.o("45", "mm:ss");
      Cbl.l.o("46", "[h]:mm:ss");
      Cbl.l.o("47", "mm:ss.0");
      Cbl.l.o("48", "##0.0E+0");
      // "@" is the code that M files under "Text".
      Cbl.l.o("49", "@");
    }

    private static void LoadFormatCategories()
    {
      Cbl.M.Clear();
      // Both the empty code and "0" count as "General".
      Cbl.M.o("", "General");
      Cbl.M.o("0", "General");
      Cbl.M.o("0.00%", "Percentage");
      Cbl.M.o("0.00E+00", "Scientific");
      Cbl.M.o("# ?/?", "Fraction");
      Cbl.M.o("# ??/??", "Fraction");
      // Only codes listed here are categorised; a date code written another way, such as
      // "dd/mm/yyyy", has no entry.
      Cbl.M.o("m/d/yyyy", "Date&Time");
      Cbl.M.o("d-mmm-yy", "Date&Time");
      Cbl.M.o("d-mmm", "Date&Time");
      Cbl.M.o("yyyy/m/d", "Date&Time");
      Cbl.M.o("0.00;[Red]0.00", "Number");
      // C# "\\" puts one backslash in the key, so the key holds the escaped form as it appears in
      // a format code.
      Cbl.M.o("0.00_);\\(0.00\\)", "Number");
      Cbl.M.o("0.00_);[Red]\\(0.00\\)", "Number");
      Cbl.M.o("#,##0.00;[Red]#,##0.00", "Number");
      // These keys hold "&quot;" as literal text, so they match only codes in which the quotes
      // were left in that encoded form.
      Cbl.M.o("&quot;$&quot;#,##0.00", "Currency");
      Cbl.M.o("&quot;$&quot;#,##0.00;[Red]&quot;$&quot;#,##0.00", "Currency");
      Cbl.M.o("mmm-yy", "Date&Time");
      Cbl.M.o("[$-F800]dddd\\,\\ mmmm\\ dd\\,\\ yyyy", "Date&Time");
      Cbl.M.o("m/d;@", "Date&Time");
      Cbl.M.o("m/d/yy;@", "Date&Time");
      Cbl.M.o("mm/dd/yy;@", "Date&Time");
      Cbl.M.o("[$-409]d\\-mmm;@", "Date&Time");
      Cbl.M.o("[$-409]d\\-mmm\\-yy;@", "Date&Time");
      Cbl.M.o("[$-409]mmm\\-yy;@", "Date&Time");
      Cbl.M.o("[$-409]mmmm\\-yy;@", "Date&Time");
      Cbl.M.o("[$-409]mmmm\\ d\\,\\ yyyy;@", "Date&Time");
      Cbl.M.o("[$-409]m/d/yy\\ h:mm\\ AM/PM;@", "Date&Time");
      Cbl.M.o("h:mm AM/PM", "Date&Time");
      Cbl.M.o("h:mm:ss AM/PM", "Date&Time");
      Cbl.M.o("h:mm", "Date&Time");
      Cbl.M.o("m/d/yy\\ h:mm;@", "Date&Time");
      Cbl.M.o("[$-409]mmmmm;@", "Date&Time");
      Cbl.M.o("[$-409]mmmmm\\-yy;@", "Date&Time");
      Cbl.M.o("[$-409]d\\-mmm\\-yy;@", "Date&Time");
      Cbl.M.o("m/d/yyyy;@", "Date&Time");
      Cbl.M.o("yyyy/m/d;@", "Date&Time");
      Cbl.M.o("[$-409]d\\-mmm\\-yyyy;@", "Date&Time");
      Cbl.M.o("[$-F400]h:mm:ss\\ AM/PM", "Date&Time");
      Cbl.M.o("h:mm;@", "Date&Time");
      Cbl.M.o("[$-409]h:mm\\ AM/PM;@", "Date&Time");
      Cbl.M.o("h:mm:ss;@", "Date&Time");
      Cbl.M.o("[$-409]h:mm:ss\\ AM/PM;@", "Date&Time");
      Cbl.M.o("mm:ss.0;@", "Date&Time");
      Cbl.M.o("[h]:mm:ss;@", "Date&Time");
      Cbl.M.o("[$-40C]d\\-mmm;@", "Date&Time");
      Cbl.M.o("#\\ ???/???", "Fraction");
      Cbl.M.o("#\\ ?/2", "Fraction");
      Cbl.M.o("#\\ ?/4", "Fraction");
      Cbl.M.o("#\\ ?/8", "Fraction");
      Cbl.M.o("#\\ ??/16", "Fraction");
      Cbl.M.o("#\\ ?/10", "Fraction");
      Cbl.M.o("#\\ ??/100", "Fraction");
      // Fixed-digit patterns such as "00000" and "000\\-00\\-0000" are filed under "Special".
      Cbl.M.o("00000", "Special");
      Cbl.M.o("0.00", "Number");
      Cbl.M.o("00000\\-0000", "Special");
      Cbl.M.o("[&lt;=9999999]###\\-####;\\(###\\)\\ ###\\-####", "Special");
      Cbl.M.o("000\\-00\\-0000", "Special");
      Cbl.M.o("h:mm:ss", "Date&Time");
      Cbl.M.o("m/d/yyyy h:mm", "Date&Time");
      Cbl.M.o("#,##0", "Number");
      Cbl.M.o("#,##0_);(#,##0)", "Number");
      Cbl.M.o("#,##0_);[Red](#,##0)", "Number");
      Cbl.M.o("#,##0.00_);(#,##0.00)", "Number");
      Cbl.M.o("#,##0.00", "Number");
      Cbl.M.o("#,##0.00_);[Red](#,##0.00)", "Number");
      Cbl.M.o("_(* #,##0_);_(* \\(#,##0\\);_(* &quot;-&quot;_);_(@_)", "Number");
      Cbl.M.o("_(&quot;$&quot;* #,##0_);_(&quot;$&quot;* \\(#,##0\\);_(&quot;$&quot;* &quot;-&quot;_);_(@_)", "Currency");
      Cbl.M.o("_(* #,##0.00_);_(* \\(#,##0.00\\);_(* &quot;-&quot;??_);_(@_)", "Number");
      Cbl.M.o("_(&quot;$&quot;* #,##0.00_);_(&quot;$&quot;* \\(#,##0.00\\);_(&quot;$&quot;* &quot;-&quot;??_);_(@_)", "Currency");
      Cbl.M.o("mm:ss", "Date&Time");
      Cbl.M.o("[h]:mm:ss", "Date&Time");
      Cbl.M.o("mm:ss.0", "Date&Time");
      Cbl.M.o("##0.0E+0", "Scientific");
      Cbl.M.o("@", "Text");
      Cbl.M.o("&quot;$&quot;#,##0_);\\(&quot;$&quot;#,##0\\)", "Currency");
      Cbl.M.o("&quot;$&quot;#,##0_);[Red]\\(&quot;$&quot;#,##0\\)", "Currency");
      Cbl.M.o("&quot;$&quot;#,##0.00_);\\(&quot;$&quot;#,##0.00\\)", "Currency");
      Cbl.M.o("&quot;$&quot;#,##0.00_);[Red]\\(&quot;$&quot;#,##0.00\\)", "Currency");
      Cbl.M.o("&quot;¥&quot;#,##0.00", "Currency");
      Cbl.M.o("0%", "Percentage");
      Cbl.M.o("[$-409]dd\\-mmm\\-yy;@", "Date&Time");
      Cbl.M.o("0.0000", "Number");
      Cbl.M.o("0.0", "Number");
      Cbl.M.o("0.000", "Number");
      Cbl.M.o("0.00000", "Number");
      Cbl.M.o("0.000000", "Number");
      Cbl.M.o("0.0000000", "Number");
      Cbl.M.o("0.00000000", "Number");
      Cbl.M.o("&quot;$&quot;#,##0.00;\\-&quot;$&quot;#,##0.00", "Currency");
      Cbl.M.o("\\$#,##0_);\\(\\$#,##0\\)", "Currency");
      Cbl.M.o("\\$#,##0_);[Red]\\(\\$#,##0\\)", "Currency");
      Cbl.M.o("\\$#,##0.00_);[Red]\\(\\$#,##0.00\\)", "Currency");
      Cbl.M.o("#,##0_-\\ &quot;\\&quot;;#,##0\\-\\ &quot;\\&quot;", "Currency");
      Cbl.M.o("#,##0_-\\ &quot;\\&quot;;[Red]#,##0\\-\\ &quot;\\&quot;", "Currency");
      Cbl.M.o("#,##0.00_-\\ &quot;\\&quot;;#,##0.00\\-\\ &quot;\\&quot;", "Currency");
      Cbl.M.o("#,##0.00_-\\ &quot;\\&quot;;[Red]#,##0.00\\-\\ &quot;\\&quot;", "Currency");
      Cbl.M.o("###.#", "Number");
    }

    /// <summary>
    /// Guarded by ContainsKey, so an id l does not hold gives null instead of a failed lookup.
    /// </summary>
    public static string E(string id)
    {
      string format;
      bool missing = !Cbl.l.ContainsKey((object)id);
      if (!missing)
      {
        format = Cbl.l.w(id);
      }
      else
      {
        format = (string)null;
      }
      return format;
    }
  }
}
