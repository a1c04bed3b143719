/*
 * Customizes the system folder that holds platform servers: which actions it offers, which default
 * report it shows and which entities it accepts. Its register action edits a new server object and
 * hands it to SaveServer, which stamps the portal base URL on the server before storing it.
 */
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;
using System.Collections.Generic;


namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// Behavior for the servers folder
    /// </summary>
    public class ServersFolderBehavior : SystemFolderBehavior
	{
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Keeps only the Manage and Open actions from the base behavior; a null result from
            // the base counts as no actions.
            List<BaseActionType> actions = new List<BaseActionType>(
                    (base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[] { })
                    .Where(a => (a.Category == "Manage" || a.Category == "Open")).ToArray());

            var addServerAction = new EditObjectAction(typeof(PlatformServer),
                            "Create Platform Server", "Registers new platform server",
                            null, "Register Platform Server ", new PlatformServer(), SaveServer)
            {
                DisplayType = ActionDisplayType.Primary,
                AllowGroupActions = false,
                OkActionName = "REGISTER",
                CancelActionName = null
            };

            actions.Add(addServerAction);
            // Folder navigation actions from the proposed list are added after the register
            // action.
            actions.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));

            return actions.ToArray();
        }
        
        public void SaveServer(AbstractUserContext userContext, object newServer)
        {
            PlatformServer server = (PlatformServer) newServer;
            // A registered server always gets this server's configured portal base URL, replacing
            // any value entered in the form.
            server.BaseUrlToPortal = Settings.GetSettings().PortalBaseUrl;
            (new DynamicORM()).Store(server);
        }


		/// <summary>
        /// Get the default reports of the folder
        /// </summary>
        public override DefaultFolderReport[] GetFolderReports(Folder.Folder f)
		{
            return (new DefaultFolderReport[] { 
                new DefaultFolderReport() {
                    // The single default report, shown first.
                    Order = 0,
                    ReportId = "22056494-87a4-4e8f-bbf4-e8cdc17855ec",
                    ReportName = "Servers"
                }
            });
		}
		public override bool CanAddEntity(AbstractFolderEntity folderEntity)
		{
			// Only access rights and history folders may be added to this folder.
			return (folderEntity is AbstractFolderAccessRight || folderEntity.IsHistoryFolder());
		}
	}
}
