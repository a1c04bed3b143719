/*
 * Supplies BaseCheckCacheOwnerAttribute with what it needs for context provider registrations.
 * These are the cache key from the intercepted call's contextProviderRegistrationId parameter, a
 * presence check through ContextProviderRegistration.Get, and a lazily created
 * ContextProviderRegistrationCacheOwnerProvider.
 */
using TorveNor.AOP;
using TorveNor.CacheOwnerProviders;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace TorveNor.Design.Properties
{
    public class ForwardCallToContextProviderRegistrationOwnerAttribute : BaseCheckCacheOwnerAttribute
    {
        private const string EDITING_CONTEXTID_ID = "contextProviderRegistrationId";
        private ContextProviderRegistrationCacheOwnerProvider provider;

        /// <summary>
        /// ThrowErrorWhenOwnerNotFound defaults to true.
        /// </summary>
        public ForwardCallToContextProviderRegistrationOwnerAttribute(bool throwErrorWhenOwnerNotFound = true)
        {
            this.ThrowErrorWhenOwnerNotFound = throwErrorWhenOwnerNotFound;
        }

        protected override bool IsCacheOwnerPresent(string cacheKey)
        {
            return ContextProviderRegistration.Get(cacheKey, false, true, false) != null;

        }
        protected override string GetCacheKey(AspectMethodAttribute.BeforeInvokeData beforeInvokeData)
        {
            var parmCntxtId = beforeInvokeData.Parms.FirstOrDefault(s => s.Name == EDITING_CONTEXTID_ID);
            // A missing parameter, a non-string value or an empty string all give null.
            if (parmCntxtId != null && !string.IsNullOrEmpty(parmCntxtId.Value as string))
            {
                return parmCntxtId.Value as string;
            }

            return null;
        }

        protected override BaseCacheOwnerProvider CacheOwnerProvider
        {
            get
            {
                // Created once per attribute instance on first read and reused afterwards.
                if (provider == null)
                {
                    provider = new ContextProviderRegistrationCacheOwnerProvider();
                }

                return this.provider;
            }
        }
    }
}
