using Serilog;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Display;
using System;

namespace Decisions.Logging
{
    /// <summary>
    /// Builds a stand-alone logger that writes every level to one file.
    /// </summary>
    public class SerilogConfiguration
    {
        /// <summary>
        /// Used when no output template is given.
        /// </summary>
        private const string DefaultOutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}";

        /// <summary>
        /// With asynchronous on, events are handed to a background worker that writes them to the
        /// file, so the caller does not wait for the disk; unlike the file sink's own buffering this
        /// also works on a shared file.
        /// </summary>
        public ILogger ConfigureFileSink(string path, bool rollOnFileSizeLimit = false, long? fileSizeLimitBytes = 1073741824L,
            int? retainedFileCountLimit = 31, string outputTemplate = null, bool asynchronous = false, bool shared = false,
            TimeSpan? flushToDiskInterval = null)
        {
            ITextFormatter formatter = new MessageTemplateTextFormatter(outputTemplate ?? DefaultOutputTemplate);
            Action<LoggerSinkConfiguration> writeToFile = sink => RollingLoggerFileExtension.File(sink, formatter, path,
                LogEventLevel.Verbose, fileSizeLimitBytes, null, false, shared, flushToDiskInterval,
                RollingInterval.Infinite, rollOnFileSizeLimit, retainedFileCountLimit, null, null);

            var config = new LoggerConfiguration();
            config.MinimumLevel.Verbose();
            if (asynchronous)
                config.WriteTo.Async(writeToFile);
            else
                writeToFile(config.WriteTo);

            return config.CreateLogger();
        }
    }
}
