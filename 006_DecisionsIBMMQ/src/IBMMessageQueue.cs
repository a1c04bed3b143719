/*
 * Defines a stored IBM MQ queue entity that lives in a restricted folder. It holds a display name,
 * a queue name and optional connection overrides, and each empty override falls back to the
 * module-wide settings. Saving copies the display name into the entity name and unregisters any
 * runtime queue still registered under the previous name. It then rebuilds and starts an
 * IBMMessageQueueImpl registered with the messaging service. Every start, stop, resync, test and
 * delete call looks up the running queue by the display name.
 */
using TorveNor;
using TorveNor.Data.Messaging;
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
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Decisions.IBMMQ
{
    /// <summary>
    /// Stored through the ORM and exportable, with instances kept to the folder identified by
    /// MESSAGE_QUEUES_FOLDER_ID; every editable setting raises PropertyChanged when set.
    /// </summary>
    [ORMEntity()]
    [DataContract()]
    [Writable()]
    [Exportable]
    [RestrictEntityFolder("MESSAGE_QUEUES_FOLDER_ID")]
    public class IBMMessageQueue : AbstractFolderEntity, IProcessingQueue, INotifyPropertyChanged, IValidationSource
    {
        const string SECTION_SETTINGS = "Settings";

        /// <summary>
        /// Static, so one log instance is shared by every queue entity.
        /// </summary>
        private static Log log = new Log("IBM MQ");

        /// <summary>
        /// Primary key of the stored entity; it is hidden from the property editor.
        /// </summary>
        [ORMPrimaryKeyField()]
        [WritableValue()]
        private string id;
        [DataMember]
        [PropertyHidden()]
        public string Id { get => id; set => id = value; }


        /// <summary>
        /// Hidden because BeforeSave overwrites EntityName with DisplayName on every save, so edits
        /// here would not last.
        /// </summary>
        [PropertyHidden()]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }
        [PropertyHidden()]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        [ORMField()]
        [WritableValue()]
        private string displayName;
        /// <summary>
        /// The display name is the key under which the runtime queue is registered, so renaming it
        /// makes AfterSave unregister the old registration.
        /// </summary>
        [DataMember]
        [ExcludeInDescription()]
        [PropertyClassification( 0, "Display Name", SECTION_SETTINGS )]
        public string DisplayName
        {
            get => displayName; set
            {
                this.displayName = value;
                OnPropertyChanged(nameof(DisplayName));
            }
        }


        [ORMField()]
        [WritableValue()]
        private string queue;
        /// <summary>
        /// The queue name is required by GetValidationIssues; it is not used as the registration
        /// key.
        /// </summary>
        [DataMember]
        [PropertyClassification( 10, "Queue", SECTION_SETTINGS )]
        public string Queue
        {
            get => queue; set
            {
                this.queue = value;
                OnPropertyChanged(nameof(Queue));
            }
        }


        /// <summary>
        /// Each override field defaults to null, and a null or empty value means the matching
        /// module setting is used instead.
        /// </summary>
        [WritableValue()]
        [ORMField()]
        private string host = null;

        [PropertyClassification( 50, "Override Host Name", SECTION_SETTINGS )]
        [DataMember]
        public string Host { get => host; set { this.host = value; OnPropertyChanged(nameof(Host)); } }

        [WritableValue()]
        [ORMField()]
        private int? port = null;

        /// <summary>
        /// Nullable so that an unset port can be told apart from an explicit value.
        /// </summary>
        [PropertyClassification( 60, "Override Port", SECTION_SETTINGS )]
        [DataMember]
        public int? Port { get => port; set { this.port = value; OnPropertyChanged(nameof(Port)); } }

        [WritableValue()]
        [ORMField()]
        private string queueManager = null;

        [PropertyClassification( 70, "Override Queue Manager", SECTION_SETTINGS )]
        [DataMember]
        public string QueueManager { get => queueManager; set { this.queueManager = value; OnPropertyChanged(nameof(QueueManager)); } }


        [WritableValue()]
        [ORMField()]
        private string channel = null;

        [PropertyClassification( 80, "Override Channel", SECTION_SETTINGS )]
        [DataMember]
        public string Channel { get => channel; set { this.channel = value; OnPropertyChanged(nameof(Channel)); } }

        [WritableValue()]
        [ORMField()]
        private string username = null;

        [PropertyClassification( 90, "Override User Name", SECTION_SETTINGS )]
        [DataMember]
        public string UserName { get => username; set { this.username = value; OnPropertyChanged(nameof(UserName)); } }

        [WritableValue()]
        [ORMField()]
        private string password = null;
        /// <summary>
        /// Kept out of the entity description and shown as password text in the editor.
        /// </summary>
        [ExcludeInDescription()]
        [PropertyClassification( 100, "Override Password", SECTION_SETTINGS )]
        [PasswordText()]
        [DataMember]
        public string Password { get => password; set { this.password = value; OnPropertyChanged(nameof(Password)); } }

        /// <summary>
        /// Returns the display name, not Queue, so every messaging-service lookup for this entity
        /// keys on DisplayName.
        /// </summary>
        internal string GetFullQueueName()
        {
            return this.DisplayName;
        }

        public override string ToString()
        {
            return GetFullQueueName();
        }
        /// <summary>
        /// Effective folder permissions are read under a system user context, so this lookup does
        /// not depend on the caller's own rights.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var acc = userContext.GetAccount();
            var perms = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, acc.AccountID);

            // All CanEdit bits must be set. Folder edit rights, portal administrator rights or the
            // administrator role each unlock the five actions.
            var canEdit = (perms & FolderPermission.CanEdit) == FolderPermission.CanEdit;
            if (canEdit || acc.GetUserRights<PortalAdministratorModuleRight>() != null || acc.IsAdministrator())
            {
                return new BaseActionType[]
                {
                    new EditEntityAction(typeof(IBMMessageQueue), "Edit Queue", "Edit Queue"),
                    new SimpleAction("Start Queue", "Control", StartQueue),
                    new SimpleAction("Stop Queue", "Control", StopQueue),
                    new SimpleAction("Resync Queue", "Control", SyncQueue),
                    new SimpleAction("Test Queue", "Control", TestQueue),
                };
            }

            // Every other caller gets an empty array rather than null.
            return new BaseActionType[0];
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only applies when this is called
        /// without an argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Module settings are fetched again on each access rather than cached, so later changes to
        /// them take effect at the next connection value lookup.
        /// </summary>
        internal IBMMQSettings Settings
        {
            get => ModuleSettingsAccessor<IBMMQSettings>.GetSettings();
        }

        /// <summary>
        /// An empty string counts as unset here, like null. The channel, user name, password and
        /// queue manager getters below follow the same rule.
        /// </summary>
        internal string GetHost()
        {
            if (!string.IsNullOrEmpty(Host))
            {
                return Host;
            }
            return Settings.Host;
        }

        /// <summary>
        /// An explicit port is used as given, even 0. With Port and Settings.Port both null, the
        /// result is 1414.
        /// </summary>
        internal int GetPort()
        {
            if (Port != null)
            {
                return this.Port.GetValueOrDefault();
            }
            return Settings.Port ?? 1414;
        }

        internal string GetChannel()
        {
            if (!string.IsNullOrEmpty(Channel))
            {
                return Channel;
            }
            return Settings.Channel;
        }
        internal string GetUsername()
        {

            if (!string.IsNullOrEmpty(UserName))
            {
                return UserName;
            }
            return Settings.UserName;
        }
        internal string GetPassword()
        {
            if (!string.IsNullOrEmpty(Password))
            {
                return Password;
            }
            return Settings.Password;
        }
        internal string GetQueueManager()
        {
            if (!string.IsNullOrEmpty(QueueManager))
            {
                return QueueManager;
            }
            return Settings.QueueManager;
        }

        /// <summary>
        /// Both checks are fatal and treat null and empty alike, so a queue with neither value
        /// reports two issues.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();

            if (string.IsNullOrEmpty(this.DisplayName))
            {
                validationIssues.Add(new ValidationIssue("Display name is required", "", BreakLevel.Fatal));
            }
            if (string.IsNullOrEmpty(this.Queue))
            {
                validationIssues.Add(new ValidationIssue("Queue is required", "", BreakLevel.Fatal));
            }
            return validationIssues.ToArray();
        }
        /// <summary>
        /// Set in BeforeSave and read and cleared in AfterSave, so it only carries the old name
        /// across a single save.
        /// </summary>
        private string previousQueueName;

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Remembers the name the queue was last saved under, so a renamed queue can be unregistered.
            this.previousQueueName = this.EntityName;
            // Keeps EntityName in step with DisplayName, which is also the registration key.
            this.EntityName = this.DisplayName;
        }
        public override void AfterDelete()
        {
            // Removes the registration under the current display name before the base delete
            // handling runs.
            MessagingService.RemoveQueue(this.GetFullQueueName());
            base.AfterDelete();
        }

        public override void AfterSave()
        {
            // Example: a queue saved as "Orders" and renamed to "OrdersEU" gives previousQueueName
            // "Orders". That differs from the new key, so the old runtime queue is disposed and
            // unregistered.
            if (!string.IsNullOrEmpty(previousQueueName) && previousQueueName != GetFullQueueName())
            {
                var oldQueue = MessagingService.GetQueueByName(previousQueueName);
                if (oldQueue != null)
                {
                    try
                    {
                        (oldQueue as IBMMessageQueueImpl)?.Dispose();
                        MessagingService.RemoveQueue(previousQueueName);
                    }
                    catch (Exception ex)
                    {
                        // Failures are logged, not rethrown, so the save still goes on to register
                        // the queue under its new name.
                        log.Error(ex, "Failure removing or stopping queue '" + previousQueueName + "'");
                    }
                }
            }
            // Cleared before the restart so that a later save does not remove the old name again.
            previousQueueName = null;
            // Each save forces a full restart, so changed connection settings are picked up by a
            // newly built runtime queue.
            SyncQueue(true);
            base.AfterSave();
        }
        public void StartQueue()
        {
            SyncQueue();
        }
        /// <summary>
        /// Does nothing when no IBMMessageQueueImpl is registered under the display name. Stop
        /// errors are logged and swallowed.
        /// </summary>
        public void StopQueue()
        {

            var queue = MessagingService.GetQueueByName(GetFullQueueName()) as IBMMessageQueueImpl;
            if (queue != null)
            {
                try
                {
                    queue.Stop();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Queue Stop failed, probably already closed.");
                }
            }
        }
        /// <summary>
        /// Used by the Start and Resync actions, and always performs a full restart.
        /// </summary>
        public void SyncQueue()
        {
            SyncQueue(true);
        }
        /// <summary>
        /// Always stops first. A full restart unregisters the queue, builds and registers a new
        /// IBMMessageQueueImpl and starts it; otherwise the registered instance is restarted in
        /// place. In both cases the matching flow registration is synced afterwards.
        /// </summary>
        public void SyncQueue(bool fullRestart)
        {
            log.Warn("Stopping queue '" + this.DisplayName + "' before restarting.");
            StopQueue();

            if (fullRestart)
            {
                log.Warn("Unregistering queue '" + this.DisplayName + "' from messaging service.");
                if (MessagingService.GetQueueByName(GetFullQueueName()) != null)
                {
                    try
                    {
                        MessagingService.RemoveQueue(GetFullQueueName());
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
                    IBMMessageQueueImpl impl = new IBMMessageQueueImpl(this);
                    MessagingService.AddQueue(impl);
                    impl.Start();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failure starting queue '" + this.DisplayName + "'");
                    // Start failures are logged with details and surfaced to the user as a
                    // business rule message.
                    throw new BusinessRuleException("Queue '" + this.DisplayName + "' could not connect or failed.  Please check logs for more information.");
                }
            }
            else
            {
                // For a partial restart nothing happens when no queue is registered under the
                // display name.
                var q = MessagingService.GetQueueByName(GetFullQueueName());
                if (q != null)
                {
                    (q as IBMMessageQueueImpl).Restart();
                }
            }
            // Only the first flow registration whose MessageQueueName matches the display name is
            // synced.
            var modelFlowReg = EntityCache<MessageQueueFlowRegistration>.GetCache().AllEntities.Where(x => x.MessageQueueName == GetFullQueueName()).FirstOrDefault();
            if (modelFlowReg != null)
                MessagingService.SyncQueueFlowRegistration(modelFlowReg);
        }
        /// <summary>
        /// Always ends by throwing a BusinessRuleException, even on success, so the result reaches
        /// the user as a message such as "Orders has 3 messages."
        /// </summary>
        public void TestQueue()
        {
            string msg = "";
            var d = MessagingService.GetQueueByName(GetFullQueueName());
            if (d != null)
            {
                var ct = d.MessageCount;
                msg = string.Format("{0} has {1} messages.", GetFullQueueName(), ct);
            }
            else
            {
                msg = GetFullQueueName() + " is not running.";
            }
            throw new BusinessRuleException(msg);
        }
    }
}
