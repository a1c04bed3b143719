/*
 * Registers itself on initialization as the fetcher for FlowStepEditEntity and passes each
 * requested id unchanged to a new FlowStepEditEntity, which expects session id and step id joined
 * by '+'.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service
{
    public class FlowStepEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new FlowStepEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowStepEditEntity), this);
        }

        #endregion
    }
}
