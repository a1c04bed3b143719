/*
 * Defines how Workflow Catalog folders behave: which actions a user sees, which entities may be
 * added or removed, and which page renders the folder. GetFolderActions builds the action list
 * from the caller's effective permissions on the folder. Each add action is wired to one of the
 * private Add…CatalogItem callbacks, which cast the submitted edit data, build a
 * ServiceCatalogItem with a handler for that item type, and save it. The reorder action pairs
 * GetItems, which captures the current order, with SetCatalogItemOrder, which writes the new order
 * back. The folder with ID "SERVICE CATALOG FOLDER" is treated as the root: it gets no add, edit
 * or delete actions, cannot hold catalog items directly, cannot be deleted, and uses a different
 * page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Actions.Common;
using System.Linq;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    public class ServiceCatalogFolderBehavior : SystemFolderBehavior
    {
        /// <summary>
        /// This name is used in three places: as the view page name in GetViewPages, as the result
        /// of GetDefaultPageName, and as the "Name" entry in the additional view data. Changing it
        /// here changes all three together.
        /// </summary>
        const string DEFAULT_SERVICE_CATALOG_VIEW_PAGE_NAME = "Workflow Catalog";
        /// <summary>
        /// This field is static, so every instance shares it. In this class it is assigned only in
        /// GetServiceCatalogPage, which overwrites it on each call with the latest page lookup.
        /// </summary>
        static ElementRegistration _ServiceCatalogPageElement;

        public override PortalActionsBarVisibility DefaultActionsVisibility
        {
            get
            {
                return PortalActionsBarVisibility.Collapse;
            }
        }

        /// <summary>
        /// Forms are offered in every display type, whatever the folder or type passed in.
        /// </summary>
        public override bool IsFormAvailableInDisplayType(Folder.Folder folder, DisplayType type)
        {
            return true;
        }

        /// <summary>
        /// Catalog folders take their permissions from the folders above them instead of keeping
        /// their own.
        /// </summary>
        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }

        public override bool CanBeRecent
        {
            get
            {
                return true;
            }
        }

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        { 
            // The base class may return null. An empty array is used in that case, so the list
            // always starts from a valid, possibly empty, set of inherited actions.
            var actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[] { });
             
            var userContext = UserContextHolder.GetCurrent();
            // The permission lookup runs under a system context, but it is evaluated for the
            // current user's account. The result is a flags value, and the checks below test
            // single bits of it.
            var permissions = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID, userContext.GetAccount().AccountID);

            // The root catalog folder skips this whole block. It gets no add, reorder, rename or
            // delete actions, only the proposed actions carried over below.
            if (folder.FolderID != "SERVICE CATALOG FOLDER")
            {
                // Each catalog item type has its own add action. Each action is seeded with edit
                // data that already carries this folder's ID and points to the matching Add…
                // callback. When that callback runs, the owning folder is refreshed.
                if ((permissions & Folder.FolderPermission.CanAdd) == FolderPermission.CanAdd)
                {

                    actions.Add(new EditObjectAction(typeof(EditURLCatalogItemData), "Add Open URL", "Adds a url Workflow Catalog item", "Add Catalog Item", "Add URL Workflow Catalog Item", new EditURLCatalogItemData(folder.FolderID), null, AddURLCatalogItem) { RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "ADD", CancelActionName = null});

                    actions.Add(new EditObjectAction(typeof(EditFlowCatalogItemData), "Add Run Flow", "Adds a flow Workflow Catalog item", "Add Catalog Item", "Add Flow Workflow Catalog Item", new EditFlowCatalogItemData(folder.FolderID), null, AddFlowCatalogItem) { RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "ADD", CancelActionName = null});

                    actions.Add(new EditObjectAction(typeof(EditInternalLinkCatalogItemData), "Add Open Page", "Adds a Open Page Workflow Catalog item", "Add Catalog Item", "Open Page", new EditInternalLinkCatalogItemData(folder.FolderID), null, AddInternalLinkServiceCatalogItem) { RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "ADD", CancelActionName = null});

                    // GetItems runs now, while the action list is being built. The reorder dialog
                    // therefore starts from the item order as it was at that moment.
                    actions.Add(new ReorderItemAction("Change Order", "Re-Order the view of the catalog items", null, GetItems(folder.FolderID), SetCatalogItemOrder));

                    actions.Add(new EditObjectAction(typeof(EditReportCatalogItemData), "Add Report", "Adds a report Workflow Catalog item", "Add Catalog Item", "Add Report Workflow Catalog Item", new EditReportCatalogItemData(folder.FolderID), null, AddReportCatalogItem) { RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "ADD", CancelActionName = null});

                    actions.Add(new EditObjectAction(typeof(EditReportFromFolderCatalogItemData), "Add Report [Folder]", "Adds a report from folder Workflow Catalog item", "Add Catalog Item", "Add Report From Folder Workflow Catalog Item", new EditReportFromFolderCatalogItemData(folder.FolderID), null, AddReportFromFolderCatalogItem) { RefreshScope = ActionRefreshScope.OwningFolder, OkActionName = "ADD", CancelActionName = null});

                    // This check sits inside the CanAdd block. A user who has CanEdit but not
                    // CanAdd therefore never gets the rename action.
                    if ((permissions & FolderPermission.CanEdit) == FolderPermission.CanEdit)
                    {
                        actions.Add(new GetTitleAndDescriptionAction("Set Name and Description", "Changes the folder's name and description", "Manage",
                            (ctx, folderId, titleAndDescData) =>
                            {
                                // Rejects a missing title/description payload before any change
                                // reaches the folder service. EnsureTitleNotEmpty on the action
                                // separately requires a non-empty title.
                                if (titleAndDescData == null)
                                    throw new ArgumentNullException(nameof(titleAndDescData));
                                FolderService.Instance.SetNameAndDescription(ctx, folderId, titleAndDescData.Title, titleAndDescData.Description);
                            },
                            "Set Name and Description",
                            "Type new name and description",
                            new TitleAndDescription(folder.EntityName ?? "", folder.EntityDescription ?? ""), TextType.HTML) { EnsureTitleNotEmpty = true, OkActionName = "SAVE", CancelActionName = null});
                    }
                }
                // Delete depends only on CanDelete, not on CanAdd. A user may be able to delete a
                // folder they cannot add to.
                if ((permissions & FolderPermission.CanDelete) == FolderPermission.CanDelete)
                {
                    actions.Add(new YesNoAction("Delete Folder/Category", "Deletes Folder/Category", "Manage", FolderService.Instance.Delete, "Delete Folder/Category", "Are you sure you want to delete this folder?") { RefreshScope = ActionRefreshScope.OwningFolder});
                }
            }

            // These lines copy selected proposed actions over: Export, anything about permissions
            // or pinning, Integration subcategories and Repository categories. The Contains check
            // skips actions already in the list. Name is used without a null check here, while
            // SubCategory and Category are checked for null first.
            actions.AddRange(proposedActions.Where(a => a.Name == "Export" && !actions.Contains(a)));
            actions.AddRange(proposedActions.Where(a => a.Name.Contains("Permission") && !actions.Contains(a)));
            actions.AddRange(proposedActions.Where(a => a.Name.Contains("Pinned") && !actions.Contains(a)));
            actions.AddRange(proposedActions.Where(a => a.SubCategory != null && a.SubCategory.Contains("Integration") && !actions.Contains(a)));
            actions.AddRange(proposedActions.Where(a => a.Category != null && a.Category.Contains("Repository") && !actions.Contains(a)));

            // The only "Create Folder" kept is the one with a blank category. It is changed in
            // place before being added: designer projects are turned off, the owning folder is
            // refreshed, and the action is marked as adding a Folder.
            foreach (var action in proposedActions)
            {
                if (action is CreateFolderAction create && action.Name == "Create Folder" && string.IsNullOrWhiteSpace(action.Category))
                {
                    create.CanCreateDesignerProject = false;
                    action.RefreshScope = ActionRefreshScope.OwningFolder;
                    action.ActionAddsType = typeof(Folder.Folder);
                    actions.Add(action);
                }
            }

            return actions.ToArray();
        }

        /// <summary>
        /// Builds the starting list for the reorder dialog: the folder's catalog items sorted by
        /// ascending CatalogItemOrder, each as a key/value pair of catalog ID and display name. A
        /// folder with no items gives an empty array.
        /// </summary>
        ReorderItemKeyValuePair[] GetItems(string folderID)
        {

            var serviceCatalogItems = ServiceCatalogService.Instance.GetServiceCatalogItemsByFolderId(UserContextHolder.GetCurrent(), folderID);

            var reorderItems = new List<ReorderItemKeyValuePair>();

            reorderItems.AddRange(serviceCatalogItems.OrderBy(item => item.CatalogItemOrder).Select(catalogItem => new ReorderItemKeyValuePair()
            {
                Key = catalogItem.ServiceCatalogId,
                Value = catalogItem.EntityName
            })
            );

            return reorderItems.ToArray();
        }

        /// <summary>
        /// Turns each pair's position in the submitted array into that item's CatalogItemOrder. For
        /// example, the array [B, A, C] saves B=0, A=1 and C=2. Each item is loaded and saved on
        /// its own, so if a later GetByID or Save throws, the items before it keep their new order.
        /// </summary>
        void SetCatalogItemOrder(AbstractUserContext usercontext, string entityID, ReorderItemKeyValuePair[] obj)
        {
            for (int i = 0; i < obj.Length; i++)
            {
                var pair = obj[i];
                var serviceCatalogItem = ServiceCatalogService.Instance.GetByID(usercontext, pair.Key);
                serviceCatalogItem.CatalogItemOrder = i;
                ServiceCatalogService.Instance.Save(usercontext, serviceCatalogItem);
            }
        }

        /// <summary>
        /// Creates an "Open Page" item. The handler is built from the edit data's FolderID and
        /// PageName, while the item itself is placed in InFolderID. Apart from that, the shared
        /// fields are copied the same way as in the other Add… callbacks.
        /// </summary>
        void AddInternalLinkServiceCatalogItem(AbstractUserContext usercontext, object obj)
        {
            // The cast throws InvalidCastException if the action passes anything other than the
            // EditInternalLinkCatalogItemData it was seeded with.
            var editURLCatalogItem = (EditInternalLinkCatalogItemData)obj;
            var serviceCatalogItem = new ServiceCatalogItem();
            var urlHandler = new InternalLinkServiceCatalogItemHandler(editURLCatalogItem.FolderID, editURLCatalogItem.PageName);
            serviceCatalogItem.Handler = urlHandler;

            serviceCatalogItem.EntityName = editURLCatalogItem.ServiceCatalogItemName;
            serviceCatalogItem.EntityDescription = editURLCatalogItem.ServiceCatalogDescription;
            serviceCatalogItem.ServiceCost = editURLCatalogItem.ServiceCost;
            serviceCatalogItem.ChargeModel = editURLCatalogItem.ChargeModel;

            serviceCatalogItem.CanSuggestToUser = editURLCatalogItem.CanSuggestToUser;
            serviceCatalogItem.ExpectedDaysToComplete = editURLCatalogItem.ExpectedDaysToComplete;
            serviceCatalogItem.IsCostAproximate = editURLCatalogItem.IsCostAproximate;
            serviceCatalogItem.EntityFolderID = editURLCatalogItem.InFolderID;
            serviceCatalogItem.CatalogItemOrder = editURLCatalogItem.CatalogItemOrder;
            serviceCatalogItem.Color = editURLCatalogItem.Color;
            serviceCatalogItem.ShowOnMobile = editURLCatalogItem.ShowOnMobile;
            serviceCatalogItem.ImageInfo = editURLCatalogItem.Image;
            ServiceCatalogService.Instance.Save(usercontext, serviceCatalogItem);
        }

        /// <summary>
        /// Creates a "Run Flow" item. This is the only Add… callback that copies PublishFormHost.
        /// </summary>
        void AddFlowCatalogItem(AbstractUserContext userContext, object flowCatalogData)
        {
            var editFlowCatalogItem = (EditFlowCatalogItemData)flowCatalogData;
            var serviceCatalogItem = new ServiceCatalogItem();
            // When the user asks for a new flow, it is created first in ContainingFolderId, and
            // its ID is written back into the edit data. This must happen before the handler below
            // is built, or the handler would get the old or empty FlowID.
            if (editFlowCatalogItem.CreateFlow)
            {
                editFlowCatalogItem.FlowID = ConfigurationStorageService.Instance.CreateFlow(userContext, editFlowCatalogItem.ContainingFolderId, editFlowCatalogItem.FlowName);
            }
            var flowHandler = new FlowServiceCatalogItemHandler(editFlowCatalogItem.FlowID);
            serviceCatalogItem.Handler = flowHandler;

            serviceCatalogItem.EntityName = editFlowCatalogItem.ServiceCatalogItemName;
            serviceCatalogItem.EntityDescription = editFlowCatalogItem.ServiceCatalogDescription;
            serviceCatalogItem.ServiceCost = editFlowCatalogItem.ServiceCost;
            serviceCatalogItem.ChargeModel = editFlowCatalogItem.ChargeModel;

            serviceCatalogItem.CanSuggestToUser = editFlowCatalogItem.CanSuggestToUser;
            serviceCatalogItem.ExpectedDaysToComplete = editFlowCatalogItem.ExpectedDaysToComplete;
            serviceCatalogItem.IsCostAproximate = editFlowCatalogItem.IsCostAproximate;
            serviceCatalogItem.EntityFolderID = editFlowCatalogItem.FolderID;
            serviceCatalogItem.CatalogItemOrder = editFlowCatalogItem.CatalogItemOrder;
            serviceCatalogItem.Color = editFlowCatalogItem.Color;
            serviceCatalogItem.ShowOnMobile = editFlowCatalogItem.ShowOnMobile;
            serviceCatalogItem.PublishFormHost = editFlowCatalogItem.PublishFormHostType;
            serviceCatalogItem.ImageInfo = editFlowCatalogItem.Image;

            ServiceCatalogService.Instance.Save(userContext, serviceCatalogItem);
        }

        /// <summary>
        /// Creates an "Open URL" item. The handler stores the URL together with its display
        /// settings: whether it is relative to the base URL, its height and width, and whether it
        /// has chrome.
        /// </summary>
        void AddURLCatalogItem(AbstractUserContext userContext, object urlCatalogData)
        {
            var editURLCatalogItem = (EditURLCatalogItemData)urlCatalogData;
            var serviceCatalogItem = new ServiceCatalogItem();
            var urlHandler = new URLServiceCatalogItemHandler(editURLCatalogItem.Url);
            urlHandler.RelativeToBaseUrl = editURLCatalogItem.RelativeToBaseURL;
            urlHandler.Height = editURLCatalogItem.Height;
            urlHandler.Width = editURLCatalogItem.Width;
            urlHandler.HasChrome = editURLCatalogItem.HasChrome;
            serviceCatalogItem.Handler = urlHandler;

            serviceCatalogItem.EntityName = editURLCatalogItem.ServiceCatalogItemName;
            serviceCatalogItem.EntityDescription = editURLCatalogItem.ServiceCatalogDescription;
            serviceCatalogItem.ServiceCost = editURLCatalogItem.ServiceCost;
            serviceCatalogItem.ChargeModel = editURLCatalogItem.ChargeModel;

            serviceCatalogItem.CanSuggestToUser = editURLCatalogItem.CanSuggestToUser;
            serviceCatalogItem.ExpectedDaysToComplete = editURLCatalogItem.ExpectedDaysToComplete;
            serviceCatalogItem.IsCostAproximate = editURLCatalogItem.IsCostAproximate;
            serviceCatalogItem.EntityFolderID = editURLCatalogItem.FolderID;
            serviceCatalogItem.CatalogItemOrder = editURLCatalogItem.CatalogItemOrder;
            serviceCatalogItem.Color = editURLCatalogItem.Color;
            serviceCatalogItem.ShowOnMobile = editURLCatalogItem.ShowOnMobile;
            serviceCatalogItem.ImageInfo = editURLCatalogItem.Image;

            ServiceCatalogService.Instance.Save(userContext, serviceCatalogItem);
        }

        /// <summary>
        /// Creates a "Report" item whose handler wraps the chosen report's ID. The descriptive
        /// fields are copied the same way as in the other callbacks.
        /// </summary>
        void AddReportCatalogItem(AbstractUserContext userContext, Object reportCatalogData)
        {
            var editReportCatalogItem = (EditReportCatalogItemData)reportCatalogData;
            var serviceCatalogItem = new ServiceCatalogItem();
            serviceCatalogItem.Handler = new ReportServiceCatalogItemHandler(editReportCatalogItem.ReportID);

            serviceCatalogItem.EntityName = editReportCatalogItem.ServiceCatalogItemName;
            serviceCatalogItem.EntityDescription = editReportCatalogItem.ServiceCatalogDescription;
            serviceCatalogItem.ServiceCost = editReportCatalogItem.ServiceCost;
            serviceCatalogItem.ChargeModel = editReportCatalogItem.ChargeModel;

            serviceCatalogItem.CanSuggestToUser = editReportCatalogItem.CanSuggestToUser;
            serviceCatalogItem.ExpectedDaysToComplete = editReportCatalogItem.ExpectedDaysToComplete;
            serviceCatalogItem.IsCostAproximate = editReportCatalogItem.IsCostAproximate;
            serviceCatalogItem.EntityFolderID = editReportCatalogItem.FolderID;
            serviceCatalogItem.CatalogItemOrder = editReportCatalogItem.CatalogItemOrder;
            serviceCatalogItem.Color = editReportCatalogItem.Color;
            serviceCatalogItem.ShowOnMobile = editReportCatalogItem.ShowOnMobile;
            serviceCatalogItem.ImageInfo = editReportCatalogItem.Image;
            ServiceCatalogService.Instance.Save(userContext, serviceCatalogItem);
        }

        /// <summary>
        /// Creates a "Report [Folder]" item.
        /// </summary>
        void AddReportFromFolderCatalogItem(AbstractUserContext userContext, Object reportFromFolderCatalogItem)
        {
            var editReportFromFolderCatalogItem = (EditReportFromFolderCatalogItemData)reportFromFolderCatalogItem;
            var serviceCatalogItem = new ServiceCatalogItem();
            if (!string.IsNullOrEmpty(editReportFromFolderCatalogItem.ReportFolderID))
            {
                var reportItems = ConfigurationStorageService.Instance.FindConfigurationsInFolder(userContext, editReportFromFolderCatalogItem.ReportFolderID, new ElementType[] { ElementType.Report });
                var sb = new StringBuilder();
                foreach (var item in reportItems)
                {
                    sb.AppendFormat("<a href=\"#\">{0}</a>\r\n", item.EntityName);
                }
            }
            // The report folder ID is stored twice: in the handler and in the item's own
            // ReportFolderId. An empty or null ID is not rejected, and the item is still saved
            // with it.
            serviceCatalogItem.Handler = new ReportFromFolderServiceCatalogItemHandler(editReportFromFolderCatalogItem.ReportFolderID);

            serviceCatalogItem.EntityName = editReportFromFolderCatalogItem.ServiceCatalogItemName;
            serviceCatalogItem.EntityDescription = editReportFromFolderCatalogItem.ServiceCatalogDescription;
            serviceCatalogItem.ServiceCost = editReportFromFolderCatalogItem.ServiceCost;
            serviceCatalogItem.ChargeModel = editReportFromFolderCatalogItem.ChargeModel;

            serviceCatalogItem.CanSuggestToUser = editReportFromFolderCatalogItem.CanSuggestToUser;
            serviceCatalogItem.ExpectedDaysToComplete = editReportFromFolderCatalogItem.ExpectedDaysToComplete;
            serviceCatalogItem.IsCostAproximate = editReportFromFolderCatalogItem.IsCostAproximate;
            serviceCatalogItem.EntityFolderID = editReportFromFolderCatalogItem.FolderID;
            serviceCatalogItem.ReportFolderId = editReportFromFolderCatalogItem.ReportFolderID;
            serviceCatalogItem.CatalogItemOrder = editReportFromFolderCatalogItem.CatalogItemOrder;     
            serviceCatalogItem.Color = editReportFromFolderCatalogItem.Color;
            serviceCatalogItem.ShowOnMobile = editReportFromFolderCatalogItem.ShowOnMobile;
            serviceCatalogItem.ImageInfo = editReportFromFolderCatalogItem.Image;
            ServiceCatalogService.Instance.Save(userContext, serviceCatalogItem);

        }

        /// <summary>
        /// A folder that holds any entities cannot be removed. Entities that are not folders can
        /// always be removed.
        /// </summary>
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            if (folderEntity is Folder.Folder folder && folder.AllFolderEntities.Length > 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides what may be placed in a catalog folder. Subfolders are always accepted. Catalog
        /// items are accepted only when their EntityFolderID is not the root folder. Folder access
        /// rights are always accepted. Anything else is refused.
        /// </summary>
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            var canAdd = false;
            if (folderEntity is Folder.Folder f)
            {
                // A subfolder whose name does not contain "[Flow]" is changed in place: it is
                // given this class's full type name as its behavior. Nested folders therefore get
                // the catalog behavior too, while "[Flow]" folders keep their own.
                if (!folderEntity.EntityName.Contains("[Flow]"))
                {
                    if (f.FolderBehaviorType == null || f.FolderBehaviorType != GetType().FullName)
                    {
                        f.FolderBehaviorType = GetType().FullName;
                    }
                }

                canAdd = true;
            }
            // Because && binds tighter than ||, this reads as (catalog item and not in root) or
            // (access right). An access right is allowed wherever it goes.
            if (folderEntity is AbstractServiceCatalogItem && folderEntity.EntityFolderID != "SERVICE CATALOG FOLDER" ||
                folderEntity is AbstractFolderAccessRight)
                
            {
                canAdd = true;
            } 

            return canAdd;
        }

        /// <summary>
        /// The root folder uses "RootServiceCatalogPage", and every other catalog folder uses
        /// "SubServiceCatalogPage". The page is looked up by name under a system context, in the
        /// folder with the fixed ID below. The result can be null when no such page exists.
        /// </summary>
        private static ElementRegistration GetServiceCatalogPage(Folder.Folder folder)
        {
            var pageName = @"SubServiceCatalogPage";
            if (folder.FolderID == "SERVICE CATALOG FOLDER")
            {
                pageName = @"RootServiceCatalogPage";
            }
            _ServiceCatalogPageElement = ConfigurationStorageService.Instance.FindConfigurationInFolderByNameAndClassName(new SystemUserContext(),
               "40f1522a-a028-47b9-a1d5-6e58c0a1ee35", pageName, null, ElementType.Page);

            return _ServiceCatalogPageElement;
        }

        /// <summary>
        /// Returns a single view page backed by the stored catalog page configuration. The same
        /// page serves the Silverlight, Html, HtmlWithSilverlight and HtmlTablet display types.
        /// </summary>
        public override ViewPageData[] GetViewPages(Folder.Folder folder)
        {
            var serviceCatalogPageElementRegistration = GetServiceCatalogPage(folder);

            // A missing page configuration raises a LoggedException instead of returning an empty
            // array, so the folder cannot be shown without that page.
            if (serviceCatalogPageElementRegistration == null)
            {
                throw new LoggedException("ServiceCatalogPage was not found in system defaults folder.");
            }

            var viewPageName = DEFAULT_SERVICE_CATALOG_VIEW_PAGE_NAME;
            return new ViewPageData[] { 
                new SilverlightPortalPage()
                {
                    ConfigurationStorageID = serviceCatalogPageElementRegistration.ComponentRegistrationId,
                    ViewPageName = String.IsNullOrEmpty(viewPageName) ? ServiceCatalogFolderBehavior.DEFAULT_SERVICE_CATALOG_VIEW_PAGE_NAME : viewPageName,
                    DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlTablet}
                }
            };
        }


        /// <summary>
        /// This returns the same name that GetViewPages gives its only page, so the default page
        /// always matches a real view page.
        /// </summary>
        public override string GetDefaultPageName(Folder.Folder folder)
        {
            return DEFAULT_SERVICE_CATALOG_VIEW_PAGE_NAME;
        }

        /// <summary>
        /// Once this behavior is set on a folder, it cannot be removed from it.
        /// </summary>
        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// Adds the catalog page name and the folder's name to whatever view data the base class
        /// supplies. The base entries come first in the returned array.
        /// </summary>
        public override DataPair[] GetAdditionalFolderViewData(Folder.Folder f)
        {
            var packetList = new List<DataPair>(base.GetAdditionalFolderViewData(f));
            packetList.AddRange(new DataPair[] {
                new DataPair("Name", ServiceCatalogFolderBehavior.DEFAULT_SERVICE_CATALOG_VIEW_PAGE_NAME),
                new DataPair("FolderName",f.EntityName)
            });
            return packetList.ToArray();
        }

        /// <summary>
        /// Only the root catalog folder is protected here. Any other ID, including null or empty,
        /// is allowed to be deleted.
        /// </summary>
        public override bool CanDeleteFolder(string folderID)
        {
            if (folderID == "SERVICE CATALOG FOLDER")
            {
                return false;
            }            
             
            return true;
        }
    }
}
