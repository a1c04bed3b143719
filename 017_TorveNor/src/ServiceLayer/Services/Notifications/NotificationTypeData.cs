/*
 * Carries a notification type's editable settings through the edit dialog built by
 * NotificationType.GetActions. GetActions fills it from the entity, and EditNotificationType
 * copies it back on save. It stores nothing itself. Its attributes label and group the fields for
 * the editor, and three of its four setters raise PropertyChanged for the bound form.
 */
using System;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Notifications;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    [DataContract]
    public class NotificationTypeData : INotifyPropertyChanged
    {
        public NotificationTypeData() { }

        private bool isEnabled;
        private bool processNotification;
        private string processingFlowID;
        private string _flowId;



        [PropertyClassification(new string[] { "Notification Type Information" }, "Is Enabled", 0)]
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        [PropertyClassification(new string[] { "Notification Flows" }, "Process Before Sending", 0)]
        public bool ProcessNotification
        {
            get
            {
                return processNotification;
            }
            set
            {
                processNotification = value;
                this.OnPropertyChanged("ProcessNotification");
            }
        }

        /// <summary>
        /// Visibility is tied to the ProcessNotification value by the hidden-by-value attribute;
        /// this picker lists both Sync and Flow elements, while the entity's own picker lists only
        /// Flow.
        /// </summary>
        [PropertyHiddenByValue("ProcessNotification", true, false)]
        [PropertyClassification(new string[] { "Notification Flows" }, "Select Processing Flow", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Sync, ElementType.Flow }, typeof(NotificationFlowBehavior), PickerActions.All)]
        public string ProcessingFlowID
        {
            get
            {
                return processingFlowID;
            }
            set
            {
                processingFlowID = value;
                this.OnPropertyChanged("ProcessingFlowID");
            }
        }
        /// <summary>
        /// Copied to and from NotificationType.SendingFlowID; it is the only property here marked
        /// DataMember.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Notification Flows" }, "Send Notification Flow", 2)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Sync, ElementType.Flow }, typeof(SendNotificationFlowBehavior), PickerActions.All)]
        public string FlowId
        {
            get
            {
                return this._flowId;
            }
            set
            {
                this._flowId = value;
                this.OnPropertyChanged("FlowId");
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raising the event does nothing when no handler is attached, so the setters are safe to
        /// call before binding.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
