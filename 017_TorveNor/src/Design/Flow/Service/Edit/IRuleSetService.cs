/*
 * Declares a WCF contract with three read operations, each keyed by a result folder id. Two return
 * arrays of RuleSetResultData and one returns a single result. Like the rule set edit contract, it
 * does not extend IAuthenticatedService.
 */
using System;
using System.ServiceModel;

using Decisions.FlowSets;
using TorveNor.Design.Flow.Service.Debugging.DebugData;

namespace TorveNor.Design.Flow.Service.Edit
{
    [ServiceContract]
    public interface IRuleSetService
    {
        [OperationContract]
        RuleSetResultData[] GetAllResults(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String resultFolderId);

        [OperationContract]
        RuleSetResultData[] GetInterceptedResults(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String resultFolderId);

        [OperationContract]
        RuleSetResultData GetLatestResult(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, String resultFolderId);
    }
}
