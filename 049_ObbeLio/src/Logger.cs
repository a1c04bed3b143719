/*
 * Sets the global Serilog logger to write every level asynchronously to a file under
 * logs/instanceName that rolls daily, and exposes a logger tagged with the Logger type.
 */
using System;
using Serilog;

namespace ObbeLio
{
    public class Logger
    {
        public static void Setup(string instanceName = "Primary")
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithEnvironmentUserName()
                .Enrich.WithMachineName()
                .Enrich.WithThreadId()
                .Enrich.WithDemystifiedStackTraces()
                .Enrich.WithCorrelationId()
                .Enrich.FromLogContext()
                .WriteTo.Async(x => x.File($"logs/{instanceName}/log.txt", rollingInterval: RollingInterval.Day, fileSizeLimitBytes: 100000000, buffered: false, flushToDiskInterval: new TimeSpan(1000)))
                .MinimumLevel.Verbose()
                .CreateLogger();
        }

        public static ILogger Instance => Log.ForContext(typeof(Logger));
    }
}
