/*
 * Maps Import History record ids to platform entities so that generic entity lookups can resolve
 * them. Initialize registers the instance with the shared PlatformEntityFetcher for
 * ImportHistoryData, and that registry then routes requests to GetPlatformEntity. The fetcher
 * loads the record by id through its own ORM instance and falls back to a named null entity when
 * nothing matches.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using System;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Used to get Platform Entities for Import History Data
    /// </summary>
    internal class ImportHistoryPlatformFetcher : IPlatformEntityFetcher, IInitializable
    {
        /// <summary>
        /// ORM For Import History Data
        /// </summary>
        ORM<ImportHistoryData> orm = new ORM<ImportHistoryData>();
        /// <summary>
        /// Gets the Platform Entity for the Import History Data
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The id is passed straight to the ORM fetch, and the type argument is not used,
            // because this fetcher is registered for one type only.
            var data = orm.Fetch(id, false);

            // Return a platform entity
            return (IPlatformEntity)data ?? new NamedNullEntity("Entity Not Found");
        }

        /// <summary>
        /// This must run before any Import History lookup, or the registry has no fetcher for
        /// ImportHistoryData.
        /// </summary>
        public void Initialize()
        {
            // Register this class as the fetcher for the type ImportHistoryData        
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(ImportHistoryData), this);
        }
    }
}
