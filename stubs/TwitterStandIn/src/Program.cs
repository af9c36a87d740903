// Runs the Twitter stand-in on its own: TwitterStandIn.exe <port> <seed.json>. The seed file gives the
// authenticated user and the statuses and lists to keep:
// {"user":"me","statuses":[{"id":1,"user":"alice","text":"..."}],"lists":[{"id":7,"slug":"news","owner":"me","members":["alice"],"subscribers":["bob"]}]}
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TwitterStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: TwitterStandIn.exe <port> <seed.json>");
                return 2;
            }
            JObject seed = JObject.Parse(File.ReadAllText(args[1]));
            TwitterServer server = new TwitterServer(int.Parse(args[0]), (string)seed["user"] ?? "me");
            foreach (JObject status in (seed["statuses"] as JArray ?? new JArray()).Cast<JObject>())
                server.AddStatus((long)status["id"], (string)status["user"], (string)status["text"]);
            foreach (JObject list in (seed["lists"] as JArray ?? new JArray()).Cast<JObject>())
                server.AddList((long)list["id"], (string)list["slug"], (string)list["owner"],
                    list["members"].Select(m => (string)m).ToArray(), list["subscribers"].Select(m => (string)m).ToArray());
            server.Start();
            Console.WriteLine("Twitter stand-in on " + server.Url);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
