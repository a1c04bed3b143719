/*
 * Writes the application's log entries. Each Log instance logs under its category name, after
 * checking that category's level flags and a process-wide severity mask. An entry is built as a
 * LogData and kept in a bounded in-memory list for GetLogs. It is then passed to every shared
 * writer and, when its category asks for its own file, to a per-category rolling file writer.
 * Category settings live in one shared dictionary, loaded from and saved to an XML file in the
 * base directory; the shared writers are set up by the first Log constructed. Each thread queues
 * recent activity notes, which are attached to its next Fatal or Error entry.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Collections;
using System.Threading;
using Newtonsoft.Json;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace TorveNor
{
    /// <summary>
    /// One log entry: time, level, category, message and thread, plus optional exception, session
    /// id and the thread's recent activity. It formats itself as text, as JSON or as a short debug
    /// line.
    /// </summary>
    public class LogData
    {
        /// <summary>
        /// Format for the timestamp in ToString. It is used with the invariant culture, so month
        /// names don't change with the thread's culture.
        /// </summary>
        public static string LOG_TIMESTAMP_FORMAT = "dd MMM yyyy HH:mm:ss";

        /// <summary>
        /// Number of the last entry written to a log file; each written entry counts it up and
        /// carries it as its LogNumber.
        /// </summary>
        public static long LogDataNumber { get; set; }

        public LogData()
        {
        }

        /// <summary>
        /// Stamps the entry with DateUtilities.Now() and otherwise works like the constructor
        /// below.
        /// </summary>
        public LogData(LogSeverity level, string category, string message, params object[] arguments)
            : this(DateUtilities.Now(), level, category, message, arguments)
        {
        }

        public LogData(DateTime timeStamp, LogSeverity level, string category, string message, params object[] arguments)
        {
            TimeStamp = timeStamp;
            Level = level;
            Category = category;
            Message = message;
            // The message is formatted only when arguments are given; with null or empty arguments
            // the text is kept as is, so braces in it are harmless. Example: "Saved {0}" with
            // arguments [42] becomes "Saved 42".
            if (arguments != null
                && arguments.Length > 0)
            {
                // A format failure, such as "{1}" with only one argument, is swallowed and the raw
                // message stays.
                try
                {
                    this.Message = String.Format(message, arguments);
                }
                catch { }
            }
            // This is the id of the thread that builds the entry, which need not be the thread a
            // writer runs on.
            ThreadId = Thread.CurrentThread.ManagedThreadId;
            // Only Fatal and Error entries take the activity trail, and only when this thread has
            // recorded activity since the last such entry took it.
            if (Log.activityLog != null && (Level == LogSeverity.Fatal || Level == LogSeverity.Error))
            {
                if (Log.activityLog.Count > 0)
                {
                    StringBuilder builder = new StringBuilder();
                    builder.AppendLine("[Activity]");
                    Tuple<string, string[], long>[] tuples = Log.activityLog.ToArray();
                    // The queue holds the oldest note first, and reversing puts the newest at the
                    // top. Example: notes numbered 0, 1 and 2 are written under "[Activity]" as "2
                    // - ...", "1 - ...", "0 - ...".
                    Array.Reverse(tuples);
                    foreach (Tuple<string, string[], long> tuple in tuples)
                    {
                        string activityText = tuple.Item1;
                        if (ArrayUtilities.IsNotEmpty(tuple.Item2))
                        {
                            // A bad format string keeps the raw activity text.
                            try
                            {
                                activityText = String.Format(tuple.Item1, tuple.Item2);
                            }
                            catch (FormatException) { }
                        }
                        builder.AppendLine(tuple.Item3 + " - " + activityText);
                    }
                    this.Activity = builder.ToString();
                    // Dropping the queue attaches the trail to one entry only. The next
                    // ActivityLogForExceptions call starts a new queue, numbered again from 0.
                    Log.activityLog = null;
                }
            }
        }

        public DateTime TimeStamp { get; private set; }
        public LogSeverity Level { get; private set; }

        /// <summary>
        /// Name of the level from the enum's ToString; JSON output uses it.
        /// </summary>
        public string LevelName
        {
            get { return Level.ToString(); }
        }
        public string Category { get; private set; }
        public string Message { get; private set; }
        public int ThreadId { get; private set; }
        /// <summary>
        /// Set by the Write overloads that take an exception.
        /// </summary>
        public Exception Exception { get; set; }
        /// <summary>
        /// No constructor sets this; when it is present, ToString adds it to the first line.
        /// </summary>
        public string SessionID { get; set; }
        /// <summary>
        /// Filled in by the constructor for Fatal and Error entries that take a thread's activity
        /// trail.
        /// </summary>
        public string Activity { get; set; }

        /// <summary>
        /// The first line joins, with commas, the level in brackets, the timestamp, "Thread n" and
        /// the category ("n/a" when blank), and the session id is appended when set. The message,
        /// the exception and the activity each start a new line when present.
        /// </summary>
        public override string ToString()
        {
            String[] items = new string[]
                {
                    string.Format("[{0}]", Level),
                    TimeStamp.ToString(LOG_TIMESTAMP_FORMAT, CultureInfo.InvariantCulture),
                    string.Format("Thread {0}", ThreadId),
                    (String.IsNullOrWhiteSpace(Category) ? "n/a" : Category),
                };
            StringBuilder builder = new StringBuilder(string.Join(",", items));
            if (!String.IsNullOrEmpty(SessionID))
            {
                builder.AppendFormat(",SessionID {0}", SessionID);
            }
            if (Message != null)
            {
                builder.AppendLine();
                builder.AppendFormat("[Message]:{0}", Message);
            }
            if (Exception != null)
            {
                builder.AppendLine();
                builder.AppendFormat("[Exception]:{0}", Exception);
            }
            if (Activity != null)
            {
                builder.AppendLine();
                builder.Append(Activity);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The entry as a JSON object carrying its number in the log file; the exception is
        /// written as its text.
        /// </summary>
        public string ToJsonString(long logNumber, bool indented)
        {
            // The dictionary fixes the key order. Null fields, such as an absent SessionID, are
            // still written as JSON null under Newtonsoft's default settings.
            Dictionary<string, object> entry = new Dictionary<string, object>
                {
                    { "LogNumber", logNumber },
                    { "TimeStamp", TimeStamp },
                    { "Level", LevelName },
                    { "Category", Category },
                    { "ThreadId", ThreadId },
                    { "SessionID", SessionID },
                    { "Message", Message },
                    { "Exception", Exception?.ToString() },
                    { "Activity", Activity },
                };
            return JsonConvert.SerializeObject(entry, indented ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Pads the level name to five characters so messages line up; an Info entry in category
        /// "Db" gives "[Info ][Db] text".
        /// </summary>
        public string FormatForDebug()
        {
            return string.Format("[{0}][{1}] {2}",
                Level.ToString().PadRight(5, ' '),
                Category,
                Message);
        }
    }

    /// <summary>
    /// Logs under one category name. Its static part holds the process-wide level mask, the
    /// category settings, the writers, the file settings and the per-thread activity trail.
    /// </summary>
    public sealed class Log
    {
        /// <summary>
        /// Per-thread trail of recent activity: at most 25 notes, each holding text, format values
        /// and a running number. It is null until the thread records a note, and set back to null
        /// once a Fatal or Error entry takes it.
        /// </summary>
        [field: ThreadStatic]
        internal static Queue<Tuple<string, string[], long>> activityLog;
        /// <summary>
        /// Running number for the notes in this thread's trail; it restarts at 0 with each new
        /// queue.
        /// </summary>
        [ThreadStatic]
        internal static long itemNumber = 0;
        private String name;
        /// <summary>
        /// When false, every FilteredForDuplicates call logs; when true, ShouldFilter holds back
        /// repeats.
        /// </summary>
        public static bool filterDuplicateMessages = false;
        /// <summary>
        /// When set, file writers put a delimiter line before each entry so that entries written
        /// over several lines can be told apart.
        /// </summary>
        public static bool WRITE_LOG_FILE_DELIMITER = false;
        /// <summary>
        /// When set, entries are written to log files as indented JSON; otherwise each entry is
        /// one JSON line.
        /// </summary>
        public static bool WRITE_JSON_WITH_INDENTS = false;

        /// <summary>
        /// Adds a note to the calling thread's trail, creating the queue on first use; once the
        /// queue passes 25 notes the oldest is dropped. Example: after 26 notes the queue holds
        /// numbers 1 to 25.
        /// </summary>
        internal static void ActivityLogForExceptions(string activity, params String[] values)
        {
            if (Log.activityLog == null)
            {
                Log.activityLog = new Queue<Tuple<string, string[], long>>();
                itemNumber = 0;
            }
            activityLog.Enqueue(new Tuple<string, string[], long>(activity, values, itemNumber++));
            if (Log.activityLog.Count > 25) Log.activityLog.Dequeue();
        }

        /// <summary>
        /// Process-wide severity mask. The IsXEnabled checks read it as bit flags, and
        /// EnableLogLevel and DisableLogLevel change it.
        /// </summary>
        private static LogSeverity loggingLevel = LogSeverity.All;
        public static LogSeverity LoggingLevel
        {
            get
            {
                return loggingLevel;
            }
            set
            {
                loggingLevel = value;
            }
        }
        /// <summary>
        /// The last RECENT_ENTRIES_KEPT entries written, oldest first, with the number each got;
        /// kept in memory so the portal can show recent log entries.
        /// </summary>
        private const int RECENT_ENTRIES_KEPT = 1000;
        /// <summary>
        /// Shared across threads and guarded by locking the queue itself. recentEntryNumber goes
        /// with it and only grows.
        /// </summary>
        private static readonly Queue<Tuple<long, LogData>> recentEntries = new Queue<Tuple<long, LogData>>();
        private static long recentEntryNumber = 0;

        /// <summary>
        /// Numbers start at 1 and count every entry written; after 1001 entries the queue holds
        /// numbers 2 to 1001.
        /// </summary>
        private static void KeepRecent(LogData data)
        {
            lock (recentEntries)
            {
                recentEntries.Enqueue(new Tuple<long, LogData>(++recentEntryNumber, data));
                if (recentEntries.Count > RECENT_ENTRIES_KEPT) recentEntries.Dequeue();
            }
        }

        /// <summary>
        /// The recent entries of this process, oldest first; the id of each is its number.
        /// </summary>
        public static TorveNor.ServiceLayer.Services.Logging.LogEntry[] GetLogs()
        {
            // The snapshot is taken under the lock, so a concurrent KeepRecent can't change the
            // queue during the copy.
            lock (recentEntries)
            {
                return recentEntries.Select(e => new TorveNor.ServiceLayer.Services.Logging.LogEntry()
                {
                    Id = e.Item1.ToString(CultureInfo.InvariantCulture),
                    Category = e.Item2.Category,
                    Severity = e.Item2.Level,
                    TimeStamp = e.Item2.TimeStamp,
                    Message = e.Item2.Message,
                    Exception = e.Item2.Exception?.ToString(),
                    MachineName = Environment.MachineName
                }).ToArray();
            }
        }

        /// <summary>
        /// Shared writers that get every entry, in the order they were added; Initialize adds the
        /// built-in ones on first construction.
        /// </summary>
        private static List<ILogWriter> writers = new List<ILogWriter>();
        public static void AddLogWriter(ILogWriter writer)
        {
            writers.Add(writer);
        }

        /// <summary>
        /// Blank names become "n/a". The first Log built before any settings are loaded reads the
        /// categories file once. A name not yet known gets a setting with every flag off, and the
        /// file is rewritten. Initialize then sets up the writers.
        /// </summary>
        public Log(string name)
        {
            if (String.IsNullOrEmpty(name)) name = "n/a";
            this.name = name;
            if (!triedInitialLoad && categorySettings.Count == 0)
            {
                triedInitialLoad = true;
                ReadInLogginCategories();
            }
            if (!categorySettings.ContainsKey(name))
            {
                categorySettings[name] = new LogCategorySetting(name);
                WriteLoggingCategories();
            }
            Initialize();
        }
        public Log(Type type)
            : this(type.Name)
        {
        }

        private static bool isInitialzed = false;

        /// <summary>
        /// Both helpers build the entry with this logger's name as its category. No level check
        /// happens here; the callers make it.
        /// </summary>
        private void Write(LogSeverity level, string message, params object[] arguments)
        {
            this.Write(new LogData(level, this.name, message, arguments));
        }

        private void Write(LogSeverity level, Exception ex, string message, params object[] arguments)
        {
            Write(new LogData(level, this.name, message, arguments) { Exception = ex });
        }

        /// <summary>
        /// Keeps the entry for GetLogs first, then offers it to each shared writer. A writer that
        /// throws is skipped, so the rest still get the entry. The category's own file writer, if
        /// any, comes last.
        /// </summary>
        internal void Write(LogData data)
        {
            KeepRecent(data);
            foreach (ILogWriter writer in writers)
            {
                try
                {
                    writer.Write(data);
                }
                catch (Exception) { }
            }
            ILogWriter perNameWriter = GetSetting().extraWriter;
            if (perNameWriter != null)
            {
                try
                {
                    perNameWriter.Write(data);
                }
                catch (Exception) { }
            }
        }      

        /// <summary>
        /// Writes at Info with an empty category, shown as "n/a" in the text form, and makes no
        /// level check.
        /// </summary>
        public void LogInitialize(string message)
        {
            Write(new LogData(DateUtilities.Now(), LogSeverity.Info, string.Empty, message));
        }

        /// <summary>
        /// The obsolete wrappers in this class ignore sourceObject and forward to the newer method.
        /// </summary>
        [Obsolete]
        public void LogFatal(object sourceObject, string message, Exception ex)
        {
            this.Fatal(message, ex);
        }
        public void Fatal(string message, Exception ex)
        {
            if (!IsFatalEnabled) return;
            Write(LogSeverity.Fatal, ex, message);
        }

        [Obsolete]
        public void LogFatal(object sourceObject, string message, params object[] arguments)
        {
            this.Fatal(message, arguments);
        }
        public void Fatal(string message, params object[] arguments)
        {
            if (!IsFatalEnabled) return;
            Write(LogSeverity.Fatal, message, arguments);
        }

        [Obsolete]
        public void LogException(object sourceObject, Exception ex)
        {
            // A message containing "[BusinessRule]" is logged at Warn instead of Error, while
            // still gated by IsErrorEnabled. The Exception overloads below follow the same rule.
            if (!IsErrorEnabled) return;
            if(ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                Write(LogSeverity.Warn, ex, ex.Message);
            } 
            else {
                Write(LogSeverity.Error, ex, ex.Message);
            }
        }
        public void Exception(Exception ex)
        {
            if (!IsErrorEnabled) return;
            if (ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                Write(LogSeverity.Warn, ex, ex.Message);
            }
            else
            {
                Write(LogSeverity.Error, ex, ex.Message);
            }
        }

        [Obsolete]
        public void LogException(object sourceObject, Exception ex, String message, params object[] arguments)
        {
            this.Exception(ex, message, arguments);
        }
        /// <summary>
        /// The business-rule test reads the exception's message, but the entry carries the given
        /// message formatted with the arguments.
        /// </summary>
        public void Exception(Exception ex, String message, params object[] arguments)
        {
            if (!IsErrorEnabled) return;
            if (ex.Message != null && ex.Message.Contains("[BusinessRule]"))
            {
                Write(LogSeverity.Warn, ex, message, arguments);
            }
            else
            {
                Write(LogSeverity.Error, ex, message, arguments);
            }
        }

        [Obsolete]
        public void LogException(object sourceObject, string message, params object[] arguments)
        {
            this.Exception(message, arguments);
        }
        /// <summary>
        /// Called without arguments, the message passes through unformatted.
        /// </summary>
        public void Exception(string message, params object[] arguments)
        {
            if (!IsErrorEnabled) return;
            Write(LogSeverity.Error, message, arguments);
        }

        [Obsolete]
        public void LogError(object sourceObject, Exception ex)
        {
            this.LogException(sourceObject, ex);
        }
        /// <summary>
        /// Goes through Exception, so the "[BusinessRule]" downgrade to Warn applies.
        /// </summary>
        public void Error(Exception ex)
        {
            this.Exception(ex);
        }

        [Obsolete]
        public void LogError(object sourceObject, Exception ex, string message)
        {
            this.Error(ex, message);
        }
        /// <summary>
        /// Formats the message first, so the duplicate key is the final text. The key is prefixed
        /// with the level, so equal text at different levels is tracked separately. Error is then
        /// called without arguments, so the text is not formatted a second time.
        /// </summary>
        public void LogErrorFilteredForDuplicates(Object sourceObject, String message, params Object[] arguments)
        {
            if (!IsErrorEnabled) return;
            if (arguments != null && arguments.Length > 0)
            {
                message = String.Format(message, arguments);
            }
            if (ShouldFilter("error" + message)) return;
            this.Error(message);
        }
        public void Error(Exception ex, string message)
        {
            this.Exception(ex, message);
        }

        [Obsolete]
        public void LogError(object sourceObject, string message)
        {
            this.LogException(sourceObject, message);
        }
        public void Error(string message)
        {
            this.Exception(message);
        }

        [Obsolete]
        public void LogDebug(object sourceObject, string message, params object[] arguments)
        {
            this.Debug(message, arguments);
        }
        public void Debug(string message, params object[] arguments)
        {
            if (!IsDebugEnabled) return;
            Write(LogSeverity.Debug, message, arguments);
        }

        public void Debug(Exception ex, string message, params object[] arguments)
        {
            Write(LogSeverity.Debug, ex, message, arguments);
        }

        public void Debug(Exception ex)
        {
            Write(LogSeverity.Debug, ex, ex.Message);
        }

        /// <summary>
        /// Same pattern as LogErrorFilteredForDuplicates, with keys prefixed "debug".
        /// </summary>
        public void LogDebugFilteredForDuplicates(Object sourceObject, String message, params Object[] arguments)
        {
            if (!IsDebugEnabled) return;
            if (arguments != null && arguments.Length > 0)
            {
                message = String.Format(message, arguments);
            }
            if (ShouldFilter("debug" + message)) return;
            this.Debug(message);
        }

        public void Info(string message, params object[] arguments)
        {
            if (!IsInfoEnabled) return;
            Write(LogSeverity.Info, message, arguments);
        }
        public void Info(Exception ex, string message, params object[] arguments)
        {
            Write(LogSeverity.Info, ex, message, arguments);
        }

        /// <summary>
        /// Passing null arguments keeps the exception message as raw text, even when it holds
        /// braces.
        /// </summary>
        public void Info(Exception ex)
        {
            Write(LogSeverity.Info, ex, ex.Message, null);
        }

        /// <summary>
        /// Passing null as arguments means no formatting, so literal braces in the message are
        /// harmless.
        /// </summary>
        public void Info(string message)
        {
            this.Info(message, null);
        }

        [Obsolete]
        public void LogInfo(object sourceObject, string message, params object[] arguments)
        {
            this.Info(message, arguments);
        }

        [Obsolete]
        public void LogInfoFilteredForDuplicates(Object sourceObject, String message, params Object[] arguments)
        {
            if (!IsInfoEnabled) return;
            if (arguments != null && arguments.Length > 0)
            {
                message = String.Format(message, arguments);
            }
            if (ShouldFilter("info" + message)) return;
            this.Info(message);
        }

        public void Warn(string message, params object[] arguments)
        {
            if (!IsWarnEnabled) return;
            Write(LogSeverity.Warn, message, arguments);
        }
        public void Warn(string message)
        {
            this.Warn(message, null);
        }
        public void Warn(Exception ex, string message, params object[] arguments)
        {
            Write(LogSeverity.Warn, ex, message, arguments);
        }

        [Obsolete]
        public void LogWarn(object sourceObject, string message, params object[] arguments)
        {
            this.Warn(message, arguments);
        }

        [Obsolete]
        public void LogWarnFilteredForDuplicates(Object sourceObject, String message, params Object[] arguments)
        {
            this.WarnFilteredForDuplicates(message, arguments);
        }

        /// <summary>
        /// Same pattern as LogErrorFilteredForDuplicates, with keys prefixed "warn".
        /// </summary>
        public void WarnFilteredForDuplicates(String message, params Object[] arguments)
        {
            if (!IsWarnEnabled) return;
            if (arguments != null && arguments.Length > 0)
            {
                message = String.Format(message, arguments);
            }
            if (ShouldFilter("warn" + message)) return;
            this.Warn(message);
        }

        public static int duplicateMessageTimingInSeconds = 300; // 5 minutes
        private static SyncDictionary<string, DateTime> messageCache =
            new SyncDictionary<string, DateTime>();
        /// <summary>
        /// Returns true when the same key was let through less than five minutes ago. A first
        /// sighting, or a sighting after that window, records the current time and passes. Example:
        /// a key passes at 10:00, is held back at 10:03, then passes at 10:06 and starts a new
        /// window.
        /// </summary>
        private static bool ShouldFilter(string message)
        {
            if (!filterDuplicateMessages) return false; // they can all happen for all i care
            DateTime time;
            if (!messageCache.TryGetValue(message, out time))
            {
                messageCache[message] = DateUtilities.Now();
                return false;
            }
            else if (time.AddMinutes(5) < DateUtilities.Now()) // messages can repeat every 5 minutes
            {
                messageCache[message] = DateUtilities.Now();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Maps each category name to its settings. All Log instances share it, and it is saved to
        /// CategoriesPath.
        /// </summary>
        private static SyncDictionary<String, LogCategorySetting> categorySettings = new SyncDictionary<string, LogCategorySetting>();

        /// <summary>
        /// Each check passes if the category flag is set or the matching bit is in LoggingLevel. A
        /// category flag can therefore add a level, but a cleared flag can't remove a level the
        /// global mask allows.
        /// </summary>
        public bool IsFatalEnabled
        {
            get { if (GetSetting().LogFatal) return true;
            return (LoggingLevel & LogSeverity.Fatal) == LogSeverity.Fatal; }
        }
        public bool IsErrorEnabled
        {
            get { if (GetSetting().LogError) return true;
            return (LoggingLevel & LogSeverity.Error) == LogSeverity.Error; }
        }
        public bool IsWarnEnabled
        {
            get { if (GetSetting().LogWarn) return true;
            return (LoggingLevel & LogSeverity.Warn) == LogSeverity.Warn; }
        }
        public bool IsInfoEnabled
        {
            get { if (GetSetting().LogInfo) return true;
            return (LoggingLevel & LogSeverity.Info) == LogSeverity.Info; }
        }
        public bool IsDebugEnabled
        {
            get { if (GetSetting().LogDebug) return true;
            return (LoggingLevel & LogSeverity.Debug) == LogSeverity.Debug; }
        }
        public static bool Running { get; set; }


        /// <summary>
        /// Looks the setting up on every call, so changes to the shared dictionary take effect at
        /// once. A missing name gets a fresh setting with every flag off, which is saved to the
        /// file.
        /// </summary>
        private LogCategorySetting GetSetting()
        {
            LogCategorySetting toReturn = null;
            if (categorySettings.TryGetValue(name, out toReturn))
            {
                return toReturn;
            }
            lock (categorySettings)
            {
                LogCategorySetting newSetting = new LogCategorySetting(name);
                categorySettings[name] = newSetting;
                WriteLoggingCategories();
                return newSetting;
            }
        }

        /// <summary>
        /// Sorted names of all known categories.
        /// </summary>
        public static String[] GetLoggingCategories()
        {
            return categorySettings.Keys.Distinct().OrderBy(item => item).ToArray();
        }

        /// <summary>
        /// Only a category with all five flags set counts as enabled.
        /// </summary>
        public static String[] GetEnabledLoggingCategories()
        {
            List<String> toReturn = new List<string>();
            foreach (String key in GetLoggingCategories())
            {
                LogCategorySetting setting = categorySettings[key];
                if (setting.LogDebug && setting.LogError && setting.LogFatal && setting.LogInfo && setting.LogWarn)
                {
                    toReturn.Add(key);
                }
            }
            return toReturn.ToArray();
        }

        /// <summary>
        /// Lists every known category that is not fully enabled, including one with only some flags
        /// set.
        /// </summary>
        public static String[] GetDisabledLoggingCategories()
        {
            List<String> toReturn = new List<string>();
            toReturn.AddRange(GetLoggingCategories());
            foreach (String key in GetEnabledLoggingCategories())
            {
                toReturn.Remove(key);
            }
            return toReturn.ToArray();
        }

        /// <summary>
        /// A lookup that yields no setting counts as not enabled.
        /// </summary>
        public bool IsCategoryEnabled(string cat)
        {
            LogCategorySetting toReturn = new LogCategorySetting();
            categorySettings.TryGetValue(cat, out toReturn);
            return toReturn != null && toReturn.LogDebug && toReturn.LogError && toReturn.LogFatal && toReturn.LogInfo && toReturn.LogWarn;
        }

        /// <summary>
        /// Changes only settings already in the dictionary and doesn't save the file;
        /// EnableAllLoggingCategories below works the same way.
        /// </summary>
        public static void DisableAllLoggingCategories()
        {
            foreach (LogCategorySetting setting in categorySettings.Values)
            {
                setting.LogDebug = false;
                setting.LogError = false;
                setting.LogFatal = false;
                setting.LogInfo = false;
                setting.LogWarn = false;
            }
        }

        public static void EnableAllLoggingCategories()
        {
            foreach (LogCategorySetting setting in categorySettings.Values)
            {
                setting.LogDebug = true;
                setting.LogError = true;
                setting.LogFatal = true;
                setting.LogInfo = true;
                setting.LogWarn = true;
            }
        }



        /// <summary>
        /// An unknown name changes nothing, and the file isn't rewritten; EnableLoggingCategory
        /// works the same way.
        /// </summary>
        public static void DisableLoggingCategory(String cat)
        {
            LogCategorySetting toReturn = new LogCategorySetting();
            categorySettings.TryGetValue(cat, out toReturn);
            if (toReturn != null)
            {
                toReturn.LogDebug = false;
                toReturn.LogError = false;
                toReturn.LogFatal = false;
                toReturn.LogInfo = false;
                toReturn.LogWarn = false;
            }
        }

        public static void EnableLoggingCategory(String cat)
        {
            LogCategorySetting toReturn = new LogCategorySetting();
            categorySettings.TryGetValue(cat, out toReturn);
            if (toReturn != null)
            {
                toReturn.LogDebug = true;
                toReturn.LogError = true;
                toReturn.LogFatal = true;
                toReturn.LogInfo = true;
                toReturn.LogWarn = true;
            }
        }

        /// <summary>
        /// Works bitwise, so other levels in the mask stay as they are; DisableLogLevel(Debug)
        /// likewise clears only the Debug bit.
        /// </summary>
        public static void EnableLogLevel(LogSeverity level)
        {
            loggingLevel |= level;
        }

        public static void DisableLogLevel(LogSeverity level)
        {
            loggingLevel &= ~level;
        }

        public static LogSeverity GetCurrentLogSeverity()
        {
            return loggingLevel;
        }

        /// <summary>
        /// These getters ignore category flags and read only the global mask.
        /// </summary>
        public static bool GetFatalEnabled()
        {
            return (LoggingLevel & LogSeverity.Fatal) == LogSeverity.Fatal;
        }
        public static bool GetErrorEnabled()
        {
            return (LoggingLevel & LogSeverity.Error) == LogSeverity.Error;
        }
        public static bool GetWarnEnabled()
        {
            return (LoggingLevel & LogSeverity.Warn) == LogSeverity.Warn;
        }
        public static bool GetInfoEnabled()
        {
            return (LoggingLevel & LogSeverity.Info) == LogSeverity.Info;
        }
        public static bool GetDebugEnabled()
        {
            return (LoggingLevel & LogSeverity.Debug) == LogSeverity.Debug;
        }

        /// <summary>
        /// Gets or creates a setting under the dictionary's SyncRoot; null or empty names return
        /// null. A created setting has no name and every flag off.
        /// </summary>
        private static LogCategorySetting EnsureCategorySettings(string categoryName)
        {
            LogCategorySetting toReturn = null;
            if (!String.IsNullOrEmpty(categoryName))
            {
                lock (categorySettings.SyncRoot)
                {
                    categorySettings.TryGetValue(categoryName, out toReturn);
                    if (toReturn == null)
                    {
                        toReturn = new LogCategorySetting();
                        categorySettings[categoryName] = toReturn;
                    }
                }
            }
            return toReturn;
        }

        private static String logFilePath = null;
        /// <summary>
        /// Unless set, the path is built on each read: the "Logs" folder under the base directory,
        /// plus the app domain's friendly name with ".log". If the folder can't be created, the
        /// base directory is used instead.
        /// </summary>
        public static String LogFilePath
        {
            get
            {
                if (logFilePath == null)
                {
                    string path = System.IO.Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
                    try
                    {
                        if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        path = BaseDirectoryConstant.BaseDirectory;
                    }
                    return System.IO.Path.Combine(path, AppDomain.CurrentDomain.FriendlyName + ".log");
                }
                else
                    return logFilePath;
            }
            set
            {
                logFilePath = value;
            }
        }

        

        /// <summary>
        /// 10 × 1024 × 1024 = 10,485,760 bytes per file.
        /// </summary>
        private static long logFileMaxSize = 10 * 1024 * 1024;
        /// <summary>
        /// Setting it also updates the live shared file writer, if one exists.
        /// </summary>
        public static long LogFileMaxSize
        {
            get
            {
                return logFileMaxSize;
            }
            set
            {
                logFileMaxSize = value;
                if (writer != null)
                {
                    writer.MaxSizeOfEachFile = value;
                }
            }
        }

        private static int logMaxBackups = 10;
        /// <summary>
        /// Count of files the writer keeps; like LogFileMaxSize, a new value is also applied to the
        /// live writer.
        /// </summary>
        public static int LogMaxBackups
        {
            get
            {
                return logMaxBackups;
            }
            set
            {
                logMaxBackups = value;
                if (writer != null)
                {
                    writer.MaxFileCount = value;
                }
            }
        }


        private static bool logToFile = true;
        /// <summary>
        /// Read only during the one-time writer setup in Initialize, so changing it later neither
        /// adds nor removes the shared file writer.
        /// </summary>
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

        /// <summary>
        /// Guards writer setup and the reading and writing of the categories file.
        /// </summary>
        private static Object lockObject = new Object();

        /// <summary>
        /// Runs in two phases. First, the category's own file writer is created, named after the
        /// category with ".log.txt" in LogFilePath's folder; a second check under the lock stops
        /// two threads from both creating it. Then, once per process, the shared writers are added:
        /// DebugWriter, the rolling file writer when LogToFile is on, and a Windows log writer.
        /// </summary>
        private void Initialize()
        {
            if (GetSetting().LogToOwnFileName && GetSetting().extraWriter == null)
            {
                lock (lockObject)
                {
                    if (GetSetting().LogToOwnFileName && GetSetting().extraWriter == null)
                    {
                        String directory = Path.GetDirectoryName(LogFilePath);
                        // Path.GetFileName keeps only the last path part, so a name like "a/b"
                        // gives "b.log.txt".
                        String file = Path.GetFileName(this.name + ".log.txt");
                        if (!Directory.Exists(directory)) Directory.CreateDirectory(directory);
                        GetSetting().extraWriter = new ToStringRollingWriter(directory, file, LogFileMaxSize, LogMaxBackups);
                    }
                }
            }
            // isInitialzed is rechecked and set inside the lock before the writers are added, so
            // the shared writers are added once.
            if (isInitialzed) return;
            lock (lockObject)
            {
                if (isInitialzed) return;
                isInitialzed = true;
                writers.Add(new DebugWriter());
                if (LogToFile)
                {
                    var newPath = Path.GetDirectoryName(LogFilePath);
                    var file = Path.GetFileName(LogFilePath);
                    if (!Directory.Exists(newPath)) Directory.CreateDirectory(newPath);
                    writer = new ToStringRollingWriter(newPath, file, LogFileMaxSize, LogMaxBackups);
                    writers.Add(writer);
                }
                writers.Add(new Utilities.Logging.WindowsLogWriter());
            }
        }

        static private bool readLogCategoriesDisabled = false;
        /// <summary>
        /// After this call, ReadInLogginCategories leaves the dictionary unchanged.
        /// </summary>
        internal static void DisabledReadingLogCategoriesFile()
        {
            lock (lockObject)
            {
                readLogCategoriesDisabled = true;
            }
        }

        
        private static bool triedInitialLoad = false;
        /// <summary>
        /// Deletes the file and recreates it holding every current setting; errors are swallowed.
        /// </summary>
        private static void WriteLoggingCategories()
        {
            // Until the file has been read once, an existing file is left alone, so saved settings
            // aren't overwritten by the defaults of the first categories created.
            if (!hasSettingFilesBeenReadOnce && File.Exists(CategoriesPath)) return;
            lock (lockObject)
            {
                try
                {
                    XmlSerializer serial = new XmlSerializer(typeof(LogCategorySetting[]));
                    if (File.Exists(CategoriesPath))
                        File.Delete(CategoriesPath);
                    FileStream stream = File.Create(CategoriesPath);
                    serial.Serialize(stream, categorySettings.Values.ToArray());
                    stream.Flush();
                    stream.Close();
                }
                catch { }
            }
        }
        
        private static bool hasSettingFilesBeenReadOnce = false;
        /// <summary>
        /// Merges the file into the dictionary: each saved setting takes the place of the entry
        /// with the same name, and new names are added. A read error is swallowed.
        /// hasSettingFilesBeenReadOnce is set only after a successful read, and only then may
        /// WriteLoggingCategories replace the file.
        /// </summary>
        public static void ReadInLogginCategories()
        {
            lock (lockObject)
            {
                if (!readLogCategoriesDisabled && File.Exists(CategoriesPath))
                {
                    try
                    {
                        XmlSerializer serial = new XmlSerializer(typeof(LogCategorySetting[]));
                        FileStream stream = File.OpenRead(CategoriesPath);
                        Object deserialized = serial.Deserialize(stream);
                        if (deserialized != null)
                        {
                            LogCategorySetting[] settings = (LogCategorySetting[])deserialized;
                            foreach (LogCategorySetting setting in settings)
                            {
                                if (categorySettings.ContainsKey(setting.CategoryName))
                                {
                                    LogCategorySetting old = categorySettings[setting.CategoryName];
                                    old.LogDebug = setting.LogDebug;
                                    old.LogError = setting.LogError;
                                    old.LogInfo = setting.LogInfo;
                                    old.LogFatal = setting.LogFatal;
                                    old.LogWarn = setting.LogWarn;
                                    old.LogToOwnFileName = setting.LogToOwnFileName;
                                }
                                categorySettings[setting.CategoryName] = setting;
                            }
                        }
                        stream.Close();
                        hasSettingFilesBeenReadOnce = true; 
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Shared rolling file writer. It is null until Initialize creates it and stays null when
        /// LogToFile is off.
        /// </summary>
        private static ToStringRollingWriter writer;

        public static string CategoriesPath
        {
            get
            {
                return System.IO.Path.Combine(BaseDirectoryConstant.BaseDirectory, "LogCategorySettings.xml");
            }
        }

        /// <summary>
        /// Returns the file writer's contents; when there is no file writer or the read fails, an
        /// empty string comes back.
        /// </summary>
        public static string LogRead()
        {
            string toReturn = null;
            try
            {
                toReturn = writer.Read();
            }
            catch { }
            return toReturn ?? string.Empty;
        }

        public static void LogClear()
        {
            try
            {
                writer.Clear();
            }
            catch { }
        }

        [ThreadStatic]
        internal static LogData endLink;

        [ThreadStatic]
        internal static LogData headLink;

        [ThreadStatic]
        internal static int threadLogSize = 0;

        /// <summary>
        /// Registers a category with every flag off and doesn't save the file; blank names are
        /// ignored.
        /// </summary>
        public static void CheckAndAddLoggingCategory(string categoryName)
        {

            if (string.IsNullOrWhiteSpace(categoryName))
                return;
            if (!categorySettings.ContainsKey(categoryName))
                categorySettings.TryAdd(categoryName, new LogCategorySetting(categoryName));
        }

        /// <summary>
        /// flowId is passed as the first format argument, so a "{0}" in the message shows it; a
        /// message without a placeholder leaves it out.
        /// </summary>
        public void LogWithFlowId(LogSeverity severity, string message, string flowId)
        {
            Write(new LogData(DateUtilities.Now(), severity, name, message, flowId, null));
        }

        /// <summary>
        /// The Verbose calls write without any level check, so they always reach the writers.
        /// </summary>
        public void Verbose(Exception ex)
        {
            this.Write(LogSeverity.Verbose, ex, ex.Message, null);
        }

        public void Verbose(string message, params object[] arguments)
        {
            this.Write(LogSeverity.Verbose, message, arguments);
        }

        public void Verbose(Exception ex, string message, params object[] arguments)
        {
            this.Write(LogSeverity.Verbose, ex, message, arguments);
        }

        /// <summary>
        /// Computed once and cached. Like LogFilePath, it falls back to the base directory when the
        /// folder can't be created.
        /// </summary>
        public static string LogFileFolder
        {
            get
            {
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

        private static string logFileFolder = null;
    }

    internal sealed class DebugWriter : ILogWriter
    {
        public void Write(LogData obj)
        {
        }
    }

    /// <summary>
    /// Per-category switches for each level and for writing to the category's own file. They are
    /// saved to and loaded from the categories XML file through the public read-write properties.
    /// </summary>
    public class LogCategorySetting : IValidationSource
    {

        private String categoryName = null;
        private Boolean logFatal = false;
        private Boolean logError = false;
        private Boolean logWarn = false;
        private Boolean logInfo = false;
        private Boolean logDebug = false;
        private Boolean logToOwnFileName = false;

        /// <summary>
        /// The category's own file writer, created by Log.Initialize; it is not a public property,
        /// so the XML file doesn't store it.
        /// </summary>
        internal ILogWriter extraWriter = null;

        public LogCategorySetting()
        {
        }
        public LogCategorySetting(string categoryName)
        {
            this.categoryName = categoryName;
        }

        /// <summary>
        /// Whether the category logs events of this level: Fatal, Error, Warning and Information
        /// by their flags, Debug and Verbose by LogDebug.
        /// </summary>
        public bool CheckLogEventLevelEnabled(Serilog.Events.LogEvent logEvent)
        {
            switch (logEvent.Level)
            {
                case Serilog.Events.LogEventLevel.Fatal:
                    return logFatal;
                case Serilog.Events.LogEventLevel.Error:
                    return logError;
                case Serilog.Events.LogEventLevel.Warning:
                    return logWarn;
                case Serilog.Events.LogEventLevel.Information:
                    return logInfo;
                default:
                    return logDebug;
            }
        }

        public String CategoryName
        {
            get
            {
                return categoryName;
            }
            set {
                categoryName = value;
            }
        }
        public Boolean LogFatal
        {
            get
            {
                return logFatal;
            }
            set
            {
                logFatal = value;
            }
        }
        public Boolean LogError
        {
            get
            {
                return logError;
            }
            set
            {
                logError = value;
            }
        }
        
        public Boolean LogWarn
        {
            get
            {
                return logWarn;
            }
            set
            {
                logWarn = value;
            }
        }
        
        public Boolean LogInfo
        {
            get
            {
                return logInfo;
            }
            set
            {
                logInfo = value;
            }
        }
        
        public Boolean LogDebug
        {
            get
            {
                return logDebug;
            }
            set
            {
                logDebug = value;
            }
        }

        /// <summary>
        /// The level flags as Serilog levels: Fatal, Error, Warning, Information, and Debug with
        /// Verbose for LogDebug. Setting it sets each flag from the list; null clears them all.
        /// Not written to the categories file, which keeps the flags.
        /// </summary>
        [XmlIgnore]
        public Serilog.Events.LogEventLevel[] CategoryLevels
        {
            get
            {
                List<Serilog.Events.LogEventLevel> levels = new List<Serilog.Events.LogEventLevel>();
                if (logFatal) levels.Add(Serilog.Events.LogEventLevel.Fatal);
                if (logError) levels.Add(Serilog.Events.LogEventLevel.Error);
                if (logWarn) levels.Add(Serilog.Events.LogEventLevel.Warning);
                if (logInfo) levels.Add(Serilog.Events.LogEventLevel.Information);
                if (logDebug)
                {
                    levels.Add(Serilog.Events.LogEventLevel.Debug);
                    levels.Add(Serilog.Events.LogEventLevel.Verbose);
                }
                return levels.ToArray();
            }
            set
            {
                Serilog.Events.LogEventLevel[] levels = value ?? new Serilog.Events.LogEventLevel[0];
                logFatal = levels.Contains(Serilog.Events.LogEventLevel.Fatal);
                logError = levels.Contains(Serilog.Events.LogEventLevel.Error);
                logWarn = levels.Contains(Serilog.Events.LogEventLevel.Warning);
                logInfo = levels.Contains(Serilog.Events.LogEventLevel.Information);
                // Example: setting [Verbose] turns LogDebug on and every other flag off.
                logDebug = levels.Contains(Serilog.Events.LogEventLevel.Debug) || levels.Contains(Serilog.Events.LogEventLevel.Verbose);
            }
        }

        public Boolean LogToOwnFileName
        {
            get
            {
                return logToOwnFileName;
            }
            set
            {
                logToOwnFileName = value;
                // Turning this off drops the writer. A new writer is made only when a Log for this
                // category is next constructed with the flag on.
                if (!value) extraWriter = null;
            }
        }

        public override string ToString() {
            return CategoryName;
        }

        /// <summary>
        /// Reports an empty name, and a setting with no level on, since CategoryLevels then returns
        /// an empty array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues() {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(CategoryName)) {
                issues.Add(new ValidationIssue(this, "CategoryName can not be empty", "", BreakLevel.Fatal, "CategoryName"));
            }

            if (CategoryLevels == null || !CategoryLevels.Any())
            {
                issues.Add(new ValidationIssue(this, "Please select any level", "", BreakLevel.Fatal, "CategoryLevels"));
            }

            return issues.ToArray();
        }

        /// <summary>
        /// Names of all categories known to Log, for subclasses.
        /// </summary>
        protected string[] AllLoggingCategoriesName {
            get {
                return Log.GetLoggingCategories();
            }
        }
    }
}
