/*
 * Keeps a list of scheduled project tasks, stores it as an XML table, shows it cell by cell in a
 * grid, and decides which task is due to run. On Save, AgentScheduler turns each ProjectTask's
 * TaskJobs into one DataTable row, and on Load it rebuilds the tasks from those rows. Save, Load
 * and the due-task search all hold the same lock over the shared task list. GetData and SetData
 * read a column index as a TaskJobs.FieldNames value and map it onto the job's fields. A
 * ProjectTask becomes due by a fixed recurrence period, by a timetable of scheduler appointments
 * (TaskJobs builds its table and InitStorage maps it), or by a one-time start; it also loads and
 * disposes the project it names.
 */
using System.Data;
using System.IO;
using System.Windows.Forms;
using DataMatch.SchedulerNamespace;
using gardelio.Core.Api;
using gardelio.Data;
using gardelio.Matching.Project;
using gardelio.XtraGridHelper;
using DevExpress.XtraScheduler;

namespace DmeScheduler
{
    /// <summary>
    /// This scheduler saves tasks in an XML file.
    /// </summary>
    public class AgentScheduler : SchedulerAbstract
    {
        /// <summary>
        /// Object used to synchronize access to the task list.
        /// </summary>
        private object locker = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentScheduler"/> class 
        /// </summary>
        public AgentScheduler() : base()
        {

        }

        #region Implementing the IScheduler interface

        #region override Methods
        // A method that saves all tasks in an XML file
        public override void Save(string fileName)
        {
            // Save, Load and GetTaskIdToExecute all take this lock, so none of them sees the list
            // while another is part-way through reading or refilling it.
            lock (locker)
            {
                // Load builds its table with the same createStorageTable call, so a file written
                // here has the layout Load reads back.
                DataTable storage = createStorageTable();

                // Each task becomes one row, in list order; an empty list still writes a file,
                // just with no task rows.
                for (int i = 0; i < tasksList.Count; ++i)
                {
                    ProjectTask task = this[i];
                    DataRow row = storage.NewRow();
                    row[TaskStorageFields.TaskId] = task.Jobs.TaskId;
                    row[TaskStorageFields.ProjectFileName] = task.Jobs.ProjectFileName;
                    row[TaskStorageFields.Start] = task.Jobs.StartTime;
                    row[TaskStorageFields.StartWhenProjectFilesDetected] = task.Jobs.StartWhenProjectFilesDetected;
                    row[TaskStorageFields.ExportCleanedData] = task.Jobs.ExportCleanedData;
                    row[TaskStorageFields.ExportFormattedData] = task.Jobs.ExportFormattedData;
                    row[TaskStorageFields.ExportMatchedData] = task.Jobs.ExportMatchedData;
                    row[TaskStorageFields.ExportDataProfile] = task.Jobs.ExportDataProfile;
                    row[TaskStorageFields.ExportSummaryReport] = task.Jobs.ExportSummaryReport;
                    // The settings, timetable and final export settings cells hold whole DataTable
                    // objects rather than text values.
                    row[TaskStorageFields.Settings] = task.Jobs.ProjectSettingsTable;
                    // TaskState is read through its getter, which reports UnKnown when the project
                    // file does not exist or no reader configuration is set, so such a task is
                    // saved as UnKnown rather than with its stored state; the enum goes out as int
                    // and Load unboxes it back.
                    row[TaskStorageFields.State] = (int)task.Jobs.TaskState;
                    row[TaskStorageFields.ExecutionReport] = task.Jobs.ExecutionReport;
                    row[TaskStorageFields.SummaryReportFileName] = task.Jobs.SummaryReportFileName;
                    row[TaskStorageFields.LastRun] = task.Jobs.LastRun;
                    // RecurrencePeriod is read through its getter, which gives zero when
                    // StartWhenProjectFilesDetected is set, so a file-triggered task saves a zero
                    // period and its earlier period is gone after the next Load.
                    row[TaskStorageFields.RecurrencePeriod] = task.Jobs.RecurrencePeriod;
                    row[TaskStorageFields.XtraSchedulerStorage] = task.Jobs.XtraSchedulerStorage;
                    row[TaskStorageFields.FinalExportSettings] = task.FinalExportSettinsTable;
                    storage.Rows.Add(row);
                }
                // FileMode.Create replaces any existing file, so the file holds the current list
                // rather than an append to an older one.
                using (FileStream fileStream = new FileStream(fileName, FileMode.Create))
                {
                    storage.WriteXml(fileStream);
                    fileStream.Close();
                }
            }
        }

