/*
 * Makes sure the repository storage folder exists at startup. Under a system user context it looks
 * the folder up by its fixed id and creates it only when it is missing, so running this again
 * never makes a second folder.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository
{
    class Initializer : TorveNor.ServiceLayer.IInitializable
    {
        public void Initialize()
        {
            var systemUserContext = new SystemUserContext();

            if (!FolderService.Instance.Exists(systemUserContext, "LOCAL_REPOSITORY_FOLDER_ID"))
            {
                FolderService.Instance.CreateSubFolder(systemUserContext, "LOCAL_REPOSITORY_FOLDER_ID", "Configuration Change Storage", typeof(RepositoriesFolderBehavior).FullName, "FLOW MANAGEMENT FOLDER");
            }
        }
    }
}
