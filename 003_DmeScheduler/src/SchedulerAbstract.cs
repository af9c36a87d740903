/*
 * Keeps an in-memory list of ProjectTask objects and exposes it as a row/column grid source
 * through IContainer2CoordsMapper, where rows are tasks and columns are the values of
 * ProjectTask.TaskJobs.FieldNames. Tasks enter through Add, which links each task back to this
 * scheduler and resets its state, and leave through Remove or Clear, which dispose them. The
 * parameterless Save and Load build one fixed path and pass it to abstract overloads that derived
 * classes implement. createStorageTable gives those classes a DataTable layout whose column names
 * come from TaskStorageFields, and lookups by id compare the id's text form and also require the
 * task's project file to exist on disk.
 */
using gardelio;
using DataMatch.SchedulerNamespace;
using System;
using System.Collections.Generic;
using System.IO;

namespace DmeScheduler
{
    public abstract class SchedulerAbstract : gardelio.XtraGridHelper.IContainer2CoordsMapper
    {
        /// <summary>
        /// Signature for listeners that receive a task state value.
        /// </summary>
        public delegate void StatusChangedDelegate(TaskStates state);
        /// <summary>
        /// Public delegate field, so callers attach a handler by assigning or combining it
        /// directly; it stays null until something is assigned.
        /// </summary>
        public SchedulerAbstract.StatusChangedDelegate OnStatusChanged;

        /// <summary>
        /// Derived classes decide the file format; the parameterless Save below calls this with the
        /// path from GetStorageFilePath.
        /// </summary>
        public abstract void Save(string fileName);
        public abstract void Load(string fileName);

        #region Properties
        /// <summary>
        /// Backing store for every row the grid sees; RecordCount, the indexer and all lookups read
        /// this list, and Add, Remove and Clear are the members here that change it.
        /// </summary>
        protected List<ProjectTask> tasksList = new List<ProjectTask>();
        #endregion

        #region Methods
        /// <summary>
        /// Fixed file name only; GetStorageFilePath joins it to the tasks folder to form the full
        /// path.
        /// </summary>
        public static string StorageFileName
        {
            get
            {
                return "JobsStorage.job";
            }
        }
        protected SchedulerAbstract()
        {
        }

        /// <summary>
        /// True as soon as one task is running or waiting for completion; the loop stops at the
        /// first match, and an empty list gives false. It reads each task's Jobs, so every listed
        /// task is expected to have Jobs set.
        /// </summary>
        public bool HasActiveTasks
        {
            get
            {
                bool @as = false;
                for (int by = 0; by < this.tasksList.Count; by++)
                {
                    if (this[by].Jobs.TaskState == TaskStates.running || this[by].Jobs.TaskState == TaskStates.waitingForCompletion)
                    {
                        @as = true;
                        break;
                    }
                }
                return @as;
            }
        }

        /// <summary>
        /// Path.Combine joins the tasks folder from gardelio.App.Paths with StorageFileName, so
        /// Save and Load always target the same file.
        /// </summary>
        private string GetStorageFilePath()
        {
            return Path.Combine(gardelio.App.Paths.SchgardeliodTasks, SchedulerAbstract.StorageFileName);
        }

        public int RecordCount
        {
            get
            {
                return this.tasksList.Count;
            }
        }

        /// <summary>
        /// The column count equals the number of values declared in
        /// ProjectTask.TaskJobs.FieldNames, so adding a value to that enum adds a grid column;
        /// GetColumnName must then get a matching case or it returns null for it.
        /// </summary>
        public int ColumnCount
        {
            get
            {
                return Enum.GetValues(typeof(ProjectTask.TaskJobs.FieldNames)).Length;
            }
        }

