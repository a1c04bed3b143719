using System;
using TorveNor.Data.Caching;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.SystemConstants;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [AutoRegisterMethodsOnClass( true, "System", "Caching" )]
    [StepImplementations.ShapeImageAndColorProvider(null, "flow step images|system.svg")]
    public class CacheSteps
    {
	    /// <summary>
	    /// Kept out of auto-registration, so it never appears as a designer step.
	    /// </summary>
	    [ExcludeMethodOnAutoRegister]
		public bool ItemExistsInCache( Type t,  string cacheConfigName, string cacheInstanceName, string key )
		{
			// The cache is looked up with typeof(string), not with t, so t plays no part in the
			// lookup.
			var cache = CacheFactory.Get( typeof(string), cacheConfigName, cacheInstanceName );
			// A key stored with a null value reports as absent, the same as a missing key.
			return cache.Get( key ) != null;
		}

        /// <summary>
        /// Clears the flow step portion of a specified flow cache.
        /// </summary>
        /// <param name="flowId">The flow id of the flow to clear.</param>
        public static void ClearFlowStepCache(string flowId)
        {
            // A flow that is not cached yields null, and the step then does nothing.
            Flow flowFromCache = FlowEngine.GetFlowFromCache( flowId );
            
            if ( flowFromCache != null )
            {
                flowFromCache.ClearStepCache();
            }
        }

        /// <summary>
        /// Clears all flow step caches for all flows.
        /// </summary>
        [StepImplementations.ShapeImageAndColorProvider( null, "flow step images|system.svg" )]
        [AutoRegisterMethod("Clear Flow Step Cache [All Flows]", false)]
        public static void ClearAllFlowsStepCache()
        {
            // Null entries in the flow cache are skipped rather than failing the whole sweep.
            foreach(Flow flow in LocalCaches.FlowCache.GetAll() )
            {
                if(flow != null)
                {
                    flow.ClearStepCache();
                }
            }
        }

        /// <summary>
        /// Resets cached constants and lookups
        /// </summary>
        public static void ResetConstantsAndLookups()
        {
            // Passes true to ResetConstants; lookups are reset through this same call.
            FlowConstant.ResetConstants(true);
        }
    }
}
