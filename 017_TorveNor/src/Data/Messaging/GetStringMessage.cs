/*
 * Flow step that pops one message like the "Get Message" step but outputs only its payload as
 * text. The bytes are decoded as UTF-8 and returned under "Message Text" on "Done", or the step
 * takes "No Message" when the queue returns null. The message id and other fields are not passed
 * on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Xml.Serialization;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Data.Messaging
{
    [Writable]
    [AutoRegisterStep("Get String Message", new string[] { "Integration", "Message Queues" })]
    [ShapeImageAndColorProvider(null, "flow step images|get_String_message.svg")]
    public class GetStringMessage : BaseMessagingStep, ISyncStep
    {
        const string PATH_DONE = "Done";
        const string PATH_NO_MSG = "No Message";

        public GetStringMessage() { }
        public ResultData Run(StepStartData data)
        {
            IMessageQueue queue = this.GetQueue(data);

            MessageQueueMessage queueMessage = queue.GetMessage(
                null,
                MessageFetchType.PopMessage,
                false);

            if (queueMessage != null)
            {
                IDictionary<string, object> results = new Dictionary<string, object>();

                // Example: payload bytes 0x68 0x69 give "hi". Invalid UTF-8 sequences become
                // replacement characters rather than failing. A null Payload makes GetString throw
                // ArgumentNullException.
                results["Message Text"] = Encoding.UTF8.GetString(queueMessage.Payload);

                return new ResultData(PATH_DONE, results);
            }

            return new ResultData(PATH_NO_MSG);
        }



        public override DataDescription[] GetAdditionalInputData()
        {
            return new DataDescription[] { };
        }

        // The "Message Text" output and both path names declared here must match the key and
        // constants used in Run.
        OutcomeScenarioData[] IDataProducer.OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { 
                    new OutcomeScenarioData(PATH_DONE, new DataDescription[] 
                    {
                        new DataDescription(typeof(string), "Message Text")
                    }),
                    new OutcomeScenarioData(PATH_NO_MSG)
                };
            }
        }
    }
}
