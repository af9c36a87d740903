using System;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using DmeSchedulerServer;
using DmeSchedulerServer.Enums;
using DmeSchedulerServer.Extensions;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DmeSchedulerServer.Tests
{
    [TestClass]
    public class DmeAgentServerTests
    {
        // The agent's side of a frame: 2-byte big-endian length, then UTF-16 text.
        private static void Send(Stream agent, string text)
        {
            byte[] payload = Encoding.Unicode.GetBytes(text);
            byte[] frame = new byte[payload.Length + 2];
            // The length is two bytes, high byte first, so a payload can be at most 65535 bytes. A
            // 300-byte payload is framed as 1, 44.
            frame[0] = (byte)(payload.Length / 256);
            frame[1] = (byte)(payload.Length & 255);
            Array.Copy(payload, 0, frame, 2, payload.Length);
            agent.Write(frame, 0, frame.Length);
            agent.Flush();
        }

        private static string Receive(Stream agent)
        {
            int len = agent.ReadByte() * 256 + agent.ReadByte();
            byte[] payload = new byte[len];
            int read = 0;
            while (read < len)
            {
                // Read may return fewer bytes than asked, so this loops until the whole payload
                // has arrived.
                read += agent.Read(payload, read, len - read);
            }
            return Encoding.Unicode.GetString(payload);
        }

        private static NamedPipeClientStream ConnectAgent(DmeAgentServer server)
        {
            var agent = new NamedPipeClientStream(".", AgentStringConstants.PipelineName, PipeDirection.InOut);
            // WaitForConnection blocks until a client connects, so it must start on another task
            // before Connect; called here first, the test would hang.
            Task wait = Task.Run(() => server.WaitForConnection());
            agent.Connect(5000);
            Assert.IsTrue(wait.Wait(5000), "server did not see the agent connect");
            return agent;
        }

        [TestMethod]
        public void ServerReadsAgentCommandsAndSendsCancel()
        {
            using (var server = new DmeAgentServer())
            using (var agent = ConnectAgent(server))
            {
                Send(agent, AgentCommands.CommandError + "disk full");
                Assert.AreEqual("Error - disk full", server.ProcessSingleCommand());
                Send(agent, AgentCommands.CommandWarning + "no rows");
                Assert.AreEqual("Warning - no rows", server.ProcessSingleCommand());
                Send(agent, AgentCommands.CommandInfo + "Index done");
                Assert.AreEqual("Info - Index done", server.ProcessSingleCommand());
                Send(agent, AgentCommands.CommandCancel);
                Assert.AreEqual("Cancelling...", server.ProcessSingleCommand());
                // The exit command is matched regardless of case.
                Send(agent, AgentCommands.CommandExit.ToLowerInvariant());
                Assert.AreEqual("Exiting...", server.ProcessSingleCommand());
                Send(agent, "something else");
                // Text that is no known command yields an empty string.
                Assert.AreEqual(String.Empty, server.ProcessSingleCommand());

                server.PostCancelCommand();
                Assert.AreEqual(AgentCommands.CommandCancel, Receive(agent));
            }
        }

        [TestMethod]
        public void CommandLoopRunsUntilExit()
        {
            using (var server = new DmeAgentServer())
            using (var agent = ConnectAgent(server))
            {
                Task loop = Task.Run(() => server.ProcessCommands());
                Send(agent, AgentCommands.CommandCancel);
                Send(agent, "unknown");
                // Cancel and unknown commands must not stop the loop. The 1200 ms wait only shows
                // that it is still running.
                Assert.IsFalse(loop.Wait(1200), "loop ended before exit");
                Send(agent, AgentCommands.CommandExit);
                Assert.IsTrue(loop.Wait(5000), "loop did not end on exit");
            }
        }

        [TestMethod]
        public void StagesHaveLabelsAndStatusIcons()
        {
            var stages = Enum.GetValues(typeof(StageType)).Cast<StageType>().Select(t => new ProcessStage(t)).ToList();
            Assert.AreEqual("License Manager", stages[0].Name);
            Assert.AreEqual("Generate Summary File", stages.Last().Name);
            Assert.IsTrue(stages.All(s => s.Name.Length > 0 && s.Status == StageStatus.NotStarted));
            Assert.AreEqual(stages.Count, stages.Select(s => s.Name).Distinct().Count());

            var stage = stages[0];
            var centres = Enum.GetValues(typeof(StageStatus)).Cast<StageStatus>().Select(status =>
            {
                stage.Status = status;
                using (Bitmap icon = stage.StatusImage)
                {
                    Assert.IsNotNull(icon, status.ToString());
                    // The centre pixel tells the icons apart, so every status image must be at
                    // least 9 by 9 pixels and differ there.
                    return icon.GetPixel(8, 8).ToArgb();
                }
            }).ToList();
            Assert.AreEqual(centres.Count, centres.Distinct().Count(), "each status needs its own icon");
        }
    }
}
