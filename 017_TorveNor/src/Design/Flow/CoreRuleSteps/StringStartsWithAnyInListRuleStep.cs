/*
 * Rule step that passes when the anchor string starts with any entry of the "value" list. It adds
 * the "[Ignore Case] " prefix whenever CaseInsensitive is set, without checking the designer
 * setting.
 */
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Starts With Any", typeof(string), new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
    public class StringStartsWithAnyInListRuleStep : AbstractStringListStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Starts With Any";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            return (this.CaseInsensitive ?  "[Ignore Case] " : "") + base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            string[] stepValue = data.GetData<string[]>("value");
            string anchorValue = data.GetData<string>(this.ANCHOR_DATA_NAME);
            // The anchor comes first and the list of candidate prefixes second.
            return this.steps.StringStartsWithAnyInListCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
