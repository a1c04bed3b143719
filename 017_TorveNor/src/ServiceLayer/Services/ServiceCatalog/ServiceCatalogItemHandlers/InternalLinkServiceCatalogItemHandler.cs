/*
 * Turns a catalog item into navigation to a folder, optionally to a named page in it.
 * GetServiceActions makes one navigation action, titled with the folder's current name, from the
 * stored folder ID and page name. Visible checks the current account's CanOpen or CanAdministrate
 * permission on that folder. GetEditActions fills the edit form from GetInternalLinkData.
 * EditInternalLinkCatalogItem, the form's callback, reloads the item by ItemID, writes the form
 * values back to both handler and item, and saves.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;

[Writable]
public class InternalLinkServiceCatalogItemHandler : IServiceCatalogItemHandler
{
    /// <summary>
    /// folderID and pageName are the handler's per-item state. pageName goes to the navigation
    /// action unchanged and may be null.
    /// </summary>
    [WritableValue] private string folderID;
    [WritableValue] private string pageName;

    public InternalLinkServiceCatalogItemHandler() { }

    public InternalLinkServiceCatalogItemHandler(string folderID, string pageName)
    {
        this.folderID = folderID;
        this.pageName = pageName;
    }

    public string FolderId
    {
        get => this.folderID;
        set => this.folderID = value;
    }
    public string PageName
    {
        get => this.pageName;
        set => this.pageName = value;
    }
    public BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item)
    {
        // Only FolderId decides whether an action is produced; pageName is never checked.
        if(!String.IsNullOrEmpty(this.FolderId))
        {
            // The folder is looked up with the caller's context each time actions are built, so a
            // renamed folder shows its new name. For a folder named Forms, the title is "Navigate
            // To [Forms]".
            var navAction = new NavigateToFolderAction(string.Format("Navigate To [{0}]", FolderService.Instance.GetByID(userContext, FolderId).EntityName), "Navigates to the selected folder", null, FolderId, false, pageName)
            {
                 IsDefaultGridAction = true,
            };

            return new BaseActionType[] { navAction };
        }


        // Returns an empty array, not null, when no folder is set.
        return new BaseActionType[0];
        
    }

    public BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item)
    {
        return new List<BaseActionType>()
        {
            new EditObjectAction(typeof(EditInternalLinkCatalogItemData),
                    "Edit",
                    "Edits a internal link service catalog item", 
                    null,
                    "Edit InternalLinkCatalogItem",
                    GetInternalLinkData(item),
                    EditInternalLinkCatalogItem)
            {
                RefreshScope = ActionRefreshScope.Self,
                OkActionName = "SAVE",
                CancelActionName = null
            }
        }.ToArray(); 
    }

    public bool Visible
    {
        get
        {
            // The permission is read directly on folderID with no registration lookup. CanOpen is
            // required here, not CanUse. A null folderID or any exception in the lookup returns
            // true.
            if (folderID != null)
            {
                try
                {
                    var result = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
                    var hasPermission = (result & FolderPermission.CanOpen) == FolderPermission.CanOpen;
                    // Masking the int values is the same all-bits test as the line above. A
                    // permission holding only CanAdministrate makes isAdmin true, so the item
                    // shows.
                    var isAdmin = (int)FolderPermission.CanAdministrate == ((int)FolderPermission.CanAdministrate & (int)result);
                    return (hasPermission || isAdmin);
                }
                catch
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
    }

    /// <summary>
    /// Runs when the edit form is saved. It casts the object back to
    /// EditInternalLinkCatalogItemData, reloads the item by ItemID, and applies the changes to that
    /// stored item and the handler it carries.
    /// </summary>
    void EditInternalLinkCatalogItem(AbstractUserContext usercontext, Object obj)
    { 
        EditInternalLinkCatalogItemData internalLinkCatalogData = (EditInternalLinkCatalogItemData) obj;

        ServiceCatalogItem item = ServiceCatalogService.Instance.GetByID(usercontext, internalLinkCatalogData.ItemID);

        InternalLinkServiceCatalogItemHandler internalLinkHandler = (InternalLinkServiceCatalogItemHandler)item.Handler;

        internalLinkHandler.FolderId = internalLinkCatalogData.FolderID;
        internalLinkHandler.PageName = internalLinkCatalogData.PageName;

        item.Handler = internalLinkHandler;
        item.EntityName = internalLinkCatalogData.ServiceCatalogItemName;
        item.EntityDescription = internalLinkCatalogData.ServiceCatalogDescription;
        item.ServiceCost = internalLinkCatalogData.ServiceCost;
        item.ChargeModel = internalLinkCatalogData.ChargeModel;
        item.CanSuggestToUser = internalLinkCatalogData.CanSuggestToUser;
        item.ExpectedDaysToComplete = internalLinkCatalogData.ExpectedDaysToComplete;
        item.IsCostAproximate = internalLinkCatalogData.IsCostAproximate;
        item.CatalogItemOrder = internalLinkCatalogData.CatalogItemOrder;
        item.Color = internalLinkCatalogData.Color;
        item.ShowOnMobile = internalLinkCatalogData.ShowOnMobile;
        item.ImageInfo = internalLinkCatalogData.Image;
        ServiceCatalogService.Instance.Save(usercontext, item);
    }

    /// <summary>
    /// Casts item.Handler to this type, so an item with another handler throws
    /// InvalidCastException. Each setting copied here has a matching assignment in
    /// EditInternalLinkCatalogItem, and ItemID ties the two together.
    /// </summary>
    private EditInternalLinkCatalogItemData GetInternalLinkData(ServiceCatalogItem item)
    {
        EditInternalLinkCatalogItemData editInternalLinkCatalogData = new EditInternalLinkCatalogItemData(item.EntityFolderID);

        InternalLinkServiceCatalogItemHandler internalLinkHandler = (InternalLinkServiceCatalogItemHandler)item.Handler;

        editInternalLinkCatalogData.FolderID = internalLinkHandler.FolderId;
        editInternalLinkCatalogData.PageName = internalLinkHandler.PageName;
        editInternalLinkCatalogData.ItemID = item.ServiceCatalogId;
        editInternalLinkCatalogData.ServiceCost = item.ServiceCost;
        editInternalLinkCatalogData.ServiceCatalogItemName = item.EntityName;
        editInternalLinkCatalogData.ServiceCatalogDescription = item.EntityDescription;
        editInternalLinkCatalogData.IsCostAproximate = item.IsCostAproximate;
        editInternalLinkCatalogData.ExpectedDaysToComplete = item.ExpectedDaysToComplete;
        editInternalLinkCatalogData.ChargeModel = item.ChargeModel;
        editInternalLinkCatalogData.CanSuggestToUser = item.CanSuggestToUser;
        editInternalLinkCatalogData.CatalogItemOrder = item.CatalogItemOrder;
        editInternalLinkCatalogData.Color = item.Color;
        editInternalLinkCatalogData.ShowOnMobile = item.ShowOnMobile;
        editInternalLinkCatalogData.Image = item.ImageInfo;

        return editInternalLinkCatalogData;
    }


}
