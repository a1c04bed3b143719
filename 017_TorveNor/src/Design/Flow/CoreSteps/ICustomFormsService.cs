/*
 * Exposes a flow id and a step id as read-only properties.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.CoreSteps
{
    public interface ICustomFormsService
    {
        string FlowId { get; }
        string StepId { get; }
    }
}
