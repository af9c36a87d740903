/*
 * Declares the states a processing stage can be in and the kinds of stage; StageTypeExtensions
 * maps each kind to a label and ProcessStage pairs a kind with a status.
 */
namespace DmeSchedulerServer.Enums
{
    public enum StageStatus
    {
        NotStarted,
        InProgress,
        Success,
        Fail,
        Warning,
        Cancelled
    }

    public enum StageType
    {
        CheckRegistration,
        LoadTaskData,
        CheckIfTaskCanBeExecuted,
        LoadProject,
        ExportDataProfile,
        TransformData,
        ExportTransformedData,
        CreateMatchEngine,
        IndexData,
        MatchData,
        ProcessFinalResults,
        OverwriteResults,
        ExportMatchedData,
        ExportFormattedData,
        ExportSummaryReport,
    }
}
