using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    /// <summary>
    /// Flow type for flows that a rule step runs to check its anchor: the anchor is passed as the
    /// first input, the flow runs synchronously and ends with one true/false value.
    /// </summary>
    public class EvaluateRuleFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
    {
        public override bool OnlySyncSteps
        {
            get
            {
                return true;
            }
        }

        public override string FavoritesAndRecentKey
        {
            get
            {
                return "SyncFlow";
            }
        }

        /// <summary>
        /// Each end step of the flow outputs the one true/false value, named as a rule's result.
        /// </summary>
        public override void OnBehaviorAssigned(Flow f)
        {
            foreach (AbstractFlowStep end in f.GetStepsOfType(typeof(EndStep)))
            {
                end.GetStep<EndStep>().SetInputData(new DataDescription[] { new DataDescription(typeof(bool), "Result") });
            }
            base.OnBehaviorAssigned(f);
        }

        public override string GetUserMessage(Flow f)
        {
            return "Rule evaluation flows take the data being checked as their first input and output a single true/false value.";
        }

        /// <summary>
        /// The rule step hands the anchor to the first input and reads one bool result, so a flow
        /// without inputs, or with an outcome that gives anything but one bool, is reported.
        /// </summary>
        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            List<ValidationIssue> flowIssues = new List<ValidationIssue>(base.RunFlowValidation(flow) ?? new ValidationIssue[0]);

            if (flow.InputData == null || flow.InputData.Length == 0)
            {
                flowIssues.Add(new ValidationIssue(flow, "Rule evaluation flows need the data to check as their first input"));
            }

            foreach (OutcomeScenarioData outcome in flow.OutcomeScenarios ?? new OutcomeScenarioData[0])
            {
                DataDescription[] outputs = outcome.OutputData ?? new DataDescription[0];
                if (outputs.Length != 1 || outputs[0].IsList || outputs[0].Type?.GetNativeType() != typeof(bool))
                {
                    flowIssues.Add(new ValidationIssue(flow, "Outcome " + outcome.ExitPointName + " of a rule evaluation flow must output a single true/false value"));
                }
            }

            return flowIssues.ToArray();
        }
    }
}
