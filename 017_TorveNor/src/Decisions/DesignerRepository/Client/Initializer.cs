/*
 * Startup routine for the repository client. It creates the "Repository" folder, the "App Store
 * Settings" folder and the repository contact type if any of them is missing. It registers the
 * repository action factory and drops a settings table that is no longer used. Each step checks
 * for existing state first, so running it on every startup is harmless. It also offers
 * IsRepositoryFolder, a static test for whether a folder id lies in the repository tree.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Decisions.DesignerRepository;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.DesignerRepository;
using TorveNor;

namespace Decisions.DesignerRepository.Client
{
    class Initializer : IInitializable
    {
        /// <summary>
        /// The root folder is created before the action factories are registered. The obsolete
        /// table is removed last, after all repository setup is in place.
        /// </summary>
        public void Initialize()
        {
            AddRootFolder();
            AddRepositoryContactType();
            // The same factory type is registered twice: once as entity actions for every
            // AbstractFolderEntity, and once as a global action factory. Each registration gets
            // its own instance.
            TorveNor.ServiceLayer.Actions.EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(AbstractFolderEntity), new Actions.DesignerRepositoryActionFactory());
            TorveNor.ServiceLayer.Actions.GlobalActions.GetInstance().RegisterActionFactory(new Actions.DesignerRepositoryActionFactory());

            DeleteObsoleteSettings();
        }

        /// <summary>
        /// The contact type is looked up by its constant id and saved only when none exists.
        /// Because of this, an existing contact type keeps its current name and password flag
        /// across restarts.
        /// </summary>
        private void AddRepositoryContactType()
        {
            SystemUserContext context = new SystemUserContext();
            TorveNor.ServiceLayer.Services.Organization.OtherContactType type =
            TorveNor.ServiceLayer.Services.Organization.OtherContactTypeService.Instance.GetByID(new SystemUserContext(), ClientRepositoryConstants.REPOSITORY_CONTACT_TYPE_ID);
            if (type == null)
            {
                type = new TorveNor.ServiceLayer.Services.Organization.OtherContactType()
                    {
                        OtherContactTypeId = ClientRepositoryConstants.REPOSITORY_CONTACT_TYPE_ID,
                        EntityName = "Decisions Repository",
                        RequiresPassword = true
                    };
                TorveNor.ServiceLayer.Services.Organization.OtherContactTypeService.Instance.Save(context, type);
            }                    
        }

        /// <summary>
        /// Each folder is created only when no folder exists with its constant id. Both folders are
        /// created as subfolders under those fixed ids, and their behavior is set by the behavior
        /// class's full type name.
        /// </summary>
        private void AddRootFolder()
        {
            SystemUserContext context = new SystemUserContext();
            if (!FolderService.Instance.Exists(context, ClientRepositoryConstants.ROOT_FOLDER_ID))
            {
                FolderService.Instance.CreateSubFolder(context, ClientRepositoryConstants.ROOT_FOLDER_ID, "Repository", typeof(RepositoryFolderBehavior).FullName, "FLOW MANAGEMENT FOLDER"); // Hardcoding here because this cannot reference Submission.Main
            }

            if(!FolderService.Instance.Exists(context, ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID))
            {
                FolderService.Instance.CreateSubFolder(context, ClientRepositoryConstants.APPLICATION_STORAGE_DATA_FOLDER_ID, "App Store Settings", typeof(ApplicationStoresFolderBehavior).FullName, "SETTINGS_SYSTEM_FOLDER");
            }
        }

        /// <summary>
        /// A null id returns false. The method returns true for the root repository folder itself
        /// or for any folder that FolderParentXref reports as having the root as a parent. The
        /// equality test catches the root, which the parent check alone would not cover.
        /// </summary>
        internal static bool IsRepositoryFolder(string folderId)
        {
            if (folderId != null)
            {
                if (FolderParentXref.IsParent(ClientRepositoryConstants.ROOT_FOLDER_ID, folderId) || folderId == ClientRepositoryConstants.ROOT_FOLDER_ID)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The rows are deleted through the ORM before the table is dropped. Because the whole step
        /// is guarded by DoesTableExist, it does nothing once the table is gone.
        /// </summary>
        private void DeleteObsoleteSettings()
        {
            if (TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DoesTableExist(TorveNor.Data.ORMapper.DynamicORM.ConnectionString, "repository_settings"))
            {
                // Deleting old settings table
                TorveNor.Data.ORMapper.DeleteStatement statement = new TorveNor.Data.ORMapper.DeleteStatement() { TableName = "repository_settings" };
                TorveNor.Data.ORMapper.DynamicORM orm = new TorveNor.Data.ORMapper.DynamicORM();
                orm.RunUpdateQuery(statement);

                TorveNor.Data.ORMapper.DynamicORM.DatabaseDriver.DeleteTable(TorveNor.Data.ORMapper.DynamicORM.ConnectionString, "repository_settings");
            }
        }
    }
}
