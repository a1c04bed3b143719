/*
 * Provides a fetcher for one entity type that supports no operations. Every Can* check returns
 * false, fetches return null or arrays of nulls, and store and delete do nothing. Validate still
 * returns the entity's own validation issues. Constructing one can register it with
 * PlatformEntityFetcher, SearchHandlerFactory and TypeUtilities, so creating the object is enough
 * to put it in use. The paging and multi-id variants are built on FetchAll and FetchById. A
 * subclass that overrides only CanFetchAll/FetchAll or CanFetchById/FetchById therefore gets those
 * variants as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer
{
    public class DefaultExternalEntityFetcher : BaseExternalPlatformEntityFetcher
    {
        private Type type;
        /// <summary>
        /// Registration happens as a side effect of construction. Passing register = false builds a
        /// fetcher that none of the three registries know about.
        /// </summary>
        public DefaultExternalEntityFetcher(Type type, bool register = true)
        {
            this.type = type;

            if (register)
            {
                PlatformEntityFetcher.Instance.RegisterObjectForType(type, this);
                SearchHandlerFactory.AddSearchHandler(this);
                TypeUtilities.RegisterNativeType(type);
            }
        }

        /// <summary>
        /// The stored type is used only for registration and for this property; every operation
        /// works from its t argument instead.
        /// </summary>
        public Type EntityType
        {
            get
            {
                return this.type;
            }
        }

        public override int Ordinal
        {
            get
            {
                return 0;
            }
        }

        public override bool CanSearch(Type t)
        {
            return false;
        }

        /// <summary>
        /// Never contributes results and never asks the search to stop.
        /// </summary>
        public override PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch)
        {
            terminateSearch = false;
            return new PlatformEntityData[0];
        }
        public override bool CanFetchAll(Type t)
        {
            return false;
        }

        public override IExternalPlatformEntity[] FetchAll(Type t, bool includeDeleted = false)
        {
            return null;
        }

        public override bool CanFetchAllWithPagingAndFilters(Type t)
        {
            return CanFetchAll(t);
        }

        /// <summary>
        /// Ignores filters, page and pageSize and returns whatever FetchAll returns, which here is
        /// null.
        /// </summary>
        public override IExternalPlatformEntity[] FetchAllWithPagingAndFilters(Type t, IReportFilter[] filters,
            int? page, int? pageSize,
            bool includeDeleted = false)
        {
            return FetchAll(t, includeDeleted);
        }

        public override bool CanGetIdForEntity(Type t)
        {
            return false;
        }

        public override string GetIdForEntity(Type t, object entity)
        {
            return null;
        }

        public override bool CanFetchById(Type t)
        {
            return false;
        }

        public override IExternalPlatformEntity FetchById(Type t, string id, bool includeDeleted = false)
        {
            return null;
        }

        public override bool CanFetchByIds(Type t)
        {
            return CanFetchById(t);
        }

        /// <summary>
        /// Calls FetchById once per id, in order, and does not pass includeDeleted on. The result
        /// has one slot per id; three ids give an array of three nulls here. A null id array makes
        /// Array.ForEach throw ArgumentNullException.
        /// </summary>
        public override IExternalPlatformEntity[] FetchByIds(Type t, string[] id, bool includeDeleted = false)
        {
            List<IExternalPlatformEntity> entityList = new List<IExternalPlatformEntity>();
            Array.ForEach(id, (i => { entityList.Add(FetchById(t, i)); }));
            return entityList.ToArray();
        }

        public override bool CanCallExists(Type t)
        {
            return false;
        }

        /// <summary>
        /// Reports every id as existing, whatever its value, while CanCallExists says the check is
        /// unsupported.
        /// </summary>
        public override bool Exists(Type t, string id)
        {
            return true;
        }

        public override bool CanValidate(Type t)
        {
            return false;
        }

        public override bool CanStore(Type t)
        {
            return false;
        }

        public override void DoStore(Type t, IExternalPlatformEntity value)
        {
        }

        public override bool CanDelete(Type t)
        {
            return false;
        }

        public override void DoDelete(Type t, IExternalPlatformEntity value)
        {
        }

        /// <summary>
        /// Runs even though CanValidate returns false: the issues come from the entity itself, so a
        /// null value throws.
        /// </summary>
        public override ValidationIssue[] Validate(Type t, IExternalPlatformEntity value)
        {
            return value.GetValidationIssues();
        }
    }
}
