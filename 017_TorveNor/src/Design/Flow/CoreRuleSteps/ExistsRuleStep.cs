/*
 * A rule step that is true when the step data holds an entry under the anchor's name; it takes no
 * inputs and has no editable value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    internal class ExistsRuleStep: AbstractRuleStep
    {
        public string ANCHOR_DATA_NAME
        {
            get
            {
                // Reads AnchorData on every access, so the anchor must be set before Run is
                // called.
                return AnchorData.Name;
            }
        }

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Exists";
        }

        public override bool Run(RuleStepExecutionData data)
        {
            return data.DataExists(ANCHOR_DATA_NAME);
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
