/*
 * A rule step that is true when the step data has no entry under the anchor's name, the negation
 * of the exists check; it takes no inputs and has no editable value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    internal class NotExistsRuleStep: AbstractRuleStep
    {
        public string ANCHOR_DATA_NAME
        {
            get
            {
                // AnchorData must be set, because it is read on every call.
                return AnchorData.Name;
            }
        }

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Does Not Exist";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            return !data.DataExists(ANCHOR_DATA_NAME);
        }

        public override bool HasEditableValue
        {
            get { return false; }
        }

        public override DataDescription[] InputData
        {
            get
            {
                return new DataDescription[0];
            }
        }
    }
}
