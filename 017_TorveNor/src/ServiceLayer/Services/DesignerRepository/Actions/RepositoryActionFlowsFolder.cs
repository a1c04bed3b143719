/*
 * Defines the behavior of a system folder that holds flows run in response to repository actions
 * such as project creation and check-in. The folder inherits its parent's permissions, can appear
 * among recent items, cannot be unset, lets any entity be removed and shows no view pages. Its
 * action list adds four flow-creation actions to the base actions, but only for portal
 * administrators or administrators, and its single report lists the folder's flows.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DesignerRepository.Actions
{
    public class RepositoryActionFlowsFolder : SystemFolderBehavior
    {
        public const string FOLDER_ID = "REPOSITORY ACTION FLOWS";
        public const string FOLDER_NAME = "Repository Action Flows";

        public const string FOLDER_DESCRIPTION = "Contains Flows run in response to Repository actions";

        public override FolderPermissionBehavior PermissionBehavior
        {
            get { return FolderPermissionBehavior.InheritPermissions; }
        }

        public override bool CanBeRecent
        {
            get { return true; }
        }

        /// <summary>
        /// Environment / Project 
        /// Called to determine if view/edit actions should be shown in the specified folder.
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="proposedActions"></param>
        /// <param name="types"></param>
        /// <returns></returns>
        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Starts from whatever the base behavior proposes, treating a null result as an empty
            // list so the additions below always have a list to append to.
            var actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0]);

            // Rights are read from the account of the current user context, so the same folder can
            // show different actions to different users.
            var userAccount = UserContextHolder.GetCurrent().GetAccount();

            // Either the portal administrator module right or administrator status is enough; any
            // other user gets only the base actions.
            if (userAccount.GetUserRights<Administration.PortalAdministratorModuleRight>() != null ||
                userAccount.IsAdministrator())
            {
                // Each create action stores the full type name of a flow behavior, which binds the
                // new flow to one repository event; Order 1 to 4 lists them as before and after
                // project creation, then before and after check-in.
                actions.Add(new ConfigurationStorage.CreateFlowAction()
                {
                    Name = "Create Before Project Creation Flow",
                    Category = "Flow",
                    Order = 1,
                    BaseName = "Before Project Creation Flow",
                    DisplayType = ActionDisplayType.Primary,
                    FlowBehaviourType = typeof(BeforeProjectCreationFlowBehavior).FullName
                });
                actions.Add(new ConfigurationStorage.CreateFlowAction()
                {
                    Name = "Create After Project Creation Flow",
                    Category = "Flow",
                    Order = 2,
                    BaseName = "After Project Creation Flow",
                    DisplayType = ActionDisplayType.Primary,
                    FlowBehaviourType = typeof(AfterProjectCreationFlowBehavior).FullName
                });

                actions.Add(new ConfigurationStorage.CreateFlowAction()
                {
                    Name = "Create Before Checkin Flow",
                    Category = "Flow",
                    Order = 3,
                    BaseName = "Before Checkin Flow",
                    DisplayType = ActionDisplayType.Primary,
                    FlowBehaviourType = typeof(BeforeCheckinFlowBehavior).FullName
                });

                actions.Add(new ConfigurationStorage.CreateFlowAction()
                {
                    Name = "Create After Checkin Flow",
                    Category = "Flow",
                    Order = 4,
                    BaseName = "After Checkin Flow",
                    DisplayType = ActionDisplayType.Primary,
                    FlowBehaviourType = typeof(AfterCheckinFlowBehavior).FullName
                });
            }


            return actions.ToArray();
        }

        public override DefaultFolderReport[] GetFolderReports(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            // Exactly one report, Flows at order 0, is offered for every folder of this kind; the
            // folder argument is not used.
            return new DefaultFolderReport[]{
                 new TorveNor.ServiceLayer.Services.Folder.DefaultFolderReport(){
                     Order= 0,
                     ReportId = "0aa128f5-7301-42a5-8c46-f01d5b3f31f5",
                     ReportName = "Flows"
                 }
            };
        }

        /// <summary>
        /// Environment / Project 
        /// Called to determine if a folder entity is allowed to be removed from this folder.
        /// </summary>
        /// <param name="folderEntity"></param>
        /// <returns></returns>
        public override bool CanRemoveEntity(TorveNor.ServiceLayer.AbstractFolderEntity folderEntity)
        {
            // Any entity may be removed, with no check of its type or state.
            return true;  
        }

        /// <summary>
        /// Returning false keeps this folder behavior from being unset.
        /// </summary>
        public override bool CanBeUnset()
        {
            return false;
        }

        /// <summary>
        /// An empty array means the folder offers no view pages.
        /// </summary>
        public override ViewPageData[] GetViewPages(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            return new ViewPageData[] { };
        }
    }

}
