/*
 * Defines a Kafka message-queue entity that is stored through the ORM, edited in the designer, and
 * turned into a running KafkaMessageQueueImpl registered with MessagingService under its display
 * name. Connection details come either from the entity's own advanced fields or from module-wide
 * KafkaMQSettings, and GetConfigDictionary merges them into a Kafka client config. The save
 * lifecycle works in order: BeforeSave fixes the group id, blocks topic changes and records the
 * old name; AfterSave then drops a renamed registration and fully resyncs the queue. Consumed
 * offsets are persisted per partition as KafkaMessageQueueOffset rows. An optional hidden key flow
 * is created, renamed and deleted alongside the queue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using Confluent.Kafka;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

namespace Decisions.Kafka
{
    /// <summary>
    /// The RestrictEntityFolder attribute ties these entities to the message queues folder, which
    /// is the same folder EnsureChildFlow uses for the generated key flow.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [ValidationRules]
    [Exportable]
    [RestrictEntityFolder("MESSAGE_QUEUES_FOLDER_ID")]
    public class KafkaMessageQueue : AbstractFolderEntity, INotifyPropertyChanged, IValidationSource, IExportable
    {
        /// <summary>
        /// Shared by every queue instance, so log lines from all Kafka queues go to the same "Kafka
        /// Messaging" category.
        /// </summary>
        private static Log log = new Log("Kafka Messaging");
        private const string SECTION_SETTINGS = "Settings";
        private const string SECTION_ADVANCED_SETTINGS = "Advanced Settings";

        /// <summary>
        /// This is the ORM primary key, and offset rows reference it through their queue_id column.
        /// CommitOffset, FetchOffset, AfterDelete and GetExportEntities all build or match offset
        /// records from this value.
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string id;
        [DataMember]
        [PropertyHidden]
        public string Id { get { return id; } set { id = value; } }

        [ORMField, WritableValue]
        private string displayName;
        [DataMember]
        [ExcludeInDescription]
        [PropertyClassification(0, "Display Name", SECTION_SETTINGS)]
        public string DisplayName { get { return displayName; } set { displayName = value; OnPropertyChanged("DisplayName"); } }

        [ORMField, WritableValue]
        private string topic;
        [DataMember]
        [PropertyClassification(10, "Topic", SECTION_SETTINGS)]
        public string Topic { get { return topic; } set { topic = value; OnPropertyChanged("Topic"); } }

        [PropertyHidden]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }
        [PropertyHidden]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        // advanced settings
        [ORMField, WritableValue]
        private bool showAdvanced;
        [DataMember]
        [ExcludeInDescription]
        [PropertyClassification(20, "Show Advanced Settings", SECTION_SETTINGS)]
        public bool ShowAdvanced { get { return showAdvanced; } set { showAdvanced = value; OnPropertyChanged("ShowAdvanced"); } }

        [ORMField, WritableValue]
        private bool overrideConnection;
        [DataMember]
        [PropertyClassification(30, "Use Custom Connection Info", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public bool OverrideConnection { get { return overrideConnection; } set { overrideConnection = value; OnPropertyChanged("OverrideConnection"); } }

        /// <summary>
        /// A server array does not fit a plain column, so it is stored as XML through the
        /// serializing field converter.
        /// </summary>
        [WritableValue, ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private KafkaServerInfo[] bootstrapServers;
        [DataMember]
        [PropertyClassification(40, "Bootstrap Servers", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideConnection", false)]
        public KafkaServerInfo[] BootstrapServers { get { return bootstrapServers; } set { bootstrapServers = value; OnPropertyChanged("BootstrapServers"); } }

        [WritableValue, ORMField]
        private bool useSsl;
        [DataMember]
        [PropertyClassification(50, "Use SSL", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideConnection", false)]
        public bool UseSsl { get { return useSsl; } set { useSsl = value; OnPropertyChanged("UseSsl"); } }

        [WritableValue, ORMField]
        private string sslFileCa;
        [DataMember]
        [PropertyClassification(60, "CA File Path", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideConnection", false)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileCa { get { return sslFileCa; } set { sslFileCa = value; OnPropertyChanged("SslFileCa"); } }

        [WritableValue, ORMField]
        private string sslFileCert;
        [DataMember]
        [PropertyClassification(70, "Cert File Path", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideConnection", false)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileCert { get { return sslFileCert; } set { sslFileCert = value; OnPropertyChanged("SslFileCert"); } }

        [WritableValue, ORMField]
        private string sslFileKey;
        [DataMember]
        [PropertyClassification(80, "Private Key File Path", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("OverrideConnection", false)]
        [BooleanPropertyHidden("UseSsl", false)]
        public string SslFileKey { get { return sslFileKey; } set { sslFileKey = value; OnPropertyChanged("SslFileKey"); } }

        [ORMField, WritableValue]
        private string groupID;
        [DataMember]
        [PropertyHidden] // hiding because if this changes, the members of the group would have to be reassigned to partitions
        public string GroupID { get { return groupID; } set { groupID = value; OnPropertyChanged("GroupID"); } }

        [ORMField, WritableValue]
        private bool getMessagesfromSpecificPartition;
        [DataMember]
        [PropertyClassification(110, "Get Messages from Specific Partition", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public bool GetMessagesFromSpecificPartition { get { return getMessagesfromSpecificPartition; } set { getMessagesfromSpecificPartition = value; OnPropertyChanged("GetMessagesFromSpecificPartition"); } }

        [ORMField, WritableValue]
        private int getFromPartition;
        [DataMember]
        [PropertyClassification(120, "Get from Partition", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [BooleanPropertyHidden("GetMessagesFromSpecificPartition", false)]
        public int GetFromPartition { get { return getFromPartition; } set { getFromPartition = value; OnPropertyChanged("GetFromPartition"); } }

        [ORMField, WritableValue]
        private KafkaMessageHandlingPreference messageHandlingPreference;
        [DataMember]
        [PropertyClassification(130, "Message Handling Preference", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public KafkaMessageHandlingPreference MessageHandlingPreference { get { return messageHandlingPreference; } set { messageHandlingPreference = value; OnPropertyChanged("MessageHandlingPreference"); } }

        [ORMField, WritableValue]
        private KafkaMessagePartitionPreference messagePartitionPreference;
        [DataMember]
        [PropertyClassification(140, "Message Partition Configuration", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        public KafkaMessagePartitionPreference MessagePartitionPreference
        {
            get { return messagePartitionPreference; }
            set
            {
                messagePartitionPreference = value;
                // Choosing IncludeKey creates the hidden key flow at once if none exists yet.
                // Switching away from IncludeKey leaves an existing flow and keyFlowId in place.
                if (value == KafkaMessagePartitionPreference.IncludeKey)
                {
                    EnsureChildFlow();
                }
                OnPropertyChanged("MessagePartitionPreference");
            }
        }

        [ORMField, WritableValue]
        private int postToPartition;
        [DataMember]
        [PropertyClassification(150, "Post to Partition", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [PropertyHiddenByValue("MessagePartitionPreference", KafkaMessagePartitionPreference.SpecificPartition, false)]
        public int PostToPartition { get { return postToPartition; } set { postToPartition = value; OnPropertyChanged("PostToPartition"); } }

        [ORMField, WritableValue]
        private string keyFlowId;
        [DataMember]
        [ExcludeInDescription]
        [ElementRegistrationPickerEditor(
            new ElementType[] { ElementType.Flow },
            typeof(KafkaKeyFlowBehavior),
            PickerActions.Reset
        )]
        [PropertyClassification(160, "Key Flow", SECTION_SETTINGS, SECTION_ADVANCED_SETTINGS)]
        [BooleanPropertyHidden("ShowAdvanced", false)]
        [PropertyHiddenByValue("MessagePartitionPreference", KafkaMessagePartitionPreference.IncludeKey, false)]
        public string KeyFlowId { get { return keyFlowId; } set { keyFlowId = value; OnPropertyChanged("KeyFlowId"); } }

        /// <summary>
        /// This ORM instance is used for single-record lookups in FetchOffset; the other methods
        /// create their own ORM instances.
        /// </summary>
        private ORM<KafkaMessageQueueOffset> offsetOrm = new ORM<KafkaMessageQueueOffset>();

        public KafkaMessageQueue() { }

        public KafkaMessageQueue(string connectionString, string queueName)
        {
        }

        /// <summary>
        /// The display name is the key under which the running queue is looked up, added and
        /// removed in MessagingService, so renaming the queue changes its registration key.
        /// </summary>
        internal string GetFullQueueName()
        {
            return DisplayName;
        }

        public override string ToString()
        {
            return GetFullQueueName();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The actions are offered if the account has CanUse on the entity's folder, holds the
        /// portal administrator module right, or is an administrator. For example, a user with only
        /// CanView and no admin right fails all three checks and gets an empty array. The folder
        /// permission is read under a SystemUserContext, so the lookup itself does not depend on
        /// the caller's own rights.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            Account account = userContext.GetAccount();
            FolderPermission permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), this.EntityFolderID, account.AccountID);
            // The expression reads as not (lacks CanUse and lacks portal admin right), or is
            // administrator. Any one of those grants is enough.
            bool useCheck = !((FolderPermission.CanUse != (FolderPermission.CanUse & permission)) &&
                (account.GetUserRights<PortalAdministratorModuleRight>() == null)) || account.IsAdministrator();
            if (useCheck) return new BaseActionType[] {
                new EditEntityAction(typeof(KafkaMessageQueue), "Edit Queue", "Edit Queue"),
                new SimpleAction("Start Queue", "Control", StartQueue),
                new SimpleAction("Stop Queue", "Control", StopQueue),
                new SimpleAction("Resync Queue", "Control", SyncQueue),
                new SimpleAction("Test Queue", "Control", TestQueue)
            };
            else return new BaseActionType[0];
        }

        /// <summary>
        /// Holds the topic as last loaded or saved; BeforeSave and GetValidationIssues compare
        /// against it to reject topic changes. It stays null for a new queue that has never been
        /// read or saved.
        /// </summary>
        private string topicAfterRead;
        /// <summary>
        /// BeforeSave sets this and AfterSave reads it and then clears it, so it only carries the
        /// prior name across a single save.
        /// </summary>
        private string previousQueueName;

        public override void AfterRead()
        {
            base.AfterRead();
            topicAfterRead = topic;
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // Generated once and then kept, so the consumer group stays stable across saves. A
            // queue saved with a null group id gets "group_" followed by a new GUID.
            if (groupID == null) groupID = "group_" + Guid.NewGuid().ToString();

            // Throwing here stops the save before anything is stored. The same rule also appears
            // as a fatal validation issue.
            if (topicAfterRead != null && topicAfterRead != topic)
            {
                throw new Exception("Can't change topic of Kafka queue once created");
            }
            topicAfterRead = topic;

            // Remembers the name the queue was last saved under, so a renamed queue can be unregistered.
            previousQueueName = base.EntityName;
            // EntityName is overwritten with DisplayName on every save. Any value typed into the
            // hidden EntityName property is therefore replaced.
            base.EntityName = DisplayName;

            // update KeyFlow's name since it depends on this queue's name
            if (keyFlowId != null)
            {
                // After a rename such as "Orders" to "Billing", the key flow is renamed from
                // "Orders_KeyFlow" to "Billing_KeyFlow". It is only stored when the name actually
                // differs.
                ElementRegistration keyFlow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), keyFlowId);
                string correctKeyFlowName = DisplayName + "_KeyFlow";
                if (keyFlow != null && keyFlow.EntityName != correctKeyFlowName)
                {
                    keyFlow.EntityName = correctKeyFlowName;
                    keyFlow.Store();
                }
            }
        }

        public override void AfterDelete()
        {
            // Disposal failures are logged and swallowed, so deletion still unregisters the queue
            // and removes its related data.
            IMessageQueue queue = MessagingService.GetQueueByName(GetFullQueueName());
            if (queue is KafkaMessageQueueImpl impl)
            {
                try
                {
                    impl.Dispose();
                }
                catch (Exception ex2)
                {
                    log.Error(ex2, "Queue dispose failed, probably already closed.");
                }
            }
            MessagingService.RemoveQueue(GetFullQueueName());

            // when the queue is deleted, also delete the generated KeyFlow
            if (keyFlowId != null)
            {
                ElementRegistration keyFlow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), keyFlowId);
                if (keyFlow != null)
                {
                    // ClearData runs before Delete, so the generated flow's stored configuration
                    // is removed along with its registration.
                    keyFlow.ClearData();
                    keyFlow.Delete();
                }
            }

            var offsetOrm = new ORM<KafkaMessageQueueOffset>();
            // Removes every saved partition offset for this queue. A new queue with the same topic
            // would otherwise have nothing to reuse, because offsets are keyed by this entity's
            // Id.
            offsetOrm.Delete(new FieldWhereCondition("queue_id", QueryMatchType.Equals, Id));

            base.AfterDelete();
        }

        public override void AfterSave()
        {
            // This only applies when the name changed during this save. The old registration must
            // be removed by its previous name, because SyncQueue below looks up the queue only
            // under the current name.
            if (!string.IsNullOrEmpty(previousQueueName) && previousQueueName != GetFullQueueName())
            {
                var oldQueue = MessagingService.GetQueueByName(previousQueueName);
                if (oldQueue != null)
                {
                    try
                    {
                        (oldQueue as KafkaMessageQueueImpl)?.Dispose();
                        MessagingService.RemoveQueue(previousQueueName);
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2, "Failure removing or stopping queue '" + previousQueueName + "'");
                    }
                }
            }
            previousQueueName = null;
            // Every save ends in a full restart, so edited connection or partition settings take
            // effect through a freshly built KafkaMessageQueueImpl.
            SyncQueue(true);

            base.AfterSave();
        }

        /// <summary>
        /// Does nothing when keyFlowId points to an existing registration. If the id is set but the
        /// registration is gone, a new flow is created and keyFlowId is replaced with the new id.
        /// Reads DisplayName for the flow name, so for a queue "Orders" the flow is
        /// "Orders_KeyFlow".
        /// </summary>
        public void EnsureChildFlow()
        {
            if (keyFlowId != null)
            {
                ElementRegistration keyFlow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), keyFlowId);
                if (keyFlow != null)
                {
                    return; // already exists
                }
            }

            log.Debug("Creating child flow for Kafka queue '" + DisplayName + "'");

            // create a flow to use as a child
            string keyFlowName = DisplayName + "_KeyFlow";
            // The flow is registered in the message queues folder before its content is built,
            // because the registration must exist to be marked hidden and to receive the
            // serialized flow data below.
            keyFlowId = ConfigurationStorageService.Instance.CreateFlowWithId(UserContextHolder.GetCurrent(), null, "MESSAGE_QUEUES_FOLDER_ID", keyFlowName);
            ElementRegistration reg = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), keyFlowId);
            if (reg == null) throw new Exception(string.Format("flow '{0}' was not created", keyFlowId));
            reg.Hidden = true;
            Flow childFlow = reg.CreateObject<Flow>();
            // Setting KafkaKeyFlowBehavior ties this flow to the same behavior type that the
            // KeyFlowId picker filters on, so the generated flow can be picked there.
            childFlow.SetFlowBehaviorType(typeof(KafkaKeyFlowBehavior));

            childFlow.Input = new FlowInputDataDescription[] {
                new FlowInputDataDescription("Message", true, false, new QuameVex(typeof(byte))),
            };

            // The flow's end step is given a single "Key" output, typed the same way as the
            // "Message" input. Flows without an end step keep their default outputs.
            EndStep endStep = childFlow.Steps.FirstOrDefault(x => x.Step is EndStep).Step as EndStep;
            if (endStep != null)
            {
                endStep.DataDefinitions = new PlaceholderData[] {
                    new PlaceholderData(new QuameVex(typeof(byte)), "Key", true),
                };
            }

            // The flow object is serialized and saved together with its hidden registration, which
            // persists both the structure and the Hidden flag.
            byte[] data = ObjectGraphSerializer.Serialize(childFlow);
            ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), reg, data);
        }

        /// <summary>
        /// This is read fresh from module settings on each access, so a change to the global Kafka
        /// settings is picked up the next time a config is built.
        /// </summary>
        public KafkaMQSettings Settings => ModuleSettingsAccessor<KafkaMQSettings>.GetSettings();
        /// <summary>
        /// With OverrideConnection off, the module's servers are used even if the queue has its own
        /// list. Two servers are joined as "first,second" using each KafkaServerInfo's ToString,
        /// and a null list yields an empty string.
        /// </summary>
        public string GetBootstrapServersAsString()
        {
            var sep = ",";
            var info = OverrideConnection ? BootstrapServers : Settings.BootstrapServers;
            if (info == null)
            {
                info = new KafkaServerInfo[0];
            }
            return string.Join(sep, info.Select(x => x.ToString()));
        }
        public bool GetUseSsl() => OverrideConnection ? UseSsl : Settings.UseSsl;
        public string GetSslFileCa() => OverrideConnection ? SslFileCa : Settings.SslFileCa;
        public string GetSslFileCert() => OverrideConnection ? SslFileCert : Settings.SslFileCert;
        public string GetSslFileKey() => OverrideConnection ? SslFileKey : Settings.SslFileKey;
        /// <summary>
        /// Additional config always comes from the module settings; a queue has no per-queue extra
        /// entries.
        /// </summary>
        public KafkaConfigPair[] GetAdditionalConfig() => Settings.AdditionalConfig;
        /// <summary>
        /// Builds the Kafka client config from defaults, optional SSL entries, and then the
        /// module's additional pairs. "auto.offset.reset" set to "smallest" makes a consumer with
        /// no committed offset start at the oldest available message. "batch.num.messages" of 1
        /// keeps producer batches to one message.
        /// </summary>
        public Dictionary<string, object> GetConfigDictionary()
        {
            // configuration reference: https://docs.confluent.io/5.5.1/clients/librdkafka/CONFIGURATION_8md_source.html
            var additionalConfig = GetAdditionalConfig();
            var bootstrapServers = GetBootstrapServersAsString();
            var dict = new Dictionary<string, object>()
            {
                { "bootstrap.servers", bootstrapServers },
                { "group.id", GroupID },
                { "client.id", "Decisions.Kafka_" + GroupID },
                { "auto.offset.reset", "smallest" },
                { "batch.num.messages", 1 },
            };
            // SSL is decided by GetUseSsl, so with OverrideConnection off the module's SSL switch
            // and file paths apply rather than the queue's own fields.
            if (GetUseSsl())
            {
                dict.Add("security.protocol", "ssl");
                dict.Add("ssl.ca.location", GetSslFileCa());
                dict.Add("ssl.certificate.location", GetSslFileCert());
                dict.Add("ssl.key.location", GetSslFileKey());
            }
            if (additionalConfig != null)
            {
                foreach (var item in additionalConfig)
                {
                    // The indexer is used rather than Add, so additional pairs can override any
                    // default. For example, an entry "batch.num.messages" = 100 replaces the 1 set
                    // above, and a duplicate name keeps the last value instead of throwing.
                    dict[item.Name] = item.Value;
                }
            }
            return dict;
        }
        /// <summary>
        /// Each partition has one record, keyed by Id + "_partition_" + partition. For queue "q1"
        /// and partition 2, the key is "q1_partition_2", and storing again under that key records
        /// the latest offset.
        /// </summary>
        internal void CommitOffset(int partition, long offset)
        {
            new KafkaMessageQueueOffset()
            {
                id = Id + "_partition_" + partition,
                queue_id = Id,
                partition = partition,
                offset = offset,
            }.Store();
        }
        /// <summary>
        /// Returns null when this partition has never had an offset committed.
        /// </summary>
        internal long? FetchOffset(int partition)
        {
            KafkaMessageQueueOffset item = offsetOrm.Fetch(Id + "_partition_" + partition, false, false);
            if (item != null) return item.offset;
            else return null;
        }
        /// <summary>
        /// The stored value is the last handled offset, so consumption resumes one past it. A
        /// stored 41 gives Offset(42), and no record gives Offset.Beginning.
        /// </summary>
        internal Offset GetNextOffset(int partition)
        {
            var offset = FetchOffset(partition);
            if (offset != null) return new Offset(offset.Value + 1);
            else return Offset.Beginning;
        }

        /// <summary>
        /// Fatal issues are reported for a missing display name or topic, a changed topic, and
        /// missing SSL files. The SSL checks look at the queue's own UseSsl and file fields, not at
        /// the values resolved from module settings.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> ret = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(this.DisplayName)) ret.Add(new ValidationIssue("Display name is required", "", BreakLevel.Fatal));
            if (string.IsNullOrEmpty(this.Topic)) ret.Add(new ValidationIssue("Topic is required", "", BreakLevel.Fatal));
            if (this.topicAfterRead != null && this.topicAfterRead != this.Topic) ret.Add(new ValidationIssue("Topic can't be changed after creation. Create a new queue instead.", "", BreakLevel.Fatal));

            if (this.UseSsl)
            {
                if (string.IsNullOrEmpty(this.SslFileCa)) ret.Add(new ValidationIssue("CA file is missing", "", BreakLevel.Fatal));
                if (string.IsNullOrEmpty(this.SslFileCert)) ret.Add(new ValidationIssue("Cert file is missing", "", BreakLevel.Fatal));
                if (string.IsNullOrEmpty(this.SslFileKey)) ret.Add(new ValidationIssue("Private key file is missing", "", BreakLevel.Fatal));
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Starting is done as a full resync, so it also replaces any queue already registered
        /// under this name.
        /// </summary>
        public void StartQueue() => SyncQueue();
        /// <summary>
        /// Only stops a queue that is registered and is a KafkaMessageQueueImpl; the registration
        /// stays in MessagingService. Errors are logged and not rethrown.
        /// </summary>
        public void StopQueue()
        {
            var messageQueue = TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName());
            if (messageQueue is KafkaMessageQueueImpl impl)
            {
                try
                {
                    impl.Stop();
                }
                catch (Exception ex2)
                {
                    log.Error(ex2, "Queue Stop failed, probably already closed.");
                }
            }
        }
        public void SyncQueue() => SyncQueue(true);
        /// <summary>
        /// First stops the queue. With fullRestart set, it disposes and unregisters the current
        /// instance, then builds, registers and starts a new one from the current settings, and a
        /// start failure becomes a BusinessRuleException shown to the user. Without fullRestart,
        /// the existing instance is restarted in place, and nothing happens if none is registered.
        /// Either way, the first flow registration bound to this queue name is then re-synced.
        /// </summary>
        public void SyncQueue(bool fullRestart)
        {
            log.Warn("Stopping queue '" + DisplayName + "' before restarting.");
            this.StopQueue();
            if (fullRestart)
            {
                log.Warn("Unregistering queue '" + DisplayName + "' from messaging service.");
                var oldQueue = MessagingService.GetQueueByName(GetFullQueueName());
                if (oldQueue != null)
                {
                    try
                    {
                        ((oldQueue as KafkaMessageQueueImpl)).Dispose();
                        MessagingService.RemoveQueue(GetFullQueueName());
                    }
                    catch (Exception ex2)
                    {
                        log.Error(ex2, "Failure removing or stopping queue '" + DisplayName + "'");
                    }
                }
            }

            log.Warn("Restarting queue '" + DisplayName + "'");
            if (fullRestart)
            {
                try
                {
                    // The new instance is constructed from this entity, so it reads connection,
                    // offset and partition settings through this object's getters.
                    KafkaMessageQueueImpl queue = new KafkaMessageQueueImpl(this);
                    MessagingService.AddQueue(queue);
                    queue.Start();
                }
                catch (Exception ex)
                {
                    log.Error(ex, "Failure starting queue '" + DisplayName + "'");
                    throw new BusinessRuleException("Queue '" + DisplayName + "' could not connect or failed.  Please check logs for more information.");
                }
            }
            else
            {
                IMessageQueue q = MessagingService.GetQueueByName(GetFullQueueName());
                if (q != null) (q as KafkaMessageQueueImpl).Restart();
            }

            // Only the first matching registration is re-synced, matched on the current full queue
            // name.
            MessageQueueFlowRegistration reg = EntityCache<MessageQueueFlowRegistration>.GetCache().AllEntities.Where(x => x.MessageQueueName == GetFullQueueName()).FirstOrDefault();
            if (reg != null) MessagingService.SyncQueueFlowRegistration(reg);
        }
        /// <summary>
        /// Ends by throwing a BusinessRuleException in both branches, which carries the result text
        /// to the user. For example, it reports "Orders has 5 messages." for a running queue, or
        /// "Orders is not running." otherwise.
        /// </summary>
        public void TestQueue()
        {
            string response = "";
            IMessageQueue q = TorveNor.Data.Messaging.MessagingService.GetQueueByName(GetFullQueueName());
            if (q != null)
            {
                long count = q.MessageCount;
                response = string.Format("{0} has {1} messages.", GetFullQueueName(), count);
            }
            else
                response = GetFullQueueName() + " is not running.";

            throw new BusinessRuleException(response);
        }

        /// <summary>
        /// Exports go with the queue: the generated key flow registration, if it still exists, and
        /// every offset row whose queue_id matches this queue's id.
        /// </summary>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            var orm = new ORM<KafkaMessageQueueOffset>();
            List<IORMEntity> toExport = new List<IORMEntity>();
            if (!string.IsNullOrEmpty(keyFlowId))
            {
                var keyFlow = ConfigurationStorageService.Instance.GetByID(UserContextHolder.GetCurrent(), keyFlowId);
                if (keyFlow != null) toExport.Add(keyFlow);
            }
            toExport.AddRange(orm.Fetch(new FieldWhereCondition("queue_id", QueryMatchType.Equals, id)));
            return toExport.ToArray();
        }
    }
}
