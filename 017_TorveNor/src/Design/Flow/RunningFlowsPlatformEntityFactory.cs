/*
 * Resolves a RunningFlows entity by tracking id, building it fresh from the engine's tracking on
 * each call, and registers itself for that type when initialized.
 */
namespace TorveNor.Design.Flow
{
    using TorveNor.ServiceLayer;
    using System;

    public class RunningFlowsPlatformEntityFactory : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            PrimaryFlowTrackingData tracking = FlowEngine.GetTopFlowTrackingData(id);
            if (tracking == null)
            {
                // The type argument is ignored, and a NullPlatformEntity stands in when no
                // tracking exists for the id.
                return new NullPlatformEntity();
            }
            return new RunningFlows(tracking);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RunningFlows), this);
        }
    }
}
