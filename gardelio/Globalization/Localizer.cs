namespace gardelio.Globalization
{
	public static class Localizer
	{
		/// <summary>
		/// Messages for project tasks, in English only.
		/// </summary>
		public static class ProjectTask
		{
			public static string ProjectFileNameNotDefinedText
			{
				get { return "The project file name is not defined."; }
			}

			public static string OutputFormatNotDefinedText
			{
				get { return "The output format is not defined."; }
			}
		}
	}
}
