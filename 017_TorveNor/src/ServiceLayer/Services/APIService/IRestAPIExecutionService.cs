/*
 * WCF contract that calls a service method chosen by service name and method name, passing POST
 * data, query string pairs and a content type, and returns the result as a string.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.APIService
{
    [ServiceContract]
    public interface IRestAPIExecutionService
    {
        [OperationContract]
        string ExecuteServiceMethod(AbstractUserContext userContext, string contentType, string serviceName, string methodName, string postData, DataPair[] queryStringData);
    }
}
