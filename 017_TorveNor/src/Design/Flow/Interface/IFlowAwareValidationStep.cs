/*
 * Lets a flow-aware step return validation issues, given the issues already found for its flow
 * step.
 */
namespace TorveNor.Design.Flow.Interface;

public interface IFlowAwareValidationStep : IFlowAwareStep
{
    ValidationIssue[] GetValidationIssues(ValidationIssue[] flowStepValidationIssues);
}
