using System.Configuration;
using System.IO;

namespace gardelio.Matching
{
	/// <summary>
	/// Where imported data (DataPath) and working files (TempDataPath) go; each project uses a
	/// sub-folder of its name.
	/// </summary>
	public static class ApplicationSettings
	{
		private static string dataPath;
		private static string tempDataPath;

		public static string DataPath
		{
			get { return dataPath; }
			// Stored through NormalizePath, so the value read back uses the platform's separator.
			set { dataPath = IO.IOHelper.NormalizePath(value); }
		}

		public static string TempDataPath
		{
			get { return tempDataPath; }
			set { tempDataPath = IO.IOHelper.NormalizePath(value); }
		}

		/// <summary>
		/// Reads DataPath and TempDataPath from the program's configuration file (appSettings
		/// keys of those names); a missing one becomes Data or Temp under the common data folder.
		/// </summary>
		public static void Load()
		{
			// Only a missing key falls back to the default. An empty value is kept as it is.
			DataPath = ConfigurationManager.AppSettings["DataPath"] ?? Path.Combine(App.Paths.CommonDataPath, "Data");
			TempDataPath = ConfigurationManager.AppSettings["TempDataPath"] ?? Path.Combine(App.Paths.CommonDataPath, "Temp");
		}
	}
}
