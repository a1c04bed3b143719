/*
 * Ensures the folders, root node entry, groups and permissions that the designer repository uses
 * exist, then removes an old settings table. The root folder is created under the flow management
 * folder or moved back there. A root node row is stored for it, and admin and user groups are
 * created when missing and granted folder rights. Creation steps check for existing data first, so
 * repeated runs do not duplicate folders, root node rows or groups. The admin grants run on every
 * call.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Groups;
using TorveNor.ServiceLayer.Services.RootNodes;
using TorveNor.ServiceLayer.Utilities;
using System.Linq;

namespace Decisions.DesignerRepository
{
    internal class Initializer : IInitializable
    {
        public void Initialize()
        {
            SystemUserContext systemUser = new SystemUserContext();

            if (!FolderService.Instance.Exists(systemUser, ServiceRepositoryConstants.ROOT_FOLDER_ID))
                FolderService.Instance.CreateSubFolder(
                    systemUser,
                    ServiceRepositoryConstants.ROOT_FOLDER_ID,
                    "Designer Repository",
                    typeof(RepositoriesFolderBehavior).FullName,
                    "FLOW MANAGEMENT FOLDER");
            else
            {
                // An existing root folder that sits under another parent is moved under the flow
                // management folder instead of being recreated.
                Folder existingFolder = FolderService.Instance.GetByID(systemUser, ServiceRepositoryConstants.ROOT_FOLDER_ID);
                if (existingFolder.EntityFolderID != "FLOW MANAGEMENT FOLDER")
                    FolderService.Instance.MoveToFolder(
                        systemUser,
                        typeof(Folder).FullName,
                        existingFolder.FolderID,
                        "FLOW MANAGEMENT FOLDER");
            }

            var orm = new ORM<RootNodeFolder>();
            // Looks for a root_node_folder row whose folder_id matches the root folder ID, using
            // the key converter on the comparison. A row is stored only when none is found,
            // placing the repository below the normal root folders at index 4.
            if (!orm.Fetch(
                    new SimpleSelectStatement("root_node_folder",
                    // WHERE
                        new AndWhereSet(
                            new FieldWhereCondition("folder_id", QueryMatchType.Equals, ServiceRepositoryConstants.ROOT_FOLDER_ID) { FieldConverter = new KeyFieldConverter() })),
                    false,
                    false)
                .Any())
                orm.Store(new RootNodeFolder()
                {
                    FolderID = ServiceRepositoryConstants.ROOT_FOLDER_ID,
                    IsEnabled = true,
                    EntityName = "Designer Repository",
                    EntityFolderID = TorveNor.ServiceLayer.Constants.ROOT_NODE_FOLDER_ID,
                    FolderIndex = 4,
                    FolderPosition = TorveNor.ServiceLayer.Services.RootNodes.FolderPosition.BelowNormalRootFolders,

                });

            // Create the Admin group
            if (!GroupService.ExistsByName(new SystemUserContext(), ServiceRepositoryConstants.REPOSITORY_ADMIN_NAME))
            {
                // The group gets a fixed ID so that the permission grant below can refer to it,
                // whether the group was created here or already existed by name.
                Group adminGroup = new Group();
                adminGroup.GroupId = ServiceRepositoryConstants.REPOSITORY_ADMIN_ID;
                adminGroup.EntityName = ServiceRepositoryConstants.REPOSITORY_ADMIN_NAME;
                adminGroup.EntityFolderID = "GROUPS FOLDER";
                adminGroup.Store();
            }
            // Have to set permissions such that admins can still administer the root folder
            FolderService.Instance.AddGroupPermission(new SystemUserContext(), ServiceRepositoryConstants.ROOT_FOLDER_ID, ServiceRepositoryConstants.REPOSITORY_ADMIN_ID, permissionType: FolderPermission.CanAdministrate);

            // A second folder, typed as a designer project folder with a fixed ID, is created
            // under the components folder when absent, and the admin group is then given view
            // rights on it.
            if (!FolderService.Instance.Exists(systemUser, "2a705a62-36df-11e5-bf20-d850e6bbcdbe"))
                FolderService.Instance.CreateSubFolder(
                    systemUser,
                    "2a705a62-36df-11e5-bf20-d850e6bbcdbe",
                    "Designer Repository",
                    typeof(DesignerProjectFolder).FullName,
                    "COMPONENTS FOLDER");

            FolderService.Instance.AddGroupPermission(new SystemUserContext(), "2a705a62-36df-11e5-bf20-d850e6bbcdbe", ServiceRepositoryConstants.REPOSITORY_ADMIN_ID, permissionType: FolderPermission.CanView);

            if (!GroupService.ExistsByName(new SystemUserContext(), ServiceRepositoryConstants.REPOSITORY_USERS_NAME))
            {
                Group userGroup = new Group();
                userGroup.GroupId = ServiceRepositoryConstants.REPOSITORY_USERS_ID;
                userGroup.EntityName = ServiceRepositoryConstants.REPOSITORY_USERS_NAME;
                userGroup.EntityFolderID = "GROUPS FOLDER";
                userGroup.Store();

                // Unlike the admin grant, this grant on the root folder runs only in the call that
                // creates the user group.
                FolderService.Instance.AddGroupPermission(new SystemUserContext(), ServiceRepositoryConstants.ROOT_FOLDER_ID, ServiceRepositoryConstants.REPOSITORY_USERS_ID, TorveNor.ServiceLayer.Services.Folder.FolderPermission.AllButAdmin & TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanAdministrate);
            }

            DeleteObsoleteSettings();
        }

        /// <summary>
        /// When repository_settings exists, all its rows are removed by a delete statement with no
        /// condition, and then the table itself is dropped. When it does not exist, nothing runs.
        /// </summary>
        private void DeleteObsoleteSettings()
        {
            if (DynamicORM.DatabaseDriver.DoesTableExistInSchema(DynamicORM.ConnectionString, "repository_settings", ""))
            {
                var dele = new DeleteStatement();
                dele.TableName = "repository_settings";

                new DynamicORM().RunUpdateQuery(dele);

                DynamicORM.DatabaseDriver.DeleteTable(DynamicORM.ConnectionString, "repository_settings");
            }
        }
    }
}
