/*
 * Rule step whose anchor is itself a list of strings. It passes when that list contains the single
 * "value" string. This reverses the shapes used by the in-list steps.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// The extra true argument is what sets this registration apart from the single-value text
    /// rules.
    /// </summary>
    [AutoRegisterRuleStep("List Contains", typeof(string), true, new string[] { "List" }, OldCategory = new string[] { "Text Rules" })]
    public class StringListContainsRuleStep : AbstractStringStep
    {
        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return "List Contains";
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
            // The anchor is read as string[] here, while "value" keeps the single-string input
            // from the base class.
            string[] anchorValue = data.GetData<string[]>(this.ANCHOR_DATA_NAME);
            return this.steps.StringListContainsCaseSensitive(anchorValue, stepValue, this.CaseInsensitive);
        }
    }
}
