/*
 * Bundles one notification message with its recipients, given as groups, user accounts and plain
 * email addresses, under a data contract so that all four serialize together.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    public class FlowNotificationMessage
    {
        private NotificationMessage notificationMessage;
        private string[] emailAddresses;
        private Account[] users;
        private Group[] groups;

        /// <summary>
        /// Each setter stores the assigned reference as it is, with no check or copy, so any array
        /// may be null.
        /// </summary>
        [DataMember] 
        public Group[] Groups { get => groups; set => groups = value; }
        [DataMember]
        public Account[] Users { get => users; set => users = value; }
        [DataMember]
        public string[] EmailAddresses { get => emailAddresses; set => emailAddresses = value; }
        [DataMember]
        public NotificationMessage NotificationMessage { get => notificationMessage; set => notificationMessage = value; }
    }
}
