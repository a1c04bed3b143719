/*
 * Looks up stored flow state by id and wraps it in StoredFlows. Initialize registers this fetcher
 * for the StoredFlows type, and that must happen before lookups of that type can reach it.
 */
using System;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;


namespace TorveNor.Design.Flow
{
    public class PausedFlowsEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            ORM<FlowStateStorageData> orm = new ORM<FlowStateStorageData>();
            FlowStateStorageData data = orm.Fetch(id, false, false);
            
            if (data == null)
            {
                // A missing record yields a named null entity rather than a null reference.
                return new NamedNullEntity("Flow data not found");
            }
            else
            {
                return new StoredFlows(data);
            }
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(StoredFlows), this);
        }
    }

    public class SupportsImageAttribute : Attribute
    {
        
    }
}
