/*
 * Looks up heartbeat data for the platform entity layer by treating the id as an event date, and
 * returns a named null entity instead of null when nothing matches.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Profiler.Heartbeat
{
    public class HeartbeatEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            IPlatformEntity entity = HeartbeatData.GetHeartbeatDataByEventDate(id);
            return entity ?? new NamedNullEntity("Entity Not Found");
        }

        public void Initialize()
        {
            // Registers a fresh fetcher instance for the HeartbeatData type with the shared
            // PlatformEntityFetcher.
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof (HeartbeatData), new HeartbeatEntityFetcher());
        }
    }
}
