// Starts the HBase REST stand-in: HBaseRestStandIn.exe <port> [seed file of "table<TAB>rowkey<TAB>family:qualifier<TAB>value" lines].
using System;
using System.Threading;

namespace HBaseRestStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port))
			{
				Console.Error.WriteLine("usage: HBaseRestStandIn <port> [seed file]");
				return 2;
			}
			using (HBaseRestServer server = new HBaseRestServer(port))
			{
				if (args.Length > 1)
					server.Load(args[1]);
				server.Start();
				Console.WriteLine("HBase REST stand-in listening on http://127.0.0.1:" + port + "/");
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}
	}
}
