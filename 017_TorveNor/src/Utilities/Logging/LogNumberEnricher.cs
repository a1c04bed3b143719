/*
 * Stamps each event with the current LogData.LogDataNumber as LogNumber, keeping any LogNumber
 * property already set.
 */
using Serilog.Core;
using Serilog.Events;

namespace TorveNor.Utilities.Logging
{
    public class LogNumberEnricher: ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("LogNumber", LogData.LogDataNumber));
        }
    }
}
