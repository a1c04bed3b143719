/*
 * Editable data for a reminder job: the same three required values as ReminderJob, namely user
 * account, reminder text and folder, plus the base class's two failure options, all grouped under
 * "Reminder Job Information". Each of the three own setters stores the value, then raises
 * OnPropertyChanged with its property name.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Assignments;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [ValidationRules]
    public class ReminderJobData : AbstractJobData
    {
        private string userName;
        private string reminderText;
        private string folderId;

        public ReminderJobData()
        {
        }
        /// <summary>
        /// Sets the base Provider; the parameterless constructor does not set it.
        /// </summary>
        public ReminderJobData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }
        [PropertyClassification(new string[] { "Reminder Job Information" }, "User Name", 0)]
        [RequiredProperty("UserName is Required Field")]
        [SelectAccountEditor]
        public string UserName
        {
            get
            {
                return this.userName;
            }
            set
            {
                this.userName = value;
                // The name passed matches the property name; renaming one means renaming the
                // other.
                base.OnPropertyChanged("UserName");
            }
        }
        [PropertyClassification(new string[] { "Reminder Job Information" }, "Reminder Text", 1)]
        [RequiredProperty("ReminderText is Required Field")]
        public string ReminderText
        {
            get
            {
                return this.reminderText;
            }
            set
            {
                this.reminderText = value;
                base.OnPropertyChanged("ReminderText");
            }
        }
        [PropertyClassification(new string[] { "Reminder Job Information" }, "Folder", 2)]
        [FolderPickerEditor]
        [RequiredProperty("Folder is Required Field")]
        public string FolderID
        {
            get
            {
                return this.folderId;
            }
            set
            {
                this.folderId = value;
                // Notified as "FolderID" with capital ID, matching the property rather than the
                // field.
                base.OnPropertyChanged("FolderID");
            }
        }


        /// <summary>
        /// Overridden only to place the base option in the reminder group; get and set go straight
        /// to the base member.
        /// </summary>
        [PropertyClassification(new string[] { "Reminder Job Information" }, "Requeue Failed Action", 3)]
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

        /// <summary>
        /// Same pattern as RequeueFailedAction: base behavior is kept and only the classification
        /// is added.
        /// </summary>
        [PropertyClassification(new string[] { "Reminder Job Information" }, "Create Task On Job Failure", 3)]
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
