using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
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

namespace Decisions.Kafka
{
    /// <summary>
    /// Module settings: the default connection of every Kafka queue that does not use its own
    /// (bootstrap servers and SSL files) and the additional client configuration that all queues
    /// use. At startup it registers the Kafka queue actions and starts the stored queues.
    /// </summary>
    public class KafkaMQSettings : AbstractModuleSettings, IInitializable, INotifyPropertyChanged
    {
        private static Log log = new Log("Kafka MQ Settings");
        private const string SECTION_SETTINGS = "Default Kafka Settings";

        [WritableValue, ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private KafkaServerInfo[] bootstrapServers;

        [WritableValue, ORMField]
        private bool useSsl;

        [WritableValue, ORMField]
        private string sslFileCa;

        [WritableValue, ORMField]
        private string sslFileCert;

        [WritableValue, ORMField]
        private string sslFileKey;

        [WritableValue, ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private KafkaConfigPair[] additionalConfig;

        private ORM<KafkaMessageQueue> orm = new ORM<KafkaMessageQueue>();

        public KafkaMQSettings()
        {
            EntityName = "Kafka Settings";
        }

        /// <summary>
        /// Runs a new ORM fetch on every access.
        /// </summary>
        internal KafkaMessageQueue[] Queues => orm.Fetch(false, false);

        [DataMember]
        [PropertyClassification(0, "Bootstrap Servers", SECTION_SETTINGS)]
        public KafkaServerInfo[] BootstrapServers { get { return bootstrapServers; } set { bootstrapServers = value; OnPropertyChanged("BootstrapServers"); } }

        [DataMember]
        [PropertyClassification(10, "Use SSL", SECTION_SETTINGS)]
        public bool UseSsl { get { return useSsl; } set { useSsl = value; OnPropertyChanged("UseSsl"); } }

        [DataMember]
        [PropertyClassification(20, "CA File Path", SECTION_SETTINGS)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileCa { get { return sslFileCa; } set { sslFileCa = value; OnPropertyChanged("SslFileCa"); } }

        [DataMember]
        [PropertyClassification(30, "Cert File Path", SECTION_SETTINGS)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileCert { get { return sslFileCert; } set { sslFileCert = value; OnPropertyChanged("SslFileCert"); } }

        [DataMember]
        [PropertyClassification(40, "Private Key File Path", SECTION_SETTINGS)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileKey { get { return sslFileKey; } set { sslFileKey = value; OnPropertyChanged("SslFileKey"); } }

        /// <summary>
        /// Client configuration entries (librdkafka names) applied after the built-in ones, to every
        /// queue.
        /// </summary>
        [DataMember]
        [PropertyClassification(50, "Additional Configuration", SECTION_SETTINGS)]
        public KafkaConfigPair[] AdditionalConfig { get { return additionalConfig; } set { additionalConfig = value; OnPropertyChanged("AdditionalConfig"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Actions are registered before the queue sync, so a failed sync still leaves them in place.
        /// Sync errors are logged and not rethrown, so startup goes on.
        /// </summary>
        public void Initialize()
        {
            var addQueueAction = new AddEntityAction(typeof(KafkaMessageQueue), "Add Kafka Queue", "Add Kafka Queue", "Add Kafka Queue")
            {
                DisplayType = ActionDisplayType.Secondary
            };
            MessageQueueFolderBehavior.RegisterMessageQueueCreateAction(addQueueAction);
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Resync Queues", "Control", SyncQueues), "Kafka");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Start Queues", "Control", StartQueues), "Kafka");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Stop Queues", "Control", StopQueues), "Kafka");
            MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Test Queues", "Control", TestQueues), "Kafka");
            MessageQueueFlowRegistration.RegisterMessageQueueExport(FindKafkaQueue);
            try
            {
                SyncQueues(ModuleSettingsAccessor<KafkaMQSettings>.GetSettings().Queues, true);
            }
            catch (Exception e)
            {
                log.Error(e, "Could not initialize Kafka message queues. Messaging may not be functional currently.");
            }
        }

        /// <summary>
        /// Matches display_name exactly; the first match when names repeat, null when none does.
        /// </summary>
        internal IORMEntity FindKafkaQueue(string name)
        {
            return orm.Fetch(new WhereCondition[] { new FieldWhereCondition("display_name", QueryMatchType.Equals, name) }, false, false).FirstOrDefault();
        }

        /// <summary>
        /// Only folder administrators, portal administrators or account administrators get actions.
        /// The folder permission is read under a system context.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            FolderPermission permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), EntityFolderID, account.AccountID);
            if ((permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
            {
                return new BaseActionType[]
                {
                    new EditEntityAction(GetType(), "Edit", null) { IsDefaultGridAction = true },
                    new SimpleAction("Resync Queues", "Manage", SyncQueues),
                    new SimpleAction("Test Queues", "Manage", TestQueues),
                    new SimpleAction("Stop Queues", "Control", StopQueues),
                    new SimpleAction("Start Queues", "Control", StartQueues),
                };
            }
            return new BaseActionType[0];
        }

        /// <summary>
        /// Only restarts the queues already registered; it re-creates none.
        /// </summary>
        private void StartQueues()
        {
            SyncQueues(Queues, false);
        }

        private void StopQueues()
        {
            foreach (KafkaMessageQueue queue in Queues)
            {
                queue.StopQueue();
            }
        }

        public void SyncQueues()
        {
            SyncQueues(Queues, true);
        }

        /// <summary>
        /// Always ends by throwing a BusinessRuleException, which carries the report to the
        /// administrator; queues not registered with the messaging service are left out of it.
        /// </summary>
        public void TestQueues()
        {
            var queues = ModuleSettingsAccessor<KafkaMQSettings>.GetSettings().Queues;
            StringBuilder results = new StringBuilder();
            if (queues.Length == 0)
            {
                results.Append("No message queues configured.");
            }
            foreach (KafkaMessageQueue queue in queues)
            {
                var foundQueue = MessagingService.GetQueueByName(queue.GetFullQueueName());
                if (foundQueue != null)
                {
                    results.AppendLine($"{queue.GetFullQueueName()} has {foundQueue.MessageCount} messages.");
                }
            }
            throw new BusinessRuleException(results.ToString());
        }

        /// <summary>
        /// Stops every stored queue, then (full restart) replaces each queue's running instance with
        /// a new one, or (otherwise) restarts the running instances. A failing queue is logged and
        /// the others go on; one error for all failures is thrown at the end.
        /// </summary>
        public void SyncQueues(KafkaMessageQueue[] queues, bool fullRestart)
        {
            log.Warn("Stopping all queues before restarting.");
            StopQueues();
            if (queues == null || queues.Length == 0)
            {
                return;
            }
            bool wasFailure = false;
            if (fullRestart)
            {
                log.Warn("Unregistering queues from messaging service.");
                foreach (KafkaMessageQueue queue in queues)
                {
                    var running = MessagingService.GetQueueByName(queue.GetFullQueueName());
                    if (running != null)
                    {
                        try
                        {
                            (running as KafkaMessageQueueImpl)?.Dispose();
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
            foreach (KafkaMessageQueue queue in queues)
            {
                if (fullRestart)
                {
                    try
                    {
                        var queueImpl = new KafkaMessageQueueImpl(queue);
                        MessagingService.AddQueue(queueImpl);
                        queueImpl.Start();
                    }
                    catch (Exception e)
                    {
                        log.Error(e, "Failure starting queue.");
                        wasFailure = true;
                    }
                }
                else
                {
                    (MessagingService.GetQueueByName(queue.GetFullQueueName()) as KafkaMessageQueueImpl)?.Restart();
                }
            }

            new StartupMessageHandlers().Initialize();
            if (wasFailure)
            {
                throw new BusinessRuleException("Some queues could not connect or failed.  Please check logs for more information.");
            }
        }
    }
}
