/*
 * Provides the module download context objects built by the actions service, whose annotated
 * properties make up a "Download Project" form. The base class reads the module name from the
 * module folder and holds the selected branch, which defaults to "Trunk". It also loads the
 * module's branch list lazily for the dropdown. The subclasses add a revision or a date and turn
 * the selections into a download file path through RepositoryHelper.
 */
using System;
using System.ComponentModel;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.DesignerRepository.Actions
{
	[ValidationRules]
	public class ModuleBaseContext : INotifyPropertyChanged
	{
        /// <summary>
        /// Set only by the folder constructor and left null by the parameterless one.
        /// </summary>
        protected string moduleName;
        private string[] branches;

        /// <summary>
        /// Starts as "Trunk" so a branch is preselected before the user picks one.
        /// </summary>
        private string _branchNameName = "Trunk";
        [PropertyClassification(new string[] { "Download Project" }, "Branch", 0)]
        [SelectStringEditor("Branches", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("Branch is Required Field")]
        public virtual string BranchName
        {
            get
            {
                return _branchNameName;
            }
            set
            {
                if (_branchNameName != value)
                {
                    _branchNameName = value;
                    // The event is raised only when the value actually changes, so setting the
                    // same branch again notifies no one.
                    this.OnPropertyChanged("BranchName");
                }
            }
        }

        /// <summary>
        /// Feeds the "Branches" options named by BranchName's SelectStringEditor.
        /// </summary>
        [PropertyHidden(true)]
        public string[] Branches
        {
            get
            {
                // The list is fetched for ModuleName whenever IsEmpty reports the cache empty, so
                // an empty result is fetched again on the next read.
                if (branches.IsEmpty())
                {
                    branches = BaseDesignerRepositoryService.Instance.GetBranches(UserContextHolder.GetCurrent(), ModuleName);
                }
                return branches;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is checked for null first, so raising a change with no subscribers does
        /// nothing.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public ModuleBaseContext() { }

        public ModuleBaseContext(string moduleFolderId)
        {
            ORM<Folder> ormFolder = new ORM<Folder>();
            Folder moduleFolder = ormFolder.Fetch(moduleFolderId, false);
            // The folder must carry RepositoryModule extension data, since ModuleName is read from
            // it here.
            moduleName = moduleFolder.GetExtensionData<RepositoryModule>().ModuleName;
        }

        [PropertyHidden]
        public string ModuleName
        {
            get { return moduleName; }
        }
    }

    public class DownloadModuleContext : ModuleBaseContext, IDownloadContext
    {
        public DownloadModuleContext(string moduleFolderId) : base(moduleFolderId) {}

        /// <summary>
        /// Downloads the module's resources for the selected branch; the method is virtual so
        /// subclasses can change the download.
        /// </summary>
        public virtual string GetDownloadFilePath()
        {
            return RepositoryHelper.DownloadResources(UserContextHolder.GetCurrent(), ModuleName, BranchName);
        }
    }
    [ValidationRules]
    public class ModuleOfRevisionContext : ModuleBaseContext, IDownloadContext
    {
        private string revisionId;
        public ModuleOfRevisionContext(string moduleFolderId) : base(moduleFolderId) { }

        /// <summary>
        /// Order 1 places Revision after Branch (order 0) in the "Download Project" group.
        /// </summary>
        [PropertyClassification(new string[] { "Download Project" }, "Revision", 1)]
        [RequiredProperty("Revision is Required Field")]
        public string Revision
        {
            get { return revisionId; }
            set
            {
                if (revisionId != value)
                {
                    revisionId = value;
                    this.OnPropertyChanged("Revision");
                }
            }
        }

        public string GetDownloadFilePath()
        {
            // Unlike DownloadModuleContext, this method is not virtual, and it passes the chosen
            // revision along with the branch.
            return RepositoryHelper.DownloadResourcesOfRevision(UserContextHolder.GetCurrent(), ModuleName, BranchName, Revision);
        }
    }
    [ValidationRules]
    public class ModuleOfDateContext : ModuleBaseContext, IDownloadContext
    {
        /// <summary>
        /// Holds default(DateTime) until the user sets a date.
        /// </summary>
        private DateTime date;
        public ModuleOfDateContext(string moduleFolderId) : base(moduleFolderId) { }

        [PropertyClassification(new string[] { "Download Project" }, "Date", 1)]
        [RequiredProperty("Date is Required Field")]
        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    this.OnPropertyChanged("Date");
                }
            }
        }

        public string GetDownloadFilePath()
        {
            return RepositoryHelper.DownloadResourcesOfDate(UserContextHolder.GetCurrent(), ModuleName, BranchName, Date);
        }
    }
}
