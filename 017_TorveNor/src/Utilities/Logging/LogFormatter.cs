/*
 * Builds one HTML page describing a single log event, with a bold label span and a plain text span
 * for each field, each pair ending in a line break inside one paragraph.
 */
using System;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// A wrapping class which provide functionality to format the log message.
    /// </summary>
    public static class LogFormatter
    {
        private const string SpanSectionFormat = "<span style=\"font-family:courier new;font-size:14;font-weight:bold\">{0}</span>";
        private const string SpanTextFormat = "<span style=\"font-family:courier new;font-size:14\">{0}</span>";
        private const string SpanColoredTextFormat = "<span style=\"font-family:courier new;font-size:14;color:{1}\">{0}</span>";

        /// <summary>
        /// The message goes through StringUtils.AsciiToHtml, while category and level are inserted
        /// as given. The timestamp is formatted by the DateTime's own ToString, so its form follows
        /// the current culture.
        /// </summary>
        public static string RichFormat(string message, string category, string level, DateTime timeStamp, string exception)
        {
            System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
            stringBuilder.AppendLine("<html><body><p>");
            stringBuilder.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Message  : "), string.Format(SpanTextFormat, StringUtils.AsciiToHtml(message)));
            stringBuilder.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Category : "), string.Format(SpanTextFormat, category));
            stringBuilder.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Level    : "), string.Format(SpanTextFormat, level));
            stringBuilder.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Timestamp: "), string.Format(SpanTextFormat, timeStamp));
            // The exception line is written only for non-null input; an empty string still
            // produces an Exception label with no text.
            if (exception != null)
            {
                // Replacing angle brackets keeps exception text such as a generic type name like
                // List<int> from being read as HTML tags.
                exception = exception.Replace("<", "&lt;");
                exception = exception.Replace(">", "&gt;");
                stringBuilder.AppendFormat("{0}{1}<br/>", string.Format(SpanSectionFormat, "Exception: "), string.Format(SpanTextFormat, exception));
            }
            stringBuilder.Append("</p></body></html>");
            return stringBuilder.ToString();
        }
    }
}
