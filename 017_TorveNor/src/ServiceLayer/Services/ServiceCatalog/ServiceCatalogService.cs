using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;


namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    [AutoRegisterService("ServiceCatalogService", typeof (IServiceCatalogService)), RegisterUser()]
    public class ServiceCatalogService : BaseEntityService<ServiceCatalogItem>, IServiceCatalogService, IInitializable
    {
        public const string DEFAULT_ROOT_SERVICE_CATALOG_PAGE_NAME = "RootServiceCatalogPage";
        public const string DEFAULT_SUB_SERVICE_CATALOG_PAGE_NAME = "SubServiceCatalogPage";

        public const string SERVICE_CATALOG_FOLDER_ID = "SERVICE CATALOG FOLDER";
        public const string SERVICE_CATALOG_DEFAULT_FOLDER = "SERVICE CATALOG DEFAULT FOLDER";

        /// <summary>
        /// This api returns all the catalog items inside the specified folder. It returns list of CatalogItemDtos that contain the subfolders
        /// with items in it. 
        /// </summary>
        /// <param name="folderId"> The id of the folder to fetch catalog items from. It can be starting point if the user is deeper into the hierarchy</param>
        public CatalogItemDto[] GetCatalogItemsAndSubfolders(AbstractUserContext userContext, string folderId )
        {
            // The synthetic root id holds no items of its own, so root item lookups read from the
            // default folder instead; subfolders are still listed under the id as given.
            string oFolderId = (folderId == SERVICE_CATALOG_FOLDER_ID) ? SERVICE_CATALOG_DEFAULT_FOLDER : folderId;
            List<CatalogItemDto> items = this.GetServiceCatalogItemsByFolderId(userContext, oFolderId).Select((item) => { return new CatalogItemDto(item); }).ToList();
            // The default folder is hidden from the subfolder list because its items already
            // appear at the root, so showing it would list them twice.
            IEnumerable<CatalogItemDto> folders = FolderService.Instance.GetSubFolders(userContext, folderId).Where(folder=>folder.FolderID != SERVICE_CATALOG_DEFAULT_FOLDER).Select((folder) => { return new CatalogItemDto(folder); });
            // Union drops entries equal by CatalogItemDto's own equality, so an item and a folder
            // it considers equal show once; item order stays ahead of folders.
            var response = items.Union(folders).ToList();
            Design.DesignerSettings.Instance.SetDefaultColors(response);
            return response.ToArray();
        }

        /// <summary>
        /// This method creates the catalog item of url type for an existing url. The url will be bound to the service catalog item's hanlder property.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="folderID">The id of the folder id where the item will be added.</param>
        /// <param name="url">The url which has to be bound to the handler property of service catalog item</param>
        public string CreateURLServiceCatalogItem(AbstractUserContext userContext, string folderID, string url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            log.Debug("Create the url service catalog item having url {0}", url);
            ServiceCatalogItem newItem = new ServiceCatalogItem();
            // Sequential GUIDs give each new item an id that sorts roughly by creation time.
            newItem.ServiceCatalogId = SequentialGuid.NewGuid().ToString();
            newItem.Handler = new URLServiceCatalogItemHandler(url);
            // The URL doubles as the display name until it is renamed.
            newItem.EntityName = url;
            newItem.EntityFolderID = folderID;
            Save(userContext, newItem);
            return newItem.ServiceCatalogId;
        }

        /// <summary>
        /// This method creates the catalog item of flow type for an existing flow. The flow id will be bound to the service catalog item's hanlder property.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="folderID">The id of the folder id where the item will be added.</param>
        /// <param name="flowID">The flow id which has to be bound to the handler property of service catalog item</param>
        public string CreateFlowServiceCatalogItem(AbstractUserContext userContext, string folderID, string flowID)
        {
            if (flowID == null)
            {
                throw new ArgumentNullException("flowID");
            }
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            log.Debug("Create the flow service catalog item for flow {0}", flowID);
            ServiceCatalogItem newItem = new ServiceCatalogItem();
            newItem.ServiceCatalogId = SequentialGuid.NewGuid().ToString();
            newItem.Handler = new FlowServiceCatalogItemHandler(flowID);
            // The flow id is used as the initial display name.
            newItem.EntityName = flowID;
            newItem.EntityFolderID = folderID;
            Save(userContext, newItem);
            return newItem.ServiceCatalogId;
        }

        /// <summary>
        /// Gets the all the action headers for the given action names and mobile service catalog item id.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="entityID">The id of the service catalog item</param>
        /// <param name="actionsName">The names of the actions whose details needs to be returned</param>
        public ActionHeader[] GetActionHeadersForActions(AbstractUserContext userContext, String entityID, String[] actionsName)
        {
            if(actionsName == null || actionsName.Length ==0)
            {
                throw new ArgumentNullException("actionsName");
            }
            if(String.IsNullOrEmpty(entityID))
            {
                throw new ArgumentNullException("entityID");
            }
            // Action names are compared after translation because action header names are held in
            // the user's language.
            string[] translatedActionnames = actionsName.Select(s => { return TranslationServiceHelper.GetMyTranslatedText(s, false); }).ToArray();
            // Only Silverlight and web form actions are considered for the item.
            List<EntityActionType> types = new List<EntityActionType>() { EntityActionType.Silverlight, EntityActionType.WebForm };
            ActionHeader[] actionHeaders = CommonActionService.Instance.GetActionHeadersForAnyEntity(userContext, types.ToArray(),
                typeof (Services.ServiceCatalog.ServiceCatalogItem).ToString(), entityID);
            List<ActionHeader> filteredActionHeaders = new List<ActionHeader>();
            foreach (var action in actionHeaders)
            {
                // An action is kept when its name equals any requested translated name; the
                // comparison is exact and case sensitive.
                if (translatedActionnames.Any(a => a == action.Nm))
                {
                    filteredActionHeaders.Add(action);
                }
            }

            return filteredActionHeaders.ToArray();
        }
        
        /// <summary>
        /// This method gets all the service catalog items in a folder. It also filters out the items to which the user does not
        /// have permission.
        /// This method tends to return only those items in the given folder which needs to be shown on the service catalog window.
        /// Its different from getting all the items in the folder.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="folderID">The id of the folder whose items has to be returned.</param>
        public ServiceCatalogItem[] GetServiceCatalogItemsByFolderId(AbstractUserContext userContext, string folderID)
        {
            return this.GetServiceCatalogItemsByFolderId(folderID, userContext.GetAccount().AccountID);
        }

        /// <summary>
        /// This method gets all the offline capable service catalog items. It first fetches all the service catalog items 
        /// that are configured to run on mobile and then filters out the ones which are configured to be used offline.
        /// It also filters out the items to which the user does not have permission.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        public ServiceCatalogItem[] GetAllOfflineCatalogItems(AbstractUserContext userContext)
        {
            return this.GetAllMobileServiceCatalogItems(userContext).Where(item => item.CanRunOffline).ToArray();
        }

        /// <summary>
        /// This method gets all the offline capable service catalog items 
        /// that are configured to run on mobile and then filters out the ones which are configured to be used offline.
        /// It also filters out the items to which the user does not have permission and for each returned item it then
        /// returns the name of all the form surfaces.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <returns>
        /// a dictionary of catalog item ids and their respective name of form surfaces inside key value pair
        /// </returns>
        public Dictionary<string,string[]> GetAllOfflineFormSurfaces(AbstractUserContext userContext)
        {
            // Only flow items can have form screens, so link and folder items are skipped here.
            ServiceCatalogItem[] itemsWithFlowType = GetAllOfflineCatalogItems(userContext).Where(item => item.Handler is FlowServiceCatalogItemHandler).ToArray();
            Dictionary<string, string[]> formSurfaces = new Dictionary<string, string[]>();
            foreach (ServiceCatalogItem item in itemsWithFlowType)
            {
                string catalogItemId = item.GetEntityId();
                string flowId = (item.Handler as FlowServiceCatalogItemHandler)?.FlowId;
                // Items whose flow id is empty are left out of the dictionary rather than mapped
                // to an empty list.
                if (!string.IsNullOrEmpty(flowId))
                {
                    string[] surfaceNames = FormService.Instance.GetOfflineFormSurfacesForFlow(userContext, flowId);
                    // Add throws if two items return the same entity id.
                    formSurfaces.Add(catalogItemId, surfaceNames);
                }
            }
            return formSurfaces;
        }

        /// <summary>
        /// This method is called when the offline form is submitted.
        /// It does the following:
        /// 1. it fetches the flowId associated with the service catalog item
        /// 2. Then it calls the form service to execute the flow using the form data submitted.
        /// 3. The eventreturn data is sent back to the caller.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="catalogItemId">The id of service catalog item</param>
        /// <param name="formSubmissions">It just contains one form data.</param>
        public EventsReturn SubmitOfflineForms(AbstractUserContext userContext, string catalogItemId, OfflineFormSubmission[] formSubmissions)
        {
            // A non-flow handler or a missing flow id both end in the business rule error below,
            // so offline submission works only for flow items.
            string flowId = ((GetByID(userContext, catalogItemId).Handler as FlowServiceCatalogItemHandler)?.FlowId);
            if (string.IsNullOrEmpty(flowId))
            {
                string message = "Catalog item does not map to an offline Flow Id: " + catalogItemId;
                LogConstants.SERVICE_LAYER.Error(message);
                throw new BusinessRuleException(message);
            }
            return FormService.Instance.SubmitOfflineForms(userContext, flowId, formSubmissions);
        }

        /// <summary>
        /// This method gets the mobile service catalog items in a folder. It also filters out the items to which the user does not
        /// have permission.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="folderID">The id of the folder whose items has to be returned.</param>
        public ServiceCatalogItem[] GetMobileServiceCatalogItemsByFolderId(AbstractUserContext userContext, string folderID)
        {
            return this.GetServiceCatalogItemsByFolderId(folderID, userContext.GetAccount().AccountID, true);
        }
        
        /// <summary>
        /// Items are changed in place; the returned array holds the same objects it was given.
        /// </summary>
        internal ServiceCatalogItem[] SetBase64EncodedUrl(ServiceCatalogItem[] items)
        {
            return items.Select(item =>
            {
                var imageInfo = item.ImageInfo;
                if (imageInfo == null) {
                    return item;
                }
                
                var rawData = TorveNor.Utilities.Data.ImageInfoHelper.GetByteDataFromImageInfo(imageInfo);
                if (rawData == null) {
                    return item;
                }
                // The prefix is prepended to the base64 text so the value can be used directly as
                // an image URL.
                var encodedBytes = TorveNor.Utilities.Data.ImageInfoHelper.ImagePrefix + System.Convert.ToBase64String(rawData);
                item.ImageInfo.UrlEncodedImage = encodedBytes;
                // Raw bytes are cleared only after an encoded value exists, so the image is never
                // left with neither form.
                if (!string.IsNullOrEmpty(encodedBytes))
                {
                    item.ImageInfo.RawData = null;
                }
                return item;
            }).ToArray();
        }

        // We need all items where ShowOnMobile is set to true.
        public ServiceCatalogItem[] GetAllMobileServiceCatalogItems(AbstractUserContext userContext)
        {
            // This "select all" query is reading data from ALL folders, so each item's folder is checked for Run permission
            var whereConditions = new List<WhereCondition>();
            whereConditions.Add(new FieldWhereCondition("show_on_mobile", QueryMatchType.Equals, true));
            ServiceCatalogItem[] items = this.orm.Fetch(whereConditions.ToArray(), false, false);
            if (items == null) items = new ServiceCatalogItem[] { };
            string accountId = userContext.GetAccount().AccountID;
            var folderRunPermissions = new Dictionary<string, bool>();
            var filteredItems = new List<ServiceCatalogItem>();
            foreach (var item in items)
            {
                // Items without a handler are kept; items whose handler reports not visible are
                // dropped before the permission check.
                if(item.Handler == null || item.Handler.Visible) {
                    if (CanRunItemsInFolder(item.EntityFolderID, accountId, folderRunPermissions))
                    {
                        filteredItems.Add(item);
                    }
                }
            }

            // Ordered by CatalogItemOrder, then by name so items with equal order come out in a
            // stable alphabetical sequence.
            ServiceCatalogItem[] response = filteredItems.OrderBy((item) => { return item.CatalogItemOrder;})
                                                       .ThenBy((item) => { return item.EntityName; })
                                                       .Select((item) => { return item; }).ToArray();
            // Mobile clients get images inline, so raw image bytes are replaced with a base64 data
            // string.
            response = SetBase64EncodedUrl(response);
            return response;
        }

        /// <summary>
        /// Items with no folder are always allowed; otherwise the result for a folder is computed
        /// once and reused from the cache on later items in the same folder.
        /// </summary>
        private static bool CanRunItemsInFolder(string folderID, string accountId, Dictionary<string, bool> folderRunPermissions)
        {
            if (folderID == null)
            {
                return true;
            }
            bool canRun;
            if (!folderRunPermissions.TryGetValue(folderID, out canRun))
            {
                FolderPermission effectivePermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderID, accountId);
                canRun = ((int)effectivePermission & (int)FolderPermission.CanUse) == (int)FolderPermission.CanUse;
                folderRunPermissions[folderID] = canRun;
            }
            return canRun;
        }

        private ServiceCatalogItem[] GetServiceCatalogItemsByFolderId(string folderID, string accountId, bool onlyMobile = false)
        {
            FieldWhereCondition whereCondition;
            // A null folder id matches items stored with no folder, which are not permission
            // checked at all.
            if (folderID == null)
            {
                whereCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.IsNull, null);
            }
            else
            {
                // Permission is read through a system context so the lookup is not itself blocked
                // by the caller's rights; only the given account's effective permission decides.
                FolderPermission effectivePermission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderID, accountId);
                // Run is a bit flag; the item set is returned only when that bit is present in the
                // combined permission, e.g. a value holding Read and Run passes, Read alone does
                // not.
                if (((int)effectivePermission & (int)FolderPermission.CanUse) == (int)FolderPermission.CanUse)
                {
                    whereCondition = new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, folderID) { FieldConverter = new KeyFieldConverter() };
                }
                else
                {
                    // A folder without Run yields an empty array rather than an exception, so
                    // callers such as GetCatalogsWithItems treat it as a folder with no items.
                    return new ServiceCatalogItem[] { };
                }
            }

            var whereConditions = new List<WhereCondition>();
            whereConditions.Add(whereCondition);
            if (onlyMobile)
            {
                whereConditions.Add(new FieldWhereCondition("show_on_mobile", QueryMatchType.Equals, true));
            }
            ServiceCatalogItem[] items = orm.Fetch(whereConditions.ToArray(), false, false);
            if (items == null) items = new ServiceCatalogItem[] { };
            var filteredItems = new List<ServiceCatalogItem>();
            foreach (var item in items)
            {
                if (item.Handler == null || item.Handler.Visible)
                {
                    filteredItems.Add(item);
                }
            }

            return filteredItems.OrderBy((item) => { return item.CatalogItemOrder; })
                                                       .ThenBy((item) => { return item.EntityName; })
                                                       .ToArray();
        }

        public static IServiceCatalogService Instance
        {
            get
            {
                // One shared instance is kept by the service holder and created on first use.
                return ServicesHolder.GetService<IServiceCatalogService>(() => new ServiceCatalogService());
            }
        }

        public void Initialize()
        {
            this.log.Debug("Initializing Service Catalog Service");
            // Folder creation runs under whatever context is current when the service starts, and
            // each system folder is created only if missing, so repeated startups do not duplicate
            // them.
            AbstractUserContext userContext = UserContextHolder.GetCurrent();
            if (!FolderService.Instance.Exists(userContext, "SERVICE CATALOG GENERAL FOLDER"))
            {
                this.log.Debug(string.Format("Creating System Folder '{0}'", "SERVICE CATALOG GENERAL FOLDER"));
                // All system folders are created under the synthetic root id so they show up as
                // catalogs beneath it.
                FolderService.Instance.CreateSubFolder(userContext, "SERVICE CATALOG GENERAL FOLDER", "General", typeof(ServiceCatalogFolderBehavior).FullName, SERVICE_CATALOG_FOLDER_ID);
            }
            if (!FolderService.Instance.Exists(userContext, SERVICE_CATALOG_DEFAULT_FOLDER))
            {
                this.log.Debug(string.Format("Creating System Folder '{0}'", SERVICE_CATALOG_DEFAULT_FOLDER));
                FolderService.Instance.CreateSubFolder(userContext, SERVICE_CATALOG_DEFAULT_FOLDER, "Default", typeof(ServiceCatalogFolderBehavior).FullName, SERVICE_CATALOG_FOLDER_ID);
            }
            if (!FolderService.Instance.Exists(userContext, "SERVICE CATALOG ADMINISTRATION SERVICE FOLDER"))
            {
                this.log.Debug(string.Format("Creating System Folder '{0}'", "SERVICE CATALOG ADMINISTRATION SERVICE FOLDER"));
                FolderService.Instance.CreateSubFolder(userContext, "SERVICE CATALOG ADMINISTRATION SERVICE FOLDER", "Administration Service", typeof(ServiceCatalogFolderBehavior).FullName, SERVICE_CATALOG_FOLDER_ID);
            }
        }

        /// <summary>
        /// This method creates the catalog item of internal link type for an existing folder. The folder id will be bound to the service catalog item's hanlder property.
        /// </summary>
        /// <param name="userContext">The context of current logged on user.</param>
        /// <param name="entityFolderID">The id of the entity folder id where the item will be added.</param>
        /// <param name="folderID">The id of entitiy folder which will be configured in the handler property of the item.</param>
        public String CreateInternalLinkServiceCatalogItem(AbstractUserContext userContext, string entityFolderID, string folderID)
        {
            if (folderID == null)
            {
                throw new ArgumentNullException("folderID");
            }
            if (entityFolderID == null)
            {
                throw new ArgumentNullException("entityFolderID");
            }
            log.Debug("Create the internal link service catalog item having folderID {0}", folderID);
            ServiceCatalogItem newItem = new ServiceCatalogItem();
            newItem.ServiceCatalogId = SequentialGuid.NewGuid().ToString();
            newItem.Handler = new InternalLinkServiceCatalogItemHandler(folderID, null);
            // The linked folder id is used as the initial display name.
            newItem.EntityName = folderID;
            newItem.EntityFolderID = entityFolderID;
            Save(userContext, newItem);
            return newItem.ServiceCatalogId;
        }

        /// <summary>
        /// Sees if there is an item in our system that exists by the categoryID and name
        /// used when checking for duplicates to not allow duplicates to be created
        /// </summary>
        public bool ExistsItemByCategoryIDAndName(AbstractUserContext userContext, string categoryID, string itemName)
        {
            if (userContext == null) throw new ArgumentNullException("userContext");
            if (itemName == null) throw new ArgumentNullException("itemName");
            if (categoryID == null) throw new ArgumentNullException("categoryID");
            // A missing category fails with an exception rather than reporting that no duplicate
            // exists.
            if (!FolderService.Instance.Exists(userContext, categoryID)) throw new FolderNotFoundException("item category with id '{0}' doesn't exist")
                                                                                {
                                                                                    FolderID = categoryID
                                                                                };
            this.log.Debug("fetching service catalog item by query");
            try
            {
                string tableName = ORMEntityAttribute.Of(typeof(ServiceCatalogItem)).GetTableName(typeof (ServiceCatalogItem));

                // Counts rows in the category with the exact name, leaving out logically deleted
                // rows, so a deleted item does not block reuse of its name.
                SimpleSelectStatement sss = new SimpleSelectStatement(
                    tableName,
                    new AbstractWhereSet[]
                        {
                            new AndWhereSet(new WhereCondition[] {
                                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, categoryID) { FieldConverter = new KeyFieldConverter() },
                                new FieldWhereCondition("entity_name", QueryMatchType.Equals, itemName),
                                LogicalDeleteHelper.GetDeletedWhere(null)
                            })
                        }, new List<string>());

                return this.catalogItemORM.RunQueryForCount(sss) > 0;
            }
            catch (Exception e)
            {
                // Any query failure is wrapped and rethrown, so a false result always means the
                // query ran and found no match.
                throw new LoggedException("error runnign query to see if service catalog item exists by category id and name", e);
            }
        }

        /// <summary>
        /// Gets all the EntityHeaders for Catalog Items in a specific folder the user has access to
        /// </summary>
        public EntityHeaderData[] GetHeadersForCatalogItems(AbstractUserContext userContext, string folderId)
        {
            // Empty as well as null folder ids are rejected here, unlike the folder lookup, which
            // treats null as items with no folder.
            if (String.IsNullOrEmpty(folderId))
                throw new ArgumentNullException("folderId");
            return (GetServiceCatalogItemsByFolderId(userContext, folderId) ?? new ServiceCatalogItem[] { })
                        .Select(i => new EntityHeaderData((AbstractEntity)i)) // lets do this instead of ToEntityHeaderData because using the extension will add FullName properties no-one seems to want
                        .ToArray();
        }

        public Folder.Folder[] GetCatalogsWithItems(AbstractUserContext userContext)
        {
            Folder.Folder[] folders = FolderService.Instance.GetSubFolders(userContext, SERVICE_CATALOG_FOLDER_ID);
            List<Folder.Folder> filteredFolders = new List<Folder.Folder>();
            foreach(Folder.Folder folder in folders)
            {
                // A catalog is kept if it has subfolders or at least one item the user can run;
                // leaf folders with nothing runnable are hidden.
                if(folder.HasSubFolders == false && (GetServiceCatalogItemsByFolderId(userContext, folder.FolderID)?.Any() != true))
                {
                    continue;
                }
                filteredFolders.Add(folder);
            }
            // Catalogs are returned sorted by name regardless of the order the folder service
            // gives.
            return filteredFolders.OrderBy(f=>f.EntityName).ToArray();
        }

        public FolderForTree[] GetCatalogsWithItemsForTree(AbstractUserContext userContext)
        {
            return (this.GetCatalogsWithItems(userContext) ?? new Folder.Folder[] { })
                                .Select(f => new FolderForTree(f))
                                .ToArray();
        }
        private readonly Log log = new Log("ServiceCatalog");
        private readonly ORM<ServiceCatalogItem> catalogItemORM = new ORM<ServiceCatalogItem>();
    }
}
