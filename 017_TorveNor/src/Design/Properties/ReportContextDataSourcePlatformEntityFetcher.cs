/*
 * Resolves ContextProviderData entities from an ID by looking up the provider in
 * ContextProviderRegistration, and registers itself as the fetcher for that type when initialized.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;

namespace TorveNor.Design.Properties
{
    public class ReportContextDataSourcePlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            var o = ContextProviderRegistration.Get(id, true, true, false);
            // An unknown ID yields a NullPlatformEntity rather than null.
            if (o == null)
                return new NullPlatformEntity();
            return new ContextProviderData(o);
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ContextProviderData), this);

        }
    }
}
