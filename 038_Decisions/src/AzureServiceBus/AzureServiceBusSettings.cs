/*
 * Holds the Azure Service Bus module settings and manages all stored AzureMessageQueue entities as
 * a group. Initialize registers create and control actions with the message-queue folder, along
 * with an export lookup by display name. It then fully syncs every stored queue, logging any
 * failure instead of throwing. Queues is fetched from the ORM on each access. If AfterRead finds
 * an XML-serialized queues array, it stores each item as its own entity and clears the field.
 * SyncQueues stops everything, unregisters, recreates and starts each queue, re-initializes the
 * startup message handlers, and reports failures at the end.
 */
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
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
using System.Linq;
using System.Text;

namespace Decisions.AzureServiceBus
{

    public class AzureServiceBusSettings : AbstractModuleSettings, IInitializable
    {
        private ORM<AzureMessageQueue> orm = new ORM<AzureMessageQueue>();
        private static Log log = new Log("Azure Service Bus");

        /// <summary>
        /// Read only by AfterRead. The Queues property ignores this field and queries the ORM
        /// instead.
        /// </summary>
        [ORMField (typeof(ORMXmlSerializedFieldConverter))]
        private AzureMessageQueue[] queues;
        internal AzureMessageQueue[] Queues {
            // Each get runs a new Fetch, so every loop over Queues hits storage and receives fresh
            // entity objects.
            get => this.orm.Fetch();
        }

        /// <summary>
        /// Shown as read-only text. The setter discards any value written to it.
        /// </summary>
        [PropertyClassification(0, "Message Queues", "Settings")]
        [ReadonlyEditor()]
        [ExcludeInDescription]
        public string MovedMessage
        {
            get
            {
                return "Message queues can be found at System / Jobs and Events / Message Queues";
            }
            set
            {
                
            }
        }
       
        [ORMField]
        [PropertyClassification(10, "Default Connection String", "Settings")]
        public string DefaultConnectionString { get; set; }


        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            FolderPermission effective = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            bool isAdmin = 64 == (64 & (int)effective) || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator();
            if (isAdmin)
                return new BaseActionType[] 
                { 
                    new EditEntityAction(this.GetType(), "Edit", "Edit"),
                    new SimpleAction("Resync Queues", "Manage", this.SyncQueues),
                    new SimpleAction("Test Queues", "Manage", this.TestQueues),
                    new SimpleAction("Stop Queues", "Control", this.StopQueues),
                    new SimpleAction("Start Queues", "Control", this.StartQueues),
                };
            else
                return new BaseActionType[0];
        }

        /// <summary>
        /// Starting is the same as a full resync of every stored queue.
        /// </summary>
        private void StartQueues()
        {
            SyncQueues();
        }

        private void StopQueues()
        {
            // Stops the workers of each stored queue but leaves them registered with the messaging
            // service.
            foreach (AzureMessageQueue queue in Queues)
            {
                queue.StopQueue();
            }
        }

