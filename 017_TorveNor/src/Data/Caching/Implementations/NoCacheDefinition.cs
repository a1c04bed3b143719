/*
 * Configuration entity for a cache that stores nothing. Create ignores the config name, instance
 * name and cluster flag and returns a new NoCacheImpl on each call.
 */
using TorveNor.Data.Caching.Attributes;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Caching.Implementations
{
    [ORMEntity("no_cache_definition", OldName = "cache_config_no_cache_definition", CachePolicy = ORMCachePolicy.MemoryCache)]
    [Writable]
    [Exportable]
    public class NoCacheDefinition : BaseCache
    {
        public NoCacheDefinition()
        {
            
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            return new NoCacheImpl<T>();
        }
    }
}
