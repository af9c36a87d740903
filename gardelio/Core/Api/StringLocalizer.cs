namespace gardelio.Core.Api
{
	public enum StringValues
	{
		NotDefined,
		NotExecutedYet,
		PreviewSettings,
		ChooseTime,
		PreviewTimeTable
	}

	/// <summary>
	/// The program's user-visible texts.
	/// </summary>
	public static class StringLocalizer
	{
		public static string GetString(StringValues value)
		{
			switch (value)
			{
				case StringValues.NotDefined:
					return "Not defined";
				case StringValues.NotExecutedYet:
					return "Not executed yet";
				case StringValues.PreviewSettings:
					return "Preview settings";
				case StringValues.ChooseTime:
					return "Choose time";
				// PreviewTimeTable and any value not listed fall here.
				default:
					return "Preview time table";
			}
		}
	}
}
