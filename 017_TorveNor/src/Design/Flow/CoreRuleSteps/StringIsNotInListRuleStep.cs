/*
 * Rule step that passes when the anchor string is not among the entries of the "value" list. Case
 * handling follows CaseInsensitive, and the rule-text prefix depends on the designer setting.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public class StringIsNotInListRuleStep : AbstractStringListStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "Not In List";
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
            string[] list = data.GetData<string[]>("value");
            string anchor = data.GetData<string>(this.ANCHOR_DATA_NAME);
            // The list and anchor are read the same way as in the in-list step, and the helper's
            // negated membership test decides the result.
            return this.steps.StringIsNotInListCaseSensitive(anchor, list, this.CaseInsensitive);
        }
    }
}
