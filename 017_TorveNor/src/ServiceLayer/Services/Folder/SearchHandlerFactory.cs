using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Intended to be used to create new filters when searching.  To be used with the SearchEntities service call.
    /// </summary>
    public abstract class SearchHandler : IComparable
    {
        /// <summary>
        /// Returns the number to sort handlers with.  Handler with lower number executes first.
        /// </summary>
        public abstract int Ordinal { get; }

        /// <summary>
        /// Searches for entities based on the parameters.
        /// </summary>
        /// <param name="userContext">User doing the search</param>
        /// <param name="textToSearch">Text to search</param>
        /// <param name="entityType">Entity types to search for</param>
        /// <param name="excludeHidden">Do not search hidden entities</param>
        /// <param name="searchDescription">Whether or not to also search the description field</param>
        /// <param name="createdBefore">Filter by entities created before this time</param>
        /// <param name="createdAfter">Filter by entities created after this time</param>
        /// <param name="createdByMe">Filter by entities created by the current user</param>
        /// <param name="lastUpdatedByMe">Filter by entitities last updated by the current user</param>
        /// <param name="updatedAfter">Filter by entities updated after this time</param>
        /// <param name="notUpdatedAfter">Filter by entities not updated after this time</param>
        /// <param name="tags">Filter by entities with these tags</param>
        /// <param name="rootFolderId">Search specific folder</param>
        /// <param name="folderSearchType">Search under the root folder... Specific folder, no subfolders or all folders</param>
        /// <param name="terminateSearch">Set to true to keep any other handlers from searching</param>
        /// <returns>The entities that match the search terms.</returns>
        public abstract PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch);

        /// <summary>
        /// Sorts by ordinal
        /// </summary>
        public int CompareTo(object obj)
        {
            // Non-handler objects compare as equal, leaving their position to the sort.
            if (obj is SearchHandler)
            {
                return this.Ordinal.CompareTo(((SearchHandler)obj).Ordinal);
            }
            return 0;
        }

        public virtual bool IncludeItem(
            EntityHeaderData item,
            AbstractUserContext userContext,
            EntityTypeInfo[] entityType,
            bool excludeHidden,
            DateTime? createdBefore,
            DateTime? createdAfter,
            bool createdByMe,
            bool lastUpdatedByMe,
            DateTime? updatedAfter,
            DateTime? notUpdatedAfter,
            string[] tags,
            string rootFolderId,
            FolderSearchType? folderSearchType)
        {
            // An item passes a type filter entry when the type name matches and the entry either
            // has no extension type or the extension types are equal; a null or empty filter
            // admits all types.
            if (entityType != null && entityType.Length > 0)
            {
                bool matched = false;
                foreach (var type in entityType)
                {
                    if (item.TypeName == type.EntityTypeName)
                    {
                        if (string.IsNullOrEmpty(type.ExtensionTypeName))
                        {
                            matched = true;
                            break;
                        }
                        else if (type.ExtensionTypeName == item.ExtensionTypeName)
                        {
                            matched = true;
                            break;
                        }
                    }
                }
                if (!matched)
                {
                    return false;
                }
            }
            if (excludeHidden && item.Hidden)
            {
                return false;
            }
            // Items created after the given time are rejected, so createdBefore acts as an upper
            // bound; createdAfter below likewise acts as a lower bound.
            if (createdBefore != null && createdBefore.Value < item.CreatedOnDate)
            {
                return false;
            }
            if (createdAfter != null && createdAfter.Value > item.CreatedOnDate)
            {
                return false;
            }
            // Ownership is compared by the current account's email address against the stored
            // creator and modifier.
            if (createdByMe && item.CreatedBy != userContext.GetAccount().EmailAddress)
            {
                return false;
            }
            if (lastUpdatedByMe && item.ModifiedBy != userContext.GetAccount().EmailAddress)
            {
                return false;
            }
            // Likewise updatedAfter keeps items modified at or after the time and notUpdatedAfter
            // keeps those modified at or before it.
            if (updatedAfter != null && updatedAfter.Value > item.ModifiedDate)
            {
                return false;
            }
            if (notUpdatedAfter != null && notUpdatedAfter.Value < item.ModifiedDate)
            {
                return false;
            }
            if (tags != null && tags.Length > 0)
            {
                // Tags are read with a system context so the check does not depend on the
                // searching user's rights; every requested tag must be present.
                ServiceLayer.Services.Tagging.TagData[] tagsData = ServiceLayer.Services.Tagging.TaggingService.Instance.GetTagsByObjectID(new SystemUserContext(), item.Id, item.TypeName);
                foreach (var tag in tags)
                {
                    if (!tagsData.Any(t => t.Tag == tag))
                    {
                        return false;
                    }
                }
            }
            // The folder filter applies only when both a root id and a search type are given;
            // items with no folder are then excluded.
            if (!string.IsNullOrEmpty(rootFolderId) && folderSearchType != null)
            {
                if (string.IsNullOrEmpty(item.FolderID))
                {
                    return false;
                }
                // Specific requires the item's own folder to be the root; otherwise the parent
                // chain is walked up to the top, and any ancestor equal to the root passes.
                if (folderSearchType == FolderSearchType.FolderOnly && item.FolderID != rootFolderId)
                {
                    return false;
                }
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), item.FolderID);
                if (folder == null)
                {
                    return false;
                }
                bool passed = false;
                while (folder != null)
                {
                    if (folder.FolderID == rootFolderId)
                    {
                        passed = true;
                    }
                    // The walk continues after a match and ends only when GetFolder returns null,
                    // so it visits every ancestor.
                    folder = folder.GetFolder();
                }
                if (!passed)
                {
                    return false;
                }
            }
            return true;
        }
    }

    public static class SearchHandlerFactory
    {
        static List<SearchHandler> handlers = new List<SearchHandler>();

        /// <summary>
        /// Add a custom search filter handler.
        /// </summary>
        /// <param name="handler">Handler to add to the factory</param>
        public static void AddSearchHandler(SearchHandler handler)
        {
            // The list is re-sorted on each add so GetSearchHandlers always returns handlers in
            // ascending Ordinal order; the list is shared and unsynchronised.
            handlers.Add(handler);
            handlers.Sort();
        }

        /// <summary>
        /// Remove a search filter handler so that it is not used during searches anymore.
        /// </summary>
        /// <param name="handler">Handler to remove</param>
        public static void RemoveSearchHandler(SearchHandler handler)
        {
            handlers.Remove(handler);
        }

        /// <summary>
        /// Returns all the add filter handlers
        /// </summary>
        /// <returns>Array of handlers</returns>
        public static SearchHandler[] GetSearchHandlers()
        {
            // Returns a copy, so callers may iterate while handlers are added or removed.
            return handlers.ToArray();
        }
    }
}
