/*
 * Stored, exportable cache definition that turns an alias config into a pass-through cache. Create
 * builds an AliasCacheImpl aimed at the configured target cache config, passing the instance name
 * and cluster flag through unchanged.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Caching.Implementations
{
    [Exportable]
    [Writable]
    [ORMEntity("alias_cache_definition", OldName = "cache_config_alias_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    public class AliasCacheDefinition : BaseCache
    {
        [WritableValue]
        [ORMField]
        private string targetCacheConfigName;

        [PickCacheConfigEditor]
        [PropertyClassification(new[] { "Alias Cache Definition Info" }, "Target Cache Config Name", 0)]
        public string TargetCacheConfigName
        {
            get { return targetCacheConfigName; }
            set { targetCacheConfigName = value; }
        }


        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            // The configName argument is dropped here; only targetCacheConfigName decides which
            // config the alias reaches, and it is passed on as stored, even when unset.
            return new AliasCacheImpl<T>(this.targetCacheConfigName, instanceName, clusterAware);
        }
    }
}
