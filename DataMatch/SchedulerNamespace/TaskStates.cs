namespace DataMatch.SchedulerNamespace
{
    /// <summary>
    /// The state of a scheduled task. The job file stores it as an int, so the values keep their
    /// order.
    /// </summary>
    public enum TaskStates
    {
        initial,
        running,
        waitingForCompletion,
        /// <summary>
        /// New states go after UnKnown; inserting one earlier shifts the stored number of every
        /// state below it.
        /// </summary>
        Started,
        Scheduled,
        UnKnown
    }
}
