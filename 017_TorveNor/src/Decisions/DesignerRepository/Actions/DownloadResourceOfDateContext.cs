/*
 * Lets a user pick a date and turns it into a download file path for one repository resource as it
 * stood at that date. The constructor takes the resource's folder id and walks up the folder tree
 * to find the resource, its branch name and its module name. GetDownloadFilePath passes these and
 * the chosen Date to RepositoryHelper.DownloadResourceOfDate under the current user. Validation
 * rejects any date after the current time.
 */
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Decisions.DesignerRepository.Actions
{
    [ValidationRules]
    public class DownloadResourceOfDateContext : IDownloadContext, INotifyPropertyChanged, IValidationSource
    {
        string moduleName;
        string branchName;
        RepositoryResource resource;

        System.DateTime date;

        /// <summary>
        /// Walks up two levels: the resource folder's parent is read as the branch, whose name is
        /// kept. That folder's parent is read as the module, whose extension data supplies the
        /// module name.
        /// </summary>
        public DownloadResourceOfDateContext(string resourceFolderId)
        {
            TorveNor.Data.ORMapper.ORM<Folder> orm = new TorveNor.Data.ORMapper.ORM<Folder>();
            Folder resourceFolder = orm.Fetch(resourceFolderId, false, false);
            resource = resourceFolder.GetExtensionData<RepositoryResource>();
            Folder branchFolder = orm.Fetch(resourceFolder.EntityFolderID, false, false);
            branchName = branchFolder.EntityName;
            Folder moduleFolder = orm.Fetch(branchFolder.EntityFolderID, false, false);
            moduleName = moduleFolder.GetExtensionData<RepositoryModule>().ModuleName;
        }

        [PropertyClassification(new string[] { "Download Resource" }, "Date", 1)]
        [RequiredProperty("Date is Required Field")]
        public System.DateTime Date
        {
            get => date;
            set
            {
                // Skips the change notification when the same date is set again.
                if (date == value)
                {
                    return;
                }

                date = value;
                OnPropertyChanged("Date");
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// The empty default handler lets OnPropertyChanged raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public string GetDownloadFilePath()
        {
            return RepositoryHelper.DownloadResourceOfDate(UserContextHolder.GetCurrent(), moduleName, branchName, resource, Date);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            DateTime now = DateUtilities.FastNow();
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // Compares against the current moment, not the start of today, so a time later today
            // is already rejected.
            if(Date > now)
            {
                issues.Add(new ValidationIssue(this, "Date cannot be greater than today's date", "Date cannot be greater than today's date", BreakLevel.Fatal, nameof(Date)));
            }

            return issues.ToArray();
        }
    }
}
