using TorveNor.Utilities.Data;
using Serilog;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// The loggers built from the sink configurations, keyed by the sink's type name. Registering
    /// under a name already used replaces that logger.
    /// </summary>
    public static class TalleZos
    {
        private static SyncDictionary<string, ILogger> loggers = new SyncDictionary<string, ILogger>();

        public static void RegisterLogger(string loggerType, ILogger logger)
        {
            loggers[loggerType] = logger;
        }

        /// <summary>
        /// Returns null when no logger is registered under the name.
        /// </summary>
        public static ILogger GetLoggerByLoggerType(string loggerType)
        {
            ILogger logger;
            loggers.TryGetValue(loggerType, out logger);
            return logger;
        }
    }
}
