/*
 * Collects a revision id for downloading a repository branch at that revision. The constructor
 * resolves the branch name from the branch folder and the module name from its parent folder.
 * GetDownloadFilePath passes module, branch and Revision with the current user context to
 * RepositoryHelper and returns the resulting path.
 */
using System.ComponentModel;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class DownloadBranchOfRevisionContext : IDownloadContext, INotifyPropertyChanged
    {
        private string moduleName;
        private string branchName;
        private string revisionId;

        public DownloadBranchOfRevisionContext(string branchFolderId)
        {
            // The branch folder is fetched first because its EntityFolderID locates the parent
            // module folder, whose RepositoryModule extension data holds the module name.
            ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderORM = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
            TorveNor.ServiceLayer.Services.Folder.Folder branchFolder = folderORM.Fetch(branchFolderId);
            this.branchName = branchFolder.EntityName;

            TorveNor.ServiceLayer.Services.Folder.Folder moduleFolder = folderORM.Fetch(branchFolder.EntityFolderID);
            this.moduleName = moduleFolder.GetExtensionData<RepositoryModule>().ModuleName;
        }

        [PropertyClassification(new[] { "Download Branch" }, "Revision", 1)]
        [RequiredProperty("Revision is Required Field")]
        public string Revision
        {
            get { return revisionId; }
            set
            {
                // Strings compare by value, so assigning the same id again raises no
                // PropertyChanged.
                if (revisionId == value)
                    return;

                revisionId = value;

                OnPropertyChanged(nameof(Revision));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string GetDownloadFilePath()
        {
            // Revision is passed exactly as entered; this class does not check that the id exists.
            return RepositoryHelper.DownloadResourcesOfRevision(UserContextHolder.GetCurrent(), moduleName, branchName, Revision);
        }
    }
}
