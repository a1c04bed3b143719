/*
 * Defines a notification type: a named entity kept in a folder and stored through the ORM. It
 * records whether the type is enabled and which flows pre-process and send its notifications.
 * Property setters raise PropertyChanged so bound editors refresh. GetActions copies the current
 * settings into a NotificationTypeData object. Depending on the caller's folder permission, it
 * then offers an edit dialog and an enable/disable confirmation, and both callbacks write back
 * onto this same instance and store it. The static GetSendingFlowId fetches a type through a
 * shared ORM instance and returns its sending flow ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Notifications
{
    /// <summary>
    /// The two CategoryClassification attributes declare the property groups, numbered 0 and 1,
    /// that the PropertyClassification attributes below refer to by name; the entity maps to the
    /// notification_type table.
    /// </summary>
    [RestrictEntityFolder("NOTIFICATION TYPE FOLDER")]
    [Writable]
    [DataContract]
    [CategoryClassification(0, "Notification Setup")]
    [CategoryClassification(1, "Notification Flows")]
    [ORMEntity("notification_type", OldName = "entity_notification_type")]
    [Exportable()]
    public class NotificationType : AbstractFolderEntity, IExportable, INotifyPropertyChanged
    {
        public NotificationType()
        {
        }

        /// <summary>
        /// The name goes through the EntityName override, so OnPropertyChanged runs, but no handler
        /// can be subscribed yet while the constructor is still executing.
        /// </summary>
        public NotificationType(string notificationType, bool enabled)
        {
            this.EntityName = notificationType;
            this.Enabled = enabled;
        }


        #region Properties
        /// <summary>
        /// Primary key, backed by notificationTypeID in the Fields region; unlike the other
        /// settable properties, its setter raises no PropertyChanged.
        /// </summary>
        [DataMember]
        [ExcludeInDescription]
        [PropertyHidden(false)]
        public string NotificationTypeID
        {
            get
            {
                return this.notificationTypeID;
            }

            set
            {
                this.notificationTypeID = value;
            }
        }

        /// <summary>
        /// Marked required for the editor; the setter stores through the base class first, then
        /// notifies, so handlers already see the new name.
        /// </summary>
        [PropertyClassification(new string[] { "Notification Setup" }, "Name", 0)]
        [ExcludeInDescription]
        [RequiredProperty("Name is required")]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                this.OnPropertyChanged("EntityName");
            }
        }

        [PropertyHidden]
        [ExcludeInDescription]
        public override string EntityDescription
        {
            get
            {
                return base.EntityDescription;
            }
            set
            {
                base.EntityDescription = value;
            }
        }

        /// <summary>
        /// Gets or sets if this notification type is enabled.
        /// </summary>
        [PropertyClassification(new string[] { "Notification Setup" }, "Is Enabled", 1)]
        [DataMember]
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            set
            {
                this.enabled = value;
                this.OnPropertyChanged("Enabled");
            }
        }
        /// <summary>
        /// ORMField makes the flag part of the stored row; WritableValue marks it alongside the
        /// other persisted fields.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool enabled;



        /// <summary>
        /// This is a flag to determine if the notification will be pre-processed against the related flow.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Notification Flows" }, "Pre-Process Notification", 0)]
        public bool ProcessNotification
        {
            get
            {
                return this.processNotification;
            }

            set
            {
                this.processNotification = value;
                this.OnPropertyChanged("ProcessNotification");
            }
        }

        [WritableValue]
        [ORMField]
        private bool processNotification;

        /// <summary>
        /// Returns the id of the flow used to pre-process a notification if present.
        /// </summary>
        [DataMember]
        [PropertyHiddenByValue("ProcessNotification", true, false)]
        [PropertyClassification(new string[] { "Notification Flows" }, "Pre-Processing Flow", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(NotificationFlowBehavior), PickerActions.All)]
        public string ProcessingFlowID
        {
            get
            {
                return this.processingFlowID;
            }

            set
            {
                this.processingFlowID = value;
                this.OnPropertyChanged("ProcessingFlowID");
            }
        }
        /// <summary>
        /// Stored ID of the pre-processing flow; its picker lists Flow elements and is given
        /// NotificationFlowBehavior.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string processingFlowID;

        [DataMember]
        [PropertyClassification(new string[] { "Notification Flows" }, "Send Notifications By Flow", 2)]
        public bool SendViaFlowNotification
        {
            get
            {
                return this.processNotification;
            }

            set
            {
                this.processNotification = value;
                this.OnPropertyChanged("SendViaFlowNotification");
            }
        }

        /// <summary>
        /// Returns the id of the flow used to send a notification if present.
        /// </summary>
		[DataMember]
		[PropertyHiddenByValue("SendViaFlowNotification", true, false)]
		[PropertyClassification(new string[] { "Notification Flows" }, "Sending Flow", 4)]
		[ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(SendNotificationFlowBehavior), PickerActions.All)]
        public string SendingFlowID
        {
            get
            {
                return this.sendingFlowID;
            }

            set
            {
                this.sendingFlowID = value;

                this.OnPropertyChanged("SendingFlowID");
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// The edit dialog works on a NotificationTypeData snapshot, not on this entity, so edits
        /// reach the entity only when SAVE runs EditNotificationType; SendingFlowID travels in the
        /// snapshot as FlowId.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> actionsList = new List<BaseActionType>();

            NotificationTypeData data = new NotificationTypeData();
            data.ProcessNotification = this.ProcessNotification;
            data.ProcessingFlowID = this.ProcessingFlowID;
            data.FlowId = this.SendingFlowID;
            data.IsEnabled = this.Enabled;

            // The folder permission is looked up under a SystemUserContext but for the caller's
            // account ID; with no folder ID the permission stays FolderPermission.None and no
            // lookup is made.
            FolderPermission effectivePermission = FolderPermission.None;
            if (this.EntityFolderID != null && this.EntityFolderID != "")
            {
                SystemUserContext systemUserContext = new SystemUserContext();
                effectivePermission = FolderService.GetAccountEffectivePermissionInternal(systemUserContext, this.EntityFolderID, userContext.GetAccount().AccountID);
            }
            // Both actions are added only when bit 64 is set in the effective permission;
            // otherwise an empty array is returned.
            if ((64 & (int)effectivePermission) == 64)
            {
                actionsList.Add(new EditObjectAction(typeof(NotificationTypeData)
                    , "Edit", "Edits a notification type)", "Edit NotificationType", data, null, new SetValueDelegate(EditNotificationType))
                { OkActionName = "SAVE", CancelActionName = null }
                );

                // Make a string to display in the ok/cancel dialog on the frontend
                string toState = this.Enabled ? "Disable" : "Enable";
                // The label follows the current state: with Enabled true, toState is "Disable",
                // the title "Disable Notification Type" and the prompt "Do you want to disable
                // this notification type?".
                actionsList.Add(new OkCancelAction(toState, "Enable or disable notification type", new InvokeServiceMethod(EnableDisableNotificationtype), toState + " Notification Type", "Do you want to " + toState.ToLower() + " this notification type?"));
            }

            return actionsList.ToArray();
        }

        /// <summary>
        /// Confirmation callback: flips Enabled on the instance that built the action and stores
        /// it; the userContext and entityid arguments are not read.
        /// </summary>
        private void EnableDisableNotificationtype(AbstractUserContext userContext, string entityid)
        {
            ORM<NotificationType> typeORM = new ORM<NotificationType>();
            if (this.Enabled == true)
            {
                this.Enabled = false;
            }
            else
            {
                this.Enabled = true;
            }

            typeORM.Store(this);
        }

        /// <summary>
        /// editing notification type
        /// </summary>
        private void EditNotificationType(AbstractUserContext userContext, object notificationTypeData)
        {
            ORM<NotificationType> typeORM = new ORM<NotificationType>();
            // The cast expects the NotificationTypeData passed to EditObjectAction in GetActions;
            // any other object throws InvalidCastException before anything is changed.
            NotificationTypeData data = (NotificationTypeData)notificationTypeData;

            this.Enabled = data.IsEnabled;
            this.ProcessNotification = data.ProcessNotification;
            this.ProcessingFlowID = data.ProcessingFlowID;
            this.SendingFlowID = data.FlowId;

            // Store runs after all four values are copied, so a single write saves the whole edit.
            typeORM.Store(this);
        }

        #endregion

        #region IExportable Members

        /// <summary>
        /// Gets the entity that contains the connect keys
        /// Those entities will then be passed into getChildenEntities(userctxt, this)
        /// To get all the relationships the entity will carry with it
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The entities argument is not read; the result is this type refetched by its own ID,
            // skipping deleted rows and checksum checks, or an empty array when the ID is null.
            List<IORMEntity> list = new List<IORMEntity>();

            if (this.NotificationTypeID != null)
            {
                ORM<NotificationType> typeORM = new ORM<NotificationType>();
                NotificationType type = typeORM.Fetch(this.NotificationTypeID, includeDeleted: false, runChecksum: false);
                list.Add(type);
            }

            return list.ToArray();
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null check makes raising the event a no-op when nothing has subscribed.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Gets the flow to use in the send notification step.
        /// </summary>
        public static string GetSendingFlowId(string notificationTypeId)
        {
            // Returns sendingFlowID only when the type is found and SendViaFlowNotification is
            // true; an unknown ID or a disabled flag gives null.
            NotificationType type = noteTypeORM.Fetch(notificationTypeId, includeDeleted: false, runChecksum: false);
            if( type != null && type.SendViaFlowNotification )
            {
                return type.sendingFlowID;
            }
            return null;
        }

        #region Fields
        /// <summary>
        /// One ORM instance, created with the class, serves every call to the static
        /// GetSendingFlowId.
        /// </summary>
        private static ORM<NotificationType> noteTypeORM = new ORM<NotificationType>();

        [ORMPrimaryKeyField]
        [WritableValue]
        private string notificationTypeID;

        /// <summary>
        /// Stored ID of the sending flow; SendingFlowID exposes it, and GetSendingFlowId reads it
        /// directly.
        /// </summary>
        [ORMField]
        [WritableValue]
        private string sendingFlowID;
        #endregion
    }
}
