using System;
using System.IO;

namespace gardelio.App
{
	/// <summary>
	/// The program's common folders, all under the common data folder.
	/// </summary>
	public static class Paths
	{
		private static string commonDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "gardelio");

		public static string CommonDataPath
		{
			get { return commonDataPath; }
		}

		public static void SetCommonDataPath(string path)
		{
			// All folder paths below are built from this value on each read, so they follow a
			// change made here.
			commonDataPath = IO.IOHelper.NormalizePath(path);
		}

		/// <summary>
		/// Folder of the scheduler's job list.
		/// </summary>
		public static string SchgardeliodTasks
		{
			// This is computed on each read, so it follows SetCommonDataPath.
			get { return Path.Combine(commonDataPath, "ScheduledTasks"); }
		}
	}
}
