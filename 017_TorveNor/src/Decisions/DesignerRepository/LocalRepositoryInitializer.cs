/*
 * Implements IInitializable so that initialization makes sure a folder with id
 * LOCAL_REPOSITORY_FOLDER_ID exists, creating it as "Configuration Change Storage" with the
 * repositories folder behavior under the system user context.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
    public class LocalRepositoryInitializer : IInitializable
    {
        public void Initialize()
        {
            SystemUserContext uc = new SystemUserContext();
            // The existence check makes a repeated Initialize harmless, because a second run finds
            // the folder and creates nothing.
            if (!FolderService.Instance.Exists(uc, "LOCAL_REPOSITORY_FOLDER_ID"))
            {
                FolderService.Instance.CreateSubFolder(uc,
                    "LOCAL_REPOSITORY_FOLDER_ID",
                    "Configuration Change Storage",
                    typeof(RepositoriesFolderBehavior).FullName,
                    "FLOW MANAGEMENT FOLDER");
            }
        }
    }
}