        public void Initialize()
        {

            // The sync uses the Queues of this loaded settings instance, although both paths fetch
            // from the same ORM.
            AzureServiceBusSettings settings = ModuleSettingsAccessor<AzureServiceBusSettings>.GetSettings();

            AddEntityAction AddQueueAction = new AddEntityAction(typeof(AzureMessageQueue), "Add Azure Queue", "Add Azure Queue", "Add Azure Queue");
            AddQueueAction.DisplayType = ActionDisplayType.Secondary;
            MessageQueueFolderBehavior.RegisterMessageQueueCreateAction(AddQueueAction);
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Resync Queues", "Control", this.SyncQueues), "Azure");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Start Queues", "Control", this.StartQueues), "Azure");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Stop Queues", "Control", this.StopQueues), "Azure");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Test Queues", "Control", this.TestQueues), "Azure");
            // Lets flow-registration export resolve a queue name to its entity through
            // FindAzureQueue.
            MessageQueueFlowRegistration.RegisterMessageQueueExport(FindAzureQueue);
            // Startup errors are caught so that module initialization finishes even when a queue
            // cannot connect.
            try
            {
                SyncQueues(settings.Queues, true);
            }
            catch (Exception e)
            {
                log.Error(e, "Could not initialize MS Azure queues. Messaging may not be functional currently.");
            }
        }

        internal IORMEntity FindAzureQueue(string name)
        {
            // Matches the display_name column exactly. It returns null when no row matches and the
            // first row when several do.
            return this.orm.Fetch(new WhereCondition[]
            {
                new FieldWhereCondition("display_name", QueryMatchType.Equals, name)
            }).FirstOrDefault();
        }



        public override void AfterRead()
        {
            base.AfterRead();
            // Runs only when the serialized array is present. After each item is stored as its own
            // entity, the field is cleared and the settings are stored again, so this happens
            // once.
            if (queues != null)
            {
                foreach (AzureMessageQueue item in queues)
                {
                    item.Store();
                }
                queues = null;
                this.Store();
            }
        }

        public void SyncQueues()
        {
            SyncQueues(Queues, true);
        }

        public void TestQueues()
        {
            AzureServiceBusSettings settings = ModuleSettingsAccessor<AzureServiceBusSettings>.GetSettings();
            AzureMessageQueue[] queues = settings.Queues;
            StringBuilder sb = new StringBuilder();
            // Always throws so the result reaches the user. Queues not registered with the
            // messaging service are left out. For example, with two stored queues, only one of
            // them registered with 5 messages, the text is just "orders has 5 messages.".
            if (queues.Length == 0)
            {
                sb.Append("No message queues configured.");
            }
            else
            {
                foreach (AzureMessageQueue queue in queues)
                {
                    IMessageQueue messageQueue = MessagingService.GetQueueByName(queue.GetFullQueueName());
                    if (messageQueue != null)
                    {
                        long count = messageQueue.MessageCount;
                        sb.AppendLine(string.Format("{0} has {1} messages.", queue.GetFullQueueName(), count));
                    }
                }
            }
            throw new BusinessRuleException(sb.ToString());
        }

        /// <summary>
        /// With fullRestart false, only the registered implementations are restarted and nothing is
        /// rebuilt.
        /// </summary>
        public void SyncQueues(AzureMessageQueue[] queues, bool fullRestart)
        {

            log.Warn("Stopping all queues before restarting.");
            // This stops the queues stored in the ORM, not the array passed in.
            StopQueues();

            bool anyFailures = false;

            // For a null or empty array only the stop step runs. No handlers are re-initialized
            // and nothing is thrown.
            if (queues != null && queues.Length > 0)
            {

                // Every queue is removed before any is re-created, so each name is free when it is
                // added again.
                if (fullRestart)
                {
                    log.Warn("Unregistering queues from messaging service.");
                    foreach (var queue in queues)
                    {
                        IMessageQueue messageQueue = MessagingService.GetQueueByName(queue.GetFullQueueName());

                        if (messageQueue != null)
                        {
                            try
                            {
                                MessagingService.RemoveQueue(queue.GetFullQueueName());
                            } 
                            catch (Exception e)
                            {
                                log.Error(e, "Failure Removing Queue or Stopping Queue");
                            }
                        }
                    }
                }

                log.Warn("Restarting queues");
                foreach (var queue in queues)
                {
                    if (fullRestart)
                    {
                        try
                        {
                            // A failing queue is logged and flagged, and the loop goes on to start
                            // the rest.
                            AzureQueueImplementation azureQueue = new AzureQueueImplementation(queue);
                            MessagingService.AddQueue(azureQueue);
                            azureQueue.Start();
                        }
                        catch (Exception ex)
                        {
                            log.Error(ex, "Failure starting queue.");
                            anyFailures = true;
                            
                        }
                    }
                    else
                    {
                        IMessageQueue imp = MessagingService.GetQueueByName(queue.GetFullQueueName());
                        if (imp != null)
                            (imp as AzureQueueImplementation)?.Restart();
                    }

                }

                // Now that all the queues are up and running.. Sync the registrations
                new StartupMessageHandlers().Initialize();


                // Thrown only after the handlers have been re-initialized, so the queues that did
                // start keep their flow registrations.
                if (anyFailures)
                {
                    throw new BusinessRuleException("Some queues could not connect or failed.  Please check logs for more information.");
                }
            }
        }
    }
    
}
