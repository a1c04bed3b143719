using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface marks the contract of a rule behavior that allows a rule to interface itself into the context provider for the purposes of Step Mapping.
    /// </summary>
    public interface IContextProviderRuleBehavior : IRuleBehavior
    {
        /// <summary>
        /// This method is called whenever a flow needs to gather the list of flow steps for the purposes of step mapping.
        /// </summary>
        /// <param name="rule">the rule the context provider is needed for</param>
        /// <returns>a context provider for the given rule.</returns>
        IContextProvider GetContextProvider(Rule rule);
    }
}
