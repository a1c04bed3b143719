/*
 * Starts the stored program with its stored arguments each time the scheduler runs the item. It
 * waits for the program to end and fails the run when the exit code is not zero. Both strings are
 * WritableValue fields persisted with the job; only the program is required.
 */
using System.Diagnostics;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    /// <summary>
    /// Scheduled job that runs a program with its arguments and waits for it to end; a non-zero
    /// exit code fails the run.
    /// </summary>
    [ValidationRules]
    [Writable]
    public class InvokeCommandLineCommandJob : IScheduledItem
    {
        private Log log = new Log("Scheduled Job");

        [WritableValue]
        private string commandline;
        [WritableValue]
        private string commandlineargs;

        public InvokeCommandLineCommandJob(string commandline, string commandlineargs)
        {
            this.commandline = commandline;
            this.commandlineargs = commandlineargs;
        }

        public InvokeCommandLineCommandJob()
        {}

        [PropertyClassification(new string[] { "Command Job Information" }, "Command Line", 0)]
        [RequiredProperty("Commandline is Required Field")]
        public string Commandline
        {
            get { return commandline; }
            set { commandline = value; }
        }

        [PropertyClassification(new string[] { "Command Job Information" }, "Arguments", 1)]
        public string Commandlineargs
        {
            get { return commandlineargs; }
            set { commandlineargs = value; }
        }

        public void RunScheduledItem()
        {
            log.Debug("Invoking command {0} {1}", commandline, commandlineargs);
            // With UseShellExecute false, Commandline must name an executable that is started
            // directly rather than a document opened through its file association. A null argument
            // string is passed as empty, and the Process is disposed when the block ends.
            using (Process process = Process.Start(new ProcessStartInfo(commandline, commandlineargs ?? string.Empty) { UseShellExecute = false }))
            {
                // WaitForExit has no timeout, so the scheduler thread stays here for as long as
                // the program runs; ExitCode can only be read after the exit.
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new LoggedException(string.Format("Command '{0}' ended with exit code {1}", commandline, process.ExitCode));
            }
        }

        public override string ToString()
        {
            return string.Format("InvokeCommandLineCommandJob: {0}", commandline);
        }

        public string ShortTypeName { get { return "Command Job"; } }
        public bool IsHidden { get { return false; } }
    }
}
