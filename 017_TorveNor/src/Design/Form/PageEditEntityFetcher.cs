/*
 * Registers itself on initialization as the fetcher for PageEditEntity and wraps each requested
 * id, treated as the form designer session id, in a new PageEditEntity.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Form
{
    public class PageEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new PageEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(PageEditEntity), this);
        }

        #endregion
    }
}
