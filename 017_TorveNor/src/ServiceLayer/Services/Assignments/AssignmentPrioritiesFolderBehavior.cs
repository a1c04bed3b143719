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
                // a priority is no folder entity: its name is asked, and it is added after the others
                new GetStringAction("Create Assignment Priority", "Creates Assignment Priority", (context, id, name) => AssignmentService.Instance.AddPriority(context, name, AssignmentService.Instance.GetAllPriorities(context).Length), "Assignment Priority", "Name")
                { DisplayType = ActionDisplayType.Primary }
            }.ToArray();
        }
    }
}
