/*
 * Turns a catalog item that runs a single report into actions. GetServiceActions makes one preview
 * action for the stored report ID. Visible resolves the report's registration and checks the
 * current account's permission on the folder it sits in. GetEditActions opens an edit form filled
 * by GetReportData. EditReportCatalogItem, bound as the save callback, reloads the item by ItemID,
 * writes the report ID and the settings back, and saves.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers;

[Writable]
public class ReportServiceCatalogItemHandler : IServiceCatalogItemHandler
{
    /// <summary>
    /// The handler's only per-item state. After the parameterless constructor it is null:
    /// GetServiceActions then returns an empty array and Visible returns true.
    /// </summary>
    [WritableValue] private String reportId;

    public ReportServiceCatalogItemHandler() { }

    public ReportServiceCatalogItemHandler(string reportId)
    {
        this.reportId = reportId;
    }

    public string ReportId
    {
        get => this.reportId;
        set => this.reportId = value;
    }
    public BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item)
    {
        List<BaseActionType> actions = new List<BaseActionType>();

        // The action is built before the ID check but is only returned for a non-empty reportId. A
        // null or empty ID yields an empty array.
        var runReportAction =  new PreviewReportAction(this.reportId);
        runReportAction.Name= item.EntityName;
        // For an item named Sales, the description reads "Runs the Sales report".
        runReportAction.Description = string.Format("Runs the {0} report",item.EntityName);
        runReportAction.Category="";
        runReportAction.IsDefaultGridAction = true;

        if (!String.IsNullOrEmpty(this.reportId))
        {
             
            actions.Add(runReportAction);
        }

        return actions.ToArray();
    }

    public override string ToString()
    {
        return "ReportServiceCatalogItemHandler";
    }

    public BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item)
    {
        return new List<BaseActionType>()
        {
            new EditObjectAction(typeof(EditReportCatalogItemData),
                    "Edit",
                    "Edits a report service catalog item",
                    null,
                    "Edit ReportCatalogItem",
                    GetReportData(item),
                    EditReportCatalogItem)
            {
                RefreshScope = ActionRefreshScope.Self,
                OkActionName = "SAVE",
                CancelActionName = null
            }
        }.ToArray();
    }

    /// <summary>
    /// Visibility follows the folder the report is registered in, not the catalog item's own
    /// folder. The account needs all CanUse bits or all CanAdministrate bits there. A null ID, no
    /// registration, or any exception returns true.
    /// </summary>
    public bool Visible
    {
        get
        {
            if (this.reportId != null)
            {
                try
                {
                    ElementRegistration registration = ConfigurationStorageService.GetInternal(new SystemUserContext(), reportId);

                    if (registration != null)
                    {
                        // Both lookups run under a new SystemUserContext; the permission is
                        // computed for the current user context's account.
                        var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), registration.EntityFolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
                        var hasPermission = (permission & FolderPermission.CanUse) == FolderPermission.CanUse;
                        var isAdmin = (int)FolderPermission.CanAdministrate == ((int)FolderPermission.CanAdministrate & (int)permission);
                        return (hasPermission || isAdmin);
                    }
                }
                catch
                {
                    return true;
                }
            }

            return true;
        }
    }
     

    /// <summary>
    /// Casts item.Handler to this type, so an item with another handler throws
    /// InvalidCastException. The report ID comes from that handler.
    /// </summary>
    private EditReportCatalogItemData GetReportData(ServiceCatalogItem item)
    {
        EditReportCatalogItemData editReportCatalogItemData = new EditReportCatalogItemData(item.EntityFolderID);

        var reportHandler = (ReportServiceCatalogItemHandler) item.Handler;

        editReportCatalogItemData.IsEdit = true;
        editReportCatalogItemData.ReportID = reportHandler.ReportId;
        // ItemID travels through the form so EditReportCatalogItem can reload the same item.
        editReportCatalogItemData.ItemID = item.ServiceCatalogId;
        editReportCatalogItemData.ServiceCost = item.ServiceCost;
        editReportCatalogItemData.ServiceCatalogItemName = item.EntityName;
        editReportCatalogItemData.ServiceCatalogDescription = item.EntityDescription;
        editReportCatalogItemData.IsCostAproximate = item.IsCostAproximate;
        editReportCatalogItemData.ExpectedDaysToComplete = item.ExpectedDaysToComplete;
        editReportCatalogItemData.ChargeModel = item.ChargeModel;
        editReportCatalogItemData.CanSuggestToUser = item.CanSuggestToUser;
        editReportCatalogItemData.CatalogItemOrder = item.CatalogItemOrder;
        editReportCatalogItemData.Color = item.Color;
        editReportCatalogItemData.ShowOnMobile = item.ShowOnMobile;
        editReportCatalogItemData.Image = item.ImageInfo;


        return editReportCatalogItemData;  
    }
        
    /// <summary>
    /// Casts the incoming object back to EditReportCatalogItemData and applies it to a freshly
    /// loaded item. Each field read in GetReportData has its matching assignment here.
    /// </summary>
    private void EditReportCatalogItem(AbstractUserContext userContext, Object reportCatalogData)
    {
        EditReportCatalogItemData editReportCatalogItemData = (EditReportCatalogItemData) reportCatalogData;

        ServiceCatalogItem item = ServiceCatalogService.Instance.GetByID(userContext ,editReportCatalogItemData.ItemID);

        ReportServiceCatalogItemHandler reportHandler =  (ReportServiceCatalogItemHandler)item.Handler;

        reportHandler.ReportId = editReportCatalogItemData.ReportID;
            
        item.Handler = reportHandler;
        item.EntityName = editReportCatalogItemData.ServiceCatalogItemName;
        item.EntityDescription = editReportCatalogItemData.ServiceCatalogDescription;
        item.ServiceCost = editReportCatalogItemData.ServiceCost;
        item.ChargeModel = editReportCatalogItemData.ChargeModel;
        item.CanSuggestToUser = editReportCatalogItemData.CanSuggestToUser;
        item.ExpectedDaysToComplete = editReportCatalogItemData.ExpectedDaysToComplete;
        item.IsCostAproximate = editReportCatalogItemData.IsCostAproximate;
        item.CatalogItemOrder = editReportCatalogItemData.CatalogItemOrder;
        item.Color = editReportCatalogItemData.Color;
        item.ShowOnMobile = editReportCatalogItemData.ShowOnMobile;
        item.ImageInfo = editReportCatalogItemData.Image;
        // Save runs with the caller's userContext.
        ServiceCatalogService.Instance.Save(userContext ,item);

    }
}
