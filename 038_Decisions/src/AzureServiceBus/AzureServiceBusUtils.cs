/*
 * Sends one or more text messages to a configured Azure Service Bus queue as a workflow step. The
 * queue name chosen on the step is matched against the full names of the queues held in the module
 * settings. The matching definition supplies the queue name and, if set, its own connection
 * string; otherwise the settings' default connection string is used. Run validates the name, looks
 * up the definition and opens a sender. It then sends each message in turn, blocking on each send,
 * and closes the sender in a finally block before returning the single Done outcome.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using Microsoft.Azure.ServiceBus;
using Microsoft.Azure.ServiceBus.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Decisions.AzureServiceBus
{
    /// <summary>
    /// Shared base for Service Bus steps that resolves queue definitions from module settings and
    /// builds senders from them. The explicit IThreadDisposable.Dispose forwards to the base step's
    /// Dispose.
    /// </summary>
    public abstract class BaseAzureCustomSteps : BaseFlowAwareStep, IThreadDisposable
    {
        /// <summary>
        /// Static, so one logger is shared by every instance of every derived step.
        /// </summary>
        protected static Log log = new Log("Azure Service Bus");

        /// <summary>
        /// The sender targets queueDefinition.QueueName, not the full name used for lookup, and the
        /// caller owns it and must close it.
        /// </summary>
        internal MessageSender GetClientForSending(AzureMessageQueue queueDefinition)
        {
            // A new sender is created for each run; Run closes it after sending.
            MessageSender senderClient =
                new MessageSender(GetConnectionString(queueDefinition), queueDefinition.QueueName);

            return senderClient;
        }

        /// <summary>
        /// Returns the first settings queue whose GetFullQueueName equals queueName under ordinal,
        /// case-sensitive string equality, or null when none matches. If two queues share a full
        /// name, the first one wins.
        /// </summary>
        internal static AzureMessageQueue GetQueueForName(string queueName)
        {
            AzureMessageQueue queueDefinition =
                ModuleSettingsAccessor<AzureServiceBusSettings>.Instance.Queues.FirstOrDefault(x =>
                    x.GetFullQueueName() == queueName);

            if (queueDefinition != null)
            {
                return queueDefinition;
            }

            return null;
        }

        /// <summary>
        /// A non-empty per-queue connection string overrides the module default; an empty string
        /// counts as unset, so CustomConnectionString = "" falls back to DefaultConnectionString.
        /// </summary>
        internal string GetConnectionString(AzureMessageQueue queueDefinition)
        {
            if (!string.IsNullOrEmpty(queueDefinition.CustomConnectionString))
            {
                return queueDefinition.CustomConnectionString;
            }

            return ModuleSettingsAccessor<AzureServiceBusSettings>.Instance.DefaultConnectionString;
        }

        void IThreadDisposable.Dispose()
        {
            base.Dispose();
        }
    }

    [AutoRegisterStep("Put String in Azure Queue", "Integration/Azure Service Bus")]
    [Writable]
    [ValidationRules]
    public class PutStringInAzureQueue : BaseAzureCustomSteps, ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {

        [WritableValue]
        string queueName;

        /// <summary>
        /// The dropdown is filled from QueueNames, so the stored value is a full queue name of the
        /// form GetQueueForName matches.
        /// </summary>
        [SelectStringEditor("QueueNames", SelectStringEditorType.DropdownList, true)]
        public string QueueName
        {
            get { return queueName; }
            set { queueName = value; }
        }


        const string INPUT_MSG_TYPE = "Content Type";
        const string INPUT_MSG_TEXTS = "Message(s) Text";

        public IInputMapping[] DefaultInputs
        {
            get { return null; }
        }

        /// <summary>
        /// Only supplies dropdown options, and its setter ignores assignments, so the list is
        /// always recomputed from settings. With no queues configured it returns a single hint
        /// entry, which Run would then report as not found.
        /// </summary>
        [PropertyHidden(true)]
        public string[] QueueNames
        {
            get
            {
                AzureMessageQueue[] availableQueues = ModuleSettingsAccessor<AzureServiceBusSettings>.Instance.Queues;

                if (availableQueues == null || availableQueues.Length == 0)
                {
                    return new string[] { "-- Configure Queues in /System/Settings" };
                }

                return availableQueues.Select(x => x.GetFullQueueName()).ToArray();


            }
            // ReSharper disable once ValueParameterNotUsed
            set { }
        }

        /// <summary>
        /// Run reads the message-text input as a string array and treats the content-type input as
        /// optional by checking for its key.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(
                        typeof(string),
                        INPUT_MSG_TEXTS, true),
                    new DataDescription(
                        new QuameVex(typeof(string)),
                        INPUT_MSG_TYPE, false, true, false)
                };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Done")
                };
            }
        }



        /// <summary>
        /// Reports no issues, so an empty or unknown queue name surfaces only at run time through
        /// the exceptions in Run.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            return issues.ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            // Both checks run before any sender is opened, so bad configuration throws without a
            // connection being made.
            if (string.IsNullOrEmpty(queueName))
            {
                log.Error("Queue name cannot be empty");
                throw new ArgumentException("Queue name cannot be empty");
            }

            AzureMessageQueue queueDef = GetQueueForName(queueName);
            if (queueDef == null)
            {
                log.Error("Queue " + queueName + " not found");
                throw new ArgumentException("Queue " + queueName + " not found");
            }

            // The sender is created before the try, so the finally closes it once it exists.
            MessageSender sender = GetClientForSending(queueDef);
            try
            {
            string[] msgs = data.Data[INPUT_MSG_TEXTS] as string[];
            // Each string becomes one message, sent sequentially; Wait blocks the step thread, and
            // an exception stops the remaining messages while the finally still closes the sender.
            foreach (string msg in msgs)
            {

                // Bytes come from the process's default encoding, so receivers must decode with
                // the same encoding.
                var message = new Message(Encoding.Default.GetBytes(msg));
                // When present, the content type is applied to every message in the batch.
                if (data.Data.ContainsKey(INPUT_MSG_TYPE))
                    message.ContentType = data.Data[INPUT_MSG_TYPE].ToString();
                // A fresh GUID per message gives identical texts distinct ids.
                message.MessageId = Guid.NewGuid().ToString();
                sender.SendAsync(message).Wait();
            }
            }
            finally
            {
                sender.CloseAsync().Wait();
            }

            return new ResultData("Done");
        }
    }

}
