using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow.Interface
{
    /// <summary>
    /// A flow step flavor that is flow-aware and supports validation messages.
    /// </summary>
    public interface IFlowAwareValidationStep : IFlowAwareStep
    {
        /// <summary>
        /// Receives the issues already found for the flow step and returns the issues to show.
        /// </summary>
        ValidationIssue[] GetValidationIssues( ValidationIssue[] flowStepValidationIssues );
    }
}
