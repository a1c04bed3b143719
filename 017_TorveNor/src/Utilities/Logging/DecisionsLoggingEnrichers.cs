using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using Serilog.Core;
using Serilog.Events;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// Holds the enrichers that parts of the platform register, and the Serilog enricher that adds
    /// their data pairs to each log event.
    /// </summary>
    public static class DecisionsLoggingEnrichers
    {
        private static SyncList<ILogEnricher> enrichers = new SyncList<ILogEnricher>();

        public static ILogEventEnricher LogEnricher { get; } = new RegisteredEnrichers();

        public static void RegisterEnricher(ILogEnricher enricher)
        {
            enrichers.Add(enricher);
        }

        private class RegisteredEnrichers : ILogEventEnricher
        {
            public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
            {
                // A property the event already has is kept, so an earlier enricher wins.
                foreach (ILogEnricher enricher in enrichers)
                {
                    foreach (DataPair pair in enricher.GetData(logEvent))
                    {
                        logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty(pair.Name, pair.OutputValue));
                    }
                }
            }
        }
    }
}
