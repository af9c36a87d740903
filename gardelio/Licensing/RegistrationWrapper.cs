using System;

namespace gardelio.Licensing
{
	/// <summary>
	/// A stand-in for the registration: no registration format or key is part of this build, so
	/// it always refuses. ExpirationDate is DateTime.MinValue whatever the registration folder
	/// holds. The folder is set on an instance but kept statically, as callers read the static
	/// ExpirationDate right after setting it.
	/// </summary>
	public class RegistrationWrapper
	{
		/// <summary>
		/// Static, so every instance shares one folder, and setting it on any instance changes it
		/// for all.
		/// </summary>
		private static string registrationFolder;

		public string CustomPathForRegistrationFile
		{
			get { return registrationFolder; }
			set { registrationFolder = value; }
		}

		/// <summary>
		/// The registration's expiration date: always DateTime.MinValue (no valid registration).
		/// </summary>
		public static DateTime ExpirationDate
		{
			get { return DateTime.MinValue; }
		}
	}
}