        /// <summary>
        /// Out-of-range indexes, including negative ones, return null instead of throwing, so grid
        /// callers must check for null.
        /// </summary>
        public ProjectTask this[int index]
        {
            get
            {
                ProjectTask @as = null;
                if (index >= 0 && index < this.RecordCount)
                {
                    @as = this.tasksList[index];
                }
                return @as;
            }
        }
        /// <summary>
        /// The task is appended at the end, gets a back-reference to this scheduler, and has its
        /// state forced to initial, whatever state it held before.
        /// </summary>
        public void Add(ProjectTask projectTask)
        {
            this.tasksList.Add(projectTask);
            projectTask.Scheduler = this;
            projectTask.Jobs.TaskState = TaskStates.initial;
        }
        /// <summary>
        /// The task is disposed before it leaves the list. Passing a task that is not in the list
        /// still disposes it, because List.Remove simply returns false.
        /// </summary>
        public void Remove(ProjectTask projectTask)
        {
            projectTask.Dispose();
            this.tasksList.Remove(projectTask);
            projectTask = null;
        }
        /// <summary>
        /// Always takes index 0, because each Remove shrinks the list; a foreach over the list
        /// would throw when the collection changes. Every task is disposed on the way out.
        /// </summary>
        public void Clear()
        {
            while (this.tasksList.Count > 0)
            {
                ProjectTask @as = this.tasksList[0];
                this.Remove(@as);
            }
        }
        /// <summary>
        /// A DateTime value is returned as is. Anything else goes through its string form, and text
        /// that does not parse leaves the out value at DateTime.MinValue, for example an empty
        /// string or null.
        /// </summary>
        protected DateTime convertToDateTime(object obj)
        {
            DateTime @as;
            if (obj is DateTime)
            {
                @as = (DateTime)obj;
            }
            else
            {
                DateTime.TryParse(Convert.ToString(obj), out @as);
            }
            return @as;
        }
        /// <summary>
        /// Builds an empty table of 17 typed columns, one per persisted task field, for derived
        /// Save and Load code to fill or read. Settings, XtraSchedulerStorage and
        /// FinalExportSettings hold nested DataTable values, State is stored as an int, and
        /// RecurrencePeriod as a TimeSpan.
        /// </summary>
        protected System.Data.DataTable createStorageTable()
        {
            System.Data.DataTable by = new System.Data.DataTable("schgardeliodTasks");
            System.Data.DataColumn @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.TaskId, typeof(int), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ProjectFileName, typeof(string), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.Start, typeof(DateTime), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.StartWhenProjectFilesDetected, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExportCleanedData, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExportFormattedData, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExportMatchedData, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExportDataProfile, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExportSummaryReport, typeof(bool), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.Settings, typeof(System.Data.DataTable), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.State, typeof(int), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.LastRun, typeof(DateTime), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.RecurrencePeriod, typeof(TimeSpan), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.XtraSchedulerStorage, typeof(System.Data.DataTable), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.FinalExportSettings, typeof(System.Data.DataTable), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.ExecutionReport, typeof(string), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            @as = new System.Data.DataColumn(SchedulerAbstract.TaskStorageFields.SummaryReportFileName, typeof(string), string.Empty, System.Data.MappingType.Element);
            by.Columns.Add(@as);
            return by;
        }

