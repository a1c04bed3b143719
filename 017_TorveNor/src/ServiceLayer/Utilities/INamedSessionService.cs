/*
 * Declares a WCF contract for named sessions: fetching one or all of them, finding a session id
 * from a value or from a named session id, and deleting one. Unlike most contracts here, it does
 * not derive from IAuthenticatedService.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Utilities
{
    [ServiceContract]
    public interface INamedSessionService
    {
        [OperationContract]
        NamedSession GetById(AbstractUserContext userContext, string namedSessionId);

        [OperationContract]
        NamedSession[] GetAllNamedSession(AbstractUserContext userContext);

        [OperationContract]
        string GetSessionIdByValue(AbstractUserContext userContext, string value);

        [OperationContract]
        string GetSessionIdByNamedSessionId(AbstractUserContext userContext, string namedSessionId);

        [OperationContract]
        void DeleteNamedSession(AbstractUserContext userContext, string namedSessionId);
    }
}
