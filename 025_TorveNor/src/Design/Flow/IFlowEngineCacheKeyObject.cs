/*
 * Exposes an untyped sequence of values that serves as the object's flow cache key.
 */
using System.Collections;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
    public interface IFlowEngineCacheKeyObject
    {
        IEnumerable GetFlowCacheKey();
    }
}
