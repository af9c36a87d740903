using System;

namespace EvdeFen.SugarCRM
{
	// Error of a SugarCRM operation: an error code and its message.
	internal class SugarcrmException : Exception
	{
		private string _code;

		public SugarcrmException(string code, string message) : base(message)
		{
			// The code is kept only here; the message alone goes to Exception.
			_code = code;
		}
	}
}
