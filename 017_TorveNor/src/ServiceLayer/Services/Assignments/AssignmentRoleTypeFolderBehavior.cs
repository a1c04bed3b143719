/*
 * Configures the role types system folder. It trims the folder's proposed actions to permissions,
 * export, import and navigation, and it adds a primary action that creates a role type. That
 * action's form is a CreateAssignmentRoleType, and confirming it stores a new AssignmentRoleType
 * built from the form. The folder's view pages gain an Assignment Roles summary page.
 */
namespace TorveNor.ServiceLayer.Services.Assignments
{
    using Actions;
    using Actions.Common;
    using Data.ORMapper;
    using TorveNor.Design.Properties;
    using ServiceLayer.Services.Folder;
    using ServiceLayer.Utilities;
    using System.Collections.Generic;
    using System.Linq;
    using ServiceLayer.Services.ImportExport;
    using TorveNor;

    public class AssignmentRoleTypeFolderBehavior : SystemFolderBehavior
    {       
        /// <summary>
        /// Page identifier handed to the summary page in GetViewPages.
        /// </summary>
        private const string ASS_ROLES_SUMMARY_PAGE = "b6e1033c-d140-11e7-811b-34f64bb288a0";

        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The returned order follows the order of these steps: the permissions action first,
            // then export and import, the create action, and navigation last. Any other proposed
            // action is dropped.
            List<BaseActionType> list = new List<BaseActionType>(proposedActions.Where(action => action.Category == "Manage" && action.Name == "Manage Permissions"));
            list.AddRange(proposedActions.Where(s => s.Name == "Export" || s is ImportEntitiesAction));
            list.Add(new EditObjectAction(typeof(CreateAssignmentRoleType), "Create Assignment Role", "", "Create Assignment Role", this.GetCreateObject, this.SetCreateObject)
            {
                DisplayType = ActionDisplayType.Primary,
                OkActionName = "CREATE",
                CancelActionName = null
            });
            list.AddRange(proposedActions.Where(a => a is NavigateToFolderAction));
            return list.ToArray();
        }

        /// <summary>
        /// The accounts and groups are resolved before Store, so an unknown email or group name
        /// throws and leaves nothing stored.
        /// </summary>
        private void SetCreateObject(AbstractUserContext usercontext, object obj)
        {
            CreateAssignmentRoleType arType = (CreateAssignmentRoleType)obj;
            AssignmentRoleType role = new AssignmentRoleType();
            role.EntityName = arType.Name;
            
            role.AssignedAccounts = arType.GetAccounts();
            role.AssignedGroups = arType.GetGroups();

            new ORM<AssignmentRoleType>().Store(role);
        }

        private object GetCreateObject()
        {
            return new CreateAssignmentRoleType();
        }

        public override ViewPageData[] GetViewPages(Folder folder)
        {
            List<ViewPageData> pages = new List<ViewPageData>(base.GetViewPages(folder));

            // Appended after the base pages, with index 0 and both the Html and
            // HtmlWithSilverlight display types.
            pages.Add(new SilverlightPortalPage("Assignment Roles", 0, null, ASS_ROLES_SUMMARY_PAGE, new DisplayType[] { DisplayType.Html, DisplayType.HtmlWithSilverlight }));

            return pages.ToArray();
        }
    }
}
