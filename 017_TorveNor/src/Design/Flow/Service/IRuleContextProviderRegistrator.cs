using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service
{
    /// <summary>
    /// Design-time only implementation of context provider
    /// </summary>
    public interface IRuleContextProviderRegistrator
    {
        /// <summary>
        /// Registers a provider under an id; check ContainsKey first so the same id is not
        /// registered twice.
        /// </summary>
        IContextProvider RegisterContextProvider(string id);

        bool ContainsKey(string id);
    }
}
