/*
 * Caches the results of methods and property getters through an aspect that runs around each call.
 * BeforeInvoke builds a key from the method name and argument values, finds a cache by
 * configuration name and method signature, and hands back a stored value when the key is present.
 * AfterInvoke rebuilds the same key and stores the result, so both halves must compute the key
 * identically. Derived attributes supply the configuration name and the parameters to leave out of
 * the key.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using TorveNor.AOP;
using TorveNor.Data.Caching.Interface;

using TorveNor;


namespace TorveNor.Data.Caching.Attributes
{
    public abstract class AbstractCacheAttribute : AspectMethodAttribute
    {
        private static Log log = new Log("Cache");

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {

            bool isCacheableMethod = (beforeInvokeData.MethodType == MethodType.PropertyGet || beforeInvokeData.MethodType == MethodType.Method);

            if (!isCacheableMethod) return null;

            // A void method has nothing to store, so no cache lookup is made for it and the call
            // gets no instructions.
            if (beforeInvokeData.MethodType == MethodType.Method && ((beforeInvokeData.MethodInfo as MethodInfo).ReturnType == typeof(void) || (beforeInvokeData.MethodInfo as MethodInfo).ReturnType == null))
            {
                return null;
            }

            Type returnType;

            if (beforeInvokeData.MethodType == MethodType.Method)
            {
                returnType = (beforeInvokeData.MethodInfo as MethodInfo).ReturnType;
            }
            else // MethodType.PropertyGet
            {
                // Any member that is not a plain method reaches this branch only as a property
                // getter, because other method types returned early above.
                returnType = (beforeInvokeData.MethodInfo as PropertyInfo).PropertyType;
            }

            // A null IgnoredParameters is treated as an empty list, so every parameter then takes
            // part in the key.
            string id = MakeId(beforeInvokeData.MethodName, beforeInvokeData.Parms, IgnoredParameters ?? new string[] { });
            log.Debug("id = {0}", id);

            ICache<object> cache = GetCache(beforeInvokeData.MethodName, beforeInvokeData.Parms, returnType);
            if (cache == null)
            {
                log.Warn("cache config " + CacheConfigurationName + " does not exist.");
                return null;
            }

            log.Debug("cache = {0}", cache);

            // Membership is tested through ListIds rather than through a null result from Get, so
            // a stored null result still counts as a hit and is returned.
            if (cache.ListIds().Contains(id))
            {
                var retValue = cache.Get(id);

                log.Debug("returning cached value : {0}", retValue == null ? "<NULL>" : retValue.ToString());
                
                return new BeforeMethodInstructions(retValue);
            }
            log.Debug(string.Format("id {0} doesn't exist", id));

            return null;
        }

        protected ICache<object> GetCache(string methodName, AspectParameter[] parms, Type returnType)
        {
            // The instance name uses parameter names and types but not values, so all calls to one
            // method signature share one cache, while MakeId keeps different argument values apart
            // inside it.
            string instanceName = MakeInstanceName(methodName, parms);
            return CacheFactory.Get(returnType, CacheConfigurationName, instanceName);
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            bool isCacheableMethod = (afterInvokeData.MethodType == MethodType.PropertyGet || afterInvokeData.MethodType == MethodType.Method);

            if (!isCacheableMethod) return;

            if (afterInvokeData.MethodType == MethodType.Method && ((afterInvokeData.MethodInfo as MethodInfo).ReturnType == typeof(void) || (afterInvokeData.MethodInfo as MethodInfo).ReturnType == null))
            {
                return;
            }

            Type returnType;

            if (afterInvokeData.MethodType == MethodType.Method)
            {
                returnType = (afterInvokeData.MethodInfo as MethodInfo).ReturnType;
            }
            else // MethodType.PropertyGet
            {
                returnType = (afterInvokeData.MethodInfo as PropertyInfo).PropertyType;
            }

            string id = MakeId(afterInvokeData.MethodName, afterInvokeData.Parms, IgnoredParameters ?? new string[] { });
            log.Debug("id = {0}", id);

            ICache<object> cache = GetCache(afterInvokeData.MethodName, afterInvokeData.Parms, returnType);
            if (cache == null)
            {
                log.Warn("cache config " + CacheConfigurationName + " does not exist.");
                return;
            }

            log.Debug("cache = {0}", cache);

            log.Debug("caching method result, {0}:{1}", id, afterInvokeData.ResultValue == null ? "<NULL>" : afterInvokeData.ResultValue.ToString());
            // A null result is stored too, and BeforeInvoke will later return it as a cached
            // value.
            cache.Put(id, afterInvokeData.ResultValue);
        }

        private static string MakeId(string methodName, AspectParameter[] parameters, string[] ignoredParameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(methodName);
            foreach (AspectParameter parm in parameters)
            {
                // Remove the ignored parameters from our generation of the cache ID.
                if (ignoredParameters.Contains(parm.Name)) continue;

                // For a method GetUser called with one argument whose value prints as 5, the key
                // is "GetUser|5:" followed by that parameter's ParamType; a null argument is
                // written as <NULL>.
                sb.AppendFormat("|{0}:{1}", parm.Value == null ? "<NULL>" : parm.Value.ToString(), parm.ParamType);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Ignored parameters are still part of this name, so ignoring a parameter merges keys
        /// within one cache but does not merge caches.
        /// </summary>
        private static string MakeInstanceName(string methodName, AspectParameter[] parameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(methodName);
            foreach (AspectParameter parm in parameters)
            {
                sb.AppendFormat("|{0}:{1}", parm.Name, parm.ParamType);
            }
            return sb.ToString();
        }

        public abstract string CacheConfigurationName { get; }
        public abstract string[] IgnoredParameters { get; }
    }
}
