using System;

using TorveNor.ServiceLayer;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities.Profiler.Heartbeat;

using StatsdClient;

namespace Decisions.Monitoring.DataDog
{
	public class MetricsForDataDog : TorveNor.Utilities.Profiler.IProfilerDetailWriter, TorveNor.ServiceLayer.IInitializable
	{
		public MetricsForDataDog()
		{
			// Targets a local agent on the standard StatsD port; every metric name gets the "ZALVOVEX"
			// prefix.
			StatsdConfig config = new StatsdConfig
			{
				StatsdServerName = "127.0.0.1",
				StatsdPort = 8125,
				Prefix = "ZALVOVEX"
			};

			try
			{
				// On failure the plug-in still constructs; the exception is only logged at Info
				// level.
				DogStatsd.Configure(config);
			}
			catch (Exception ex)
			{
				LogConstants.SYSTEM.Info("DataDog failed to initialize. Detail: {0}", ex);
			}
		}

		/// <summary>
		/// Overwrites any writer already set on ProfilerService.
		/// </summary>
		public void Initialize() // TorveNor.ServiceLayer.IInitializable
		{
			// Register the StatsD data writer
			ProfilerService.DetailWriter = this;
		}

		public void WriteDetail(ProfileWriterData header, ProfilerDetail[] details, TimeSpan time)
		{
			// When the profiler type is counter, increment the custom metric by the counter value
			if (header.type == TorveNor.Utilities.Profiler.ProfilerType.Count)
			{
				foreach (ProfilerDetail pd in details)
				{
					// Each detail becomes one increment of the header-named metric by its count,
					// sample rate 1 so nothing is dropped client-side, tagged "name:message" so
					// details stay distinguishable.
					DogStatsd.Increment(header.Name, pd.Count, 1, new[] { header.Name + ":" + pd.Message });
				}
			}
		}

		public void WriteHeartbeatData(HeartbeatData heartbeats)
		{
			// No-op: heartbeat data is not forwarded
		}
	}
}
