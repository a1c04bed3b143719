/*
 * Collects a date for downloading a repository branch as it stood at that date. The module and
 * branch are resolved once from the branch folder id. GetDownloadFilePath hands module, branch and
 * Date to RepositoryHelper and returns the path it produces.
 */
using System;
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
    public class DownloadBranchOfDateContext:IDownloadContext,INotifyPropertyChanged
    {
        private string moduleName;
        private string branchName;
        private DateTime date;

        public DownloadBranchOfDateContext(string branchFolderId)
        {
            // Two fetches are made. The branch folder gives the branch name, and its parent folder
            // gives the module name through its RepositoryModule extension data.
            ORM<TorveNor.ServiceLayer.Services.Folder.Folder> folderORM = new ORM<TorveNor.ServiceLayer.Services.Folder.Folder>();
            TorveNor.ServiceLayer.Services.Folder.Folder branchFolder = folderORM.Fetch(branchFolderId);
            this.branchName = branchFolder.EntityName;

            TorveNor.ServiceLayer.Services.Folder.Folder moduleFolder = folderORM.Fetch(branchFolder.EntityFolderID);
            this.moduleName = moduleFolder.GetExtensionData<RepositoryModule>().ModuleName;
        }

        [PropertyClassification(new []{"Download Branch"}, "Date", 1)]
        [RequiredProperty("Date is Required Field")]
        public DateTime Date
        {
            get { return date; }
            set
            {
                // DateTime is a value type, so an unset Date is DateTime.MinValue, and assigning
                // the same value again raises no PropertyChanged.
                if (date == value)
                    return;

                date = value;

                OnPropertyChanged(nameof(Date));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string GetDownloadFilePath()
        {
            // The current user context is passed along with module, branch and the chosen date.
            return RepositoryHelper.DownloadResourcesOfDate(UserContextHolder.GetCurrent(), moduleName, branchName, Date);
        }
    }
}
