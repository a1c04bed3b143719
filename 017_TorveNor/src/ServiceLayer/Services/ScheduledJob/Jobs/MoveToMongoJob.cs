/*
 * Defines a scheduled job that hands one chosen folder id to
 * MongoHelperService.MoveArchivedDataToMongo, plus an editable settings object for that job.
 * MoveToMongoJob keeps the folder id in a writable field and, when run, passes it with the current
 * user context to the service. MoveToMongoData exposes the same folder choice and two inherited
 * job options under one property group, raising a change notice when the folder is set.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.MongoDataAccess;
namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    public class MoveToMongoJob : IScheduledItem
    {
        [WritableValue]
        private String folderId;

        private Log log = new Log("Scheduled Job");

        public MoveToMongoJob(){ }

        public MoveToMongoJob(string folderid)
        {
            this.FolderId = folderid;
        }

        [PropertyClassification(new String[] { "Move To Mongo Job" }, "Folder", 2)]
        [FolderPickerEditor]
        [RequiredProperty("Select folder")]
        public String FolderId
        {
            get { return folderId; }
            set { folderId = value; }
        }
        public override string ToString()
        {
            return String.Format("MoveToMongoJob");
        }
        /// <summary>
        /// Reads the folderId field directly, so a job built with the parameterless constructor and
        /// never given a folder passes null on to the service.
        /// </summary>
        public void RunScheduledItem()
        {
            log.LogDebug(this, "Invoking Move To Mongo Job");
            MongoHelperService.Instance.MoveArchivedDataToMongo(UserContextHolder.GetCurrent(), folderId);
        }
        public string ShortTypeName
        {
            get
            {
                return "Move To Mongo Job";
            }
        }
        public bool IsHidden
        {
            get { return false; }
        }
    }

    [ValidationRules]
    public class MoveToMongoData
        : AbstractJobData
    {
        private String folderId;

        public MoveToMongoData()
        { }
        public MoveToMongoData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        [PropertyClassification(new string[] { "Move To Mongo Job Information" }, "Folder", 0)]
        [RequiredProperty("Folder is Required Field")]
        [FolderPickerEditor]
        public String FolderId
        {
            get { return folderId; }
            set
            {
                folderId = value;
                // The string names this property; renaming FolderId without updating it leaves
                // listeners told about a name that no longer exists.
                this.OnPropertyChanged("FolderId");
            }
        }

        /// <summary>
        /// Overridden only to attach the group and label attributes; get and set pass the base
        /// value through unchanged.
        /// </summary>
        [PropertyClassification(new string[] { "Move To Mongo Job Information" }, "Requeue Failed Action", 1)]
        public override bool RequeueFailedAction
        {
            get
            {
                return base.RequeueFailedAction;
            }
            set
            {
                base.RequeueFailedAction = value;
            }
        }

        [PropertyClassification(new string[] { "Move To Mongo Job Information" }, "Create Task On Job Failure", 1)]
        public override bool CreateTaskOnJobFailure
        {
            get
            {
                return base.CreateTaskOnJobFailure;
            }
            set
            {
                base.CreateTaskOnJobFailure = value;
            }
        }

    }

}
