using System;
using System.IO;
using System.Text;
using TorveNor;
using Microsoft.Extensions.Logging;
using TorveNor.ServiceLayer;

namespace RalroRel.Utilities
{
	/// <summary>
	/// Writes every enabled entry to its own timestamped file under Logs/Asp.NET Core in the base
	/// directory.
	/// </summary>
	public class RollingFileLogger : ILogger
	{
		readonly string categoryName;
		readonly StreamWriter writer;

		public RollingFileLogger (string categoryName)
		{
			this.categoryName = categoryName;
			var logFolder = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs", "Asp.NET Core");
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
            }
            // The file name is built from the local time to the second plus the category, for
            // example 20240101120000_MyCategory.log. MakeUniqueFileName is applied to that path
            // before opening.
            var file = FileUtilities.MakeUniqueFileName(Path.Combine(logFolder, $"{DateTime.Now:yyyyMMddHHmmss}_{this.categoryName}.log"));
			
			writer = File.AppendText (file);
			// AutoFlush writes each entry through immediately, so the file stays current even if
			// the process ends without Dispose.
			writer.AutoFlush = true;
		}

		public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
		{
			if (!IsEnabled (logLevel)) {
				return;
			}
			
			if (formatter == null) {
				throw new ArgumentNullException (nameof (formatter));
			}
			
			var message = formatter(state, exception);

			// Entries with an empty message and no exception are skipped.
			if (!string.IsNullOrEmpty (message) || exception != null) {
				WriteMessage (logLevel, categoryName, eventId.Id, message, exception);
			}
		}

		void WriteMessage (LogLevel logLevel, string logName, int eventId, string message, Exception exception)
		{
			// The level is padded to five characters so the columns align, for example "[info ] 12
			// :: text".
			var sb = new StringBuilder($"[{GetLogLevelString(logLevel).PadRight(5, ' ')}] {eventId} :: {message}");
			if (exception != null) {
				sb.Append(Environment.NewLine);
				sb.Append(exception.Message);
				sb.Append(Environment.NewLine);
				sb.Append(exception.StackTrace);
				sb.Append(Environment.NewLine);
				sb.Append("-----------------------");
			}
			
			sb.Append (Environment.NewLine);

			lock (writer) {
				writer.Write(sb);
			}
		}

		public bool IsEnabled (LogLevel logLevel)
		{
			// Every level except None is written. Filtering is left to the logging configuration.
			return logLevel != LogLevel.None;
		}

		public IDisposable BeginScope<TState> (TState state)
		{
			// Scopes are not recorded. The shared no-op instance avoids allocating a new object on
			// each call.
			return NullScope.Instance;
		}
		
		static string GetLogLevelString (LogLevel logLevel)
		{
			switch (logLevel) {
			case LogLevel.Trace:
				return "trace";
			case LogLevel.Debug:
				return "debug";
			case LogLevel.Information:
				return "info";
			case LogLevel.Warning:
				return "warn";
			case LogLevel.Error:
				return "fail";
			case LogLevel.Critical:
				return "crit";
			default:
				// Reached only for LogLevel.None or an undefined value. Log never gets here
				// because IsEnabled filters None first.
				throw new ArgumentOutOfRangeException (nameof (logLevel));
			}
		}
		
		public void Dispose ()
		{
            writer.BaseStream.Dispose();
            writer.Dispose ();
		}
		
		class NullScope : IDisposable
		{
			public static NullScope Instance { get; } = new NullScope ();
			
			NullScope ()
			{ }
			
			public void Dispose ()
			{ }
		}
	}
}
