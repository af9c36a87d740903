namespace DmeSchedulerServer
{
    /// <summary>
    /// Commands exchanged over the agent pipe; exit and cancel are sent alone, while error, warning
    /// and info are prefixes followed by the message text.
    /// </summary>
    public static class AgentCommands
    {
        public const string CommandExit = "EXIT";
        public const string CommandCancel = "CANCEL";
        /// <summary>
        /// These prefixes carry their colon, and TaskAgent appends the stage name right after it,
        /// as in "ERROR:&lt;stage&gt;: &lt;message&gt;".
        /// </summary>
        public const string CommandError = "ERROR:";
        public const string CommandWarning = "WARNING:";
        public const string CommandInfo = "INFO:";
    }
}
