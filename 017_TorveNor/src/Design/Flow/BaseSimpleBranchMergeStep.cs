/*
 * Shared base for branch and merge steps in simple flows. It warns before deletion and reports one
 * validation issue whenever the owning flow's behavior is not a SimpleFlow.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public abstract class BaseSimpleBranchMergeStep : BaseFlowAwareStep, IStepWithDeleteWarning, IValidationSource
    {
        public override OutcomeScenarioData[] OutcomeScenarios { get; }

        public virtual string GetDeleteWarning()
        {
            return "Deleting a branch and merge step in a simple flow will delete all the steps between.  Continue?";
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            // An empty array means there are no issues; any other flow behavior gets exactly one
            // issue.
            if (Flow.GetFlowBehavior() is SimpleFlow) return new ValidationIssue[0];

            return new ValidationIssue[]
            {
                new ValidationIssue("Simple branch and merge steps can only be used in Simple Flows.")
            };
        }
    }
}
