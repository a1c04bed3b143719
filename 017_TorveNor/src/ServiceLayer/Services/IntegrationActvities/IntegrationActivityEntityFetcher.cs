/*
 * Resolves an id to a stored IntegrationActivity for platform entity lookup and returns a named
 * placeholder when no record matches. Initialize registers this fetcher for the
 * IntegrationActivity type.
 */
using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.IntegrationActvities
{
    public class IntegrationActivityEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            IPlatformEntity ent = new ORM<IntegrationActivity>().Fetch(id, false, false);
            if (ent == null)
            {
                return new NamedNullEntity("Integration Activity Not Found");
            }
            return ent;
        }
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(IntegrationActivity), this);
        }
    }
}
