/*
 * Flow step that fires a webhook trigger from inside a flow. It stores only the trigger's folder
 * id and derives its inputs from the trigger's data definitions. When run, it queues the trigger
 * asynchronously and leaves through its single Done outcome without output data.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data.ObjectComparison;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.WebHooks
{
    [Writable()]
    [ShapeImageAndColorProvider(null, "flow step images|asignment_created.svg")]
    public class WebHookTriggerStep : ISyncStep, IDataConsumer
    {
        [WritableValue()]
        private readonly string webHookTriggerFolderId;
        public WebHookTriggerStep()
        {

        }

        public WebHookTriggerStep(string webHookTriggerFolderId)
        {
            this.webHookTriggerFolderId = webHookTriggerFolderId;
        }
        public OutcomeScenarioData[] OutcomeScenarios => new List<OutcomeScenarioData>(){ new OutcomeScenarioData(){ExitPointName = "Done"}}.ToArray();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Looked up again on every access, so each use sees the trigger's current stored state;
        /// callers check for null.
        /// </summary>
        private WebHookTrigger Trigger
        {
            get
            {
                return WebHookHelper.GetTrigger(webHookTriggerFolderId, false);
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptionslist = new List<DataDescription>();
                // With no trigger found the step declares no inputs; otherwise it declares one
                // input per definition, in the same order.
                if (Trigger != null)
                {
                    Trigger.DataDefinitions.ToList().ForEach(data =>
                    {
                        dataDescriptionslist.Add(new DataDescription(data.DataType, data.DataName));
                    });
                }
                return dataDescriptionslist.ToArray();
            }
        }

        [PropertyHidden()]
        [SkipInComparison()]
        public virtual Flow.Flow Flow { get; set; }

        [PropertyHidden()]
        [SkipInComparison()]
        public virtual FlowStep FlowStep { get; set; }

        /// <summary>
        /// Turns every incoming value into a DataPair under the same key and throws if the trigger
        /// cannot be found. Otherwise it queues the trigger and returns at once, so webhook
        /// failures never reach the flow and are only logged by the thread job.
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            List<DataPair> dataValues = new List<DataPair>();
            foreach (KeyValuePair<string, object> keyValuePair in data.DataValues)
            {
                dataValues.Add(new DataPair(keyValuePair.Key, keyValuePair.Value));
            }
            if (Trigger == null)
            {
                throw new Exception("WebHook is not setup");
            }
            this.Trigger.RunAsync(dataValues.ToArray());
            return new ResultData("Done", new DataPair[0]);
        }

        public void AddedToFlow()
        {
            if (Trigger != null)
            {
                // Names the step after the trigger, so FlowStep must already be set when this is
                // called.
                this.FlowStep.Name = Trigger.Name;
            }
        }

        public void RemovedFromFlow()
        {
        }
    }
}
