using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    /// <summary>
    /// System folder of the assignment priorities; it offers creating a priority.
    /// </summary>
    public class AssignmentPrioritiesFolderBehavior : SystemFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            return new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types) ?? new BaseActionType[0])
            {
                new AddEntityAction(typeof(AssignmentPriority), "Create Assignment Priority", "Creates Assignment Priority", "Assignment Priority")
                { DisplayType = ActionDisplayType.Primary }
            }.ToArray();
        }
    }
}
