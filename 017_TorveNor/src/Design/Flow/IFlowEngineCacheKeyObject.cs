/*
 * Lets an object supply the parts of its flow engine cache key.
 */
using TorveNor.Design.Flow;

using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow
{
    public interface IFlowEngineCacheKeyObject
    {
        System.Collections.IEnumerable GetFlowCacheKey();
    }
}
