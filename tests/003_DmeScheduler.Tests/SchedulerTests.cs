using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Reflection;
using System.Threading;
using DataMatch.SchedulerNamespace;
using DevExpress.XtraScheduler;
using DmeScheduler;
using gardelio.Data;
using gardelio.Matching;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DmeScheduler.Tests
{
    /// <summary>
    /// Each test runs in its own temp folder. That folder is set as the common data path, and data
    /// and temp paths are set under it, before any scheduler is made. The folder is deleted
    /// afterwards.
    /// </summary>
    [TestClass]
    public class SchedulerTests
    {
        /// <summary>
        /// Assembly-qualified name, resolved by DbHelper.FindConnectionType. The same string goes
        /// into the project file, the settings tables and the reader configurations.
        /// </summary>
        private const string SqliteType = "Mono.Data.Sqlite.SqliteConnection, Mono.Data.Sqlite, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756";

        private string folder;

        [TestInitialize]
        public void Init()
        {
            folder = Path.Combine(Path.GetTempPath(), "scheduler-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            gardelio.App.Paths.SetCommonDataPath(folder);
            // The tasks folder is created up front, before any scheduler saves or loads task data.
            Directory.CreateDirectory(gardelio.App.Paths.SchgardeliodTasks);
            ApplicationSettings.DataPath = Path.Combine(folder, "Data");
            ApplicationSettings.TempDataPath = Path.Combine(folder, "Temp");
        }

        [TestCleanup]
        public void Cleanup()
        {
            Directory.Delete(folder, true);
        }

        // A project like 010's sample (customers, first names by sound, last names 80% alike,
        // cities exactly) over an SQLite table, read through Mono's ADO.NET provider named by type.
        private string writeProject()
        {
            using (DbConnection connection = (DbConnection)Activator.CreateInstance(DbHelper.FindConnectionType(SqliteType)))
            {
                // The project file written below names this database through |DataDirectory|.
                connection.ConnectionString = "Data Source=" + Path.Combine(folder, "customers.db");
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = "CREATE TABLE Sheet1 (FirstName TEXT, LastName TEXT, City TEXT);" +
                        "INSERT INTO Sheet1 VALUES ('John','Smith','Boston'),('Jon','Smith','Boston'),('Mary','Johnson','Denver')," +
                        "('Marie','Jonson','Denver'),('Peter','Brown','Austin'),('Alice','Walker','Seattle'),('Alyce','Walker','Seattle')";
                    command.ExecuteNonQuery();
                }
            }
            string path = Path.Combine(folder, "Customers.dmeproj");
            // FirstName is trimmed before matching.
            File.WriteAllText(path, "<Project Name=\"Customers\"><DataSource Name=\"Customers\" DataSourceType=\"" + SqliteType +
                "\" ConnectionString=\"Data Source=|DataDirectory|customers.db\" TableName=\"Sheet1\">" +
                "<Transformation InputField=\"FirstName\" Operation=\"Trim\" /></DataSource><MatchDefinition>" +
                "<Criterion UseMetaphone=\"true\" IgnoreCase=\"true\" Weight=\"100\"><Map Table=\"Customers\" Field=\"FirstName\" /></Criterion>" +
                "<Criterion Fuzzy=\"true\" IgnoreCase=\"true\" Level=\"0.8\" Weight=\"100\"><Map Table=\"Customers\" Field=\"LastName\" /></Criterion>" +
                "<Criterion Exact=\"true\" IgnoreCase=\"true\" Weight=\"50\"><Map Table=\"Customers\" Field=\"City\" /></Criterion>" +
                "</MatchDefinition><Pair First=\"0\" Second=\"0\" /></Project>");
            return path;
        }

        /// <summary>
        /// One DataSourceType column. Null leaves the table with no rows, which LoadErrors uses to
        /// make one job row fail on load.
        /// </summary>
        private static DataTable settings(string dataSourceType)
        {
            DataTable table = new DataTable("Settings");
            table.Columns.Add(DataSourceFieldNames.DataSourceType, typeof(string));
            if (dataSourceType != null)
            {
                table.Rows.Add(dataSourceType);
            }
            return table;
        }

        /// <summary>
        /// Every task gets the SQLite settings and reader configuration, so it can be saved and
        /// loaded back.
        /// </summary>
        private static ProjectTask addTask(AgentScheduler scheduler, int id, string projectFile, DateTime start, TimeSpan period, DateTime lastRun)
        {
            ProjectTask task = new ProjectTask(new ProjectTask.TaskJobs());
            scheduler.Add(task);
            task.Jobs.TaskId = id;
            task.Jobs.ProjectFileName = projectFile;
            task.Jobs.StartTime = start;
            task.Jobs.RecurrencePeriod = period;
            task.Jobs.LastRun = lastRun;
            task.Jobs.ProjectSettingsTable = settings(SqliteType);
            task.Jobs.ReaderConfiguration = new ReaderConfiguration { DataSourceType = SqliteType };
            return task;
        }

        private static void addAppointment(ProjectTask task, AppointmentType type, DateTime start, string recurrence)
        {
            // Values are positional and must follow the storage table's column order. The type
            // goes in as its int value, and recurrence is XML, or null for a single appointment.
            task.Jobs.XtraSchedulerStorage.Rows.Add(false, "", start.AddMinutes(5), 0, "", recurrence, null, 0, start, 0, "run", (int)type);
        }

        // The pipe name is fixed and one server may hold it: wait while another test assembly
        // (004's) has it (under Mono the pipe is a socket file in the temp folder).
        private static void waitForFreePipe()
        {
            string socket = Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + DmeSchedulerServer.AgentStringConstants.PipelineName);
            // Waits at most 300 × 100 ms = 30 s, then goes on whether or not the pipe was freed.
            for (int i = 0; i < 300 && File.Exists(socket); i++)
            {
                Thread.Sleep(100);
            }
        }

        [TestMethod]
        public void Start_StopsAtTheRegistrationCheck()
        {
            string project = writeProject();
            AgentScheduler saved = new AgentScheduler();
            // Task 1 started an hour ago and has never run, so it is due; task 2 starts an hour
            // from now.
            addTask(saved, 1, project, DateTime.Now.AddHours(-1), TimeSpan.FromDays(1), DateTime.MinValue);
            addTask(saved, 2, project, DateTime.Now.AddHours(1), TimeSpan.FromDays(1), DateTime.MinValue);
            saved.Save();

            waitForFreePipe();
            // Console output is restored in finally, so a throwing Main can't leave later tests
            // writing into this StringWriter.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            try
            {
                Console.SetOut(output);
                // Main is static and non-public, so it is reached by reflection; its single
                // argument is the test folder.
                typeof(SchedulerService).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)
                    .Invoke(null, new object[] { new[] { folder } });
            }
            finally
            {
                Console.SetOut(console);
            }
            string text = output.ToString();
            StringAssert.Contains(text, "2 task(s)");
            StringAssert.Contains(text, "Task 1 (" + project + ") is due.");
            StringAssert.Contains(text, "Error - License Manager: no valid registration");
            Assert.IsFalse(text.Contains("Load Task Data"), text);
            Assert.IsFalse(text.Contains("Task 2"), text);
            // The run ends with no task due, because the failed run of task 1 still recorded its
            // LastRun.
            Assert.IsTrue(text.EndsWith("No task is due." + Environment.NewLine), text);

            AgentScheduler loaded = new AgentScheduler();
            loaded.Load();
            Assert.AreEqual(ProjectTask.InvalidTaskIndex, loaded.GetTaskIdToExecute());
            // LastRun is set even though the run stopped at the registration check. With a one-day
            // period, that keeps task 1 from being due again.
            Assert.IsTrue(loaded[0].Jobs.LastRun > DateTime.Now.AddMinutes(-5));
            StringAssert.Contains(loaded[0].Jobs.ExecutionReport, "License Manager");
            Assert.AreEqual(DateTime.MinValue, loaded[1].Jobs.LastRun);
        }

        // Runs the task through an agent that begins behind the registration check (no valid
        // registration is part of this build) and returns the lines 004's server end reads.
        private static System.Collections.Generic.List<string> runBehindRegistrationCheck(ProjectTask task, bool cancel)
        {
            TaskAgent agentRun = new TaskAgent(task);
            // The private field is looked up by name. If it is renamed, GetField returns null and
            // this line throws.
            typeof(TaskAgent).GetField("registrationChecked", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(agentRun, true);
            waitForFreePipe();
            var lines = new System.Collections.Generic.List<string>();
            // The server end is set up before the agent thread starts, so the agent has something
            // to connect to.
            using (var server = new DmeSchedulerServer.DmeAgentServer())
            {
                Thread agent = new Thread(agentRun.Run) { IsBackground = true };
                agent.Start();
                server.WaitForConnection();
                // Cancel is posted right after the agent connects, before any stage line is read.
                if (cancel)
                {
                    server.PostCancelCommand();
                }
                string line;
                // "Exiting..." ends the loop and is not added to the lines.
                while ((line = server.ProcessSingleCommand()) != "Exiting...")
                {
                    lines.Add(line);
                }
                // The agent is a background thread, so if it hangs past the five-second join it
                // can't keep the test process alive.
                Assert.IsTrue(agent.Join(5000));
            }
            return lines;
        }

        [TestMethod]
        public void Agent_RunsTheXmlSampleThroughTheEngine_StagesComeThroughThePipe()
        {
            AgentScheduler scheduler = new AgentScheduler();
            // The XML sample is read from the output folder, under samples/xml.
            string project = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "samples", "xml", "XmlCustomers.dmeproj");
            string text = string.Join("\n", runBehindRegistrationCheck(addTask(scheduler, 1, project, DateTime.Now, TimeSpan.Zero, DateTime.MinValue), false));
            StringAssert.Contains(text, "Info - Load Project and Configuration: Success - XmlCustomers");
            StringAssert.Contains(text, "Info - Generate Index: Success");
            StringAssert.Contains(text, "Info - Determine Matches: Success");
            // John/Jon and Mary/Marie, two rows each.
            StringAssert.Contains(text, "Info - Generate Master Identifier: Success - 4 grouped records");
        }

        [TestMethod]
        public void Agent_StopsOnCancelFromThePipe()
        {
            AgentScheduler scheduler = new AgentScheduler();
            var lines = runBehindRegistrationCheck(addTask(scheduler, 1, writeProject(), DateTime.Now, TimeSpan.Zero, DateTime.MinValue), true);
            string text = string.Join("\n", lines);
            StringAssert.Contains(text, ": Cancelled");
            StringAssert.StartsWith(lines[lines.Count - 1], "Warning - ");
            Assert.IsFalse(text.Contains("Generate Master Identifier"), text);
        }

        [TestMethod]
        public void TaskList_SavesAndLoadsBack()
        {
            string project = writeProject();
            AgentScheduler saved = new AgentScheduler();
            // Fixed past and future dates check that each DateTime survives the round trip to the
            // second.
            ProjectTask first = addTask(saved, 3, project, new DateTime(2030, 1, 2, 8, 30, 0), TimeSpan.FromHours(6), new DateTime(2020, 5, 6, 7, 8, 9));
            first.Jobs.ExportMatchedData = true;
            first.Jobs.ExecutionReport = "done";
            first.Jobs.TaskState = TaskStates.Scheduled;
            addAppointment(first, AppointmentType.Pattern, new DateTime(2024, 1, 1, 9, 0, 0), "<RecurrenceInfo Type=\"Daily\" />");
            DataTable export = new DataTable("Export");
            export.Columns.Add("Format", typeof(string));
            export.Rows.Add("csv");
            first.FinalExportSettinsTable = export;
            // Task 7 points at a project file that does not exist.
            addTask(saved, 7, Path.Combine(folder, "missing.dmeproj"), DateTime.Now, TimeSpan.Zero, DateTime.MinValue);
            string file = Path.Combine(folder, "jobs.job");
            saved.Save(file);

            AgentScheduler loaded = new AgentScheduler();
            loaded.Load(file);
            Assert.AreEqual(2, loaded.RecordCount);
            ProjectTask task = loaded.GetTaskById("3");
            Assert.AreEqual(project, task.Jobs.ProjectFileName);
            Assert.AreEqual(new DateTime(2030, 1, 2, 8, 30, 0), task.Jobs.StartTime);
            Assert.AreEqual(TimeSpan.FromHours(6), task.Jobs.RecurrencePeriod);
            Assert.AreEqual(new DateTime(2020, 5, 6, 7, 8, 9), task.Jobs.LastRun);
            Assert.IsTrue(task.Jobs.ExportMatchedData);
            Assert.IsFalse(task.Jobs.ExportCleanedData);
            Assert.AreEqual("done", task.Jobs.ExecutionReport);
            Assert.AreEqual(TaskStates.Scheduled, task.Jobs.TaskState);
            Assert.AreEqual(SqliteType, task.Jobs.ReaderConfiguration.DataSourceType);
            Assert.AreEqual("<RecurrenceInfo Type=\"Daily\" />", task.Jobs.XtraSchedulerStorage.Rows[0]["RecurrenceInfo"]);
            Assert.AreEqual("csv", task.FinalExportSettinsTable.Rows[0]["Format"]);
            // The second task's project file is missing: it can't be found by id nor run, and reports UnKnown.
            Assert.IsNull(loaded.GetTaskById("7"));
            Assert.IsFalse(loaded.CanTaskBeExecuted("7"));
            Assert.AreEqual(TaskStates.UnKnown, loaded[1].Jobs.TaskState);
            // Ids 3 and 7 were saved; the result is 8, one past the highest.
            Assert.AreEqual(8, loaded.GetMaxTaskId());
            // Saved export settings override the project's own when the task's project is loaded.
            task.Load(false);
            Assert.AreEqual("Customers", task.Project.ProjectName);
            Assert.AreEqual("csv", task.Project.FinalExportSettings.Table.Rows[0]["Format"]);
        }

        [TestMethod]
        public void TaskGrid_CellsAndEdits()
        {
            string project = writeProject();
            AgentScheduler scheduler = new AgentScheduler();
            addTask(scheduler, 0, project, new DateTime(2030, 1, 2, 8, 30, 0), new TimeSpan(1, 2, 30, 15), DateTime.MinValue);
            ProjectTask timed = addTask(scheduler, 1, null, DateTime.Now, TimeSpan.Zero, DateTime.MinValue);
            addAppointment(timed, AppointmentType.Normal, DateTime.Now, null);
            // One column per FieldNames value.
            Assert.AreEqual(Enum.GetValues(typeof(ProjectTask.TaskJobs.FieldNames)).Length, scheduler.ColumnCount);
            Assert.AreEqual("Last Run", scheduler.GetColumnName((int)ProjectTask.TaskJobs.FieldNames.Time));
            Assert.AreEqual(project, scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.ProjectFileName));
            Assert.AreEqual("Not defined", scheduler.GetData(1, (int)ProjectTask.TaskJobs.FieldNames.ProjectFileName));
            Assert.AreEqual(new DateTime(2030, 1, 2), scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.Date));
            Assert.AreEqual(string.Empty, scheduler.GetData(1, (int)ProjectTask.TaskJobs.FieldNames.Date));
            Assert.AreEqual("Not executed yet", scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.LastRun));
            // A period of 1 day 2 h 30 min 15 s shows as "1 Days 2 Hrs 30 Mins", so seconds are
            // dropped.
            Assert.AreEqual("1 Days 2 Hrs 30 Mins", scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.RecurrencePeriod));
            // "Choose time" shows while a task has no appointment, and "Preview time table" shows
            // once it has one.
            Assert.AreEqual("Choose time", scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.XtraSchedulerStorage));
            Assert.AreEqual("Preview time table", scheduler.GetData(1, (int)ProjectTask.TaskJobs.FieldNames.XtraSchedulerStorage));
            Assert.AreEqual("initial", scheduler.GetData(0, (int)ProjectTask.TaskJobs.FieldNames.State));
            Assert.AreEqual("UnKnown", scheduler.GetData(1, (int)ProjectTask.TaskJobs.FieldNames.State));
            // A date edit keeps the time of day, a time edit keeps the date; the period can't be edited.
            scheduler.SetData(new DateTime(2031, 3, 4), 0, (int)ProjectTask.TaskJobs.FieldNames.Date);
            scheduler.SetData("17:45:00", 0, (int)ProjectTask.TaskJobs.FieldNames.Time);
            scheduler.SetData(TimeSpan.Zero, 0, (int)ProjectTask.TaskJobs.FieldNames.RecurrencePeriod);
            // The flag is set from the string "true".
            scheduler.SetData("true", 0, (int)ProjectTask.TaskJobs.FieldNames.ExportSummaryReport);
            Assert.AreEqual(new DateTime(2031, 3, 4, 17, 45, 0), scheduler[0].Jobs.StartTime);
            Assert.AreEqual(new TimeSpan(1, 2, 30, 15), scheduler[0].Jobs.RecurrencePeriod);
            Assert.IsTrue(scheduler[0].Jobs.ExportSummaryReport);
        }

        [TestMethod]
        public void DueTask_ByPeriod()
        {
            string project = writeProject();
            DateTime now = DateTime.Now;
            AgentScheduler scheduler = new AgentScheduler();
            // Not started yet.
            addTask(scheduler, 1, project, now.AddHours(1), TimeSpan.FromHours(1), DateTime.MinValue);
            // Ran after the latest slot (start + 2 h).
            addTask(scheduler, 2, project, now.AddMinutes(-150), TimeSpan.FromHours(1), now.AddMinutes(-20));
            // Slots fall 150, 90 and 30 minutes ago. Task 2's run 20 minutes ago is after the last
            // slot, so nothing is due yet. A run 40 minutes ago would come before it.
            Assert.AreEqual(ProjectTask.InvalidTaskIndex, scheduler.GetTaskIdToExecute());
            // Ran before the latest slot: due, and the first due one in list order wins.
            addTask(scheduler, 3, project, now.AddMinutes(-150), TimeSpan.FromHours(1), now.AddMinutes(-40));
            addTask(scheduler, 4, project, now.AddDays(-1), TimeSpan.FromHours(1), DateTime.MinValue);
            // Task 4 is due as well, but it comes after task 3 in the list.
            Assert.AreEqual(3, scheduler.GetTaskIdToExecute());
            // Without a period or appointments, a one-off start is due only once started or scheduled.
            AgentScheduler once = new AgentScheduler();
            ProjectTask task = addTask(once, 5, project, now.AddMinutes(-1), TimeSpan.Zero, DateTime.MinValue);
            Assert.AreEqual(ProjectTask.InvalidTaskIndex, once.GetTaskIdToExecute());
            task.Jobs.TaskState = TaskStates.Scheduled;
            Assert.AreEqual(5, once.GetTaskIdToExecute());
        }

        [TestMethod]
        public void DueTask_ByAppointmentRecurrence()
        {
            string project = writeProject();
            DateTime now = DateTime.Now;
            // Each call builds a new scheduler with one task whose start is DateTime.MaxValue and
            // whose period is zero, so only the appointment can make it due.
            Func<DateTime, AppointmentType, DateTime, string, bool> due = (lastRun, type, start, recurrence) =>
            {
                AgentScheduler scheduler = new AgentScheduler();
                addAppointment(addTask(scheduler, 1, project, DateTime.MaxValue, TimeSpan.Zero, lastRun), type, start, recurrence);
                return scheduler.GetTaskIdToExecute() == 1;
            };
            // Daily from ten days ago at this time less an hour: today's occurrence passed an hour ago.
            DateTime start = now.AddDays(-10).AddHours(-1);
            Assert.IsTrue(due(now.AddHours(-2), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Daily\" />"));
            Assert.IsFalse(due(now.AddMinutes(-30), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Daily\" />"));
            // Every 3 days: the last occurrence (day 9) was a day ago.
            Assert.IsTrue(due(now.AddDays(-1).AddHours(-2), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Daily\" Periodicity=\"3\" />"));
            Assert.IsFalse(due(now.AddHours(-2), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Daily\" Periodicity=\"3\" />"));
            // Weekly on the start's weekday only: the last one was three days ago (day 7).
            string weekly = "<RecurrenceInfo Type=\"Weekly\" WeekDays=\"" + start.DayOfWeek + "\" />";
            Assert.IsTrue(due(now.AddDays(-4), AppointmentType.Pattern, start, weekly));
            Assert.IsFalse(due(now.AddDays(-2), AppointmentType.Pattern, start, weekly));
            // ... and also on today's weekday.
            Assert.IsTrue(due(now.AddDays(-2), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Weekly\" WeekDays=\"" + start.DayOfWeek + "," + now.AddHours(-1).DayOfWeek + "\" />"));
            // Monthly on the start's day: the only one so far was the start.
            Assert.IsFalse(due(now.AddDays(-9), AppointmentType.Pattern, now.AddDays(-10), "<RecurrenceInfo Type=\"Monthly\" />"));
            // A range that ended (two occurrences) before the last run: not due, and the walk stops.
            Assert.IsFalse(due(now.AddDays(-5), AppointmentType.Pattern, start, "<RecurrenceInfo Type=\"Daily\" OccurrenceCount=\"2\" />"));
            // A single appointment: due once passed and later than the last run.
            Assert.IsTrue(due(now.AddHours(-2), AppointmentType.Normal, now.AddHours(-1), null));
            Assert.IsFalse(due(now.AddMinutes(-30), AppointmentType.Normal, now.AddHours(-1), null));
            // A single appointment still in the future is not due, even with no run recorded.
            Assert.IsFalse(due(DateTime.MinValue, AppointmentType.Normal, now.AddHours(1), null));
        }

        [TestMethod]
        public void LoadErrors()
        {
            string project = writeProject();
            // A job file row whose settings table is empty: the error goes to the error output,
            // the rows read so far stay.
            AgentScheduler saved = new AgentScheduler();
            addTask(saved, 1, project, DateTime.Now, TimeSpan.Zero, DateTime.MinValue);
            // Task 2's settings table has no row.
            addTask(saved, 2, project, DateTime.Now, TimeSpan.Zero, DateTime.MinValue).Jobs.ProjectSettingsTable = settings(null);
            addTask(saved, 3, project, DateTime.Now, TimeSpan.Zero, DateTime.MinValue);
            string file = Path.Combine(folder, "jobs.job");
            saved.Save(file);
            TextWriter error = Console.Error;
            StringWriter errors = new StringWriter();
            AgentScheduler loaded = new AgentScheduler();
            try
            {
                Console.SetError(errors);
                loaded.Load(file);
            }
            finally
            {
                Console.SetError(error);
            }
            StringAssert.Contains(errors.ToString(), "position 0");
            // Two of the three rows remain. The failing row is kept without a reader
            // configuration, and the row after it is not read.
            Assert.AreEqual(2, loaded.RecordCount);
            Assert.IsNotNull(loaded[0].Jobs.ReaderConfiguration);
            Assert.IsNull(loaded[1].Jobs.ReaderConfiguration);

            // A task whose project can't be read has no project; one with neither project file
            // nor reader settings is not valid, for both reasons.
            string broken = Path.Combine(folder, "broken.dmeproj");
            // An unterminated element, so the project file can't be parsed.
            File.WriteAllText(broken, "<Project");
            loaded[1].Jobs.ProjectFileName = broken;
            loaded[1].Load(false);
            Assert.IsNull(loaded[1].Project);
            string message;
            // A file that does not exist, set on the task that already lacks reader settings.
            loaded[1].Jobs.ProjectFileName = Path.Combine(folder, "none.dmeproj");
            Assert.IsFalse(loaded[1].IsTaskValid(out message));
            // Both reasons are listed, project file first, each ending with a newline.
            Assert.AreEqual("The project file name is not defined." + Environment.NewLine + "The output format is not defined." + Environment.NewLine, message);
            Assert.IsTrue(loaded[0].IsTaskValid(out message));
        }
    }
}
