/*
 * Rule step that passes when the anchor string ends with any entry of a string list supplied as
 * "value". The list input shape comes from AbstractStringListStep.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Ends With Any", typeof(string), new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
    public class StringEndsWithAnyInListRuleStep : AbstractStringListStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Ends With Any";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            // The case prefix is shown only when the designer setting is exactly true.
            if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText == true)
            {
                return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);
            }

            return base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            // The list form of "value" is read as string[], while the anchor stays a single
            // string.
            string[] stepValue = data.GetData<string[]>("value");
            string anchorValue = data.GetData<string>(this.ANCHOR_DATA_NAME);
            return this.steps.StringEndsWithAnyInListCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
