/*
 * Wraps another view location cache with a static dictionary that is also stored in each request's
 * Items; lookups check that dictionary first and fall back to the wrapped cache.
 */
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// SyncDictionary based cache for resolved view locations.
    /// </summary>
    public class ViewsCache : IViewLocationCache
    {
        /// <summary>
        /// Static, so each new instance replaces the inner cache used by every instance.
        /// </summary>
        private static IViewLocationCache _cache;

        public ViewsCache(IViewLocationCache cache)
        {
            _cache = cache;
        }
        private static SyncDictionary<string, string> cacheDict = new SyncDictionary<string, string>();

        private static object SKey = new object();

        private static IDictionary<string, string> GetRequestCache(HttpContextBase httpContext)
        {
            // The dictionary placed in Items is always the one static cacheDict, so entries
            // outlive the request.
            IDictionary<string, string> dictionary = httpContext.Items[SKey] as IDictionary<string, string>;
            if (dictionary == null)
            {
                dictionary = cacheDict;
                httpContext.Items[SKey] = dictionary;
            }
            return dictionary;
        }


        public string GetViewLocation(HttpContextBase httpContext, string key)
        {
            IDictionary<string, string> dictionary = GetRequestCache(httpContext);
            string virtualPath;
            if (!dictionary.TryGetValue(key, out virtualPath))
            {
                virtualPath = _cache.GetViewLocation(httpContext, key);
                // The inner result is stored even when null, so later calls for this key skip the
                // inner cache.
                dictionary[key] = virtualPath;
            }
            return virtualPath;
        }

        public void InsertViewLocation(HttpContextBase httpContext, string key, string virtualPath)
        {
            // Only the inner cache is updated; a key already in cacheDict keeps its old value.
            _cache.InsertViewLocation(httpContext, key, virtualPath);
        }


    }
}
