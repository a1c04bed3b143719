/*
 * Flow step that sends one bytes message to a configured ActiveMQ queue. Run resolves the queue
 * definition by name, builds a connection factory and a fresh connection for it, then opens an
 * auto-acknowledge session, a destination and a producer. Each of these is disposed by its using
 * block once the send completes. The step inputs supply the payload, an optional persistence
 * choice, optional header pairs that become message properties, and an optional NMS type. The step
 * then ends on Done.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.ActiveMessageQueue
{
    [Writable]
    [ValidationRules]
    [AutoRegisterStep("Put Message in Active Queue", "Integration/ActiveMQ")]
    public class PutMessageInActiveQueue : BaseActiveMQCustomSteps, ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        /// <summary>
        /// Input names: InputData declares them and Run reads the step data under the same keys, so
        /// a rename must change both.
        /// </summary>
        private const string INPUT_MSG_TYPE = "Message Type";
        private const string INPUT_MSG_DATA = "Message Data";
        private const string INPUT_PERSISTENT = "Persistent?";
        private const string INPUT_HEADERS = "Headers";

        [WritableValue]
        private String queueName = null;
        [SelectStringEditor(nameof(QueueNames), SelectStringEditorType.DropdownList, true)]
        public String QueueName { get => queueName; set => queueName = value; }
        public IInputMapping[] DefaultInputs => null;

        [PropertyHidden(true)]
        public String[] QueueNames
        {
            get
            {
                var value = ModuleSettingsAccessor<ActiveMQSettings>.Instance.Queues;
                if (value == null || value.Length == 0)
                {
                    return new string[] { "-- Configure Queues in /System/Settings" };
                }
                return value.Select(x => x.GetFullQueueName()).ToArray();

            }
            set { }
        }



        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(typeof(byte),INPUT_MSG_DATA, true),
                    new DataDescription(new QuameVex(typeof(String)),INPUT_MSG_TYPE, false, true),
                    new DataDescription(typeof(bool), INPUT_PERSISTENT),
                    new DataDescription(new QuameVex(typeof(DataPair)), INPUT_HEADERS, true, true)
                };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]{ new OutcomeScenarioData("Done") };
            }
        }

        public TorveNor.ValidationIssue[] GetValidationIssues()
        {
            List<TorveNor.ValidationIssue> issues = new List<TorveNor.ValidationIssue>();
            return issues.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            var queue = ActiveMQUtils.GetQueueForName(queueName);
            var connectionFactory = ActiveMQUtils.GetConnectionFactoryForQueueDef(queue);
            using (var connection = ActiveMQUtils.GetConnectionFromFactory(connectionFactory, queue))
            {
                using (var session = connection.CreateSession(Apache.NMS.AcknowledgementMode.AutoAcknowledge))
                {
                    using (var destination = session.GetQueue(queue.QueueName))
                    {
                        using (var producer = session.CreateProducer(destination))
                        {
                            object msgPersistent = null;
                            // The delivery mode is set only when the input holds a bool; otherwise
                            // the producer keeps the mode it was created with.
                            if (data.TryGetValue(INPUT_PERSISTENT, out msgPersistent) && msgPersistent is bool)
                            {
                                bool usePersistance = (bool)msgPersistent;
                                producer.DeliveryMode = usePersistance ? Apache.NMS.MsgDeliveryMode.Persistent : Apache.NMS.MsgDeliveryMode.NonPersistent;
                            }
                            // The payload is fetched with the indexer, not TryGetValue, so the
                            // Message Data input is expected to be present. A value that is not a
                            // byte array becomes null here.
                            var msgStr = data[INPUT_MSG_DATA] as byte[];

                            DataPair[] messageProperties = null;
                            if (data.ContainsKey(INPUT_HEADERS))
                            {
                                messageProperties = data[INPUT_HEADERS] as DataPair[];
                            }

                            var message = session.CreateBytesMessage(msgStr);

                            // Each header pair becomes a message property keyed by its Name, and
                            // if two pairs share a name the later OutputValue wins. Missing or
                            // non-array headers give no properties.
                            foreach (var p in messageProperties ?? new DataPair[0])
                            {
                                message.Properties[p.Name] = p.OutputValue;
                            }

                            if (data.ContainsKey(INPUT_MSG_TYPE))
                            {
                                // A Message Type value that is not a string sets NMSType to null.
                                message.NMSType = data.Data[INPUT_MSG_TYPE] as String;
                            }
                            producer.Send(message);
                            // The producer and session are closed explicitly before their using
                            // blocks dispose them. The connection is opened for each run and
                            // disposed when Run returns.
                            producer.Close();
                        }
                    }
                    session.Close();
                }
            }
            return new ResultData("Done");
        }


    }
}
