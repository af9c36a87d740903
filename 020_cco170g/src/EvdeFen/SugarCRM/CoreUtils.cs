using System;
using System.Globalization;
using EvdeFen.Internal.System;

namespace EvdeFen.SugarCRM
{
	// Text and conversion helpers of the operation handlers.
	internal static class CoreUtils
	{
		// Records the operation's name in the service info (kept if one is there, unless overwrite).
		public static void AddOperationString(string operation, WSServiceInfo serviceInfo, bool overwrite)
		{
			// With overwrite false, an "operation" value already there is kept, such as one copied
			// from a connection property of that name.
			if (overwrite || serviceInfo.getExtraInfo("operation") == null)
			{
				serviceInfo.putExtraInfo("operation", operation);
			}
		}

		public static bool IsNullOrWhiteSpace(string value)
		{
			return string.IsNullOrWhiteSpace(value);
		}

		public static string JSONEscape(string value, bool quote)
		{
			return Ao.yj(value, quote);
		}

		public static string JSONUnescape(string value)
		{
			return Ao.fn(value);
		}

		public static string Format(string format, params object[] args)
		{
			// Invariant culture, so 1.5 is never written as "1,5".
			return string.Format(CultureInfo.InvariantCulture, format, args);
		}

		public static bool ConvertObjectToBool(object value, bool defaultValue)
		{
			// A real bool is returned as is; anything else is judged by its text.
			if (value is bool)
			{
				return (bool)value;
			}
			return Ao.yp(value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture), defaultValue);
		}

		public static int ConvertObjectToInt(object value, int defaultValue)
		{
			int result;
			// Null, non-integer text such as "12.5", or a value beyond int range gives
			// defaultValue.
			return value != null && int.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}
	}

	internal static class CommonUtils
	{
		public static string GetStackTraceAsString(Exception e)
		{
			return Ao.CK(e);
		}
	}

	internal static class ConvertUtils
	{
		public static string ConvertIntToString(int value)
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
