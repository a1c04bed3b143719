/*
 * Defines the folder behavior for the case configuration folder, where case types are designed.
 * Visibility depends first on server type and instance type, then on whether the root user is in
 * the studio portal. The action list puts an optional "Define New Case Type" action first, then
 * the base management actions, all shown as secondary, and then the base navigation actions.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.DataStructure
{
    public class CaseConfigurationFolderBehavior : DefaultFolderBehavior
    {
        /// <summary>
        /// Hidden on repository servers and on development servers that run as a control instance;
        /// otherwise it is visible only in the studio portal.
        /// </summary>
        public override bool IsVisible(Folder f)
        {
            if (ServiceLayer.Settings.GetSettings().GetServerType() == ServerType.Repository)
                return false;
            if (ServiceLayer.Settings.GetSettings().GetServerType() == ServerType.Development && ServiceLayer.Settings.InstanceSettings.TypeOfInstance == InstanceType.Control)
                return false;
            return UserContextHolder.GetRootUserContext().StudioPortal;
        }
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // The define action is offered only in the studio portal and not under the Silverlight
            // display type; it opens a data-structure editor for CaseDataStructure.
            if (UserContextHolder.GetCurrent().StudioPortal && UserContextHolder.GetCurrent().DisplayType != DisplayType.Silverlight)
            {
                actions.Add(EditDataStructureAction.CreateAction("Define New Case Type", "Design a data structure and register it", null, null, typeof(CaseDataStructure).FullName));
            }

            //now do stock folder actions
            BaseActionType[] rawActions = base.GetFolderActions(folder, proposedActions, types);
            // The base list is fetched once and filtered twice, first for management actions here
            // and later for navigation actions.
            actions.AddRange(rawActions.Where(a => a.Category == BaseActionType.ACTION_CATEGORY_MANAGE));

            // Now, set the actions to Secondary.
            Array.ForEach(actions.ToArray(), a => 
            {
                // This also marks the define action Secondary, since it is already in the list.
                a.DisplayType = ActionDisplayType.Secondary;
            });

            //now do stock folder actions
            actions.AddRange(rawActions.Where(a => a is NavigateToFolderAction && a.Category != BaseActionType.ACTION_CATEGORY_MANAGE));

            return actions.ToArray();
        }
    }
}
