// Command-line start of the Dynamics CRM Organization-service stand-in: DynamicsCrmStandIn.exe <port> [seed.tsv] [user] [password]
// (see OrganizationService.Load for the seed lines). It serves http://127.0.0.1:<port>/<Org>/XRMServices/2011/Organization.svc
// until the process is stopped.
using System;
using System.Threading;

namespace DynamicsCrmStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 18081;
            using (OrganizationService service = new OrganizationService(port, args.Length > 2 ? args[2] : null, args.Length > 3 ? args[3] : null))
            {
                if (args.Length > 1 && args[1].Length > 0)
                    service.Load(args[1]);
                service.Start();
                Console.WriteLine("Dynamics CRM stand-in on " + service.Url);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
