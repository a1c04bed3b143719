// Stand-in for Serilog.Enrichers.Demystify (not served): WithDemystifiedStackTraces, an enricher that
// hands a logged event's exception to Ben.Demystifier, which rewrites its stack trace in readable form.
using System.Diagnostics;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Serilog
{
	public static class DemystifyEnricherExtensions
	{
		public static LoggerConfiguration WithDemystifiedStackTraces(this LoggerEnrichmentConfiguration enrich)
		{
			return enrich.With(new DemystifyEnricher());
		}

		private class DemystifyEnricher : ILogEventEnricher
		{
			public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
			{
				logEvent.Exception?.Demystify();
			}
		}
	}
}
