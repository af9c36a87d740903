using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Threading;
using DmeSchedulerServer;
using DmeSchedulerServer.Enums;
using gardelio.Licensing;
using gardelio.Matching.Project;

namespace DmeScheduler
{
    /// <summary>
    /// The agent: runs a task's project through the engine stage by stage and reports each stage
    /// on the agent pipe (INFO when done, ERROR when failed, WARNING when cancelled, then EXIT).
    /// A cancel read from the pipe stops the run before its next stage.
    /// </summary>
    public class TaskAgent
    {
        private readonly ProjectTask task;
        private StreamString pipe;
        /// <summary>
        /// Written by the reader thread and read by the run thread, hence volatile.
        /// </summary>
        private volatile bool cancelled;
        // Set by tests only, to begin behind the registration check.
        private bool registrationChecked;

        public TaskAgent(ProjectTask task)
        {
            this.task = task;
        }

        public void Run()
        {
            using (var client = new NamedPipeClientStream(".", AgentStringConstants.PipelineName, PipeDirection.InOut, PipeOptions.Asynchronous))
            {
                // Waits up to 10 000 ms for the server end to listen.
                client.Connect(10000);
                pipe = new StreamString(client);
                // Started only after pipe is set, because readCommands reads through it.
                new Thread(readCommands) { IsBackground = true }.Start();
                ProjectInfo project = new ProjectInfo();
                try
                {
                    string error = null;
                    // The stages are chained with &&, so the first that fails or meets a cancel
                    // stops the rest, and those are not reported at all. The registration check
                    // also passes on the expiry day itself.
                    bool finished = stage(StageType.CheckRegistration, () => registrationChecked || RegistrationWrapper.ExpirationDate >= DateTime.Today
                            ? "expires " + RegistrationWrapper.ExpirationDate.ToShortDateString()
                            : throw new InvalidOperationException("no valid registration (expires " + RegistrationWrapper.ExpirationDate.ToShortDateString() + ")"))
                        && stage(StageType.LoadTaskData, () =>
                        {
                            task.Load(false);
                            // The throw turns an unreadable project into a failed stage instead of
                            // a null result.
                            return task.Project == null ? throw new InvalidOperationException("the project can't be read") : task.Project.ProjectName;
                        })
                        && stage(StageType.CheckIfTaskCanBeExecuted, () => task.IsTaskValid(out error) ? null : throw new InvalidOperationException(error.Trim()))
                        && stage(StageType.LoadProject, () =>
                        {
                            project.Load(task.Jobs.ProjectFileName, false, false, null);
                            return project.ProjectName;
                        })
                        && stage(StageType.TransformData, () =>
                        {
                            project.RunTransformation(null);
                            return null;
                        })
                        && stage(StageType.CreateMatchEngine, () =>
                        {
                            project.CreateMatchEngine();
                            return null;
                        })
                        && stage(StageType.IndexData, () =>
                        {
                            project.MatchEngine.DoIndex();
                            return null;
                        })
                        && stage(StageType.MatchData, () =>
                        {
                            project.MatchEngine.DoMatch(3, true, 0);
                            return null;
                        })
                        && stage(StageType.ProcessFinalResults, () =>
                        {
                            project.MatchEngine.ProcessFinalResults(true);
                            return project.MatchEngine.FinalScoresGroupsTable.RecordCount + " grouped records";
                        });
                }
                finally
                {
                    // Runs whatever the stages did, so EXIT is always the last string the agent
                    // writes.
                    project.Dispose();
                    pipe.WriteString(AgentCommands.CommandExit);
                }
            }
        }

        // Runs one stage unless a cancel came, and reports how it ended.
        private bool stage(StageType type, Func<string> work)
        {
            ProcessStage stage = new ProcessStage(type);
            // Checked only between stages: a cancel that arrives during a stage lets that stage
            // finish and takes effect at the next one.
            if (cancelled)
            {
                stage.Status = StageStatus.Cancelled;
                pipe.WriteString(AgentCommands.CommandWarning + stage.Name + ": " + stage.Status);
                return false;
            }
            // The timing covers only the work and is reported only on success.
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                string result = work();
                stage.Status = StageStatus.Success;
                pipe.WriteString(AgentCommands.CommandInfo + stage.Name + ": " + stage.Status + (result == null ? "" : " - " + result) + " (" + watch.ElapsedMilliseconds + " ms)");
                return true;
            }
            catch (Exception exc)
            {
                stage.Status = StageStatus.Fail;
                // Only exc.Message is sent, without the exception type.
                pipe.WriteString(AgentCommands.CommandError + stage.Name + ": " + exc.Message);
                return false;
            }
        }

        private void readCommands()
        {
            try
            {
                string command;
                // An empty string ends the loop, and any command other than cancel is ignored.
                while ((command = pipe.ReadString()).Length > 0)
                {
                    if (command == AgentCommands.CommandCancel)
                    {
                        cancelled = true;
                    }
                }
            }
            catch (Exception)
            {
                // the run closed the pipe
            }
        }
    }
}
