/*
 * Serves one agent client over a named pipe, exchanging length-prefixed strings through a
 * StreamString wrapped around the pipe. The constructor creates the pipe and WaitForConnection
 * must run before any reading. After that, ProcessCommands loops and logs each command to the
 * console, while ProcessSingleCommand reads one frame and turns it into display text.
 * PostCancelCommand writes back over the same pipe, and Dispose closes it.
 */
using System;
using System.IO.Pipes;
using System.Threading;

namespace DmeSchedulerServer
{
    public class DmeAgentServer : IDisposable
    {
        private NamedPipeServerStream _agentPipeStream;
        private StreamString _ss;

        public DmeAgentServer()
        {
            // At most one server instance may own this pipe name; it is opened in byte mode for
            // both directions, so incoming commands and the outgoing cancel share it.
            _agentPipeStream = new NamedPipeServerStream(AgentStringConstants.PipelineName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            // One reader/writer over the pipe, so both directions use the same two-byte length
            // framing.
            _ss = new StreamString(_agentPipeStream);
        }

        
        public void WaitForConnection()
        {
            // Blocks until a client connects; ProcessCommands checks IsConnected before each read,
            // so calling it before this ends the loop at once.
            _agentPipeStream.WaitForConnection();
        }



        /// <summary>
        /// Loops until an exit command arrives or the pipe disconnects, polling every 500 ms; empty
        /// reads are skipped.
        /// </summary>
        public void ProcessCommands()
        {
            bool exit = false;
            string commandString = String.Empty;
            while (!exit && _agentPipeStream.IsConnected)
            {
                commandString = _ss.ReadString();
                // ReadString returns an empty string at end of stream, so such reads fall through
                // to the sleep without being dispatched.
                if (!String.IsNullOrEmpty(commandString))
                {
                    // Commands here must match a constant in full, ignoring case;
                    // ProcessSingleCommand instead accepts error, warning and info messages that
                    // only start with their constant.
                    if (commandString.Equals(AgentCommands.CommandExit, StringComparison.OrdinalIgnoreCase))
                    {
                        exit = true;
                        Console.WriteLine("Exiting...");
                    }
                    else if (commandString.Equals(AgentCommands.CommandCancel, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Cancelling...");
                    }
                    else if (commandString.Equals(AgentCommands.CommandError, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Error!");
                    }
                    else if (commandString.Equals(AgentCommands.CommandInfo, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Information Message...");
                    }
                    else
                    { 
                        Console.WriteLine("Unknown command was received. {0}", commandString); 
                    }
                }
                Thread.Sleep(500);
            }
        }


        /// <summary>
        /// Reads one frame and turns it into display text: exit and cancel map to fixed messages,
        /// while error, warning and info keep their text with the token swapped for a label, so the
        /// info token followed by text becomes "Info - " plus that text. An empty read or an
        /// unrecognised command gives an empty string.
        /// </summary>
        public string ProcessSingleCommand()
        {
            string commandString = String.Empty;
            commandString = _ss.ReadString();
            if (!String.IsNullOrEmpty(commandString))
            {
                if (commandString.Equals(AgentCommands.CommandExit, StringComparison.OrdinalIgnoreCase))
                {
                    return "Exiting...";
                }
                    
                if (commandString.Equals(AgentCommands.CommandCancel, StringComparison.OrdinalIgnoreCase))
                {
                    return "Cancelling...";
                }

                if (commandString.StartsWith(AgentCommands.CommandError, StringComparison.OrdinalIgnoreCase))
                {
                    // Remove error command from response
                    return commandString.Replace(AgentCommands.CommandError, "Error - " );
                }

                if (commandString.StartsWith(AgentCommands.CommandWarning, StringComparison.OrdinalIgnoreCase))
                {
                    // Remove warning command from response
                    return commandString.Replace(AgentCommands.CommandWarning, "Warning - ");
                }

                if (commandString.StartsWith(AgentCommands.CommandInfo, StringComparison.OrdinalIgnoreCase))
                {
                    // Remove info command from response
                    return commandString.Replace(AgentCommands.CommandInfo, "Info - ");
                }
                
                return String.Empty;
            }
            return String.Empty;
        }


        public Boolean IsMessageComplete()
        {
            return _agentPipeStream.IsMessageComplete;
        }



        public void PostCancelCommand()
        {
            // WriteString flushes after writing, so the cancel frame reaches the client without
            // waiting on further writes.
            _ss.WriteString(AgentCommands.CommandCancel);
        }

        #region IDisposable Members
        public void Dispose() 
        { 
            if (_agentPipeStream != null) 
            { 
                // Closing the pipe also ends _ss, which wraps the same stream.
                _agentPipeStream.Close(); 
            } 
        } 
        #endregion
    }
}
