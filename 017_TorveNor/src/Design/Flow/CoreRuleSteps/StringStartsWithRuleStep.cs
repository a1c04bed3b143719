/*
 * Rule step that passes when the anchor string starts with the "value" string. The
 * does-not-start-with step derives from it and negates its Run, so changes to the inputs or the
 * case handling here carry over to that step.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Starts With", typeof(string), new string[] { "Text Rules" })]
    public class StringStartsWithRuleStep : AbstractStringStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Starts With";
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
            // Anchor first, prefix second; CaseInsensitive chooses whether the comparison ignores
            // case.
            return this.steps.StringStartsWithCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
