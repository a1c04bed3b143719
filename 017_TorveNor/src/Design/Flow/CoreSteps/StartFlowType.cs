/*
 * Kind of flow to start: none, a shared flow, or a private flow.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum StartFlowType
    {
        None,
        SharedFlow,
        Private
    }
}
