/*
 * Holds the state and helpers that the Facebook operations share. Request caches the caller's
 * input, and the static schema strings are fragments that operations paste into their
 * GetDescription text. GetRequiredInput enforces mandatory inputs, ToUnixTimestamp normalizes date
 * inputs, and AddResult adds to the private ResultRows list.
 */
using System;


namespace FacebookConnector {
using EvdeFen.Sql;

// Base operation methods shared by all services
 internal class FacebookOperationBase : IOperationHandler
{
	protected internal ParamSource Request;
	protected internal static string AuthSchema = "<input name='AccessToken' desc='The OAUTH access token. If empty will use default token.' /><input name='Version' desc='The Graph API version to use.' default='2.2' />";

	protected internal static string DateRangeSchema = "<input name='Fromdatetime'   desc='A datetime representing the earliest date to start the search from. This can alternatively be input as a Unix Timestamp.' /><input name='ToDateTime'     desc='A datetime representing the latest date to search up until. This can alternatively be input as a Unix Timestamp.' />";
	protected internal static string LocationSchema = "<input name='Location'       desc='Location of the place to search for. May be used instead of a latitude and longitude.' /><input name='Latitude'       desc='Latitude of the place to search for.' /><input name='Longitude'      desc='Longitude of the place to search for.' /><input name='Distance'       desc='Distance to search from the location, units are in meters.' />";

	/// <summary>
	/// Int32.Parse is used only as a check, and its value is thrown away. Text it accepts, such as
	/// "1420070400", comes back unchanged. Anything it rejects goes to the TokenBuffer conversion,
	/// whose result is returned as a string: this includes null, text dates and numbers beyond the
	/// Int32 range such as "99999999999".
	/// </summary>
	public string ToUnixTimestamp(string value)
	{
		string result;

		try
		{
			// clean it by just converting it to an integer
			Int32.Parse(value);
			result = value;
		} catch( System.Exception) {
		  // otherwise do a LiteralDate conversion
		  result = "" + TokenBuffer.p(value, false, true).yf();
		}

		return result;
	}

	public string ReadConfigString(TokenBuffer config, string name)
	{

		TokenBuffer entry = config.h(name, false, true);
		string text = entry.P("");

		return text;
	}


	/// <summary>
	/// The input is read once for the check and again for the return value. When the check fails, a
	/// localized CoreException naming the input is thrown and nothing is returned.
	/// </summary>
	public string GetRequiredInput(string name, ParamSource input)
	{
		string value;

		// Check for that element
		if(StringUtil.wb(input.eo(name)))
			throw LocalizedMessages.CreateException("CoreException", "The input {0} is required for this operation.", new object[] { name });
		else
			value = input.eo(name);

		return value;
	}

	private RowList<EntityRecord> ResultRows = new RowList<EntityRecord>();

	public void AddResult(ParamSource input)
	{
	   ResultRows.Add(input.eu());
	}

	public void ReceiveRows(ValueList<EntityRecord> rows)
	{

	}
}

}
