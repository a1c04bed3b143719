/*
 * Resolves process view URLs for the platform entity fetcher. Initialize registers this instance
 * for ProcessViewUrl. After that, GetPlatformEntity loads the UrlEntity by id through its ORM and
 * wraps it in a ProcessViewUrl. When no row matches, it returns a NullPlatformEntity rather than
 * null.
 */
using System;
using TorveNor.ServiceLayer.Services.URL;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Page
{
    public class ProcessViewURLFetcher : IPlatformEntityFetcher, IInitializable
    {
        ORM<UrlEntity> orm = new ORM<UrlEntity>();

        #region IPlatformEntityFetcher Members

        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            UrlEntity url = orm.Fetch(id);

            if (url == null)
            {
                return new NullPlatformEntity();
            }
            return new ProcessViewUrl(url);
        }

        #endregion

        #region IInitializable Members

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ProcessViewUrl), this);
        }

        #endregion
    }
}
