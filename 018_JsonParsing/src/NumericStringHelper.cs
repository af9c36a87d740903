using System.Globalization;

namespace JsonParsing {    /// <summary>
    /// Reads numbers written as text.
    /// </summary>
    internal sealed class NumericStringHelper {
        public static NumericStringHelper C = new NumericStringHelper();

        /// <summary>
        /// Parses the text in the invariant culture. Text longer than maxLength characters is
        /// refused; typeCode is the System.TypeCode wanted.
        /// </summary>
        public double D(string text, int typeCode, int maxLength) {
            // Null or over-long text is refused before parsing; white space counts toward
            // maxLength because Trim comes later.
            if (text == null || text.Length > maxLength)
                throw new ParseException("'" + text + "' is invalid value for type '" + (System.TypeCode)typeCode + "'.");
            // The Float style accepts a sign, a decimal point and an exponent, but not thousands
            // separators.
            return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }}
