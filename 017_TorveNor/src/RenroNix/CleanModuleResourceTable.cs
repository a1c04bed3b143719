/*
 * Empties the module resource dependency table during startup initialization, but only when
 * upgrading from a code version below 29850, and then refreshes the cached entities of that type.
 */
using System.Data;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace RenroNix
{
    internal class CleanModuleResourceTable : IInitializable
    {
        /// <summary>
        ///     performs the clean operation.
        /// </summary>
        public void Initialize()
        {
            var orm = new ORM<ModuleResourceDependency>();
            if ( ZenriVia.UPGRADE_FROM_CODE_VERSION < 29850 )
            {
                ConnectionInfo cInfo = orm.StartTransaction( IsolationLevel.Chaos, 100000, "clear module table" );
                try
                {
                    orm.RunUpdateQuery( "truncate table module_resource_dependency" );
                }
                finally
                {
                    // The commit sits in finally, so it runs even when the truncate throws.
                    cInfo.Commit( "clear module table" );
                }
                // Runs after the commit, so the cache reads the emptied table.
                EntityCache<ModuleResourceDependency>.GetCache().GetFreshEntities( System.TimeSpan.FromMilliseconds( 1 ) );  
            }
        }
    }
}
