/*
 * Folder behavior for the event configuration folder. It labels the folder type "Event
 * Configuration" and narrows offered actions to the Manage category plus folder navigation.
 * Through CanBeUnset and CanBeSetByUser it reports that the behavior can neither be removed nor
 * assigned by a user.
 */
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public class EventConfigurationFolderBehavior : DesignerProjectFolder
    {
        public override string GetFolderShortTypeName(Folder.Folder f)
        {
            return "Event Configuration";
        }

        public override TorveNor.ServiceLayer.Actions.BaseActionType[] GetFolderActions(Folder.Folder folder, TorveNor.ServiceLayer.Actions.BaseActionType[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
        {
            return proposedActions.Where(a => a.Category == "Manage" ||
                a is NavigateToFolderAction).ToArray();
        }

        public override bool CanBeUnset()
        {
            return false;
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }
    }
}
