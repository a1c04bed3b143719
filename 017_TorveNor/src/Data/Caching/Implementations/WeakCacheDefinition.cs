/*
 * Configuration entity whose Create builds a WeakCacheImpl named only by the config name, so the
 * instance name and cluster flag go unused.
 */
using TorveNor.Data.Caching.Interface;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Data.Caching.Implementations
{
    [Writable]
    [Exportable]
    public class WeakCacheDefinition : BaseCache
    {
        public WeakCacheDefinition()
        {
            
        }

        public override ICache<T> Create<T>(string configName, string instanceName, bool clusterAware)
        {
            return new WeakCacheImpl<T>(configName);
        }
    }
}
