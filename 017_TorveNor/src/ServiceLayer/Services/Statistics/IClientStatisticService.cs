/*
 * Defines an authenticated WCF contract that reads client statistics by entity id (one result), by
 * session id (many) or all at once. It stores one either directly, returning a string, or through
 * a queue call that returns nothing.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.Statistics
{
    [ServiceContract]
    public interface IClientStatisticService : IAuthenticatedService
    {
        [OperationContract]
        ClientStatistic GetStatisticsByEntityId(AbstractUserContext userContext, string entityId);

        [OperationContract]
        ClientStatistic[] GetStatisticsBySessionId(AbstractUserContext userContext, string sessionId);

        [OperationContract]
        string SetClientStatistics(AbstractUserContext userContext, ClientStatistic clientStatistic);

        [OperationContract]
        void QueueClientStatistics(AbstractUserContext userContext, ClientStatistic clientStatistic);

        [OperationContract]
        ClientStatistic[] LoadAllClientStatistics(AbstractUserContext userContext);
    }
}
