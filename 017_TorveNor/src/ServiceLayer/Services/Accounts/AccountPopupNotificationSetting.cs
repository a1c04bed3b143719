using System;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer.Services.Accounts
{
    /// <summary>
    /// Platform Event setting for showing a Popup to the User on a client.
    /// </summary>
    [DataContract]
    public class AccountPopupNotificationSetting : BaseORMEntityWithLogicalDelete, IPlatformEvent
    {
        /// <summary>
        /// Who is the Account we are sending the Popup Notification to?
        /// </summary>
        [DataMember]
        [ORMPrimaryKeyField]
        [WritableValue]
        public string AccountId { get; set; }

        /// <summary>
        /// Session the setting was made in.
        /// </summary>
        [DataMember]
        [ORMField]
        [WritableValue]
        public string SessionId { get; set; }

        /// <summary>
        /// The Date when the setting expires.
        /// </summary>
        [DataMember]
        [ORMField]
        [WritableValue]
        public DateTime ExpireDate { get; set; }

        /// <summary>
        /// Which popups should not be shown.
        /// </summary>
        [DataMember]
        [ORMField]
        [WritableValue]
        public DoNotShowNotificationType DoNotShowNotificationType { get; set; }
    }
}
