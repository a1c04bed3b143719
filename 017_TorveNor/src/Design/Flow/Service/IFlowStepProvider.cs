/*
 * Exposes the IFlowStepWrapper an object is working with.
 */
namespace TorveNor.Design.Flow.Service;

public interface IFlowStepProvider
{
    IFlowStepWrapper FlowStep { get; }
}
