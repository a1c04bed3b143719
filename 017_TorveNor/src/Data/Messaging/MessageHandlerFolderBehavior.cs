/*
 * Marks a folder for message handler registrations that users cannot assign themselves. Its action
 * list is replaced by a primary "Add Message Handler" action that creates a
 * MessageQueueFlowRegistration. After it come only the proposed folder navigation actions; every
 * other proposed action is dropped.
 */
using System.Linq;

using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;

using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Data.Messaging
{
    public class MessageHandlerFolderBehavior : DesignerProjectFolder
    {
        public override bool CanBeSetByUser()
        {
            return false;
        }

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return new BaseActionType[] { 
                new AddEntityAction(typeof(MessageQueueFlowRegistration), "Add Message Handler", null, "Add Message Handler"){ DisplayType = ActionDisplayType.Primary }
            }
            .Concat(proposedActions.Where(a => a is NavigateToFolderAction))
            .ToArray();
        }

    }
}
