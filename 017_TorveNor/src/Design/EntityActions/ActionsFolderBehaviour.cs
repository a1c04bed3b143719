/*
 * Folder behaviour for a system folder. The folder inherits its permissions, can be listed as
 * recent and cannot be set by a user. GetFolderActions ignores the proposed actions and types it
 * receives and builds a new list. That list holds an entity-add action, a folder-extension add
 * action, a flow-execution-extension add action if any exist, and a navigation action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.Utilities;

namespace TorveNor.Design.EntityActions
{
    public class ActionsFolderBehaviour : SystemFolderBehavior
    {
        public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;

        public override bool CanBeRecent => true;

        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();
            var entityAddAction = EntitiesFolderBehavior.CreateEntityAddAction(folder);
            actions.Add(entityAddAction);
            
            var folderBehaviorAction = FolderBehaviorsFolderBehavior.CreateAddFolderExtentionAction(folder);
            actions.Add(folderBehaviorAction);
            
            // Finds the public types derived from AbstractFlowExecutionExtensionData. If the
            // result is null or empty, the flow-execution add action is left out.
            Type[] flowExecutionExtensions = TypeUtilities.FindAllPublicTypes(typeof(AbstractFlowExecutionExtensionData));

            if (flowExecutionExtensions != null && flowExecutionExtensions.Length >0)
            {
                 var feAction = FlowExecutionExtensionsFolderBehavior.CreateFlowExectutionAddAction(folder);
                 actions.Add(feAction);
            }
           
            // Added last and flagged as the default grid action. It navigates back to this same
            // folder by its FolderID.
            actions.Add(new NavigateToFolderAction("Goto Actions Folder","Goto Actions Folder",null,folder.FolderID)
            {
                IsDefaultGridAction = true
            });

            return actions.ToArray();
        }
    }
}
