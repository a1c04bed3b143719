/*
 * Turns a catalog item that points at a folder of reports into actions. The report folder ID is
 * the handler's only state. Visible checks the current account's CanUse or CanAdministrate
 * permission on that folder. GetEditActions opens an edit form filled by GetReportFromFolderData.
 * On save, EditReportFromFolderCatalogItem reloads the item by ItemID, writes the folder ID both
 * to the handler and to the item's own ReportFolderId, copies the other settings back, and saves.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

using System;
using System.Collections.Generic;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers
{
    public class ReportFromFolderServiceCatalogItemHandler : IServiceCatalogItemHandler
    {
        /// <summary>
        /// The folder ID is null after the parameterless constructor, and Visible then returns
        /// true.
        /// </summary>
        [WritableValue] private String reportFolderId;
        public ReportFromFolderServiceCatalogItemHandler() { }

        public ReportFromFolderServiceCatalogItemHandler(string reportFolderId)
        {
            this.reportFolderId = reportFolderId;
        }

        public string ReportFolderId
        {
            get => this.reportFolderId;
            set => this.reportFolderId = value;
        }
        public BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            return actions.ToArray();
        }

        public override string ToString()
        {
            return "ReportFromFolderServiceCatalogItemHandler";
        }

        /// <summary>
        /// GetReportFromFolderData runs while the action is built, so the form shows a snapshot of
        /// the item at this moment. EditReportFromFolderCatalogItem is bound as the save callback.
        /// </summary>
        public BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            return new List<BaseActionType>()
            {
                new EditObjectAction(typeof(EditReportCatalogItemData),
                    "Edit",
                    "Edits report from folder service catalog item",
                    null,
                    "Edit ReportFromFolderCatalogItem",
                    GetReportFromFolderData(item),
                    this.EditReportFromFolderCatalogItem)
                {
                    RefreshScope = ActionRefreshScope.Self,
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
            }.ToArray();
        }

        /// <summary>
        /// The folder ID is checked directly, with no registration lookup. The account needs all
        /// CanUse bits or all CanAdministrate bits on the folder. A null ID, or any exception
        /// during the lookup, returns true.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (this.reportFolderId != null)
                {
                    try
                    {
                        // The lookup runs under a new SystemUserContext, but the permission is
                        // computed for the account of the current user context.
                        var result = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), this.reportFolderId, UserContextHolder.GetCurrent().GetAccount().AccountID);
                        var hasPermission = (result & FolderPermission.CanUse) == FolderPermission.CanUse;
                        // For a permission holding CanAdministrate alone, hasPermission is false
                        // and isAdmin is true, so the item shows.
                        var isAdmin = (int)FolderPermission.CanAdministrate == ((int)FolderPermission.CanAdministrate & (int)result);
                        return (hasPermission || isAdmin);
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
        /// InvalidCastException. The folder ID is read from that handler, not from this instance.
        /// </summary>
        private EditReportFromFolderCatalogItemData GetReportFromFolderData(ServiceCatalogItem item)
        {
            EditReportFromFolderCatalogItemData editReportFromFolderCatalogItemData = new EditReportFromFolderCatalogItemData(item.EntityFolderID);

            var reportFromFolderHandler = (ReportFromFolderServiceCatalogItemHandler)item.Handler;

            editReportFromFolderCatalogItemData.IsEdit = true;
            editReportFromFolderCatalogItemData.ReportFolderID = reportFromFolderHandler.ReportFolderId;
            editReportFromFolderCatalogItemData.ItemID = item.ServiceCatalogId;
            editReportFromFolderCatalogItemData.ServiceCost = item.ServiceCost;
            editReportFromFolderCatalogItemData.ServiceCatalogItemName = item.EntityName;
            editReportFromFolderCatalogItemData.ServiceCatalogDescription = item.EntityDescription;
            editReportFromFolderCatalogItemData.IsCostAproximate = item.IsCostAproximate;
            editReportFromFolderCatalogItemData.ExpectedDaysToComplete = item.ExpectedDaysToComplete;
            editReportFromFolderCatalogItemData.ChargeModel = item.ChargeModel;
            editReportFromFolderCatalogItemData.CanSuggestToUser = item.CanSuggestToUser;
            editReportFromFolderCatalogItemData.CatalogItemOrder = item.CatalogItemOrder;
            editReportFromFolderCatalogItemData.Color = item.Color;
            editReportFromFolderCatalogItemData.ShowOnMobile = item.ShowOnMobile;
            editReportFromFolderCatalogItemData.Image = item.ImageInfo;

            return editReportFromFolderCatalogItemData;


        }

        /// <summary>
        /// Applies the saved form. The object is cast back to EditReportFromFolderCatalogItemData
        /// and the item is reloaded by ItemID, so the stored item is updated rather than the one
        /// the form was built from.
        /// </summary>
        private void EditReportFromFolderCatalogItem(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, Object reportFromFolderCatalogData)
        {
            EditReportFromFolderCatalogItemData editReportFromFolderCatalogItemData = (EditReportFromFolderCatalogItemData)reportFromFolderCatalogData;

            ServiceCatalogItem item = ServiceCatalogService.Instance.GetByID(userContext, editReportFromFolderCatalogItemData.ItemID);

            ReportFromFolderServiceCatalogItemHandler reportFromFolderHandler = (ReportFromFolderServiceCatalogItemHandler)item.Handler;

            reportFromFolderHandler.ReportFolderId = editReportFromFolderCatalogItemData.ReportFolderID;

            item.Handler = reportFromFolderHandler;
            item.EntityName = editReportFromFolderCatalogItemData.ServiceCatalogItemName;
            item.EntityDescription = editReportFromFolderCatalogItemData.ServiceCatalogDescription;
            item.ServiceCost = editReportFromFolderCatalogItemData.ServiceCost;
            item.ChargeModel = editReportFromFolderCatalogItemData.ChargeModel;
            item.CanSuggestToUser = editReportFromFolderCatalogItemData.CanSuggestToUser;
            item.ExpectedDaysToComplete = editReportFromFolderCatalogItemData.ExpectedDaysToComplete;
            item.IsCostAproximate = editReportFromFolderCatalogItemData.IsCostAproximate;
            item.CatalogItemOrder = editReportFromFolderCatalogItemData.CatalogItemOrder;
            item.Color = editReportFromFolderCatalogItemData.Color;
            // The folder ID is written to the item as well as to its handler, so both copies match
            // after the save.
            item.ReportFolderId = editReportFromFolderCatalogItemData.ReportFolderID;
            item.ShowOnMobile = editReportFromFolderCatalogItemData.ShowOnMobile;
            item.ImageInfo = editReportFromFolderCatalogItemData.Image;
            // Save runs with the caller's userContext, not the SystemUserContext used in Visible.
            ServiceCatalogService.Instance.Save(userContext, item);




        }
    }
}
