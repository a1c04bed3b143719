/*
 * Registers itself on initialization as the fetcher for FormEditEntity and wraps each requested
 * id, treated as the form designer session id, in a new FormEditEntity.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Form
{
    public class FormEditEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            return new FormEditEntity(id);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FormEditEntity), this);
        }

        #endregion
    }
}
