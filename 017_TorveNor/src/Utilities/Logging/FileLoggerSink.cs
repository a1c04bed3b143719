/*
 * Builds the file-based Serilog logger from FileLoggerSinkSettings, which are read again from
 * LogSettings on every SinkSettings access. Configure sets the minimum level to Verbose and leaves
 * all level and category decisions to filter callbacks. CanLogToSeperateFile handles each separate
 * category file when global settings are off, and IncludeLogFilter handles the main log file. Each
 * accepting filter increments the shared LogData.LogDataNumber counter, which LogNumberEnricher
 * stamps onto events as the LogNumber property.
 */
using TorveNor.Utilities.Logging;
using Decisions.Logging;
using Serilog;
using Serilog.Formatting.Json;
using Serilog.Sinks.File;
using System;
using System.IO;
using System.Linq;

namespace TorveNor.Utilities.Logging
{
    public class FileLoggerSink : ILoggerConfiguration<FileLoggerSinkSettings>
    {
        public FileLoggerSinkSettings SinkSettings
        {
            get
            {
                return LogSettings.GetSinkSettingByType(typeof(FileLoggerSinkSettings)) as FileLoggerSinkSettings;
            }
        }

        public Type SettingType => typeof(FileLoggerSinkSettings);

        public ILogger Configure()
        {
            var config = new LoggerConfiguration();
            // Verbose lets every event reach the filters below; a higher minimum would drop events
            // before the per-category level checks run.
            config.MinimumLevel.Verbose();
                       
            if (!SinkSettings.UseGlobalSetting)
            {
                // Each category gets its own sub-logger writing JSON to CategoryName.log in
                // Log.LogFileFolder, with size limit and backup count taken from the settings and
                // RollingInterval.Infinite as the rolling interval.
                foreach (LogCategorySetting item in SinkSettings.SeparateLogCategories)
                {
                    config.WriteTo.Logger(lc => RollingLoggerFileExtension.File(lc
                   .Filter.ByIncludingOnly(le => CanLogToSeperateFile(le, item.CategoryName))
                   .WriteTo, new JsonFormatter(), Path.Combine(Log.LogFileFolder, $"{item.CategoryName}.log"),
                   Serilog.Events.LogEventLevel.Verbose, SinkSettings.LogFileMaxSize, null, false, true, null,
                   RollingInterval.Infinite, true, SinkSettings.LogMaxBackups, null, null)
                   )
                   .Enrich.With(new LogNumberEnricher())
                   .Enrich.With(DecisionsLoggingEnrichers.LogEnricher);
                }
            }

            //Default logger configuration
            config
              .WriteTo.Logger(lc => RollingLoggerFileExtension.File(lc
              .Filter.ByIncludingOnly(le => IncludeLogFilter(le))
              .WriteTo, new JsonFormatter(), Log.LogFilePath,
              Serilog.Events.LogEventLevel.Verbose, SinkSettings.LogFileMaxSize, null, false, true, null,
              RollingInterval.Infinite, true, SinkSettings.LogMaxBackups, null, null)
              )
              .Enrich.With(new LogNumberEnricher())
              .Enrich.With(DecisionsLoggingEnrichers.LogEnricher);

            return config.CreateLogger();
        }

        public bool CanLogToSeperateFile(Serilog.Events.LogEvent logEvent, string categoryName)
        {
            //Checks if the category exist. Checking if the log should be logged into the seperate log file.
            if (!string.IsNullOrWhiteSpace(categoryName))
            {
                // A missing Category property yields a default pair whose Value is null, so the
                // type test below fails and the method returns false.
                var category = logEvent.Properties.FirstOrDefault(t => t.Key.Equals("Category"));
                if (category.Value is Serilog.Events.ScalarValue scalarValue)
                {
                    if (scalarValue.Value?.Equals(categoryName) ?? false)
                    {
                        // Example: with category "Db" set for Warning, a Warning event carrying
                        // Category "Db" passes CheckLogEventLevelEnabled, the counter goes up and
                        // the event goes to Db.log; the same event under "Api" returns false.
                        LogCategorySetting setting = SinkSettings?.SeparateLogCategories?.FirstOrDefault(t => t.CategoryName.Equals(categoryName));
                        var canLog = setting?.CheckLogEventLevelEnabled(logEvent) ?? false;
                        if (canLog) LogData.LogDataNumber++;
                        return canLog;
                    }
                }
            }
            return false;
        }

        public bool ExcludeLogging(Serilog.Events.LogEvent logEvent, LogCategorySetting[] categories)
        {
            //Checks if the category exist. Checking if this log should be excluded from the default logging.
            if (SinkSettings.UseGlobalSetting) return false;

            // Returns true only when global settings are off and the event's Category matches a
            // separate category whose level check passes; unlike the filters, it leaves the
            // counter unchanged.
            var category = logEvent.Properties.FirstOrDefault(t => t.Key.Equals("Category"));
            if (category.Value is Serilog.Events.ScalarValue scalarValue)
            {
                LogCategorySetting setting = SinkSettings?.SeparateLogCategories?.FirstOrDefault(t => t.CategoryName.Equals(scalarValue.Value));
                return setting?.CheckLogEventLevelEnabled(logEvent) ?? false;
            }

            return false;
        }

        public bool IncludeLogFilter(Serilog.Events.LogEvent logEvent)
        {
            // With no settings or no event, the event is kept out of the main file. Separate
            // categories are not consulted here, so an event written to a category file can also
            // be written to the main file.
            if (SinkSettings == null || logEvent == null) return false;

            var levels = SinkSettings?.Levels;
            LogCategorySetting[] logCategorySettings = SinkSettings?.LogCategorySettings;

            // With UseGlobalSetting on, both the level list and the category rules come from
            // GlobalSinkSettings instead of this sink's own values.
            if (SinkSettings.UseGlobalSetting)
            {
                var globalSetting = LogSettings.GetSinkSettingByType(typeof(GlobalSinkSettings)) as GlobalSinkSettings;
                levels = globalSetting.Levels;
                logCategorySettings = globalSetting.LogCategorySettings;
            }

            bool able1 = levels?.Any(s => s == logEvent.Level) ?? false;

            // Category rules only widen the level list. Example: Levels [Error, Fatal] rejects a
            // Warning, but a category setting that matches the event's Category and enables
            // Warning turns the result back to true.
            if(!able1 && logCategorySettings != null && logCategorySettings.Any())
            {
                var category = logEvent.Properties.FirstOrDefault(t => t.Key.Equals("Category"));
                if (category.Value is Serilog.Events.ScalarValue scalarValue)
                {
                    var setting = logCategorySettings? .FirstOrDefault(t => t.CategoryName.Equals(scalarValue.Value));
                    able1 = setting?.CheckLogEventLevelEnabled(logEvent) ?? false;
                }
            }

            if (able1) LogData.LogDataNumber++;

            return able1;
        }
    }
}
