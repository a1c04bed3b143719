using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Sinks.File;
using System;
using System.Text;

namespace Decisions.Logging
{
    /// <summary>
    /// Writes log events to a file that rolls by size or time, through Serilog's file sink.
    /// </summary>
    public static class RollingLoggerFileExtension
    {
        public static LoggerConfiguration File(this LoggerSinkConfiguration sinkConfiguration, ITextFormatter formatter, string path,
            LogEventLevel restrictedToMinimumLevel, long? fileSizeLimitBytes, LoggingLevelSwitch levelSwitch, bool buffered, bool shared,
            TimeSpan? flushToDiskInterval, RollingInterval rollingInterval, bool rollOnFileSizeLimit, int? retainedFileCountLimit,
            Encoding encoding, FileLifecycleHooks hooks)
        {
            // Called by its full name, because inside this class the short form would call this
            // method again.
            return FileLoggerConfigurationExtensions.File(sinkConfiguration, formatter, path, restrictedToMinimumLevel, fileSizeLimitBytes,
                levelSwitch, buffered, shared, flushToDiskInterval, rollingInterval, rollOnFileSizeLimit, retainedFileCountLimit,
                encoding, hooks);
        }
    }
}
