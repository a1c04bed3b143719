using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Base of the behaviors of the sub-flows that a collection step runs once per item (or pair
    /// of items). The sub-flow's id is the calling flow's id plus "." plus the calling step's id;
    /// its entity inputs take the item type set on that step, and each of its ends must be one of
    /// the behavior's outcomes.
    /// </summary>
    internal abstract class SortFilterFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// These sub-flows are made by their collection step, never picked by a user.
        /// </summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        /// <summary>
        /// Replaces the declared inputs of the given names with inputs of the calling step's item
        /// type. When the step exposes all flow data, the caller's data at the step is added too;
        /// a caller value named like an entity input is declared as "Parent_" plus its name, as the
        /// step passes it.
        /// </summary>
        internal static DataDescription[] GetFlowInputDeclaration(Flow flow, DataDescription[] baseFlowBehaviorInputDeclaration, params string[] entityNames)
        {
            var declared = baseFlowBehaviorInputDeclaration ?? new DataDescription[0];
            FlowStep flowStep = GetCallingStep(flow);
            CollectionFilterStep step = flowStep?.WrappedStep as CollectionFilterStep;
            if (step == null || step.Type == null)
            {
                return declared;
            }

            List<DataDescription> inputs = new List<DataDescription>(declared.Where(d => !entityNames.Contains(d.Name)));
            foreach (string entityName in entityNames)
            {
                inputs.Add(new DataDescription(step.Type, entityName));
            }

            if (step.ExposeAllFlowData)
            {
                string[] allNames = inputs.Select(i => i.Name).ToArray();
                foreach (DataDescription callerData in flowStep.GetDataDescriptionsForStep(DataDescriptionType.Read, false, true, true) ?? new DataDescription[0])
                {
                    string name = entityNames.Contains(callerData.Name) ? "Parent_" + callerData.Name : callerData.Name;
                    if (!allNames.Contains(name))
                    {
                        inputs.Add(name == callerData.Name ? callerData : new DataDescription(callerData.Type, name, callerData.IsList, callerData.CanBeNull, callerData.IsReadOnly));
                    }
                }
            }

            return inputs.ToArray();
        }

        /// <summary>
        /// One issue for each end step whose outcome is not one of the given outcomes.
        /// </summary>
        internal static ValidationIssue[] GetFlowValidationIssues(Flow flow, OutcomeScenarioData[] outcomes)
        {
            string[] outcomeNames = (outcomes ?? new OutcomeScenarioData[0]).Select(o => o.ExitPointName).ToArray();
            List<ValidationIssue> issues = new List<ValidationIssue>();
            foreach (FlowStep endStep in flow.GetStepsOfType(typeof(EndStep)) ?? new FlowStep[0])
            {
                if (!outcomeNames.Contains((endStep.WrappedStep as EndStep).OutcomeName))
                {
                    issues.Add(new ValidationIssue(endStep, "End steps of this flow must end in one of: " + string.Join(", ", outcomeNames)));
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// Splits the id at its last ".", so "A.B.s1" gives flow "A.B" and step "s1". An id without
        /// "." or an unknown flow gives null.
        /// </summary>
        private static FlowStep GetCallingStep(Flow flow)
        {
            if (flow.Id == null || !flow.Id.Contains("."))
            {
                return null;
            }
            int split = flow.Id.LastIndexOf('.');
            Flow callingFlow = FlowEngine.GetFlow(flow.Id.Substring(0, split));
            return callingFlow?.GetStepById(flow.Id.Substring(split + 1));
        }
    }
}
