/*
 * Decides what a Task Queue folder offers: its actions, its extension data type, extra view data
 * and view pages. GetFolderActions keeps only navigation from the base actions. It adds management
 * and edit actions for Studio-portal administrators, and an ad-hoc task action when the folder's
 * TaskQueueFolderExtension allows it. SaveTaskQueue persists edits made through the edit action,
 * and GetViewPages appends a dashboard page with one fixed ID.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using TorveNor.Data.ORMapper;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Common;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.ServiceLayer.Services.Folder;
    using TorveNor.ServiceLayer.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class TaskQueueFolderBehavior : DefaultFolderBehavior
    {

        /// <summary>
        /// Used as both the view page ID and the configuration storage ID of the dashboard page
        /// added in GetViewPages.
        /// </summary>
        const string TASK_QUEUE_DASHBOARD_PAGE_ID = "5bca0acc-254e-485e-b7c1-020ca2fe9759";

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            List<BaseActionType> outputActions = new List<BaseActionType>();

            // Every user keeps only the NavigateToFolderAction entries from the base list; other
            // base actions are dropped unless the block below adds them back.
            outputActions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a is NavigateToFolderAction));

            // Management actions need both the Studio portal and CanAdministrate permission on
            // this folder; otherwise the result holds only navigation and, when allowed, the
            // ad-hoc task action.
            if (UserContextHolder.GetCurrent().StudioPortal && FolderService.Instance.VerifyIHavePermissionToFolder(UserContextHolder.GetCurrent(), folder.FolderID, FolderPermission.CanAdministrate))
            {
                outputActions.AddRange(base.GetFolderActions(folder, proposedActions, types).Where(a => a.Category == "Manage"));

                // Re-adjust "Add Flow as Action" to be under configure task queue
                BaseActionType addFloweAction = outputActions.FirstOrDefault(a => a.Name == "Add Flow As Action");
                // The action is moved only when present in the Manage set; clearing its
                // sub-category puts it directly under Configure Task Queue.
                if (addFloweAction != null)
                {
                    addFloweAction.Category = "Configure Task Queue";
                    addFloweAction.SubCategory = null;
                    addFloweAction.DisplayType = ActionDisplayType.Secondary;
                }


                // Edits the folder's current ExtensionData as a TaskQueueFolderExtension; on save
                // SaveTaskQueue stores it and the owning folder is refreshed.
                outputActions.Add(new EditObjectAction(typeof(TaskQueueFolderExtension), "Edit Task Queue", null, "Configure Task Queue", "Edit Task Queue", folder.ExtensionData, SaveTaskQueue) { RefreshScope = ActionRefreshScope.OwningFolder, DisplayType = ActionDisplayType.Secondary });
            }

            // A null extension or one of another type adds nothing here.
            if (folder.ExtensionData != null && folder.ExtensionData is TaskQueueFolderExtension && (folder.ExtensionData as TaskQueueFolderExtension).AllowAdhocTasks)
            {
                // Runs the flow with the fixed ID, passing this folder's ID and the extension's
                // GroupName as the FolderId and GroupName inputs.
                outputActions.Add(
            new RunFlowWithDataAction("Add Task In Task Queue",
                                            null,
                                            null,
                                            "2923f2c1-656f-11e6-a92c-a434d9a1cdb7",
                                            new DataPair[] { new DataPair("FolderId", folder.FolderID), new DataPair("GroupName", (folder.ExtensionData as TaskQueueFolderExtension).GroupName) },
                                            false

                  ));
            }

            return outputActions.ToArray();
        }

        /// <summary>
        /// Any object that is not a TaskQueueFolderExtension is ignored without error.
        /// </summary>
        private void SaveTaskQueue(AbstractUserContext usercontext, object obj)
        {
            if (obj is TaskQueueFolderExtension)
                (obj as TaskQueueFolderExtension).Store();
        }

        public override Type GetFolderExtensionDataType()
        {
            return typeof(TaskQueueFolderExtension);
        }

        public override string GetFolderShortTypeName(Folder f)
        {
            return "Task Queue";
        }

        public override DataPair[] GetAdditionalFolderViewData(Folder folder)
        {
            List<DataPair> result = new List<DataPair>();

            // A null base result is treated as empty so the GroupName pair can still be added.
            result.AddRange(base.GetAdditionalFolderViewData(folder) ?? new DataPair[0]);

            if (folder.ExtensionData != null && folder.ExtensionData is TaskQueueFolderExtension)
            {
                result.Add(new DataPair("GroupName", (folder.ExtensionData as TaskQueueFolderExtension).GroupName));
            }

            return result.ToArray();
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> result = new List<ViewPageData>();
            result.AddRange(base.GetViewPages(folder));

            SilverlightPortalPage page = new SilverlightPortalPage();

            // For a folder named Support this gives Support Dashboard.
            page.ViewPageName = string.Format("{0} Dashboard", folder.EntityName);
            page.ViewPageID = TASK_QUEUE_DASHBOARD_PAGE_ID;
            page.ConfigurationStorageID = TASK_QUEUE_DASHBOARD_PAGE_ID;
            page.Order = 0;
            page.DisplayType = new DisplayType[] { DisplayType.Silverlight, DisplayType.Html, DisplayType.HtmlWithSilverlight, DisplayType.HtmlMobile, DisplayType.HtmlTablet };

            result.Add(page);

            return result.ToArray();
        }
    }
}
