/*
 * Rule step that passes when the anchor string does not contain "value". Unlike the contains step,
 * it adds the "[Ignore Case] " prefix whenever CaseInsensitive is set, without checking the
 * designer setting.
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public class NotContainsStringRuleStep : AbstractStringStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Not Contains";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            return (this.CaseInsensitive ?  "[Ignore Case] " : "") + base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            string stepValue = data.GetData<string>("value");
            string anchorValue = data.GetData<string>(this.ANCHOR_DATA_NAME);
            // Anchor comes first and the searched-for value second, the same order the contains
            // step uses.
            return this.steps.NotContainsStringCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
