using System.IO;

namespace gardelio.IO
{
	public static class IOHelper
	{
		/// <summary>
		/// Deletes every file under the folder and its sub-folders; the folders stay.
		/// </summary>
		public static void RemoveAllFiles(string folder)
		{
			folder = NormalizePath(folder);
			if (!Directory.Exists(folder))
			{
				return;
			}
			// Files in every sub-folder are deleted. A read-only or open file makes File.Delete
			// throw, which stops the loop.
			foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
			{
				File.Delete(file);
			}
		}

		/// <summary>
		/// Callers write Windows folders ("D:\Data\"); elsewhere the backslashes become the
		/// platform's separator.
		/// </summary>
		public static string NormalizePath(string path)
		{
			if (path == null || Path.DirectorySeparatorChar == '\\')
			{
				return path;
			}
			return path.Replace('\\', Path.DirectorySeparatorChar);
		}
	}
}
