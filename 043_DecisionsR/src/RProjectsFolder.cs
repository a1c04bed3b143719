/*
 * Defines the root folder that holds R script projects. Initialize creates the folder under the
 * integrations folder when it does not yet exist, then registers RStepsFactory so the flow editor
 * can list scripts as steps. The folder's actions keep the proposed "Manage" entries and add a
 * prompt for a name. Each answer to that prompt becomes a subfolder with RProjectFolder behaviour.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.R
{
	public class RProjectsFolder : SystemFolderBehavior, IInitializable
	{
		/// <summary>
		/// RStepsFactory lists this folder's subfolders as the project nodes in the toolbox.
		/// </summary>
		public static readonly string R_FOLDER_ID = "R_FOLDER";

		public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			List<BaseActionType> newActions = new List<BaseActionType>();
			foreach (var action in proposedActions)
			{
				if (action.Category == "Manage")
				{
					newActions.Add(action);
				}
			}
			newActions.Add(new GetStringAction("Add Script Project", "", AddScriptProject, "Add Script Project", "Name", "", GetTextType.ShortText) { OkActionName = "SAVE", CancelActionName = null });
			return newActions.ToArray();
		}

		private void AddScriptProject(AbstractUserContext userContext, string entityID, string answer)
		{
			// entityID is the folder the action ran on, so the new project becomes its child.
			FolderService.Instance.CreateSubFolder(userContext, null, answer, typeof(RProjectFolder).FullName, entityID);
		}

		public void Initialize()
		{
			ORM<Folder> orm = new ORM<Folder>();
			if (!orm.Exists(R_FOLDER_ID))
				FolderService.Instance.CreateSubFolder(new SystemUserContext(), R_FOLDER_ID, "R Script Projects", typeof(RProjectsFolder).FullName, "INTEGRATIONS FOLDER");

			// The factory is registered on every initialization, whether or not the folder was
			// just created.
			FlowEditService.RegisterModuleBasedFlowStepFactory(new RStepsFactory());
		}
	}
}
