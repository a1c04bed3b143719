using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Base for the steps that merge the flow data into a text template and give out the merged
    /// text. The inputs of the step are the data fields of the template.
    /// </summary>
    [Writable]
    public abstract class MergeStringStepBase : BaseFlowAwareStep, ISyncStep, IDataConsumer
    {
        public const string OUTPUT_PATH = "Done";
        public const string OUTPUT_NAME = "Merged String";

        [WritableValue]
        protected string mergeText;

        /// <summary>
        /// Turns the merged template into the text the step gives out.
        /// </summary>
        protected abstract string TransformString(string rawMergedString);

        /// <summary>
        /// One input per data field of the template, by the first part of the field's path, so
        /// "Account.Name" and "Account.Email" both read the input "Account".
        /// </summary>
        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            get
            {
                return GetInputNames()
                    .Select(name => new DataDescription(new QuameVex(typeof(object)), name, false, true, false))
                    .ToArray();
            }
        }

        private string[] GetInputNames()
        {
            return MergeDataUtility.GetDataFields(this.mergeText)
                .Where(field => !string.IsNullOrEmpty(field))
                .Select(field => field.Split('.')[0])
                .Distinct()
                .ToArray();
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(OUTPUT_PATH, new DataDescription[] { new DataDescription(new QuameVex(typeof(string)), OUTPUT_NAME) })
                };
            }
        }

        /// <summary>
        /// Drops the input mappings of inputs the template no longer has.
        /// </summary>
        protected void RefreshMappings()
        {
            if (this.FlowStep == null || this.FlowStep.InputMapping == null)
            {
                return;
            }
            string[] names = GetInputNames();
            this.FlowStep.InputMapping = this.FlowStep.InputMapping.Where(m => names.Contains(m.InputDataName)).ToArray();
        }

        public ResultData Run(StepStartData data)
        {
            string merged = MergeDataUtility.GetRawMergedString(this.mergeText ?? string.Empty, data.Data);
            return new ResultData(OUTPUT_PATH, new Dictionary<string, object> { { OUTPUT_NAME, TransformString(merged) } });
        }
    }
}
