/*
 * Folder behavior that keeps only the folder-navigation actions from the proposed list. It adds an
 * edit action only when LookAndFeelHelper allows the current user to edit.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Utilities
{
	public class EntityIdsFolderBehavior : SystemFolderBehavior
	{
		public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			BaseActionType[] actions = proposedActions.Where(a => a is NavigateToFolderAction).ToArray();
			if (LookAndFeelHelper.IsUserAllowedToEdit())
			{
				return actions.Add(LookAndFeelHelper.GetEditAction(folder));
			}
			return actions;
		}
	}
}
