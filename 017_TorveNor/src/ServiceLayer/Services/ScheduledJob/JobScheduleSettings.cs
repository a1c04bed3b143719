/*
 * Holds the editable settings of a scheduled job for the property editor: name and description,
 * whether to run on startup, failure retry and assignment, an optional schedules folder, a start
 * date and an optional expiry. Some setters raise PropertyChanged so that editors can react,
 * notably the two flags whose values decide whether dependent fields are shown.
 * GetValidationIssues adds a rule the attributes cannot express: a folder is required only while
 * RespectSchedulesInFolder is on.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    [CategoryClassification(0,   new string[] { "Info" })]
    [CategoryClassification(1,   new string[] { "Run and Failure" })]
    [CategoryClassification(2, new string[] { "Schedules Folder" })]
    [ValidationRules]
    public class JobScheduleSettings : System.ComponentModel.INotifyPropertyChanged, IValidationSource
    {
        private string jobName;
        private string description;
        // Failed actions are requeued by default, while the other flags start false.
        private bool requeueFailedActions = true;
        private bool createTaskOnJobFailure;
        private bool runJobOnStartup;
        // The default of zero is labelled in the editor as unlimited attempts.
        private int requeueFailedAttemptCount;
        private bool respectFolder;
        private string schedulesFolderId;
        private string _assignFailureToUser;
        private DateTime? endBoundary;
        private bool useEndBoundary;

        [PropertyClassification(0, "Scheduled Job Name", "Info")]
        [RequiredProperty("Name is required")]
        public string JobName
        {
            get { return jobName; }
            set
            {
                jobName = value;
                this.OnPropertyChanged("JobName");
            }
        }

        [RichTextInputEditor]
        [PropertyClassification(1, "Description", "Info")]
        public string Description { get => description; set => description = value; }

        // Ordered 200, so it sorts after the start date and expiry fields (20 to 22) in the same
        // category.
        [PropertyClassification(200, "Run Job on Startup", "Schedule Properties")]
        public bool RunJobOnStartup
        {
            get
            {
                return runJobOnStartup;
            }
            set
            {
                runJobOnStartup = value;
            }
        }

        // The label gives 0 the meaning of no limit on attempts. The setter stores any int as
        // given.
        [PropertyClassification(3, "No. of Attempts (0 = infinity)", "Run and Failure")]
        public int RequeueFailedAttemptCount
        {
            get
            {
                return requeueFailedAttemptCount;
            }
            set
            {
                requeueFailedAttemptCount = value;
            }
        }

        // Chosen through the account editor. Unlike most settings here, it is marked as a
        // DataMember.
        [SelectAccountEditor]
        [DataMember]
        [PropertyClassification(4, "Assign Failure To User", "Run and Failure")]
        public string AssignFailureToUser
        {
            get
            {
                return _assignFailureToUser;
            }
            set
            {
                _assignFailureToUser = value;
                OnPropertyChanged("AssignFailureToUser");
            }
        }

        [PropertyClassification(5, "Requeue Failed Action", "Run and Failure")]
        public bool RequeueFailedActions{get => requeueFailedActions; set => requeueFailedActions = value; }

        [PropertyClassification(6, "Create Task On Job Failure", "Run and Failure")]
        public bool CreateTaskOnJobFailure
        {
            get
            {
                return createTaskOnJobFailure;
            }
            set
            {
                createTaskOnJobFailure = value;
            }
        }

        [PropertyClassification(7, "Respect Schedules In Folder", "Schedules Folder")]
        public bool RespectSchedulesInFolder
        {
            get
            {
                return respectFolder;
            }
            set
            {
                respectFolder = value;
                this.OnPropertyChanged("RespectSchedulesInFolder");
            }
        }

        // Its visibility follows RespectSchedulesInFolder, whose setter raises PropertyChanged so
        // the editor can refresh this field.
        [FolderPickerEditor, PropertyHiddenByValue("RespectSchedulesInFolder", true, false)]
        [PropertyClassification(8, "Pick Folder With Schedules", "Schedules Folder")]
        public string SchedulesFolderId
        {
            get
            {
                return schedulesFolderId;
            }
            set
            {
                schedulesFolderId = value;
                OnPropertyChanged("SchedulesFolderId");
            }
        }

        [DataMember]
        [PropertyClassification(20, "Start date", "Schedule Properties")]
        public DateTime ScheduleBaseDate { get => scheduleBaseDate; set => scheduleBaseDate = value; }
        // Defaults to the current time when the settings object is created, so a new job starts
        // from that moment unless the date is edited.
        private DateTime scheduleBaseDate = TorveNor.Utilities.DateUtilities.Now();

        // Raises PropertyChanged because the visibility of EndBoundary depends on this flag.
        [DataMember]
        [PropertyClassification(21, "Specify expiration", "Schedule Properties")]
        public bool UseEndBoundary { get => useEndBoundary; set { useEndBoundary = value; OnPropertyChanged(nameof(UseEndBoundary)); } }

        // Only meaningful while UseEndBoundary is true. Clearing the flag does not clear this
        // value.
        [DataMember]
        [PropertyClassification(22, "Expire", "Schedule Properties")]
        [PropertyHiddenByValue(nameof(UseEndBoundary), false, true)]
        public DateTime? EndBoundary { get => endBoundary; set => endBoundary = value; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        // Only JobName, AssignFailureToUser, RespectSchedulesInFolder, SchedulesFolderId and
        // UseEndBoundary call this. The other setters assign without notification.
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        // For example, RespectSchedulesInFolder true with SchedulesFolderId null or empty yields
        // one Fatal issue tied to SchedulesFolderId. Any other combination yields an empty array,
        // not null.
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            if(RespectSchedulesInFolder && string.IsNullOrEmpty(SchedulesFolderId))
            {
                issues.Add(new ValidationIssue(this, "Schedules Folder is not selected", null, BreakLevel.Fatal, nameof(SchedulesFolderId)));
            }
            return issues.ToArray();
        }
    }
}
