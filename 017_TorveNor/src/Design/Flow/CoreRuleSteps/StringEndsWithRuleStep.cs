/*
 * Rule step that passes when the anchor string ends with the "value" string. CaseInsensitive is
 * passed through, and the "[Ignore Case] " marker is added to the rule text only when the
 * designer's case-indicator setting is on.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Ends With", typeof(string), new string[] { "Text Rules" })]
    public class StringEndsWithRuleStep : AbstractStringStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Ends With";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText == true)
            {
                return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);
            }

            return base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            string stepValue = data.GetData<string>("value");
            string anchorValue = data.GetData<string>(this.ANCHOR_DATA_NAME);
            // Argument order is anchor then suffix, so the test is whether the anchor ends with
            // the value.
            return this.steps.StringEndsWithCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
