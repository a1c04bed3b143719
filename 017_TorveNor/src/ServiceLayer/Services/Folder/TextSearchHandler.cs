/*
 * Default text search handler. It forwards the search to FolderService.SearchEntities, turns each
 * result header into a PlatformEntityData, and orders the results so that names containing the
 * text nearer their start come first. It registers itself with SearchHandlerFactory in Initialize
 * and, with ordinal 1000, sorts after handlers with lower ordinals. When the portal setting
 * DisableTextSearch is on, it returns an empty array.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
    public class TextSearchHandler : SearchHandler, IInitializable
    {
        /// <summary>
        /// This filter should generally be last, so select a higher number.
        /// </summary>
        public override int Ordinal { get { return 1000; }}


        public override PlatformEntityData[] SearchEntities(AbstractUserContext userContext, string textToSearch, EntityTypeInfo[] entityType, bool excludeHidden, bool searchDescription, DateTime? createdBefore, DateTime? createdAfter, bool createdByMe, bool lastUpdatedByMe, DateTime? updatedAfter, DateTime? notUpdatedAfter, string[] tags, string rootFolderId, FolderSearchType? folderSearchType, out bool terminateSearch)
        {
            // This handler never stops the other handlers from running.
            terminateSearch = false;
            List<PlatformEntityData> results = new List<PlatformEntityData>();

            if (PortalSettings.GetSettings().DisableTextSearch)
            {
                return results.ToArray();
            }

            // The description flag is passed as false here, whatever searchDescription the caller
            // gave.
            EntityHeaderData[] searchResults = FolderService.Instance.SearchEntities(userContext, textToSearch, entityType, excludeHidden, false,
                createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType);

            if (searchResults != null)
            {
                List<PlatformEntityData> matchingEntities = new List<PlatformEntityData>();
                foreach (var searchResult in searchResults)
                {
                    // FullPath and EntityImageId are left unset. PlatformEntityData computes
                    // IconImageUrl when it is first read.
                    matchingEntities.Add(new PlatformEntityData()
                    {
                        Description = searchResult.EntityDescription,
                        Id = searchResult.Id,
                        Name = searchResult.EntityName,
                        Type = searchResult.TypeName,
                        ShortTypeName = searchResult.ShortTypeName,
                        CreatedBy = searchResult.CreatedBy,
                        CreatedOnDate = searchResult.CreatedOnDate,
                        ModifiedBy = searchResult.ModifiedBy,
                        ModifiedDate = searchResult.ModifiedDate,
                        Hidden = searchResult.Hidden,
                        State = searchResult.State
                    });
                }
                // The sort key is the case-insensitive position of the search text in the name; no
                // match or a null name scores 1000. For example, with "rep", "Report" scores 0,
                // "Monthly report" scores 8 and "Summary" scores 1000. Equal scores are then
                // ordered by name.
                matchingEntities = matchingEntities.OrderBy(o =>
                {
                    int index = 1000;
                    if (o.Name != null)
                    {
                        index = o.Name.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase);
                        if (index == -1)
                        {
                            return 1000;
                        }
                    }
                    return index;
                }).ThenBy(s => s.Name).ToList();
                results.AddRange(matchingEntities);
            }
            return results.ToArray();
        }

        /// <summary>
        /// Add the filter to the factory.
        /// </summary>
        public void Initialize()
        {
            // AddSearchHandler re-sorts the list, so the order of registration does not affect the
            // order in which handlers run.
            SearchHandlerFactory.AddSearchHandler(this);
        }
    }
}
