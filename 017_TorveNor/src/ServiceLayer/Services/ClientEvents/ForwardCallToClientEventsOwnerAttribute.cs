/*
 * Attribute that routes an intercepted service call by the client-events session the call names.
 * It takes the cache key from the method parameter called clientEventsSessionId. The session
 * counts as present here when this server's registered sessions contain it; otherwise
 * ClientEventsCacheOwnerProvider is used to find the owning server.
 */
using TorveNor.AOP;
using TorveNor.CacheOwnerProviders;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class ForwardCallToClientEventsOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        private const string CLIENT_EVENTS_SESSION_ID = "clientEventsSessionId";
        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get
            {
                // Created lazily, one provider per attribute instance; the providers share their
                // owner and client maps through static fields.
                if (provider == null)
                {
                    provider = new ClientEventsCacheOwnerProvider();
                }
                return provider;
            }
        }

        private ClientEventsCacheOwnerProvider provider;

        public ForwardCallToClientEventsOwnerAttribute(bool throwErrorWhenOwnerNotFound = false)
        {
            this.ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }

        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            AspectParameter clientEventsSessionIdParm = beforeInvokeData.Parms.FirstOrDefault(s => s.Name == CLIENT_EVENTS_SESSION_ID);
            // A missing parameter, a non-string value or an empty string all give null, so no
            // session key is available.
            if (clientEventsSessionIdParm != null && !string.IsNullOrEmpty(clientEventsSessionIdParm.Value as string))
            {
                return clientEventsSessionIdParm.Value as string;
            }
            return null;
        }

        protected override bool IsCacheOwnerPresent(string cacheKey)
        {
            return ClientEventsService.registeredSessions.Exists(cacheKey);
        }
    }

}
