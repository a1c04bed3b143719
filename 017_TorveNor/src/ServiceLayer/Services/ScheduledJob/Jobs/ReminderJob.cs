/*
 * A scheduled item that, when run, creates a simple assignment carrying the reminder text for the
 * account named by UserName in the folder FolderID. The three values sit in [WritableValue] fields
 * and are marked required for validation; the parameterless constructor leaves them null.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Assignments;



using TorveNor.ServiceLayer.Actions.Common;

using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.ServiceLayer.Services.ScheduledJob.Jobs
{
    [Writable]
    [ValidationRules]
    public class ReminderJob : IScheduledItem
    {

        [WritableValue]
        private string userName;
        [WritableValue]
        private string reminderText;
        [WritableValue]
        private string folderId;

        /// <summary>
        /// Stores the values without checks; empty values are left to the [RequiredProperty] rules.
        /// </summary>
        public ReminderJob(string userName, string reminderText, string folderId)
        {
            this.userName = userName;
            this.reminderText = reminderText;
            this.folderId = folderId;
        }
        public ReminderJob()
        {


        }



        /// <summary>
        /// Holds an account id, not a display name, because RunScheduledItem passes it with
        /// UserIdentifierType.AccountID.
        /// </summary>
        [PropertyClassification(new string[] { "Reminder Job Information" }, "User Name", 0)]
        [RequiredProperty("UserName is Required Field")]
        [SelectAccountEditor]
        public string UserName
        {
            get
            {
                return userName;
            }
            set
            {
                userName = value;

            }
        }
        [PropertyClassification(new string[] { "Reminder Job Information" }, "Reminder Text", 1)]
        [RequiredProperty("ReminderText is Required Field")]
        
        public string ReminderText
        {
            get
            {
                return reminderText;
            }
            set
            {
                reminderText = value;
            }

        }



        [PropertyClassification(new string[] { "Reminder Job Information" }, "Folder", 2)]
        [FolderPickerEditor]
        [RequiredProperty("Folder is Required Field")]

        public string FolderID
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }

        }


        /// <summary>
        /// Returns the same text for every instance, whatever the field values.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ReminderJob");
        }

        /// <summary>
        /// Display name for this item type, distinct from the ToString text.
        /// </summary>
        public string ShortTypeName
        {
            get
            {
                return "Reminder Job";
            }
        }

        public bool IsHidden
        {
            get { return true; }
        }

        /// <summary>
        /// The reminder text becomes both the assignment's title and its description; the call uses
        /// whatever user context is current when the job runs, since no context is stored with the
        /// job.
        /// </summary>
        public void RunScheduledItem()
        {
            //run the job here:

            TitleAndDescription data = new TitleAndDescription();
            data.Title = this.ReminderText;
            data.Description = this.ReminderText;
            
            AssignmentService.Instance.AddSimpleAssignmentForUser(UserContextHolder.GetCurrent(), this.FolderID, data, this.UserName, UserIdentifierType.AccountID);

        }
    }
}
