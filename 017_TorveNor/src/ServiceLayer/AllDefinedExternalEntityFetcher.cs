/*
 * Routes every operation on externally defined entity types to a separate fetcher for each
 * concrete type. Those fetchers are built on first request and kept in a static concurrent cache.
 * Initialize registers this single dispatcher with PlatformEntityFetcher under the common base
 * type and adds it as a search handler. Each Type-taking call fetches or creates the per-type
 * fetcher and forwards to it unchanged. SearchEntities instead runs the search once per public
 * subtype of BaseDefinedExternalPlatformEntity and merges the results. Store and Delete call the
 * per-type fetcher's public wrappers, so the entity hooks run inside that fetcher.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
       
    /// <summary>
    /// The all-defined external entity handler handles BaseDefinedExternalEntities of any type.
    /// It does this by using one specific instance of BaseExternalPlatformEntityFetcher per externally defined type, each one
    /// of which being specialized to essentially delegate to the correct handler.
    /// </summary>
    public class AllDefinedExternalEntityFetcher : BaseExternalPlatformEntityFetcher, IInitializable
    {

        /// <summary>
        /// Shared by every instance and by BaseExternalEntityService. It holds one fetcher per
        /// entity Type, and nothing here removes entries once added.
        /// </summary>
        private static ConcurrentDictionary<Type, BaseExternalPlatformEntityFetcher> all =
            new ConcurrentDictionary<Type, BaseExternalPlatformEntityFetcher>();

        /// <summary>
        /// Returns the cached fetcher for t, or builds a DefinedExternalEntityFetcher for t and
        /// caches it. The result is never null, so every caller chains calls on it directly.
        /// </summary>
        public static BaseExternalPlatformEntityFetcher GetFetcherForType(Type t)
        {
            BaseExternalPlatformEntityFetcher fetcher = null;
            if (all.TryGetValue(t, out fetcher))
            {
                return fetcher;
            }

            fetcher =  new DefinedExternalEntityFetcher(t);
            all[t] = fetcher;
            return fetcher;
        }

        public override int Ordinal
        {
            get { return 0; }
        }

        public override PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch,
            EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch)
        {
            // The search runs once for each type returned here, with the same arguments each time.
            // Results are appended in the order the types are returned.
            Type[] impTypes = TypeUtilities.FindAllPublicTypes(typeof(BaseDefinedExternalPlatformEntity));

            List<PlatformEntityData> r = new List<PlatformEntityData>();

            foreach (Type impType in impTypes)
            {
                try
                {
                    PlatformEntityData[] impSearch = GetFetcherForType(impType).SearchEntities(userContext, textToSearch, entityType,
                        excludeHidden, searchDescription, createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType, out terminateSearch);
                    // A per-type fetcher may return null instead of an empty array; that case adds
                    // nothing.
                    if (impSearch != null)
                    {
                        r.AddRange(impSearch);
                    }
                }
                catch (Exception e)
                {
                    // A type that throws is logged as a warning and skipped, so one broken type
                    // does not abort the combined search, but any results it would have returned
                    // are lost.
                    new Log("Searching").Warn(e, $"could not search external type: {impType.Name}");
                }
            }
            // Each per-type search wrote its own terminateSearch value, and this line overwrites
            // all of them, so the combined search never asks to stop. The assignment is also
            // required when impTypes is empty and the loop never runs.
            terminateSearch = false;
            return r.ToArray();
        }

        public override bool CanSearch(Type t)
        {
            return GetFetcherForType(t).CanSearch(t);
        }

        public override bool CanFetchAll(Type t)
        {
            return GetFetcherForType(t).CanFetchAll(t);
        }
        public override IExternalPlatformEntity[] FetchAll(Type t, bool includeDeleted = false)
        {
            return GetFetcherForType(t).FetchAll(t, includeDeleted);
        }

        public override bool CanFetchAllWithPagingAndFilters(Type t)
        {
            return GetFetcherForType(t).CanFetchAllWithPagingAndFilters(t);
        }

        public override IExternalPlatformEntity[] FetchAllWithPagingAndFilters(Type t, IReportFilter[] filter,
            int? page, int? pageSize, bool includeDeleted = false)
        {
            return GetFetcherForType(t).FetchAllWithPagingAndFilters(t, filter, page,
                pageSize, includeDeleted);
        }

        public override bool CanGetIdForEntity(Type t)
        {
            return GetFetcherForType(t).CanGetIdForEntity(t);
        }

        public override string GetIdForEntity(Type t, object entity)
        {
            return GetFetcherForType(t).GetIdForEntity(t, entity);
        }

        public override bool CanFetchById(Type t)
        {
            return GetFetcherForType(t).CanFetchById(t);
        }

        public override IExternalPlatformEntity FetchById(Type t, string id, bool includeDeleted = false)
        {
            return GetFetcherForType(t).FetchById(t, id, includeDeleted);
        }

        public override bool CanFetchByIds(Type t)
        {
            return GetFetcherForType(t).CanFetchByIds(t);
        }

        public override IExternalPlatformEntity[] FetchByIds(Type t, string[] id, bool includeDeleted = false)
        {
            return GetFetcherForType(t).FetchByIds(t, id, includeDeleted);
        }

        public override bool CanCallExists(Type t)
        {
            return GetFetcherForType(t).CanCallExists(t);
        }

        public override bool Exists(Type t, string id)
        {
            return GetFetcherForType(t).Exists(t, id);
        }

        public override bool CanValidate(Type t)
        {
            return GetFetcherForType(t).CanValidate(t);
        }

        public override ValidationIssue[] Validate(Type t, IExternalPlatformEntity value)
        {
            return GetFetcherForType(t).Validate(t, value);
        }

        public override bool CanStore(Type t)
        {
            return GetFetcherForType(t).CanStore(t);
        }

        /// <summary>
        /// Calls the per-type fetcher's public Store, not its DoStore, so that fetcher runs the
        /// entity's BeforeSave and AfterSave hooks around its own DoStore.
        /// </summary>
        public override void DoStore(Type t, IExternalPlatformEntity value)
        {
            GetFetcherForType(t).Store(t, value);
        }

        public override bool CanDelete(Type t)
        {
            return GetFetcherForType(t).CanDelete(t);
        }

        /// <summary>
        /// Calls the per-type fetcher's Delete wrapper, which runs BeforeDelete and AfterDelete
        /// around that fetcher's DoDelete.
        /// </summary>
        public override void DoDelete(Type t, IExternalPlatformEntity value)
        {
            GetFetcherForType(t).Delete(t, value);
        }

        /// <summary>
        /// Must run before PlatformEntityFetcher or SearchHandlerFactory can hand out this object.
        /// The static GetFetcherForType cache works whether or not this has run.
        /// </summary>
        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(BaseDefinedExternalPlatformEntity), this);
            SearchHandlerFactory.AddSearchHandler(this);

        }
    }
}
