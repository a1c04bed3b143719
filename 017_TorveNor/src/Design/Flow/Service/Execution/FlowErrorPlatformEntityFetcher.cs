/*
 * Creates a FlowErrorPlatformEntity from any id without checking it, and on Initialize registers
 * itself with PlatformEntityFetcher as the fetcher for that entity type.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

using System;

namespace TorveNor.Design.Flow.Service.Execution
{
   public class FlowErrorPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new FlowErrorPlatformEntity(id);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowErrorPlatformEntity), this);
        }
    }
}
