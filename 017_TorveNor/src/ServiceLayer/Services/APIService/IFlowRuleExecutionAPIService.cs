/*
 * WCF contract for running a flow rule registered under a component registration ID as an API
 * call. It takes POST body text and GET name/value pairs, and returns either a plain string or a
 * RunApiResult. Each later method adds a parameter: first a query string, then an HTTP method.
 * OutputType and RequestType pick the response format and the request kind.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using System.ServiceModel;

namespace TorveNor.ServiceLayer.Services.APIService
{
    [ServiceContract]
    public interface IFlowRuleExecutionAPIService
    {
        [OperationContract]
        string RunFlowRuleAndGetResult(AbstractUserContext userContext, string componentRegistrationID, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType);

        [OperationContract]
        RunApiResult GetRunApiResult(AbstractUserContext userContext, string componentRegistrationID, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType, string queryString);

        [OperationContract]
        RunApiResult GetRunApiResultWithMethod(AbstractUserContext userContext, string componentRegistrationId, string postInputData, DataPair[] getInputData, OutputType outputType, RequestType requestType, string queryString, string httpMethod);
    }
    /// <summary>
    /// Every member of these enums has an explicit number, so reordering members leaves the values
    /// that are stored or sent unchanged.
    /// </summary>
    public enum InputType
    {
        Plain = 0,
        Xml = 1,
        Json = 2
    }
    public enum OutputType
    {
        Xml = 0,
        Raw = 1,
        Json = 2,
        Excel = 3,
        Csv = 4,
        Pdf = 5,
        Html = 6,
        RawJson = 7,
        RawXml = 8

    }
    public enum RequestType
    {
        Get = 0,
        Post = 1
    }
}
