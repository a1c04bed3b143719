/*
 * Base for flow steps that work on one message queue. The queue is either picked at design time
 * from the names MessagingService lists, or, when RuntimeQueueName is set, read from a "Queue
 * Name" flow input. InputData puts that string input first and then appends whatever the subclass
 * returns from GetAdditionalInputData. GetQueue resolves the queue by the same flag at run time,
 * so the input name must match in both places.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Data.Messaging
{
    [Writable]
    public abstract class BaseMessagingStep : IDataConsumer
    {
        [WritableValue]
        [SelectStringEditor("QueueNames", SelectStringEditorType.DropdownList, true)]
        [PropertyClassification(0, "Queue Name", new string[] { "Settings" })]
        [BooleanPropertyHidden("RuntimeQueueName")]
        public string QueueName { get; set; }

        [PropertyHidden(true)]
        public string[] QueueNames
        {
            // Re-read on every get, so the dropdown shows the queues present when the editor asks;
            // the setter discards any value.
            get { return MessagingService.AllQueues.Select(x => x.Name).ToArray(); }
            set { }
        }

        [WritableValue]
        [PropertyClassification(0, "Get Queue from Flow", new string[] { "Settings" })]
        public bool RuntimeQueueName { get; set; }

        public abstract DataDescription[] GetAdditionalInputData();

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> pInputs = new List<DataDescription>();

                if (this.RuntimeQueueName)
                {
                    pInputs.Add(new DataDescription(typeof(string), "Queue Name"));
                }

                var customInputs = this.GetAdditionalInputData();
                // A null or empty subclass result adds nothing, so with the flag off and no extra
                // inputs the step has no inputs at all.
                if (customInputs != null && customInputs.Length > 0) 
                { 
                    pInputs.AddRange(customInputs);
                }

                return pInputs.ToArray();
            }
        }

        protected IMessageQueue GetQueue(StepStartData stepData)
        {
            string queueName = this.QueueName;

            if (this.RuntimeQueueName)
            {
                // A missing or non-string input becomes null through the as cast, and that null
                // name is passed to the lookup.
                queueName = stepData["Queue Name"] as string;
            }

            return MessagingService.GetQueueByName(queueName);
        }
    }
}
