/*
 * Builds log output in two forms: LogFormatter turns one log entry's fields into a small HTML
 * fragment with a bold label and a monospaced value on each row, and WindowsLogWriter writes a
 * LogData entry to the Windows Application event log under one fixed source. The writer's switches
 * are static, so setting them affects every instance at once.
 */
using System;
using System.Linq;
using System.Text;
using TorveNor;
using TorveNor.Utilities.Logging;
using System.Collections.Concurrent;

namespace TorveNor.Utilities.Logging
{
    public static class LogFormatter
    {
        /// <summary>
        /// Every label passed into this format is padded to eleven characters, so with the
        /// monospaced font the value columns line up.
        /// </summary>
        const string SpanSectionFormat = "<span style=\"font-family:courier new;font-size:14;font-weight:bold\">{0}</span>";
        const string SpanTextFormat = "<span style=\"font-family:courier new;font-size:14\">{0}</span>";
        const string SpanColoredTextFormat = "<span style=\"font-family:courier new;font-size:14;color:{1}\">{0}</span>";

        public static string RichFormat(string message, string category, string level, DateTime timeStamp, string exception)
        {
            StringBuilder messageText = new StringBuilder();

            messageText.AppendLine("<html><body><p>");
            messageText.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Message  : "), string.Format(SpanTextFormat, StringUtils.AsciiToHtml(message)));
            messageText.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Category : "), string.Format(SpanTextFormat, category));
            messageText.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Level    : "), string.Format(SpanTextFormat, level));
            // The timestamp goes through string.Format with no format string, so its text follows
            // the current culture's default date and time pattern.
            messageText.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Timestamp: "), string.Format(SpanTextFormat, timeStamp));
            if (exception != null)
            {
                // Exception text is escaped here by turning angle brackets into entities, so text
                // such as generic type names shows as text rather than tags; a null exception
                // skips the row entirely.
                exception = exception.Replace("<", "&lt;");
                exception = exception.Replace(">", "&gt;");
                messageText.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Exception: "), string.Format(SpanTextFormat, exception));
            }
            messageText.Append("</p></body></html>");
            return messageText.ToString();
        }

    }

    /// <summary>
    /// Synchronous LOG (cant enqueue or do this really later)
    /// </summary>
    public class WindowsLogWriter : ILogWriter
    {
        public static bool LogErrors = true;
        public static bool LogAll = false;
        public static int EventID = 0;

        private const string LOG = "Application";
        private const string SOURCE = "Decisions";

        public void Write(LogData obj)
        {
            // && binds tighter than ||, so Fatal entries are written whatever LogErrors holds,
            // while Error entries need LogErrors; any other level falls to the LogAll branch.
            if (LogErrors && obj.Level == LogSeverity.Error
                || obj.Level == LogSeverity.Fatal)
            {
                // Registers the source under the Application log if it does not exist yet, before
                // the entry is written.
                if (!System.Diagnostics.EventLog.SourceExists(SOURCE))
                    System.Diagnostics.EventLog.CreateEventSource(SOURCE, LOG);
                System.Diagnostics.EventLog.WriteEntry(SOURCE, obj.ToString(), System.Diagnostics.EventLogEntryType.Error, EventID);
            }
            else if (LogAll)
            {
                if (!System.Diagnostics.EventLog.SourceExists(SOURCE))
                    System.Diagnostics.EventLog.CreateEventSource(SOURCE, LOG);
                System.Diagnostics.EventLog.WriteEntry(SOURCE, obj.ToString(), System.Diagnostics.EventLogEntryType.Warning, EventID);
            }
        }
    }
}
