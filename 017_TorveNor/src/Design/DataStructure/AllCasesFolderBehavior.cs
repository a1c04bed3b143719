/*
 * Defines the folder behavior for the root folder holding all cases. It keeps only management
 * actions, which are shown as secondary, and then navigation actions. The folder is hidden unless
 * CaseManagementSettings turns it on.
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
using TorveNor.ServiceLayer.Services.ContextData;
using System.Security.Principal;
using System.ServiceModel;

namespace TorveNor.Design.DataStructure
{
    public class AllCasesFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            //now do stock folder actions
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a.Category == BaseActionType.ACTION_CATEGORY_MANAGE));

            // Runs over a snapshot taken before navigation actions are added, so only the
            // management actions become Secondary.
            Array.ForEach(actions.ToArray(), a =>
            {
                a.DisplayType = ActionDisplayType.Secondary;
            });
            
            // base.GetFolderActions is called a second time here to pick the navigation actions
            // outside the management category.
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a is NavigateToFolderAction && a.Category != BaseActionType.ACTION_CATEGORY_MANAGE));

            return actions.ToArray();
        }

        public override bool IsVisible(Folder f)
        {
            // A null ShowRootCaseFolder counts as false, so the folder stays hidden until the
            // setting is explicitly true; when it is true, the base visibility rules still decide.
            if(!ModuleSettingsAccessor<CaseManagementSettings>.GetSettings().ShowRootCaseFolder.GetValueOrDefault())
            {
                return false;
            }
            return base.IsVisible(f);
        }
    }
}
