using System;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A step that is evaluated when an exception occurs.
    /// </summary>
    public interface IExceptionEvaluatedStep : IStep, IComparable
    {
        /// <summary>
        /// The order in which the step is evaluated.
        /// </summary>
        int EvaluationOrder { get; }

        /// <summary>
        /// Whether the step handles the exception thrown by the given step.
        /// </summary>
        bool IsHandled(FlowStep step, Exception ex);

        /// <summary>
        /// Returns the run instructions for the exception.
        /// </summary>
        ResultData GetExceptionStepRunInstructions(AbstractFlowStep priorStep, FlowStateData data, Exception ex);
    }
}
