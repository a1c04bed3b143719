/*
 * Flow step that pops one message from the queue resolved by the base class. It routes to "Done"
 * with the whole MessageQueueMessage under "Message", or to "No Message" when the queue returns
 * null.
 */
using System.Collections.Generic;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Data.Messaging
{
    [Writable]
    [AutoRegisterStep("Get Message", new string[] { "Integration", "Message Queues" })]
    [ShapeImageAndColorProvider(null, "flow step images|get_message.svg")]
    public class GetMessage : BaseMessagingStep, ISyncStep
    {
        const string PATH_DONE = "Done";
        const string PATH_NO_MSG = "No Message";

        public GetMessage() { }
        public ResultData Run(StepStartData data)
        {
            IMessageQueue queue = this.GetQueue(data);

            // The handler id is null, the fetch type is PopMessage and blockForMessage is false,
            // so the step does not ask the queue to wait; an empty queue is handled by the null
            // branch below.
            MessageQueueMessage queueMessage = queue.GetMessage(
                null,
                MessageFetchType.PopMessage,
                false);

            if (queueMessage != null)
            {
                IDictionary<string, object> results = new Dictionary<string, object>();
                results["Message"] = queueMessage;

                return new ResultData(PATH_DONE, results);
            }
            return new ResultData(PATH_NO_MSG);
        }

        public override DataDescription[] GetAdditionalInputData()
        {
            // Adds no inputs beyond the "Queue Name" input the base may add.
            return new DataDescription[] { };
        }

        // The path names and the "Message" output declared here must stay equal to the constants
        // and the key used in Run.
        OutcomeScenarioData[] IDataProducer.OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData(PATH_DONE, new DataDescription[] 
                    {
                        new DataDescription(typeof(MessageQueueMessage), "Message")
                    }),
                    new OutcomeScenarioData(PATH_NO_MSG)
                };
            }
        }
    }
}
