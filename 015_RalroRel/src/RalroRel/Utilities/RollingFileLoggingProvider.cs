using System.Collections.Concurrent;
using TorveNor;
using Microsoft.Extensions.Logging;
using TorveNor.ServiceLayer;

namespace RalroRel.Utilities
{
	/// <summary>
	/// Hands out one RollingFileLogger per category name. Each logger owns its own log file.
	/// </summary>
	public class RollingFileLoggingProvider : ILoggerProvider
	{
		readonly ConcurrentDictionary<string, RollingFileLogger> loggers;
        public void Dispose()
		{
            foreach (var logger in loggers)
            {
                logger.Value.Dispose();
            }
            loggers.Clear();
		}
		
		public RollingFileLoggingProvider()
		{
			loggers = new ConcurrentDictionary<string, RollingFileLogger>();
		}
		
		public ILogger CreateLogger (string name)
		{
			// GetOrAdd may run the factory more than once under contention. The losing logger is
			// then never stored here, so its open file is never disposed by this provider.
			return loggers.GetOrAdd (name, loggerName => new RollingFileLogger(name));
		}
	}
}
