/*
 * Registers itself on initialization as the fetcher for FlowEditEntity and answers each request by
 * wrapping the given id, used as the edit session id, in a new FlowEditEntity.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service
{
    public class FlowEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new FlowEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowEditEntity), this);
        }

        #endregion
    }
}
