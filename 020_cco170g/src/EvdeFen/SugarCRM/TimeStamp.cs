using System;
using System.Globalization;

namespace EvdeFen.SugarCRM
{
	// A date and time read from query text and written in the form SugarCRM takes.
	internal class TimeStamp
	{
		private DateTimeOffset _value;

		private TimeStamp(DateTimeOffset value)
		{
			_value = value;
		}

		// Reads the text in any invariant date form; with exact only as "yyyy-MM-dd'T'HH:mm:sszzz";
		// a time without offset is taken as UTC when assumeUniversal, else as local time.
		public static TimeStamp ParseTimeStamp(string value, bool exact, bool assumeUniversal)
		{
			// Bad text throws FormatException and null text throws ArgumentNullException. With
			// exact, the offset must be written out, as in +02:00.
			DateTimeStyles styles = assumeUniversal ? DateTimeStyles.AssumeUniversal : DateTimeStyles.AssumeLocal;
			DateTimeOffset parsed = exact
				? DateTimeOffset.ParseExact(value, "yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture, styles)
				: DateTimeOffset.Parse(value, CultureInfo.InvariantCulture, styles);
			return new TimeStamp(parsed);
		}

		// The time in the format given ("" is "yyyy-MM-dd'T'HH:mm:sszzz"), in local time if asked.
		public string getDate(string format, bool local)
		{
			// ToLocalTime uses this machine's time zone, so the same value is written differently
			// on another host.
			DateTimeOffset value = local ? _value.ToLocalTime() : _value;
			return value.ToString(string.IsNullOrEmpty(format) ? "yyyy-MM-dd'T'HH:mm:sszzz" : format, CultureInfo.InvariantCulture);
		}
	}
}
