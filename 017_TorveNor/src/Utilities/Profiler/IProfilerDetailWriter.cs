using System;
using TorveNor.Utilities.Profiler.Heartbeat;

namespace TorveNor.Utilities.Profiler
{
    /// <summary>
    /// Receives each finished profile entry with its details, and each heartbeat bucket when it is
    /// closed, as ProfilerService.DetailWriter (a monitoring module forwards them elsewhere).
    /// </summary>
    public interface IProfilerDetailWriter
    {
        void WriteDetail(ProfileWriterData header, ProfilerDetail[] details, TimeSpan time);

        void WriteHeartbeatData(HeartbeatData heartbeats);
    }
}
