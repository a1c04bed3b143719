/*
 * Limits a folder's actions to the proposed NavigateToFolderAction entries and drops every other
 * action it would otherwise offer.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace TorveNor.Design.ToolboxFilter
{
    public class ToolboxCustomizationFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return proposedActions.Where(a => a is NavigateToFolderAction).ToArray();
        }
    }
}
