/*
 * An authenticated WCF contract that fetches and posts context data for an id, carrying values as
 * DataPair arrays rather than dictionaries.
 */
using System;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    [ServiceContract]
    public interface IDataService : IAuthenticatedService
    {
        [OperationContract]
        DataPair[] FetchData(AbstractUserContext user, String id);

        [OperationContract]
        void PostContextResult(AbstractUserContext user, String id, String resultName, DataPair[] data);
    }
}
