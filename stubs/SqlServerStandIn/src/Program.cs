// Stand-in for SQL Server: no SQL Server runs on these machines, so this program listens on
// 127.0.0.1, speaks the part of TDS that System.Data.SqlClient (Mono) uses, and runs the
// statements on a SQLite database file.
using System;
using System.Threading;

namespace SqlServerStandIn
{
	/// <summary>
	/// Stand-in for SQL Server. Usage: SqlServerStandIn.exe --port 14330 --db /tmp/x.db [--user sa] [--password standin]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 14330;
			string db = "standin.db";
			string user = "sa";
			string password = "standin";
			for (int i = 0; i + 1 < args.Length; i++)
			{
				if (args[i] == "--port")
				{
					port = int.Parse(args[++i]);
				}
				else if (args[i] == "--db")
				{
					db = args[++i];
				}
				else if (args[i] == "--user")
				{
					user = args[++i];
				}
				else if (args[i] == "--password")
				{
					password = args[++i];
				}
			}
			TdsServer server = new TdsServer(port, db, user, password);
			server.Start();
			Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + server.Port + ", database " + db);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
