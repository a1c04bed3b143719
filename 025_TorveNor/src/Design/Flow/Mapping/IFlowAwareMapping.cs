using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Provides an interface to evaluate mappings in the context of a step,
    /// with one important distinction:  A step mapping can access the 
    /// AnchorData step.
    /// </summary>
    public interface IFlowAwareMapping
    {
        /// <summary>
        /// Receives the step wrapper and the mapped data description, and returns any issues found.
        /// </summary>
        ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData);
    }
}
