/*
 * Defines a serializable log record that the platform can look up and display as an entity, and a
 * fetcher that finds such a record by Id. LogEntry renders itself as a small HTML page through
 * GetEntityDescription, which ToString also returns, and it passes each text value through
 * HtmlText. LogEntryEntityFetcher scans Log.GetLogs() for a matching Id. When nothing matches, it
 * builds a placeholder entry filled with "Unknown", so the caller always gets an object back. Its
 * Initialize registers a fetcher with PlatformEntityFetcher.Instance for the LogEntry type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Authentication.ExtendedProtection;
using System.Text;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;

namespace TorveNor.ServiceLayer.Services.Logging
{
    /// <summary>
    /// Log Entry.
    /// </summary>
    [DataContract]
    public class LogEntry : IPlatformEntity
    {
        /// <summary>
        /// Constructor for LogEntry object.
        /// </summary>
        public LogEntry()
        {
        }

        /// <summary>
        /// Unique Id of the message.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        /// <summary>
        /// Category number
        /// </summary>
        [DataMember]
        public int CategoryNumber { get; set; }

        /// <summary>
        /// Category
        /// </summary>
        [DataMember]
        public string Category { get; set; }

        /// <summary>
        /// Machine name the entry was from
        /// </summary>
        [DataMember]
        public string MachineName { get; set; }

        /// <summary>
        /// Exception for under error entries.
        /// </summary>
        [DataMember]
        public string Exception { get; set; }

        /// <summary>
        /// Message of the log entry.
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Source of the log entry.
        /// </summary>
        [DataMember]
        public string Source { get; set; }

        /// <summary>
        /// Timestamp of the log entry.
        /// </summary>
        [DataMember]
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// User name the entry was logged from.
        /// </summary>
        [DataMember]
        public string UserName { get; set; }

        /// <summary>
        /// Serialized with the other data members. GetEntityDescription prints it by its enum
        /// member name, and LoggingDataSource turns it into the Level column.
        /// </summary>
        [DataMember]
        public LogSeverity Severity { get; set; }

        [DataMember]
        public string ProfilerStackLocation { get; set; }

        [DataMember]
        public String JsonLogMessage { get; set; }

        /// <summary>
        /// Not marked [DataMember], so data-contract serialization leaves it out. It may be null,
        /// and GetEntityDescription checks for that before it reads the ids.
        /// </summary>
        public LogDataProperties Properties { get; set; }

        public string GetEntityShortName()
        {
            return "Log Entry";
        }

        /// <summary>
        /// Builds one paragraph per field, with a bold label followed by the value. Log Number,
        /// Time Stamp, Level, Category and Message always appear, as empty spans when null. The
        /// three ids appear only when not blank, and Exception and Profiler Stack only when not
        /// empty. For example, an entry with Message "a&lt;b" and no Properties yields
        /// "&lt;span&gt;a&amp;lt;b&lt;/span&gt;" for the message and no id paragraphs.
        /// </summary>
        public string GetEntityDescription()
        {
            StringBuilder buffer = new StringBuilder();
            buffer.Append("<html><body>");

            buffer.Append("<p><span style=\"font-weight:bold\">Log Number: </span>");
            buffer.AppendFormat("<span>{0}</span>", HtmlText(this.Properties?.LogNumber));
            buffer.Append("</p>");

            buffer.Append("<p><span style=\"font-weight:bold\">Time Stamp: </span>");
            // TimeStamp and Severity are written without HtmlText. AppendFormat formats them with
            // the current culture, so the date text depends on the server's culture settings.
            buffer.AppendFormat("<span>{0}</span>", this.TimeStamp);
            buffer.Append("</p>");

            buffer.Append("<p><span style=\"font-weight:bold\">Log Level: </span>");
            buffer.AppendFormat("<span>{0}</span>", this.Severity);
            buffer.Append("</p>");

            buffer.Append("<p><span style=\"font-weight:bold\">Category: </span>");
            buffer.AppendFormat("<span>{0}</span>", HtmlText(this.Category));
            buffer.Append("</p>");

            buffer.Append("<p><span style=\"font-weight:bold\">Message: </span>");
            buffer.AppendFormat("<span>{0}</span>", HtmlText(this.Message));
            buffer.Append("</p>");

            if (Properties != null)
            {
                // IsNullOrWhiteSpace skips blank ids. Exception and ProfilerStackLocation below
                // use IsNullOrEmpty, so a whitespace-only exception text still gets its own
                // paragraph.
                if (!string.IsNullOrWhiteSpace(Properties.CallTrackingId))
                {
                    buffer.Append("<p><span style=\"font-weight:bold\">CallTrackingId: </span>");
                    buffer.AppendFormat("<span>{0}</span>", HtmlText(Properties.CallTrackingId));
                    buffer.Append("</p>");
                }

                if (!string.IsNullOrWhiteSpace(Properties.ClientSessionId))
                {
                    buffer.Append("<p><span style=\"font-weight:bold\">ClientSessionId: </span>");
                    buffer.AppendFormat("<span>{0}</span>", HtmlText(Properties.ClientSessionId));
                    buffer.Append("</p>");
                }

                if (!string.IsNullOrWhiteSpace(this.Properties?.SessionID))
                {
                    buffer.Append("<p><span style=\"font-weight:bold\">Session Id: </span>");
                    buffer.AppendFormat("<span>{0}</span>", HtmlText(this.Properties?.SessionID));
                    buffer.Append("</p>");
                }
            }

            if (!string.IsNullOrEmpty(Exception))
            {
                buffer.Append("<p><span style=\"font-weight:bold\">Exception: </span>");
                buffer.AppendFormat("<span>{0}</span>", HtmlText(Exception));
                buffer.Append("</p>");
            }

            if (!string.IsNullOrEmpty(this.ProfilerStackLocation))
            {
                buffer.Append("<p><span style=\"font-weight:bold\">Profiler Stack: </span>");
                buffer.AppendFormat("<span>{0}</span>", HtmlText(this.ProfilerStackLocation));
                buffer.Append("</p>");
            }

            buffer.Append("</body></html>");
            return buffer.ToString();
        }

        /// <summary>
        /// Convert.ToString turns null into an empty string and any other value into its string
        /// form. HtmlEncode then escapes characters such as &lt;, &gt; and &amp;, so log text is
        /// shown as text rather than read as markup.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        public override string ToString()
        {
            return GetEntityDescription();
        }

        /// <summary>
        /// Log entries offer no actions. An empty array is returned whatever the context or the
        /// requested action types.
        /// </summary>
        public TorveNor.ServiceLayer.Actions.BaseActionType[] GetEntityActions(
            TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext,
            TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            return new Actions.BaseActionType[0];
        }
    }

    public class LogEntryEntityFetcher: IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// Linear search over the current logs by exact, case-sensitive Id. The type argument is
        /// not consulted. The placeholder keeps the requested id, so a caller can still tell which
        /// entry was asked for.
        /// </summary>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            foreach (var logEntry in Log.GetLogs())
            {
                if (logEntry.Id == id)
                {
                    return logEntry;
                }
            }

            // if not found, return a placeholder logEntry
            return new LogEntry
            {
                Category = "Unknown",
                Exception = "Unknown",
                Id = id,
                MachineName = "Unknown",
                Message = "Unknown",
                Source = "Unknown",
                UserName = "Unknown"
            };
        }

        /// <summary>
        /// Registers a newly created fetcher, not this instance, as the handler for
        /// typeof(LogEntry).
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(LogEntry), new LogEntryEntityFetcher());
        }
    }
}
