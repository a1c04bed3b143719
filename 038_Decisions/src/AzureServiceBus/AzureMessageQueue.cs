/*
 * Defines the stored settings for one Azure Service Bus queue or topic subscription and manages
 * the matching runtime queue in the messaging service. GetFullQueueName returns the display name,
 * and that name is the key for every MessagingService lookup, add and remove. BeforeSave copies
 * the display name into EntityName and keeps the name the queue was last saved under. AfterSave
 * then drops the runtime queue registered under that old name and calls SyncQueue. SyncQueue stops
 * the queue, unregisters it, builds and starts a new AzureQueueImplementation, and resyncs the
 * matching flow registration. Admin users get edit and control actions that call these same
 * methods.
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
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Decisions.AzureServiceBus
{
    /// <summary>
    /// Persisted through the ORM and data-contract serialization. Only the ORMField fields are
    /// stored columns.
    /// </summary>
    [ORMEntity]
    [DataContract] 

    [Writable]

    [Exportable]
    [RestrictEntityFolder("MESSAGE_QUEUES_FOLDER_ID")]
    public class AzureMessageQueue : AbstractFolderEntity, INotifyPropertyChanged, IValidationSource
    {
        [ORMPrimaryKeyField]
        [WritableValue]
        [DataMember]
        private string id;
        [ORMField]
        [WritableValue]
        [DataMember]
        private string displayName;
        [ORMField]
        [WritableValue]
        [DataMember]
        private AzureMessagingType messagingType;
        /// <summary>
        /// Public and hidden from the editor. Writes made straight to this field, as the
        /// two-argument constructor does, raise no PropertyChanged event; writes through QueueName
        /// do.
        /// </summary>
        [ORMField]
        [WritableValue]
        [DataMember (Name="queueName")]
        [PropertyHidden]
        public string queueName;
        /// <summary>
        /// Only meaningful for TopicSubscription. GetValidationIssues requires it only in that
        /// case.
        /// </summary>
        [ORMField]
        [WritableValue]
        [DataMember]
        private string subscriptionName = null;
        /// <summary>
        /// Stays null unless the two-argument constructor or CustomConnectionString sets it.
        /// </summary>
        [ORMField]
        [WritableValue]
        [PropertyHidden]
        [DataMember]
        public string customConnStr = null;

        /// <summary>
        /// Shared by every instance and writes under the same log name as the worker job and
        /// settings classes.
        /// </summary>
        private static Log log = new Log("Azure Service Bus");

        [PropertyHidden]
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        [PropertyClassificationAttribute(0, "Display Name", "Settings")]
        public string DisplayName
        {
            get
            {
                // An empty display name falls back to queueName, and the fallback is written into
                // the field. Once the getter has run, the name stays fixed. For example, with
                // displayName empty and queueName "orders", DisplayName becomes "orders", and a
                // later QueueName = "billing" leaves DisplayName as "orders".
                if (String.IsNullOrEmpty(displayName))
                {
                    displayName = queueName;
                }
                return displayName;
            }
            set { displayName = value; }
        }

        /// <summary>
        /// Hidden from the editor and passed straight to the base class. BeforeSave overwrites it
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

        [PropertyClassificationAttribute(1, "Messaging Type", "Settings")]
        public AzureMessagingType MessagingType
        {
            get { return messagingType; }
            set
            {
                messagingType = value;
                OnPropertyChanged("MessagingType");
            }
        }

        [PropertyClassificationAttribute(2, "Queue or Topic Name", "Settings")]
        public string QueueName
        {
            get { return queueName; }
            set
            {
                queueName = value;
                OnPropertyChanged("QueueName");
            }
        }

        [PropertyClassificationAttribute(3, "Subscription Name", "Settings")]
        [PropertyHiddenByValue("MessagingType", AzureMessagingType.TopicSubscription, false)]
        public string SubscriptionName
        {
            get { return subscriptionName; }
            set
            {
                subscriptionName = value;
                OnPropertyChanged("SubscriptionName");
            }
        }

        [DataMember]
        [PropertyClassificationAttribute(4, "Custom Connection String", "Settings")]
        public string CustomConnectionString
        {
            get { return customConnStr; }
            set
            {
                customConnStr = value;
                OnPropertyChanged("CustomConnectionString");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the caller's name when none is passed, although every setter
        /// here passes it explicitly. With no subscribers, the null-conditional invoke does
        /// nothing.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public AzureMessageQueue()
        {
        }

        /// <summary>
        /// Sets the fields directly, so displayName stays null and DisplayName later falls back to
        /// queueName.
        /// </summary>
        public AzureMessageQueue(string connectionString, string queueName)
        {
            customConnStr = connectionString;
            this.queueName = queueName;
        }

        /// <summary>
        /// This registry key is used here and by AzureServiceBusSettings. Renaming the display name
        /// therefore changes which runtime queue the entity addresses.
        /// </summary>
        internal String GetFullQueueName()
        {
            return DisplayName;
        }

        public override string ToString()
        {
            return GetFullQueueName();
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            FolderPermission effective = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            // A user counts as an admin if bit 64 is set in their effective permission on the
            // entity's folder, or if they hold the portal administrator right, or if the account
            // is an administrator. The permission is looked up with a system context. Everyone
            // else gets an empty action list.
            bool isAdmin = 64 == (64 & (int)effective) || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator();
            if (isAdmin)
                return new BaseActionType[] 
                { 
                    new EditEntityAction(typeof(AzureMessageQueue), "Edit Queue", "Edit Queue")
                    , new SimpleAction("Start Queue", "Control", this.StartQueue)
                    , new SimpleAction("Stop Queue", "Control", this.StopQueue)
                    , new SimpleAction("Resync Queue", "Control", this.SyncQueue)
                    , new SimpleAction("Test Queue", "Control", this.TestQueue)
                };
            else
                return new BaseActionType[0];
        }

        /// <summary>
        /// Not persisted. It only carries the pre-save name from BeforeSave to AfterSave in the
        /// same save.
        /// </summary>
        private string previousQueueName;

        public override void BeforeSave()
        {
            base.BeforeSave();
            // Remembers the name the queue was last saved under, so a renamed queue can be unregistered.
            this.previousQueueName = this.EntityName;
            // EntityName is overwritten with the display name, so the next BeforeSave reads the
            // current display name as the previous one.
            this.EntityName = DisplayName;
        }

        public override void AfterDelete()
        {
            // The runtime queue is removed by its current display name before the base delete
            // runs.
            MessagingService.RemoveQueue(GetFullQueueName());
            base.AfterDelete();
        }

        public override void AfterSave()
        {
            // Runs only when an earlier name exists and differs from the current one. For example,
            // a queue saved as "orders" and renamed to "orders-eu" has its "orders" runtime queue
            // disposed and removed. A first save, with an empty EntityName, skips this block.
            if (!String.IsNullOrEmpty(previousQueueName) && previousQueueName != GetFullQueueName())
            {
                IMessageQueue oldQueue = MessagingService.GetQueueByName(previousQueueName);
                if (oldQueue != null)
                {
                    try
                    {
                        (oldQueue as AzureQueueImplementation)?.Dispose();
                        // Dispose and remove share one try block. If Dispose throws, RemoveQueue
                        // is skipped and the error is only logged.
                        MessagingService.RemoveQueue(previousQueueName);
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Failure removing or stopping queue '" + previousQueueName + "'");
                    }
                }
            }
            // Cleared so that a later AfterSave without a preceding BeforeSave cannot act on a
            // stale name.
            previousQueueName = null;
            // A full restart on every save applies changed connection, type or name settings to
            // the runtime queue.
            SyncQueue(true);
            base.AfterSave();
        }

        public void StartQueue()
        {
            SyncQueue();
        }

        public void StopQueue()
        {
            // Only Azure implementations are stopped. If nothing is registered under the name this
            // is a no-op, and errors from Stop are logged, not thrown.
            IMessageQueue impl = MessagingService.GetQueueByName(GetFullQueueName());
            if (impl != null && impl is AzureQueueImplementation azureImpl)
            {
                try
                {
                    azureImpl.Stop();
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
        /// With fullRestart the queue is removed and rebuilt from this entity. Without it, only
        /// Restart is called on the existing implementation. Both paths stop the queue first and
        /// resync the flow registration last.
        /// </summary>
        public void SyncQueue(bool fullRestart)
        {

            log.Warn("Stopping queue '" + DisplayName + "' before restarting.");
            // Stopping first halts the worker loops before the queue is unregistered or restarted.
            this.StopQueue();

            if (fullRestart)
            {
                log.Warn("Unregistering queue '" + DisplayName + "' from messaging service.");
                IMessageQueue messageQueue = MessagingService.GetQueueByName(GetFullQueueName());

                if (messageQueue != null)
                {
                    try
                    {
                        MessagingService.RemoveQueue(GetFullQueueName());
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Failure removing or stopping queue '" + DisplayName + "'");
                    }
                }
            }

            log.Warn("Restarting queue '" + DisplayName + "'");

            if (fullRestart)
            {
                try
                {
                    // Any failure while building, registering or starting the queue is logged. It
                    // is then rethrown as a BusinessRuleException so the user sees it.
                    AzureQueueImplementation queue = new AzureQueueImplementation(this);
                    MessagingService.AddQueue(queue);
                    queue.Start();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failure starting queue '" + DisplayName + "'");
                    throw new BusinessRuleException(
                        "Queue '" + DisplayName + "' could not connect or failed.  Please check logs for more information.");
                }
            }
            else
            {
                IMessageQueue imp = MessagingService.GetQueueByName(GetFullQueueName());
                if (imp != null)
                    (imp as AzureQueueImplementation)?.Restart();
            }

            // Only the first flow registration whose queue name matches is resynced. If none
            // matches, the step is skipped.
            MessageQueueFlowRegistration flow = EntityCache<MessageQueueFlowRegistration>.GetCache()
                .AllEntities.Where(x => x.MessageQueueName == GetFullQueueName()).FirstOrDefault();
            if (flow != null)
                MessagingService.SyncQueueFlowRegistration(flow);            
        }

        public void TestQueue()
        {
            string logMessage = "";
            IMessageQueue messageQueue = MessagingService.GetQueueByName(GetFullQueueName());
            if (messageQueue != null)
            {
                long count = messageQueue.MessageCount;
                {
                    logMessage = $"{GetFullQueueName()} has {count} messages.";
                }
            }
            else
                logMessage = $"{GetFullQueueName()} is not running.";
            // Throws in both cases because the BusinessRuleException is how the message count or
            // the "not running" text reaches the user.
            throw new BusinessRuleException(logMessage);
        }

        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();

            // Both issues are Fatal and are tied to their property names. A Queue type with no
            // subscription name passes.
            if (string.IsNullOrEmpty(QueueName))
                issues.Add(new ValidationIssue(this, "Queue or Topic Name is required", "", BreakLevel.Fatal, "QueueName"));
            if (MessagingType == AzureMessagingType.TopicSubscription && string.IsNullOrEmpty(SubscriptionName))
                issues.Add(new ValidationIssue(this, "Subscription Name is required for topics", "", BreakLevel.Fatal, "SubscriptionName"));

            return issues.ToArray();
        }
    }
}
