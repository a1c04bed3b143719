/*
 * Defines a flow step that posts a work request as JSON to a chosen message queue and ends at once
 * with its only outcome, "Done". It does not wait for a result. The target queue name, the result
 * queue name, the step's registration id and the incoming step data go into the message. Both
 * settings are filled from dropdowns listing the message server's queue names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.Messaging;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using Newtonsoft.Json;

namespace Decisions.Docker.Steps
{
    [Writable]
    [AutoRegisterStep("Execute Flow", "Docker Steps")]
    public sealed class EnqueueFlowExecutionStep : BaseLinkedFlowStep, ISyncStep, IDataProducer
    {
        [WritableValue]
        private string messageQueue;

        [WritableValue]
        private string resultQueue;
        
        
        /// <summary>
        /// There is one outcome, because the step returns as soon as the message is posted.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios => new[]
        {
            new OutcomeScenarioData("Done"), 
        };
        
        [PropertyClassification(10, "Message Queue", "Settings")]
        [SelectStringEditor("MessageQueues", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("You must supply the message queue to post the flow execution info on.")]
        public string MessageQueue
        {
            get { return messageQueue; }
            set { ChangeProperty(ref messageQueue, value, nameof(MessageQueue)); }
        }
        
        [PropertyClassification(20, "Post Result To", "Settings")]
        [SelectStringEditor("MessageQueues", SelectStringEditorType.DropdownList, true)]
        [RequiredProperty("You must supply the message queue to post the flow execution result on.")]
        public string ResultQueue
        {
            get { return resultQueue; }
            set { ChangeProperty(ref resultQueue, value, nameof(ResultQueue)); }
        }

        /// <summary>
        /// The SelectStringEditor on both settings names this property as its source of choices.
        /// </summary>
        [PropertyHidden]
        public string[] MessageQueues
        {
            get
            {
                return MessageServerEndpoint.AllQueues.Select(q => q.Name).ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            // A null result means no queue has that name, so the step fails rather than drop the
            // request.
            var queue = MessageServerEndpoint.GetQueueByName(MessageQueue);
            if (queue == null)
            {
                throw new InvalidOperationException($"Workqueue '{MessageQueue}' not found!");
            }

            // flowName holds the queue name. payload is the step input cast to a string-keyed
            // dictionary, so its keys become JSON fields.
            dynamic workData = new
            {
                Id = Guid.NewGuid().ToString(),
                flowName = MessageQueue,
                resultQueue = ResultQueue,
                linkedFlowId = RegistrationId,
                payload = (IDictionary<string, object>)data.Data,
            };
            // Id serves as both the message id and a field in the body, so a consumer can match
            // the two.
            queue.PushMessage(workData.Id, JsonConvert.SerializeObject(workData));

            return new ResultData("Done");
        }
    }
}
