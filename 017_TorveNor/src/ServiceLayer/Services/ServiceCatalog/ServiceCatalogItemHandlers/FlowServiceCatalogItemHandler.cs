/*
 * Turns a flow-backed catalog item into actions. GetServiceActions makes one run action from the
 * stored flow ID. Visible checks the current account's folder permission on the flow's
 * registration. GetEditActions opens an edit form. Editing is a round trip: GetFlowData copies the
 * item and handler settings into an EditFlowCatalogItemData when the action is built.
 * EditFlowCatalogItem is bound as the save callback; it reloads the item by that data's ItemID,
 * writes every field back and saves. A field added to one side of this round trip needs a matching
 * line on the other.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.Design.Form.FormHost;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers
{
    [Writable]
    public class FlowServiceCatalogItemHandler : IServiceCatalogItemHandler
    {
        /// <summary>
        /// The handler's only per-item state. The parameterless constructor leaves it null;
        /// GetServiceActions then returns no action and Visible returns true.
        /// </summary>
        [WritableValue] private String flowId;

        public FlowServiceCatalogItemHandler() { }

        public FlowServiceCatalogItemHandler(string flowId)
        {
            this.flowId = flowId;
        }

        public string FlowId
        {
            get => this.flowId;
            set => this.flowId = value;
        }

        /// <summary>
        /// Returns either an empty array or exactly one run action named after the item. Nothing is
        /// produced for a null or empty flowId.
        /// </summary>
        public BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            if(!String.IsNullOrEmpty(this.flowId))
            {
                var runFlowAction =  new RunFlowAction(this.flowId)
                 {
                     Name= item.EntityName, 
                     Description = "Runs the " + item.EntityName + " flow",
                     Category="", 
                     IsDefaultGridAction = true,
                 };

                // The registration check comes before loading. An ID with no registered flow still
                // gets the run action, but LoadFlowByID is skipped and RunInSidePanel keeps its
                // default.
                if (ElementRegistrationUtils.Exists(flowId, false))
                {
                    Flow flow = FlowEngine.LoadFlowByID(flowId, false);
                    // The host is resolved from the loaded flow together with the item's
                    // PublishFormHost. The action runs in the side panel only when that resolves
                    // to FormHostType.SidePanel.
                    runFlowAction.RunInSidePanel = FormHostType.SidePanel == FormHostHelper.GetForPublishedFlow(flow, item.PublishFormHost);
                }

                actions.Add(runFlowAction);
            }
             
            return actions.ToArray();
        }

        public override string ToString()
        {
            return "FlowServiceCatalogItemHandler";
        }

        /// <summary>
        /// GetFlowData runs here, while the action is built, so the form opens with the values the
        /// item has at this moment.
        /// </summary>
        public BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            return new List<BaseActionType>()
            {
                new EditObjectAction(typeof(EditFlowCatalogItemData),
                    "Edit",
                    "Edits a flow service catalog item",
                    null,
                    "Edit FlowCatalogItem",
                    GetFlowData(item),
                    this.EditFlowCatalogItem)
                {
                    RefreshScope = ActionRefreshScope.Self,
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
            }.ToArray();
        }

        /// <summary>
        /// Returns false only when three things hold: a registration for flowId is found, and the
        /// current account lacks all CanUse bits, and it lacks all CanAdministrate bits on that
        /// registration's folder. A null flowId, a missing registration or an exception in the
        /// lookups all return true.
        /// </summary>
        public bool Visible
        {
            get
            {
                if (this.flowId != null)
                {
                    try
                    {
                        // Both lookups run under a new SystemUserContext. The permission itself is
                        // computed for the account of the current user context.
                        var registration = ConfigurationStorageService.GetInternal(new SystemUserContext(), this.flowId);

                        if (registration != null)
                        {
                            var permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), registration.EntityFolderID, UserContextHolder.GetCurrent().GetAccount().AccountID);
                            // Each test needs every bit of its flag. An account holding
                            // CanAdministrate but not CanUse fails hasPermission, passes isAdmin,
                            // and sees the item.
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
        /// Casts item.Handler to this type, so an item carrying another handler throws
        /// InvalidCastException. The flow ID is read from that handler, not from this instance.
        /// </summary>
        private EditFlowCatalogItemData GetFlowData(ServiceCatalogItem item)
        {
            EditFlowCatalogItemData editFlowCatalogItemData = new EditFlowCatalogItemData(item.EntityFolderID);

            var flowHandler = (FlowServiceCatalogItemHandler) item.Handler;

            editFlowCatalogItemData.CreateFlow = false;
            editFlowCatalogItemData.IsEdit = true;
            editFlowCatalogItemData.FlowID = flowHandler.FlowId;
            editFlowCatalogItemData.PublishFormHostType = item.PublishFormHost;
            // EditFlowCatalogItem reloads the item by this ItemID, so it must come back from the
            // form unchanged.
            editFlowCatalogItemData.ItemID = item.ServiceCatalogId;
            editFlowCatalogItemData.ServiceCost = item.ServiceCost;
            editFlowCatalogItemData.ServiceCatalogItemName = item.EntityName;
            editFlowCatalogItemData.ServiceCatalogDescription = item.EntityDescription;
            editFlowCatalogItemData.IsCostAproximate = item.IsCostAproximate;
            editFlowCatalogItemData.ExpectedDaysToComplete = item.ExpectedDaysToComplete;
            editFlowCatalogItemData.ChargeModel = item.ChargeModel;
            editFlowCatalogItemData.CanSuggestToUser = item.CanSuggestToUser;
            editFlowCatalogItemData.CatalogItemOrder = item.CatalogItemOrder;
            editFlowCatalogItemData.Color = item.Color;
            editFlowCatalogItemData.ShowOnMobile = item.ShowOnMobile;
            editFlowCatalogItemData.CanRunOffline = item.CanRunOffline;
            editFlowCatalogItemData.Image = item.ImageInfo;

            return editFlowCatalogItemData;

           
        }

        /// <summary>
        /// Casts the incoming object back to EditFlowCatalogItemData. It then reloads the item by
        /// ItemID and changes the handler attached to that reloaded item, not the instance that
        /// built the edit action.
        /// </summary>
        private void EditFlowCatalogItem(AbstractUserContext userContext, Object flowCatalogData)
        {
            EditFlowCatalogItemData editFlowCatalogItemData = (EditFlowCatalogItemData) flowCatalogData;

            ServiceCatalogItem item = ServiceCatalogService.Instance.GetByID(userContext ,editFlowCatalogItemData.ItemID);

            FlowServiceCatalogItemHandler flowHandler =  (FlowServiceCatalogItemHandler)item.Handler;

            flowHandler.FlowId = editFlowCatalogItemData.FlowID;
            
            item.Handler = flowHandler;
            item.PublishFormHost = editFlowCatalogItemData.PublishFormHostType;
            item.EntityName = editFlowCatalogItemData.ServiceCatalogItemName;
            item.EntityDescription = editFlowCatalogItemData.ServiceCatalogDescription;
            item.ServiceCost = editFlowCatalogItemData.ServiceCost;
            item.ChargeModel = editFlowCatalogItemData.ChargeModel;
            item.CanSuggestToUser = editFlowCatalogItemData.CanSuggestToUser;
            item.ExpectedDaysToComplete = editFlowCatalogItemData.ExpectedDaysToComplete;
            item.IsCostAproximate = editFlowCatalogItemData.IsCostAproximate;
            item.CatalogItemOrder = editFlowCatalogItemData.CatalogItemOrder;
            item.Color = editFlowCatalogItemData.Color;
            item.ShowOnMobile = editFlowCatalogItemData.ShowOnMobile;
            item.CanRunOffline = editFlowCatalogItemData.CanRunOffline;
            item.ImageInfo = editFlowCatalogItemData.Image;
            // Save runs with the caller's userContext, not the SystemUserContext used in Visible.
            ServiceCatalogService.Instance.Save(userContext ,item);
            
            

            
        }
        
    }
}