        /// <summary>
        /// Template step: fixes the path and defers the actual writing to the abstract overload.
        /// </summary>
        public void Save()
        {
            this.Save(this.GetStorageFilePath());
        }
        public void Load()
        {
            this.Load(this.GetStorageFilePath());
        }
        /// <summary>
        /// Returns the next free id, one more than the largest existing TaskId. With ids 3 and 7 it
        /// returns 8, and an empty list yields -1 + 1 = 0. Tasks whose Jobs is null are skipped.
        /// </summary>
        public int GetMaxTaskId()
        {
            int @as = -1;
            foreach (ProjectTask ct in this.tasksList)
            {
                if (ct.Jobs != null && ct.Jobs.TaskId > @as)
                {
                    @as = ct.Jobs.TaskId;
                }
            }
            @as++;
            return @as;
        }
        /// <summary>
        /// Ids are matched by comparing strings against TaskId.ToString(), so "5" matches id 5 but
        /// "05" or " 5" do not. A matching task whose project file is missing on disk gives false.
        /// </summary>
        public bool CanTaskBeExecuted(string taskId)
        {
            bool @as = false;
            foreach (ProjectTask ct in this.tasksList)
            {
                if (ct.Jobs.TaskId.ToString() == taskId && File.Exists(ct.Jobs.ProjectFileName))
                {
                    @as = true;
                    break;
                }
            }
            return @as;
        }
        /// <summary>
        /// Uses the same test as CanTaskBeExecuted, so it returns null both for an unknown id and
        /// for a known task whose project file no longer exists; callers cannot tell these cases
        /// apart from the result.
        /// </summary>
        public ProjectTask GetTaskById(string taskId)
        {
            ProjectTask @as = null;
            foreach (ProjectTask ct in this.tasksList)
            {
                if (ct.Jobs.TaskId.ToString() == taskId && File.Exists(ct.Jobs.ProjectFileName))
                {
                    @as = ct;
                    break;
                }
            }
            return @as;
        }
        /// <summary>
        /// Grid cell access by row and column, where the column index is a FieldNames value;
        /// derived classes supply the values.
        /// </summary>
        public abstract object GetData(int rowIndex, int colIndex);
        public abstract void SetData(object obj, int rowIndex, int colIndex);
        /// <summary>
        /// Casts the column index to FieldNames and returns the header text. Most cases reuse the
        /// TaskStorageFields names, a few return literals, and any value without a case returns
        /// null.
        /// </summary>
        public string GetColumnName(int colIndex)
        {
            string @as;
            switch ((ProjectTask.TaskJobs.FieldNames)colIndex)
            {
                case ProjectTask.TaskJobs.FieldNames.ProjectFileName:
                    @as = SchedulerAbstract.TaskStorageFields.ProjectFileName;
                    break;
                case ProjectTask.TaskJobs.FieldNames.Date:
                    @as = "Start";
                    break;
                case ProjectTask.TaskJobs.FieldNames.Time:
                    @as = "Last Run";
                    break;
                case ProjectTask.TaskJobs.FieldNames.StartWhenProjectFilesDetected:
                    @as = "StartWhenProjectFilesDetected";
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportCleanedData:
                    @as = SchedulerAbstract.TaskStorageFields.ExportCleanedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportFormattedData:
                    @as = SchedulerAbstract.TaskStorageFields.ExportFormattedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportMatchedData:
                    @as = SchedulerAbstract.TaskStorageFields.ExportMatchedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportDataProfile:
                    @as = SchedulerAbstract.TaskStorageFields.ExportDataProfile;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportSummaryReport:
                    @as = SchedulerAbstract.TaskStorageFields.ExportSummaryReport;
                    break;
                case ProjectTask.TaskJobs.FieldNames.Settings:
                    @as = SchedulerAbstract.TaskStorageFields.Settings;
                    break;
                case ProjectTask.TaskJobs.FieldNames.State:
                    @as = SchedulerAbstract.TaskStorageFields.State;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExecutionReport:
                    @as = SchedulerAbstract.TaskStorageFields.ExecutionReport;
                    break;
                case ProjectTask.TaskJobs.FieldNames.SummaryReportFileName:
                    @as = SchedulerAbstract.TaskStorageFields.SummaryReportFileName;
                    break;
                case ProjectTask.TaskJobs.FieldNames.LastRun:
                    @as = SchedulerAbstract.TaskStorageFields.LastRun;
                    break;
                case ProjectTask.TaskJobs.FieldNames.RecurrencePeriod:
                    @as = SchedulerAbstract.TaskStorageFields.RecurrencePeriod;
                    break;
                case ProjectTask.TaskJobs.FieldNames.XtraSchedulerStorage:
                    @as = SchedulerAbstract.TaskStorageFields.XtraSchedulerStorage;
                    break;
                default:
                    @as = null;
                    break;
            }
            return @as;
        }
        #endregion
        #region Nested Classes
        /// <summary>
        /// Single source for the storage column names, shared by createStorageTable and
        /// GetColumnName so the table layout and grid headers use the same strings.
        /// </summary>
        protected class TaskStorageFields
        {
            public TaskStorageFields()
            {
            }

            public static string TaskId
            {
                get
                {
                    return "TaskId";
                }
            }
            public static string ProjectFileName
            {
                get
                {
                    return "ProjectFileName";
                }
            }
            public static string Start
            {
                get
                {
                    return "Start";
                }
            }
            public static string StartWhenProjectFilesDetected
            {
                get
                {
                    return "StartWhenProjectFilesDetected";
                }
            }
            public static string ExportCleanedData
            {
                get
                {
                    return "ExportCleanedData";
                }
            }
            public static string ExportFormattedData
            {
                get
                {
                    return "ExportFormattedData";
                }
            }
            public static string ExportMatchedData
            {
                get
                {
                    return "ExportMatchedData";
                }
            }
            public static string ExportDataProfile
            {
                get
                {
                    return "ExportDataProfile";
                }
            }
            public static string ExportSummaryReport
            {
                get
                {
                    return "ExportSummaryReport";
                }
            }
            public static string Settings
            {
                get
                {
                    return "Settings";
                }
            }
            public static string State
            {
                get
                {
                    return "State";
                }
            }
            public static string ExecutionReport
            {
                get
                {
                    return "ExecutionReport";
                }
            }
            public static string SummaryReportFileName
            {
                get
                {
                    return "SummaryReportFileName";
                }
            }
            public static string LastRun
            {
                get
                {
                    return "LastRun";
                }
            }
            public static string RecurrencePeriod
            {
                get
                {
                    return "RecurrencePeriod";
                }
            }
            public static string XtraSchedulerStorage
            {
                get
                {
                    return "XtraSchedulerStorage";
                }
            }
            /// <summary>
            /// Used as a storage column in createStorageTable, but GetColumnName has no case that
            /// returns it.
            /// </summary>
            public static string FinalExportSettings
            {
                get
                {
                    return "FinalExportSettings";
                }
            }
        }
        #endregion
    }
}
