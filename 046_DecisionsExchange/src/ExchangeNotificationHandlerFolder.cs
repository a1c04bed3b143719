/*
 * Defines the system folder that holds flows started by Exchange server events. The folder
 * inherits permissions, can appear among recent items, shows a single Flows report and has no view
 * pages. Administrators also get actions to create an event handler or an event handler flow.
 * ExchangeWebServicesInit.Initialize creates this folder under FOLDER_ID at startup, so these
 * constants must stay in step with that call.
 */
using System.Collections.Generic;
using System.Linq;
using Decisions.Exchange;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.Exchange
{
    public class ExchangeNotificationHandlerFolder : SystemFolderBehavior
    {
        /// <summary>
        /// Initialize passes this ID to Exists before it creates the folder, so a different value
        /// would not find a folder already created under the old one.
        /// </summary>
        public const string FOLDER_ID = "EXCHANGE EVENT HANDLERS";
        public const string FOLDER_NAME = "Exchange Event Handlers";
        public const string FOLDER_DESCRIPTION = "Contains Flows run in response to Exchange server events";

        public override FolderPermissionBehavior PermissionBehavior
        {
            get
            {
                return FolderPermissionBehavior.InheritPermissions;
            }
        }
        public override bool CanBeRecent => true;

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {

            // The base actions come first. A null result from the base becomes an empty array, so
            // the list constructor never receives null.
            List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[]{} );

            Account account = UserContextHolder.GetCurrent().GetAccount();

            // Only portal administrators or account administrators get the two create actions;
            // everyone else sees only the base actions. The flow action sets FlowBehaviourType to
            // ExchangeNotificationFlowBehavior, the behavior whose search filter Initialize
            // registers.
            if (account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
            {
                 //ADD EVENT HANDLER
                actions.Add(new AddExchangeEventHandlerAction("Create Exchange Event Handler", "Map exchange events to a flow", "Events"));
                //ADD FLOW ACTION
                actions.Add(new CreateFlowAction()
                {
                    Name = "Create Exchange Event Handler Flow",
                    BaseName = "Exchange Event Flow",
                    FlowBehaviourType = typeof(ExchangeNotificationFlowBehavior).FullName,
                });
            }

            return actions.ToArray();
        }

        public override DefaultFolderReport[] GetFolderReports(Folder f)
        {
            return new[]
            {
                new DefaultFolderReport()
                {
                    Order = 0,
                    ReportId = "0aa128f5-7301-42a5-8c46-f01d5b3f31f5",
                    ReportName = "Flows",
                }
            };
        }
        public override bool CanRemoveEntity(AbstractFolderEntity folderEntity)
        {
            return true;
        }

        //System folder defaults

        public override bool CanBeUnset()
        {
            return false;
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            return new ViewPageData[] { };
        }
    }
}
