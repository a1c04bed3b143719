/*
 * Lets a mapping report validation issues for a flow step wrapper and its mapped data.
 */
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Mapping;

public interface IFlowAwareMapping
{
    ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData);
}
