using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.CoreSteps
{
    /// <summary>
    /// Behavior of the private flow an assignment (form) step runs to decide whether a waiting
    /// assignment can be completed without the user. The flow's id is the calling flow's id, ".",
    /// the step's id and a suffix (".autocomplete"). Its outcomes are the step's auto complete
    /// outcomes, which finish the step, plus EndName, which leaves the assignment open.
    /// </summary>
    public class FormAutoCompleteFlowBehavior : DefaultFlowBehavior
    {
        /// <summary>
        /// The outcome that leaves the step waiting; the flow created for a step ends here until
        /// it is edited.
        /// </summary>
        public const string NO_COMPLETION_END_NAME = "Step Not Complete";

        public override string Name
        {
            get { return "Form Auto Complete Flow"; }
        }

        /// <summary>These flows are created by their step.</summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        /// <summary>The flow runs synchronously while the assignment waits.</summary>
        public override bool OnlySyncSteps
        {
            get { return true; }
        }

        public override bool ConstrainFlowOutputs
        {
            get { return true; }
        }

        /// <summary>Name of the outcome that does not complete the step.</summary>
        protected virtual string EndName
        {
            get { return NO_COMPLETION_END_NAME; }
        }

        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
            List<OutcomeScenarioData> outcomes = new List<OutcomeScenarioData> { new OutcomeScenarioData(EndName) };
            BaseAssignmentStep step = GetCallingStep(f);
            if (step != null)
            {
                foreach (OutcomeScenarioData outcome in GetOutcomes(step) ?? Enumerable.Empty<OutcomeScenarioData>())
                {
                    if (outcome != null && outcomes.All(o => o.ExitPointName != outcome.ExitPointName))
                        outcomes.Add(outcome);
                }
            }
            return outcomes.ToArray();
        }

        /// <summary>The outcomes, besides EndName, the flow can end in: the step's auto complete outcomes.</summary>
        protected virtual IEnumerable<OutcomeScenarioData> GetOutcomes(BaseAssignmentStep step)
        {
            foreach (DefaultCustomFormStepOutcome outcome in step.AutoCompleteOutcomes ?? new DefaultCustomFormStepOutcome[0])
            {
                if (outcome == null || string.IsNullOrEmpty(outcome.Name))
                    continue;
                yield return new OutcomeScenarioData(outcome.Name,
                    (outcome.Parameters ?? new FlowInputDataDescription[0]).Where(p => p != null).Select(p => p.ToDataDescription()).ToArray());
            }
        }

        /// <summary>
        /// The step that owns the flow: the id without its suffix is "&lt;flow id&gt;.&lt;step id&gt;".
        /// Null when the id does not have that form or the flow or step is gone.
        /// </summary>
        protected static BaseAssignmentStep GetCallingStep(Flow f)
        {
            string id = f?.Id;
            if (string.IsNullOrEmpty(id))
                return null;
            int suffix = id.LastIndexOf('.');
            if (suffix <= 0)
                return null;
            string owner = id.Substring(0, suffix);
            int split = owner.LastIndexOf('.');
            if (split <= 0)
                return null;
            Flow callingFlow = FlowEngine.GetFlow(owner.Substring(0, split));
            return callingFlow?.GetStepById(owner.Substring(split + 1))?.WrappedStep as BaseAssignmentStep;
        }
    }
}
