using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that decides how the following steps are run.
    /// </summary>
    public interface IEvaluatedStep : IStep
    {
        /// <summary>
        /// Returns the run instructions for the step.
        /// </summary>
        EvaluatedResultData GetStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, ref List<AbstractFlowStep> nextRecomendedSteps);
    }
}
