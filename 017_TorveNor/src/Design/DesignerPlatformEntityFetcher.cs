/*
 * Resolves an id to a DesignerPlatformEntity by loading the matching ElementRegistration through
 * the ORM field. Initialize registers this object with the shared PlatformEntityFetcher for that
 * type, so it answers lookups only after Initialize runs.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.Design
{
    public class DesignerPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            ElementRegistration elementRegistration = orm.Fetch(id, false, false);
            // A missing registration throws instead of returning null.
            if (elementRegistration == null) {
                throw new LoggedException("could not find element registration");
            }

            return new DesignerPlatformEntity(elementRegistration);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(DesignerPlatformEntity), this);
        }

        ORM<ElementRegistration> orm = new ORM<ElementRegistration>();
    }
}
