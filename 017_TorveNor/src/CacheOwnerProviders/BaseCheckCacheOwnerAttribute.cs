/*
 * Sends a decorated call to the cluster server that holds the cached data when this server does
 * not hold it. When clustering is on and the call has arguments, BeforeInvoke gets a key from
 * GetCacheKey and checks it with IsCacheOwnerPresent. If the key is missing locally,
 * RedirectCallToOwner asks CacheOwnerProvider for the owner's REST client and calls the same-named
 * method there. Every path that returns null leaves the call to run locally.
 */
using TorveNor.AOP;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using System.Linq;
using System.Reflection;
using TorveNor.Utilities;
using TorveNor.Utilities.RESTServices;

namespace TorveNor.CacheOwnerProviders
{
    // Aspect attribute  to be used on methods that require a cache owner.
    public abstract class BaseCheckCacheOwnerAttribute : AspectMethodAttribute
    {
        public bool ThrowErrorWhenOwnerNotFound { get; set; } = true;
        protected abstract string GetCacheKey(BeforeInvokeData beforeInvokeData);
        protected abstract bool IsCacheOwnerPresent(string cacheKey);
        protected abstract BaseCacheOwnerProvider CacheOwnerProvider { get; }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
        }

        private Log log = new Log(typeof(BaseCheckCacheOwnerAttribute));

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            // Checking this first keeps servers without clustering from building keys or making
            // remote calls.
            if (!ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering) return null;

            // A call with no arguments is never redirected, since the key is built from them.
            if (beforeInvokeData != null && ArrayUtilities.IsNotEmpty(beforeInvokeData.Parms))
            {
                string adjustedCacheKey = GetCacheKey(beforeInvokeData);
                if (string.IsNullOrEmpty(adjustedCacheKey))
                {
                    return null; //do not swap
                }
                // Redirect only when this server lacks the entry; otherwise the local method runs
                // as normal.
                if (!IsCacheOwnerPresent(adjustedCacheKey))
                {
                    return RedirectCallToOwner(beforeInvokeData, adjustedCacheKey);
                }
            }

            return null;
        }

        protected BeforeMethodInstructions RedirectCallToOwner(BeforeInvokeData beforeInvokeData, string cacheKey)
        {
            BaseRestService restService = null;
            try
            {
                // The setting is checked again because subclasses can call this protected method
                // directly.
                if (!ModuleSettingsAccessor<ClusteringSettings>.GetSettings().TurnOnClustering) return null;

                restService = CacheOwnerProvider.GetOwnerClient(cacheKey);

                // No server claimed ownership, so the method runs locally.
                if (restService == null)
                {
                    return null;
                }
                
                // The REST client needs a public instance method with the intercepted method's
                // name; the argument values are passed in Parms order. A name that is missing, or
                // shared by overloads (GetMethod then throws AmbiguousMatchException), ends in the
                // catch below.
                object result = restService.GetType().GetMethod(beforeInvokeData.MethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod)
                                        .Invoke(restService, beforeInvokeData.Parms.Select(ip => ip.Value).ToArray());

                // The owner's result is returned with RunMethod set to false.
                return new BeforeMethodInstructions(result) { RunMethod = false };
            }

            catch (System.Exception ex)
            {
                // The error is logged with the method and the concrete attribute type, then null
                // is returned, so the call falls back to running locally.
                log.Exception(ex, $"Error calling owner method '{beforeInvokeData.MethodName}' in '{GetType()}'");
            }

            return null;
        }

    }
}
