/*
 * Exercises the logging stack from end to end. Two tests build a Serilog file sink in a fresh
 * GUID-named folder under the application base directory, write through it, then inspect and
 * delete the files. Two more change the shared logging settings or a log category, run a stored
 * flow by its handle, and look for that flow's fixed messages either in the application log file
 * or in the logging service's entries. Each test undoes its changes in a finally block: the file
 * tests dispose the logger and remove the folder, the level test restores the five saved level
 * flags, and the category test turns its category off. The private helpers read a log file that is
 * still open for writing and compare timestamps within a three-second window.
 */
namespace Decisions.UnitTests.Tests.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using TorveNor;
    using TorveNor.Design.Flow;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Services.Logging;
    using TorveNor.ServiceLayer.Utilities;
    using TorveNor.Utilities.FrameworkUnitTests;
    using TorveNor.Utilities.Logging;
    using Newtonsoft.Json.Linq;
    using Serilog.Core;
    using Serilog.Events;


    public class LoggingTest : IUnitTest
    {
        /// <summary>
        /// Used only by LoggingLevelTest, which also has locals named log; those hide this field
        /// there, so it is reached as this.log.
        /// </summary>
        private Log log = new Log(typeof(LoggingTest));

        public void TestWriteAndReadLogFile()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = "testing.log";
            // The "n" format gives 32 hex digits with no hyphens, so each run gets its own folder
            // and cleanup deletes only that folder.
            string loggingOutputDirectory = Path.Combine(baseDirectory, "Testing", Guid.NewGuid().ToString("n"));
            // The cast gives the concrete Serilog Logger, which cleanup needs so it can call
            // Dispose.
            Logger logger = new DecisionsLoggingConfiguration().ConfigureFileSink(Path.Combine(loggingOutputDirectory, fileName)) as Logger;
            DirectoryInfo directoryInfo = null;

            try
            {
                string logMessage = "This is test message.";

                // The text has no placeholders, so the MessageTemplate stored for this event
                // equals the text itself; the check below relies on that.
                logger.Write(LogEventLevel.Information, logMessage);

                // This is assigned only after the write succeeds, so if Write throws, cleanup
                // disposes the logger but leaves the folder in place.
                directoryInfo = new DirectoryInfo(loggingOutputDirectory);
                var files = directoryInfo.GetFiles();
                // Equals is an exact, case-sensitive match on the bare file name.
                var fileInfo = files.FirstOrDefault(t => t.Name.Equals(fileName));

                FrameworkUnitTestAssertion.Assert(fileInfo != null, $"{fileName} file suppose to be created but it is not.");

                string[] lines = this.Read(fileInfo);

                // The test expects each event as one JSON line, so a single Write must give
                // exactly one line.
                FrameworkUnitTestAssertion.AssertEqual(lines.Length, 1, $"{fileName} file does not contains correct log.");
                var jsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(lines.FirstOrDefault());
                FrameworkUnitTestAssertion.AssertEqual(jsonData.Value<string>("MessageTemplate"), logMessage, $"{fileName} file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(jsonData.Value<string>("Level"), "Information", $"{fileName} file does not contains correct log.");
            }
            finally
            {
                this.DisposeLoggerAndDirectory(logger, directoryInfo);
            }
        }

        public void TestRollingFiles()
        {
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            string fileName = "testing.log";
            string loggingOutputDirectory = Path.Combine(baseDirectory, "Testing", Guid.NewGuid().ToString("n"));
            // 10485760 is 10 × 1024 × 1024.
            int maximumFileSizeInBytes = 10485760;// 10 MB
            // This passes the path, a true flag, the per-file size limit and 10; the assertions
            // below expect the output split into at least 10 files, each close to the limit.
            Logger logger = new DecisionsLoggingConfiguration().ConfigureFileSink(Path.Combine(loggingOutputDirectory, fileName), true, maximumFileSizeInBytes, 10) as Logger;
            DirectoryInfo directoryInfo = null;

            try
            {
                int length = 0;
                // The threshold is 10485760 × 10 + 1000 = 104858600 characters; default GUID
                // strings are 36 characters, so this takes about 2,912,740 writes. Only message
                // characters are counted, so the bytes on disk are at least that many.
                while (length < (maximumFileSizeInBytes * 10) + 1000)
                {
                    string logMessage = Guid.NewGuid().ToString();

                    logger.Write(LogEventLevel.Information, logMessage);
                    length += logMessage.Length;
                }

                directoryInfo = new DirectoryInfo(loggingOutputDirectory);

                // GetFiles is called again on each assertion, so each one reads the folder afresh.
                FrameworkUnitTestAssertion.Assert(directoryInfo.GetFiles().Length >= 10, "should be at least 10 files");
                // The threshold is 10485760 − 1000 = 10484760 bytes.
                FrameworkUnitTestAssertion.Assert(directoryInfo.GetFiles()[0].Length > maximumFileSizeInBytes - 1000, "files should be big");
            }
            finally
            {
                this.DisposeLoggerAndDirectory(logger, directoryInfo);
            }
        }

        public void LoggingLevelTest()
        {
            // This is the handle of the stored flow that, by the checks below, writes "This is …
            // level log" at each of the five levels.
            string workflow_Logging_LevelTestHandle = "eb5b40db-a8e0-11eb-aaa1-408d5c973c5c";
            Settings settings = Settings.GetSettings();
            // The five current flags are saved so the finally block can put them back whatever
            // happens in between.
            bool debugPreviousLoggingSetting = settings.LogDebug;
            bool errorPreviousLoggingSetting = settings.LogError;
            bool fatalPreviousLoggingSetting = settings.LogFatal;
            bool infoPreviousLoggingSetting = settings.LogInfo;
            bool warnPreviousLoggingSetting = settings.LogWarn;

            try
            {
                /// NOTE: Do not change the "Logs" directory name, because it is hardcoded in CI build step.
                string loggingOutputDirectory = Path.Combine(Directory.GetCurrentDirectory(), "Logs");
                DirectoryInfo directoryInfo = new DirectoryInfo(loggingOutputDirectory);

                // Fatal and Info are turned off here, as the Info and Fatal checks below expect.
                settings.LogFatal = false;
                settings.LogInfo = false;
                // The flags are persisted and then reloaded so they are in effect before the flow
                // runs; every settings change in this test uses the same pair.
                Settings.SaveSettings();
                Settings.ReloadSettings();

                // NOTE: No need to use "using" for FlowEngine so designer won't open the logging test, becauase opening designer will turn on Fatal which is default log value.
                FlowEngine.StartSyncFlow(workflow_Logging_LevelTestHandle);

                // Fresh GUIDs make sure a matching line can come only from this run's direct
                // writes, not from earlier content in the shared log file.
                string infoLogMessage = Guid.NewGuid().ToString("n");
                string fatalLogMessage = Guid.NewGuid().ToString("n");

                // These entries are written straight through the field logger, next to the flow's
                // output, so the level switches are checked for code-written entries too.
                this.log.Write(new LogData(LogSeverity.Info, nameof(this.LoggingLevelTest), infoLogMessage));
                this.log.Write(new LogData(LogSeverity.Fatal, nameof(this.LoggingLevelTest), fatalLogMessage));

                // The file name is the AppDomain friendly name plus ".log". The file is looked up
                // once here and read again after the second phase.
                var fileInfo = directoryInfo.GetFiles().FirstOrDefault(t => t.Name.Equals($"{AppDomain.CurrentDomain.FriendlyName}.log"));
                string[] lines = this.Read(fileInfo);
                string log = lines.FirstOrDefault(s => s.Contains("This is info level log"));

                // FirstOrDefault gives null when no line matches, so IsNullOrEmpty passes when no
                // line matched.
                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(log), "Info level log should not written in log file if it is marked as false in setting");

                string fatalLog = lines.FirstOrDefault(s => s.Contains("This is fatal level log"));

                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(fatalLog), "Fatal level log should not written in log file if it is marked as false in setting");

                log = lines.FirstOrDefault(s => s.Contains(infoLogMessage));

                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(log), "Info level log should not written in log file if it is marked as false in setting");

                fatalLog = lines.FirstOrDefault(s => s.Contains(fatalLogMessage));

                FrameworkUnitTestAssertion.Assert(string.IsNullOrEmpty(fatalLog), "Fatal level log should not written in log file if it is marked as false in setting");

                // A fresh settings object is fetched after the reload before it is changed again.
                settings = Settings.GetSettings();
                settings.LogError = true;
                settings.LogFatal = true;
                settings.LogInfo = true;
                settings.LogWarn = true;
                settings.LogDebug = true;
                Settings.SaveSettings();
                Settings.ReloadSettings();

                // NOTE: No need to use "using" for FlowEngine so designer won't open the logging test, becauase opening designer will turn on Fatal which is default log value.
                FlowEngine.StartSyncFlow(workflow_Logging_LevelTestHandle);

                this.log.Write(new LogData(LogSeverity.Info, nameof(this.LoggingLevelTest), infoLogMessage));
                this.log.Write(new LogData(LogSeverity.Fatal, nameof(this.LoggingLevelTest), fatalLogMessage));

                // The whole file is read again, so lines written in the first phase are still
                // among the results.
                lines = this.Read(fileInfo);

                string debugLog = lines.FirstOrDefault(s => s.Contains("This is debug level log"));
                string errorLog = lines.FirstOrDefault(s => s.Contains("This is error level log"));
                fatalLog = lines.FirstOrDefault(s => s.Contains("This is fatal level log"));
                log = lines.FirstOrDefault(s => s.Contains("This is info level log"));
                string warnLog = lines.FirstOrDefault(s => s.Contains("This is warn level log"));
                string fatalMessageLog = lines.FirstOrDefault(s => s.Contains(fatalLogMessage));
                string infoMessageLog = lines.FirstOrDefault(s => s.Contains(infoLogMessage));

                // Phase two turns on all five flags, so each level's message must now be present.
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(debugLog), "Debug level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(errorLog), "Error level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(fatalLog), "Fatal level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(log), "Info level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(warnLog), "Warn level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(infoMessageLog), "Info level log is not written in log file even after it marked as true in setting file");
                FrameworkUnitTestAssertion.Assert(!string.IsNullOrEmpty(fatalMessageLog), "Fatal level log is not written in log file even after it marked as true in setting file");

                // Each matched line is handed to the shared JSON helper, and its MessageTemplate
                // and Level fields are checked below.
                var debugLogjsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(debugLog);
                var errorLogjsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(errorLog);
                var fatalLogjsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(fatalLog);
                var infoLogjsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(log);
                var warnLogjsonData = JaltaTec.UnitTests.Tests.Utilities.Helpers.ValidateJSONData(warnLog);

                FrameworkUnitTestAssertion.AssertEqual(debugLogjsonData.Value<string>("MessageTemplate"), "This is debug level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                // Level holds Serilog's level names, so Info appears as "Information" and Warn as
                // "Warning".
                FrameworkUnitTestAssertion.AssertEqual(debugLogjsonData.Value<string>("Level"), "Debug", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");

                FrameworkUnitTestAssertion.AssertEqual(errorLogjsonData.Value<string>("MessageTemplate"), "This is error level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(errorLogjsonData.Value<string>("Level"), "Error", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");

                FrameworkUnitTestAssertion.AssertEqual(fatalLogjsonData.Value<string>("MessageTemplate"), "This is fatal level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(fatalLogjsonData.Value<string>("Level"), "Fatal", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");

                FrameworkUnitTestAssertion.AssertEqual(infoLogjsonData.Value<string>("MessageTemplate"), "This is info level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(infoLogjsonData.Value<string>("Level"), "Information", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");

                FrameworkUnitTestAssertion.AssertEqual(warnLogjsonData.Value<string>("MessageTemplate"), "This is warn level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(warnLogjsonData.Value<string>("Level"), "Warning", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
            }
            finally
            {
                // The settings are restored and saved even when an assertion fails, so later tests
                // see the flags as they were.
                settings = Settings.GetSettings();
                settings.LogDebug = debugPreviousLoggingSetting;
                settings.LogError = errorPreviousLoggingSetting;
                settings.LogFatal = fatalPreviousLoggingSetting;
                settings.LogInfo = infoPreviousLoggingSetting;
                settings.LogWarn = warnPreviousLoggingSetting;
                Settings.SaveSettings();
                Settings.ReloadSettings();
            }
        }

        public void LogCategoryTest()
        {
            // This is the handle of the stored flow used for the category test; the checks below
            // expect it to write the five level messages under categoryName.
            string workflow_Logging_LevelTestHandle = "2608fe94-a97e-11eb-aaa2-408d5c973c5c";
            string categoryName = "LoggingTest_LogCategorySettingsTest";

            // NOTE: No need to use "using" for FlowEngine so designer won't open the logging test, becauase opening designer will turn on Fatal which is default log value.
            FlowEngine.StartSyncFlow(workflow_Logging_LevelTestHandle);

            try
            {
                // The category is turned on for the current user context, and the finally block
                // turns it off again.
                LoggingService.Instance.TurnOnLogCategory(UserContextHolder.GetCurrent(), categoryName);

                // NOTE: No need to use "using" for FlowEngine so designer won't open the logging test, becauase opening designer will turn on Fatal which is default log value.
                FlowEngine.StartSyncFlow(workflow_Logging_LevelTestHandle);

                // The time is captured after the second run; each entry's TimeStamp must fall
                // within three seconds of it.
                DateTime time = DateTime.Now;
                LogEntry[] logs = LoggingService.Instance.GetLogs(UserContextHolder.GetCurrent());
                // Entries are filtered by category first, then the first entry of each severity is
                // taken; any severity with no entry stays null and fails its AssertNotNull.
                LogEntry[] myLogs = logs.Where(s => s.Category == categoryName).ToArray();
                LogEntry infoLog = myLogs.FirstOrDefault(s => LogSeverity.Info == s.Severity);
                LogEntry warnLog = myLogs.FirstOrDefault(s => LogSeverity.Warn == s.Severity);
                LogEntry debugLog = myLogs.FirstOrDefault(s => LogSeverity.Debug == s.Severity);
                LogEntry fatalLog = myLogs.FirstOrDefault(s => LogSeverity.Fatal == s.Severity);
                LogEntry errorLog = myLogs.FirstOrDefault(s => LogSeverity.Error == s.Severity);

                FrameworkUnitTestAssertion.AssertNotNull(infoLog, "Info level log is not written in log file even after Logging Category is enabled");
                FrameworkUnitTestAssertion.AssertNotNull(warnLog, "Warn level log is not written in log file even after Logging Category is enabled");
                FrameworkUnitTestAssertion.AssertNotNull(debugLog, "Debug level log is not written in log file even after Logging Category is enabled");
                FrameworkUnitTestAssertion.AssertNotNull(fatalLog, "Fatal level log is not written in log file even after Logging Category is enabled");
                FrameworkUnitTestAssertion.AssertNotNull(errorLog, "Error level log is not written in log file even after Logging Category is enabled");

                FrameworkUnitTestAssertion.AssertEqual(infoLog.Message, "This is info level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(warnLog.Message, "This is warn level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(debugLog.Message, "This is debug level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(fatalLog.Message, "This is fatal level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.AssertEqual(errorLog.Message, "This is error level log", $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");

                // IsDateTimeEqual ignores the sign of the difference, so entries stamped slightly
                // before the captured time still pass.
                FrameworkUnitTestAssertion.Assert(this.IsDateTimeEqual(infoLog.TimeStamp, time), $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.Assert(this.IsDateTimeEqual(warnLog.TimeStamp, time), $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.Assert(this.IsDateTimeEqual(debugLog.TimeStamp, time), $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.Assert(this.IsDateTimeEqual(fatalLog.TimeStamp, time), $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
                FrameworkUnitTestAssertion.Assert(this.IsDateTimeEqual(errorLog.TimeStamp, time), $"{AppDomain.CurrentDomain.FriendlyName}.log file does not contains correct log.");
            }
            finally
            {
                // This runs even when an assertion fails, so the category does not stay on for
                // later tests.
                LoggingService.Instance.TurnOffLogCategory(UserContextHolder.GetCurrent(), categoryName);
            }
        }

        private void DisposeLoggerAndDirectory(Logger logger, DirectoryInfo directoryInfo)
        {
            // The logger is disposed first so it releases its file handles; deleting a file that
            // is still open can fail. The null-conditional covers a logger the cast left null.
            logger?.Dispose();
            // The recursive delete removes the folder together with every file the sink wrote in
            // it.
            directoryInfo?.Delete(true);
        }

        private string[] Read(FileInfo fileInfo)
        {
            List<string> lines = new List<string>();

            // FileShare.ReadWrite lets the file open while the logger still holds it for writing;
            // a stricter share mode would make the open fail.
            using (FileStream fs = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader reader = new StreamReader(fs))
            {
                string line = string.Empty;

                // ReadLine returns null at end of stream, so an empty file gives an empty array.
                while ((line = reader.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            }

            return lines.ToArray();
        }

        private bool IsDateTimeEqual(DateTime date1, DateTime date2)
        {
            // For example, 12:00:05 − 12:00:03 gives +2 s, and 12:00:03 − 12:00:07 gives −4 s.
            TimeSpan difference = date1 - date2;

            // A negative difference is flipped, so the comparison is by absolute distance: −4 s
            // becomes 4 s.
            if (difference.TotalMinutes < TimeSpan.Zero.TotalMinutes)
                difference = difference.Negate();

            // Exactly 3 seconds still counts as equal; in the examples above, 2 s is true and 4 s
            // is false.
            return difference.TotalSeconds <= 3;
        }
    }
}
