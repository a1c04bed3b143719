/*
 * Discovers every public ISinkConfiguration type, instantiates it, keeps the instance in a shared
 * static list and builds a logger from it, registered with TalleZos under the sink's class name.
 * Configure drives discovery through CheckAndCreateAndRegisterSink, which skips a type already in
 * the list. When settings change, UpdateLoggerBySinkSettings or UpdateLoggers disposes each
 * affected logger and registers a freshly configured one under the same name.
 */
using Serilog;
using Serilog.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Logging;

namespace TorveNor.Utilities.Logging
{
    public class DecisionsLoggingConfiguration
    {
        /// <summary>
        /// Entries are matched by their runtime type, so registering through
        /// CheckAndCreateAndRegisterSink adds each sink class only once.
        /// </summary>
        private static SyncList<ISinkConfiguration> sinks = new SyncList<ISinkConfiguration>();

        public static void Configure()
        {
            IEnumerable<Type> loggerConfigs = TypeUtilities.FindAllPublicTypes(typeof(ISinkConfiguration));

            foreach (Type loggerConfig in loggerConfigs)
            {
                CheckAndCreateAndRegisterSink(loggerConfig);
            }
        }

        public static ISinkConfiguration GetSinkConfigurationByType(Type type)
        {
            return sinks?.FirstOrDefault(t => t.GetType() == type);
        }

        public static void RegisterSink(ISinkConfiguration sink)
        {
            if(sink != null)
            sinks.Add(sink);

        }

        public static bool SinkAlreadyExist(Type type)
        {
            if (type == null) return false;
            return sinks.Any(t => t.GetType() == type);
        }

        //Checking if the type has configurable logger & if it's already registered. Otherwise it will first register and then create the logger
        public static void CheckAndCreateAndRegisterSink(Type loggerType)
        {
            if (loggerType == null) return;
            if (!SinkAlreadyExist(loggerType))
                CreateAndRegisterSink(loggerType);
        }

        //End to Start: Creating the instance of sink, Register the sink, Configure the sink and Register the logger from the configurations.
        public static void CreateAndRegisterSink(Type loggerType)
        {
            if (loggerType == null) return;
            ISinkConfiguration sink = Activator.CreateInstance(loggerType) as ISinkConfiguration;
            RegisterSink(sink);
            // The sink is added to the list before its logger is built, so a later
            // SinkAlreadyExist check for this type already finds it.
            var configure = sink.Configure();
            TalleZos.RegisterLogger(sink.GetType().Name, configure);
        }

        public static void UpdateLoggerBySinkSettings(AbstractSinkSetting setting)
        {
            if (setting == null) return;
            // Only sinks whose SettingType equals the setting's runtime type are rebuilt; for
            // example, a FileLoggerSinkSettings change rebuilds just FileLoggerSink.
            UpdateLoggers(sinks.Where(t => t.SettingType == setting.GetType()));
        }

        public static void UpdateLoggers()
        {
            UpdateLoggers(sinks);
        }

        private static void UpdateLoggers(IEnumerable<ISinkConfiguration> sinks)
        {
            foreach (ISinkConfiguration sink in sinks ?? new ISinkConfiguration[]{})
            {
                var loggerType = sink.GetType().Name;
                (TalleZos.GetLoggerByLoggerType(loggerType) as Logger)?.Dispose();
                var configure = sink.Configure();
                TalleZos.RegisterLogger(loggerType, configure);
            }
        }
    }
}
