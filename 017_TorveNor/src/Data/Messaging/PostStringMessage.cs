/*
 * Flow step that posts text to a queue resolved by the base class and returns the message id on
 * "Done". The text is stored both as StringPayload and as UTF-8 bytes in Payload. A non-empty
 * "Override Message Id" is used as given. Otherwise a new sequential GUID is generated, unless the
 * always-override flag is true, in which case the null or empty id is pushed unchanged.
 * DefaultInputs ignore the override id and set the flag to false, so a newly placed step generates
 * ids.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;

namespace TorveNor.Data.Messaging
{
    [Writable]
    [AutoRegisterStep("Post String Message", new string[] { "Integration", "Message Queues" })]
    [ShapeImageAndColorProvider(null, "flow step images|post_string_message.svg")]
    public class PostStringMessage : BaseMessagingStep, ISyncStep, IDefaultInputMappingStep
    {
        const string PATH_DONE = "Done";
        const string INPUT_ALWAYS_OVERRIDE_BOOL = "Always Override Id (Even if Null or Empty)";

        public PostStringMessage() { }
        public ResultData Run(StepStartData data)
        {
            // A missing or non-string value gives null, and Encoding.UTF8.GetBytes then throws
            // ArgumentNullException when the payload is built.
            string message = data["Message Text"] as string;
            IMessageQueue queue = this.GetQueue(data);
            string id = data["Override Message Id"] as string;

            if (string.IsNullOrEmpty(id))
            {
                bool alwaysOverride = false;
                // The flag counts only when the key is present and its value is a boxed bool; any
                // other value leaves it false, so a GUID is generated.
                if (data.ContainsKey(INPUT_ALWAYS_OVERRIDE_BOOL) 
                    && data[INPUT_ALWAYS_OVERRIDE_BOOL] is bool)
                {
                    alwaysOverride = (bool)data[INPUT_ALWAYS_OVERRIDE_BOOL];
                }

                if (alwaysOverride == false)
                {
                    // Example: id null with flag false gives a new GUID string; id "" with flag
                    // true keeps "" and pushes the message with it.
                    id = SequentialGuid.NewGuid().ToString();
                }
            }

            var workingMessage = new MessageQueueMessage();
            workingMessage.Id = id;
            workingMessage.StringPayload = message;
            workingMessage.Payload = Encoding.UTF8.GetBytes(message);
            workingMessage.MessageQueueName = queue.Name;
            queue.PushMessage(workingMessage);

            IDictionary<string, object> results = new Dictionary<string, object>();
            // Returns the id actually used, which can be null or empty when the flag was set.
            results["Message Id"] = id;

            return new ResultData(PATH_DONE, results);
        }

        public override DataDescription[] GetAdditionalInputData()
        {
            return new DataDescription[]
            {
                new DataDescription(new QuameVex(typeof(string)), "Message Text"),
                new DataDescription(new QuameVex(typeof(bool)), INPUT_ALWAYS_OVERRIDE_BOOL, isList: false, canBeNull: false),
                new DataDescription(new QuameVex(typeof(string)), 
                                    "Override Message Id", 
                                    isList: false, 
                                    canBeNull: false)
            };
        }

        // The ignore mapping leaves "Override Message Id" unset and the constant maps the flag to
        // false, so ids are generated unless a designer remaps these inputs.
        public IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                {
                    new IgnoreInputMapping() { InputDataName = "Override Message Id" },
                    new ConstantInputMapping() { InputDataName = INPUT_ALWAYS_OVERRIDE_BOOL, Value = false }
                };
            }
        }

        OutcomeScenarioData[] IDataProducer.OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] 
                { 
                    new OutcomeScenarioData(PATH_DONE, new DataDescription[] 
                    {
                        new DataDescription(typeof(string), "Message Id")
                    })
                };
            }
        }
    }
}
