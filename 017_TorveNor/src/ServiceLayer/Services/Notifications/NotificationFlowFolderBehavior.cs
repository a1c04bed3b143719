/*
 * Folder behavior for notification flow folders that ignores the base and proposed actions. It
 * always offers exactly two primary actions that create a flow in the folder, one for processing
 * and one for sending notifications, each tied to its own fixed identifier. Users can't assign
 * this behavior themselves.
 */
using System.Collections.Generic;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    public class NotificationFlowFolderBehavior : DesignerProjectFolder
    {

        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return new List<BaseActionType>()
            {
                new CreateNotificationFlowAction(folder.FolderID, "da9bb1b1-a510-48f8-af78-d59e3e25422e")
                {
                    Name = "Add Processing Flow",
                    DisplayType = ActionDisplayType.Primary,
                },
                new CreateNotificationFlowAction(folder.FolderID, "f2aaf70b-fc1b-4021-946b-b32879863a7e")
                {
                    Name = "Add Sending Flow",
                    DisplayType = ActionDisplayType.Primary,
                }
            }.ToArray();
        }

        public override bool CanBeSetByUser()
        {
            return false;
        }
    }
}
