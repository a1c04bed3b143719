/*
 * ActiveMessageQueue is a stored folder entity that holds one message queue's settings: its name,
 * an optional server, port and credentials override, a persistence flag and a disabled flag. It
 * also keeps a running ActiveMessageQueueImpl registered with MessagingService in step with those
 * settings. Saving, deleting and the admin actions all go through SyncQueue, which stops the
 * running instance, optionally unregisters it, builds and starts a new one from this entity, and
 * then resyncs the flow registration that listens on the queue. MessagingService lookups always
 * use the name from GetFullQueueName, which is DisplayName. BeforeSave captures the previously
 * saved name so that AfterSave can remove a queue that was renamed.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.ActiveMessageQueue
{
    /// <summary>
    /// The entity is restricted to the folder keyed by MESSAGE_QUEUES_FOLDER_ID, and that folder's
    /// permissions decide which actions GetActions offers.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [RestrictEntityFolder("MESSAGE_QUEUES_FOLDER_ID")]
    [Exportable]
    public class ActiveMessageQueue : AbstractFolderEntity, INotifyPropertyChanged, IValidationSource
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        [DataMember]
        private string id;

        [ORMField]
        [WritableValue]
        [DataMember]
        private string displayName;

        /// <summary>
        /// This field is serialized as "queueName", while the QueueName property is also a data
        /// member, under "oldqueuename", so both names appear in the serialized form.
        /// </summary>
        [ORMField]
        [WritableValue]
        [DataMember(Name = "queueName")]
        [PropertyHidden]
        public string queueName;

        /// <summary>
        /// While this is false, Server, UseDefaultPort and Port are hidden in the editor, and
        /// GetValidationIssues does not require a server.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool overrideServerInfo;

        [ORMField]
        [WritableValue]
        internal bool durable;

        /// <summary>
        /// The field is serialized as "server", and the Server property is serialized separately as
        /// "oldservername".
        /// </summary>
        [ORMField]
        [WritableValue]
        [DataMember(Name = "server")]
        [PropertyHidden]
        public string server;

        [ORMField]
        [WritableValue]
        private bool setQueueCreds;

        /// <summary>
        /// When true, SyncQueue returns before stopping or starting anything. StartQueue clears it,
        /// and ToggleDisableQueue flips it and stores it.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool disabled;

        [PropertyHidden]
        public string Id { get { return id; } set { id = value; } }

        [PropertyClassification(0, "Display Name", new string[] { "Definition" })]
        public string DisplayName
        {
            get
            {
                // If displayName is empty, the getter copies queueName into the field, so the
                // fallback becomes fixed. For example, with displayName null and queueName
                // "orders", the first read stores and returns "orders", and later reads still
                // return "orders" even after QueueName changes.
                if (string.IsNullOrEmpty(displayName))
                {
                    displayName = queueName;
                }
                return displayName;
            }
            set { displayName = value; }
        }

        /// <summary>
        /// This override only hides the property from the editor. BeforeSave overwrites EntityName
        /// with DisplayName on every save.
        /// </summary>
        [PropertyHidden]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
            }
        }

        [PropertyHidden]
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

        [PropertyClassification(1, "Queue Name", new string[] { "Definition" })]
        [DataMember(Name="oldqueuename")]
        public string QueueName
        {
            get
            {
                return queueName;
            }
            set
            {
                queueName = value;
                OnPropertyChanged("QueueName");
            }
        }

        /// <summary>
        /// Defaults to true, so a new queue uses the default port and keeps Port hidden until this
        /// is cleared.
        /// </summary>
        [ORMField]
        [WritableValue]
        private bool defaultPort = true;

        [DataMember]
        [PropertyClassification(4, "Override Server Info", new string[] { "Definition" })]
        public bool OverrideServerInfo
        {
            get
            {
                return overrideServerInfo;
            }
            set
            {
                overrideServerInfo = value;
                OnPropertyChanged("OverrideServerInfo");
            }
        }
        [DataMember]
        [PropertyClassification(4, "Persistent Messages", new string[] { "Definition" })]
        public bool Persistent
        {
            get
            {
                return durable;
            }
            set
            {
                durable = value;
                OnPropertyChanged("Persistent");
            }
        }
        [DataMember(Name="oldservername")]
        [PropertyClassification(12, "Server IP or Name", new string[] { "Definition" })]
        [BooleanPropertyHidden("OverrideServerInfo", false)]
        public string Server
        {
            get
            {
                return server;
            }
            set
            {
                server = value;
                OnPropertyChanged("Server");
            }
        }

        [DataMember]
        [PropertyClassification(13, "Use Default Port", new string[] { "Definition" })]
        [BooleanPropertyHidden("OverrideServerInfo", false)]
        public bool UseDefaultPort
        {
            get
            {
                return defaultPort;
            }
            set
            {
                defaultPort = value;
                OnPropertyChanged("UseDefaultPort");
            }
        }
        /// <summary>
        /// Port is visible only while the server info is overridden and UseDefaultPort is false.
        /// </summary>
        [ORMField]
        [WritableValue]
        [DataMember]
        [PropertyClassification(14, "Port", new string[] { "Definition" })]
        [PropertyHiddenByValue("UseDefaultPort", true, true)]
        [BooleanPropertyHidden("OverrideServerInfo", false)]
        public int PortNumber { get; set; }

        /// <summary>
        /// Controls whether UserName and Password are shown in the editor.
        /// </summary>
        [DataMember]
        [PropertyClassification(20, "Override Queue Credentials", new string[] { "Definition" })]
        public bool SetQueueCredentials
        {
            get
            {
                return setQueueCreds;
            }
            set
            {
                setQueueCreds = value;
                OnPropertyChanged("SetQueueCredentials");
            }
        }

        [ORMField]
        [WritableValue]
        [DataMember]
        [PropertyClassification(21, "User Name", new string[] { "Definition" })]
        [PropertyHiddenByValue("SetQueueCredentials", true, false)]
        public string UserName { get; set; }

        [ORMField]
        [WritableValue]
        [DataMember]
        [PropertyClassification(22, "Password", new string[] { "Definition" })]
        [PasswordText]
        [PropertyHiddenByValue("SetQueueCredentials", true, false)]
        public string Password { get; set; }

        /// <summary>
        /// Setting this directly does not raise PropertyChanged and does not stop or start the
        /// running queue. Only StartQueue and ToggleDisableQueue act on the runtime queue.
        /// </summary>
        [DataMember]
        [PropertyHidden]
        public bool Disabled
        {
            get
            {
                return disabled;
            }
            set
            {
                disabled = value;
            }
        }

        public override string ToString()
        {
            return GetFullQueueName();
        }

        public ActiveMessageQueue()
            : base()
        {
        }

        /// <summary>
        /// The fields are set directly, so no PropertyChanged is raised. displayName stays empty,
        /// so DisplayName falls back to queueName.
        /// </summary>
        public ActiveMessageQueue(string server, string queueName)
        {
            this.server = server;
            this.queueName = queueName;
        }

        /// <summary>
        /// Every MessagingService lookup, removal and flow match in this class uses this name, so
        /// changing DisplayName changes which registered queue the entity controls.
        /// </summary>
        internal string GetFullQueueName()
        {
            return DisplayName;
        }

        #region INotifyPropertyChanged Members

        // Create the OnPropertyChanged method to raise the event 
        private void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising the event when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;


        #endregion

        /// <summary>
        /// The caller's folder permission is computed under a SystemUserContext. Queue actions are
        /// returned only to users with CanAdministrate on the entity's folder, the portal
        /// administrator right, or an administrator account. Everyone else gets an empty array.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {

            Account account = userContext.GetAccount();
            FolderPermission effectivePermission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);

            PortalAdministratorModuleRight isAdmin = account.GetUserRights<PortalAdministratorModuleRight>();

            // This is a bitmask test: it passes when the CanAdministrate bit is set in
            // effectivePermission, whatever other bits are also set.
            if (FolderPermission.CanAdministrate == (effectivePermission & FolderPermission.CanAdministrate) || isAdmin != null || account.IsAdministrator())
            {
                return new BaseActionType[]
                {
                    new EditEntityAction(typeof(ActiveMessageQueue), "Edit Queue", "Edit Queue"),
                    new SimpleAction("Start Queue", "Control", StartQueue),
                    new SimpleAction("Stop Queue", "Control", StopQueue),
                    new SimpleAction("Resync Queue", "Control", SyncQueue),
                    new SimpleAction("Test Queue", "Control", TestQueue),
                    new SimpleAction(this.disabled ? "Enable Queue" : "Disable Queue", "Control", ToggleDisableQueue)
                };
            }

            return new BaseActionType[] { };
        }

        /// <summary>
        /// A single static log is shared by all queue entities.
        /// </summary>
        static Log log = new Log("Active MQ");

        /// <summary>
        /// Not an ORM field. It is set in BeforeSave, read and then cleared in AfterSave.
        /// </summary>
        private string previousQueueName;

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Remembers the name the queue was last saved under, so a renamed queue can be unregistered.
            this.previousQueueName = this.EntityName;
            // Example: a queue last saved as "orders" is edited to DisplayName "billing".
            // previousQueueName becomes "orders" and EntityName becomes "billing", so AfterSave
            // disposes and removes the "orders" registration and SyncQueue registers "billing".
            this.EntityName = this.DisplayName;
        }

        public override void AfterDelete()
        {
            // The registration is removed under the current name before the base delete handling
            // runs.
            TorveNor.Data.Messaging.MessagingService.RemoveQueue(GetFullQueueName());
            base.AfterDelete();
        }

        public override void AfterSave()
        {
            // On a first save previousQueueName can be empty, and when the name is unchanged
            // nothing is removed, so cleanup runs only for a real rename.
            if (!string.IsNullOrEmpty(previousQueueName) && previousQueueName != GetFullQueueName())
            {
                TorveNor.Data.Messaging.IMessageQueue oldQueue = TorveNor.Data.Messaging.MessagingService.GetQueueByName(previousQueueName);
                if (oldQueue != null)
                {
                    try
                    {
                        (oldQueue as ActiveMessageQueueImpl)?.Dispose();
                        // The old queue is disposed only if it is an ActiveMessageQueueImpl. Any
                        // failure is logged, and the save continues.
                        TorveNor.Data.Messaging.MessagingService.RemoveQueue(previousQueueName);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failure removing or stopping queue '" + previousQueueName + "'");
                    }
                }
            }
            previousQueueName = null;
            // If the queue cannot start, SyncQueue throws BusinessRuleException and base.AfterSave
            // is not reached. A disabled queue starts nothing here.
            SyncQueue();
            base.AfterSave();
        }

        public void StartQueue()
        {
            // The flag is changed only in memory, with no Store call. It is then followed by a
            // full restart.
            this.disabled = false;
            SyncQueue();
        }

        public void StopQueue()
        {
            // Stopping leaves the queue registered with MessagingService. An exception from Stop
            // is logged and swallowed.
            TorveNor.Data.Messaging.IMessageQueue queue = TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName());
            if (queue as ActiveMessageQueueImpl != null)
            {
                try
                {
                    ((ActiveMessageQueueImpl)queue).Stop();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Queue Stop failed, probably already closed.");
                }
            }
        }

        public void SyncQueue()
        {
            SyncQueue(true);
        }

        /// <summary>
        /// With fullRestart true, the old registration is removed and a new implementation is built
        /// from this entity's current settings. With false, the already registered instance is
        /// restarted, and nothing starts if no instance is registered.
        /// </summary>
        public void SyncQueue(bool fullRestart)
        {
            if (this.disabled)
            {
                log.Debug("Not starting queue '" + this.DisplayName + "': queue is disabled");
                return;
            }

            log.Warn("Stopping queue '" + this.DisplayName + "' before restarting.");
            StopQueue();

            if (fullRestart)
            {
                log.Warn("Unregistering queue '" + this.DisplayName + "' from messaging service.");

                // The existence check keeps RemoveQueue from running for a name that is not
                // registered. Removal errors are logged, not rethrown.
                if (TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName()) != null)
                {
                    try
                    {
                        TorveNor.Data.Messaging.MessagingService.RemoveQueue(GetFullQueueName());
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failure removing or stopping queue '" + this.DisplayName + "'");
                    }
                }
            }

            log.Warn("Restarting queue '" + this.DisplayName + "'");

            if (fullRestart)
            {
                try
                {
                    var queueImpl = new ActiveMessageQueueImpl(this);
                    TorveNor.Data.Messaging.MessagingService.AddQueue(queueImpl);
                    queueImpl.Start();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failure starting queue '" + this.DisplayName + "'");

                    // The underlying exception goes only to the log. The user sees this
                    // BusinessRuleException.
                    throw new BusinessRuleException("Queue '" + this.DisplayName + "' could not connect or failed.  Please check logs for more information.");
                }
            }
            else
            {
                TorveNor.Data.Messaging.IMessageQueue existingQueueImpl = TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName());

                if (existingQueueImpl != null)
                {
                    (existingQueueImpl as ActiveMessageQueueImpl).Restart();
                }
            }

            // Only the first flow registration whose MessageQueueName matches is resynced, so any
            // flows listening on this queue reattach to the new instance.
            TorveNor.Data.Messaging.MessageQueueFlowRegistration regQueueListening = TorveNor.Data.ORMapper.EntityCache<TorveNor.Data.Messaging.MessageQueueFlowRegistration>.GetCache().AllEntities.Where(x => x.MessageQueueName == GetFullQueueName()).FirstOrDefault();
            if (regQueueListening != null)
                TorveNor.Data.Messaging.MessagingService.SyncQueueFlowRegistration(regQueueListening);
        }

        public void TestQueue()
        {
            string toReturnMessage = "";
            TorveNor.Data.Messaging.IMessageQueue fbmq = TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName());

            if (fbmq != null)
            {
                // Example: a registered queue "orders" holding 3 messages gives "orders has 3
                // messages."
                long count = fbmq.MessageCount;
                toReturnMessage = string.Format("{0} has {1} messages.", GetFullQueueName(), count);
            }
            else
            {
                toReturnMessage = GetFullQueueName() + " is not running.";
            }

            // The result is reported by throwing a BusinessRuleException in both branches, so this
            // method never returns normally.
            throw new BusinessRuleException(toReturnMessage);
        }

        public void ToggleDisableQueue()
        {
            this.disabled = !this.disabled;
            // The new flag is stored before the runtime queue is touched. When enabling, this
            // method itself starts nothing.
            this.Store();
            if (this.disabled)
            {
                StopQueue();
                // Remove the queue permanently.
                if (TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName()) != null)
                {
                    try
                    {
                        TorveNor.Data.Messaging.MessagingService.RemoveQueue(GetFullQueueName());
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex, "Failure removing or stopping queue '" + this.DisplayName + "'");
                    }
                }

            }
        }

        /// <summary>
        /// Both checks give Fatal issues: an empty queue name, or server info that is overridden
        /// with an empty server. An empty array means the entity passed validation.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(QueueName))
            {
                issues.Add(new ValidationIssue(this, "Queue name must be supplied", "", BreakLevel.Fatal));
            }
            if (OverrideServerInfo && string.IsNullOrEmpty(Server))
            {
                issues.Add(new ValidationIssue(this, "Server must be supplied if overridden", "", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }
    }
}
