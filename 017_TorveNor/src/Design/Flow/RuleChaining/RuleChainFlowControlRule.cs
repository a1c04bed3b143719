using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.RuleChaining
{
    /// <summary>
    /// Behavior for the hidden yes/no rules a rule chain step asks whether to go on: a logical
    /// rule over the flow data before the step, which users can neither pick nor change.
    /// </summary>
    public class RuleChainFlowControlRule : DefaultRuleBehavior
    {
        public override string Name
        {
            get { return "Rule Chain Flow Control Rule"; }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool CanChangeBehavior { get { return false; } }
        public override bool CanChangeRuleType { get { return false; } }

        public override void OnBehaviorAssigned(Rule rule)
        {
            // The step only goes on for a true result, so the rule always returns true or false.
            rule.RuleType = RuleType.LogicalRule;
            base.OnBehaviorAssigned(rule);
        }

        public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
        {
            DataDescription[] defaultInputDescriptions = base.ProcessInputDeclaration(r, inputData);
            List<DataDescription> dataDescriptions = new List<DataDescription>();

            // The rule id is flowId.stepId.rule; the flow data before that step are the inputs.
            if (r.Id?.Contains(".") == true)
            {
                string[] flowAndStep = r.Id.Split('.');
                FlowStep[] steps = null;
                DataDescription[] flowDataDescriptions = FlowEditService.GetDataDescriptionForFlowAndStep(flowAndStep[0], flowAndStep[1], out steps);

                foreach (DataDescription flowData in flowDataDescriptions ?? new DataDescription[0])
                {
                    // Default inputs take precedence and duplicates are dropped.
                    if (defaultInputDescriptions.All(dd => dd.Name != flowData.Name) && dataDescriptions.All(dd => dd.Name != flowData.Name))
                        dataDescriptions.Add(flowData);
                }
            }

            return defaultInputDescriptions.Concat(dataDescriptions).ToArray();
        }
    }
}
