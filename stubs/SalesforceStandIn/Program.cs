// Starts the Salesforce stand-in: SalesforceStandIn.exe <port> [seed file of "Object<TAB>Field=Value<TAB>..." lines].
// Log in at http://127.0.0.1:<port>/services/Soap/c/40.0 as user@example.com with password "secret".
using System;
using System.Threading;

namespace SalesforceStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: SalesforceStandIn <port> [seed file]");
				return 2;
			}
			using (SalesforceServer server = new SalesforceServer(port))
			{
				if (args.Length > 1)
					server.Load(args[1]);
				server.Start();
				Console.WriteLine("Salesforce stand-in listening; LoginURL=" + server.LoginUrl);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
