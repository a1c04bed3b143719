using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// A rule step that evaluates a rule engine extension: the extension rule is run with the
    /// anchor value as its input, and the step is true when the rule takes its True path.
    /// </summary>
    [Writable]
    public class RuleEngineExtensionStep : AbstractRuleStep
    {
        [WritableValue]
        private string ruleId;

        public string RuleId
        {
            get { return ruleId; }
            set { ChangeProperty(ref ruleId, value, nameof(RuleId)); }
        }

        public override string GetVerbInfo(IInputMapping[] mappings)
        {
            return RuleEngine.LoadRuleByID(RuleId)?.Name ?? RuleId;
        }

        public override bool HasEditableValue => false;

        public override bool Run(RuleStepExecutionData data)
        {
            Rule rule = RuleEngine.LoadRuleByID(RuleId);
            DataDescription[] inputs = rule.GetFlowInputs() ?? new DataDescription[0];
            string inputName = inputs.Length > 0 ? inputs[0].Name : AnchorData.Name;
            object anchorValue = data.DataExists(AnchorData.Name) ? data.GetData<object>(AnchorData.Name) : null;

            RuleEngine.RuleEngineOutput output = RuleEngine.RunRuleWithOutcomeAndRuleEvaluation(rule, new[] { new DataPair(inputName, anchorValue) }, data.RuleTrackingId);
            return output != null && output.OutputPath == RuleOutputPath.True;
        }
    }
}
