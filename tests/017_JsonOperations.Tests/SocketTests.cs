using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace JsonOperations.Tests
{
    [TestClass]
    public class SocketTests
    {
        private sealed class Client : TcpSocketConnection
        {
            public readonly MemoryStream Got = new MemoryStream();
            public readonly ManualResetEvent Received = new ManualResetEvent(false);

            public Client(ConnectionContext host) : base(host, null, null) { }

            public override void OnReceived(byte[] data, bool complete)
            {
                lock (Got) Got.Write(data, 0, data.Length);
                Received.Set();
            }
        }

        [TestMethod]
        public void TcpConnectionSendsAndReceivesOnLoopback()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var host = new ConnectionContext();
                var client = new Client(host);
                client.SetRemoteHost("127.0.0.1");
                client.SetRemotePort(((IPEndPoint)listener.LocalEndpoint).Port);
                client.Shutdown(true, true);
                using (var server = listener.AcceptTcpClient())
                {
                    client.SendAll(Encoding.ASCII.GetBytes("hello"));
                    var buffer = new byte[5];
                    int read = 0;
                    var stream = server.GetStream();
                    while (read < 5)
                        read += stream.Read(buffer, read, 5 - read);
                    Assert.AreEqual("hello", Encoding.ASCII.GetString(buffer));
                    stream.Write(Encoding.ASCII.GetBytes("world"), 0, 5);
                    Assert.IsTrue(client.Received.WaitOne(5000));
                    Thread.Sleep(50);
                    Assert.AreEqual("world", Encoding.ASCII.GetString(client.Got.ToArray()));
                    Assert.AreEqual("hello", Encoding.ASCII.GetString(host.Sent.ToArray()));
                }
                client.Shutdown(false, false);
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