        //A method that loads tasks from an XML file
        public override void Load(string fileName)
        {
            lock (locker)
            {
                // The list is emptied before anything is read: a missing file leaves it empty, and
                // an exception part-way keeps only the tasks built from rows before the failing
                // one.
                Clear();

                // Reading into a table that already has the storage columns lets ReadXml fill the
                // cells with the column types createStorageTable gives, which the casts below rely
                // on.
                DataTable storage = createStorageTable();
                if (File.Exists(fileName))
                {
                    try
                    {
                        storage.ReadXml(fileName);
                        for (int i = 0; i < storage.Rows.Count; ++i)
                        {
                            DataRow row = storage.Rows[i];
                            // Each task gets fresh TaskJobs, so a field whose cell is DBNull keeps
                            // its default: StartTime MaxValue, LastRun MinValue, a zero recurrence
                            // period, an empty Appointment table and empty report strings.
                            ProjectTask task = new ProjectTask(new ProjectTask.TaskJobs());
                            // The task joins the list before its fields are filled, so a row whose
                            // cast throws leaves a partly filled task in the list.
                            this.Add(task);
                            if (row[TaskStorageFields.TaskId] != System.DBNull.Value)
                            {
                                task.Jobs.TaskId = (int)row[TaskStorageFields.TaskId];
                            }
                            if (row[TaskStorageFields.ProjectFileName] != System.DBNull.Value)
                            {
                                task.Jobs.ProjectFileName = (string)row[TaskStorageFields.ProjectFileName];
                            }
                            if (row[TaskStorageFields.Start] != System.DBNull.Value)
                            {
                                task.Jobs.StartTime = (System.DateTime)row[TaskStorageFields.Start];
                            }
                            if (row[TaskStorageFields.StartWhenProjectFilesDetected] != System.DBNull.Value)
                            {
                                task.Jobs.StartWhenProjectFilesDetected = (System.Boolean)row[TaskStorageFields.StartWhenProjectFilesDetected];
                            }
                            if (row[TaskStorageFields.ExportCleanedData] != System.DBNull.Value)
                            {
                                task.Jobs.ExportCleanedData = (System.Boolean)row[TaskStorageFields.ExportCleanedData];
                            }
                            if (row[TaskStorageFields.ExportFormattedData] != System.DBNull.Value)
                            {
                                task.Jobs.ExportFormattedData = (System.Boolean)row[TaskStorageFields.ExportFormattedData];
                            }
                            if (row[TaskStorageFields.ExportMatchedData] != System.DBNull.Value)
                            {
                                task.Jobs.ExportMatchedData = (System.Boolean)row[TaskStorageFields.ExportMatchedData];
                            }
                            if (row[TaskStorageFields.ExportDataProfile] != System.DBNull.Value)
                            {
                                task.Jobs.ExportDataProfile = (System.Boolean)row[TaskStorageFields.ExportDataProfile];
                            }
                            if (row[TaskStorageFields.ExportSummaryReport] != System.DBNull.Value)
                            {
                                task.Jobs.ExportSummaryReport = (System.Boolean)row[TaskStorageFields.ExportSummaryReport];
                            }
                            if (row[TaskStorageFields.Settings] != System.DBNull.Value)
                            {
                                task.Jobs.ProjectSettingsTable = (System.Data.DataTable)row[TaskStorageFields.Settings];
                                // The reader configuration is rebuilt only from the first row of
                                // the settings table, and only when that row has a data source
                                // type; a settings table with no rows throws here, and the catch
                                // below then ends the loading.
                                DataRow dr = ((System.Data.DataTable)row[TaskStorageFields.Settings]).Rows[0];
                                if (dr[DataSourceFieldNames.DataSourceType] != System.DBNull.Value)
                                {

                                    task.Jobs.ReaderConfiguration = new gardelio.Data.ReaderConfiguration();
                                    task.Jobs.ReaderConfiguration.LoadFromDataRow(dr);
                                }
                            }

                            if (row[TaskStorageFields.State] != System.DBNull.Value)
                            {
                                // The int written by Save unboxes straight into the enum. The
                                // assignment goes through the TaskState setter, which calls the
                                // owning scheduler's OnStatusChanged handler when one is set.
                                task.Jobs.TaskState = (TaskStates)row[TaskStorageFields.State];
                            }
                            if (row[TaskStorageFields.ExecutionReport] != System.DBNull.Value)
                            {
                                task.Jobs.ExecutionReport = (System.String)row[TaskStorageFields.ExecutionReport];
                            }
                            if (row[TaskStorageFields.SummaryReportFileName] != System.DBNull.Value)
                            {
                                task.Jobs.SummaryReportFileName = (System.String)row[TaskStorageFields.SummaryReportFileName];
                            }
                            if (row[TaskStorageFields.LastRun] != System.DBNull.Value)
                            {
                                task.Jobs.LastRun = (System.DateTime)row[TaskStorageFields.LastRun];
                            }
                            if (row[TaskStorageFields.RecurrencePeriod] != System.DBNull.Value)
                            {
                                task.Jobs.RecurrencePeriod = (System.TimeSpan)row[TaskStorageFields.RecurrencePeriod];
                            }
                            if (row[TaskStorageFields.XtraSchedulerStorage] != System.DBNull.Value)
                            {
                                // This replaces the empty Appointment table the TaskJobs
                                // constructor made; a task whose cell is DBNull keeps that empty
                                // table.
                                task.Jobs.XtraSchedulerStorage = (System.Data.DataTable)row[TaskStorageFields.XtraSchedulerStorage];
                            }
                            // The column test lets loading go on when the storage table has no
                            // final export settings column.
                            if (row.Table.Columns.Contains(TaskStorageFields.FinalExportSettings) && row[TaskStorageFields.FinalExportSettings] != System.DBNull.Value)
                            {
                                task.FinalExportSettinsTable = (System.Data.DataTable)row[TaskStorageFields.FinalExportSettings];
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A scheduler service has no one to click a message box: the error goes to
                        // the error output.
                        System.Console.Error.WriteLine(ex.Message);
                    }
                }
            }
        }
        #endregion Implementing the IScheduler interface

        #region AgentScheduler methods
        //A method that returns the id of the task that is supposed to be executed.
        //If there is no such task, it returns -1.
        public int GetTaskIdToExecute()
        {
            // Starts as InvalidTaskIndex, -1, which is the value returned when no task is due.
            int res = ProjectTask.InvalidTaskIndex;
            lock (locker)
            {
                // Tasks are checked in list order and the first due one is returned. With two due
                // tasks, the later one is returned only on a later call, once the first is no
                // longer due.
                foreach (ProjectTask task in this.tasksList)
                {
                    // IsTimeToStart is worked out afresh on each call, against the current time.
                    if (task.IsTimeToStart)
                    {
                        return task.Jobs.TaskId;
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Returns the display value of one grid cell. colIndex is read as a FieldNames value, so
        /// the grid's column order must follow that enum, and an index with no case, such as 16,
        /// gives null.
        /// </summary>
        public override object GetData(int rowIndex, int colIndex)
        {
            object res = null;
            switch ((ProjectTask.TaskJobs.FieldNames)colIndex)
            {
                case ProjectTask.TaskJobs.FieldNames.ProjectFileName:
                    string projectFileName = this[rowIndex].Jobs.ProjectFileName;
                    // A null or empty file name shows the localized NotDefined text instead of a
                    // blank cell.
                    res = string.IsNullOrEmpty(projectFileName) ? StringLocalizer.GetString(StringValues.NotDefined) : projectFileName;
                    break;
                case ProjectTask.TaskJobs.FieldNames.Date:
                    // Date and Time are blank for file-triggered tasks and for tasks whose
                    // timetable has any row not marked deleted.
                    if (this[rowIndex].Jobs.StartWhenProjectFilesDetected)
                    {
                        res = string.Empty;
                    }
                    else if (!this[rowIndex].Jobs.XtraSchedulerStorageIsEmpty)
                    {
                        res = string.Empty;
                    }
                    else
                    {
                        res = this[rowIndex].Jobs.StartTime.Date;
                    }
                    break;
                case ProjectTask.TaskJobs.FieldNames.Time:
                    if (this[rowIndex].Jobs.StartWhenProjectFilesDetected)
                    {
                        res = string.Empty;
                    }
                    else if (!this[rowIndex].Jobs.XtraSchedulerStorageIsEmpty)
                    {
                        res = string.Empty;
                    }
                    else
                    {
                        // The time of day is taken as the span since midnight and turned back into
                        // a DateTime by parsing its text. A StartTime of 14:30 gives "14:30:00",
                        // which Convert.ToDateTime reads as 14:30 on the current day, so only the
                        // time part of the result carries meaning.
                        var span = this[rowIndex].Jobs.StartTime.Subtract(this[rowIndex].Jobs.StartTime.Date);
                        res = System.Convert.ToDateTime(span.ToString());
                    }
                    break;
                case ProjectTask.TaskJobs.FieldNames.LastRun:
                    System.DateTime dtLastRun = this[rowIndex].Jobs.LastRun;
                    // DateTime.MinValue is the LastRun of a task that has not run, and it shows as
                    // the localized NotExecutedYet text; any other value shows as short date plus
                    // long time.
                    res = dtLastRun != System.DateTime.MinValue ? dtLastRun.ToShortDateString() + " " + dtLastRun.ToLongTimeString() : StringLocalizer.GetString(StringValues.NotExecutedYet);
                    break;
                case ProjectTask.TaskJobs.FieldNames.RecurrencePeriod:
                    System.TimeSpan ts = this[rowIndex].Jobs.RecurrencePeriod;
                    // Seconds are dropped: 1 day, 2 hours, 30 minutes and 15 seconds shows as "1
                    // Days 2 Hrs 30 Mins". For a file-triggered task the getter gives zero, which
                    // shows as "0 Days 0 Hrs 0 Mins".
                    res = ts.Days + " Days " + ts.Hours + " Hrs " + ts.Minutes + " Mins";
                    break;
                case ProjectTask.TaskJobs.FieldNames.StartWhenProjectFilesDetected:
                    res = this[rowIndex].Jobs.StartWhenProjectFilesDetected;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportCleanedData:
                    res = this[rowIndex].Jobs.ExportCleanedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportFormattedData:
                    res = this[rowIndex].Jobs.ExportFormattedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportMatchedData:
                    res = this[rowIndex].Jobs.ExportMatchedData;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportDataProfile:
                    res = this[rowIndex].Jobs.ExportDataProfile;
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportSummaryReport:
                    res = this[rowIndex].Jobs.ExportSummaryReport;
                    break;
                case ProjectTask.TaskJobs.FieldNames.Settings:
                    // The Settings column and the timetable column show fixed localized captions
                    // rather than data.
                    res = StringLocalizer.GetString(StringValues.PreviewSettings);
                    break;
                case ProjectTask.TaskJobs.FieldNames.XtraSchedulerStorage:
                    // The caption depends on whether the timetable has any row not marked deleted.
                    if (this[rowIndex].Jobs.XtraSchedulerStorageIsEmpty)
                    {
                        res = StringLocalizer.GetString(StringValues.ChooseTime);
                    }
                    else
                    {
                        res = StringLocalizer.GetString(StringValues.PreviewTimeTable);
                    }
                    break;
                case ProjectTask.TaskJobs.FieldNames.State:
                    // The text comes through the TaskState getter, so an undefined task shows
                    // UnKnown whatever its stored state.
                    res = this[rowIndex].Jobs.TaskState.ToString();
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExecutionReport:
                    res = this[rowIndex].Jobs.ExecutionReport;
                    break;
                case ProjectTask.TaskJobs.FieldNames.SummaryReportFileName:
                    res = this[rowIndex].Jobs.SummaryReportFileName;
                    break;
            }
            return res;
        }

        /// <summary>
        /// Writes an edited grid cell back into the task's jobs. Only the project file name, the
        /// start date and time, and the flag columns are written. Every other column, including
        /// State, the timetable and the reports, falls to the default case and is ignored.
        /// </summary>
        public override void SetData(object obj, int rowIndex, int colIndex)
        {
            switch ((ProjectTask.TaskJobs.FieldNames)colIndex)
            {
                case ProjectTask.TaskJobs.FieldNames.ProjectFileName:
                    this[rowIndex].Jobs.ProjectFileName = System.Convert.ToString(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.Date:
                    {
                        // A new date keeps the current time of day: StartTime is rebuilt from the
                        // date part of the edited value plus the span TimePartOnly takes from the
                        // old StartTime.
                        System.DateTime date = convertToDateTime(obj);
                        System.TimeSpan ts = DataMatch.Core.Helpers.DateTimeHelper.TimePartOnly(this[rowIndex].Jobs.StartTime);
                        this[rowIndex].Jobs.StartTime = date.Date.Add(ts);
                    }
                    break;
                case ProjectTask.TaskJobs.FieldNames.Time:
                    {
                        // A new time keeps the current date: only the span taken from the edited
                        // value replaces the time part. Editing only the time of a new task, whose
                        // StartTime is MaxValue, keeps the MaxValue date.
                        System.DateTime time = convertToDateTime(obj);
                        System.TimeSpan ts = DataMatch.Core.Helpers.DateTimeHelper.TimePartOnly(time);
                        this[rowIndex].Jobs.StartTime = this[rowIndex].Jobs.StartTime.Date.Add(ts);
                    }
                    break;
                case ProjectTask.TaskJobs.FieldNames.StartWhenProjectFilesDetected:
                    // Convert.ToBoolean accepts bool values and strings such as "True"; a value it
                    // cannot convert throws to the caller.
                    this[rowIndex].Jobs.StartWhenProjectFilesDetected = System.Convert.ToBoolean(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportCleanedData:
                    this[rowIndex].Jobs.ExportCleanedData = System.Convert.ToBoolean(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportFormattedData:
                    this[rowIndex].Jobs.ExportFormattedData = System.Convert.ToBoolean(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportMatchedData:
                    this[rowIndex].Jobs.ExportMatchedData = System.Convert.ToBoolean(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportDataProfile:
                    this[rowIndex].Jobs.ExportDataProfile = System.Convert.ToBoolean(obj);
                    break;
                case ProjectTask.TaskJobs.FieldNames.ExportSummaryReport:
                    this[rowIndex].Jobs.ExportSummaryReport = System.Convert.ToBoolean(obj);
                    break;
                // These fields we're not supposed to change.
                case ProjectTask.TaskJobs.FieldNames.LastRun:
                case ProjectTask.TaskJobs.FieldNames.RecurrencePeriod:
                case ProjectTask.TaskJobs.FieldNames.Settings:
                default:
                    break;
            }
        }
        #endregion AgentScheduler methods
        #endregion Implementing the IScheduler interface
    }

    /// <summary>
    /// This class defines the object ProjectTask - an entity, containing all the necessary information
    /// for executing a task (finding and matching datasets and generating reports according to
    /// the chosen schedule).
    /// </summary>
    public class ProjectTask : System.IDisposable
    {

        /// <summary>
        /// A scheduler this task belongs to.
        /// </summary>
        private SchedulerAbstract schedulerCore;

        /// <summary>
        /// Contains all the necessary information for executing the task.
        /// </summary>
        private TaskJobs taskJobs;

        /// <summary>
        /// Contains all the information connected with the matching project.
        /// </summary>
        private ProjectInfo projectCore = null;

        /// <summary>
        /// The project's final export settings in table form. AgentScheduler.Load fills it from the
        /// task file, and ProjectTask.Load copies it into the loaded project.
        /// </summary>
        private System.Data.DataTable finalExportSettinsTableCore = null;

        /// <summary>
        /// Returned by GetTaskIdToExecute when no task is due.
        /// </summary>
        public const int InvalidTaskIndex = -1;

        #region Constructor

        /// <summary>
        /// Links the jobs back to this task, and the TaskState setter follows that link to reach
        /// the scheduler. A TaskJobs handed to a second task points only to the second one.
        /// </summary>
        public ProjectTask(TaskJobs jobs)
        {
            this.taskJobs = jobs;
            this.taskJobs.ProjectTask = this;
        }

        #endregion Constructor

        #region public methods

        /// <summary>
        /// Opens the project named by the jobs into Project, loading the application settings first
        /// if their data path is empty. If the project file does not exist, Project is left as a
        /// new, unloaded ProjectInfo; if LoadInfoSimple fails, the new project is disposed and
        /// Project becomes null. Callers must handle both outcomes.
        /// </summary>
        public void Load(bool loadData)
        {
            if (string.IsNullOrEmpty(gardelio.Matching.ApplicationSettings.DataPath))
            {
                gardelio.Matching.ApplicationSettings.Load();
            }
            this.Project = new ProjectInfo();

            if (!System.IO.File.Exists(this.Jobs.ProjectFileName))
            {
                return;
            }

            if (!this.Project.LoadInfoSimple(this.Jobs.ProjectFileName, false))
            {
                ((ProjectInfoCore)this.Project).Dispose();
                this.Project = null;
                return;
            }
            // Final export settings kept with the task override those read from the project file,
            // and they are applied only after a successful load.
            if (this.FinalExportSettinsTable != null)
            {
                this.Project.FinalExportSettings.FromTable(this.FinalExportSettinsTable);
            }
        }

        /// <summary>
        /// Validate the task to run
        /// </summary>
        /// <returns>
        /// Returns true if project reader configuration and project file name are defined
        /// errorMessage - the output message if the task is not defined properly
        /// </returns>
        public bool IsTaskValid(out string errorMessage)
        {
            // Both checks run even when the first fails, so the message can hold two lines, one
            // per missing part. res is false if either check fails, and with both parts present
            // the message is empty.
            bool res = true;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // A name counts as defined only if that file exists now; being non-empty is not
            // enough.
            if (!this.Jobs.IsProjectFileNameDefined())
            {
                sb.AppendLine(gardelio.Globalization.Localizer.ProjectTask.ProjectFileNameNotDefinedText);
                res = false;
            }
            if (!this.Jobs.IsReaderConfigurationDefined())
            {
                sb.AppendLine(gardelio.Globalization.Localizer.ProjectTask.OutputFormatNotDefinedText);
                res = false;
            }
            errorMessage = sb.ToString();
            return res;
        }

        #endregion public methods

        #region public properties

        /// <summary>
        /// Sets or gets the scheduler, the task belongs to.
        /// </summary>
        public SchedulerAbstract Scheduler
        {
            get { return this.schedulerCore; }
            set { this.schedulerCore = value; }
        }

        /// <summary>
        /// A property which gets access to all the necessary data to execute the task
        /// </summary>
        public TaskJobs Jobs
        {
            get { return this.taskJobs; }
        }

        /// <summary>
        /// Sets or gets the project Info 
        /// </summary>
        public ProjectInfo Project
        {
            get
            {
                return this.projectCore;
            }
            set
            {
                this.projectCore = value;
            }
        }

        /// <summary>
        /// Picks one of three start rules, in this order: a non-zero recurrence period, then a
        /// timetable with rows, then a one-time start at StartTime while the state is Started or
        /// Scheduled.
        /// </summary>
        public bool IsTimeToStart
        {
            get
            {
                bool res = false;
                if (this.Jobs.RecurrencePeriod.Ticks != 0)
                {
                    var dt = System.DateTime.Now.Subtract(this.Jobs.StartTime).Ticks;
                    // Integer division gives the number of whole periods since StartTime, and
                    // multiplying back gives the latest scheduled start not after now. With
                    // StartTime 08:00, a one-hour period and now 10:20, the 2h20m splits into 2
                    // periods and expectedTime is 10:00. The task is due while LastRun is before
                    // 10:00, and after a run at or past 10:00 it is not due again until 11:00.
                    long lPeriod = dt / this.Jobs.RecurrencePeriod.Ticks;
                    var expectedTime = this.Jobs.StartTime.Add(new System.TimeSpan(lPeriod * this.Jobs.RecurrencePeriod.Ticks));
                    // Without the StartTime test, a task whose first start is still ahead could be
                    // due, because the truncated division then gives an expectedTime that can
                    // still be later than LastRun.
                    res = (this.Jobs.StartTime < System.DateTime.Now) && (expectedTime > this.Jobs.LastRun);
                }
                else if (this.Jobs.XtraSchedulerStorage.Rows.Count > 0)
                {
                    // Rows.Count counts rows whatever their RowState, unlike
                    // XtraSchedulerStorageIsEmpty. A new SchedulerStorage is bound to the
                    // timetable on each call, and the task is due when any appointment has a start
                    // between LastRun and now.
                    var schedulerStorage = new SchedulerStorage();
                    ProjectTask.InitStorage(schedulerStorage, this.Jobs.XtraSchedulerStorage);

                    for (int i = 0; i < schedulerStorage.Appointments.Count; ++i)
                    {
                        var appointment = schedulerStorage.Appointments[i];
                        if (this.isAppointmentExpired(appointment))
                        {
                            res = true;
                            break;
                        }
                    }
                }
                else
                {
                    // With neither a period nor a timetable, the task is due once StartTime has
                    // passed and the state is Started or Scheduled. The default StartTime of
                    // MaxValue never passes, and an undefined task reads as UnKnown, so neither of
                    // them fires.
                    res = (this.Jobs.StartTime < System.DateTime.Now) &&
                        (
                        (this.Jobs.TaskState == TaskStates.Started) ||
                        (this.Jobs.TaskState == TaskStates.Scheduled)
                        );
                }
                return res;
            }
        }

        /// <summary>
        /// Tells whether an appointment starts between LastRun and now. A normal appointment tests
        /// its own start, a recurring pattern tests its occurrences, and any other type gives
        /// false.
        /// </summary>
        private bool isAppointmentExpired(Appointment appointment)
        {
            bool res = false;
            if (appointment.Type == AppointmentType.Normal)
            {
                res = (appointment.Start < System.DateTime.Now) && (appointment.Start > this.Jobs.LastRun);
            }
            else
                if (appointment.Type == AppointmentType.Pattern)
                {
                    // Walks occurrences from the first onward and stops at the first one in the
                    // future. It returns true as soon as any past occurrence is later than
                    // LastRun. The loop also stops past the end of the pattern's range (no
                    // occurrence), which may come before the current time.
                    int i = 0;
                    while (true)
                    {
                        var occurrence = appointment.GetOccurrence(i);
                        if (occurrence == null || occurrence.Start > System.DateTime.Now)
                        {
                            break;
                        }
                        // For a daily 09:00 pattern, with LastRun at 09:05 yesterday and now
                        // 10:00, yesterday's occurrence is not after LastRun, so the walk moves on
                        // to today's 09:00, which is, and the method returns true.
                        res = occurrence.Start > this.Jobs.LastRun;
                        if (res)
                        {
                            break;
                        }
                        ++i;
                    }
                }
            return res;
        }

        public System.Data.DataTable FinalExportSettinsTable
        {
            get
            {
                return this.finalExportSettinsTableCore;
            }
            set
            {
                this.finalExportSettinsTableCore = value;
            }
        }

        #endregion public properties

        #region public static methods

        /// <summary>
        /// Binds a SchedulerStorage to an appointment table. Each mapping names a column that
        /// TaskJobs.initTableStructure creates, so renaming a column there needs the same change
        /// here; the appointment type is mapped to EventType.
        /// </summary>
        public static void InitStorage(SchedulerStorage schedulerStorage, DataTable appointments)
        {
            schedulerStorage.Appointments.DataSource = appointments;
            schedulerStorage.Appointments.Mappings.AllDay = "AllDay";
            schedulerStorage.Appointments.Mappings.Description = "Description";
            schedulerStorage.Appointments.Mappings.End = "EndTime";
            schedulerStorage.Appointments.Mappings.Label = "Label";
            schedulerStorage.Appointments.Mappings.Location = "Location";
            schedulerStorage.Appointments.Mappings.RecurrenceInfo = "RecurrenceInfo";
            schedulerStorage.Appointments.Mappings.ReminderInfo = "ReminderInfo";
            schedulerStorage.Appointments.Mappings.ResourceId = "ResourceID";
            schedulerStorage.Appointments.Mappings.Start = "StartTime";
            schedulerStorage.Appointments.Mappings.Status = "Status";
            schedulerStorage.Appointments.Mappings.Subject = "Subject";
            schedulerStorage.Appointments.Mappings.Type = "EventType";

            // Each call binds resources to a new SchedulerResources list wrapped in
            // VirtualListDynamic.
            DataMatch.Core.Scheduler.SchedulerResources resources = new DataMatch.Core.Scheduler.SchedulerResources();
            schedulerStorage.Resources.DataSource = new VirtualListDynamic(resources);
            schedulerStorage.Resources.Mappings.Caption = "Caption";
            schedulerStorage.Resources.Mappings.Id = "Id";
            schedulerStorage.Resources.Mappings.Image = "Image";
            schedulerStorage.Resources.Mappings.Color = "Color";

        }
        #endregion public static methods

        #region IDisposable Members

        /// <summary>
        /// Releases the loaded project if there is one and clears Project, so a second Dispose does
        /// nothing more; the jobs and their tables are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (this.Project != null)
            {
                ((ProjectInfoCore)this.Project).Dispose();
                this.Project = null;
            }
        }

        #endregion

        /// <summary>
        /// Holds everything saved per task. Its property defaults are what a task keeps for any
        /// cell that AgentScheduler.Load finds empty.
        /// </summary>
        public class TaskJobs
        {
            public TaskJobs()
            {
                // Every new TaskJobs starts with an empty Appointment table, so
                // XtraSchedulerStorage is not null until something assigns null to it.
                this.initTableStructure();
            }

            private void initTableStructure()
            {
                // The table name and column names must match the mappings in
                // ProjectTask.InitStorage, which binds this table to a SchedulerStorage.
                this.XtraSchedulerStorage = new System.Data.DataTable("Appointment");
                //All Day Event	Indicates that the appointment/event lasts the whole day.
                System.Data.DataColumn newColumnAllDay = new System.Data.DataColumn("AllDay", typeof(System.Boolean), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnAllDay);

                // Comments /Comments containing additional information about the appointment/event.
                System.Data.DataColumn newColumnDescription = new System.Data.DataColumn("Description", typeof(System.String), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnDescription);

                // End/Reflects the end time of the appointment/event.
                System.Data.DataColumn newColumnEndTime = new System.Data.DataColumn("EndTime", typeof(System.DateTime), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnEndTime);

                // Label	Reflects the predefined appointment/event identifier (label) selected by the end-user.
                System.Data.DataColumn newColumnLabel = new System.Data.DataColumn("Label", typeof(System.Int32), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnLabel);

                //Location	Reflects the location of the appointment/event.
                System.Data.DataColumn newColumnLocation = new System.Data.DataColumn("Location", typeof(System.String), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnLocation);

                // RecurrenceInfo	Used for handling recurring events.
                System.Data.DataColumn newColumnRecurrenceInfo = new System.Data.DataColumn("RecurrenceInfo", typeof(System.String), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnRecurrenceInfo);

                // Reminder	A reminder is an alert that will be displayed when the appointment/event starts
                System.Data.DataColumn newColumnReminderInfo = new System.Data.DataColumn("ReminderInfo", typeof(System.String), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnReminderInfo);

                /*A group (Resource) this appointment (or all appointments of a recurring series) 
                 belong to, or is(are) assigned to.
                 */
                System.Data.DataColumn newColumnResourceId = new System.Data.DataColumn("ResourceID", typeof(System.Int32), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnResourceId);

                // Start	Reflects the start time of the appointment/event.
                System.Data.DataColumn newColumnStartTime = new System.Data.DataColumn("StartTime", typeof(System.DateTime), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnStartTime);

                // Status
                System.Data.DataColumn newColumnStatus = new System.Data.DataColumn("Status", typeof(System.Int32), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnStatus);

                // Subject	Contains the appointment/event subject.
                System.Data.DataColumn newColumnSubject = new System.Data.DataColumn("Subject", typeof(System.String), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnSubject);

                // Type	Shows whether the record is an appointment/event, an instance of a recurring series, a recurring series, an exception to recurrence, or a deleted occurrence.
                System.Data.DataColumn newColumnType = new System.Data.DataColumn("EventType", typeof(System.Int32), null, System.Data.MappingType.Element);
                this.XtraSchedulerStorage.Columns.Add(newColumnType);
            }

            /// <summary>
            /// The values are the grid column indexes used by GetData and SetData, from
            /// ProjectFileName at 0 to SummaryReportFileName at 15. Inserting or reordering a
            /// member shifts every column after it.
            /// </summary>
            public enum FieldNames
            {
                ProjectFileName,
                Date,
                Time,
                LastRun,
                RecurrencePeriod,
                StartWhenProjectFilesDetected,
                ExportCleanedData,
                ExportFormattedData,
                ExportMatchedData,
                ExportDataProfile,
                ExportSummaryReport,
                Settings,
                State,
                XtraSchedulerStorage,
                ExecutionReport,
                SummaryReportFileName

            }

            #region Public methods
            public bool IsProjectFileNameDefined()
            {
                // File.Exists gives false for null, empty or missing paths, so a task whose
                // project file was moved or deleted counts as undefined.
                return System.IO.File.Exists(this.ProjectFileName);
            }

            public bool IsReaderConfigurationDefined()
            {
                return this.ReaderConfiguration != null;
            }

            /// <summary>
            /// Both parts are needed. The TaskState getter calls this, so an undefined task reads
            /// as UnKnown.
            /// </summary>
            public bool IsDefined()
            {
                return IsProjectFileNameDefined() && IsReaderConfigurationDefined();
            }

            #endregion Public methods
            #region Public properties

            public int TaskId { get; set; }
            public string ProjectFileName { get; set; }
            /// <summary>
            /// With MaxValue as the default, a task whose start was never set is never due under
            /// the recurrence or one-time rules, since MaxValue is never before now.
            /// </summary>
            public System.DateTime StartTime { get; set; } = System.DateTime.MaxValue;
            public bool ExportCleanedData { get; set; }
            public bool ExportFormattedData { get; set; }
            public bool ExportMatchedData { get; set; }
            public bool ExportDataProfile { get; set; }
            public bool ExportSummaryReport { get; set; }

            public gardelio.Data.ReaderConfiguration ReaderConfiguration { get; set; }

            /// <summary>
            /// For data preservation and future work, we save the reader configuration to the DataTable.
            /// </summary>
            public System.Data.DataTable ProjectSettingsTable { get; set; }

            /// <summary>
            /// Replaced by AgentScheduler.Load when the task file has a timetable; IsTimeToStart
            /// and XtraSchedulerStorageIsEmpty read it without a null test.
            /// </summary>
            public System.Data.DataTable XtraSchedulerStorage { get; set; }
            public bool XtraSchedulerStorageIsEmpty
            {
                get
                {
                    bool res = true;
                    // Rows marked Deleted are skipped, so a table holding only deleted rows counts
                    // as empty, as does a table with no rows.
                    foreach (System.Data.DataRow row in this.XtraSchedulerStorage.Rows)
                    {
                        if (row.RowState != DataRowState.Deleted)
                        {
                            res = false;
                            break;
                        }
                    }
                    return res;
                }
            }

            public DataMatch.SchedulerNamespace.TaskStates TaskState
            {
                get
                {
                    // An undefined task reports UnKnown whatever was assigned. The stored value
                    // shows again once the project file exists and a reader configuration is set.
                    if (!IsDefined())
                    {
                        return DataMatch.SchedulerNamespace.TaskStates.UnKnown;
                    }
                    return taskStateCore;
                }

                set
                {
                    // The value is stored before the scheduler is told, and assigning the same
                    // value again still raises the notification.
                    this.taskStateCore = value;
                    if (this.ProjectTask != null)
                    {
                        if (this.ProjectTask.Scheduler.OnStatusChanged != null)
                        {
                            this.ProjectTask.Scheduler.OnStatusChanged(this.taskStateCore);
                        }
                    }
                }
            }

            private DataMatch.SchedulerNamespace.TaskStates taskStateCore;

            private string executionReportCore = string.Empty;
            /// <summary>
            /// Stores the task execution report.
            /// </summary>
            public string ExecutionReport
            {
                get
                {
                    return this.executionReportCore;
                }
                set
                {
                    this.executionReportCore = value;
                }
            }

            private string summaryReportFileNameCore = string.Empty;
            /// <summary>
            /// Stores the file name of the summary report.
            /// </summary>
            public string SummaryReportFileName
            {
                get
                {
                    return this.summaryReportFileNameCore;
                }
                set
                {
                    this.summaryReportFileNameCore = value;
                }
            }

            public bool StartWhenProjectFilesDetected { get; set; }

            /// <summary>
            /// Sets or gets the ProjectTask these jobs belong to
            /// </summary>
            public ProjectTask ProjectTask { get; set; }

            /// <summary>
            /// The default MinValue means the task has not run: GetData shows it as NotExecutedYet,
            /// and any real start time compares later than it.
            /// </summary>
            public System.DateTime LastRun { get; set; }

            /// <summary>
            /// Zero means no fixed recurrence, which sends IsTimeToStart on to the timetable or
            /// one-time rule.
            /// </summary>
            private System.TimeSpan recurrencePeriodCore = new System.TimeSpan(0);

            public System.TimeSpan RecurrencePeriod
            {
                get
                {
                    System.TimeSpan res;
                    // A file-triggered task reports a zero period whatever was stored, so it never
                    // uses the recurrence rule. The stored value is kept and comes back when the
                    // flag is cleared.
                    if (this.StartWhenProjectFilesDetected)
                    {
                        res = new System.TimeSpan(0);
                    }
                    else
                    {
                        res = this.recurrencePeriodCore;
                    }
                    return res;
                }
                set
                {
                    this.recurrencePeriodCore = value;
                }
            }

            #endregion Public properties
        }
    }
}
