using System.Collections.Generic;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// A notification rule stored in a folder: when a notification of its type is sent for an
    /// entity in that folder (or below it), the rule's recipients get the message through its modes.
    /// </summary>
    [ORMEntity("notification")]
    [DataContract]
    [Writable]
    [Exportable]
    public class Notification : AbstractFolderEntity
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        private string notificationID;

        [ORMField("notification_type_id", typeof(KeyFieldConverter))]
        [WritableValue]
        private string notificationTypeID;

        [ORMField]
        [WritableValue]
        private string notificationTypeName;

        [ORMField]
        [WritableValue]
        private bool enabled;

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        private string[] notificationModes;

        [ORMField]
        [WritableValue]
        private string flowId;

        [ORMField(typeof(StringArrayFieldConverter))]
        [WritableValue]
        private string[] doNotNotify;

        [ORMField]
        [WritableValue]
        private bool processNotification;

        [ORMField]
        [WritableValue]
        private string processingFlowID;

        [ORMField]
        [WritableValue]
        private string emailTemplateId;

        private ORMOneToManyRelationship<NotifyTo> notifyToList = new ORMOneToManyRelationship<NotifyTo>("notification_id", true) { CascadingDelete = true, DeleteOrphans = true };

        public Notification()
        {
        }

        /// <summary>
        /// A new notification rule in the given folder.
        /// </summary>
        public Notification(string entityFolderID)
        {
            this.EntityFolderID = entityFolderID;
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string NotificationID
        {
            get { return notificationID; }
            set { notificationID = value; }
        }

        [DataMember]
        [PropertyHidden]
        [ExcludeInDescription]
        public string NotificationTypeID
        {
            get { return notificationTypeID; }
            set { notificationTypeID = value; }
        }

        [DataMember]
        public string NotificationTypeName
        {
            get { return notificationTypeName; }
            set { notificationTypeName = value; }
        }

        [DataMember]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        /// <summary>
        /// Mode names: "Email", "PopUp", "Sms"; any other name means the rule's flow.
        /// </summary>
        [DataMember]
        public string[] NotificationModes
        {
            get { return notificationModes ?? new string[0]; }
            set { notificationModes = value; }
        }

        /// <summary>
        /// The flow that the rule's recipients are handed to in flow mode.
        /// </summary>
        [DataMember]
        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        /// <summary>
        /// Email addresses that this rule never notifies.
        /// </summary>
        [DataMember]
        public string[] DoNotNotify
        {
            get { return doNotNotify; }
            set { doNotNotify = value; }
        }

        [DataMember]
        public bool ProcessNotification
        {
            get { return processNotification; }
            set { processNotification = value; }
        }

        [DataMember]
        public string ProcessingFlowID
        {
            get { return processingFlowID; }
            set { processingFlowID = value; }
        }

        [DataMember]
        public string EmailTemplateId
        {
            get { return emailTemplateId; }
            set { emailTemplateId = value; }
        }

        [DataMember]
        public NotifyTo[] NotifyToList
        {
            get { return notifyToList.Items ?? new NotifyTo[0]; }
            set { notifyToList.Items = value; }
        }

        /// <summary>
        /// A rule is matched by its type's id, so a rule given its type by name (as the Notification
        /// To Me editor gives it) is stored with that type's id.
        /// </summary>
        public override void BeforeSave()
        {
            if (notificationTypeName != null)
                notificationTypeID = NotificationService.Instance.GetNotificationTypeByName(new SystemUserContext(), notificationTypeName)?.NotificationTypeID ?? notificationTypeID;
            base.BeforeSave();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actions = new List<BaseActionType>()
            {
                new EditEntityAction(typeof(Notification), "Edit", "Edits a Notification")
            };
            return actions.ToArray();
        }
    }
}
