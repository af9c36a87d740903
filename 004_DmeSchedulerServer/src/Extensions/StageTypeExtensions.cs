/*
 * Maps each StageType to the label shown for it, as an extension method so callers can write
 * stageType.GetStageNameByType(). ProcessStage calls it once in its constructor to fix a stage's
 * name.
 */
using System;
using DmeSchedulerServer.Enums;

namespace DmeSchedulerServer.Extensions
{
    public static class StageTypeExtensions
    {
        public static string GetStageNameByType(this StageType stageType)
        {
            switch (stageType) 
            {
                case StageType.CheckRegistration : return "License Manager";
                case StageType.LoadTaskData : return "Load Task Data";
                case StageType.CheckIfTaskCanBeExecuted : return "Connectivity check";
                case StageType.LoadProject : return "Load Project and Configuration";
                case StageType.ExportDataProfile : return "Profile Input Files";
                case StageType.TransformData : return "Pre-process Data";
                case StageType.ExportTransformedData : return "Save Pre-processed Data";
                case StageType.CreateMatchEngine : return "Create Result Profile";
                case StageType.IndexData : return "Generate Index";
                case StageType.MatchData : return "Determine Matches";
                case StageType.ProcessFinalResults : return "Generate Master Identifier";
                case StageType.OverwriteResults : return "Update Current Match History";
                case StageType.ExportMatchedData : return "Export Data";
                case StageType.ExportFormattedData : return "Export Data in specified Layout";
                case StageType.ExportSummaryReport : return "Generate Summary File";
                // Each declared StageType has its own case, so this branch is reached only for a
                // value cast from outside the enum, which gets an empty name rather than an
                // exception.
                default : return String.Empty;
            }
        }
    }
}
