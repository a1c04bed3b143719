/*
 * Lets a user enter a revision id and turns it into a download file path for one repository
 * resource at that revision. The constructor resolves the resource, branch name and module name
 * from the resource's folder id. GetDownloadFilePath hands them and Revision to
 * RepositoryHelper.DownloadResourceOfRevision under the current user. Beyond the required-field
 * attribute, this class adds no checks of its own.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class DownloadResourceOfRevisionContext : IDownloadContext, INotifyPropertyChanged
    {
        string moduleName;
        string branchName;
        RepositoryResource resource;
        string revisionId;
        
        /// <summary>
        /// Resolves branch and module the same way as the date-based context: the resource folder's
        /// parent is the branch, and its parent is the module.
        /// </summary>
        public DownloadResourceOfRevisionContext(string resourceFolderId)
        {
            TorveNor.Data.ORMapper.ORM<Folder> orm = new TorveNor.Data.ORMapper.ORM<Folder>();
            Folder resourceFolder = orm.Fetch(resourceFolderId, false, false);
            resource = resourceFolder.GetExtensionData<RepositoryResource>();
            Folder branchFolder = orm.Fetch(resourceFolder.EntityFolderID, false, false);
            branchName = branchFolder.EntityName;
            Folder moduleFolder = orm.Fetch(branchFolder.EntityFolderID, false, false);
            moduleName = moduleFolder.GetExtensionData<RepositoryModule>().ModuleName;
        }
        
        [PropertyClassification(new string[] { "Download Resource" }, "Revision", 1)]
        [RequiredProperty("Revision is Required Field")]
        public string Revision
        {
            get => revisionId;
            set
            {
                // Skips the change notification when the same revision id is set again.
                if (revisionId == value)
                {
                    return;
                }

                revisionId = value;
                OnPropertyChanged("Revision");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Uses whatever Revision holds at call time; the id is passed on unchecked.
        /// </summary>
        public string GetDownloadFilePath()
        {
            return RepositoryHelper.DownloadResourceOfRevision(UserContextHolder.GetCurrent(), moduleName, branchName, resource, Revision);
        }
    }
}
