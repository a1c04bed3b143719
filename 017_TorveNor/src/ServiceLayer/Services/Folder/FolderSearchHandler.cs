/*
 * Adds folder results to the shared search pipeline. Initialize registers this handler with
 * SearchHandlerFactory. SearchEntities asks FolderService for matching folders, turns each header
 * into a PlatformEntityData and keeps only those that pass IncludeItem.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class FolderSearchHandler : SearchHandler, IInitializable
    {
        public override int Ordinal
        {
            get { return 101; }
        }

        public override PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore,
            DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags,
            string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch)
        {
            // Always false here, so this handler never asks for the search to end.
            terminateSearch = false;
            // The service is always asked for Folder entities only, with description search off,
            // whatever entityType and searchDescription the caller passed; entityType still
            // reaches IncludeItem below.
            EntityHeaderData[] searchResults = FolderService.Instance.SearchEntities(userContext, textToSearch, new EntityTypeInfo[] { new EntityTypeInfo(){ EntityTypeName = typeof(Folder).FullName } }, excludeHidden, false,
                createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType);

            List<PlatformEntityData> matchingEntities = new List<PlatformEntityData>();

            foreach (EntityHeaderData item in searchResults)
            {
                try
                {
                    PlatformEntityData entity = new PlatformEntityData();
                    entity.Id = item.Id;
                    // Type is fixed to the Folder type name, while ShortTypeName is copied from
                    // the header.
                    entity.Type = typeof(Folder).FullName;
                    entity.ShortTypeName = item.ShortTypeName;
                    entity.Name = item.EntityName;
                    entity.Description = item.EntityDescription;
                    entity.CreatedBy = item.CreatedBy;
                    entity.CreatedOnDate = item.CreatedOnDate;
                    entity.ModifiedBy = item.ModifiedBy;
                    entity.ModifiedDate = item.ModifiedDate;
                    entity.Hidden = item.Hidden;
                    entity.State = item.State;


                    // The entity is built before filtering, so failures in either the copying or
                    // the IncludeItem check are caught below.
                    if (IncludeItem(item, userContext, entityType, excludeHidden, createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType))
                    {
                        matchingEntities.Add(entity);
                    }
                }
                catch (Exception ex)
                {
                    // A failing item is logged at Info level and skipped, so one bad result does
                    // not stop the loop over the remaining results.
                    new Log(typeof(FolderSearchHandler)).Info(ex, "Error searching entities");
                }
            }
            return matchingEntities.ToArray();
        }


        /// <summary>
        /// Registration happens only here, so this method must run before the handler can take part
        /// in searches.
        /// </summary>
        public void Initialize()
        {
            SearchHandlerFactory.AddSearchHandler(this);
        }
    }
}
