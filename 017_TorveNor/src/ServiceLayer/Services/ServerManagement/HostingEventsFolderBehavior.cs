/*
 * Supplies the action list for the hosting events folder, a designer project folder that holds
 * flows. It keeps the same three whitelisted groups of proposed actions as the hosting databases
 * folder. With edit permission it then adds ten Create Flow actions, a Before and an After for
 * each of five instance events: created, deleted, started, stopped and moved. Each of these
 * actions is built from one of the template ID constants. Users cannot assign this behavior, and
 * visibility follows HostingFolder.IsHostingVisible.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.ComponentModel;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;
using System;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public class HostingEventsFolderBehavior : DesignerProjectFolder
    {
        /// <summary>
        /// Template IDs passed to CreateFlowAction, one per event and phase; exactly one action
        /// below uses each constant.
        /// </summary>
        private const String BEFORE_INSTANCE_CREATED_TEMPLATED_ID = "fd553920-d506-11e3-9509-002713cdf0f6";
        private const String AFTER_INSTANCE_CREATED_TEMPLATED_ID = "b1d09477-d507-11e3-9509-002713cdf0f6";
        private const String BEFORE_INSTANCE_DELETED_TEMPLATED_ID = "40d42bcb-d508-11e3-9509-002713cdf0f6";
        private const String AFTER_INSTANCE_DELETED_TEMPLATED_ID = "0ab8ddaf-d5eb-11e3-9232-002713cdf0f6";
        private const String BEFORE_INSTANCE_MOVED_TEMPLATED_ID = "57c0510c-d5eb-11e3-9232-002713cdf0f6";
        private const String AFTER_INSTANCE_MOVED_TEMPLATED_ID = "7708211d-d5eb-11e3-9232-002713cdf0f6";
        private const String BEFORE_INSTANCE_STARTED_TEMPLATED_ID = "3c95da72-d5ec-11e3-9232-002713cdf0f6";
        private const String AFTER_INSTANCE_STARTED_TEMPLATED_ID = "61ba9b3d-d5ec-11e3-9232-002713cdf0f6";
        private const String BEFORE_INSTANCE_STOPPED_TEMPLATED_ID = "8e366f2b-d5ec-11e3-9232-002713cdf0f6";
        private const String AFTER_INSTANCE_STOPPED_TEMPLATED_ID = "ab83040f-d5ec-11e3-9232-002713cdf0f6";
               

        #region Implementation

        /// <summary>
        /// The three filter passes match the databases folder's, so shared actions come out in the
        /// same order in both folders.
        /// </summary>
        override public BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The lookup runs under a SystemUserContext and is made for the current account's ID.
            FolderPermission permission = FolderService.GetAccountEffectivePermissionInternal(new SystemUserContext(), folder.FolderID,
                UserContextHolder.GetCurrent().GetAccount().AccountID);


            List<BaseActionType> actions = new List<BaseActionType>();
            actions.AddRange(proposedActions.Where(a =>
                    a.Name == "Export" ||
                    a.GetType() == typeof(ImportExport.ImportEntitiesAction) ||
                    a.GetType() == typeof(SendPortalUrlAction)
            ));
            actions.AddRange(proposedActions.Where(a =>
                    a.Name == "Get Folder Url" || a.Name == "Make this My Home Page"
            ));
            actions.AddRange(proposedActions.Where(a =>
                    typeof(NavigateToFolderAction).IsAssignableFrom(a.GetType()) || a.Category == "Open"
            ));

            // The mask test requires every bit of CanEdit; without it, none of the ten Add Flow
            // actions is offered.
            if ((permission & FolderPermission.CanEdit) == FolderPermission.CanEdit)
            {
                // All ten actions share Category "Add Flow" and are grouped by SubCategory per
                // event. Order 0 for Before and 1 for After puts Before first within each event.
                actions.Add(new CreateFlowAction(BEFORE_INSTANCE_CREATED_TEMPLATED_ID) { Name = "Before", Category = "Add Flow", SubCategory = "Instance Created", DisplayType = ActionDisplayType.Primary, Order = 0 });
                actions.Add(new CreateFlowAction(AFTER_INSTANCE_CREATED_TEMPLATED_ID) { Name = "After", Category = "Add Flow", SubCategory = "Instance Created", DisplayType = ActionDisplayType.Primary, Order = 1 });
                actions.Add(new CreateFlowAction(BEFORE_INSTANCE_DELETED_TEMPLATED_ID) { Name = "Before", Category = "Add Flow", SubCategory = "Instance Deleted", DisplayType = ActionDisplayType.Primary, Order = 0 });
                actions.Add(new CreateFlowAction(AFTER_INSTANCE_DELETED_TEMPLATED_ID) { Name = "After", Category = "Add Flow", SubCategory = "Instance Deleted", DisplayType = ActionDisplayType.Primary, Order = 1 });
                actions.Add(new CreateFlowAction(BEFORE_INSTANCE_STARTED_TEMPLATED_ID) { Name = "Before", Category = "Add Flow", SubCategory = "Instance Started", DisplayType = ActionDisplayType.Primary, Order = 0 });
                actions.Add(new CreateFlowAction(AFTER_INSTANCE_STARTED_TEMPLATED_ID) { Name = "After", Category = "Add Flow", SubCategory = "Instance Started", DisplayType = ActionDisplayType.Primary, Order = 1 });
                actions.Add(new CreateFlowAction(BEFORE_INSTANCE_STOPPED_TEMPLATED_ID) { Name = "Before", Category = "Add Flow", SubCategory = "Instance Stopped", DisplayType = ActionDisplayType.Primary, Order = 0 });
                actions.Add(new CreateFlowAction(AFTER_INSTANCE_STOPPED_TEMPLATED_ID) { Name = "After", Category = "Add Flow", SubCategory = "Instance Stopped", DisplayType = ActionDisplayType.Primary, Order = 1 });
                actions.Add(new CreateFlowAction(BEFORE_INSTANCE_MOVED_TEMPLATED_ID) { Name = "Before", Category = "Add Flow", SubCategory = "Instance Moved", DisplayType = ActionDisplayType.Primary, Order = 0 });
                actions.Add(new CreateFlowAction(AFTER_INSTANCE_MOVED_TEMPLATED_ID) { Name = "After", Category = "Add Flow", SubCategory = "Instance Moved", DisplayType = ActionDisplayType.Primary, Order = 1 });
            
            }
            return actions.ToArray();
        }

        /// <summary>
        /// False keeps this behavior from being offered as a user choice for a folder.
        /// </summary>
        public override bool CanBeSetByUser()
        {
            return false;
        }


        /// <summary>
        /// The folder argument is ignored; only HostingFolder.IsHostingVisible decides.
        /// </summary>
        public override bool IsVisible(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return HostingFolder.IsHostingVisible();
        }

      #endregion Implementation
    }
}
