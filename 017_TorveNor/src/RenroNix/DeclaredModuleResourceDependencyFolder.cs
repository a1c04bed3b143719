/*
 * A folder behavior that strips every proposed action except navigation to a folder, and that
 * reports it cannot be set by the user.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace RenroNix
{
    public class DeclaredModuleResourceDependencyFolder : DefaultFolderBehavior
    {

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // Filters by runtime type, keeping the matching actions in their proposed order.
            return proposedActions.Where(a => a is NavigateToFolderAction).ToArray();
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }
    }
}
