/*
 * Adjusts the default folder behavior for task queue folders. It keeps only management and
 * navigation actions and shows them all as secondary. It offers no view pages and gives the folder
 * type the short name Task Queues.
 */
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.Assignments
{
    public class TaskQueuesFolderBehavior : DefaultFolderBehavior
    {

        public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>();
            // Keeps actions whose Category is exactly Manage, using a case-sensitive comparison,
            // plus any NavigateToFolderAction whatever its category.
            actions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a.Category == "Manage" || a is NavigateToFolderAction));
            // Sets DisplayType on the action objects themselves; the returned array holds those
            // same instances.
            Array.ForEach(actions.ToArray(), a => a.DisplayType = ActionDisplayType.Secondary);
            return actions.ToArray();
        }

        public override ViewPageData[] GetViewPages(TorveNor.ServiceLayer.Services.Folder.Folder folder)
        {
            List<ViewPageData> pageDataList = new List<ViewPageData>();

            return pageDataList.ToArray();
        }

        /// <summary>
        /// The short name of this folder type, used in end user text.
        /// </summary>
        public override string GetFolderShortTypeName(TorveNor.ServiceLayer.Services.Folder.Folder f)
        {
            return "Task Queues";
        }
    }
}
