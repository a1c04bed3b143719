/*
 * Rule step that passes when the anchor string is one of the entries in the "value" list. Its
 * list-valued input comes from AbstractStringListStep. Through GetExpression it can also supply
 * the list's constant value as DMN expression text.
 */
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ProjectConversion;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [AutoRegisterRuleStep("In List", typeof(string), new string[] { "Text Rules", "List Rules" }, OldCategory = new string[] { "Text Rules" })]
    public class StringIsInListRuleStep : AbstractStringListStep, IExpressionProvider
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "In List";
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            if (ModuleSettingsAccessor<DesignerSettings>.Instance.ShowCaseIndicatorsInRuleText == true)
            {
                // The "[Ignore Case] " marker is added only when the designer's case-indicator
                // setting is exactly true.
                return (this.CaseInsensitive ? "[Ignore Case] " : "") + base.GetValueInfo(mappings);
            }

            return base.GetValueInfo(mappings);
        }

        public override bool Run(RuleStepExecutionData data)
        {
            // The candidates arrive as string[] under "value", and the single anchor is read under
            // ANCHOR_DATA_NAME.
            string[] list = data.GetData<string[]>("value");
            string anchor = data.GetData<string>(this.ANCHOR_DATA_NAME);
            return this.steps.StringIsInListCaseSensitive(anchor, list, this.CaseInsensitive);
        }

        public string GetExpression(RuleStep step)
        {
            // Uses the constant bound to "value"; a null conversion becomes an empty string before
            // trimming.
            return (DmnConversion.GetDmnExpressionText(Design.Flow.Service.TruthTable.TruthTableHelper.GetRuleStepConstantValue(step, "value")) ?? "").Trim();
        }
    }
}
