/*
 * Holds the cache configuration name and ignored parameter names that AbstractCacheAttribute
 * reads. The parameterless constructor leaves both null; a null configuration name makes the cache
 * lookup fail and the call goes uncached, and null ignored parameters mean none are ignored.
 */
using System;
using TorveNor.AOP;
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;


namespace TorveNor.Data.Caching.Attributes
{
    [Serializable]
    public class SpecifiedCacheAttribute : AbstractCacheAttribute
    {
        private readonly string cacheConfigName;
        private string[] ignoredParameters;

        public SpecifiedCacheAttribute() { }

        public SpecifiedCacheAttribute(string cacheConfigName)
        {
            this.cacheConfigName = cacheConfigName;
        }

        public SpecifiedCacheAttribute(string cacheConfigName, string[] ignoredParameters)
        {
            this.cacheConfigName = cacheConfigName;
            this.ignoredParameters = ignoredParameters;
        }

        public override string CacheConfigurationName
        {
            get { return cacheConfigName; }
        }

        public override string[] IgnoredParameters
        {
            get { return ignoredParameters; }
        }
    }
}
