namespace DmeSchedulerServer
{
    /// <summary>
    /// Names shared by the server and the agent ends of the pipe.
    /// </summary>
    public static class AgentStringConstants
    {
        /// <summary>
        /// Both ends must use this name; the agent connects on the local machine only.
        /// </summary>
        public const string PipelineName = "DmeAgentPipe";
    }
}
