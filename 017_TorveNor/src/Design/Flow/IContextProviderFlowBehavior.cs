using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines the contract of a flow behavior that wants to interject itself into the context provider of each step.
    /// </summary>
    public interface IContextProviderFlowBehavior : IFlowBehavior
    {
        /// <summary>
        /// This method is called whenever a flow needs to gather the list of flow steps for the purposes of step mapping.
        /// </summary>
        /// <param name="flow">the flow the context provider is needed for</param>
        /// <returns>a context provider for the given flow.</returns>
        IContextProvider GetContextProvider(Flow flow);
    }
}
