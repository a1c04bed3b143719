using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.RuleAction
{
    /// <summary>
    /// Lets an action pass along some client-data that it might need to execute
    /// </summary>
    public interface IClientDataProviderAction
    {
        /// <summary>
        /// Data sent to the client so it can run the action.
        /// </summary>
        DataPair[] GetClientData(IRule rule);
    }
}
