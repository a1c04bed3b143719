/*
 * Flow behavior that returns a context provider for a given step connection in a flow.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    public interface ILinkContextProviderFlowBehavior : IContextProviderFlowBehavior, IFlowBehavior
    {
        IContextProvider GetContextProvider(Flow flow, StepConnection connection);
    }
}
