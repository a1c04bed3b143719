/*
 * Rule step that persists a target flow id, a name and input descriptions. It raises a property
 * change only when the flow id actually changes, and reports its stored inputs.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    public sealed class RuleActionStep : AbstractRuleStep
    {
        [WritableValue]
        private string flowId;

        [WritableValue]
        private string flowName;

        [WritableValue]
        private DataDescription[] inputData;


        public RuleActionStep() { }
        public RuleActionStep(string flowId)
        {
            FlowId = flowId;
        }

        [PropertyHidden]
        public string FlowId
        {
            get
            {
                return this.flowId;
            }
            set
            {
                // Assigning the id it already holds returns early, so no FlowId change
                // notification is raised.
                if (this.flowId == value) return;
                this.flowId = value;
                this.OnPropertyChanged("FlowId");
            }
        }

        [PropertyHidden]
        public override DataDescription[] InputData
        {
            get
            {
                // Never returns null: an unset inputData yields an empty array, so callers can
                // iterate it without a check.
                return this.inputData ?? new DataDescription[0];
            }
        }
    }
}
