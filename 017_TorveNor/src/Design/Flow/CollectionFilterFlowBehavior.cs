/*
 * Adapts the sort/filter behavior for collection filter flows: each flow ends in one of two
 * outcomes, include or exclude, and its input declaration is built with the single name "Entity".
 */
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Flow behavior for Collection Filter flows. Outflow ports are Include and Exclude.
    /// </summary>
    internal class CollectionFilterFlowBehavior : SortFilterFlowBehavior
    {
        public override OutcomeScenarioData[] DefaultOutputs
        {
            get
            {
                return new[]
                {
                    new OutcomeScenarioData("Include In Collection"),
                    new OutcomeScenarioData("Exclude From Collection"),
                };
            }
        }

        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return GetFlowInputDeclaration(flow, inputData, new string[] { "Entity" });
        }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            // Validation checks the flow against DefaultOutputs, which is rebuilt on each read, so
            // it checks against the same two outcomes.
            return GetFlowValidationIssues(flow, DefaultOutputs);
        }
    }
}
