/*
 * Searches for Account entities on behalf of the search framework. SearchEntities passes the
 * caller's filters to FolderService.SearchEntities, fixed to the Account type. It maps each
 * returned header to a PlatformEntityData and keeps only items that the base class's IncludeItem
 * accepts. Initialize adds the handler to SearchHandlerFactory, so it takes part in searches only
 * after that call.
 */
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using FolderService = TorveNor.ServiceLayer.Services.Folder.FolderService;

namespace TorveNor.ServiceLayer.Services.Folder
{
	public class AccountSearchHandler : SearchHandler, IInitializable
	{
        public override int Ordinal => 102;

		public override PlatformEntityData[] SearchEntities(Utilities.AbstractUserContext userContext,
		                                            string textToSearch,
		                                            EntityTypeInfo[] entityType,
		                                            bool excludeHidden,
		                                            bool searchDescription,
		                                            DateTime? createdBefore,
		                                            DateTime? createdAfter,
		                                            bool createdByMe,
		                                            bool lastUpdatedByMe,
		                                            DateTime? updatedAfter,
		                                            DateTime? notUpdatedAfter,
		                                            string[] tags,
                                                    string rootFolderId,
		                                            ConfigurationStorage.FolderSearchType? folderSearchType,
                                                    out bool terminateSearch)
		{
		    // Set before anything else, so the out parameter holds false even if the folder search
		    // below throws; this handler never asks the search to stop.
		    terminateSearch = false;
		    // The caller's entityType list is replaced by Account alone, and description search is
		    // passed as false whatever searchDescription says.
		    Data.ORMapper.EntityHeaderData[] rawResults = FolderService.Instance.SearchEntities(userContext,
				textToSearch,
				new EntityTypeInfo[]
				{
					new EntityTypeInfo()
						{EntityTypeName = typeof (Account).FullName}
				},
				excludeHidden,false,
				createdBefore,
				createdAfter,
				createdByMe,
				lastUpdatedByMe,
				updatedAfter,
				notUpdatedAfter,
				tags,
				rootFolderId,
				folderSearchType);
			List<PlatformEntityData> results = new List<PlatformEntityData>();
			foreach (Data.ORMapper.EntityHeaderData rawResult in rawResults)
			{
				// Type is always the Account full name rather than a value read from the raw
				// result.
				PlatformEntityData result = new PlatformEntityData
				              {
				                  Id = rawResult.Id,
				                  Type = typeof (Account).FullName,
				                  ShortTypeName = rawResult.ShortTypeName,
				                  Name = rawResult.EntityName,
				                  Description = rawResult.EntityDescription,
				                  CreatedBy = rawResult.CreatedBy,
				                  CreatedOnDate = rawResult.CreatedOnDate,
				                  ModifiedBy = rawResult.ModifiedBy,
				                  ModifiedDate = rawResult.ModifiedDate,
				                  Hidden = rawResult.Hidden,
				                  State = rawResult.State
				              };
                // IncludeItem still gets the caller's original entityType and filters, so a result
                // the folder search returned can be dropped here.
                if (IncludeItem(rawResult, userContext, entityType, excludeHidden, createdBefore, createdAfter, createdByMe, lastUpdatedByMe, updatedAfter, notUpdatedAfter, tags, rootFolderId, folderSearchType))
                    results.Add(result);
			}
			return results.ToArray();
		}

		/// <summary>
		/// Call once: each call adds this instance to SearchHandlerFactory again.
		/// </summary>
		public void Initialize()
		{
			SearchHandlerFactory.AddSearchHandler(this);
		}
	}
}
