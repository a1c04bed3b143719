/*
 * Replaces the usual folder delete with one meant for aliases. It takes the actions the default
 * behavior returns and removes the one named "Delete Folder". It then appends a "Delete Folder
 * Alias" yes/no action, which asks for confirmation, calls FolderService.Delete, and refreshes the
 * tree and the owning folder.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities.Service;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Folder
{
	public class AliasFolderBehavior : DefaultFolderBehavior
	{
		public override BaseActionType[] GetFolderActions(Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			List<BaseActionType> list = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types));

			// Only the first match by exact name is removed. The alias delete is appended whether
			// or not a match was found.
			BaseActionType deleteAction = list.FirstOrDefault((s) => s.Name == "Delete Folder");

			if (deleteAction != null)
				list.Remove(deleteAction);

			list.Add(GetDeleteAction(folder));

			return list.ToArray();
		}

		public BaseActionType GetDeleteAction(Folder folder)
		{
			BaseActionType deleteAction = new YesNoAction("Delete Folder Alias", "Deletes Folder Alias", "Manage",
				new InvokeServiceMethod(FolderService.Instance.Delete), "Delete Folder Alias",
				"Are you sure you want to delete this alias folder?")
			{
				RefreshScope = ActionRefreshScope.TreeAndOwningFolder
			};
			// The unique name combines the folder id, the Folder type name, and the action's name,
			// category and subcategory, which ties this action to this folder.
			deleteAction.ActionUniqueName = ActionIdentifierHelper.MakeEntityActionUniqueName(folder.FolderID, typeof(Folder).FullName, deleteAction.Name, deleteAction.Category, deleteAction.SubCategory);
			return deleteAction;
		}
	}
}
