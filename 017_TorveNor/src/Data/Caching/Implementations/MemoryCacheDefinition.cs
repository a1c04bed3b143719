/*
 * Configuration entity for an in-process memory cache. Create names the cache by joining the
 * config and instance names with "||", so "Main" and "Users" give "Main||Users", the key it
 * registers under when cluster-aware.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Caching.Implementations
{
    [ORMEntity("memory_cache_definition", OldName = "cache_config_memory_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    [Writable]
    [Exportable]
    public class MemoryCacheDefinition : BaseCache
    {
        public MemoryCacheDefinition()
        {
            
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            return new MemoryCacheImpl<T>(configName + "||" + instanceName, clusterAware);
        }
    }
}
