/*
 * Provides named loggers that turn each call into a LogData record, keep it in a per-thread chain
 * of recent records, filter it by severity and hand it to each registered ILogWriter, the first
 * being a SerilogWritter created when the class is first used. The severity helpers, including the
 * obsolete ones that take a source object, all go through the private Write overloads into
 * Write(LogData). Static state shared by every instance holds the writer list, a duplicate-message
 * cache, the known category names and the log file settings. The static constructor must build the
 * two dictionaries before Initialize runs. Static helpers read stored entries back as JSON and
 * decide whether a Serilog event passes a sink's level and category settings.
 */
using TorveNor.ServiceLayer.Services.Logging;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TorveNor
{
    /**
	 * Log structures<p>
     * logging<p>
	 */
    public sealed class Log
    {
        /// <summary>
        /// The SerilogWritter created in Initialize. LogRead and LogClear go through this writer
        /// alone, not through the other entries in the writers list.
        /// </summary>
        static TorveNor.Utilities.Logging.SerilogWritter writer;

        private static bool readLogCategoriesDisabled = false;

        // activity
        [ThreadStatic]
        internal static TorveNor.Utilities.Data.SimpleLinkList<Tuple<string, string[], long>> activityLog;
        [ThreadStatic]
        internal static long itemNumber = 0;

        private static List<ILogWriter> writers = new List<ILogWriter>();
        private static bool isInitialzed = false;
        private static string logFilePath = null;
        private static string logFileFolder = null;
        /// <summary>
        /// Default is 10 * 1024 * 1024 = 10,485,760 bytes. This and the following file settings are
        /// exposed through the properties below.
        /// </summary>
        private static long logFileMaxSize = 10 * 1024 * 1024;
        private static int logMaxBackups = 10;
        private static bool logToFile = true;

        #region Convenience Stuff

        /// <summary>
        /// Appends to the calling thread's trail and keeps only the last 25 entries. The 26th add
        /// removes the oldest entry, so sequence numbers 1 to 25 remain. The counter restarts at 0
        /// only when the thread's list is first created.
        /// </summary>
        internal static void ActivityLogForExceptions(string activity, params string[] values)
        {
            if (activityLog == null)
            {
                activityLog = new TorveNor.Utilities.Data.SimpleLinkList<Tuple<string, string[], long>>();
                itemNumber = 0;
            }
            activityLog.Add(new Tuple<string, string[], long>(activity, values, itemNumber++));
            if (activityLog.Count > 25)
                activityLog.RemoveFirst();
        }

        public static string LogFilePath
        {
            get
            {
                // With no explicit path, the file is named after the application domain inside
                // LogFileFolder; for example, a domain named Worker gives Worker.log.
                if (logFilePath == null)
                    return System.IO.Path.Combine(Log.LogFileFolder, System.AppDomain.CurrentDomain.FriendlyName + ".log");
                else
                    return logFilePath;
            }
            set
            {
                logFilePath = value;
            }
        }
        public static string LogFileFolder
        {
            get
            {
                // Computed once and then cached. The Logs folder under the base directory is
                // created if it is missing, and if checking or creating it throws, the base
                // directory itself is used instead.
                if (logFileFolder == null)
                {
                    logFileFolder = System.IO.Path.Combine(TorveNor.ServiceLayer.BaseDirectoryConstant.BaseDirectory, "Logs");
                    try
                    {
                        if (!Directory.Exists(logFileFolder))
                        {
                            Directory.CreateDirectory(logFileFolder);
                        }
                    }
                    catch
                    {
                        logFileFolder = TorveNor.ServiceLayer.BaseDirectoryConstant.BaseDirectory;
                    }
                }
                return logFileFolder;
            }
        }
        public static long LogFileMaxSize
        {
            get
            {
                return logFileMaxSize;
            }
            set
            {
                logFileMaxSize = value;
            }
        }
        public static int LogMaxBackups
        {
            get
            {
                return logMaxBackups;
            }
            set
            {
                logMaxBackups = value;
            }
        }
        public static bool LogToFile
        {
            get
            {
                return logToFile;
            }
            set
            {
                logToFile = value;
            }
        }


        #endregion
        #region Log Writers
        /// <summary>
        /// Writers added here receive every record that passes the level check in Write(LogData),
        /// after the Serilog writer that Initialize added.
        /// </summary>
        public static void AddLogWriter(ILogWriter writer)
        {
            writers.Add(writer);
        }
        #endregion

        // Log objects
        // -----------
        private string name;
        /// <summary>
        /// Head and tail of the calling thread's chain of recent LogData records, linked through
        /// Next. threadLogSize counts every record ever written on the thread, not the current
        /// length of the chain.
        /// </summary>
        [ThreadStatic]
        internal static LogData headLink;
        [ThreadStatic]
        internal static LogData endLink;
        [ThreadStatic]
        internal static int threadLogSize = 0;

        /// <summary>
        /// Window used by ShouldFilter: a repeat of the same text within this many seconds is
        /// dropped by the FilteredForDuplicates methods.
        /// </summary>
        public static int duplicateMessageTimingInSeconds = 300;
        public static bool filterDuplicateMessages = false;

        /// <summary>
        /// Maps a severity-prefixed message text to the time it was last let through. No code in
        /// this class removes entries from it.
        /// </summary>
        private static SyncDictionary<string, DateTime> messageCache;

        /// <summary>
        /// Holds every category name seen by a constructor or by CheckAndAddLoggingCategory;
        /// GetLoggingCategories lists these names.
        /// </summary>
        private static SyncDictionary<string, LogCategorySetting> categorySettings;

        // Constructors
        // ------------
        public Log(string name)
        {
            // Null or empty names become n/a, so every logger has a category name and a key in
            // categorySettings.
            if (String.IsNullOrEmpty(name))
            {
                name = "n/a";
            }
            this.name = name;

            // Loggers that share a name share one LogCategorySetting. Later constructions with the
            // same name leave the existing setting unchanged.
            if(!categorySettings.ContainsKey(name))
            {
                categorySettings[name] = new LogCategorySetting(name);
            }
        }

        public Log(Type type)
            : this(type.Name)
        {
        }

        // C'tor stuff
        static Log()
        {
            // The dictionaries are created before Initialize, so they exist before any constructor
            // or static helper uses them.
            messageCache = new SyncDictionary<string, DateTime>();
            categorySettings = new SyncDictionary<string, LogCategorySetting>();
            Initialize();
        }

        private static void Initialize()
        {
            try
            {
                if (isInitialzed)
                    return;
                // The flag is set before configuring, so a later call does nothing even if
                // configuration threw the first time.
                isInitialzed = true;
                DecisionsLoggingConfiguration.Configure();
                writer = new SerilogWritter();
                writers.Add(writer);
            }
            catch (Exception ex)
            {
                // The failure is written to the backup file and then rethrown. Raised from the
                // static constructor, it surfaces as a TypeInitializationException on any later
                // use of Log.
                LogBackup.WriteLoggingErrorInBackupFile(ex);
                throw;
            }
        }


        // privates
        // --------
        private void Write(LogSeverity level, string message, params object[] arguments)
        {
            Write(new LogData(level, this.name, message, arguments));
        }
        private void Write(LogSeverity level, Exception ex, string message, params object[] arguments)
        {
            // Exception keeps the full ToString text, including the stack trace, and
            // OriginalException keeps the exception object itself.
            Write(new LogData(level, this.name, message, arguments) { Exception = ex.ToString(), OriginalException = ex});
        }
        internal void Write(LogData data)
        {
            // Every record, whatever its level, is linked into the thread's chain first, so recent
            // history is kept even for messages that are never written out.
            threadLogSize++;
            if (headLink == null)
                headLink = data;
            if (endLink == null)
            {
                endLink = data;
            }
            else
            {
                endLink.Next = data;
                endLink = data;
            }
            // Once more than 500 records have been written on the thread, each new record drops
            // the head, so the chain keeps the latest 500. For example, the 501st write links its
            // record and drops the first one.
            if (threadLogSize > 500)
            {
                LogData oldHead = headLink;
                headLink = oldHead.Next;
                oldHead.Next = null;
            }

            // Verbose and any other unlisted level fall to default and reach the writers without a
            // level check here.
            switch (data.Level)
            {
                case LogSeverity.Debug:
                    if (!this.IsDebugEnabled) return;
                    break;
                case LogSeverity.Info:
                    if (!this.IsInfoEnabled) return;
                    break;
                case LogSeverity.Warn:
                    if (!this.IsWarnEnabled) return;
                    break;
                case LogSeverity.Error:
                    if (!this.IsErrorEnabled) return;
                    break;
                case LogSeverity.Fatal:
                    if (!this.IsFatalEnabled) return;
                    break;
                default:
                    break;
            }

            // Each writer is tried in turn. A failure is recorded in the backup file and does not
            // stop the remaining writers.
            foreach (ILogWriter writer in writers)
            {
                try
                {
                    writer.Write(data);
                }
                catch (Exception ex)
                {
                    LogBackup.WriteLoggingErrorInBackupFile(ex);
                }
            }
        }

        public void LogInitialize(string message)
        {
            // Uses an empty category and Warn severity, through the LogData constructor that takes
            // an explicit timestamp.
            Write(new LogData(DateUtilities.Now(), LogSeverity.Warn, string.Empty, message, new object[] { }));
        }

        // Fatal
        // -----
        [Obsolete]
        public void LogFatal(object sourceObject, string message, Exception ex)
        {
            Fatal(message, ex);
        }

        public void Fatal(string message, Exception ex)
        {
            this.Write(LogSeverity.Fatal, ex, message);
        }

        [Obsolete]
        public void LogFatal(object sourceObject, string message, params object[] arguments)
        {
            Fatal(message, arguments);
        }
        public void Fatal(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Fatal, message, arguments);
        }
        // Exception Handling -
        // ---------

        [Obsolete]
        public void LogException(object sourceObject, Exception ex)
        {
            // Messages containing the [BusinessRule] marker are downgraded to Warn and all others
            // are logged as Error. The exception message serves as the template, with no
            // arguments.
            if(ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                Write(LogSeverity.Warn, ex, ex.Message);
                return;
            }
            this.Write(LogSeverity.Error, ex, ex.Message);
        }

        public void Exception(Exception ex)
        {
            if(ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                Write(LogSeverity.Warn, ex, ex.Message);
                return;
            }
            this.Write(LogSeverity.Error, ex, ex.Message);
        }

        [Obsolete]
        public void LogException(object sourceObject, Exception ex, string message, params object[] arguments)
        {
            Exception(ex, message, arguments);
        }
        public void Exception(Exception ex, string message, params object[] arguments)
        {
            // The marker is looked for in the exception's message, not in the message the caller
            // supplied.
            if(ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                this.Write(LogSeverity.Warn, ex, message, arguments);
                return;
            }
            this.Write(LogSeverity.Error, ex, message, arguments);
        }

        [Obsolete]
        public void LogException(object sourceObject, string message, params object[] arguments)
        {
            Exception(message, arguments);
        }
        /// <summary>
        /// Message-only errors skip the [BusinessRule] check and are always logged as Error.
        /// </summary>
        public void Exception(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Error, message, arguments);
        }


        [Obsolete]
        public void LogError(object sourceObject, Exception ex)
        {
            Exception(ex);
        }

        /// <summary>
        /// Goes through Exception(ex), so the [BusinessRule] downgrade applies here too.
        /// </summary>
        public void Error(Exception ex)
        {
            Exception(ex);
        }

        [Obsolete]
        public void LogError(object sourceObject, Exception ex, string message)
        {
            Error(ex, message);
        }

        /// <summary>
        /// Arguments are formatted first, so the cache key is the final text. The "error" prefix
        /// keeps this key apart from the same text logged at another level. When a duplicate is
        /// dropped, nothing is written and the thread's chain is not updated.
        /// </summary>
        public void LogErrorFilteredForDuplicates(object sourceObject, string message, params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                message = string.Format(message, arguments);
            }

            if (ShouldFilter("error" + message))
            {
                return;
            }

            Error(message);
        }

        public void Error(Exception ex, string message)
        {
            Exception(ex, message);
        }

        [Obsolete]
        public void LogError(object sourceObject, string message)
        {
            Exception(message);
        }
        public void Error(string message)
        {
            Exception(message);
        }



        // Debug
        // -----

        [Obsolete]
        public void LogDebug(object sourceObject, string message, params object[] arguments)
        {
            Debug(message, arguments);
        }
        public void Debug(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Debug, message, arguments);
        }
        public void Debug(Exception ex, string message, params object[] arguments)
        {
            this.Write(LogSeverity.Debug, ex, message, arguments);
        }
        public void Debug(Exception ex)
        {
            // A null array is passed as the params argument itself, so the record carries no
            // arguments.
            this.Write(LogSeverity.Debug, ex, ex.Message, null);
        }

        /// <summary>
        /// Verbose records are not gated by any of the Is...Enabled properties in Write(LogData).
        /// </summary>
        public void Verbose(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Verbose, message, arguments);
        }
        public void Verbose(Exception ex, string message, params object[] arguments)
        {
            this.Write(LogSeverity.Verbose, ex, message, arguments);
        }
        public void Verbose(Exception ex)
        {
            this.Write(LogSeverity.Verbose, ex, ex.Message, null);
        }

        public void LogDebugFilteredForDuplicates(object sourceObject, string message, params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                message = string.Format(message, arguments);
            }

            if (ShouldFilter("debug" + message))
            {
                return;
            }

            Debug(message);
        }

        // Info
        // ----

        public void Info(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Info, message, arguments);
        }
        public void Info(Exception ex, string message, params object[] arguments)
        {
            this.Write(LogSeverity.Info, ex, message, arguments);
        }
        public void Info(Exception ex)
        {
            this.Write(LogSeverity.Info, ex, ex.Message, null);
        }

        public void Info(string message)
        {
            // Passing null selects the params overload with a null argument array, rather than
            // calling this method again.
            Info(message, null);
        }

        [Obsolete]
        public void LogInfo(object sourceObject, string message, params object[] arguments)
        {
            Info(message, arguments);
        }

        [Obsolete]
        public void LogInfoFilteredForDuplicates(object sourceObject, string message, params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                message = string.Format(message, arguments);
            }

            if (ShouldFilter("info" + message))
            {
                return;
            }

            Info(message);
        }

        // Warn
        // ----

        public void Warn(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Warn, message, arguments);
        }
        public void Warn(Exception ex, string message, params object[] arguments)
        {
            this.Write(LogSeverity.Warn, ex, message, arguments);
        }

        public void Warn(string message)
        {
            Warn(message, null);
        }

        /// <summary>
        /// Passes the flow id and a null argument list to a LogData constructor that takes an
        /// explicit timestamp. The record then goes through the usual level check.
        /// </summary>
        public void LogWithFlowId(LogSeverity severity, string message, string flowId)
        {
            Write(new LogData(DateUtilities.Now(), severity, name, message, flowId, null));
        }

        [Obsolete]
        public void LogWarn(object sourceObject, string message, params object[] arguments)
        {
            Warn(message, arguments);
        }

        [Obsolete]
        public void LogWarnFilteredForDuplicates(object sourceObject, string message, params object[] arguments)
        {
            WarnFilteredForDuplicates(message, arguments);
        }

        public void WarnFilteredForDuplicates(string message, params object[] arguments)
        {
            if (arguments != null && arguments.Length > 0)
            {
                message = string.Format(message, arguments);
            }

            if (ShouldFilter("warn" + message))
            {
                return;
            }

            Warn(message);
        }

        /// <summary>
        /// The first time a key is seen, the current time is stored and the message is let through.
        /// Later calls are dropped until the stored time plus duplicateMessageTimingInSeconds lies
        /// in the past, and then the stored time is reset. With the default of 300, a message is
        /// logged at 0 s, dropped at 100 s, and logged again at 301 s, where a new window starts.
        /// </summary>
        private static bool ShouldFilter(string message)
        {
            DateTime lastMessageTime;

            if (!messageCache.TryGetValue(message, out lastMessageTime))
            {
                messageCache[message] = DateUtilities.FastNow();
                return false;
            }

            if (lastMessageTime.AddSeconds(duplicateMessageTimingInSeconds) < DateUtilities.FastNow())
            {
                messageCache[message] = DateUtilities.FastNow();
                return false;
            }

            return true;
        }

        // Data Members

        public bool IsFatalEnabled
        {
            get
            {
                // Each level property asks the global LogSettings about the matching Serilog
                // level; the logger's own name plays no part in the answer.
                return TorveNor.Utilities.Logging.LogSettings.CheckLevelEnabled(LogEventLevel.Fatal);
            }
        }

        public bool IsErrorEnabled
        {
            get
            {
                return
                    TorveNor.Utilities.Logging.LogSettings.CheckLevelEnabled(LogEventLevel.Error);
            }
        }

        public bool IsWarnEnabled
        {
            get
            {
                return TorveNor.Utilities.Logging.LogSettings.CheckLevelEnabled(LogEventLevel.Warning);
            }
        }

        public bool IsInfoEnabled
        {
            get
            {

                return TorveNor.Utilities.Logging.LogSettings.CheckLevelEnabled(LogEventLevel.Information);
            }
        }

        public bool IsDebugEnabled
        {
            get
            {
                return TorveNor.Utilities.Logging.LogSettings.CheckLevelEnabled(LogEventLevel.Debug);
            }
        }

        public static bool Running { get; set; }

        public static string[] GetLoggingCategories()
        {
            // Keys are already unique, and the result is sorted with the default string ordering.
            return categorySettings.Keys.Distinct().OrderBy(item => item).ToArray();
        }

        public static void CheckAndAddLoggingCategory(string categoryName)
        {

            // Blank or whitespace-only names are ignored.
            if (string.IsNullOrWhiteSpace(categoryName))
                return;
            if (!categorySettings.ContainsKey(categoryName))
                categorySettings.TryAdd(categoryName, new LogCategorySetting(categoryName));
        }

        /// <summary>
        /// True only when some sink has a category with exactly this name and at least one level. A
        /// null at any step makes the result false.
        /// </summary>
        public bool IsCategoryEnabled(string cat)
        {
            //Select any category with the named cat, and check that its levels are enabled
            return LogSettings.GetSettings()?.SinkSettings?.Select(t => t.Value)?
                .Any(t => t.LogCategorySettings?.Any(t => t.CategoryName.Equals(cat) && t.CategoryLevels?.Any() == true) == true) == true;
        }



        /// <summary>
        /// Reads stored entries through the Serilog writer. Any exception yields an empty array,
        /// and a null writer yields null.
        /// </summary>
        public static IEnumerable<string> LogRead()
        {
            try
            {
                return writer?.Read();
            }
            catch
            {
                return new string[0];
            }
        }

        public static void LogClear()
        {
            try
            {
                // Failures while clearing are ignored.
                writer?.Clear();
            }
            catch { }
        }

        public static LogEntry[] GetLogs()
        {
            return GetLogEntries(LogRead());
        }

        static LogEntry[] GetLogEntries(IEnumerable<string> logs)
        {
            if (!logs.Any())
            {
                return new LogEntry[0];
            }

            var logEntries = new List<LogEntry>();
            try
            {
                // Each stored string is one JSON object. Joining them with commas and wrapping the
                // result in brackets forms a JSON array, so {..} and {..} become [{..},{..}].
                StringBuilder stringBuilder = new StringBuilder(string.Join(',', logs));
                stringBuilder.Insert(0, "[");
                stringBuilder.Append("]");
                var entries = JsonConvert.DeserializeObject<LogDataInfo[]>(stringBuilder.ToString());
                foreach (var entry in entries)
                {
                    LogEntry logEntry = new LogEntry();
                    // The id joins the timestamp's tick count with the message template, so two
                    // entries with the same time and template get the same id.
                    logEntry.Id = entry.Timestamp.Ticks.ToString() + entry.MessageTemplate;
                    logEntry.Category = entry.Properties?.Category;
                    logEntry.Exception = entry.Exception;
                    logEntry.Severity = entry.Severity;
                    logEntry.Message = entry.MessageTemplate;
                    logEntry.TimeStamp = entry.Timestamp;
                    logEntry.Properties = entry.Properties;
                    logEntries.Add(logEntry);
                }
            }
            catch (Exception) { }
            // A parse failure is swallowed. Entries built before the failure are returned, which
            // is none if the array failed to deserialize.
            return logEntries.ToArray();
        }

        /// <summary>
        /// Uses the sink's own setting or the global one. An event passes if its level is listed
        /// there. Failing that, and only when category settings exist, its Category property must
        /// be a scalar whose value names a category setting that enables the event's level.
        /// </summary>
        public static bool IncludeLog(AbstractSinkSetting SinkSettings, Serilog.Events.LogEvent logEvent)
        {
            if (SinkSettings == null || logEvent == null)
                return false;
            var setting = LogSettings.GetSinkOrGlobalSetting(SinkSettings);

            if (setting == null)
                return false;

            var isIncluded = setting.Levels?.Any(s => s == logEvent.Level) == true;

            //The level was found in the level section of the settings...
            //But some categories might not have sink levels, yet should be included because of their own setting
            //Check to see if there is any level in the category, if so, we need to now evaluate that level too
            if (!isIncluded && setting.LogCategorySettings?.Any() == true)
            {

                // With no Category property, FirstOrDefault gives a default pair whose Value is
                // null, so the scalar test fails and the event is excluded.
                var cat = logEvent.Properties.FirstOrDefault(t => t.Key.Equals("Category")); // Category property in the message
                var categoryValue = cat.Value;
                if (categoryValue is Serilog.Events.ScalarValue)
                {
                    // Get the value of the category property
                    var catVal = categoryValue as Serilog.Events.ScalarValue;
                    //Does the setting have a log category setting for this level
                    //If so, does the event being checked have a level that is enabled for that category
                    //If yes then we include this log
                    isIncluded = setting.LogCategorySettings?.FirstOrDefault(t => t.CategoryName.Equals(catVal.Value))?.CheckLogEventLevelEnabled(logEvent) == true;
                }
            }
            return isIncluded;
        }


    }
}
