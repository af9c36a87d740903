using System;
using System.Collections.Generic;
using System.Threading;
using DataMatch.SchedulerNamespace;
using DmeSchedulerServer;
using gardelio.Licensing;

namespace DmeScheduler
{
    /// <summary>
    /// The scheduler's start: loads the job list (JobsStorage.job under the common data folder's
    /// ScheduledTasks), runs each due task's project and prints the stages its run, the agent,
    /// reports through the agent pipe; Ctrl+C sends the agent a cancel. The list is saved with
    /// each task's last run and report.
    /// </summary>
    public static class SchedulerService
    {
        // args: [commonDataFolder [registrationFolder]]
        static void Main(string[] args)
        {
            // The common data folder is set first because the registration path below falls back
            // to it.
            if (args.Length > 0)
            {
                gardelio.App.Paths.SetCommonDataPath(args[0]);
            }
            var registration = new RegistrationWrapper();
            registration.CustomPathForRegistrationFile = args.Length > 1 ? args[1] : gardelio.App.Paths.CommonDataPath;

            var scheduler = new AgentScheduler();
            scheduler.Load();
            Console.WriteLine("{0} task(s) in {1}", scheduler.RecordCount, gardelio.App.Paths.SchgardeliodTasks);
            int taskId;
            // Asked again after each save, so the next due task is picked with the previous one's
            // LastRun and state already updated.
            while ((taskId = scheduler.GetTaskIdToExecute()) != ProjectTask.InvalidTaskIndex)
            {
                ProjectTask task = findTask(scheduler, taskId);
                Console.WriteLine("Task {0} ({1}) is due.", taskId, task.Jobs.ProjectFileName);
                task.Jobs.TaskState = TaskStates.running;
                List<string> report = RunTask(task);
                // The run is over, done or not: the task waits for its next start.
                task.Jobs.LastRun = DateTime.Now;
                task.Jobs.TaskState = TaskStates.initial;
                task.Jobs.ExecutionReport = string.Join(Environment.NewLine, report);
                // Saved after every task, so the reports of finished runs are kept even if a later
                // run stops the process.
                scheduler.Save();
            }
            Console.WriteLine("No task is due.");
        }

        private static ProjectTask findTask(AgentScheduler scheduler, int taskId)
        {
            // Expects taskId to be among the records; with no match, the index runs past the end.
            int i = 0;
            while (scheduler[i].Jobs.TaskId != taskId)
            {
                i++;
            }
            return scheduler[i];
        }

        /// <summary>
        /// Runs the task through an agent that reports on the agent pipe, and returns (and prints)
        /// the stage lines the server end reads, up to the agent's exit.
        /// </summary>
        public static List<string> RunTask(ProjectTask task)
        {
            List<string> report = new List<string>();
            using (DmeAgentServer server = new DmeAgentServer())
            {
                ConsoleCancelEventHandler cancel = (sender, e) =>
                {
                    // Keeps the process alive on Ctrl+C and passes the cancel to the agent
                    // instead.
                    e.Cancel = true;
                    server.PostCancelCommand();
                };
                Console.CancelKeyPress += cancel;
                // Runs in the background so a hung agent can't keep the process from exiting. It
                // is started before WaitForConnection because the agent makes the connection and
                // gives up after 10 s.
                Thread agent = new Thread(new TaskAgent(task).Run) { IsBackground = true };
                agent.Start();
                server.WaitForConnection();
                string line;
                // Ends on the "Exiting..." line, or on an empty read once the agent thread has
                // stopped. Empty reads are skipped in the meantime.
                while ((line = server.ProcessSingleCommand()) != "Exiting..." && (line.Length > 0 || agent.IsAlive))
                {
                    if (line.Length > 0)
                    {
                        Console.WriteLine(line);
                        report.Add(line);
                    }
                }
                // Removed before the server is disposed, so a later Ctrl+C doesn't post to it.
                Console.CancelKeyPress -= cancel;
            }
            return report;
        }
    }
}
