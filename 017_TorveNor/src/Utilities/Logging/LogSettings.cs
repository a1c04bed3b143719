/*
 * Holds the process-wide log settings: a dictionary of sink settings keyed by setting Name. They
 * are loaded lazily once from LogSettings.json in the base directory or, when that file is
 * missing, built from default instances of every public AbstractSinkSetting type and written out.
 * A change made through UpdateSinkSetting rewrites the whole file, recomputes
 * EnabledLevelsByAnySinks and asks DecisionsLoggingConfiguration to rebuild the loggers tied to
 * that setting type. ResetLogSettingsAndLoggers goes the other way, rereading the file and
 * rebuilding every logger.
 */
using TorveNor.Utilities.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Serilog;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TorveNor.Utilities.Logging
{
    public class LogSettings
    {
        private static LogSettings instance;
        private static object lockObject = new object();
        
        public SyncDictionary<string, AbstractSinkSetting> SinkSettings { get; set; }
        public static List<LogEventLevel> EnabledLevelsByAnySinks = new List<LogEventLevel>();
        public static bool HasFileUpdatedFromPortal { get; set; } = false;

        public static LogSettings GetSettings()
        {
            // Double-checked locking: the second null test keeps two threads that both saw null
            // from loading twice, and the enabled-level cache is computed while the lock is still
            // held.
            if (instance == null)
            {
                lock (lockObject)
                {
                    if (instance == null)
                    {
                        instance = LoadSettings();
                        CheckLevelEnabledByAnySink();
                    }
                }
            }

            return instance;
        }

        public static string LogSettingsFilePath => Path.Combine(ServiceLayer.BaseDirectoryConstant.BaseDirectory, "LogSettings.json");

        public static LogSettings LoadSettings()
        {
            LogSettings logSetting = null;
            if (!File.Exists(LogSettingsFilePath))
            {
                SyncDictionary<string, AbstractSinkSetting> dictionary = new SyncDictionary<string, AbstractSinkSetting>();

                // Types are sorted by name, so when two types report the same Name, the type whose
                // name sorts first wins; later ones are skipped by the ContainsKey check.
                var settings = TypeUtilities.FindAllPublicTypes(typeof(AbstractSinkSetting))?.OrderBy(t=> t.Name)?.ToArray() ?? new Type[] {};

                foreach (var type in settings)
                {
                    AbstractSinkSetting setting = Activator.CreateInstance(type) as AbstractSinkSetting;
                    if (!dictionary.ContainsKey(setting.Name))
                    {
                        dictionary.TryAdd(setting.Name, setting);
                    }
                }
                logSetting = new LogSettings();
                logSetting.SinkSettings = dictionary;
                CreateLogSettingsFile(logSetting);
            }
            else
            {
                logSetting = DeserializeLogSettings();
            }
            return logSetting;
        }

        public static LogSettings DeserializeLogSettings()
        {
            LogSettings logSetting = null;

            using (StringReader reader = new StringReader(File.ReadAllText(LogSettingsFilePath)))
            {
                JsonReader jsonReader = new JsonTextReader(reader);
                JsonSerializer serializer = JsonTypeHelper.GetSerializer(null);
                // Each serialization error is written to the backup log and marked handled, so a
                // bad entry is skipped instead of aborting the whole load.
                serializer.Error += (sender, args) => {
                    LogBackup.WriteLoggingErrorInBackupFile(args.ErrorContext.Error);
                    args.ErrorContext.Handled = true;
                };
                logSetting = serializer.Deserialize<LogSettings>(jsonReader);
            }

            return logSetting;
        }

        public static AbstractSinkSetting GetSinkSettingByName(string settingName)
        {
            return GetSettings().SinkSettings?.FirstOrDefault(t => t.Key.Equals(settingName)).Value;
        }

        public static AbstractSinkSetting GetSinkSettingByType(Type type)
        {
            // Matching is by exact runtime type. A missing entry is created with default values
            // and stored through UpdateSinkSetting, which also rewrites the file and rebuilds
            // matching loggers.
            AbstractSinkSetting setting = GetSettings().SinkSettings?.FirstOrDefault(t => t.Value.GetType() == type).Value;
            if (setting == null)
            {
                setting = Activator.CreateInstance(type) as AbstractSinkSetting;
                UpdateSinkSetting(setting);
            }
            return setting;
        }

        public static void UpdateSinkSetting(AbstractSinkSetting sinkSetting)
        {
            if (sinkSetting == null)
                return;

            LogSettings logSetting = GetSettings();
            // Entries are keyed by Name, so a setting with an existing Name replaces the stored
            // one even if its type differs.
            if (logSetting.SinkSettings.ContainsKey(sinkSetting.Name))
            {
                logSetting.SinkSettings[sinkSetting.Name] = sinkSetting;
            }
            else
            {
                logSetting.SinkSettings.TryAdd(sinkSetting.Name, sinkSetting);
            }
            // The file and the enabled-level cache are refreshed first; then only loggers whose
            // SettingType matches this setting's type are rebuilt.
            ReloadLogSettingsFile();
            DecisionsLoggingConfiguration.UpdateLoggerBySinkSettings(sinkSetting);
        }

        public static void CreateLogSettingsFile(LogSettings logSetting)
        {
            using (StreamWriter file = File.CreateText(LogSettingsFilePath))
            {
                JsonSerializer serializer = JsonTypeHelper.GetSerializer(typeof(LogSettings));
                serializer.Converters.Add(new StringEnumConverter());
                serializer.Formatting = Formatting.Indented;
                // Enums are written as names and each object carries its type name, which records
                // the concrete AbstractSinkSetting subclass of every dictionary value.
                serializer.TypeNameHandling = TypeNameHandling.Objects;
                serializer.Serialize(file, logSetting);
            }
        }

        public static void ClearLogSettingsFile()
        {
            File.Delete(LogSettingsFilePath);
        }

        public static void ReloadLogSettingsFile()
        {
            // The file is deleted and recreated from the in-memory instance, so edits made to the
            // file on disk since the last load are overwritten; HasFileUpdatedFromPortal is set to
            // true after every rewrite.
            ClearLogSettingsFile();
            if (instance == null)
                GetSettings();
            CreateLogSettingsFile(instance);
            CheckLevelEnabledByAnySink();
            HasFileUpdatedFromPortal = true;
        }

        public static void ResetLogSettingsData()
        {
            // Replaces the singleton without taking lockObject; the level cache is recomputed
            // right after so that CheckLevelEnabled matches the new data.
            instance = DeserializeLogSettings();
            CheckLevelEnabledByAnySink();
        }

        public static void ResetLogSettingsAndLoggers()
        {
            ResetLogSettingsData();
            DecisionsLoggingConfiguration.UpdateLoggers();
        }

        public static bool CheckLevelEnabled(LogEventLevel level)
        {
            return EnabledLevelsByAnySinks?.Contains(level) ?? false;
        }

        public static void CheckLevelEnabledByAnySink()
        {
            // A new list is assigned instead of clearing the old one, so code holding the previous
            // list never sees it emptied midway. Example: a sink with Levels [Error] and one
            // category enabling Debug yields [Debug, Error], in enum order.
            EnabledLevelsByAnySinks = new List<LogEventLevel>();
            foreach (LogEventLevel item in Enum.GetValues(typeof(LogEventLevel)))
            {
                if (CheckLevelEnabledByAnySink(item) && !EnabledLevelsByAnySinks.Contains(item))
                {
                    EnabledLevelsByAnySinks.Add(item);
                }
            }
        }

        private static bool CheckLevelEnabledByAnySink(LogEventLevel level)
        {
            if (instance?.SinkSettings?.Any() == true)
            {
                return instance.SinkSettings.Select(t => t.Value).Any(t =>
                {
                    return (t.Levels?.Contains(level) ?? false) || HasLevelEnabledByLogCategorySettings(t, level);
                });
            }
            return false;
        }

        private static bool HasLevelEnabledByLogCategorySettings(AbstractSinkSetting abstractSinkSetting, LogEventLevel level)
        {
            if (abstractSinkSetting == null) return false;

            var logCategorySettings = abstractSinkSetting.LogCategorySettings;

            // The pattern match rereads LogCategorySettings through the FileLoggerSinkSettings
            // type, which picks that type's own member if it declares one.
            if(abstractSinkSetting is FileLoggerSinkSettings fileSetting)
            {
                logCategorySettings = fileSetting.LogCategorySettings;
            }

            if (logCategorySettings == null) return false;
  
            return logCategorySettings.Any(s => s.CategoryLevels?.Contains(level) ?? false);
        }

        public static AbstractSinkSetting GetSinkOrGlobalSetting(AbstractSinkSetting sinkSetting)
        {
            if (sinkSetting == null) return null;

            AbstractSinkSetting setting = sinkSetting;

            // A sink with UseGlobalSetting on gets GlobalSinkSettings back, created with default
            // values if none is stored yet.
            if(setting.UseGlobalSetting)
                setting = GetSinkSettingByType(typeof(GlobalSinkSettings)) as GlobalSinkSettings;

            return setting;
        }
    }
}
