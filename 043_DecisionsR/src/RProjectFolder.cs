/*
 * Gives a single R script project folder only the proposed actions in the "Manage" category, plus
 * an action that adds a new RScript entity inside that folder.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.R
{
	public class RProjectFolder : DefaultFolderBehavior, ISystemFolderBehavior
	{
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
			newActions.Add(new AddEntityAction(typeof(RScript), "Add Script", "", "Add R Script"));
			return newActions.ToArray();
		}
	}
}
