/*
 * Holds the settings of one notification rule as a data contract, and its attributes drive the
 * property editor: two categories, an order within each, hidden fields, and pickers for types,
 * accounts and flows. Only the DataMember properties are serialized. NotificationModeList is
 * computed and only supplies the choices for NotificationModes.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// Everything a notification rule is made from, in one object: the type by name, whether it
    /// is on, the modes, the recipients and the flows. Used to add a rule from the folder actions
    /// and from code (NotificationService.CreateNotification).
    /// </summary>
    [DataContract]
    [CategoryClassification(0, new string[] { "Notification Information" })]
    [CategoryClassification(1, new string[] { "Notification Flows" })]
    public class AddNotificationData
    {
        public AddNotificationData()
        {
            // New rules start enabled unless the caller turns Enabled off.
            Enabled = true;
        }

        /// <summary>
        /// The folder the rule is added to.
        /// </summary>
        public AddNotificationData(string folderId) : this()
        {
            // Chains to the parameterless constructor first, so Enabled is true here too.
            EnityFolderId = folderId;
        }

        // Hidden from the editor, so it comes from the constructor or is set by the caller.
        [DataMember]
        [PropertyHidden]
        public string EnityFolderId { get; set; }

        /// <summary>
        /// Left empty, the rule gets a new id when stored.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public string NotificationId { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Information" }, "Notification Type", 0)]
        [TypeEntityEditor(typeof(NotificationType))]
        public string NotificationTypeName { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Information" }, "Is Enabled", 1)]
        public bool Enabled { get; set; }

        [PropertyHidden]
        public string[] NotificationModeList
        {
            get
            {
                // Rebuilt on every read and sorted as strings, so the list is always Email, Flow,
                // PopUp, Sms whatever the enum order.
                var notificationModes = new List<string>() { NotificationMode.Email.ToString(), NotificationMode.Sms.ToString(), NotificationMode.PopUp.ToString(), NotificationMode.Flow.ToString() };
                notificationModes.Sort();
                return notificationModes.ToArray();
            }
        }

        // The StringList attribute names NotificationModeList, so the editor offers the values
        // listed there, and the chosen names are kept as strings.
        [DataMember]
        [PropertyClassification(new string[] { "Notification Information" }, "Notification Modes", 2)]
        [StringList("NotificationModeList")]
        public string[] NotificationModes { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Information" }, "Notify To", 3)]
        public NotifyTo[] NotifyToType { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Information" }, "Do Not Notify List", 4)]
        [SelectAccountsEditor]
        public string[] DoNotNotify { get; set; }

        // The picker only offers flow elements tied to SendNotificationFlowBehavior, and the
        // chosen element's id is kept as a string.
        [DataMember]
        [PropertyClassification(new string[] { "Notification Flows" }, "Sending Flow", 0)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(SendNotificationFlowBehavior))]
        public string FlowId { get; set; }

        [DataMember]
        [PropertyClassification(new string[] { "Notification Flows" }, "Pre-Process Notification", 1)]
        public bool ProcessNotification { get; set; }

        // Its visibility in the editor depends on ProcessNotification, and its picker offers only
        // flows tied to NotificationFlowBehavior.
        [DataMember]
        [PropertyHiddenByValue("ProcessNotification", true, false)]
        [PropertyClassification(new string[] { "Notification Flows" }, "Pre-Processing Flow", 2)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(NotificationFlowBehavior))]
        public string ProcessingFlowID { get; set; }
    }
}
