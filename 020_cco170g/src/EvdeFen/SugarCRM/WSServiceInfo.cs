using System;

namespace EvdeFen.SugarCRM
{
	// The settings a REST operation is run with: the connection's properties by their lower-case
	// names without spaces (url, user, password, clientid, clientsecret, oauthsettingslocation,
	// logfile, timeout, ...) and what the handler adds.
	internal class WSServiceInfo : HashMap<string, string>
	{
		public WSServiceInfo() : base(StringComparer.OrdinalIgnoreCase)
		{
		}

		public void putExtraInfo(string name, string value)
		{
			// Overwrites. Names ignore case, so the lower-case keys from _setUpService also answer
			// to mixed case.
			put(name, value);
		}

		public string getExtraInfo(string name)
		{
			return get(name);
		}
	}
}
