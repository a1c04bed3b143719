/*
 * Rule step that passes when the anchor string contains the "value" string. Case handling follows
 * CaseInsensitive. The "[Ignore Case] " marker appears in the rule text only when the designer
 * setting for case indicators is on.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("Contains", typeof(string), new string[] { "Text Rules" })]
    public class ContainsStringRuleStep : AbstractStringStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Contains";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            // The `== true` test treats a null setting the same as false, so the prefix is left
            // off.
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
            return this.steps.ContainsStringCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
