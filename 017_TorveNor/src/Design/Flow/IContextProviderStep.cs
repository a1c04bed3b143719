using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines the contract of a flow step that can affect the context provider via determining what steps are available for mapping first.
    /// </summary>
    public interface IContextProviderStep : IStep, IDataProducer
    {
        /// <summary>
        /// This method is called whenever a flow needs to gather the list of flow steps for the purposes of step mapping.
        /// </summary>
        /// <param name="fs">the flow step the context provider is needed for</param>
        /// <returns>a context provider for the given step.</returns>
        IContextProvider GetContextProvider(FlowStep fs);
    }
}
