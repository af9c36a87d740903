using System;
using System.Globalization;
using System.IO;

namespace gardelio.Licensing
{
	/// <summary>
	/// Reads the registration file kept in the registration folder. The folder is set on an
	/// instance but kept statically, because callers read the static ExpirationDate right after
	/// setting it. Without a registration file there is no date (DateTime.MinValue).
	/// </summary>
	public class RegistrationWrapper
	{
		public const string RegistrationFileName = "registration.lic";
		private static string registrationFolder;

		public string CustomPathForRegistrationFile
		{
			get { return registrationFolder; }
			set { registrationFolder = value; }
		}

		/// <summary>
		/// The date the registration file states on its "ExpirationDate=yyyy-MM-dd" line, or
		/// DateTime.MinValue when the folder holds no such file or line.
		/// </summary>
		public static DateTime ExpirationDate
		{
			get
			{
				if (string.IsNullOrEmpty(registrationFolder))
				{
					return DateTime.MinValue;
				}
				string file = Path.Combine(IO.IOHelper.NormalizePath(registrationFolder), RegistrationFileName);
				if (!File.Exists(file))
				{
					return DateTime.MinValue;
				}
				foreach (string line in File.ReadAllLines(file))
				{
					string[] parts = line.Split(new[] { '=' }, 2);
					DateTime date;
					if (parts.Length == 2 && parts[0].Trim() == "ExpirationDate" &&
						DateTime.TryParseExact(parts[1].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
					{
						return date;
					}
				}
				return DateTime.MinValue;
			}
		}
	}
}
