/*
 * Two interfaces. A provider answers whether it handles an id and returns that id's data as a
 * dictionary. A handler extends it to accept posted, named results.
 */
using System.Collections.Generic;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    public interface IContextDataServiceProvider
    {
        bool HandlesID(AbstractUserContext user, string id);
        Dictionary<string, object> GetData(AbstractUserContext user, string id);
    }

    public interface IContextDataServicesHandler : IContextDataServiceProvider
    {
        bool HandlesResult(AbstractUserContext user, string id);
        void PostResult(AbstractUserContext user, string id, string resultName, Dictionary<string, object> data);
    }
}
